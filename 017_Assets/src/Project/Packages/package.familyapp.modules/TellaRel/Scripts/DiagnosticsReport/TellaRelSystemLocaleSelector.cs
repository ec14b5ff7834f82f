/*
 * Chooses the startup locale for Unity Localization from the device settings. GetCurrentCulture
 * produces a culture code: in the editor it is CurrentCulture unless that is invariant, and
 * otherwise it is a code mapped from Application.systemLanguage. GetStartupLocale tries an exact
 * match, then the language part before the hyphen, then any locale whose code starts with that
 * language and a hyphen. If every lookup fails and the system language is known, it asks the
 * locale list by SystemLanguage; otherwise it returns null.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;

namespace TellaRel
{
    [Serializable]
    public class TellaRelSystemLocaleSelector : IStartupLocaleSelector
    {
        [SerializeField, HideInInspector]
        private int dummyObject;
        public Locale GetStartupLocale(ILocalesProvider availableLocales)
        {
            string cultureInfo = GetCurrentCulture();

            SystemLanguage systemLanguageForDebug = Application.systemLanguage;
            Locale locale = LocalizationSettings.AvailableLocales.GetLocale(cultureInfo);

            // Example: "pt-BR" with only "pt" available fails the exact lookup, then the hyphen
            // branch trims the code to "pt" and finds it. Requesting "pt" with only "pt-BR" and
            // "pt-PT" available falls to the prefix search, which picks whichever comes first in
            // Locales.
            if (locale == null)
            {
                if (cultureInfo.Contains("-"))
                {
                    cultureInfo = cultureInfo.Substring(0, cultureInfo.IndexOf("-"));
                    locale = LocalizationSettings.AvailableLocales.GetLocale(cultureInfo);
                }

                if (locale == null)
                {
                    locale = LocalizationSettings.AvailableLocales.Locales.FirstOrDefault(x => x.Identifier.Code.StartsWith($"{cultureInfo}-"));
                }
            }

            // The SystemLanguage fallback is used only for a known language; with
            // SystemLanguage.Unknown the null locale is returned as is.
            if (locale == null && systemLanguageForDebug != SystemLanguage.Unknown)
            {
                Debug.Log("failed to retrieve locale for culture: " + cultureInfo+", try with Language");
                return LocalizationSettings.AvailableLocales.GetLocale(systemLanguageForDebug);
            }
            else
            {
                return locale;
            }
        }

        public static string GetCurrentCulture()
        {
            // Built players always map from the system language; only the editor uses the OS
            // culture string, and only when it is not the invariant culture.
            if (Application.isEditor)
            {
                if (CultureInfo.CurrentCulture == CultureInfo.InvariantCulture)
                {
                    return GetCurrentCultureFromLanguage();
                }
                else
                {
                    return CultureInfo.CurrentCulture.ToString();
                }
            }
            else
            {
                return GetCurrentCultureFromLanguage();
            }
        }


        public static string GetCurrentCultureFromLanguage()
        {
            // Unlisted languages fall back to "en". Portuguese maps to the regional "pt-BR", which
            // the lookup steps above can reduce to "pt" when needed.
            switch (Application.systemLanguage)
            {
                case SystemLanguage.French:
                    return "fr";
                case SystemLanguage.Norwegian:
                    return "nb";
                case SystemLanguage.Portuguese:
                    return "pt-BR";
                case SystemLanguage.Spanish:
                    return "es";
                case SystemLanguage.Italian:
                    return "it";
                case SystemLanguage.German:
                    return "de";
                case SystemLanguage.Dutch:
                    return "nl";
                case SystemLanguage.Japanese:
                    return "ja";
                case SystemLanguage.Turkish:
                    return "tr";
                case SystemLanguage.Polish:
                    return "pl";
                case SystemLanguage.Swedish:
                    return "sv";
                case SystemLanguage.Ukrainian:
                    return "uk";
                default:
                    return "en";
            }
        }
    }
}
