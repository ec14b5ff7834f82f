/*
 * One profile row: assigning Profile fills avatar, name and group badges, renames the GameObject
 * to the profile id and copies the interactable and selected flags into the canvas group and
 * toggle. Child ProfileListItemActionView buttons under actionContainer are wired in Start and
 * through AddAction; their clicks and the toggle's changes are re-raised as onProfileAction and
 * onProfileSelectionChanged with this item, which ProfileListView forwards. The avatar, name,
 * group container and toggle are checked before being written, so prefabs may leave them unset.
 */
using System.Collections.Generic;
using System.Linq;
using TalreLin.AccountServices.StatusMenu.Views;
using Ralvania.Profiles;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace TalreLin.AccountServices.Profiles.Views
{
    public class ProfileListItemView : valrovia.ViewSystem.View, IProfileView
    {
        /// <summary>
        /// Zenject factory that builds an item from an IProfile.
        /// </summary>
        public class Factory : PlaceholderFactory<IProfile, ProfileListItemView>
        {
        }

        public delegate void ProfileListItemViewActionEvent(ProfileListItemView item, string action);
        public delegate void ProfileListItemViewSelectionEvent(ProfileListItemView item, bool selected);
        public delegate void ProfileListItemViewEvent(ProfileListItemView item);
        
        [Header("Profile Item")]
        [SerializeField] private CanvasGroup canvasGroup;
        [SerializeField] private Image background;
        [SerializeField] private Image profileAvatar;
        [SerializeField] private Text profileName;
        [SerializeField] private RectTransform actionContainer;
        [SerializeField] private RectTransform groupContainer;
        [SerializeField] private Toggle selection;
        [SerializeField] private ProfileViewData profile;
        [SerializeField] private GroupView groupViewPrefab;

        public event ProfileListItemViewActionEvent onProfileAction;
        public event ProfileListItemViewSelectionEvent onProfileSelectionChanged;
        public Color BackgroundColor
        {
            get => background.color;
            set => background.color = value;
        }
        public ProfileViewData Profile
        {
            get => profile;
            set
            {
                profile = value;
                if (profileAvatar)
                {
                    profileAvatar.sprite = profile.avatar;
                }
                if (profileName)
                {
                    profileName.text = profile.FullName;
                }
                if (groupContainer)
                {
                    RefreshGroups();
                }
                name = profile.id;
                Interactable = profile.interactable;
                // Writing isOn fires the toggle's onValueChanged when the value differs, so after
                // Start this also runs OnSelectionChange and raises onProfileSelectionChanged.
                Selected = profile.selected;
            }
        }
        
        /// <summary>
        /// Reuses existing group children by index, instantiates the prefab for each extra group
        /// and destroys surplus children: with 2 groups and 4 children, children 0 and 1 are
        /// updated and 2 and 3 destroyed. Destroy is deferred to the end of the frame, so
        /// childCount still includes them until then.
        /// </summary>
        private void RefreshGroups()
        {
            for (int i = 0; i < profile.groups.Count; i++)
            {
                var groupViewData = profile.groups[i];
                var groupView = i < groupContainer.childCount
                    ? groupContainer.GetChild(i).GetComponent<GroupView>()
                    : Instantiate(groupViewPrefab, groupContainer);
                groupView.GroupViewData = groupViewData;
            }
            for (int i = profile.groups.Count; i < groupContainer.childCount; i++)
            {
                Destroy(groupContainer.GetChild(i).gameObject);
            }
            // The child set may have changed, so the container's layout is queued for rebuild.
            LayoutRebuilder.MarkLayoutForRebuild(groupContainer);
        }
        
        public bool Selected
        {
            get => selection.isOn;
            set
            {
                if (selection)
                {
                    selection.isOn = value;
                }
            }
        }
        public bool Interactable
        {
            get => canvasGroup.interactable;
            set => canvasGroup.interactable = value;
        }
        /// <summary>
        /// Walks actionContainer's children anew on each enumeration; a child without the component
        /// yields a null entry.
        /// </summary>
        public IEnumerable<ProfileListItemActionView> Actions => 
            actionContainer.Cast<Transform>()
                .Select(t => t.GetComponent<ProfileListItemActionView>());
        
        public override void Start()
        {
            base.Start();
            // Wires the action buttons already placed in the prefab.
            foreach (var action in Actions)
            {
                AddAction(action);
            }
            if (selection)
            {
                selection.onValueChanged.AddListener(OnSelectionChange);
            }
        }
        
        public void AddAction(ProfileListItemActionView action)
        {
            action.onProfileListItemAction += OnAction;
            // Only actions created elsewhere need reparenting; ones found through Actions are
            // already children.
            if (action.transform.parent != actionContainer)
            {
                action.transform.SetParent(actionContainer);
            }
        }
        public ProfileListItemActionView GetAction(string name)
        {
            return Actions.FirstOrDefault(a => a.Action == name);
        }
        
        void OnSelectionChange(bool value)
        {
            // Keeps the stored data in step with the toggle, so Profile reflects the user's
            // choice.
            profile.selected = value;
            onProfileSelectionChanged?.Invoke(this, value);
        }
        
        private void OnAction(ProfileListItemActionView action)
        {
            onProfileAction?.Invoke(this, action.Action);
        }
    }
}
