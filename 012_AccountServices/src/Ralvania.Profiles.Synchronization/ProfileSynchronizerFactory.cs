using System.Collections.Generic;
using System.Linq;
using Ralvania.Synchronization;

namespace Ralvania.Profiles.Synchronization
{
    // A profile's synchronizer: the synchronizers of each factory, in turn
    public class ProfileSynchronizerFactory : IFactory<IProfile, ISynchronizer<IProfile>>
    {
        private readonly IEnumerable<IFactory<IProfile, ISynchronizer<IProfile>>> factories;
        private readonly IFactory<IEnumerable<ISynchronizationTrigger>> triggersFactory;

        public ProfileSynchronizerFactory(IEnumerable<IFactory<IProfile, ISynchronizer<IProfile>>> factories, IFactory<IEnumerable<ISynchronizationTrigger>> triggersFactory)
        {
            // A null factory list gives each profile a composite with no children.
            this.factories = factories ?? Enumerable.Empty<IFactory<IProfile, ISynchronizer<IProfile>>>();
            this.triggersFactory = triggersFactory;
        }

        public ISynchronizer<IProfile> Create(IProfile profile)
        {
            // Children are created at once, in the factories' order, and the composite gets its
            // own triggers from the triggers factory, or null when there is none.
            return new CompositeSynchronizer<IProfile>(profile, factories.Select(factory => factory.Create(profile)).ToList(), triggersFactory?.Create());
        }
    }
}
