/*
 * Builds the base cloud state synchronizer for one profile. Its state manager comes from that
 * profile's session, obtained or created through the session manager. Its cloud storage service
 * comes from a factory given the profile, and its remote path comes from the provider with the
 * resource name "state".
 */
using System.Collections.Generic;
using Ralvania.Profiles;
using Ralvania.Profiles.Session;
using Ralvania.Profiles.Synchronization.State;
using Ralvania.Synchronization;

namespace TalreLin.AccountServices.Profiles.Synchronization
{
    /// <summary>
    /// Synchronizes a profile's game state with the app's "state" resource of the profile in the cloud storage,
    /// through the profile's own authorization.
    /// </summary>
    public class ProfileStateCloudSynchronizer : Ralvania.Profiles.Synchronization.State.ProfileStateCloudSynchronizer
    {
        /// <summary>
        /// Everything is created inside the base constructor call, so each synchronizer gets its
        /// own state manager and storage service for its own profile.
        /// </summary>
        public ProfileStateCloudSynchronizer(
            IProfileCloudResourcePathProvider resourcePathProvider,
            IProfile profile,
            IProfileSessionManager profileSessionManager,
            global::Zenject.IFactory<IProfileSession, IProfileStateManager> stateManagerFactory,
            global::Zenject.IFactory<IProfile, ICloudStorageServiceWithRefreshableToken> cloudStorageServiceFactory,
            IEnumerable<ISynchronizationTrigger> triggers,
            Settings settings)
            : base(
                profile,
                stateManagerFactory.Create(profileSessionManager.GetOrCreate(profile)),
                cloudStorageServiceFactory.Create(profile),
                resourcePathProvider.GetRemoteResourcePath(profile, "state"),
                triggers,
                settings)
        {
        }
    }
}
