/*
 * Drives a profile import view: a button click loads the profile service's profiles, keeps those
 * the profile manager lacks, and shows them, and the view's import event adds the chosen ones.
 * importableProfiles maps the view's ids back to profiles and is rebuilt on each load. A single
 * cancellation source, linked to the object's destruction, covers the current load; a new load,
 * Close and OnDestroy each cancel it. Subscriptions are made in Start and removed in OnDestroy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using TalreLin.AccountServices.Profiles.Views;
using Ralvania.Profiles;
using Ralvania.Profiles.Service;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace TalreLin.AccountServices.Profiles.Controller
{
    /// <summary>
    /// Imports profiles of the profile service: its button opens the import view with the profiles not on the device yet,
    /// the chosen ones are added, within the capacity. Escape closes the view. Disabled, the button is not interactable.
    /// </summary>
    public class ProfileImportController : MonoBehaviour
    {
        [Inject] private IProfileService profileService;
        [Inject] private IProfileManager profileManager;
        [Inject] private ProfileAvatarBundle profileAvatarBundle;

        [SerializeField] private Button importButton;
        [SerializeField] private ProfileImportView importView;

        /// <summary>
        /// Filled by the latest load only and keyed by profile id. Imports look profiles up here,
        /// so an id that is not in the latest load is never imported.
        /// </summary>
        private readonly Dictionary<string, IProfile> importableProfiles = new Dictionary<string, IProfile>();
        /// <summary>
        /// Null whenever no load is running.
        /// </summary>
        private CancellationTokenSource loading;

        public event Action onProfileImport;

        /// <summary>
        /// True while the import view is visible, including the wait for the service.
        /// </summary>
        public bool Importing => importView.Visible;

        private void Start()
        {
            importButton.onClick.AddListener(OnImportButtonClicked);
            importView.onProfileImport += OnProfileImport;
        }

        private void OnDestroy()
        {
            importButton.onClick.RemoveListener(OnImportButtonClicked);
            importView.onProfileImport -= OnProfileImport;
            CancelLoading();
        }

        private void OnEnable()
        {
            // Enabling and disabling only toggle interactable, while the click listener added in
            // Start stays in place.
            if (importButton) importButton.interactable = true;
        }

        private void OnDisable()
        {
            if (importButton) importButton.interactable = false;
        }

        // After the other controllers' Update, which read Importing on the same Escape.
        private void LateUpdate()
        {
            if (Importing && Input.GetKeyDown(KeyCode.Escape))
            {
                Close();
            }
        }

        private void OnImportButtonClicked()
        {
            LoadProfiles().Forget();
        }

        private async UniTaskVoid LoadProfiles()
        {
            // A second click cancels the first load before starting, so only one load fills the
            // view at a time.
            CancelLoading();
            // Linking to the destroy token also cancels the load when the object is destroyed.
            loading = CancellationTokenSource.CreateLinkedTokenSource(this.GetCancellationTokenOnDestroy());
            var cancellationToken = loading.Token;

            importableProfiles.Clear();
            importView.Clear();
            // The view is shown waiting before the request, then switched to Ready once it is
            // populated.
            importView.ViewState = ProfileImportView.State.Waiting;
            importView.SetVisible(true);
            try
            {
                var profiles = await profileService.GetProfiles(cancellationToken);
                // Only profiles absent from the device are offered.
                foreach (var profile in profiles.Where(p => profileManager.Get(p.Id) == null))
                {
                    importableProfiles[profile.Id] = profile;
                }
                importView.Populate(importableProfiles.Values.Select(p => p.ToViewData(profileAvatarBundle)));
                importView.ViewState = ProfileImportView.State.Ready;
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception e)
            {
                // Cancellation is swallowed above without touching the view, since Close, a new
                // load or destruction caused it. Any other failure is logged and closes the view.
                Debug.LogException(new Exception("The profiles to import could not be loaded", e));
                Close();
            }
        }

        private void OnProfileImport(IEnumerable<ProfileViewData> selection)
        {
            foreach (var data in selection)
            {
                // Capacity is checked before each add, so a selection larger than the free room is
                // cut short. With 8 of 10 slots used and 5 profiles chosen, only the first 2 are
                // added.
                if (profileManager.Count >= profileManager.Capacity)
                {
                    break;
                }
                // The device is checked again, since a profile with this id may have been added
                // after the load.
                if (importableProfiles.TryGetValue(data.id, out var profile) && profileManager.Get(profile.Id) == null)
                {
                    profileManager.Add(profile);
                }
            }
            // The view closes and the event fires even when nothing was added.
            Close();
            onProfileImport?.Invoke();
        }

        private void Close()
        {
            CancelLoading();
            importView.SetVisible(false);
        }

        private void CancelLoading()
        {
            // Cancel, Dispose, then null, so a second call does nothing.
            loading?.Cancel();
            loading?.Dispose();
            loading = null;
        }
    }
}
