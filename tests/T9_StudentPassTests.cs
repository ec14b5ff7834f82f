/*
 * Opens student-pass deep links against a test server. Three cases are covered: a pass the server
 * knows, a launch link while logged out, and a token the server does not know. A known token
 * grants both student-pass access and game access and loads the student-pass menu, while the
 * failure cases show a dialog and grant nothing.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class T9_StudentPassTests
    {
        /// <summary>
        /// The pass token is appended to this link.
        /// </summary>
        const string Link = "com.talrelin.bignumbers://studentpasses/teacher-lin/enroll?token=";

        [Fact]
        public void T9_StudentPass_FromADeepLink_IsRedeemedAndOpensTheStudentPassMenu()
        {
            Family.Boot();
            // Registers a pass for this teacher under the token, valid for the bignumbers app.
            Start.Servers.TellaRel.AddStudentPass("teacher-lin", "CLASS4B", new[] { "bignumbers" });

            Host.OpenDeepLink(Link + "CLASS4B");
            // Redeeming goes through the server and a scene load, so the link is given 300 frames.
            Host.RunFrames(300);

            Assert.True(UnityEngine.SceneManagement.SceneManager.GetSceneByName("RalvaniaStudentPassMenu").isLoaded);
            // A redeemed pass counts as access to the game as well.
            Assert.True(Family.Manager.AccessService.HasStudentPassAccessToCurrentApp);
            Assert.True(Family.Manager.AccessService.HasAccessToGame);
        }

        [Fact]
        public void T9_StudentPass_ALaunchLinkWhileLoggedOut_AsksToSignInFirst()
        {
            Family.Boot();
            // The returned task is discarded, so the 60 frames that follow give the logout time to
            // finish.
            Family.Manager.LoginAccessController.Logout().Forget();
            Host.RunFrames(60);

            // This link carries a user id and no token, and while logged out it brings up a dialog
            // instead of the menu.
            Host.OpenDeepLink("com.talrelin.bignumbers://studentpasses?userId=" + Start.Servers.TellaRel.UserId("ana"));
            Host.RunFrames(300);

            Assert.False(UnityEngine.SceneManagement.SceneManager.GetSceneByName("RalvaniaStudentPassMenu").isLoaded);
            Assert.NotNull(FamilyDialog.Shown());
        }

        [Fact]
        public void T9_StudentPass_WithAnUnknownToken_ShowsTheInvalidPassError()
        {
            Family.Boot();

            Host.OpenDeepLink(Link + "NOSUCH");
            Host.RunFrames(300);

            const string Dialog = "TellaRelManager/Dialogs/UserChoiceDialogProvider/UserDialogPrefab(Clone)";
            Assert.Equal("Invalid student pass", GameObject.Find($"{Dialog}/Title").GetComponent<Text>().text);
            // The message is compared in full, including its extra spaces and error number.
            Assert.Equal("This student pass is not valid.   Error #41", GameObject.Find($"{Dialog}/Message").GetComponent<Text>().text);
            Assert.False(Family.Manager.AccessService.HasAccessToGame);
        }
    }
}
