using System;
using System.Collections;
using System.Collections.Generic;
using Ralvania.Profiles.Storage;

namespace Ralvania.Profiles
{
    public class ProfileManager : IProfileManager
    {
        public const int DefaultCapacity = 10;

        public event ProfileHandler onAdded;
        public event ProfileHandler onRemoved;
        public event ProfileHandler onSelected;
        public event ProfileHandler onUpdated;

        public ProfileManager(int capacity = DefaultCapacity)
        {
            throw new NotImplementedException();
        }

        public ProfileManager(IEnumerable<IProfile> profiles, int capacity = DefaultCapacity)
        {
            throw new NotImplementedException();
        }

        public IProfile Current
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public int Count => throw new NotImplementedException();

        public int Capacity => throw new NotImplementedException();

        public IProfile Get(string id) => throw new NotImplementedException();

        public bool Contains(IProfile profile) => throw new NotImplementedException();

        public void Add(IProfile profile) => throw new NotImplementedException();

        public void Remove(IProfile profile) => throw new NotImplementedException();

        public void Update(IProfile profile) => throw new NotImplementedException();

        public void Clear() => throw new NotImplementedException();

        public IDisposable Subscribe(IObserver<ProfileManagerState> observer) => throw new NotImplementedException();

        public IEnumerator<IProfile> GetEnumerator() => throw new NotImplementedException();

        public ProfileManagerState GetState() => throw new NotImplementedException();

        public void SetState(ProfileManagerState state) => throw new NotImplementedException();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
