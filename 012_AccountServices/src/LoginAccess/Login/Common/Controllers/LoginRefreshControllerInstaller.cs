/*
 * Binds the given settings for injection into LoginRefreshController only. The controller is bound
 * as one shared instance under all its interfaces, so Zenject runs its Initialize and Dispose.
 */
using Zenject;

namespace TalreLin.AccountServices.Login
{
    public class LoginRefreshControllerInstaller : Installer<LoginRefreshController.Settings, LoginRefreshControllerInstaller>
    {
        private readonly LoginRefreshController.Settings settings;

        public LoginRefreshControllerInstaller(LoginRefreshController.Settings settings)
        {
            this.settings = settings;
        }

        public override void InstallBindings()
        {
            Container
                .BindInstance(settings)
                .WhenInjectedInto<LoginRefreshController>();

            Container
                .BindInterfacesTo<LoginRefreshController>()
                .AsSingle();

        }
    }
}
