/*
 * Covers the account buttons on a signed-in parent's profile screen: logging out online and
 * offline, and the delete link. Every test reaches that screen the same way, by signing in as Ana,
 * creating a profile and passing the parent gate again.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class T4_AccountTests
    {
        /// <summary>
        /// Parent of the logout and delete buttons and of the logout label.
        /// </summary>
        const string Buttons = "Canvas/GameMenu/GameProfileScreen/LandscapeAccountManagement/View";

        /// <summary>Ana logs in, creates a profile and comes back to her profile screen, where the account buttons show.</summary>
        static void OpenAnasProfileScreen()
        {
            T5_ProfilesTests.OpenProfilesAsAna();
            T5_ProfilesTests.CreateProfile("Mia");
            // Going back to the profile menu puts the parent gate up again, so the gate has to be
            // passed a second time before the buttons are shown.
            Family.Manager.GoToProfileMenu();
            Host.RunFrames(30);
            T5_ProfilesTests.PassTheGate();
        }

        [Fact]
        public void T4_Account_LogOut_SignsInANewStubUserAndOffersTheLogin()
        {
            OpenAnasProfileScreen();
            // The logout label shows the email of the signed-in account.
            Assert.Equal("Log out ana@family.example", GameObject.Find($"{Buttons}/LogoutButtonText").GetComponent<Text>().text);

            Account.Tap($"{Buttons}/LogoutButton");
            // Logout asks for confirmation first, and the 200 frames leave time for the new stub
            // sign-in and the scene change.
            FamilyDialog.Tap("OkButton", frames: 200);

            Assert.True(Family.Manager.Session.Data.IsStubUser);
            // The new stub user gets an id of its own, not the old one.
            Assert.NotEqual("user-ana", Family.Manager.Session.Data.userId);
            Assert.Equal("TellaRelLoginMenu", SceneManager.GetActiveScene().name);
        }
    
        [Fact]
        public void T4_Account_LogOutOffline_WaitsForTheConnectionBeforeTheNewStubUser()
        {
            OpenAnasProfileScreen();
            // While offline, confirming the logout leaves the user logged out and shows a
            // connection message instead of signing in a stub user.
            Host.SetOnline(false);
            Account.Tap($"{Buttons}/LogoutButton");
            FamilyDialog.Tap("OkButton", frames: 200);
            Assert.Equal("Please check your internet connection.", FamilyDialog.Message());
            Assert.False(Family.Manager.LoginAccessController.LoggedIn);

            Host.SetOnline(true);
            // Confirming the message once the connection is back retries, and that is when the
            // stub user arrives and the login menu opens.
            FamilyDialog.Tap("OkButton", frames: 200);
            Assert.True(Family.Manager.Session.Data.IsStubUser);
            Assert.Equal("TellaRelLoginMenu", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void T4_Account_Delete_OpensTheDeletePage()
        {
            OpenAnasProfileScreen();

            Account.Tap($"{Buttons}/DeleteAccountButton");

            // Delete opens the account-deletion page on the local test server instead of asking in
            // a dialog.
            Assert.Equal("http://127.0.0.1:5105/account/delete", Application.OpenedUrls.Last());
        }
    }
}
