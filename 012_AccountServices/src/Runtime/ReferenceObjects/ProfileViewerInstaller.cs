/*
 * Converts the injected profile into view data once, at install time, binds that snapshot, and
 * binds a shared ProfileViewRefresher under its interfaces and its own type.
 */
using TalreLin.AccountServices.Profiles.Controller;
using TalreLin.AccountServices.Profiles.Views;
using Ralvania.Profiles;
using UnityEngine;
using Zenject;

namespace TalreLin.AccountServices.Profiles.Installers
{
    public class ProfileViewerInstaller : MonoInstaller
    {
        [Inject]
        private IProfile profile;

        [Inject]
        private ProfileAvatarBundle profileAvatarBundle;

        public override void InstallBindings()
        {
            // Both the profile and the bundle are required injections, so they must already be
            // bound in a parent container.
            ProfileViewData profileViewData = profile.ToViewData(profileAvatarBundle);
            Debug.Log($"====> (7) profile {profile}, profileViewData.avatar {profileViewData.avatar?.name}, profile.avatar {profile.GetAvatar()}");

            Container.BindInstance(profileViewData);
            Container.BindInterfacesAndSelfTo<ProfileViewRefresher>().AsSingle();
        }
    }
}
