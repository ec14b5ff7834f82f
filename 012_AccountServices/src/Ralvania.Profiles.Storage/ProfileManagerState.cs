/*
 * Serializable snapshot of a profile manager's profiles and of its current selection, held as a
 * string.
 */
using System;
using System.Collections.Generic;

namespace Ralvania.Profiles.Storage
{
    [Serializable]
    public class ProfileManagerState
    {
        public List<Profile> profiles = new List<Profile>();

        public string current;
    }
}
