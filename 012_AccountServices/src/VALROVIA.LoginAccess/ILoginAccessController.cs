using System.Threading;
using Cysharp.Threading.Tasks;
using VALROVIA.Backend.UserBackend;

namespace VALROVIA.LoginAccess
{
    public delegate void LoginAccessUserCallback(IUserInfo userInfo);

    public interface ILoginAccessController
    {
        IUserInfo CurrentUser { get; }

        bool LoggedIn { get; }

        bool LoggingIn { get; }

        bool SessionExpired { get; }

        event LoginAccessUserCallback OnCurrentUserChanged;

        UniTask<IUserInfo> RefreshSession(CancellationToken cancellationToken = default);

        UniTask<IUserInfo> Login(CancellationToken cancellationToken = default);

        /// <summary>Returns the user that was logged in. <paramref name="forceLogout"/> ends the local session even when the server cannot be told.</summary>
        UniTask<IUserInfo> Logout(CancellationToken cancellationToken = default, bool forceLogout = false);

        void LoadSession();
    }
}
