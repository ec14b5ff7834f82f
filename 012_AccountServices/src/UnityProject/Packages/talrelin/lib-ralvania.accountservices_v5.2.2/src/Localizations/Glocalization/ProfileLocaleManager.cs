/*
 * Keeps the current profile's culture and the UI locale in step in both directions. Selecting or
 * updating a profile pushes its culture into LocaleManager. A locale change reported through
 * OnLocaleSet writes the new UI culture back into the profile and synchronizes it.
 */
using System;
using System.Globalization;
using System.Linq;
using TalreLin.AccountServices.Profiles;
using Ralvania.Profiles;
using Ralvania.Profiles.Synchronization;
using VALROVIA.Glocalization;
using Zenject;

namespace TalreLin.AccountServices.Localization
{
    public class ProfileLocaleManager : ILocaleHandler, IInitializable, IDisposable
    {
        readonly ISyncProfileManager profileManager;
        /// <summary>
        /// LazyInject resolves LocaleManager on the first Value access rather than at construction.
        /// </summary>
        readonly LazyInject<LocaleManager> localeManager;

        public ProfileLocaleManager(ISyncProfileManager profileManager, LazyInject<LocaleManager> localeManager)
        {
            this.profileManager = profileManager;
            this.localeManager = localeManager;
        }

        public void Initialize()
        {
            if (profileManager.Current != null)
            {
                RefreshProfileLocale(profileManager.Current);
            }
            profileManager.onSelected += RefreshProfileLocale;
            profileManager.onUpdated += RefreshProfileLocale;
        }

        public void Dispose()
        {
            profileManager.onSelected -= RefreshProfileLocale;
            profileManager.onUpdated -= RefreshProfileLocale;
        }

        public void OnLocaleSet(Glocale locale, Glocale localeUI)
        {
            IProfile currentProfile = profileManager.Current;
            if (currentProfile == null)
                return;

            // When the culture already matches, as after RefreshProfileLocale applied it, nothing
            // is written or synchronized.
            if (currentProfile.GetCultureName() != localeUI.CultureName)
            {
                currentProfile.SetCulture(localeUI.CultureInfo);
                profileManager.SynchronizedUpdate(currentProfile);
            }
        }

        /// <summary>
        /// If the profile's culture is not among the available locales, the current UI locale is
        /// stored on the profile instead. This branch does not call SynchronizedUpdate.
        /// </summary>
        private void RefreshProfileLocale(IProfile profile)
        {
            if (localeManager.Value.AvailableLocales.Any(l => l.CultureName == profile.GetCultureName()))
            {
                localeManager.Value.SetLocaleUI(profile.GetCulture());
            }
            else
            {
                profile.SetCulture((CultureInfo)localeManager.Value.CurrentLocaleUI);
            }
        }
    }
}
