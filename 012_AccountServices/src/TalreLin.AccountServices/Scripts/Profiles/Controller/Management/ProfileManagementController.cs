/*
 * Drives the profile management screen: it builds the profile list from the sync profile manager,
 * keeps each row's synchronization indicator live, and runs the create, edit, delete and
 * synchronize actions that rows raise. Start wires the button streams and the events, and it
 * records the camera position that the removal sound uses, so it must run before any action. Edits
 * and deletions go through the manager's synchronized calls first. When those fail, an edit is
 * reverted to its old values, and a deletion is done locally if the user agrees. Per-profile
 * cancellation sources in a shared map stop status watchers when a row is refreshed, when a
 * profile is removed and when the object is destroyed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using Cysharp.Threading.Tasks.Linq;
using TalreLin.AccountServices.Localization;
using TalreLin.AccountServices.Profiles.Synchronization.View;
using TalreLin.AccountServices.Profiles.Views;
using TalreLin.AccountServices.UserDialog;
using TalreLin.AccountServices.UserDialog.Choice;
using TalreLin.Analytics;
using TalreLin.Transitions;
using TalreLin.Views.Spinners;
using Ralvania.Profiles;
using Ralvania.Profiles.Synchronization;
using Ralvania.CloudStorage.Models;
using Ralvania.Synchronization;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using UniRx;
using Zenject;

using VALROVIA.Backend;
using VALROVIA.Glocalization;
using VALROVIA.LoginAccess;
using VALROVIA.ViewSystem;
using VALROVIA.Commands;

using Debug = UnityEngine.Debug;

namespace TalreLin.AccountServices.Profiles.Controller
{
    public class ProfileManagementController : MonoBehaviour
    {

        #region Public classes
        /// <summary>
        /// Options set in the scene and optionally replaced by an injected instance; Start reads
        /// localProfilesEnabled to decide whether the create button is shown.
        /// </summary>
        [Serializable]
        public class Settings
        {
            public bool localProfilesEnabled;
        }
        #endregion

        #region struct
        #endregion

        #region [SerializeField]
        [Inject(Optional = true)] [SerializeField] private Settings settings;

        [Inject] private ILoginAccessController loginAccess;
        [Inject] private IUserDialogManager userDialog;
        [Inject] private LocaleManager localeManager;
        [Inject] private Ralvania.Profiles.Synchronization.ISyncProfileManager profileManager;
        [Inject] private ISynchronizerManager<IProfile> profileSynchronizerManager;

        [Inject] private ProfileAvatarBundle profileAvatarBundle;
        [Inject] private IAnalytics analytics;

        [Inject] private TalreLin.Views.Spinners.SpinnerView spinner;
        [Inject] private ITransitionerManager transitionerManager;
        /// <summary>
        /// Optional, and handed as-is to the transition manager when the screen leaves for the main
        /// menu.
        /// </summary>
        [Inject(Optional = true)] [SerializeField] private ScriptableSceneTransitioner transitioner;

        //Import
        [SerializeField] private ProfileImportController importController;

        [SerializeField] private Button backButton;
        [SerializeField] private Button createProfileButton;
        [SerializeField] private ProfileListView profileList;
        [SerializeField] private ProfileEditorView creatorView;
        [SerializeField] private ProfileEditorView editorView;
        [SerializeField] private AudioClip removeProfileAudioClip;
        #endregion

        #region Statics
        /// <summary>
        /// Holds one linked cancellation source per profile id for that profile's running status
        /// watcher. A cancelled entry is set to null rather than removed, and on destroy every
        /// entry is cancelled, disposed and cleared.
        /// </summary>
        private readonly Dictionary<string, CancellationTokenSource> profileCancellationMap = new Dictionary<string, CancellationTokenSource>();

        /// <summary>
        /// Recorded once in Start and used as the point where the removal sound plays.
        /// </summary>
        private Vector3 cameraPosition;

        /// <summary>
        /// Each text property looks up its key on every access, so a dialog uses whichever language
        /// is active when it opens.
        /// </summary>
        private static string Yes => Localize("TalreLin.Yes");

        private static string No => Localize("TalreLin.No");


        private static string DeleteWarn_Title => Localize("TalreLin.Profiles.Delete.Warn.Title");

        private static string SomethingWrong => Localize("TalreLin.Dialog.SomethingWrong.Message");

        private static string NoConnection => Localize("TalreLin.Dialog.NoConnexion.Message");

        private static string Edit => Localize("TalreLin.Profiles.Edit.Title");

        private static string Ok => Localize("TalreLin.Ok");

        /// <summary>
        /// The parameterized variants pass the profile name to the lookup as an argument after the
        /// key.
        /// </summary>
        private static string DeleteNonSyncWarning(string name) => LegacyLocalizationManager.Get("TalreLin.Profiles.Delete.Warn.DeleteNonSync", name);

        private static string DeleteAnyways => Localize("TalreLin.Profiles.Delete.Warn.DeleteAnyways");

        private static string DeleteWarn_Message(string profileName) => LegacyLocalizationManager.Get("TalreLin.Profiles.Delete.Warn.Message", profileName);

        private static string LocalGroup => Localize("TalreLin.Profiles.LocalClassLabel");

        private static string Localize(string key)
        {
            return LegacyLocalizationManager.Get(key);
        }
        #endregion

        #region monobehaviour callbacks
        private void Start()
        {
            // With local profiles disabled, the create button is hidden, although RefreshCapacity
            // still sets whether it can be clicked.
            createProfileButton.gameObject.SetActive(settings.localProfilesEnabled);

            RefreshList();

            // Throttle emits only after 250 ms pass with no further click, so a burst of clicks
            // triggers one action, fired after the last click.
            backButton.OnClickAsObservable()
                .Throttle(TimeSpan.FromMilliseconds(250))
                .Subscribe((_) => OnBackButtonClicked())
                .AddTo(this);
            createProfileButton.OnClickAsObservable()
                .Throttle(TimeSpan.FromMilliseconds(250))
                .Subscribe((_) => OnProfileCreationRequest())
                .AddTo(this);

            // These handlers are removed again in OnDestroy.
            profileList.onProfileAction += OnProfileAction;
            importController.onProfileImport += OnProfileImport;


            loginAccess.OnCurrentUserChanged += OnCurrentUserChanged;
            profileManager.onUpdated += OnProfileRefreshed;

            cameraPosition = Camera.main.transform.position;
        }

        private void OnDestroy()
        {
            profileList.onProfileAction -= OnProfileAction;
            importController.onProfileImport -= OnProfileImport;

            creatorView.onValidate -= OnProfileCreationValidate;
            loginAccess.OnCurrentUserChanged -= OnCurrentUserChanged;
            profileManager.onUpdated -= OnProfileRefreshed;

            // Stops every status watcher that is still running, so no callback reaches a destroyed
            // row.
            CancelSynchronizations();
        }

        /// <summary>
        /// Updates each row whose GameObject name equals the profile id, rebuilding its view data
        /// but keeping the row's current interactable state.
        /// </summary>
        private void OnProfileRefreshed(IProfile profile)
        {
            foreach (ProfileListItemView profileView in profileList.ProfileItems)
            {
                if (profileView.name == profile.Id)
                {
                    profileView.Profile = profile.ToViewData(profileAvatarBundle, profileView.Interactable);
                }
            }
        }

        private void CancelSynchronizations()
        {
            // The null-conditional calls skip entries that CancelRefreshStatus has already
            // cancelled and set to null.
            foreach (KeyValuePair<string, CancellationTokenSource> synchronizationKVP in profileCancellationMap)
            {
                synchronizationKVP.Value?.Cancel();
                synchronizationKVP.Value?.Dispose();
            }
            profileCancellationMap.Clear();
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                OnEscape();
            }
        }
        #endregion

        #region methods
        /// <summary>
        /// Escape acts only when no user dialog request is pending, and it closes one layer at a
        /// time: the creator, otherwise the editor, otherwise it leaves the screen unless an import
        /// is running.
        /// </summary>
        private void OnEscape()
        {
            if (userDialog.RequestCount == 0)
            {
                if (creatorView.Visible)
                {
                    creatorView.SetVisible(false);
                }
                else if (editorView.Visible)
                {
                    editorView.SetVisible(false);
                }
                else if (!importController.Importing)
                {
                    OnBackButtonClicked();
                }
            }
        }

        private void OnCurrentUserChanged(VALROVIA.Backend.UserBackend.IUserInfo currentUser)
        {
            RefreshList();
        }

        private void OnBackButtonClicked()
        {
            transitionerManager.Transition(transitioner, async (CancellationToken token) =>
            {
                // Loads the MainMenu scene asynchronously inside the transition that the manager
                // runs.
                await SceneManager.LoadSceneAsync("MainMenu").ToUniTask();
            });
        }

        private void OnProfileImport()
        {
            analytics.LogEvent("Import Profile");
            RefreshList();
        }


        /// <summary>
        /// Clears the creator, shows it and subscribes to its outcome; whichever of validate or
        /// close fires first removes both handlers.
        /// </summary>
        private void OnProfileCreationRequest()
        {
            // Reset
            creatorView.Profile = new ProfileViewData();


            creatorView.SetVisible(true);
            creatorView.onValidate += OnProfileCreationValidate;
            creatorView.onClose += OnProfileCreationCancel;

        }

        private void OnProfileCreationCancel(IProfileView view)
        {
            creatorView.onValidate -= OnProfileCreationValidate;
            creatorView.onClose -= OnProfileCreationCancel;
        }

        private void OnProfileCreationValidate(IProfileView view)
        {
            creatorView.onValidate -= OnProfileCreationValidate;
            creatorView.onClose -= OnProfileCreationCancel;

            creatorView.SetVisible(false);

            ProfileViewData data = view.Profile;
            // Builds the new profile with a fresh GUID as its id and the entered nickname.
            Profile profile = new Profile
            {
                Id = Guid.NewGuid().ToString(),
                Nickname = data.name,
            };
            // Adds the chosen avatar's name, the current UI locale and a local group.
            profile.SetAvatar(data.avatar.name);
            profile.SetCulture(localeManager.CurrentLocaleUI);
            profile.AddLocalGroup();

            // The profile is added through the manager without a synchronized call, and the list
            // refresh then creates its row and rechecks capacity.
            profileManager.Add(profile);

            RefreshList();
        }

        private void OnProfileAction(ProfileListItemView profileItemView, string action)
        {
            // The returned UniTask is not awaited, so the action runs on its own and the event
            // handler returns at once.
            PerformProfileAction(profileItemView, action);
        }

        private async UniTask PerformProfileAction(ProfileListItemView profileItemView, string action)
        {
            ProfileViewData profileViewData = profileItemView.Profile;
            ProfileListItemActionView profileItemActionView = profileItemView.GetAction(action);

            // The profile is fetched once by the row's id, before the switch.
            IProfile profile = profileManager.Get(profileViewData.id);
            switch (action)
            {
                case "edit":
                    {
                        // The editor's outcome becomes an awaitable. Validate completes the source
                        // with the edited view data, close cancels it, and destroying this object
                        // cancels it through the registered token, so the await below ends in
                        // exactly one of these three ways.
                        CancellationToken cancelOnDestroyToken = this.GetCancellationTokenOnDestroy();
                        UniTaskCompletionSource<ProfileViewData> task = new UniTaskCompletionSource<ProfileViewData>();
                        // The original name and avatar are kept so that a failure or cancellation
                        // can put them back.
                        string oldName = profile.Nickname;
                        string oldAvatar = profile.GetAvatar();

                        void EditorViewClosedAction(IProfileView profileView)
                        {
                            editorView.onValidate -= EditorViewValidateAction;
                            editorView.onClose -= EditorViewClosedAction;

                            task.TrySetCanceled();
                        }

                        void EditorViewValidateAction(IProfileView profileView)
                        {
                            editorView.onValidate -= EditorViewValidateAction;
                            editorView.onClose -= EditorViewClosedAction;

                            task.TrySetResult(profileView.Profile);
                        }

                        // The registration is disposed when the using block ends, so destroying
                        // the object later no longer touches the finished source.
                        using (cancelOnDestroyToken.Register(() => task.TrySetCanceled(cancelOnDestroyToken)))
                        {
                            try
                            {
                                // The row's edit button stays disabled until finally runs, which
                                // blocks a second edit of the same row meanwhile.
                                profileItemActionView.Enabled = false;

                                editorView.Profile = profileViewData;
                                editorView.SetVisible(true);
                                editorView.Waiting = false;
                                editorView.onValidate += EditorViewValidateAction;
                                editorView.onClose += EditorViewClosedAction;
                                editorView.NameInputEnabled = true;



                                // Throws OperationCanceledException when the editor is closed or
                                // the object is destroyed, which sends control to the catch.
                                ProfileViewData profileData = await task.Task;

                                editorView.Waiting = true;
                                editorView.SetVisible(false);
                                spinner.SetVisible(true);

                                // The changes are applied to the profile object first and then
                                // pushed with a synchronized update; the row shows the new data
                                // only after that update succeeds.
                                profile.Nickname = profileData.name;
                                profile.SetAvatar(profileData.avatar.name);
                                await profileManager.SynchronizedUpdate(profile, cancelOnDestroyToken);
                                profileList.GetProfileItem(profileData.id).Profile = profileData;
                            }
                            catch (Exception e)
                            {
                                editorView.SetVisible(false);
                                spinner.SetVisible(false);

                                // Synchronization errors get a dialog whose message depends on
                                // whether a network exception is nested inside; a cancellation is
                                // only logged, and any other exception is handled silently by the
                                // restore below.
                                if (e is ProfileSynchronizationException)
                                {
                                    bool isNetworkException = IsInnerNetwork(e);

                                    await userDialog.RequestChoice(Edit, isNetworkException ? NoConnection : SomethingWrong, Ok, null)
                                        .ToUniTask(false, cancelOnDestroyToken).SuppressCancellationThrow();
                                }
                                else if (e is OperationCanceledException)
                                {
                                    Debug.Log("Edit cancelled");
                                }

                                // Restores the saved name and avatar and stores them locally,
                                // which undoes edits applied before a failed synchronization.
                                profile.SetAvatar(oldAvatar);
                                profile.Nickname = oldName;
                                profileManager.Update(profile);

                            }
                            finally
                            {
                                // Runs on every outcome, so the row's button, the editor and the
                                // spinner never stay stuck.
                                profileItemActionView.Enabled = true;
                                editorView.SetVisible(false);
                                spinner.SetVisible(false);
                            }



                        }
                        break;
                    }
                // The dialog's answer is delayed by 0.3 s. SuppressCancellationThrow returns the
                // cancellation flag first and the dialog's value second, so res is the flag and
                // cancelled is the answer.
                case "delete":


                    (bool res, bool cancelled) = await userDialog.RequestChoice(DeleteWarn_Title, DeleteWarn_Message(profileViewData.FullName), Yes, No)
                    .Delay(TimeSpan.FromSeconds(0.3f)).ToUniTask(false, this.GetCancellationTokenOnDestroy()).SuppressCancellationThrow();

                    // Proceeds only when the dialog was not cancelled and its answer was true.
                    if (!res && cancelled)
                    {
                        profileItemActionView.Enabled = false;
                        // The timer starts here so that finally can keep the spinner up for at
                        // least half a second; for example, a removal that ends after 0.2 s waits
                        // about 0.3 s more.
                        Stopwatch timer = Stopwatch.StartNew();
                        IProfile profileToRemove = profileManager.Get(profileViewData.id);
                        try
                        {
                            spinner.SetVisible(true);
                            // The synchronized removal comes first. Only if it succeeds are the
                            // status watcher cancelled, the row removed and the sound played.
                            await profileManager.SynchronizedRemove(profileToRemove, this.GetCancellationTokenOnDestroy());
                            CancelRefreshStatus(profileViewData.id);

                            profileList.RemoveProfileItem(profileViewData.id);

                            AudioSource.PlayClipAtPoint(removeProfileAudioClip, cameraPosition);

                            Debug.Log($"===> deleted profile {profileToRemove} from menu");
                            // If no profile is current any more and others remain, the first one
                            // in the manager's order becomes current.
                            if (profileManager.Current == null && profileManager.Any())
                            {
                                profileManager.Current = profileManager.ElementAt(0);
                            }
                        }
                        catch (ProfileSynchronizationException)
                        { // If profile deletion has failed, ask if user want to anyways delete

                            // The spinner is hidden before the second dialog so that it does not
                            // cover it.
                            spinner.SetVisible(false);

                            (bool forceResult, bool cancelledForce) = await userDialog.RequestChoice(DeleteWarn_Title, DeleteNonSyncWarning(profile.Nickname), DeleteAnyways, No)
                                .ToUniTask(false, this.GetCancellationTokenOnDestroy()).SuppressCancellationThrow();
                            // The flags come in the same order as in the first dialog: a true
                            // answer that was not cancelled removes the profile locally only, then
                            // repeats the steps of the success path.
                            if (!forceResult && cancelledForce)
                            {
                                profileManager.Remove(profileManager.Get(profileViewData.id));
                                profileList.RemoveProfileItem(profileViewData.id);
                                Debug.Log($"===> deleted profile {profileToRemove} from menu even if not synchronized");
                                CancelRefreshStatus(profileViewData.id);

                                AudioSource.PlayClipAtPoint(removeProfileAudioClip, cameraPosition);
                                if (profileManager.Current == null && profileManager.Any())
                                {
                                    profileManager.Current = profileManager.ElementAt(0);
                                }
                            }

                        }
                        finally
                        {
                            // Unity's object truth test turns false once removing the row has
                            // destroyed it, so the button is re-enabled only on a live row.
                            if (profileItemActionView)
                            {
                                profileItemActionView.Enabled = true;
                            }
                            await UniTask.WaitWhile(() => timer.Elapsed.TotalSeconds < 0.5f);

                            spinner.SetVisible(false);

                            // Capacity is checked again whether or not the profile was removed.
                            RefreshCapacity();
                        }
                    }
                    break;
                case "synchronize":
                    // Synchronizes the profile, stores the result locally and rebuilds the row
                    // from it. Only ProfileSynchronizationException is caught and logged; any
                    // other exception leaves this method.
                    try
                    {
                        profileItemActionView.Enabled = false;
                        CancellationToken cancelOnDestroyToken = this.GetCancellationTokenOnDestroy();
                        await profileManager.Synchronize(profileManager.Get(profileViewData.id), cancelOnDestroyToken);
                        profileManager.Update(profile);
                        profileItemView.Profile = profile.ToViewData(profileAvatarBundle, profileViewData.interactable);
                    }
                    catch (ProfileSynchronizationException ex)
                    {
                        Debug.Log("Problem while synchronizing a profile from menu: " + ex.Message);
                    }
                    finally
                    {
                        profileItemActionView.Enabled = true;
                    }
                    break;
            }

        }
        /// <summary>
        /// Creates rows for profiles that lack one, reuses existing rows, and sets sibling indices
        /// so the rows follow the sorted order.
        /// </summary>
        private void RefreshList()
        {
            int count = 0;

            // OrderBy is stable, so the second sort becomes the main key and nickname order is
            // kept among equal keys. That key is the alphabetically first group name, or an empty
            // string when there are no groups. For example, an ungrouped profile named Zed sorts
            // before a grouped one named Amy.
            foreach (IProfile profile in profileManager
                                            .OrderBy(p => p.Nickname)
                                            .OrderBy(p => p.GetGroupViewDatas().Any() ?
                                                p.GetGroupViewDatas().OrderBy(g => g.name).First().name : string.Empty))
            {

                ProfileListItemView profileView;
                if (!profileList.ContainsProfileItem(profile.Id))
                {
                    profileView = profileList.CreateProfileItem(profile.ToViewData(profileAvatarBundle, true));
                }
                else
                {
                    profileView = profileList.GetProfileItem(profile.Id);
                }

                // Online profiles get a live status watcher, started without being awaited; other
                // profiles have their synchronize action hidden.
                if (profile.IsOnline())
                {
                    RefreshSynchronizationStatus(profile, profileView);
                }
                else
                {
                    profileView.GetAction("synchronize").gameObject.SetActive(false);
                }


                // count tracks the position in the sorted sequence, so the first profile becomes
                // sibling 0.
                profileView.transform.SetSiblingIndex(count);
                count++;
            }

            RefreshCapacity();
        }

        private void RefreshCapacity()
        {
            // Check if we've reached our profile limit
            bool capacityReached = profileManager.Count >= profileManager.Capacity;
            // At or above capacity both creating and importing are disabled; with capacity 5 and 5
            // profiles, for example, both are off.
            createProfileButton.interactable = !capacityReached;
            importController.enabled = !capacityReached;
        }

        /// <summary>
        /// Walks the inner-exception chain, starting from e's inner exception, and returns true at
        /// the first backend or cloud storage network exception; e itself is never tested. For
        /// example, a synchronization exception that wraps a BackendNetworkException returns true.
        /// </summary>
        private bool IsInnerNetwork(Exception e)
        {
            do
            {
                if (e.InnerException is BackendNetworkException || e.InnerException is CloudStorageNetworkException)
                {
                    return true;
                }
                else
                {
                    e = e.InnerException;
                }
            } while (e != null);

            return false;
        }

        /// <summary>
        /// If a watcher is recorded for the id, cancels and disposes it and leaves a null entry; an
        /// unknown id is ignored.
        /// </summary>
        private void CancelRefreshStatus(string id)
        {
            if (profileCancellationMap.TryGetValue(id, out CancellationTokenSource cancellation))
            {
                cancellation?.Cancel();
                cancellation?.Dispose();

                profileCancellationMap[id] = null;
            }
        }
        /// <summary>
        /// Replaces any earlier watcher for this profile with a source linked to the object's
        /// destroy token. Sets the indicator to the synchronizer's current state, then mirrors each
        /// state the stream emits until cancelled.
        /// </summary>
        private async UniTask RefreshSynchronizationStatus(IProfile profile, ProfileListItemView itemView)
        {

            CancelRefreshStatus(profile.Id);

            CancellationTokenSource cancellation = profileCancellationMap[profile.Id] = CancellationTokenSource.CreateLinkedTokenSource(this.GetCancellationTokenOnDestroy());

            ISynchronizationStatusView syncStatusView = itemView.GetComponentInChildren<ISynchronizationStatusView>();

            ISynchronizer<IProfile> synchronizer = profileSynchronizerManager.Get(profile);
            syncStatusView.State = synchronizer.State;
            await synchronizer.StateStream.ForEachAwaitAsync(async (state) =>
            {
                // A state that arrives after cancellation is dropped instead of being written to
                // the row.
                if (!cancellation.IsCancellationRequested)
                {
                    syncStatusView.State = state;
                }
            }, cancellation.Token);
        }

        #endregion

        #region coroutines
        #endregion

    }
}
