/*
 * Drives the profile selection screen. Refresh synchronizes the assigned ISyncProfileManager,
 * unless offline, and then fills the list view; when there are no profiles, the creator view is
 * shown instead. Clicking a listed profile makes it the manager's Current and raises
 * OnProfileLaunched. Validating the creator form runs SynchronizedCreate; on success it raises
 * OnProfileCreated and, with auto-select on, launches the new profile. Manager must be set before
 * Refresh or any view callback runs, because every path reads it. The initialized flag picks which
 * of two spinners shows, and the screen's aspect ratio picks which of two account panels is
 * active.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using Cysharp.Threading.Tasks.Triggers;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Ralvania.Profiles.Storage;
using Ralvania.Profiles.Synchronization;
using TellaRel;
using TellaRel.UserDialogSystem;
using UnityEngine.SceneManagement;
using TalreLin.Views.Spinners;

namespace TellaRel.Profiles.View
{
    public class GameProfileManagementViewController : MonoBehaviour
    {
        [SerializeField]
        private GameProfileListView gameProfileListView;
        [SerializeField]
        private GameProfileCreatorView gameProfileCreatorView;
        [SerializeField]
        private UserDialogManager userDialog;
        [SerializeField]
        private Text titleFirstUser;
        [SerializeField]
        private Text titleReturningUser;
        /// <summary>
        /// When set, Start launches Refresh without awaiting it; otherwise some other caller must
        /// call Refresh before the list fills.
        /// </summary>
        [SerializeField]
        private bool refreshOnStart;
        [SerializeField]
        private valrovia.ViewSystem.View spinner;
        [SerializeField]
        private valrovia.ViewSystem.View spinnerSmall;
        /// <summary>
        /// Skips synchronization in Refresh and keeps profile creation disabled in the list view.
        /// </summary>
        [SerializeField]
        private bool offlineMode;
        [SerializeField]
        private RalvaniaAccountManagementViewController landscapeAccountManagement;
        [SerializeField]
        private RalvaniaAccountManagementViewController portraitAccountManagement;
        // shall profiles be auto selected right after the creation request gets validated?
        private bool autoSelectNewlyCreatedProfile = true;
        /// <summary>
        /// False from the start of Refresh until the profiles are shown; SetSpinner reads it to
        /// choose between the full-screen spinner and the small one.
        /// </summary>
        private bool initialized;
        private RectTransform rectTransform;
        private IDisposable onStateChangedSubscription;

        /// <summary>
        /// Caps how many profiles the list is given at first load and how many count against the
        /// creation limit; with 8 profiles, only the first 6 are listed and counted.
        /// </summary>
        private const int profileViewCapacity = 6;

        public ISyncProfileManager Manager { get; set; }

        public event Ralvania.Profiles.ProfileHandler OnProfileLaunched;

        public event Action OnProfileCreated;

        /// <summary>
        /// Copies only id and nickname; a click later resolves the full profile again through
        /// Manager.Get with that id.
        /// </summary>
        private static ProfileViewData GetViewData(Ralvania.Profiles.IProfile profile)
        {
            return new ProfileViewData { id = profile.Id, nickname = profile.Nickname };
        }

        private void Start()
        {
            rectTransform = GetComponent<RectTransform>();

            if (refreshOnStart)
            {
                // Not awaited; synchronization failures are caught and logged inside Refresh.
                Refresh().Forget();
            }

            if (userDialog == null)
            {
                // Falls back to any UserDialogManager in the scene when none is assigned in the
                // inspector.
                userDialog = FindObjectOfType<UserDialogManager>();
            }

            // ! workaround until forceOrientation works
            orientation = Screen.height > Screen.width ? ScreenOrientation.Portrait : ScreenOrientation.Landscape;
            // A taller-than-wide screen counts as portrait, and exactly one account panel stays
            // active; OnRectTransformDimensionsChange keeps this in step afterwards.
            landscapeAccountManagement.gameObject.SetActive(orientation == ScreenOrientation.Landscape);
            portraitAccountManagement.gameObject.SetActive(orientation == ScreenOrientation.Portrait);
        }

        /// <summary>
        /// Hides both profile views, and SetSpinner(false) hides and deactivates both spinners.
        /// </summary>
        public void Close()
        {
            gameProfileCreatorView.SetVisible(false);
            gameProfileListView.SetVisible(false);
            SetSpinner(false);
        }

        /// <summary>
        /// Resets initialized so the full-screen spinner is used, then shows the profiles whether
        /// synchronization succeeded, failed or was skipped.
        /// </summary>
        public async UniTask Refresh(CancellationToken cancellationToken = default)
        {
            Debug.Log("GameProfileManagementViewController.Refresh");
            initialized = false;
            spinner.SetVisible(true);
            if (!offlineMode)
            {
                try
                {
                    // The linked token cancels synchronization if either the caller cancels or
                    // this component is destroyed.
                    var tokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken,
                        this.GetCancellationTokenOnDestroy());
                    await Manager.Synchronize(tokenSource.Token);
                    tokenSource.Dispose();
                    OnGameProfilesInitialized(Manager);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    // A failed or cancelled synchronization is only logged; whatever profiles the
                    // manager already holds are still shown.
                    OnGameProfilesInitialized(Manager);
                }
            }
            else
            {
                OnGameProfilesInitialized(Manager);
            }
        }

        /// <summary>
        /// Detaches the list view handlers added in OnGameProfilesInitialized.
        /// </summary>
        private void OnDestroy()
        {
            gameProfileListView.OnGameProfileCreationRequest -= OnGameProfileCreationRequest;
            gameProfileListView.OnGameProfileClicked -= OnGameProfileClicked;
        }

        /// <summary>
        /// Receives Manager itself as the profile sequence. It shows the list or, when there are no
        /// profiles, opens the creator as the first-user screen. It then hands the total count to
        /// both account panels.
        /// </summary>
        private void OnGameProfilesInitialized(IEnumerable<Ralvania.Profiles.IProfile> profiles)
        {
            initialized = true;
            SetSpinner(false);

            Debug.Log($"gameProfileListView.CreationEnabled: {gameProfileListView.CreationEnabled}");
            gameProfileListView.OnGameProfileCreationRequest += OnGameProfileCreationRequest;
            gameProfileListView.OnGameProfileClicked += OnGameProfileClicked;

            int profilesNumberOfRegisteredProfiles = profiles.Take(profileViewCapacity).Count();

            var tellaRelManager = TellaRelManager.Instance;
            if (tellaRelManager != null)
            {
                // Creation stays enabled only when online and while the capped count is below the
                // account's limit; for example, 3 profiles with a limit of 4 enables it, and 4 of
                // 4 disables it.
                gameProfileListView.CreationEnabled = !offlineMode && profilesNumberOfRegisteredProfiles < tellaRelManager.AccessService.MaxNumberOfProfiles;
            }
            else
            {
                // Without a TellaRelManager instance, no profile limit applies.
                gameProfileListView.CreationEnabled = !offlineMode;
            }
            gameProfileListView.Profiles = profiles.Take(profileViewCapacity).Select(GetViewData).ToList();

            // AddTo disposes the subscription when this component is destroyed.
            Manager.Subscribe(OnGameProfileStateChanged).AddTo(this);

            int nProfiles = profiles.Count();
            if (nProfiles == 0)
            {
                // Opens the creator and wires its handlers; cancelling will not close it, because
                // OnGameProfileCreationRequestCancelled closes it only once a profile exists.
                OnGameProfileCreationRequest();
                gameProfileListView.SetVisible(false);
                gameProfileCreatorView.SetVisible(true);
                titleFirstUser.gameObject.SetActive(true);
                titleReturningUser.gameObject.SetActive(false);
            }
            else
            {
                gameProfileListView.SetVisible(true);
                gameProfileCreatorView.SetVisible(false);
                titleFirstUser.gameObject.SetActive(false);
                titleReturningUser.gameObject.SetActive(true);
            }

            // Passes the full, uncapped count; with zero, the account panels keep their buttons
            // hidden.
            landscapeAccountManagement.Initialize(nProfiles);
            portraitAccountManagement.Initialize(nProfiles);
        }

        private void OnGameProfileStateChanged(ProfileManagerState state)
        {
            // Rebuilds the list view data from the manager's current profiles whenever the
            // manager's state changes.
            gameProfileListView.Profiles = Manager.Select(GetViewData).ToList();
        }

        private void OnGameProfileClicked(ProfileViewData profile)
        {
            // Resolves the clicked id back to the manager's profile, makes it Current, and only
            // then notifies listeners.
            Ralvania.Profiles.IProfile selectedProfile = Manager.Get(profile.id);
            Manager.Current = selectedProfile;
            OnProfileLaunched?.Invoke(selectedProfile);
        }

        private void OnGameProfileCreationRequest()
        {
            SetProfileCreatorActive(true);
        }

        private void OnGameProfileCreationRequestCancelled()
        {
            // Cancelling closes the creator only when at least one profile exists, so a first-time
            // user stays on the creation form.
            if (Manager.Any()) // if it's no new user
            {
                SetProfileCreatorActive(false);
            }
        }

        private void OnGameProfileCreationRequestValidated(ProfileViewData profile)
        {
            CreateProfileAsync(profile).Forget();
        }

        /// <summary>
        /// Closes the creator and shows the spinner before the awaited creation; both the success
        /// and failure handlers hide the spinner again. Creation is cancelled if this component is
        /// destroyed.
        /// </summary>
        private async UniTask CreateProfileAsync(ProfileViewData profile)
        {
            SetProfileCreatorActive(false);
            SetSpinner(true);

            try
            {
                Ralvania.Profiles.IProfile p = await Manager.SynchronizedCreate(profile.nickname, this.GetCancellationTokenOnDestroy());
                OnGameProfileCreationSuccess(p);
            }
            catch (Exception e)
            {
                // Cancellation lands here too, since OperationCanceledException is caught along
                // with every other exception.
                OnGameProfileCreationFailed(e);
            }
        }

        /// <summary>
        /// Shows an error dialog. Once it is answered, the creator view is shown again only when
        /// the manager still has no profiles.
        /// </summary>
        private void OnGameProfileCreationFailed(Exception obj)
        {
            SetSpinner(false);
            // show a dialog
            userDialog.RequestChoice("Something went wrong", "Please, try again", "Ok")
                .Subscribe(_ =>
                {
                    // no more profiles, can not go back
                    if (Manager.Any())
                        return;

                    gameProfileListView.SetVisible(false);
                    gameProfileCreatorView.SetVisible(true);
                })
                .AddTo(this);
        }

        /// <summary>
        /// With autoSelectNewlyCreatedProfile set, the new profile always becomes Current and is
        /// launched. Otherwise it becomes Current only when none was selected, and the list is
        /// shown again.
        /// </summary>
        private void OnGameProfileCreationSuccess(Ralvania.Profiles.IProfile profile)
        {
            OnProfileCreated?.Invoke();

            SetSpinner(false);

            if (autoSelectNewlyCreatedProfile || Manager.Current == null)
            {
                Manager.Current = profile;
            }
            if (autoSelectNewlyCreatedProfile)
            {
                OnProfileLaunched?.Invoke(profile);
            }
            else
            {
                gameProfileListView.SetVisible(true);
            }
        }

        private void SetProfileCreatorActive(bool active)
        {
            if (active)
            {
                // Returning early when the creator is already visible stops its handlers from
                // being added twice.
                if (gameProfileCreatorView.Visible)
                    return;

                gameProfileCreatorView.SetVisible(true);
                gameProfileCreatorView.OnGameProfileValidated += OnGameProfileCreationRequestValidated;
                gameProfileCreatorView.OnGameProfileCancelled += OnGameProfileCreationRequestCancelled;
            }
            else
            {
                // Deactivating always hides the creator and detaches both handlers, even if it was
                // not visible.
                gameProfileCreatorView.SetVisible(false);
                gameProfileCreatorView.OnGameProfileValidated -= OnGameProfileCreationRequestValidated;
                gameProfileCreatorView.OnGameProfileCancelled -= OnGameProfileCreationRequestCancelled;
            }
        }

        /// <summary>
        /// Showing picks one spinner by initialized: the full-screen one before profiles load, the
        /// small one after. Hiding turns off both views and deactivates both game objects.
        /// </summary>
        private void SetSpinner(bool visible)
        {
            // hack! instead of dealing with spinner z index, let's disable one or the other
            var v = initialized ? spinnerSmall : spinner;
            if (visible)
            {
                v.SetVisible(true);
            }
            else
            {
                spinner.SetVisible(false);
                spinner.gameObject.SetActive(false);
                spinnerSmall.SetVisible(false);
                spinnerSmall.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// The orientation last applied to the account panels; first set in Start.
        /// </summary>
        private ScreenOrientation orientation;

        /// <summary>
        /// Unity calls this when this object's RectTransform dimensions change; the panels are
        /// toggled only when the computed orientation actually flips.
        /// </summary>
        protected virtual void OnRectTransformDimensionsChange()
        {
            var newOrientation = Screen.height > Screen.width ? ScreenOrientation.Portrait : ScreenOrientation.Landscape;
            if (newOrientation != orientation)
            {
                orientation = newOrientation;
                // ! workaround until _forceOrientation is working
                bool isLandscape = orientation == ScreenOrientation.Landscape;
                landscapeAccountManagement.gameObject.SetActive(isLandscape);
                portraitAccountManagement.gameObject.SetActive(!isLandscape);
            }
        }
    }
}
