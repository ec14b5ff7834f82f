/*
 * Resolves the profile a session context will use and binds it together with its session. The
 * profile comes from an injected binding, else the current session's profile, else the manager's
 * current profile, else a new "auto" profile with a local group and a random avatar. If no session
 * is current, the session manager then creates one for that profile and sets it up.
 */
using UnityEngine;
using Ralvania.Profiles;
using Ralvania.Profiles.Session;
using Ralvania.Profiles.Synchronization;
using Zenject;
using TalreLin.AccountServices.Profiles.Views;

namespace TalreLin.AccountServices.Profiles.Installers
{
    public class ProfileSessionInstaller : Installer<ProfileSessionInstaller>
    {
        [InjectOptional] private IProfile profile;
        [Inject] private ISyncProfileManager profiles;
        [Inject] private IProfileSessionManager profileSessionManager;
        [Inject] private ProfileAvatarBundle profileAvatarBundle;

        private IProfile GetProfileFromCurrentSession()
        {
            if(profileSessionManager.GetCurrent() == null)
                return null;

            return profileSessionManager.GetCurrent().Profile;
        }

        private IProfile GetFallbackOnTheFlyProfile()
        {
            if (profiles.Current != null)
                return profiles.Current;

            var autoProfile = new Profile
            {
                Id = "auto",
                Nickname = "Auto",
            };

            autoProfile.AddLocalGroup();
            autoProfile.SetAvatar(profileAvatarBundle.GetRandomAvatar().name);
            return autoProfile;
        }

        public override void InstallBindings()
        {
            Debug.Log("Installing profile context");
            profile = profile ?? GetProfileFromCurrentSession();
            profile = profile ?? GetFallbackOnTheFlyProfile();

            if (profile == null)
                throw new System.InvalidOperationException("The ProfileSessionInstaller cannot install without a profile");

            // An existing session is kept as it is, even when it belongs to a different profile
            // than the one resolved.
            if (profileSessionManager.GetCurrent() == null)
                profileSessionManager.GetOrCreate(profile).Setup();

            // A profile already bound in this container is left in place; the session is bound
            // either way, from whatever is current after setup.
            if (!Container.HasBinding<IProfile>())
                Container.Bind<IProfile>().FromInstance(profile);
            Container.Bind<IProfileSession>().FromInstance(profileSessionManager.GetCurrent());
        }
    }
}
