/*
 * Builds a profile's synchronizer by asking each wrapped factory for its own synchronizer and
 * handing that list, with the shared triggers, to CompositeSynchronizer.
 */
using System.Collections.Generic;
using System.Linq;
using Ralvania.Profiles;
using Ralvania.Synchronization;

namespace TellaRel.Profiles
{
    // A profile's synchronizer: the synchronizers of each factory in turn, run by the given triggers
    public class ProfileCompositeSynchronizerFactory : IFactory<IProfile, ISynchronizer<IProfile>>
    {
        private readonly List<IFactory<IProfile, ISynchronizer<IProfile>>> factories;
        private readonly IEnumerable<ISynchronizationTrigger> triggers;

        public ProfileCompositeSynchronizerFactory(IEnumerable<IFactory<IProfile, ISynchronizer<IProfile>>> factories, IEnumerable<ISynchronizationTrigger> triggers)
        {
            // The factory list is copied once here, so later changes to the passed sequence never
            // reach Create.
            this.factories = factories.ToList();
            // Null triggers become an empty sequence, so the composite always receives a non-null
            // set.
            this.triggers = triggers ?? Enumerable.Empty<ISynchronizationTrigger>();
        }

        public ISynchronizer<IProfile> Create(IProfile profile)
        {
            // Each call creates fresh child synchronizers in the order the factories were given.
            return new CompositeSynchronizer<IProfile>(profile, factories.Select(factory => factory.Create(profile)).ToList(), triggers);
        }
    }
}
