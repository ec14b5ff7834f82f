/*
 * Locale tests. OnDevice swaps CurrentUICulture for one test body to play a device language, and
 * the tests check the language of login dialogs and the culture stored on the new profile. Others
 * check that the profile's culture and the locale manager follow each other, that a menu choice
 * survives a relaunch and is reported to analytics, and that the language launcher hides once a
 * locale is unregistered.
 */
using System;
using System.Globalization;
using System.IO;
using Ralvania.Profiles.Synchronization;
using Start;
using TalreLin.BigNumbers.App;
using TalreLin.BigNumbers.Localization;
using TalreLin.AccountServices.Profiles;
using UnityEngine;
using UnityEngine.SceneManagement;
using VALROVIA.Glocalization;
using Xunit;
using Zenject;

namespace Tests
{
    public class A8_LocaleTests
    {
        [Fact]
        public void A8_Locale_OnAFrenchDeviceTheLoginSpeaksFrench_AndTheStudentsProfileTakesFrench()
        {
            OnDevice("fr-FR", () =>
            {
                Account.Boot();
                Account.LogIn("Student", "student-ada");
                // An invalid class code on purpose, so the error dialog shows which language is in
                // use.
                Account.Type("Canvas/JoinClass/Code", "NUM0X");
                Account.Tap("Canvas/JoinClass/Join");

                Assert.Equal(("Code de la classe", "Ce code de classe n'est pas valide : NUM0X"), Account.Dialog());

                Account.TapDialog("Ok");
                // A valid code then creates the student's profile, which takes the device's
                // language.
                Account.Type("Canvas/JoinClass/Code", "NUM4B");
                Account.Tap("Canvas/JoinClass/Join");
                Account.Tap("Canvas/AvatarSelection/Editor/Validate", 120);

                Assert.Equal("fr", ProjectContext.Instance.Container.Resolve<ISyncProfileManager>().Current.GetCultureName());
                // The app preferences follow the same choice.
                Assert.Equal(TextManager.Language.French, ProfileContextManager.Instance.AppPrefManager.CurrentLanguage);
            });
        }

        [Fact]
        public void A8_ProfileLocale_TheProfilesLanguageIsTheAppsLanguage_AndAChoiceOfLanguageIsKeptInTheProfile()
        {
            Account.Boot();
            Account.PlayAsAda();
            var profiles = ProjectContext.Instance.Container.Resolve<ISyncProfileManager>();
            var locales = ProjectContext.Instance.Container.Resolve<LocaleManager>();

            profiles.Current.SetCulture(new CultureInfo("fr"));
            profiles.Update(profiles.Current);
            // Setting the profile's culture and updating the profile switches the UI locale.
            Assert.Equal("fr", locales.CurrentLocaleUI.CultureName);

            locales.SetLocaleUI(new CultureInfo("en"));
            // The reverse direction: choosing a UI locale writes it into the current profile.
            Assert.Equal("en", profiles.Current.GetCultureName());
        }

        [Fact]
        public void A8_Locale_ADeviceInALanguageTheAppLacksGetsTheDefaultLocale()
        {
            OnDevice("nb-NO", () =>
            {
                Account.Boot();
                Account.LogIn("Student", "student-ada");
                Account.Type("Canvas/JoinClass/Code", "NUM0X");
                Account.Tap("Canvas/JoinClass/Join");

                // A device language with no matching locale falls back to English text.
                Assert.Equal(("Class code", "This class code is not valid : NUM0X"), Account.Dialog());
            });
        }

        [Fact]
        public void A8_LocaleMenu_AStudentWelcomedBackChoosesFrench_TheScreenSpeaksFrench_AndSoDoesTheNextStart()
        {
            Account.Boot();
            Account.PlayAsAda();
            Account.Relaunch();
            Host.RunFrames(30);
            Assert.Equal("Welcome back, Ada!", Account.Text("Canvas/WelcomeBack/Message"));

            Account.Tap("Canvas/Language", 30);
            // Taps the second locale entry by path through the command runner, with its output
            // discarded.
            new Commands(TextWriter.Null).Run("tap Canvas/LanguageMenu/Locales/Locale(Clone)#2");
            Host.RunFrames(60);

            Assert.Equal(("Bon retour, Ada !", "Ce n'est pas vous ?"), (Account.Text("Canvas/WelcomeBack/Message"), Account.Text("Canvas/WelcomeBack/WrongUser/Label")));
            // Exactly one selection event is logged, carrying the chosen culture.
            var selected = Assert.Single(Start.Servers.Analytics.Events, e => e.EventType == "Select Locale");
            Assert.Equal("fr", selected.Json.GetProperty("event_properties").GetProperty("culture_name").GetString());
            Account.Relaunch();
            Host.RunFrames(30);
            Assert.Equal("Bon retour, Ada !", Account.Text("Canvas/WelcomeBack/Message"));
        }

        [Fact]
        public void A8_LocaleMenu_ItsLauncherShowsOnlyWhenTheAppHasMoreThanOneLocale()
        {
            Account.Boot();
            Assert.True(Account.Shows("Canvas/Language"));

            var locales = ProjectContext.Instance.Container.Resolve<LocaleManager>();
            // With fr unregistered, reloading the login scene rebuilds the screen without the
            // launcher.
            locales.UnregisterLocale(locales.GetLocale("fr"));
            SceneManager.LoadScene("ScLoginAccess");
            Host.RunFrames(2);
            Assert.False(Account.Shows("Canvas/Language"));
        }

        // The device's language is the user interface culture of the machine.
        static void OnDevice(string language, Action act)
        {
            // Restored in finally, even when an assertion throws, so later tests run in the
            // machine's own language.
            CultureInfo system = CultureInfo.CurrentUICulture;
            CultureInfo.CurrentUICulture = new CultureInfo(language);
            try
            {
                act();
            }
            finally
            {
                CultureInfo.CurrentUICulture = system;
            }
        }
    }
}
