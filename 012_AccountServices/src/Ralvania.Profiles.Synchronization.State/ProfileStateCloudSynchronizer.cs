/*
 * Passes commits straight between the cloud-storage synchronizer base and the profile's state
 * manager, which it owns and disposes along with itself.
 */
using System.Collections.Generic;
using Ralvania.CloudStorage;
using Ralvania.Synchronization;

namespace Ralvania.Profiles.Synchronization.State
{
    // Synchronizes a profile's game state, through its state manager, with its blob in the cloud storage
    public class ProfileStateCloudSynchronizer : CloudStorageSynchronizer, ISynchronizer<IProfile>
    {
        public ProfileStateCloudSynchronizer(IProfile profile, IProfileStateManager stateManager, ICloudStorageService cloudStorageService, string resourcePath, IEnumerable<ISynchronizationTrigger> triggers, Settings settings)
            : base(cloudStorageService, resourcePath, triggers, settings)
        {
            Entity = profile;
            StateManager = stateManager;
        }

        public IProfile Entity { get; }

        public IProfileStateManager StateManager { get; }

        protected override ICommit GetLocalCommit()
        {
            return StateManager.GetState();
        }

        protected override void SetLocalCommit(ICommit commit)
        {
            // SetState may throw ProfileStateSynchronizationException when the state cannot be
            // restored now; it is not caught here.
            StateManager.SetState(commit);
        }

        public override void Dispose()
        {
            // The base is disposed before the state manager it reads from.
            base.Dispose();
            StateManager.Dispose();
        }
    }
}
