/*
 * Serves profile requests from a private in-memory list: each public method first waits the
 * configured delay, then reads or changes the list. Profiles go in and out as copies made by Copy,
 * so callers never hold the stored instances. Lookups by id go through Find, which throws
 * KeyNotFoundException for an unknown id instead of returning null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;

namespace Ralvania.Profiles.Service
{
    // Stands in for the profile backend: keeps the profiles in memory and answers after a delay
    public class ProfileServiceStub : IProfileService
    {
        private readonly List<IProfile> profiles;
        private readonly float delay;

        public ProfileServiceStub(IEnumerable<IProfile> profiles, float delay)
        {
            // A null sequence gives an empty store; null entries are dropped and the rest copied,
            // so later edits to the caller's profiles don't reach the store.
            this.profiles = (profiles ?? Enumerable.Empty<IProfile>()).Where(p => p != null).Select(Copy).ToList();
            this.delay = delay;
        }

        public async UniTask<IProfile> Create(string nickname, CancellationToken cancellationToken = default)
        {
            // A cancellation during the delay throws before the list is touched, and every method
            // here waits the same way.
            await Wait(cancellationToken);
            var profile = new Profile(Guid.NewGuid().ToString(), nickname);
            profiles.Add(profile);
            return Copy(profile);
        }

        public async UniTask<IProfile> Delete(IProfile profile, CancellationToken cancellationToken = default)
        {
            await Wait(cancellationToken);
            // Find throws for an unknown id, so deleting a missing profile fails rather than doing
            // nothing; the caller's own instance is returned.
            profiles.Remove(Find(profile.Id));
            return profile;
        }

        public async UniTask<IProfile> Update(IProfile profile, CancellationToken cancellationToken = default)
        {
            await Wait(cancellationToken);
            var stored = Find(profile.Id);
            // Replaces the stored entry at its own position with a copy of the caller's profile.
            profiles[profiles.IndexOf(stored)] = Copy(profile);
            return profile;
        }

        public async UniTask<IProfile> Get(string id, CancellationToken cancellationToken = default)
        {
            await Wait(cancellationToken);
            return Copy(Find(id));
        }

        public async UniTask<IEnumerable<IProfile>> GetProfiles(CancellationToken cancellationToken = default)
        {
            await Wait(cancellationToken);
            return profiles.Select(Copy).ToList();
        }

        private IProfile Find(string id)
        {
            return profiles.FirstOrDefault(p => p.Id == id) ?? throw new KeyNotFoundException($"Profile {id} not found");
        }

        private UniTask Wait(CancellationToken cancellationToken)
        {
            return UniTask.Delay(TimeSpan.FromSeconds(delay), cancellationToken: cancellationToken);
        }

        private static IProfile Copy(IProfile profile)
        {
            var copy = new Profile(profile.Id, profile.Nickname);
            foreach (var entry in profile.Metadata)
            {
                copy.Metadata[entry.Key] = entry.Value;
            }

            return copy;
        }
    }
}
