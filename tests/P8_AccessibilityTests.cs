/*
 * Tests the accessibility setup. Build makes a scene with the UAP manager and a Zenject
 * SceneContext whose single installer receives its settings and manager through Scenes.Set. The
 * scene also holds a menu View with a Play button carrying a UAP element, next to a separate
 * PlayReader button whose bypass handler targets that element. The first test captures speech from
 * log lines prefixed "[UAP] " and checks clicks, view visibility and switching off. The second
 * checks what the stub configuration deactivates.
 */
using System.Collections.Generic;
using System.IO;
using Start;
using TalreLin.Accessibility;
using UnityEngine;
using UnityEngine.UI;
using valrovia.ViewSystem;
using Xunit;
using Zenject;

namespace Tests
{
    public class P8_AccessibilityTests
    {
        /// <summary>
        /// Only useStub varies between tests; isEnabled and isReaderEnabled are set to true in
        /// every case.
        /// </summary>
        static (SceneContext context, UAP_AccessibilityManager uap, View menu, Button play) Build(bool useStub)
        {
            SceneContext context = null;
            UAP_AccessibilityManager uap = null;
            View menu = null;
            Button play = null;
            Play.Scene(() =>
            {
                uap = Scenes.Object("UAP").AddComponent<UAP_AccessibilityManager>();
                GameObject contextObject = Scenes.Object("Context");
                var installer = contextObject.AddComponent<AccessibilityInstaller>();
                Scenes.Set(installer, "settings", new AccessibilityInstaller.Settings { useStub = useStub, isEnabled = true, isReaderEnabled = true });
                Scenes.Set(installer, "manager", uap);
                context = contextObject.AddComponent<SceneContext>();
                // The installer is listed on the context, so AccessibilityManager can later be
                // resolved from context.Container.
                context.Installers = new MonoInstaller[] { installer };

                menu = Scenes.Object("Menu").AddComponent<View>();
                var group = menu.gameObject.AddComponent<AccessibleUIGroupRoot>();
                // The adapter links the group to the view. The test relies on this link to hear
                // "Play" again after the menu is hidden and shown.
                menu.gameObject.AddComponent<AccessibleUIGroupRootViewAdapter>().Initialize(menu, group);
                play = Scenes.Object("Play", menu.transform).AddComponent<Button>();
                var element = play.gameObject.AddComponent<UAP_BaseElement>();
                GameObject reader = Scenes.Object("PlayReader", menu.transform);
                var bypass = reader.AddComponent<AccessibleBypassPointerClickHandlerButton>();
                Scenes.Set(bypass, "component", reader.AddComponent<Button>());
                // Taps land on PlayReader, not on Play. The bypass targets Play's element, and the
                // test expects exactly one onClick on Play per tap.
                bypass.target = element;
            });
            return (context, uap, menu, play);
        }

        [Fact]
        public void P8_Accessibility_TurnsTheReaderOnAndOff_PassesItsClicks_AndFollowsTheView()
        {
            var spoken = new List<string>();
            // Substring(6) removes the six-character "[UAP] " prefix, leaving only the spoken
            // text.
            Application.LogCallback listen = (text, _, _) => { if (text.StartsWith("[UAP] ")) spoken.Add(text.Substring(6)); };
            Application.logMessageReceived += listen;
            try
            {
                var (context, _, menu, play) = Build(false);
                var manager = context.Container.Resolve<AccessibilityManager>();
                // After two frames the manager must be enabled and active and must have spoken
                // "Play" exactly once.
                Host.RunFrames(2);
                Assert.True(manager.IsEnabled && manager.IsActived);
                Assert.Equal(new[] { "Play" }, spoken);

                int clicks = 0;
                play.onClick.AddListener(() => clicks++);
                new Commands(TextWriter.Null).Run("tap Menu/PlayReader");
                Assert.Equal(1, clicks);

                // Hiding and then showing the menu is expected to read "Play" a second time.
                menu.SetVisible(false);
                Host.RunFrames(3);
                menu.SetVisible(true);
                Host.RunFrames(3);
                Assert.Equal(new[] { "Play", "Play" }, spoken);

                manager.SetEnable(false);
                Assert.False(manager.IsEnabled);
                Assert.Equal("Accessibility off", spoken[^1]);
            }
            finally
            {
                // The handler is removed in finally so the static log event does not keep filling
                // this list after the test.
                Application.logMessageReceived -= listen;
            }
        }

        [Fact]
        public void P8_Accessibility_StubTurnsThePlugInAndTheBypassesOff()
        {
            // With useStub true, both the UAP object and the PlayReader bypass button are expected
            // to be inactive after two frames.
            var (_, uap, menu, _) = Build(true);
            Host.RunFrames(2);
            Assert.False(uap.gameObject.activeSelf);
            Assert.False(menu.transform.Find("PlayReader").gameObject.activeSelf);
        }
    }
}
