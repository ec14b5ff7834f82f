/*
 * Exposes string lookups through static members, so code without injection can translate keys. The
 * references behind them are set by whichever instance was constructed last.
 */
using VALROVIA.Glocalization;
using Zenject;

namespace TalreLin.AccountServices.Localization
{
    public class LegacyLocalizationManager
    {
        private static LocaleManager localeManager;
        private static LocalizationManager localizationManager;

        public LegacyLocalizationManager(LocaleManager localeManager, LocalizationManager localizationManager)
        {
            LegacyLocalizationManager.localeManager = localeManager;
            LegacyLocalizationManager.localizationManager = localizationManager;
        }
        
        public static bool IsReady => localeManager != null && localizationManager != null;

        /// <summary>
        /// Returns fallback when no instance exists yet or when the key has no string value.
        /// </summary>
        public static string GetWithFallback(string key, string fallback)
        {
            if (!IsReady) return fallback;

            return Get(key) ?? fallback;
        }
        
        private static string Get(string key)
        {
            return localizationManager.GetObject(key, localeManager.CurrentLocaleUI) as string;
        }

        /// <summary>
        /// Unlike GetWithFallback, this skips the IsReady check, so it needs a constructed
        /// instance. An empty or missing lookup returns the key itself, unformatted.
        /// </summary>
        public static string Get(string key, params object[] args)
        {
            string res = Get(key);

            if (string.IsNullOrEmpty(res))
            {
                return key;
            }

            return string.Format(res, args);
        }
    }
}
