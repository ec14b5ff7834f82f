using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using VALROVIA.Backend.OAuth;
using VALROVIA.Backend.UserBackend;
using VALROVIA.Persistence;

namespace VALROVIA.LoginAccess
{
    public class LoginAccessController : ILoginAccessController
    {
        [Serializable]
        public class Settings
        {
        }

        [Serializable]
        public class State
        {
            public IUserInfo userInfo;
            public AuthorizationToken token;
        }

        private readonly IOAuthManager oauthManager;
        private readonly IUserService<IUserInfo> userService;
        private readonly IFullDataStorage storage;
        private readonly Settings settings;

        public LoginAccessController(IOAuthManager oauthManager, IUserService<IUserInfo> userService, IFullDataStorage storage, Settings settings)
        {
            this.oauthManager = oauthManager;
            this.userService = userService;
            this.storage = storage;
            this.settings = settings;
        }

        public IUserInfo CurrentUser => throw new NotImplementedException();

        public bool LoggedIn => throw new NotImplementedException();

        public bool LoggingIn => throw new NotImplementedException();

        public bool SessionExpired => throw new NotImplementedException();

        public event LoginAccessUserCallback OnCurrentUserChanged;

        public UniTask<IUserInfo> RefreshSession(CancellationToken cancellationToken = default) => throw new NotImplementedException();

        public UniTask<IUserInfo> Login(CancellationToken cancellationToken = default) => throw new NotImplementedException();

        public UniTask<IUserInfo> Logout(CancellationToken cancellationToken = default, bool forceLogout = false) => throw new NotImplementedException();

        public void LoadSession() => throw new NotImplementedException();
    }
}
