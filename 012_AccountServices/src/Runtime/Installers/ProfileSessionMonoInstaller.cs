/*
 * Binds the scene-configured avatar bundle unless an outer container already supplies one, then
 * runs the shared session installer and queues the optional reset command for injection.
 */
using TalreLin.AccountServices.Commands;
using TalreLin.AccountServices.Profiles.Views;
using Ralvania.Profiles;
using Ralvania.Profiles.Session;
using Zenject;
using TalreLin.AccountServices.Profiles.Installers;
using UnityEngine;

namespace TalreLin.AccountServices.Profiles.Installers
{
    public class ProfileSessionMonoInstaller : MonoInstaller
    {
        [InjectOptional][SerializeField]
        private ProfileAvatarBundle profileAvatarBundle;

        [InjectOptional]
        private ResetProgressionCommand resetProgressionCommand;
        public override void InstallBindings()
        {
            if (!Container.HasBinding<ProfileAvatarBundle>())
            {
                Container.BindInstance(profileAvatarBundle);
            }

            // Must come after the bundle binding, because the session installer injects the avatar
            // bundle to pick a random avatar for a fallback profile.
            ProfileSessionInstaller.Install(Container);

            if (resetProgressionCommand != null)
            {
                Container.QueueForInject(resetProgressionCommand);
            }
        }
    }
}
