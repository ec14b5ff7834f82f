/*
 * Adapts the SAS-based storage service to the authenticable interface by routing its Authenticator
 * to the SAS provider, which is also handed to the base class.
 */
using Ralvania.CloudStorage.SasProvider;
using System.Collections.Generic;
using VALROVIA.Backend.Authenticator;

namespace TalreLin.AccountServices.Profiles.Synchronization.CloudStorage
{
    public class AuthenticableCloudStorageSasService : CloudStorageSasService, IAuthenticableCloudStorageService
    {
        private readonly IAuthenticableSasProviderService authenticableSasProviderService;
        private readonly Dictionary<string, string> headers = new Dictionary<string, string>();

        public AuthenticableCloudStorageSasService(IBlobStorageService blobStorageService, IAuthenticableSasProviderService authenticableSasProviderService)
            : base(authenticableSasProviderService, blobStorageService)
        {
            this.authenticableSasProviderService = authenticableSasProviderService;
        }

        /// <summary>
        /// The getter and setter both go straight to the provider, and this class keeps no copy, so
        /// the provider and this service always report the same authenticator.
        /// </summary>
        public IAuthenticator Authenticator
        {
            get => authenticableSasProviderService.Authenticator;
            set => authenticableSasProviderService.Authenticator = value;
        }
    }
}
