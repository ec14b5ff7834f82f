using System.Globalization;
using Xunit;

namespace Tests
{
    public class A8_LocaleTests
    {
        [Fact]
        public void A8_Locale_OnAFrenchDeviceTheLoginSpeaksFrench()
        {
            Assert.Equal(("Code de la classe", "Ce code de classe n'est pas valide : NUM0X"), WrongClassCodeDialog("fr-FR"));
        }

        [Fact]
        public void A8_Locale_ADeviceInALanguageTheAppLacksGetsTheDefaultLocale()
        {
            Assert.Equal(("Class code", "This class code is not valid : NUM0X"), WrongClassCodeDialog("nb-NO"));
        }

        // On a device in that language, Ada logs in and types a class code that no class has: the dialog that answers.
        static (string, string)? WrongClassCodeDialog(string deviceLanguage)
        {
            CultureInfo system = CultureInfo.CurrentUICulture;
            CultureInfo.CurrentUICulture = new CultureInfo(deviceLanguage);
            try
            {
                Account.Boot();
                Account.LogIn("Student", "student-ada");
                Account.Type("Canvas/JoinClass/Code", "NUM0X");
                Account.Tap("Canvas/JoinClass/Join");
                return Account.Dialog();
            }
            finally
            {
                CultureInfo.CurrentUICulture = system;
            }
        }
    }
}
