/*
 * Creates child profiles from the profile screen and checks the nickname rule and the profile cap.
 * The cap is 1 without a subscription and 6 with one. The static steps here, signing in as Ana,
 * passing the gate and creating a profile, are also used by the account tests.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class T5_ProfilesTests
    {
        /// <summary>
        /// The nickname input and its Validate button sit under this view.
        /// </summary>
        const string Creator = "Canvas/GameMenu/GameProfileScreen/GameProfileCreatorView";
        /// <summary>
        /// The list of existing profiles, with one slot per profile.
        /// </summary>
        const string List = "Canvas/GameMenu/GameProfileScreen/GameProfileListView";

        /// <summary>From the paywall the parent opens the profile menu, passes the gate and logs in as Ana in the browser:
        /// her profile screen opens.</summary>
        public static void OpenProfilesAsAna()
        {
            Family.Boot();
            Start.Servers.TellaRel.SignInUser = "ana";
            Family.Manager.GoToProfileMenu();
            Host.RunFrames(30);
            PassTheGate();
            // Ana is not a subscriber, so a dialog of sign-in choices opens, and its login button
            // starts the browser sign-in for the user set above.
            FamilyDialog.Tap("LoginButton", "AuthenticationChoicesNonSubscriberDialogProvider", 300);
        }

        public static void PassTheGate()
        {
            Account.Type("TellaRelManager/Dialogs/ParentsGateDialogProvider/UserDialogPrefab(Clone)/InputField", "1980");
            Host.RunFrames(100);
        }

        public static void CreateProfile(string nickname)
        {
            Account.Type($"{Creator}/Input", nickname);
            // Validate only works while the typed nickname passes the rule, so an invalid name
            // leaves the button dead.
            Account.Tap($"{Creator}/Validate", 200);
        }

        [Fact]
        public void T5_Profiles_AParentsFirstProfile_IsCreatedAndPlayed()
        {
            OpenProfilesAsAna();

            CreateProfile("Mia");

            Assert.Equal("Mia", Family.Manager.ProfileManager.Current.Nickname);
            // Creating a profile makes it the current one and starts its first game scene right
            // away.
            Assert.Equal("ScIntroPuzzle", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void T5_Profiles_TheEnterKeyCreatesTheProfile()
        {
            OpenProfilesAsAna();

            Account.Type($"{Creator}/Input", "Mia");
            // Return validates the nickname just as the Validate button does.
            Host.PressKey(KeyCode.Return);
            Host.RunFrames(200);

            Assert.Equal("Mia", Family.Manager.ProfileManager.Current.Nickname);
        }

        [Fact]
        public void T5_Profiles_NicknameRule_AndTheCapFromAccess()
        {
            OpenProfilesAsAna();
            // The empty name, a 14-character name, an emoji and angle brackets each leave Validate
            // disabled; the name is passed as the assert message so a failure shows which value
            // got through.
            foreach (string refused in new[] { "", "Thirteen chars", "🙂", "<Mia>" })
            {
                Account.Type($"{Creator}/Input", refused);
                Host.RunFrames(2);
                Assert.False(GameObject.Find($"{Creator}/Validate").GetComponent<Button>().IsInteractable(), refused);
            }
            // An accented letter, a space and a digit are allowed in a nickname.
            CreateProfile("Léa 2");
            Assert.Equal(1, Family.Manager.AccessService.MaxNumberOfProfiles);

            Family.Manager.GoToProfileMenu();
            Host.RunFrames(30);
            PassTheGate();
            Assert.Equal("TellaRelGameMenu", SceneManager.GetActiveScene().name);
            // At the cap of 1, the profile list has no button in its second slot.
            Assert.False(Account.Shows($"{List}/Slot1/Button(Clone)"));

            // The subscription is granted on the server only, and the test checks the new cap of 6
            // after a trip to the intro and back to the profile menu.
            Start.Servers.TellaRel.GrantSubscription(Start.Servers.TellaRel.UserId("ana"), "family_monthly");
            Family.Manager.GoToTellaRelIntro();
            Host.RunFrames(200);
            Family.Manager.GoToProfileMenu();
            Host.RunFrames(30);
            PassTheGate();
            Assert.Equal(6, Family.Manager.AccessService.MaxNumberOfProfiles);
            // With a cap of 6, the second slot now offers a button.
            Assert.True(Account.Shows($"{List}/Slot1/Button(Clone)"));
        }
    }
}
