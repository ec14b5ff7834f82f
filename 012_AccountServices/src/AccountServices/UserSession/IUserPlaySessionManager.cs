/*
 * Declares asynchronous start and quit operations for a user play session.
 */
using Cysharp.Threading.Tasks;

namespace TalreLin.AccountServices.UserSession
{
    public interface IUserPlaySessionManager
    {
        UniTask Start();
        UniTask Quit();
    }
}
