/*
 * Builds a metadata synchronizer for each profile, all of them on the one shared cloud storage
 * service.
 */
using System.Collections.Generic;
using Ralvania.Synchronization;

namespace Ralvania.Profiles.Synchronization.Metadata
{
    public class ProfileDataSynchronizerFactory : IFactory<IProfile, ISynchronizer<IProfile>>
    {
        private readonly ICloudStorageServiceWithRefreshableToken cloudStorageService;
        private readonly IFactory<IEnumerable<ISynchronizationTrigger>> triggersFactory;
        private readonly IFactory<CloudStorageSynchronizer.Settings> settingsFactory;

        public ProfileDataSynchronizerFactory(ICloudStorageServiceWithRefreshableToken cloudStorageService, IFactory<IEnumerable<ISynchronizationTrigger>> triggersFactory, IFactory<CloudStorageSynchronizer.Settings> settingsFactory)
        {
            this.cloudStorageService = cloudStorageService;
            this.triggersFactory = triggersFactory;
            this.settingsFactory = settingsFactory;
        }

        public ISynchronizer<IProfile> Create(IProfile profile)
        {
            // Each profile's blob lives at its id followed by /metadata, e.g. id p1 gives
            // p1/metadata; each call asks the factories for new triggers and settings, and a null
            // factory passes null instead.
            return new ProfileDataCloudSynchronizer(profile, cloudStorageService, $"{profile.Id}/metadata", triggersFactory?.Create(), settingsFactory?.Create());
        }
    }
}
