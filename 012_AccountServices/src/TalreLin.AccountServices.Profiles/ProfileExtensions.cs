/*
 * Reads and writes the account services' fields of a profile as strings in its metadata
 * dictionary: the avatar name, the culture name, and the groups as one JSON list. ToViewData
 * gathers these into view data and resolves the avatar through the bundle. Groups are read and
 * rewritten whole on each change, keyed by id. A group with the local id marks a profile created
 * on the device, and IsOnline tests for its absence.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TalreLin.AccountServices.Localization;
using TalreLin.AccountServices.Profiles.Views;
using Ralvania.Profiles;
using UnityEngine;
using VALROVIA.Backend.UserBackend;

namespace TalreLin.AccountServices.Profiles
{
    /// <summary>
    /// The account services' data of a profile (avatar, culture, classes), kept in its metadata.
    /// </summary>
    public static class ProfileExtensions
    {
        private const string AvatarKey = "avatar";
        private const string CultureKey = "culture";
        /// <summary>
        /// The groups are stored under this key as JsonUtility JSON of GroupList, which wraps the
        /// list because JsonUtility needs an object at the top level.
        /// </summary>
        private const string GroupsKey = "groups";

        /// <summary>The class of the profiles created on the device rather than by the backend.</summary>
        private const string LocalGroupId = "local";

        private const string LocalGroupLabelKey = "TalreLin.Profiles.LocalClassLabel";
        private const string LocalGroupLabel = "Local";

        /// <summary>
        /// The attribute is needed for JsonUtility to read and write the class.
        /// </summary>
        [Serializable]
        private class GroupList
        {
            public List<GroupInfo> groups = new List<GroupInfo>();
        }

        public static ProfileViewData ToViewData(this IProfile profile, ProfileAvatarBundle bundle, bool interactable = true)
        {
            return new ProfileViewData
            {
                id = profile.Id,
                name = profile.Nickname,
                avatar = bundle.GetAvatar(profile.GetAvatar()),
                groups = profile.GetGroupViewDatas().ToList(),
                interactable = interactable,
            };
        }

        public static string GetAvatar(this IProfile profile)
        {
            // A missing key gives null rather than throwing.
            return profile.Metadata.TryGetValue(AvatarKey, out var avatar) ? avatar : null;
        }

        public static void SetAvatar(this IProfile profile, string avatar)
        {
            profile.Metadata[AvatarKey] = avatar;
        }

        public static string GetCultureName(this IProfile profile)
        {
            return profile.Metadata.TryGetValue(CultureKey, out var culture) ? culture : null;
        }

        public static CultureInfo GetCulture(this IProfile profile)
        {
            var cultureName = profile.GetCultureName();
            // An empty or missing name gives null, while a name CultureInfo does not recognise
            // throws.
            return string.IsNullOrEmpty(cultureName) ? null : new CultureInfo(cultureName);
        }

        public static void SetCulture(this IProfile profile, CultureInfo culture)
        {
            // Only the culture's name is stored, for example "fr-FR", which GetCulture turns back
            // into a CultureInfo.
            profile.Metadata[CultureKey] = culture.Name;
        }

        public static IEnumerable<GroupInfo> GetGroups(this IProfile profile)
        {
            // A missing key or an empty string means no groups.
            if (!profile.Metadata.TryGetValue(GroupsKey, out var json) || string.IsNullOrEmpty(json))
            {
                return Enumerable.Empty<GroupInfo>();
            }
            return JsonUtility.FromJson<GroupList>(json).groups;
        }

        public static void AddGroup(this IProfile profile, GroupInfo group)
        {
            // Any group with the same id is removed before the new one is appended, so ids stay
            // unique and an updated group moves to the end. For example, adding a group with id
            // "a" to [a, b] gives [b, a].
            var groups = profile.GetGroups().Where(g => g.Id != group.Id).ToList();
            groups.Add(group);
            profile.Metadata[GroupsKey] = JsonUtility.ToJson(new GroupList { groups = groups });
        }

        public static void AddLocalGroup(this IProfile profile)
        {
            // The label is localized, falling back to "Local" when the lookup gives null.
            profile.AddGroup(new GroupInfo
            {
                Id = LocalGroupId,
                Name = LegacyLocalizationManager.GetWithFallback(LocalGroupLabelKey, LocalGroupLabel) ?? LocalGroupLabel,
                Code = string.Empty,
            });
        }

        public static IEnumerable<ProfileViewData.Group> GetGroupViewDatas(this IProfile profile)
        {
            // Each group is converted by the explicit cast defined on ProfileViewData.Group.
            return profile.GetGroups().Select(g => (ProfileViewData.Group) g);
        }

        /// <summary>A profile of the backend, rather than one created on the device.</summary>
        public static bool IsOnline(this IProfile profile)
        {
            // All is true for an empty sequence, so a profile without any group counts as online.
            return profile.GetGroups().All(g => g.Id != LocalGroupId);
        }
    }
}
