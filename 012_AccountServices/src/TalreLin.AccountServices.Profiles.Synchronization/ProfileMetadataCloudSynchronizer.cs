using System.Collections.Generic;
using Ralvania.Profiles;
using Ralvania.Profiles.Synchronization.Metadata;
using Ralvania.Synchronization;

namespace TalreLin.AccountServices.Profiles.Synchronization
{
    /// <summary>
    /// Synchronizes a profile's metadata (avatar, culture, classes...) with the app's "metadata" resource of the
    /// profile in the cloud storage, through the profile's own authorization.
    /// </summary>
    public class ProfileMetadataCloudSynchronizer : ProfileDataCloudSynchronizer
    {
        public ProfileMetadataCloudSynchronizer(
            IProfileCloudResourcePathProvider resourcePathProvider,
            IProfile profile,
            global::Zenject.IFactory<IProfile, ICloudStorageServiceWithRefreshableToken> cloudStorageServiceFactory,
            IEnumerable<ISynchronizationTrigger> triggers,
            Settings settings)
            : base(
                profile,
                cloudStorageServiceFactory.Create(profile),
                resourcePathProvider.GetRemoteResourcePath(profile, "metadata"),
                triggers,
                settings)
        {
        }
    }
}
