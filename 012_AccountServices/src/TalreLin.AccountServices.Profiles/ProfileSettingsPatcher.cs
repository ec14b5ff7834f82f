/*
 * At initialization, repairs each profile the manager enumerates whose avatar is missing or
 * unknown to the avatar bundle, or whose culture is unset. Patch changes the profile in memory and
 * reports whether anything changed. Save then pushes each repaired profile through the
 * synchronized update without being awaited, so initialization does not wait on it.
 */
using System.Linq;
using Cysharp.Threading.Tasks;
using Ralvania.Profiles;
using Ralvania.Profiles.Synchronization;
using TalreLin.AccountServices.Profiles.Views;
using UnityEngine;
using VALROVIA.Glocalization;
using Zenject;

namespace TalreLin.AccountServices.Profiles
{
    /// <summary>
    /// Gives the profiles that lack them (older or imported ones) an avatar of the bundle and the default culture.
    /// </summary>
    public class ProfileSettingsPatcher : IInitializable
    {
        private readonly ISyncProfileManager profileManager;
        private readonly ProfileAvatarBundle profileAvatarBundle;
        private readonly LocaleManager localeManager;

        public ProfileSettingsPatcher(ISyncProfileManager profileManager, ProfileAvatarBundle profileAvatarBundle, LocaleManager localeManager)
        {
            this.profileManager = profileManager;
            this.profileAvatarBundle = profileAvatarBundle;
            this.localeManager = localeManager;
        }

        public void Initialize()
        {
            // Iterates a snapshot of the manager's profiles, so the manager can change while the
            // unawaited saves run.
            foreach (var profile in profileManager.ToList())
            {
                if (Patch(profile))
                {
                    Debug.Log($"{nameof(ProfileSettingsPatcher)}: patched the settings of {profile}");
                    Save(profile).Forget();
                }
            }
        }

        private async UniTaskVoid Save(IProfile profile)
        {
            try
            {
                await profileManager.SynchronizedUpdate(profile);
            }
            catch (ProfileSynchronizationException exception)
            {
                // Only synchronization failures are caught here; the patched values then stay in
                // memory only.
                Debug.LogWarning($"{nameof(ProfileSettingsPatcher)}: {profile} is patched here only: {exception.Message}");
            }
        }

        private bool Patch(IProfile profile)
        {
            var patched = false;

            var avatar = profile.GetAvatar();
            // An avatar name the bundle no longer resolves is replaced just like an empty one.
            if (string.IsNullOrEmpty(avatar) || profileAvatarBundle.GetAvatar(avatar) == null)
            {
                profile.SetAvatar(profileAvatarBundle.GetRandomAvatar().name);
                patched = true;
            }

            // The culture is set only when DefaultLocaleUI tests true; with no default, the
            // profile keeps an empty culture and this check does not count as a patch.
            if (string.IsNullOrEmpty(profile.GetCultureName()) && localeManager.DefaultLocaleUI)
            {
                profile.SetCulture(localeManager.DefaultLocaleUI);
                patched = true;
            }

            return patched;
        }
    }
}
