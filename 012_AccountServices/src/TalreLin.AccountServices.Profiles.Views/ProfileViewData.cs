/*
 * Serializable data a profile view shows: the id, the name, the avatar sprite, the profile's
 * groups as plain structs, and flags for selection and interactability, with interactable true by
 * default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using VALROVIA.Backend.UserBackend;

namespace TalreLin.AccountServices.Profiles.Views
{
    /// <summary>
    /// What the profile views show of a profile.
    /// </summary>
    [Serializable]
    public class ProfileViewData
    {
        [Serializable]
        public struct Group
        {
            public string id;
            public string name;
            public string code;

            /// <summary>
            /// The explicit conversion copies the id, name and code of a backend group into the
            /// struct.
            /// </summary>
            public static explicit operator Group(GroupInfo groupInfo)
            {
                return new Group { id = groupInfo.Id, name = groupInfo.Name, code = groupInfo.Code };
            }
        }

        public string id;
        public string name;
        public Sprite avatar;
        /// <summary>
        /// Starts empty, so FullName shows just the name until groups are set.
        /// </summary>
        public List<Group> groups = new List<Group>();
        public bool selected;
        public bool interactable = true;

        /// <summary>The name followed by the profile's classes, if any.</summary>
        public string FullName => groups.Count == 0 ? name : $"{name} ({string.Join(", ", groups.Select(g => g.name))})";
    }
}
