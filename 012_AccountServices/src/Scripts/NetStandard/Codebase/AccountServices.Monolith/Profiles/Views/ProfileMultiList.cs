/*
 * Tabbed wrapper around a ProfileListView: it holds the full profile data list and shows rows only
 * for profiles whose groups include the selected tab. Populate replaces the data, rebuilds one tab
 * per distinct group name and then syncs the rows; switching tabs syncs them again. Selection
 * changes from rows are written back into the data list so Profiles stays current across tabs, and
 * actions and selection are forwarded outward. Its Settings carry the tab prefab and the inner
 * list's settings, copied into the ProfileListView in Start and on each assignment of Setting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace TalreLin.AccountServices.Profiles.Views
{
    public class ProfileMultiList : valrovia.ViewSystem.View
    {
        [Serializable]
        public class Settings
        {
            [SerializeField] public Toggle tabPrefab;
            [SerializeField] public ProfileListView.Settings listSettings;
        }
        
        [Header("Profile Multi List")]
        [SerializeField] private Settings settings;
        [SerializeField] private ProfileListView profileList;
        [SerializeField] private ToggleGroup toggleGroup;
        /// <summary>
        /// Data for all tabs; rows exist only for the current tab.
        /// </summary>
        [SerializeField] private List<ProfileViewData> profiles;
        
        public event ProfileListView.ProfileListItemActionEvent onProfileAction;
        public event ProfileListView.ProfileListItemEvent onProfileSelectionChanged;
        
        public IEnumerable<ProfileListItemView> ProfileItems => profileList.ProfileItems;
        public IEnumerable<ProfileViewData> Profiles => profiles;
        
        /// <summary>
        /// Name of the first toggle that is on, or null when none is, in which case no profile
        /// counts as in the current tab.
        /// </summary>
        private string CurrentTab => 
            toggleGroup.GetComponentsInChildren<Toggle>()
                .FirstOrDefault(t => t.isOn)?.name;
        
        public Settings Setting
        {
            get => settings;
            set
            {
                settings = value;
                PropagateSettingsToListSubComponent();
            }
        }

        /// <summary>
        /// Copies field by field into the list's own Settings object rather than replacing it, so
        /// the ProfileListView keeps the same instance.
        /// </summary>
        void PropagateSettingsToListSubComponent()
        {
            profileList.Setting.profileListItemPrefab = settings.listSettings.profileListItemPrefab;
            profileList.Setting.emptyMessageEnabled = settings.listSettings.emptyMessageEnabled;
        }
        
        void Awake()
        {
            // Removes tabs placed in the scene before Populate builds the real ones.
            ClearTabs();
        }

        public override void Start()
        {
            base.Start();
            PropagateSettingsToListSubComponent();
            profileList.onProfileAction += OnProfileAction;
            profileList.onProfileSelectionChanged += OnProfileSelectionChanged;
        }

        void OnProfileAction(ProfileListItemView profile, string action)
        {
            onProfileAction?.Invoke(profile, action);
        }
        
        void OnProfileSelectionChanged(ProfileListItemView profile)
        {
            // Finds the data entry with the row's id and replaces it with the row's current data,
            // which the row's OnSelectionChange has just updated.
            var index = -1;
            var counter = 0;
            foreach (var p in profiles)
            {
                if (p.id == profile.Profile.id)
                {
                    index = counter;
                    break;
                }
                counter++;
            }
            if (index >= 0)
            {
                profiles[index] = profile.Profile;
            }
            onProfileSelectionChanged?.Invoke(profile);
        }
        
        void OnDestroy()
        {
            profileList.onProfileAction -= onProfileAction;
            profileList.onProfileSelectionChanged -= OnProfileSelectionChanged;
            profileList.onProfileSelectionChanged -= onProfileSelectionChanged;
        }
        
        public void Populate(IEnumerable<ProfileViewData> profiles)
        {
            // Copies the input, so later changes to the caller's sequence do not reach this list.
            this.profiles = profiles.ToList();
            RefreshTabs();
            RefreshProfiles();
        }
        
        void RefreshTabs()
        {
            // Lazy query, re-evaluated against profiles on each use including every Contains call
            // below. A tab's GameObject name is its group name, which is how existing tabs are
            // found.
            var groups = profiles.SelectMany(p => p.groups).Select(g => g.name).Distinct();
            foreach (var group in groups)
            {
                // Find looks only at direct children, by name.
                if (!toggleGroup.transform.Find(group))
                {
                    var tab = Instantiate(settings.tabPrefab, toggleGroup.transform);
                    tab.name = group;
                    tab.GetComponentInChildren<Text>().text = group;
                    tab.group = toggleGroup;
                    toggleGroup.RegisterToggle(tab);
                }
            }
            foreach (var tab in toggleGroup.GetComponentsInChildren<Toggle>())
            {
                if (!groups.Contains(tab.name))
                {
                    // Clearing the group marks the tab as removed: Destroy is deferred, so the tab
                    // still appears in GetComponentsInChildren below and is skipped by the group
                    // check.
                    tab.group = null;
                    toggleGroup.UnregisterToggle(tab);
                    Destroy(tab.gameObject);
                }
            }
            var tabs = toggleGroup.GetComponentsInChildren<Toggle>();
            // A tab is switched on only when none is active yet; because its listener is already
            // attached, turning it on runs OnTabChanged, and NotifyToggleOn turns the others off.
            var firstTab = !toggleGroup.ActiveToggles().Any();
            foreach (var tab in tabs)
            {
                if (tab.group != toggleGroup)
                {
                    continue;
                }
                tab.onValueChanged.AddListener(OnTabChanged);
                if (firstTab)
                {
                    firstTab = false;
                    tab.isOn = true;
                    toggleGroup.NotifyToggleOn(tab);
                }
            }
        }

        void RefreshProfiles()
        {
            // First every profile gets a row, then rows are destroyed whose id left the data or
            // whose groups lack the current tab, then the rest are sorted by FullName. With tab X,
            // a profile in groups X and Y keeps its row, while one only in Y is created and then
            // destroyed.
            foreach (var profile in profiles)
            {
                if (!profileList.ContainsProfileItem(profile.id))
                {
                    profileList.CreateProfileItem(profile);
                }
            }
            foreach (var profile in profileList.ProfileItems)
            {
                if (!ContainsProfileItem(profile.Profile.id) || !IsProfileInCurrentTab(profile.Profile))
                {
                    Destroy(profile.gameObject);
                }
            }
            profileList.OrderBy(profile => profile.FullName);
        }
        
        public void Clear()
        {
            // Tabs are left in place.
            profiles.Clear();
            profileList.Clear();
        }
        
        void ClearTabs()
        {
            // Destroy is deferred, so the toggles remain until the end of the frame.
            foreach (var toggle in toggleGroup.GetComponentsInChildren<Toggle>())
            {
                Destroy(toggle.gameObject);
            }
        }
        
        void OnTabChanged(bool value)
        {
            // Toggles in a group also fire for the tab turned off; only the newly selected tab
            // triggers a refresh.
            if (!value)
            {
                return;
            }
            RefreshProfiles();
        }
        
        bool IsProfileInCurrentTab(ProfileViewData profile)
        {
            return profile.groups.Select(g => g.name).Contains(CurrentTab);
        }
        
        public bool ContainsProfileItem(string id)
        {
            foreach (var profile in profiles)
            {
                if (profile.id == id)
                {
                    return true;
                }
            }
            return false;
        }
        
        public void CreateProfileItem(ProfileViewData profile)
        {
            // Ids are unique in the data list; a duplicate throws before anything changes.
            if (ContainsProfileItem(profile.id))
            {
                throw new ArgumentException($"The profile {profile.id} is already contained");
            }
            profiles.Add(profile);
            // The row is made only if the profile belongs to the selected tab; otherwise it
            // appears once its tab is chosen.
            if (IsProfileInCurrentTab(profile) && !profileList.ContainsProfileItem(profile.id))
            {
                profileList.CreateProfileItem(profile);
            }
        }
        
        public void RemoveProfileItem(string id)
        {
            if (!ContainsProfileItem(id))
            {
                throw new ArgumentException($"The profile {id} is not contained");
            }
            // Removes every data entry with the id, then the row if one is shown.
            profiles.RemoveAll(p => p.id == id);
            if (profileList.ContainsProfileItem(id))
            {
                profileList.RemoveProfileItem(id);
            }
        }
        
        public ProfileListItemView GetProfileItem(string id)
        {
            // Only rows for the current tab exist, so this throws for profiles held in other tabs.
            return profileList.GetProfileItem(id);
        }
    }
}
