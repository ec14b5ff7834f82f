/*
 * Declares a capped collection of profiles with one selectable current profile. It raises a
 * per-profile event on add, remove, select and update, and its whole state can be read, restored
 * and observed.
 */
using System;
using System.Collections.Generic;
using Ralvania.Profiles.Storage;
using VALROVIA.Core;

namespace Ralvania.Profiles
{
    public interface IProfileManager : IEnumerable<IProfile>, IObservable<ProfileManagerState>, IStateable<ProfileManagerState>
    {
        event ProfileHandler onAdded;
        event ProfileHandler onRemoved;
        event ProfileHandler onSelected;
        event ProfileHandler onUpdated;

        IProfile Current { get; set; }

        int Count { get; }

        int Capacity { get; }

        IProfile Get(string id);

        bool Contains(IProfile profile);

        void Add(IProfile profile);

        void Remove(IProfile profile);

        void Update(IProfile profile);

        void Clear();
    }
}
