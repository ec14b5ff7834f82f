/*
 * Scrollable list of ProfileListItemView rows kept as children of the scroll rect's content. Rows
 * are created from the settings prefab through the Zenject container, looked up by profile id
 * (unique, enforced with ArgumentException), and their action and selection events are re-raised
 * by the list. Every frame Update sizes the content and stretches grid cells to full width, and
 * LateUpdate cross-fades an empty message and the content whenever the child count changes.
 * Settings may be injected or set in the inspector, and ProfileMultiList writes into the same
 * object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using ModestTree;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace TalreLin.AccountServices.Profiles.Views
{
    public class ProfileListView : valrovia.ViewSystem.View
    {
        /// <summary>
        /// Used so created rows receive Zenject injection.
        /// </summary>
        [Inject] private DiContainer injector;
        public delegate void ProfileListItemActionEvent(ProfileListItemView profile, string action);
        public delegate void ProfileListItemEvent(ProfileListItemView profile);
        
        [Header("ProfileList")]
        [SerializeField, Inject(Optional = true)] private Settings settings;
        [SerializeField] private ScrollRect scrollRect;
        [SerializeField] private CanvasGroup fadeEmptyMessage;
        [SerializeField] private CanvasGroup fadeContent;
        [Header("Debug")]
        [SerializeField] private bool cleanOnAwake;
        [SerializeField] private bool populateOnStart;
        [SerializeField] private List<ProfileViewData> profilesOnStart;
        /// <summary>
        /// Child count seen by the last fade; -1 matches no real count, so the first LateUpdate
        /// with the message enabled always fades.
        /// </summary>
        int childCountCache = -1;
        public event ProfileListItemActionEvent onProfileAction;
        public event ProfileListItemEvent onProfileSelectionChanged;
        RectTransform ItemContainer => scrollRect.content;
        
        [Serializable]
        public class Settings
        {
            public ProfileListItemView profileListItemPrefab;
            public bool emptyMessageEnabled;
        }
        
        private void Awake()
        {
            // Removes children left in the scene; Destroy is deferred, so they remain children
            // until the end of the frame.
            if (cleanOnAwake)
            {
                foreach (Transform child in ItemContainer)
                {
                    Destroy(child.gameObject);
                }
            }
        }
        
        /// <summary>
        /// Yields only children carrying a ProfileListItemView, skipping other children of the
        /// content; re-evaluated on every enumeration.
        /// </summary>
        public IEnumerable<ProfileListItemView> ProfileItems
        {
            get
            {
                foreach (Transform child in ItemContainer)
                {
                    var profile = child.GetComponent<ProfileListItemView>();
                    if (profile)
                    {
                        yield return profile;
                    }
                }
            }
        }
        
        public Settings Setting => settings;
        
        public bool EmptyMessageEnabled 
        { 
            get => settings.emptyMessageEnabled;
            set => settings.emptyMessageEnabled = value;
        }
        
        public override void Start()
        {
            base.Start();
            if (populateOnStart)
            {
                foreach (var profile in profilesOnStart)
                {
                    CreateProfileItem(profile);
                }
            }
        }
        
        void Update()
        {
            var gridLayoutGroup = ItemContainer.GetComponent<GridLayoutGroup>();
            var container = ItemContainer;
            var childCount = ItemContainer.childCount;
            var cellSize = gridLayoutGroup.cellSize;
            var padding = gridLayoutGroup.padding;
            var spacing = gridLayoutGroup.spacing;
            
            // Height = top padding + rows × cell height + (rows − 1) × spacing + bottom padding:
            // padding 10 and 10, cell 100, spacing 5 and 3 children give 330; with no children the
            // spacing term is −5, giving 15. childCount counts every child, not just rows.
            container.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, padding.top + cellSize.y * childCount + spacing.y * (childCount - 1) + padding.bottom);
            // Cell width fills the content minus side padding, so the grid lays rows out as a
            // single column.
            cellSize.x = container.rect.width - padding.left - padding.right;
            gridLayoutGroup.cellSize = cellSize;
        }
        
        void LateUpdate()
        {
            // While disabled, counts are not tracked; after re-enabling, a fade happens only if
            // the count differs from the last one seen.
            if (!settings.emptyMessageEnabled)
            {
                return;
            }
            if (ItemContainer.transform.childCount == childCountCache)
            {
                return;
            }
            childCountCache = ItemContainer.transform.childCount;
            // Running fades on both groups are killed first so a new change does not leave two
            // tweens on one group; SetLink ends the tweens with this GameObject. With 0 children
            // the message fades in and the content out over 0.25 s; any children do the reverse.
            DOTween.Kill(fadeEmptyMessage);
            DOTween.Kill(fadeContent);
            fadeEmptyMessage.DOFade(childCountCache == 0 ? 1 : 0, 0.25f).SetLink(gameObject);
            fadeContent.DOFade(childCountCache == 0 ? 0 : 1, 0.25f).SetLink(gameObject);
        }

        public ProfileListItemView CreateProfileItem(ProfileViewData profile)
        {
            // The row is instantiated directly under the content, then set up by AddProfileItem.
            var item = injector.InstantiatePrefabForComponent<ProfileListItemView>(settings.profileListItemPrefab, ItemContainer);
            AddProfileItem(profile, item);
            return item;
        }
        
        public void AddProfileItem(ProfileViewData profile, ProfileListItemView item)
        {
            // Ids must be unique, since lookups by id return the first match.
            if (ContainsProfileItem(profile.id))
            {
                throw new ArgumentException($"Profile item with id {profile.id} already exists");
            }

            item.Profile = profile;
            item.onProfileAction += OnProfileActionClicked;
            item.onProfileSelectionChanged += OnProfileSelectionChanged;
            // Rows created elsewhere are moved under the content so ProfileItems finds them.
            if (item.transform.parent != ItemContainer)
            {
                item.transform.SetParent(ItemContainer);
            }
        }
        
        void OnProfileSelectionChanged(ProfileListItemView item, bool selected)
        {
            onProfileSelectionChanged?.Invoke(item);
        }

        void OnProfileActionClicked(ProfileListItemView item, string action)
        {
            onProfileAction?.Invoke(item, action);
        }
        
        public void RemoveProfileItem(ProfileViewData profile)
        {
            RemoveProfileItem(profile.id);
        }
        
        public void RemoveProfileItem(string id)
        {
            if (!ContainsProfileItem(id))
            {
                throw new ArgumentException($"Profile item with id {id} does not exist");
            }
            var item = GetProfileItem(id);
            // Handlers are removed before Destroy; since Destroy is deferred, ProfileItems still
            // lists the row until the end of the frame.
            item.onProfileAction -= OnProfileActionClicked;
            item.onProfileSelectionChanged -= OnProfileSelectionChanged;
            Destroy(item.gameObject);
        }
        
        public bool ContainsProfileItem(string id)
        {
            return ProfileItems.Any(item => item.Profile.id == id);
        }
        
        public ProfileListItemView GetProfileItem(string id)
        {
            if (!ContainsProfileItem(id))
            {
                throw new ArgumentException($"Profile item with id {id} does not exist");
            }
            return ProfileItems.First(item => item.Profile.id == id);
        }
        
        public void OrderBy(Func<ProfileViewData, string> keySelector)
        {
            // ids holds profile ids in key order; rows are then visited in that same order and
            // each moved to its target sibling index, so earlier placements stay put. Names C, A,
            // B give ids A, B, C, and A goes to 0, B to 1, C to 2. IndexOf comes from ModestTree.
            var ids = ProfileItems.Select(i => i.Profile).OrderBy(keySelector).Select(i => i.id).ToArray();
            foreach (var item in ProfileItems.OrderBy(i => ids.IndexOf(i.Profile.id)).ToArray())
            {
                var index = ids.IndexOf(item.Profile.id);
                if (index >= 0)
                {
                    item.transform.SetSiblingIndex(index);
                }
            }
        }
        
        public void Clear()
        {
            // Destruction is deferred to the end of the frame, so ContainsProfileItem still finds
            // these rows in the same frame.
            foreach (var item in ProfileItems)
            {
                Destroy(item.gameObject);
            }
        }
    }
}
