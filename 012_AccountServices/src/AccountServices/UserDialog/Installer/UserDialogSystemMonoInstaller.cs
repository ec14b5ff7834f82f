/*
 * Runs UserDialogSystemInstaller with the manager assigned in the inspector, so its bindings go
 * into this installer's container.
 */
using UnityEngine;
using Zenject;

namespace TalreLin.AccountServices.UserDialog
{
    public class UserDialogSystemMonoInstaller : MonoInstaller
    {
        [SerializeField] private UserDialogManager userDialogManager;

        public override void InstallBindings()
        {
            UserDialogSystemInstaller.Install(Container, this.userDialogManager);
        }
    }
}
