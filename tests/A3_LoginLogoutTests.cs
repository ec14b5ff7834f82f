/*
 * Checks login and logout. The teacher's login shows a "Logging in" dialog and then reaches the
 * main menu. Cancelling a logout keeps the session; confirming it clears the saved token and makes
 * the sign-in server report it inactive. A student's WrongUser button does the same from the
 * welcome-back screen. Cancelled, refused and offline logins return to the user-type screen with
 * their message and no saved token. Teacher mode follows the user type. A broken saved session is
 * dropped at launch.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using TalreLin.AccountServices.TeacherAccess;
using UnityEngine;
using Xunit;
using Zenject;

namespace Tests
{
    public class A3_LoginLogoutTests
    {
        // Whether the sign-in server still takes the access token (its introspection endpoint, as the backend asks it).
        static bool Active(string accessToken)
        {
            // Posts the token as a form field to the server's introspect endpoint and blocks on
            // .Result, since the tests are synchronous.
            using var client = new HttpClient();
            var form = new FormUrlEncodedContent(new Dictionary<string, string> { ["token"] = accessToken });
            string answer = client.PostAsync(Start.Servers.SignIn.Url + "introspect", form).Result.Content.ReadAsStringAsync().Result;
            // The cast throws if the answer has no "active" field.
            return (bool)JObject.Parse(answer)["active"];
        }

        [Fact]
        public void A3_LogInAndOut_TheTeacherLogsInWithTheDialog_AndOutWithTheStatusMenusOne()
        {
            Account.Boot();
            Account.LogIn("Teacher", "teacher-lin", 1);
            // One frame into the login the dialog is still up; 120 more frames reach the main
            // menu.
            Assert.Equal("Logging in", Account.Dialog()?.title);
            Host.RunFrames(120);
            Assert.Equal("MainMenu", Account.ActiveScene);
            // The token is read before logout so the tests can check afterwards that the server
            // rejects it.
            string accessToken = (string)Account.SavedToken()["access_token"];

            Account.Tap("Canvas/User/Menu");
            Account.Tap("Canvas/StatusMenu/Logout");
            Account.Tap("Canvas/Logout/Cancel");
            Assert.Equal("MainMenu", Account.ActiveScene);
            // Cancelling keeps both the scene and the token valid on the server.
            Assert.True(Active(accessToken));

            Account.Tap("Canvas/StatusMenu/Logout");
            // Confirming returns to the user types, clears the saved token and makes the server
            // report the token inactive.
            Account.Tap("Canvas/Logout/Validate", 120);
            Assert.True(Account.Shows("Canvas/UserType/Teacher"));
            Assert.Null(Account.SavedToken());
            Assert.False(Active(accessToken));
        }

        [Fact]
        public void A3_ForceLogout_NotYouLogsTheStudentOutBackToTheUserTypes()
        {
            Account.Boot();
            Account.PlayAsAda();
            string accessToken = (string)Account.SavedToken()["access_token"];

            Account.Relaunch();
            Account.Tap("Canvas/WelcomeBack/WrongUser", 120);
            Assert.True(Account.Shows("Canvas/UserType/Student"));
            Assert.Null(Account.SavedToken());
            Assert.False(Active(accessToken));
        }

        [Fact]
        public void A3_LogIn_ACancelOrAFailureGoesBackToTheUserTypes_WithTheReasonShown()
        {
            Account.Boot();
            // A tap on Ok one frame into the login cancels it while it is still under way.
            Account.LogIn("Student", "student-ada", 1);
            Account.TapDialog("Ok");
            Assert.True(Account.Shows("Canvas/UserType/Student"));
            Assert.Null(Account.SavedToken());

            // The student type with the teacher's account is refused with the generic message.
            Account.LogIn("Student", "teacher-lin");
            Assert.Equal("Something went wrong. Please try again.", Account.Dialog()?.message);
            Account.TapDialog("Ok");
            Assert.True(Account.Shows("Canvas/UserType/Student"));
            Assert.Null(Account.SavedToken());

            // With the backend stopped, the login shows the no-connection message instead.
            Start.Servers.Backend.Dispose();
            Account.LogIn("Teacher", "teacher-lin");
            Assert.Equal("No internet connection. Check your connection and try again.", Account.Dialog()?.message);
            Account.TapDialog("Ok");
            Assert.True(Account.Shows("Canvas/UserType/Teacher"));
            Assert.Null(Account.SavedToken());
        }

        [Fact]
        public void A3_Routing_ATeacherLogsInWithTheTeacherMode_AStudentWithout()
        {
            Account.Boot();
            var teacherMode = ProjectContext.Instance.Container.Resolve<TeacherMode>();
            Account.LogIn("Teacher", "teacher-lin");
            Assert.True(teacherMode.Active);

            Account.Boot();
            // The mode is resolved again after the new Boot instead of reusing the earlier
            // instance.
            teacherMode = ProjectContext.Instance.Container.Resolve<TeacherMode>();
            // Forced on before a student's login, teacher mode must be switched off by that login,
            // so login both sets the mode and clears it.
            teacherMode.ForceActivation();
            Account.LogIn("Student", "student-ada");
            Assert.False(teacherMode.Active);
        }

        [Fact]
        public void A3_LoadSession_ABrokenSavedSessionIsDropped()
        {
            Account.Boot();
            Account.LogIn("Teacher", "teacher-lin");
            // The app is quit before the data file is edited, and the edit is read at Relaunch.
            Host.Quit();
            JObject data = JObject.Parse(File.ReadAllText(Account.DataFile));
            // Replaces the saved session with truncated JSON. First throws if the file has no
            // entry with this key.
            data["entries"].First(e => (string)e["key"] == "LoginAccess.Save")["value"] = "{\"userInfo\": {\"id\": ";
            File.WriteAllText(Account.DataFile, data.ToString());

            Account.Relaunch();
            // The broken session is dropped, so the app returns to the user types and a fresh
            // login still works.
            Assert.True(Account.Shows("Canvas/UserType/Teacher"));
            Account.LogIn("Teacher", "teacher-lin");
            Assert.Equal("MainMenu", Account.ActiveScene);
        }
    }
}
