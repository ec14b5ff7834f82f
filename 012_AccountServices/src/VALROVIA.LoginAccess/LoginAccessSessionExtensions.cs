using System.Threading;
using Cysharp.Threading.Tasks;
using VALROVIA.Backend.UserBackend;

namespace VALROVIA.LoginAccess
{
    public static class LoginAccessSessionExtensions
    {
        /// <summary>The current user, after a refresh if the session expired; throws <see cref="LoginAccessException"/> when no one is logged in.</summary>
        public static async UniTask<IUserInfo> CheckOrRefreshSession(this ILoginAccessController controller, CancellationToken cancellationToken = default)
        {
            if (!controller.LoggedIn)
                throw new LoginAccessException("No user is logged in");

            if (!controller.SessionExpired)
                return controller.CurrentUser;

            return await controller.RefreshSession(cancellationToken);
        }
    }
}
