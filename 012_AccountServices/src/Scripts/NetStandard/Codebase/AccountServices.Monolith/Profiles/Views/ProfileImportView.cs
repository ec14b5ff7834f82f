/*
 * Import screen that shows importable profiles in a tabbed ProfileMultiList and raises
 * onProfileImport with the chosen profiles. Start first picks the item prefab and wiring for the
 * configured import mode, then builds the external link, then enters Waiting. In Single mode each
 * item's "import" action imports that one profile; in Multiple mode a separate button imports
 * every selected, interactable profile. Populate and Clear forward straight to the list, and
 * Update keeps the import button's state and the list's empty message in step every frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalreLin.AccountServices.Backend;
using TalreLin.AccountServices.Profiles.Controller;
using Ralvania.Profiles;
using Ralvania.Synchronization;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.AccountServices.Profiles.Views
{
    public class ProfileImportView : valrovia.ViewSystem.View
    {
        [SerializeField] [global::Zenject.InjectOptional] private BackendSettings backendSettings;
        [SerializeField] [global::Zenject.InjectOptional] private ProfileImportSettings settings;
        [SerializeField] [global::Zenject.InjectOptional] private ProfileImportViewSettings viewSettings;
        [SerializeField] private ProfileMultiList profileList;
        [SerializeField] private Button importMultiple;
        /// <summary>
        /// Serialized so a starting state can be set in the inspector; ViewState changes it.
        /// </summary>
        [SerializeField] private State state;
        [SerializeField] private valrovia.ViewSystem.View waiting;
        [SerializeField] private Button link;
        [SerializeField] private Text linkDisplay;
        public enum State
        {
            Ready,
            Waiting
        }
        public delegate void ProfileImportViewEvent(IEnumerable<ProfileViewData> profiles);
        public event ProfileImportViewEvent onProfileImport;
        /// <summary>
        /// Only a real change touches the waiting view, so if the serialized state is already
        /// Waiting, the assignment in Start leaves the waiting view's visibility as it was in the
        /// scene.
        /// </summary>
        public State ViewState
        {
            get => state;
            set
            {
                if (state == value)
                {
                    return;
                }
                state = value;
                waiting.SetVisible(state == State.Waiting);
            }
        }
        public IEnumerable<ProfileListItemView> ProfileItems => profileList.ProfileItems;
        
        public override void Start()
        {
            base.Start();
            InitializeImportMode();
            InitializeLink();
            ViewState = State.Waiting;
        }
        
        void InitializeLink()
        {
            // UniRx Throttle emits only after clicks stop for 100 ms, so a burst of clicks opens
            // the URL once; AddTo ends the subscription when this object is destroyed.
            link.OnClickAsObservable().Throttle(TimeSpan.FromMilliseconds(100)).Subscribe(_ =>
            {
                Application.OpenURL(linkDisplay.text);
            }).AddTo(this);
            linkDisplay.text = backendSettings.host + "/" + settings.importPath;
            if (!linkDisplay.text.StartsWith("https://"))
            {
                linkDisplay.text = "https://" + linkDisplay.text;
            }
        }
        
        void InitializeImportMode()
        {
            // The list's Setting is one object edited in place; assigning it back to itself runs
            // the multi list's setter, which copies the prefab down into the inner
            // ProfileListView.
            switch (settings.importMode)
            {
                case ProfileImportMode.Single:
                default:
                    profileList.Setting.listSettings.profileListItemPrefab = viewSettings.importSingleItemPrefab;
                    profileList.Setting = profileList.Setting;
                    // Only Single mode listens to per-item actions; Multiple mode imports through
                    // the importMultiple button instead.
                    profileList.onProfileAction += OnProfileAction;
                    break;
                case ProfileImportMode.Multiple:
                    profileList.Setting.listSettings.profileListItemPrefab = viewSettings.importMultipleItemPrefab;
                    profileList.Setting = profileList.Setting;
                    break;
            }
            // The button is shown only in Multiple mode, though its click subscription below is
            // set up in both modes.
            importMultiple.gameObject.SetActive(settings.importMode == ProfileImportMode.Multiple);
            importMultiple.OnClickAsObservable().Throttle(TimeSpan.FromMilliseconds(200)).Subscribe(_ =>
            {
                OnImportClick();
            }).AddTo(this);
        }
        
        private void OnDestroy()
        {
            profileList.onProfileAction -= OnProfileAction;
        }
        
        public void Update()
        {
            // Enabled when at least one profile, in any tab since Profiles is the full data list,
            // is both selected and interactable.
            importMultiple.interactable = profileList.Profiles.Any(i => i.selected && i.interactable);
            var s = profileList.Setting;
            // The empty-list message stays off while waiting, so an empty list during loading is
            // not faded to the message; reassigning pushes the flag down to the inner list.
            s.listSettings.emptyMessageEnabled = ViewState != State.Waiting;
            profileList.Setting = s;
        }
        
        void OnProfileAction(ProfileListItemView profile, string action)
        {
            // Actions other than "import" are ignored.
            if (action == "import")
            {
                onProfileImport?.Invoke(new[] {profile.Profile});
            }
        }
        
        private void OnImportClick()
        {
            // ToArray snapshots the selection, so handlers get a fixed set even if selection
            // changes afterwards.
            onProfileImport?.Invoke(profileList.Profiles.Where(i => i.selected && i.interactable).ToArray());
        }
        
        public void Populate(IEnumerable<ProfileViewData> profiles)
        {
            profileList.Populate(profiles);
        }
        
        public void Clear()
        {
            profileList.Clear();
        }
    }
}
