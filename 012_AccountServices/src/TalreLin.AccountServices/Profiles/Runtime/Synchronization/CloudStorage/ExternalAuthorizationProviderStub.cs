/*
 * Serves authorization tokens from a serialized list of user id and token entries rather than from
 * a backend call.
 */
using Cysharp.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using VALROVIA.Backend;
using VALROVIA.Backend.Authenticator;
using VALROVIA.Backend.UserBackend;

namespace TalreLin.AccountServices.Profiles.Synchronization.CloudStorage
{
    [Serializable]
    public class ExternalAuthorizationProviderStub : IExternalAuthorizationProviderService, IAuthenticable
    {
        [Serializable]
        public class Entry
        {
            public string userId;
            public string authToken;
        }

        [SerializeField] private List<Entry> entries;

        public IEnumerable<Entry> Entries
        {
            get { return entries; }
            set
            {
                // The setter replaces the contents in place and creates the list when
                // deserialization left it null; value must not be null.
                entries = entries ?? new List<Entry>();
                entries.Clear();
                entries.AddRange(value);
            }
        }

        public UniTask<string> GetAuthorizationToken(string userId, CancellationToken cancellationToken = default)
        {
            // When a user id appears twice, the first entry wins. An unknown id yields a faulted
            // task carrying NotFound rather than a thrown exception, so callers see the error when
            // they await.
            var entry = entries.FirstOrDefault(e => e.userId == userId);
            if (entry != null)
            {
                return UniTask.FromResult(entry.authToken);
            }

            // HttpStatusCode 404 = NotFound
            return UniTask.FromException<string>(new BackendException(System.Net.HttpStatusCode.NotFound, $"UserId {userId} is not known"));
        }

        public IAuthenticator Authenticator { get; set; }
    }
}
