/*
 * Binds one shared ProfileUserViewRefresher instance under each interface it implements, not under
 * its own type.
 */
using TalreLin.AccountServices.Profiles.Controller;
using UnityEngine;
using Zenject;

namespace TalreLin.AccountServices.Profiles.Installers
{
    public class ProfileUserRefresherInstaller : MonoInstaller<ProfileUserRefresherInstaller>
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesTo<ProfileUserViewRefresher>().AsSingle();
        }
    }
}
