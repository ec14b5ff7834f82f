/*
 * Storage stub with a settable Authenticator, so it can be used wherever an authenticable cloud
 * storage service is injected.
 */
using Ralvania.CloudStorage.Stubs;
using VALROVIA.Backend.Authenticator;

namespace TalreLin.AccountServices.Profiles.Synchronization.CloudStorage
{
    public class AuthenticableCloudStorageServiceStub : CloudStorageServiceStub, IAuthenticableCloudStorageService
    {
        public IAuthenticator Authenticator { get; set; }

        public AuthenticableCloudStorageServiceStub(string authToken, INetworkStub networkStub, ICloudStorageStub storageStub)
            : base(authToken, networkStub, storageStub)
        {
        }
    }
}
