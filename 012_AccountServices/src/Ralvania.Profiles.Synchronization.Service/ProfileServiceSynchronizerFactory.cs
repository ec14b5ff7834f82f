/*
 * Builds a nickname synchronizer for each profile, all of them sharing one profile service.
 */
using System.Collections.Generic;
using Ralvania.Profiles.Service;
using Ralvania.Synchronization;

namespace Ralvania.Profiles.Synchronization.Service
{
    public class ProfileServiceSynchronizerFactory : IFactory<IProfile, ISynchronizer<IProfile>>
    {
        private readonly IProfileService service;
        private readonly IFactory<IEnumerable<ISynchronizationTrigger>> triggersFactory;
        private readonly IFactory<SynchronizerBase.DebugSettings> debugSettingsFactory;

        public ProfileServiceSynchronizerFactory(IProfileService service, IFactory<IEnumerable<ISynchronizationTrigger>> triggersFactory, IFactory<SynchronizerBase.DebugSettings> debugSettingsFactory)
        {
            this.service = service;
            this.triggersFactory = triggersFactory;
            this.debugSettingsFactory = debugSettingsFactory;
        }

        public ISynchronizer<IProfile> Create(IProfile profile)
        {
            // Each call asks the factories for new triggers and debug settings; a null factory
            // passes null, which is also the synchronizer's default for debug settings.
            return new ProfileServiceSynchronizer(profile, service, triggersFactory?.Create(), debugSettingsFactory?.Create());
        }
    }
}
