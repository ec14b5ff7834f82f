/*
 * Tells whether the internet appears reachable; TellaRelBootstrap implements it.
 */
namespace TellaRel
{
    public interface IInternetReachabilityProvider
    {
        bool IsInternetReachable { get; }
    }
}
