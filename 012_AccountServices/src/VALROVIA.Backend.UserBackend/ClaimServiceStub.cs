/*
 * Answers GetClaimsInfo from the shared backend stub state, going through the network stub, then
 * the authenticator stub, then the claims lookup.
 */
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using VALROVIA.Backend.UserBackend.Testing;

namespace VALROVIA.Backend.UserBackend
{
    public class ClaimServiceStub : IClaimService
    {
        private readonly IBackendStub backend;
        private readonly IAuthenticatorStub authenticator;
        private readonly INetworkStub network;

        public ClaimServiceStub(IBackendStub backend, IAuthenticatorStub authenticator, INetworkStub network)
        {
            this.backend = backend;
            this.authenticator = authenticator;
            this.network = network;
        }

        public async UniTask<ClaimInfo[]> GetClaimsInfo(CancellationToken cancellationToken = default)
        {
            // Because the network step runs first, an offline stub fails with a network error even
            // when unauthenticated.
            await network.Transfer(cancellationToken);
            authenticator.Authenticate();
            // A null CurrentUserId is swapped out before the lookup because Dictionary throws on a
            // null key; a user without an entry gets an empty array, and each claim is copied so
            // callers can't edit the shared list.
            return backend.Claims.TryGetValue(backend.CurrentUserId ?? "", out var claims)
                ? claims.Select(c => new ClaimInfo { Name = c.Name, Type = c.Type }).ToArray()
                : new ClaimInfo[0];
        }
    }
}
