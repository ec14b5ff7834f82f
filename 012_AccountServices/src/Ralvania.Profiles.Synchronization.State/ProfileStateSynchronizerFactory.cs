/*
 * Builds a game-state synchronizer for each profile, giving each its own state manager from the
 * state manager factory.
 */
using System.Collections.Generic;
using Ralvania.Synchronization;

namespace Ralvania.Profiles.Synchronization.State
{
    public class ProfileStateSynchronizerFactory : IFactory<IProfile, ISynchronizer<IProfile>>
    {
        private readonly ICloudStorageServiceWithRefreshableToken cloudStorageService;
        private readonly IFactory<IEnumerable<ISynchronizationTrigger>> triggersFactory;
        private readonly IFactory<IProfile, IProfileStateManager> stateManagerFactory;
        private readonly IFactory<CloudStorageSynchronizer.Settings> settingsFactory;

        public ProfileStateSynchronizerFactory(ICloudStorageServiceWithRefreshableToken cloudStorageService, IFactory<IEnumerable<ISynchronizationTrigger>> triggersFactory, IFactory<IProfile, IProfileStateManager> stateManagerFactory, IFactory<CloudStorageSynchronizer.Settings> settingsFactory)
        {
            this.cloudStorageService = cloudStorageService;
            this.triggersFactory = triggersFactory;
            this.stateManagerFactory = stateManagerFactory;
            this.settingsFactory = settingsFactory;
        }

        public ISynchronizer<IProfile> Create(IProfile profile)
        {
            // The blob path is the profile id followed by /state. Unlike the trigger and settings
            // factories, the state manager factory is called without a null check, so it must be
            // set; each call makes a new state manager that is disposed with its synchronizer.
            return new ProfileStateCloudSynchronizer(profile, stateManagerFactory.Create(profile), cloudStorageService, $"{profile.Id}/state", triggersFactory?.Create(), settingsFactory?.Create());
        }
    }
}
