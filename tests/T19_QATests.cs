/*
 * Tests two QA tools. The first boots the app directly on the TellaRelTestConfiguration scene with
 * the seeded family servers. It reads the view's testSettings, taps Start, and expects the
 * test-environment flag set and the purchase menu loaded. The second test checks that QAGUI draws
 * nothing while inactive. Once activated, it must draw one block showing the current user id and
 * no premium access. It is deactivated again in finally.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Start;
using TellaRel.Testing;
using UnityEngine;
using Xunit;
using Zenject;

namespace Tests
{
    public class T19_QATests
    {
        [Fact]
        public void T19_TestConfiguration_StartMarksTheTestEnvironment_AndLaunchesTheApp()
        {
            // A fresh temporary persistent-data folder keeps saved state from an earlier run out
            // of this boot.
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Directory.CreateTempSubdirectory("bignumbers-test").FullName);
            Start.Servers.StartFamily(Family.Seed);
            Host.RegisterResource("ProjectContext", Host.Asset(() => new GameObject("ProjectContext", typeof(ProjectContext))));
            Host.Boot("TellaRelTestConfiguration", () => { FrameClockScheduler.Install(); Scenes.RegisterFamily(); ProjectContext.EnsureIsInitialized(); });
            Host.RunFrames(5);
            // testSettings is a private instance field, hence the NonPublic | Instance flags. The
            // object is taken before Start is tapped.
            var settings = (TestSettings)typeof(TestConfigurationView).GetField("testSettings", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(UnityEngine.Object.FindObjectOfType<TestConfigurationView>());

            Account.Tap("Canvas/TestConfiguration/StartButton", 200);

            Assert.True(settings.TestEnvironment);
            Assert.Equal("TellaRelPurchaseMenu", Account.ActiveScene);
        }

        [Fact]
        public void T19_QAGUI_ShowsTheSignedInUserAndTheirAccess_OnlyWhileActive()
        {
            Family.Boot();
            var gui = new GameObject("QAGUI").AddComponent<QAGUI>();
            Host.RunFrames(2);
            // Two frames with the GUI still inactive must draw nothing.
            Assert.Empty(GUI.Drawn);
            try
            {
                gui.SetActive(true);
                Host.RunFrames(2);
                string shown = Assert.Single(GUI.Drawn).text;
                Assert.Contains($"uuid: {Family.Manager.LoginAccessController.CurrentUserID}", shown);
                Assert.Contains("hasPremiumAccessToCurrentApp: False", shown);
            }
            finally
            {
                gui.SetActive(false);
            }
        }
    }
}
