/*
 * Checks how a game scene receives its profile and session. RegisterGameScene builds the first
 * game scene, at load time, with a SceneContext whose only installer is
 * ProfileSessionMonoInstaller. GameScene reaches that scene's container through the project's
 * SceneContextRegistry. One test plays as the student and expects the scene to hold the session
 * manager's current session. The other opens the scene with no session and expects the selected
 * profile, or, after a fresh boot with no profile added, an automatic profile with groups and a
 * known avatar.
 */
using Ralvania.Profiles;
using Ralvania.Profiles.Session;
using Ralvania.Profiles.Synchronization;
using Start;
using TalreLin.AccountServices.Profiles;
using TalreLin.AccountServices.Profiles.Installers;
using TalreLin.AccountServices.Profiles.Views;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Zenject;

namespace Tests
{
    public class A7_ProfileSessionTests
    {
        // The game's first scene, as the game's scenes hand the profile to their objects: its context installs the profile's session.
        static void RegisterGameScene() => Host.RegisterScene("ScIntroPuzzle", () =>
        {
            var context = new GameObject("SceneContext").AddComponent<SceneContext>();
            // The installer's "profileAvatarBundle" field is set to the shipped avatar bundle
            // before the context runs its bindings.
            var installer = Scenes.Set(context.gameObject.AddComponent<ProfileSessionMonoInstaller>(), "profileAvatarBundle",
                Resources.Load<ProfileAvatarBundle>("TalreLin/AccountServices/ProfileAvatarBundle"));
            context.Installers = new MonoInstaller[] { installer };
        });

        /// <summary>
        /// The scene's container is looked up again on each call, so it must run while
        /// "ScIntroPuzzle" is loaded.
        /// </summary>
        static DiContainer GameScene() =>
            ProjectContext.Instance.Container.Resolve<SceneContextRegistry>().GetContainerForScene(SceneManager.GetSceneByName("ScIntroPuzzle"));

        [Fact]
        public void A7_ProfileSession_TheGameSceneGetsTheStudentsProfileAndHerPlayingSession()
        {
            Account.Boot();
            RegisterGameScene();

            Account.PlayAsAda();

            var session = GameScene().Resolve<IProfileSession>();
            Assert.Equal("student-ada", GameScene().Resolve<IProfile>().Id);
            // The scene gets the very same session instance as the project's session manager, not
            // a copy.
            Assert.Same(ProjectContext.Instance.Container.Resolve<IProfileSessionManager>().GetCurrent(), session);
            Assert.Equal("student-ada", session.Profile.Id);
            Assert.True(session.IsPlaying());
        }

        [Fact]
        public void A7_ProfileSession_WithNoSessionAGameScenePlaysTheSelectedProfileElseAnAutomaticOne()
        {
            Account.Boot();
            RegisterGameScene();
            var profiles = ProjectContext.Instance.Container.Resolve<ISyncProfileManager>();
            var bea = new Profile("bea", "Bea");
            profiles.Add(bea);
            // Making the added profile current is what the scene is expected to pick up when no
            // session exists.
            profiles.Current = bea;

            OpenGameScene();

            Assert.Same(bea, GameScene().Resolve<IProfile>());
            Assert.Same(bea, GameScene().Resolve<IProfileSession>().Profile);
            Assert.True(GameScene().Resolve<IProfileSession>().IsPlaying());

            // The second half boots again and re-registers the scene, this time adding no profile.
            Account.Boot();
            RegisterGameScene();

            OpenGameScene();

            IProfile auto = GameScene().Resolve<IProfile>();
            Assert.Equal("auto", auto.Id);
            Assert.NotEmpty(auto.GetGroups());
            Assert.NotNull(Resources.Load<ProfileAvatarBundle>("TalreLin/AccountServices/ProfileAvatarBundle").GetAvatar(auto.GetAvatar()));
            Assert.Same(auto, GameScene().Resolve<IProfileSession>().Profile);
            Assert.True(GameScene().Resolve<IProfileSession>().IsPlaying());
        }

        // The game's scene opened straight, as the game does when it starts on it.
        static void OpenGameScene()
        {
            // The scene is loaded directly, without any login or profile flow first.
            SceneManager.LoadScene("ScIntroPuzzle");
            Host.RunFrames(5);
        }
    }
}
