using Ralvania.CloudStorage.SasProvider;
using VALROVIA.Backend.Authenticator;

namespace TalreLin.AccountServices.Profiles.Synchronization.CloudStorage
{
    /// <summary>
    /// A provider of shared access signatures whose requests its authenticator signs.
    /// </summary>
    public interface IAuthenticableSasProviderService : ISasProviderService, IAuthenticable
    {
    }
}
