/*
 * Fetches the current user's claims from /claims through BackendService.Send, which adds the
 * authorization header and parses the JSON array.
 */
using System.Threading;
using Cysharp.Threading.Tasks;
using VALROVIA.Persistence;

namespace VALROVIA.Backend.UserBackend
{
    public class ClaimService : BackendService, IClaimService
    {
        public ClaimService(string host, ISerializor<string> serializor) : base(host, serializor)
        {
        }

        public UniTask<ClaimInfo[]> GetClaimsInfo(CancellationToken cancellationToken = default)
        {
            // A null body means no upload handler, so the GET carries no body.
            return Send<ClaimInfo[]>("GET", "/claims", null, cancellationToken);
        }
    }
}
