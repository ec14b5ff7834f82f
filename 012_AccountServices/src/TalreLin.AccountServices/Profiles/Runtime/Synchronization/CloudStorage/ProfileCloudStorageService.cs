/*
 * Cloud storage scoped to one profile that also acts as the authenticator of the inner storage
 * service. Every storage call is forwarded unchanged. The inner service, whose Authenticator is
 * set to this object in the constructor, adds a bearer header built from Token. RefreshToken
 * fetches that token from the external authorization provider by profile id, while the provider
 * itself receives the separately injected authenticator. RefreshToken must finish before requests
 * carry a usable token.
 */
using Cysharp.Threading.Tasks;
using Ralvania.CloudStorage;
using Ralvania.CloudStorage.Models;
using Ralvania.Profiles;
using Ralvania.Synchronization;
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using VALROVIA.Backend.Authenticator;
using VALROVIA.Backend.UserBackend;
using Zenject;

namespace TalreLin.AccountServices.Profiles.Synchronization.CloudStorage
{
    public class ProfileCloudStorageService : ICloudStorageServiceWithRefreshableToken, IInitializable, IAuthenticator
    {
        private readonly IProfile profile;
        private readonly IAuthenticableCloudStorageService service;
        private readonly IExternalAuthorizationProviderService authProvider;

        /// <summary>
        /// Null until the first successful RefreshToken, which is the only place it is set.
        /// </summary>
        public string Token { get; private set; }

        public ProfileCloudStorageService(IProfile profile, IAuthenticableCloudStorageService service, IAuthenticator authenticator, IExternalAuthorizationProviderService authProvider)
        {
            this.profile = profile;
            this.service = service;
            this.authProvider = authProvider;
            service.Authenticator = this;
            authProvider.Authenticator = authenticator;
        }

        /// <summary>
        /// False before any refresh, and also when the provider returned an empty token.
        /// </summary>
        public bool CanAuthenticate => !string.IsNullOrEmpty(Token);

        public void AuthenticateRequestHeaders(Dictionary<string, string> headers)
        {
            // Uses Add, so a headers dictionary that already holds Authorization throws; the
            // callers shown clear the dictionary or fill it from base headers first. A null Token
            // still produces the header "Bearer ".
            headers.Add("Authorization", $"Bearer {Token}");
        }

        public void Initialize()
        {
        }

        public async UniTask RefreshToken(CancellationToken cancellationToken)
        {
            // If the provider faults, for example with NotFound for an unknown id in the stub,
            // Token keeps its previous value.
            var token = await authProvider.GetAuthorizationToken(profile.Id, cancellationToken);
            Token = token;
        }

        public UniTask<UpdateResult> Create(CreateRequest create, string resourcePath, IProgress<float> progress = null, CancellationToken cancellationToken = default)
        {
            return service.Create(create, resourcePath, progress, cancellationToken);
        }

        public UniTask<ReadResult> Read(string resourcePath, IProgress<float> progress = null, CancellationToken cancellationToken = default)
        {
            return service.Read(resourcePath, progress, cancellationToken);
        }

        public UniTask<UpdateResult> Update(UpdateRequest update, string resourcePath, IProgress<float> progress = null, CancellationToken cancellationToken = default)
        {
            return service.Update(update, resourcePath, progress, cancellationToken);
        }

        public UniTask<MetadataResult> GetMetadata(string resourcePath, IProgress<float> progress = null, CancellationToken cancellationToken = default)
        {
            return service.GetMetadata(resourcePath, progress, cancellationToken);
        }

        public UniTask Delete(string resourcePath, string md5Hash, IProgress<float> progress = null, CancellationToken cancellationToken = default)
        {
            return service.Delete(resourcePath, md5Hash, progress, cancellationToken);
        }

        public UniTask<MetadataListResult> GetMetadataList(IProgress<float> progress = null, CancellationToken cancellationToken = default)
        {
            return service.GetMetadataList(progress, cancellationToken);
        }
    }
}
