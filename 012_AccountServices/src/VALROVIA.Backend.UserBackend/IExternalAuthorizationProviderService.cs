using System.Threading;
using Cysharp.Threading.Tasks;
using VALROVIA.Backend.Authenticator;

namespace VALROVIA.Backend.UserBackend
{
    /// <summary>
    /// Tokens for another service (the profiles' cloud storage), one per profile the current user may act for.
    /// </summary>
    public interface IExternalAuthorizationProviderService : IAuthenticable
    {
        UniTask<string> GetAuthorizationToken(string userId, CancellationToken cancellationToken = default);
    }
}
