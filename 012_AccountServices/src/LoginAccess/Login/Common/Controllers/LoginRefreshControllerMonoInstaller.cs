/*
 * Scene installer that exposes LoginRefreshController settings in the inspector. It passes them to
 * LoginRefreshControllerInstaller, which adds the bindings to this context's container.
 */
using UnityEngine;
using Zenject;
using VALROVIA.LoginAccess;
using UnityEngine.SceneManagement;
using Cysharp.Threading.Tasks;
using TalreLin.Views.Spinners;
using TalreLin.ApplicationEvents;
using TalreLin.SceneFieldUtility;

namespace TalreLin.AccountServices.Login
{
    public class LoginRefreshControllerMonoInstaller : MonoInstaller
    {
        [SerializeField]
        public LoginRefreshController.Settings settings;

        public override void InstallBindings()
        {
            LoginRefreshControllerInstaller
                .Install(
                    Container,
                    settings
                );
        }
    }
}
