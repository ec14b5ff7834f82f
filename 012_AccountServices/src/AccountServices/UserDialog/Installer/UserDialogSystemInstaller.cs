/*
 * Binds a given UserDialogManager as IUserDialogManager and injects every IUserDialogProvider
 * found under it. Uninstall removes that binding if it is present.
 */
using Zenject;

namespace TalreLin.AccountServices.UserDialog
{
    public class UserDialogSystemInstaller : Installer<UserDialogManager, UserDialogSystemInstaller>
    {
        private readonly UserDialogManager manager;

        public UserDialogSystemInstaller(UserDialogManager manager)
        {
            this.manager = manager;
        }

        public override void InstallBindings()
        {
            Container.Bind<IUserDialogManager>().FromInstance(this.manager);

            // GetComponentsInChildren also searches the manager's own GameObject and, by default,
            // skips inactive children.
            foreach(var provider in this.manager.GetComponentsInChildren<IUserDialogProvider>()) {
                Container.Inject(provider);
            }
        }

        public static void Uninstall(DiContainer container)
        {
            if(container.HasBinding<IUserDialogManager>())
                container.Unbind<IUserDialogManager>();
        }
    }
}
