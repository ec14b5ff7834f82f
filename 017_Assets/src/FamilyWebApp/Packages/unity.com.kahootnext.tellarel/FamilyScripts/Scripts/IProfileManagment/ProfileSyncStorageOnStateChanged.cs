/*
 * Starts a cloud sync of the profile state whenever the synchronizer's state manager emits a
 * commit while the profile is playing. OnNext launches the work fire-and-forget, so the commit
 * stream is never held up by a sync.
 */
using System;
using Cysharp.Threading.Tasks;
using TellaRel;
using Ralvania.Profiles;
using Ralvania.Profiles.Session;
using Ralvania.Profiles.Synchronization.State;
using Ralvania.Synchronization;

namespace TellaRel.Profiles
{
    public class ProfileSyncStorageOnStateChanged
        : SynchronizationTrigger<ProfileStateCloudSynchronizer, IProfile>, IObserver<ICommit>
    {
        private IDisposable storageChangeSubscription;
        private readonly IProfileSessionManager profileSession;

        public ProfileSyncStorageOnStateChanged(IProfileSessionManager profileSession)
        {
            this.profileSession = profileSession;
        }

        public override void Initialize()
        {
            storageChangeSubscription = Synchronizer.StateManager.Subscribe(this);
        }

        public void OnCompleted()
        {
        }

        public void OnError(Exception error)
        {
        }

        public void OnNext(ICommit value)
        {
            AsyncOnNext(value).Forget();
        }

        private async UniTask AsyncOnNext(ICommit value)
        {
            // Commits that arrive while a sync runs, or while no play is active, are dropped, not
            // queued; a later commit triggers the next sync.
            if (profileSession.GetOrCreate(Synchronizer.Entity).IsPlaying() && !Synchronizer.IsSynchronizing)
            {
                UnityEngine.Debug.Log($"{nameof(ProfileSyncStorageOnStateChanged)}");

                try
                {
                    await Synchronizer.Synchronize();
                }
                catch (Exception e)
                {
                    // Every failure, cancellation included, is logged and swallowed so it cannot
                    // escape the forgotten task.
                    UnityEngine.Debug.LogException(new Exception($"{nameof(ProfileSyncStorageOnStateChanged)} sync Canceled?", e));
                }
            }
        }

        public override void Dispose()
        {
            storageChangeSubscription.Dispose();
        }
    }
}
