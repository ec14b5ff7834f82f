/*
 * Re-synchronizes a playing profile with the cloud when the app regains focus after enough time
 * away. Losing focus records a timestamp; on regaining it, if the profile is playing and the gap
 * exceeds the threshold, CheckConflicts runs behind a spinner. It waits out any sync in progress
 * and syncs once unless a solvable conflict is already recorded. If a solvable conflict is then
 * present, it pauses play, syncs again and reloads the session through a scene transition. Each of
 * these steps gets its own timeout.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Cysharp.Threading.Tasks;
using TalreLin.Views.Spinners;
using TellaRel;
using Ralvania.Profiles;
using Ralvania.Profiles.Session;
using Ralvania.Profiles.Synchronization.State;
using Ralvania.Synchronization;
using UniRx;
using UnityEngine;

namespace TellaRel.Profiles
{
    public class ProfileSyncStorageOnResume
        : SynchronizationTrigger<ProfileStateCloudSynchronizer, IProfile>
    {
        private readonly SpinnerView spinnerView;
        private readonly IProfileSessionManager profileSession;
        private readonly Settings settings;

        private CancellationTokenSource cancellationTokenSource;
        private IDisposable focusSubscription;
        /// <summary>
        /// Realtime seconds at the last focus loss; it starts at 0, so a focus gain more than the
        /// threshold after startup can trigger with no prior loss.
        /// </summary>
        private float sleepTime;

        public ProfileSyncStorageOnResume(
            SpinnerView spinnerView,
            IProfileSessionManager profileSession,
            Settings settings = null)
        {
            this.spinnerView = spinnerView;
            this.profileSession = profileSession;
            this.settings = settings ?? new Settings();
        }

        public override void Initialize()
        {
            focusSubscription = Observable.EveryApplicationFocus().Subscribe(OnFocus);
        }

        private void OnFocus(bool focus)
        {
            // Example with the default 5 s threshold: focus lost at 100 s and regained at 103 s
            // gives 3, so nothing runs; regained at 106 s gives 6 and the check starts.
            if (profileSession.IsPlaying(Synchronizer.Entity) && focus
                    && (Time.realtimeSinceStartup - sleepTime) > settings.inactivityTimeBeforeTrigger)
            {
                CheckConflicts();
            }
            else if (!focus)
            {
                sleepTime = Time.realtimeSinceStartup;
            }
        }

        private bool IsSolvableConflict()
        {
            UnityEngine.Debug.Log($"{nameof(IsSolvableConflict)}: {Synchronizer.Fault?.InnerException}");
            // Only a fault whose inner exception is a ProfileStateSynchronizationException counts;
            // no fault gives false.
            return Synchronizer.Fault?.InnerException is ProfileStateSynchronizationException;
        }

        private async UniTask CheckConflicts()
        {
            UnityEngine.Debug.Log($"{nameof(ProfileSyncStorageOnResume)}.{nameof(CheckConflicts)} - 1");

            var watch = Stopwatch.StartNew();
            try
            {
                var session = profileSession.GetOrCreate(Synchronizer.Entity);
                cancellationTokenSource = new CancellationTokenSource();
                // Settings hold seconds, so the default 20 becomes a 20000 ms budget for this
                // step.
                cancellationTokenSource.CancelAfterSlim(settings.timeout * 1000);
                spinnerView.SetVisible(true, this);

                if (Synchronizer.IsSynchronizing)
                {
                    UnityEngine.Debug.Log($"{nameof(ProfileSyncStorageOnResume)}.{nameof(CheckConflicts)} - 2");
                    // A sync already in flight is awaited instead of starting another; the timeout
                    // token bounds the wait.
                    await UniTask.WaitUntil(() => !Synchronizer.IsSynchronizing, cancellationToken: cancellationTokenSource.Token);
                }

                if (!IsSolvableConflict())
                {
                    UnityEngine.Debug.Log($"{nameof(ProfileSyncStorageOnResume)}.{nameof(CheckConflicts)} - 3");
                    await Synchronizer.Synchronize(cancellationTokenSource.Token);
                }

                UnityEngine.Debug.Log($"{nameof(ProfileSyncStorageOnResume)}.{nameof(CheckConflicts)} - 4" +
                $"\nIsSolvableConflict: {IsSolvableConflict()} IsPlaying: {session.IsPlaying()}");

                if (IsSolvableConflict() && session.IsPlaying())
                {
                    try
                    {

                        UnityEngine.Debug.Log($"{nameof(ProfileSyncStorageOnResume)}.{nameof(CheckConflicts)} - 5");
                        session.PlaySession.Pause();
                        // A new source gives the conflict-resolving sync its own full timeout
                        // instead of what is left of the first.
                        cancellationTokenSource = new CancellationTokenSource();
                        cancellationTokenSource.CancelAfterSlim(settings.timeout * 1000);

                        var state = await Synchronizer.Synchronize(cancellationTokenSource.Token);

                        if (state == SynchronizationState.Synchronized)
                        {
                            UnityEngine.Debug.Log($"{nameof(ProfileSyncStorageOnResume)}.{nameof(CheckConflicts)} - 6");
                           
                            // The reload runs only when this sync reports Synchronized; otherwise
                            // play just resumes.
                            TellaRel.SceneTransitioner.Start((token, progress) => session.Reload());
                        }
                    }
                    catch (Exception e) when (e is not OperationCanceledException)
                    {
                        UnityEngine.Debug.LogException(new Exception("Unexpected exception: " + e.Message, e));
                    }
                    finally
                    {
                        // Runs whatever happened, including cancellation, which then propagates to
                        // the outer catch after play resumes.
                        session.PlaySession.Resume();
                    }
                }
            }
            catch (OperationCanceledException exception)
            {
                UnityEngine.Debug.Log($"{GetType().Name} {nameof(CheckConflicts)} cancelled\n{exception}");
            }
            finally
            {
                if (spinnerView.Visible)
                {
                    // Keeps the spinner up for about a second in total: after 300 ms it waits 700
                    // ms more, and after 1500 ms the negative difference clamps to 0.
                    await UniTask.Delay(Mathf.RoundToInt(Mathf.Max(0, Mathf.Min(1000, 1000 - watch.ElapsedMilliseconds))));
                    spinnerView.SetVisible(false, this);
                }

                watch.Stop();
            }
        }

        /// <summary>
        /// Initialize must have run first, since the focus subscription is disposed without a null
        /// check.
        /// </summary>
        public override void Dispose()
        {
            focusSubscription.Dispose();

            if (cancellationTokenSource != null && !cancellationTokenSource.IsCancellationRequested)
            {
                cancellationTokenSource.Dispose();
            }
        }

        [Serializable]
        public class Settings
        {
            [Tooltip("Inactivity time required to trigger")]
            public int inactivityTimeBeforeTrigger = 5;

            [Tooltip("Number of seconds to allow for each step of the sync process")]
            public int timeout = 20;
        }
    }
}
