/*
 * Drives a sign-in through the paywall's "already purchased" path, with the test server set up to
 * accept a named user or to refuse. It then checks the session and the access service for each
 * outcome.
 */
using Start;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class T3_LoginTests
    {
        /// <summary>
        /// This is the birth-year field of the parent gate dialog.
        /// </summary>
        const string Gate = "TellaRelManager/Dialogs/ParentsGateDialogProvider/UserDialogPrefab(Clone)/InputField";

        // The paywall's "already purchased" finds nothing to restore and opens the login menu: the parent gate, then the browser.
        static void LogInThroughTheBrowser(string user)
        {
            Family.Boot();
            // The test server signs in this user when the browser opens, and a null value makes it
            // refuse, as the second test relies on.
            Start.Servers.TellaRel.SignInUser = user;
            Account.Tap("Canvas/PurchaseMenu/PurchaseFlowController/SellingPointsViewController/Screen/AlreadyPurchased", 200);
            // A birth year this far back counts as an adult, so the gate passes and the browser
            // step follows.
            Account.Type(Gate, "1980");
            Host.RunFrames(300);
        }

        [Fact]
        public void T3_Login_ThroughTheBrowser_SignsInTheUserWhoTypedTheirPassword()
        {
            LogInThroughTheBrowser("ana");

            Assert.True(Family.Manager.LoginAccessController.LoggedIn);
            Assert.False(Family.Manager.Session.Data.IsStubUser);
            // For the user "ana", the test server is expected to hand back the id "user-ana".
            Assert.Equal("user-ana", Family.Manager.LoginAccessController.LastLoggedInUserId);
            // Signing in does not grant access to the game, because no subscription has been
            // bought.
            Assert.False(Family.Manager.AccessService.HasAccessToGame);
        }

        [Fact]
        public void T3_Login_RefusedInTheBrowser_ShowsTheErrorAndKeepsTheStubUser()
        {
            LogInThroughTheBrowser(null);

            Assert.Contains("refused", GameObject.Find("Canvas/LoginMenu/LoginScreen/Screen/ErrorText").GetComponent<UnityEngine.UI.Text>().text);
            // After a refusal, the stub session from boot is still in place.
            Assert.True(Family.Manager.Session.Data.IsStubUser);
        }
    }
}
