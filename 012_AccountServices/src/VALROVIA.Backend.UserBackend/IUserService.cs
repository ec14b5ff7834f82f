using System.Threading;
using Cysharp.Threading.Tasks;

namespace VALROVIA.Backend.UserBackend
{
    /// <summary>
    /// The user the backend knows the current authorization as.
    /// </summary>
    public interface IUserService<T> where T : IUserInfo
    {
        UniTask<T> GetUserInfo(CancellationToken cancellationToken = default);
    }
}
