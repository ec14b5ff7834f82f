using Ralvania.CloudStorage;
using VALROVIA.Backend.Authenticator;

namespace TalreLin.AccountServices.Profiles.Synchronization.CloudStorage
{
    /// <summary>
    /// A cloud storage whose requests its authenticator signs.
    /// </summary>
    public interface IAuthenticableCloudStorageService : ICloudStorageService, IAuthenticable
    {
    }
}
