/*
 * Observes the cloud synchronizer's state manager and, for each commit it publishes, starts a
 * synchronization when the entity's session is playing and none is already running. Initialize
 * subscribes and Dispose ends that subscription, so Dispose must come after Initialize. Completion
 * and error notifications throw NotSupportedException.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using Ralvania.Profiles.Session;
using Ralvania.Profiles.Synchronization.State;
using Ralvania.Synchronization;

namespace TalreLin.AccountServices.Profiles
{
	public class ProfileSyncStorageOnStateChanged : SynchronizationTrigger<ProfileStateCloudSynchronizer, Ralvania.Profiles.IProfile>, IObserver<ICommit>
	{
		private readonly IProfileSessionManager profileSession;
		private IDisposable storageChangeSubscription;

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
			throw new NotSupportedException();
		}

		public void OnError(Exception error)
		{
			throw new NotSupportedException();
		}

		public void OnNext(ICommit value)
		{
			var isPlaying = profileSession.GetOrCreate(Synchronizer.Entity).IsPlaying();
			if (isPlaying && !Synchronizer.IsSynchronizing)
			{
				// Started without awaiting; the token never cancels and any cancellation is
				// suppressed.
				Synchronizer.Synchronize(CancellationToken.None).SuppressCancellationThrow();
			}
		}

		public override void Dispose()
		{
			storageChangeSubscription.Dispose();
		}
	}
}
