namespace TellaRel.Profiles {
    using System;
    using System.Linq;
    using System.Threading;
    using Cysharp.Threading.Tasks;
    using Ralvania.Profiles;
    using Ralvania.Profiles.Service;
    using Ralvania.Profiles.Synchronization;
    using Ralvania.Profiles.Synchronization.Metadata;
    using Ralvania.Profiles.Synchronization.State;
    using Ralvania.Synchronization;
    using TellaRel.Runtime.Profiles;

    public class SyncProfileManager : Ralvania.Profiles.Synchronization.SyncProfileManager {
        private readonly IFactory<IProfile,IProfileStateManager> profileStateManagerFactory;
        private readonly IProfileService service;
        private readonly ISynchronizerManager<IProfile> synchronizerManager;

        public SyncProfileManager(IFactory<IProfile, IProfileStateManager> profileStateManagerFactory, IProfileManager manager, IProfileService service, ISynchronizerManager<IProfile> synchronizerManager) : base(manager, service, synchronizerManager) {
            this.profileStateManagerFactory = profileStateManagerFactory;
            this.service = service;
            this.synchronizerManager = synchronizerManager;
        }

        public override async UniTask<IProfile> SynchronizedCreate(string nickname, CancellationToken cancellationToken = default(CancellationToken)) {
            var profile = await service.Create(nickname, cancellationToken);
            if (Count == 0 && profileStateManagerFactory != null) {
                new ProfileAutoStateTransferor(profileStateManagerFactory).TryAutoStateTransfer(profile);
            }
            Add(profile);
            return profile;
        }

        public override async UniTask<IProfile> SynchronizedDelete(IProfile profile, CancellationToken cancellationToken = default(CancellationToken)) {
            if (!Contains(profile)) throw new ArgumentException($"Profile {profile} is unknown");
            await service.Delete(profile, cancellationToken);
            if (synchronizerManager.GetOrCreate(profile) is CompositeSynchronizer<IProfile> synchronizers) {
                foreach (CloudStorageSynchronizer cloudSynchronizer
                    in synchronizers.Synchronizers
                                    .OfType<CloudStorageSynchronizer>()) { }
            }
            Remove(profile);
            return profile;
        }
    }
}
