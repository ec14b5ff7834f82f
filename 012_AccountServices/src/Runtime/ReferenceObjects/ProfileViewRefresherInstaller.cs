/*
 * Picks one refresher for the context: the selection-following one when refreshOnSelected is set,
 * otherwise a fixed-profile refresher when an IProfile was injected, otherwise the one that tracks
 * updates to the manager's current profile.
 */
using TalreLin.AccountServices.Profiles.Controller;
using TalreLin.AccountServices.Profiles.Views;
using Ralvania.Profiles;
using UnityEngine;
using Zenject;

namespace TalreLin.AccountServices.Profiles.Installers
{
    public class ProfileViewRefresherInstaller : MonoInstaller
    {
        [InjectOptional]
        private IProfile profile;

        [SerializeField] private bool refreshOnSelected;

        public override void InstallBindings()
        {
            // The serialized flag wins even when a profile is available.
            if (refreshOnSelected)
            {
                Container.BindInterfacesAndSelfTo<CurrentProfileSelectedViewRefresher>().AsSingle();
            }
            else if(profile != null)
            {
                Container.BindInterfacesTo<ProfileViewRefresher>().AsSingle();
            }
            else
            {
                Container.BindInterfacesTo<CurrentProfileViewRefresher>().AsSingle();
            }
        }
    }
}
