/*
 * Makes one AppVersionManager, shared by every consumer in this container.
 */
using Zenject;

namespace TalreLin.AccountServices.AppVersion
{
    public class AppVersionInstaller : Installer<AppVersionInstaller>
    {
        public override void InstallBindings()
        {
            Container.Bind<AppVersionManager>().AsSingle();
        }
    }
}
