using System.Collections.Generic;
using System.Linq;
using Ralvania.Profiles;
using Ralvania.Synchronization;

namespace TalreLin.AccountServices.Profiles.Synchronization
{
    /// <summary>
    /// Synchronizes a profile through all of its synchronizers in turn: its game state, its metadata, its user on the
    /// backend.
    /// </summary>
    public class ProfileSynchronizer : CompositeSynchronizer<IProfile>
    {
        public ProfileSynchronizer(
            IProfile profile,
            List<global::Zenject.IFactory<IProfile, ISynchronizer<IProfile>>> synchronizerFactories,
            IEnumerable<ISynchronizationTrigger> triggers)
            : base(profile, synchronizerFactories.Select(factory => factory.Create(profile)).ToList(), triggers)
        {
        }
    }
}
