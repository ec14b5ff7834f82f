using System.IO;
using Newtonsoft.Json.Linq;
using Ralvania.Profiles;
using Ralvania.Profiles.Session;
using Ralvania.Profiles.Synchronization;
using Start;
using TalreLin.AccountServices.Commands;
using TalreLin.BigNumbers.App;
using TalreLin.BigNumbers.App.Services.TalreLinAccount;
using TalreLin.BigNumbers.Core;
using TalreLin.SceneFieldUtility;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Zenject;

namespace Tests
{
    public class G19_ShellCommandsTests
    {
        /// <summary>
        /// The container of the intro scene, not the project's, so IProfileSession and
        /// IResetProgressionCommand resolve to the game scene's own bindings.
        /// </summary>
        static DiContainer GameScene() =>
            ProjectContext.Instance.Container.Resolve<SceneContextRegistry>().GetContainerForScene(SceneManager.GetSceneByName("ScIntroPuzzle"));

        // The family app starts the game on its intro menu, and again from its own intro while the game's profile context
        // still lives (a new one replaces it); the parent area goes to the family's profile menu, closing the game.
        [Fact]
        public void G19_ShellCommands_TheFamilyStartsTheGameAfresh_AndItsParentAreaLoadsTheProfileMenu()
        {
            Family.Boot();
            Start.Servers.TellaRel.GrantSubscription(Family.Manager.Session.Data.userId, "family_monthly");
            Family.Manager.GoToTellaRelIntro();
            Host.RunFrames(200);
            ProfileContextManager first = ProfileContextManager.Instance;
            Assert.Equal("ScIntroPuzzle", Account.ActiveScene);

            // The second start comes while the first game's profile context is still alive.
            Family.Manager.GoToTellaRelIntro();
            Host.RunFrames(200);
            Assert.Equal("ScIntroPuzzle", Account.ActiveScene);
            // The reference kept from before is not cleared by the restart; the == null test is
            // what reports that old context as destroyed.
            Assert.True(first == null);
            ProfileContextManager second = ProfileContextManager.Instance;
            Assert.NotNull(second);

            // The parent area is reached through the layer the family's start installed.
            AppContextLayerHelper.implementation.GoToParentArea();
            Host.RunFrames(200);
            Assert.Equal("TellaRelGameMenu", Account.ActiveScene);
            Assert.True(second == null);
        }

        // A session's first start opens the command's first-time scene, a later one (the session's reload) its other scene.
        [Fact]
        public void G19_ShellCommands_AProfileSessionStartsOnItsFirstTimeScene_ThenOnTheOtherOne()
        {
            Account.Boot();
            // Points the command asset's otherTimeScene at MainMenu, so a later start can be told
            // apart from the first, which opens ScIntroPuzzle.
            var otherTime = Scenes.Set(new SceneField(), "sceneName", "MainMenu");
            Scenes.Set(Resources.Load<ProfileSessionStartCommand>("BigNumbers/ProfileSessionStartCommand"), "otherTimeScene", otherTime);

            Account.PlayAsAda();
            Assert.Equal("ScIntroPuzzle", Account.ActiveScene);
            ProfileContextManager game = ProfileContextManager.Instance;

            // A reload through the game scene's session counts as the session's second start.
            GameScene().Resolve<IProfileSession>().Reload();
            Host.RunFrames(120);
            Assert.Equal("MainMenu", Account.ActiveScene);
            Assert.True(game == null);
        }

        // Quitting the game with no one logged in goes back to the login.
        [Fact]
        public void G19_ShellCommands_QuittingTheGameLoggedOut_GoesToTheLogin()
        {
            Account.Boot();
            // A profile is made current straight in the sync manager, skipping the login, so the
            // game runs with no one logged in.
            var profiles = ProjectContext.Instance.Container.Resolve<ISyncProfileManager>();
            var bea = new Profile("bea", "Bea");
            profiles.Add(bea);
            profiles.Current = bea;
            SceneManager.LoadScene("ScIntroPuzzle");
            Host.RunFrames(30);
            ProfileContextManager game = ProfileContextManager.Instance;

            Game.Touch("ProfileSessionMenu/ParentArea", 120);
            Assert.Equal("ScLoginAccess", Account.ActiveScene);
            Assert.True(game == null);
        }

        // Resetting the progression starts the profile over: its file holds a new, blank status before the game reloads on it.
        [Fact]
        public void G19_ShellCommands_ResetProgression_SavesABlankStatus_AndReloadsTheGameOnIt()
        {
            Account.Boot();
            Account.PlayAsAda();
            ProfileContextManager game = ProfileContextManager.Instance;
            // Diamond is set so a kept status can be told from a blank one, whose choice is Apple.
            game.ProfileStatusManager.SetCurrentStageChoice(ScTreasure.StageChoice.Diamond);
            Host.RunFrames(60);

            GameScene().Resolve<IResetProgressionCommand>().Execute();

            // Read before any frame runs: Execute must already have written the blank status,
            // ahead of the reload.
            JToken saved = JObject.Parse(File.ReadAllText(Path.Combine(Application.persistentDataPath, "data/profile_student-ada.json")))["data"]["Status"];
            Assert.Equal(1, (int)saved["version"]);
            Assert.Equal((int)ScTreasure.StageChoice.Apple, (int)saved["m_CurrentStageChoice"]);
            Host.RunFrames(120);
            Assert.Equal("ScIntroPuzzle", Account.ActiveScene);
            Assert.True(game == null);
            // The reloaded context reads that same blank status, not the Diamond choice from
            // before.
            Assert.Equal(1, ProfileContextManager.Instance.ProfileStatusManager.Status.version);
            Assert.Equal(ScTreasure.StageChoice.Apple, ProfileContextManager.Instance.ProfileStatusManager.Status.m_CurrentStageChoice);
        }
    }
}
