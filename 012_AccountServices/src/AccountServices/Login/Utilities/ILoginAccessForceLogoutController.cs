/*
 * Declares an asynchronous force-logout operation that yields an IUserInfo result.
 */
using Cysharp.Threading.Tasks;
using VALROVIA.Backend.UserBackend;

namespace TalreLin.AccountServices.Login.Utilities
{
	public interface ILoginAccessForceLogoutController
	{
		UniTask<IUserInfo> ForceLogout();
	}
}
