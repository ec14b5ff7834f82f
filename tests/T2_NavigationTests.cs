/*
 * Checks that the manager's menu calls load their scenes after a run of frames. The quick-game and
 * student-pass menus are requested back to back with no frames between them, and both still load
 * while the profile menu's scene stays active.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class T2_NavigationTests
    {
        [Fact]
        public void T2_Navigation_ProfileQuickGameAndStudentPassMenus_LoadTheirScenes()
        {
            Family.Boot();

            Family.Manager.GoToProfileMenu();
            Host.RunFrames(100);
            // Loading takes frames, so the check comes only after running 100 of them.
            Assert.True(SceneManager.GetSceneByName("TellaRelGameMenu").isLoaded);

            Family.Manager.GoToQuickGameMenu();
            Family.Manager.GoToStudentPassMenu();
            Host.RunFrames(100);
            Assert.True(SceneManager.GetSceneByName("TellaRelQuickGameMenu").isLoaded);
            Assert.True(SceneManager.GetSceneByName("RalvaniaStudentPassMenu").isLoaded);
            // The two later menus load next to the profile menu's scene rather than replacing it
            // as the active scene.
            Assert.Equal("TellaRelGameMenu", SceneManager.GetActiveScene().name);
        }
    }
}
