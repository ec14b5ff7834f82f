/*
 * Keeps an ordered list of profiles, identified by Id and capped at Capacity, plus a current
 * profile that is always one of the stored instances. Each mutation first raises its per-profile
 * event, then pushes a full GetState snapshot to every subscribed observer; this is how
 * ProfileManagerStorer persists changes. Lookups compare Ids rather than references, so a
 * different object with a known Id counts as contained. SetState replaces everything and notifies
 * observers without raising the per-profile events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Ralvania.Profiles.Storage;
using Ralvania.Synchronization;

namespace Ralvania.Profiles
{
    public class ProfileManager : IProfileManager
    {
        public const int DefaultCapacity = 10;

        public event ProfileHandler onAdded;
        public event ProfileHandler onRemoved;
        public event ProfileHandler onSelected;
        public event ProfileHandler onUpdated;

        private readonly List<IProfile> profiles = new List<IProfile>();
        private readonly List<IObserver<ProfileManagerState>> observers = new List<IObserver<ProfileManagerState>>();
        private IProfile current;

        [Zenject.Inject]
        public ProfileManager(int capacity = DefaultCapacity)
        {
            Capacity = capacity;
        }

        public ProfileManager(IEnumerable<IProfile> profiles, int capacity = DefaultCapacity)
            : this(capacity)
        {
            // Null entries are dropped.
            this.profiles.AddRange(profiles.Where(p => p != null));
        }

        public IProfile Current
        {
            get => current;
            set
            {
                // A profile counts as known by its Id, and the stored instance with that Id
                // becomes current, which may be a different object from the one passed in.
                if (value != null && !Contains(value))
                {
                    throw new ArgumentException($"Profile {value} is unknown");
                }

                var profile = value == null ? null : Get(value.Id);
                // Selecting the instance that is already current does nothing: no event and no
                // notification.
                if (ReferenceEquals(current, profile))
                {
                    return;
                }

                current = profile;
                // Clearing the selection with null raises no onSelected but still notifies
                // observers.
                if (current != null)
                {
                    onSelected?.Invoke(current);
                }

                Notify();
            }
        }

        public int Count => profiles.Count;

        public int Capacity { get; }

        public IProfile Get(string id)
        {
            // First profile whose Id matches by ordinal string equality, or null.
            return profiles.FirstOrDefault(p => p.Id == id);
        }

        public bool Contains(IProfile profile)
        {
            return profile != null && Get(profile.Id) != null;
        }

        public void Add(IProfile profile)
        {
            if (profile == null)
            {
                throw new ArgumentNullException(nameof(profile));
            }

            // A second profile with an Id already present is rejected, even if it is a different
            // object.
            if (Contains(profile))
            {
                throw new ArgumentException($"Profile {profile} is already added");
            }

            // With the default capacity of 10, the eleventh Add throws and the list is left
            // unchanged.
            if (Count >= Capacity)
            {
                throw new InvalidOperationException($"Profile capacity ({Capacity}) reached, cannot add {profile}");
            }

            profiles.Add(profile);
            onAdded?.Invoke(profile);
            Notify();
        }

        public void Remove(IProfile profile)
        {
            // The stored instance with the matching Id is removed and passed to onRemoved. A null
            // or unknown profile is ignored without error.
            var removed = profile == null ? null : Get(profile.Id);
            if (removed == null)
            {
                return;
            }

            profiles.Remove(removed);
            // Removing the current profile deselects it without raising onSelected.
            if (ReferenceEquals(current, removed))
            {
                current = null;
            }

            onRemoved?.Invoke(removed);
            Notify();
        }

        // The profile replaces the one with the same id
        public void Update(IProfile profile)
        {
            // A null profile or an unknown Id throws.
            var index = profile == null ? -1 : profiles.FindIndex(p => p.Id == profile.Id);
            if (index < 0)
            {
                throw new ArgumentException($"Profile {profile} is unknown");
            }

            // If the replaced instance was current, the new one becomes current, so Current never
            // points at an object that is no longer in the list.
            if (ReferenceEquals(current, profiles[index]))
            {
                current = profile;
            }

            profiles[index] = profile;
            onUpdated?.Invoke(profile);
            Notify();
        }

        public void Clear()
        {
            // Copied before clearing so that onRemoved fires for each former profile, in list
            // order, after the list is already empty.
            var removed = profiles.ToList();
            profiles.Clear();
            current = null;
            foreach (var profile in removed)
            {
                onRemoved?.Invoke(profile);
            }

            Notify();
        }

        public ProfileManagerState GetState()
        {
            // Profiles pass through ToStorable, so existing Profile instances go in as they are,
            // not copied. The current profile is stored only by its Id.
            return new ProfileManagerState
            {
                profiles = profiles.Select(ToStorable).ToList(),
                current = current?.Id
            };
        }

        public void SetState(ProfileManagerState state)
        {
            profiles.Clear();
            current = null;
            if (state?.profiles != null)
            {
                // Null profiles and profiles with a null or empty Id are dropped. For duplicate
                // Ids only the first is kept, e.g. ids [a, b, a] give [a, b].
                profiles.AddRange(state.profiles.Where(p => p != null && !string.IsNullOrEmpty(p.Id)).GroupBy(p => p.Id).Select(g => g.First()));
            }

            // The current Id is resolved against the restored list, so an Id that isn't among them
            // leaves no current profile.
            current = state?.current == null ? null : Get(state.current);
            Notify();
        }

        public IDisposable Subscribe(IObserver<ProfileManagerState> observer)
        {
            // Subscribing the same observer twice keeps a single entry.
            if (!observers.Contains(observer))
            {
                observers.Add(observer);
            }

            return new Unsubscriber<ProfileManagerState>(observers, observer);
        }

        public IEnumerator<IProfile> GetEnumerator()
        {
            // Enumerates a copy, so event handlers may change the manager while a caller iterates.
            return profiles.ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Other IProfile implementations are copied, metadata included, into a Profile, so the
        /// snapshot holds only the serializable type.
        /// </summary>
        private static Profile ToStorable(IProfile profile)
        {
            if (profile is Profile storable)
            {
                return storable;
            }

            var copy = new Profile(profile.Id, profile.Nickname);
            foreach (var entry in profile.Metadata)
            {
                copy.Metadata[entry.Key] = entry.Value;
            }

            return copy;
        }

        private void Notify()
        {
            // No snapshot is built when nobody listens.
            if (observers.Count == 0)
            {
                return;
            }

            var state = GetState();
            // Iterates a copy so an observer can unsubscribe inside OnNext. Every observer
            // receives the same snapshot instance.
            foreach (var observer in observers.ToList())
            {
                observer.OnNext(state);
            }
        }
    }
}
