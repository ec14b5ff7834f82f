using System;
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;
using Ralvania.CloudStorage;
using UnityEngine;

namespace Ralvania.Synchronization
{
    /// <summary>
    /// Synchronizes a local commit with the blob at a resource path: pushes the newer local one, restores the newer
    /// remote one (RestoringNewest), skips when both are the same.
    /// </summary>
    public abstract class CloudStorageSynchronizer : SynchronizerBase
    {
        [Serializable]
        public class Settings
        {
            public int tooManyRequestsPauseDuration = 5000;
            public int backendIssuePauseDuration = 15000;
            public bool debug;
            public Color debugColor = Color.white;
        }

        protected CloudStorageSynchronizer(ICloudStorageService cloudStorageService, string resourcePath, IEnumerable<ISynchronizationTrigger> triggers, Settings settings)
            : base(triggers)
        {
            throw new NotImplementedException();
        }

        protected abstract ICommit GetLocalCommit();

        /// <summary>Restores the remote commit locally; throws when it can't now (e.g. during a play session).</summary>
        protected abstract void SetLocalCommit(ICommit commit);

        protected override UniTask<SynchronizationState> DoSynchronize(CancellationToken cancellationToken)
        {
            throw new NotImplementedException();
        }
    }
}
