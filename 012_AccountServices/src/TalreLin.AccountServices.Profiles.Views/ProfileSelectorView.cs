/*
 * Lists profiles as buttons under a content transform. The ProfileViewData entries are kept in a
 * list and their buttons in a dictionary keyed by id. Populate appends data and creates buttons,
 * then Refresh writes each button's label, avatar and selection mark from its data. A click on an
 * unselected profile selects it and raises onProfileSelected, and a click on the selected one
 * raises onProfileLaunched. RemoveAllProfiles destroys the buttons and empties both collections
 * and the selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using valrovia.ViewSystem;

namespace TalreLin.AccountServices.Profiles.Views
{
    /// <summary>
    /// The profiles to choose from, one button each: a tap selects a profile, a tap on the selected one launches it.
    /// </summary>
    public class ProfileSelectorView : View
    {
        [SerializeField] private Transform content;
        [SerializeField] private Button profilePrefab;
        [SerializeField] private List<ProfileViewData> profiles = new List<ProfileViewData>();

        private readonly Dictionary<string, Button> items = new Dictionary<string, Button>();
        private string selectedId;

        public event Action<string> onProfileSelected;
        public event Action<string> onProfileLaunched;

        public IEnumerable<ProfileViewData> Profiles => profiles;

        /// <summary>
        /// Falls back to the view's own transform when no content is set.
        /// </summary>
        private Transform Content => content ? content : transform;

        public void Populate(IEnumerable<ProfileViewData> profiles)
        {
            foreach (var profile in profiles)
            {
                this.profiles.Add(profile);
                items[profile.id] = CreateItem(profile);
            }
            Refresh();
        }

        public void RemoveAllProfiles()
        {
            foreach (var item in items.Values)
            {
                Destroy(item.gameObject);
            }
            items.Clear();
            profiles.Clear();
            // With the selection cleared, the next tap on any new button selects rather than
            // launches.
            selectedId = null;
        }

        public void SelectProfile(string id)
        {
            selectedId = id;
            Refresh();
        }

        /// <summary>Shows each profile's name and avatar, and which one is selected.</summary>
        public void Refresh()
        {
            foreach (var profile in profiles)
            {
                // Each listed profile needs a button under its id, and Populate creates both
                // together.
                var item = items[profile.id];
                var label = item.GetComponentInChildren<Text>(true);
                if (label) label.text = profile.name;
                var image = item.GetComponent<Image>();
                if (image) image.sprite = profile.avatar;
                // The mark is found by the child name "Selected", so a prefab needs a child of
                // that name for the mark to show.
                var selection = item.transform.Find("Selected");
                if (selection) selection.gameObject.SetActive(profile.id == selectedId);
            }
        }

        /// <summary>The prefab's copy, or a plain button with a name and a selection mark.</summary>
        private Button CreateItem(ProfileViewData profile)
        {
            Button item;
            if (profilePrefab)
            {
                item = Instantiate(profilePrefab, Content);
            }
            else
            {
                item = new GameObject(profile.id, typeof(RectTransform), typeof(Image), typeof(Button)).GetComponent<Button>();
                item.transform.SetParent(Content, false);
                // The built fallback has the layout Refresh looks for: a Text child for the label
                // and a "Selected" child for the mark.
                new GameObject("Name", typeof(RectTransform), typeof(Text)).transform.SetParent(item.transform, false);
                new GameObject("Selected", typeof(RectTransform)).transform.SetParent(item.transform, false);
            }
            item.name = profile.id;
            // The lambda captures this profile's id, so each button reports its own profile.
            item.onClick.AddListener(() => OnProfileClicked(profile.id));
            return item;
        }

        private void OnProfileClicked(string id)
        {
            // Tapping the selected profile launches it without reselecting it or raising
            // onProfileSelected.
            if (id == selectedId)
            {
                onProfileLaunched?.Invoke(id);
                return;
            }
            SelectProfile(id);
            onProfileSelected?.Invoke(id);
        }
    }
}
