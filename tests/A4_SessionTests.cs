/*
 * Runs the account flows end to end through the Account and Host helpers. The first pair of tests
 * checks two things: an expired session is refreshed when the app resumes, and once the sign-in
 * server revokes the session, the user lands on the login scene with the saved token cleared. The
 * second pair builds a teacher-only login scene at run time and checks login, relaunch, a refused
 * login and a cancelled one. All helpers share the project container and Start.Servers, so each
 * test boots first, directly or through OpenTeacherLogin. ExpireSessions must come after the login
 * whose token it should age.
 */
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using Start;
using TalreLin.AccountServices.Login;
using TalreLin.AccountServices.Login.Controllers;
using TalreLin.AccountServices.Login.Views;
using TalreLin.Views.Spinners;
using UnityEngine;
using valrovia.ViewSystem;
using VALROVIA.LoginAccess;
using Xunit;
using Zenject;

namespace Tests
{
    public class A4_SessionTests
    {
        // An hour passes: the session counts as expired from now on (the margin covers its tokens' whole life).
        static void ExpireSessions() => ProjectContext.Instance.Container.Resolve<LoginAccessController.Settings>().expirationMarginSeconds = 3600;

        // The app goes to the background for a while (simulated time), then comes back.
        static void Away(float seconds)
        {
            Host.Pause(true);
            // The absence becomes whole paused frames. With a frame time of 1/60 s, Away(11) runs
            // 660 frames, and the cast drops any fractional frame.
            Host.RunFrames((int)(seconds / Host.FrameTime));
            Host.Pause(false);
            // These unpaused frames give the resume handling time to finish before callers assert
            // on the scene or the token.
            Host.RunFrames(60);
        }

        // The sign-in server ends the session, as a logout elsewhere does (RFC 7009 revocation of its refresh token).
        static void EndSession(string refreshToken)
        {
            // The using declaration disposes the client once the request has completed.
            using var client = new HttpClient();
            var form = new FormUrlEncodedContent(new Dictionary<string, string> { ["client_id"] = "bignumbers", ["token"] = refreshToken });
            // The endpoint is the server URL with "revoke" appended, so that URL must end with a
            // slash. Result blocks until the response arrives, and EnsureSuccessStatusCode throws
            // on a non-2xx answer, so a failed revocation stops the test here.
            client.PostAsync(Start.Servers.SignIn.Url + "revoke", form).Result.EnsureSuccessStatusCode();
        }

        [Fact]
        public void A4_SessionRefresh_TheTeachersExpiredSessionIsRefreshedOnResume_AndLoggedOutOnceTheServerEndedIt()
        {
            Account.Boot();
            Account.LogIn("Teacher", "teacher-lin");
            // The token is read before the session is aged, so both of its values are the
            // originals: the access token is compared after the refresh, and the refresh token is
            // revoked later.
            var token = Account.SavedToken();
            ExpireSessions();

            Away(11);
            Assert.Equal("MainMenu", Account.ActiveScene);
            // A different saved access token shows the resume refreshed the session instead of
            // logging out.
            Assert.NotEqual((string)token["access_token"], (string)Account.SavedToken()["access_token"]);

            EndSession((string)token["refresh_token"]);
            Away(11);
            Assert.Equal("ScLoginAccess", Account.ActiveScene);
            Assert.True(Account.Shows("Canvas/UserType/Teacher"));
            Assert.Null(Account.SavedToken());
        }

        [Fact]
        public void A4_SessionRefresh_TheStudentIsLoggedOutOfTheGameBackToTheLogin_NotAfterAShortAbsence()
        {
            Account.Boot();
            Account.PlayAsAda();
            ExpireSessions();
            // The refresh token is revoked right away, so the next resume that checks the session
            // fails and logs out.
            EndSession((string)Account.SavedToken()["refresh_token"]);

            // After only 5 seconds away, the student stays in the game with the token still saved.
            // The 11-second absence below is the one that logs out.
            Away(5);
            Assert.Equal("ScIntroPuzzle", Account.ActiveScene);
            Assert.NotNull(Account.SavedToken());

            Away(11);
            Assert.Equal("ScLoginAccess", Account.ActiveScene);
            Assert.True(Account.Shows("Canvas/UserType/Student"));
            Assert.Null(Account.SavedToken());
            // Logout also removes the student's account name from the persisted data file, not
            // just the token.
            Assert.DoesNotContain("student-ada", File.ReadAllText(Account.DataFile));
        }

        // No scene of the program holds the teacher-only login screen: this one holds it as its installer names it.
        public class TeacherLoginInstaller : MonoInstaller
        {
            public override void InstallBindings()
            {
                // The installer resolves the view already placed under Canvas by
                // TeacherLoginScene, as one shared instance.
                Container.Bind<LoginAccessTeacherMenuView>().FromComponentInHierarchy().AsSingle();
                // The controller is bound only under the interfaces it implements, as a single
                // instance.
                Container.BindInterfacesTo<ScreenTeacherFlowController>().AsSingle();
            }
        }

        /// <summary>
        /// OpenTeacherLogin registers this builder under the scene name "ScTeacherLogin", and it
        /// creates that scene's objects.
        /// </summary>
        static void TeacherLoginScene()
        {
            var context = Scenes.Object("SceneContext").AddComponent<SceneContext>();
            // The installer goes on the same object as the SceneContext and is listed in
            // Installers, so the context runs its bindings.
            context.Installers = new MonoInstaller[] { context.gameObject.AddComponent<TeacherLoginInstaller>() };
            // Naming the view "TeacherLogin" under Canvas gives the "Canvas/TeacherLogin/Login"
            // and ".../Cancel" paths the tests tap.
            var view = Scenes.Add<LoginAccessTeacherMenuView>("TeacherLogin", Scenes.Object("Canvas").transform);
            view.gameObject.AddComponent<Canvas>();
            view.gameObject.AddComponent<CanvasGroup>();
            // The Canvas, CanvasGroup and CanvasGroupViewAnimator give the view the components its
            // show and hide go through.
            view.gameObject.AddComponent<CanvasGroupViewAnimator>();
            // The view starts hidden. Its later appearance is what RelaunchTeacherLogin waits for.
            view.InvisibleOnStart = true;
        }

        // The teacher-only app: its users are teachers, and it opens on the teacher's login screen.
        static void OpenTeacherLogin()
        {
            Account.Boot();
            Host.RegisterScene("ScTeacherLogin", TeacherLoginScene);
            // The user type is set to Teacher on the project container before the relaunch, so the
            // screen starts in the teacher flow.
            ProjectContext.Instance.Container.Resolve<IUserTypeManager>().UserType = UserType.Teacher;
            RelaunchTeacherLogin();
        }

        // The screen shows after its delay and the session check.
        static void RelaunchTeacherLogin()
        {
            Account.Relaunch("ScTeacherLogin");
            Host.RunFrames(60);
        }

        [Fact]
        public void A4_TeacherOnlyLogin_TheTeacherLogsInOnTheScreen_AndGoesStraightThroughOnRelaunch()
        {
            OpenTeacherLogin();
            // The fake sign-in server answers the next login as this account.
            Start.Servers.SignIn.User = "teacher-lin";
            Account.Tap("Canvas/TeacherLogin/Login");
            Assert.Equal("MainMenu", Account.ActiveScene);

            // On relaunch the saved session lets the app skip the login screen and go straight to
            // the main menu.
            RelaunchTeacherLogin();
            Assert.Equal("MainMenu", Account.ActiveScene);
        }

        [Fact]
        public void A4_TeacherOnlyLogin_AFailedLoginSaysWhy_ACancelledOneOffersTheLoginAgain()
        {
            OpenTeacherLogin();
            // A student account logging in on the teacher screen is refused, and the dialog gives
            // the reason.
            Start.Servers.SignIn.User = "student-ada";
            Account.Tap("Canvas/TeacherLogin/Login");
            Assert.Equal("The backend did not tell who the user is", Account.Dialog()?.message);
            Account.TapDialog("Ok");
            // After the dialog is dismissed, the login button is offered again.
            Assert.True(Account.Shows("Canvas/TeacherLogin/Login"));

            Start.Servers.SignIn.User = "teacher-lin";
            Account.Tap("Canvas/TeacherLogin/Login", 1);
            // Right after this tap, the login is still pending and its Cancel button is showing.
            Assert.True(Account.Shows("Canvas/TeacherLogin/Cancel"));
            Account.Tap("Canvas/TeacherLogin/Cancel");
            Assert.True(Account.Shows("Canvas/TeacherLogin/Login"));
            Assert.Equal("ScTeacherLogin", Account.ActiveScene);
            // The cancelled login leaves no token saved and stays on the teacher login scene.
            Assert.Null(Account.SavedToken());
        }
    }
}
