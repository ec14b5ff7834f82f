/*
 * Binds the given settings, then binds IAppReleaseService as one shared instance. That instance is
 * the stub, which answers from the settings' stubReleases, when useStub is set, and the HTTP
 * service otherwise; both get the settings by injection.
 */
using Zenject;

namespace TalreLin.AccountServices.AppVersion.Releases
{
    public class AppReleaseServiceInstaller : Installer<AppReleaseServiceSettings, AppReleaseServiceInstaller>
    {
        private readonly AppReleaseServiceSettings settings;

        public AppReleaseServiceInstaller(AppReleaseServiceSettings settings)
        {
            this.settings = settings;
        }

        public override void InstallBindings()
        {
            Container.BindInstance(settings);
            if (settings.useStub)
                Container.Bind<IAppReleaseService>().To<AppReleaseServiceStub>().AsSingle();
            else
                Container.Bind<IAppReleaseService>().To<AppReleaseService>().AsSingle();
        }
    }
}
