/*
 * Picks a startup locale from the device culture or system language and writes it into the bound
 * LocaleSettings as both its default UI locale and its default locale. Zenject constructs the
 * installer with LocaleSettings, so that type must be bound before Install runs. The installer
 * adds no bindings itself.
 */
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using VALROVIA.Glocalization;
using Zenject;

namespace TalreLin.AccountServices.Localization
{
    public class DefaultLocaleAutoDetectorInstaller : Installer<DefaultLocaleAutoDetectorInstaller>
    {
        readonly LocaleSettings localeSettings;

        public DefaultLocaleAutoDetectorInstaller(LocaleSettings localeSettings)
        {
            this.localeSettings = localeSettings;
        }

        public override void InstallBindings()
        {
            // Both default locale fields are private, so they are set through reflection, and both
            // receive the same locale.
            FieldInfo defaultLocaleUI = localeSettings.GetType().GetField("defaultLocaleUI", BindingFlags.NonPublic | BindingFlags.Instance);
            FieldInfo defaultLocale = localeSettings.GetType().GetField("defaultLocale", BindingFlags.NonPublic | BindingFlags.Instance);
            // When detection finds nothing, the current DefaultLocaleUI is written back into both
            // fields.
            Glocale startUpLocale = GetStartupLocale() ?? localeSettings.DefaultLocaleUI;
            defaultLocaleUI.SetValue(localeSettings, startUpLocale);
            defaultLocale.SetValue(localeSettings, startUpLocale);
        }

        /// <summary>
        /// Only French, Norwegian and Finnish are mapped; every other system language, including
        /// Unknown, yields "en".
        /// </summary>
        static string GetCurrentCultureNameFromSystemLanguage()
        {
            SystemLanguage language = Application.systemLanguage;
            string cultureInfo = "en";
            
            switch (language)
            {
                case SystemLanguage.French:
                    cultureInfo = "fr";
                    break;
                case SystemLanguage.Norwegian:
                    cultureInfo = "nb";
                    break;
                case SystemLanguage.Finnish:
                    cultureInfo = "fi";
                    break;
                default:
                    break;
            }
            
            Debug.Log("current system language " + cultureInfo);  
            return cultureInfo;
        }

        /// <summary>
        /// Tries matches from strict to loose. Example: culture "fr-CA" with locales "en" and
        /// "fr-FR" fails the exact match, is cut to "fr" and fails again, then matches "fr-FR"
        /// through the "fr-" prefix.
        /// </summary>
        Glocale GetStartupLocale()
        {
            string cultureInfo = GetCurrentCulture();
            
            Glocale localeToUse = localeSettings.Locales.FirstOrDefault(l => l.CultureName == cultureInfo);

            SystemLanguage language = Application.systemLanguage;
            
            Debug.Log("Auto detected current culture " + cultureInfo);

            if (localeToUse == null)
            {
                if (cultureInfo.Contains("-"))
                {
                    cultureInfo = cultureInfo.Substring(0, cultureInfo.IndexOf("-"));
                    localeToUse = localeSettings.Locales.FirstOrDefault(l => l.CultureName == cultureInfo);
                }

                if (localeToUse == null)
                {
                    localeToUse = localeSettings.Locales.FirstOrDefault(x => x.CultureName.StartsWith(cultureInfo + "-"));
                } 
            }

            // As a last resort, locale CultureNames are compared with the enum name, such as
            // "French". An Unknown language skips this step and returns null.
            if (localeToUse != null || language == SystemLanguage.Unknown)
            {
                return localeToUse;
            }

            Debug.Log($"Failed to retrieve locale for culture: {cultureInfo}, try with Language");
            return localeSettings.Locales.FirstOrDefault(l => l.CultureName == language.ToString());
        }

        /// <summary>
        /// Outside the editor, the system-language mapping is always used; the editor uses the
        /// machine's culture unless it is the invariant culture.
        /// </summary>
        static string GetCurrentCulture()
        {
            if (Application.isEditor)
            {
                if (CultureInfo.CurrentCulture == CultureInfo.InvariantCulture)
                {
                    return GetCurrentCultureNameFromSystemLanguage();
                }
                return CultureInfo.CurrentCulture.ToString();
            }
            return GetCurrentCultureNameFromSystemLanguage();
        }


    }
}
