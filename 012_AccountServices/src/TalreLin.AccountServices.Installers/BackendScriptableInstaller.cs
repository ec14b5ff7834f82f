using System;
using TalreLin.AccountServices.Backend;
using TalreLin.AccountServices.Login;
using TalreLin.AccountServices.Login.Controllers;
using TalreLin.AccountServices.Profiles.Synchronization.CloudStorage;
using TalreLin.AccountServices.Storage;
using UnityEngine;
using VALROVIA.Backend.OAuth;
using VALROVIA.Backend.UserBackend;
using VALROVIA.Backend.UserBackend.Testing;
using VALROVIA.LoginAccess;
using VALROVIA.Persistence;
using Zenject;

namespace TalreLin.AccountServices.Installers
{
    /// <summary>
    /// Installs the backend (its clients, or their in-memory stubs), the OAuth sign-in and the login of students and
    /// teachers on them.
    /// </summary>
    [CreateAssetMenu(menuName = "TalreLin/Account Services/Create BackendScriptableInstaller", fileName = "BackendScriptableInstaller")]
    public class BackendScriptableInstaller : StandaloneScriptableInstaller<ILoginAccessController>
    {
        [Serializable]
        public class Settings
        {
            public bool useStubs;
            public bool isDev;
        }

        /// <summary>Where the backend and the sign-in server of one environment are.</summary>
        [Serializable]
        public class Environment
        {
            public BackendSettings backend;
            public OAuthSettings oauth;
            public ConnectionChecker.Settings connectionChecker;
        }

        [Inject(Optional = true), SerializeField]
        private Settings settings;

        [SerializeField] private Environment production;
        [SerializeField] private Environment development;
        [SerializeField] private LoginAccessController.Settings loginAccessSettings;
        [SerializeField] private ExternalAuthorizationProviderStub externalAuthorizationProviderStub;

        public override void InstallBindings()
        {
            var environment = settings.isDev ? development : production;

            Container.BindInstance(environment.backend);
            Container.BindInstance(environment.connectionChecker).WhenInjectedInto<ConnectionChecker>();
            Container.BindInterfacesTo<ConnectionChecker>().AsSingle();

            Container.BindInstance(environment.oauth);
            Container.BindInterfacesTo<OAuthManager>().AsSingle();
            Container.BindInterfacesTo<OAuthenticator>().AsSingle();

            if (settings.useStubs)
                InstallServiceStubs(environment.backend.host);
            else
                InstallServices(environment.backend.host);

            Container.Bind<AuthenticatorBinder>().AsSingle().NonLazy();

            InstallLogin();
        }

        private void InstallServices(string host)
        {
            ISerializor<string> serializor = new JsonSerializor();

            Container.BindInterfacesTo<UserStudentService>().AsSingle().WithArguments(host, serializor);
            Container.BindInterfacesTo<UserTeacherService>().AsSingle().WithArguments(host, serializor);
            Container.BindInterfacesTo<GroupService>().AsSingle().WithArguments(host, serializor);
            Container.BindInterfacesTo<ClaimService>().AsSingle().WithArguments(host, serializor);
            Container.BindInterfacesTo<ExternalAuthorizationProviderService>().AsSingle().WithArguments(host, serializor);
        }

        // The backend in memory; teachers have no stub, their service stays the backend's.
        private void InstallServiceStubs(string host)
        {
            ISerializor<string> serializor = new JsonSerializor();

            Container.Bind<IBackendStub>().To<BackendStub>().AsSingle();
            Container.Bind<IAuthenticatorStub>().FromInstance(new AuthenticatorStub(true));
            Container.Bind<INetworkStub>().To<NetworkStub>().AsSingle();

            Container.BindInterfacesTo<VALROVIA.Backend.UserBackend.Stubs.UserStudentService>().AsSingle().WithArguments(string.Empty, serializor);
            Container.BindInterfacesTo<UserTeacherService>().AsSingle().WithArguments(host, serializor);
            Container.BindInterfacesTo<GroupServiceStub>().AsSingle();
            Container.BindInterfacesTo<ClaimServiceStub>().AsSingle();
            Container.BindInterfacesTo<ExternalAuthorizationProviderStub>().FromInstance(externalAuthorizationProviderStub);
        }

        private void InstallLogin()
        {
            Container.BindInterfacesAndSelfTo<UserTypeManager>().AsSingle().WithArguments(UserType.Student);
            Container.Bind<IUserService<IUserInfo>>().To<UserServiceAdapter>().AsSingle();

            Container.BindInstance(loginAccessSettings);
            Container.Bind<ILoginAccessController>().To<LoginAccessController>().AsSingle()
                .WhenInjectedInto(typeof(LoginAccessControllerMultiplexer), typeof(StudentLoginAccessController), typeof(TeacherLoginAccessController));
            Container.Bind<StudentLoginAccessController>().AsSingle();
            Container.Bind<TeacherLoginAccessController>().AsSingle();
            Container.BindInterfacesAndSelfTo<LoginAccessControllerMultiplexer>().AsSingle();

            if (!Container.HasBinding<DataStorageManager>())
                Container.BindInterfacesAndSelfTo<DataStorageManager>().AsSingle().WithArguments(new DataStorageManager.Settings());
        }
    }
}
