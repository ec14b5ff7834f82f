using System;
using System.Globalization;
using Ralvania.Profiles.Synchronization;
using Start;
using TalreLin.AccountServices.Localization;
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
                Account.Type("Canvas/JoinClass/Code", "NUM0X");
                Account.Tap("Canvas/JoinClass/Join");

                Assert.Equal(("Code de la classe", "Ce code de classe n'est pas valide : NUM0X"), Account.Dialog());

                Account.TapDialog("Ok");
                Account.Type("Canvas/JoinClass/Code", "NUM4B");
                Account.Tap("Canvas/JoinClass/Join");
                Account.Tap("Canvas/AvatarSelection/Editor/Validate", 120);

                Assert.Equal("fr", ProjectContext.Instance.Container.Resolve<ISyncProfileManager>().Current.GetCultureName());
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
            Assert.Equal("fr", locales.CurrentLocaleUI.CultureName);

            locales.SetLocaleUI(new CultureInfo("en"));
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

                Assert.Equal(("Class code", "This class code is not valid : NUM0X"), Account.Dialog());
            });
        }

        [Fact]
        public void A8_LocaleMenu_ItsButtonShowsOnlyWhenTheAppHasMoreThanOneLocale()
        {
            Account.Boot();
            // No scene of the program holds the menu's activator: a scene of the test's own, with the menu's button.
            Host.RegisterScene("LocaleMenu", () =>
            {
                new GameObject("SceneContext").AddComponent<SceneContext>();
                var button = Scenes.Add<LocaleSelectionMenuButton>("LocaleButton", null);
                Scenes.Set(button.gameObject.AddComponent<LocaleSelectionMenuActivator>(), "menuLauncher", button);
            });

            SceneManager.LoadScene("LocaleMenu");
            Host.RunFrames(2);
            Assert.True(GameObject.Find("LocaleButton") != null);

            var locales = ProjectContext.Instance.Container.Resolve<LocaleManager>();
            locales.UnregisterLocale(locales.GetLocale("fr"));
            SceneManager.LoadScene("LocaleMenu");
            Host.RunFrames(2);
            Assert.True(GameObject.Find("LocaleButton") == null);
        }

        // The device's language is the user interface culture of the machine.
        static void OnDevice(string language, Action act)
        {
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
