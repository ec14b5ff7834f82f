/*
 * Implemented by ClaimService over HTTP and by ClaimServiceStub in memory.
 */
using System.Threading;
using Cysharp.Threading.Tasks;

namespace VALROVIA.Backend.UserBackend
{
    public interface IClaimService
    {
        UniTask<ClaimInfo[]> GetClaimsInfo(CancellationToken cancellationToken = default);
    }
}
