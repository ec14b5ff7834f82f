/*
 * After a resume that follows more than the configured inactivity while the entity is being
 * played, checks the profile against storage behind a spinner. CheckConflicts waits to be first
 * among the spinner's sources, then waits out a running synchronization or runs one unless a
 * solvable state conflict is pending. Such a conflict pauses play, synchronizes again and reloads
 * the session when a newer version is restored. Each phase has a 5-second cancellation.
 */
using System;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using TalreLin.ApplicationEvents;
using TalreLin.Views.Spinners;
using Ralvania.Profiles;
using Ralvania.Profiles.Session;
using Ralvania.Profiles.Synchronization.State;
using Ralvania.Synchronization;
using UnityEngine;

namespace TalreLin.AccountServices.Profiles
{
	public class ProfileSyncStorageOnResume : SynchronizationTrigger<Ralvania.Profiles.IProfile>, IApplicationResumeHandler
	{
		[Serializable]
		public class Settings
		{
			[Tooltip("Inactivity time required to trigger")]
			public int inactivityTimeBeforeTrigger = 5;
		}

		private readonly IApplicationEventManager applicationEventManager;
		private readonly SpinnerView spinnerView;

		protected readonly Settings settings;
		protected readonly IProfileSessionManager profileSession;
		private CancellationTokenSource cancellationTokenSource;

		public ProfileSyncStorageOnResume(IApplicationEventManager applicationEventManager, SpinnerView spinnerView, IProfileSessionManager profileSession, Settings settings = null)
		{
			this.applicationEventManager = applicationEventManager;
			this.spinnerView = spinnerView;
			this.profileSession = profileSession;
			
			this.settings = settings ?? new Settings();
		}

		public override void Initialize()
		{
			applicationEventManager.Add(this);
		}

		public virtual void OnApplicationResume(TimeSpan inactivity)
		{
			bool isPlaying = profileSession.IsPlaying(Synchronizer.Entity);
			// Comparison is strict, so exactly 5 seconds of inactivity with the default settings
			// does not trigger.
			if (inactivity.TotalSeconds > settings.inactivityTimeBeforeTrigger && isPlaying)
			{
				CheckConflicts();
			}
		}

		protected virtual IProfileSession GetOrCreate()
		{
			return profileSession.GetOrCreate(Synchronizer.Entity);
		}

		private bool IsSolvableConflict()
		{
			return Synchronizer.Fault?.InnerException is ProfileStateSynchronizationException;
		}
		
		protected async UniTask CheckConflicts()
		{
			var watch = Stopwatch.StartNew();
			try
			{
				var session = GetOrCreate();
				
				cancellationTokenSource = new CancellationTokenSource();
				cancellationTokenSource.CancelAfterSlim(5000);
				
				
				spinnerView.SetVisible(true, this);
				// If the 5-second token fires before this trigger is first among the spinner's
				// sources, WaitUntil throws and the outer catch logs the cancellation.
				await UniTask.WaitUntil( () => spinnerView.Sources.First() == this, PlayerLoopTiming.Update, cancellationTokenSource.Token);
				if (cancellationTokenSource.IsCancellationRequested) return;

				
				if (Synchronizer.IsSynchronizing)
				{
					await UniTask.WaitUntil( () => !Synchronizer.IsSynchronizing, PlayerLoopTiming.Update, cancellationTokenSource.Token);
				}
				else if (!IsSolvableConflict())
				{
					try
					{
						if (cancellationTokenSource.IsCancellationRequested) return;
						// Cancellation becomes a result instead of an exception, so a timeout here
						// reaches the check below rather than the cancellation handler.
						await Synchronizer.Synchronize(cancellationTokenSource.Token).SuppressCancellationThrow();
					}
					catch (Exception e)
					{
						Debug.LogException(new Exception("Unexpected exception: " + e.Message, e));
					}
				}

				if (cancellationTokenSource.IsCancellationRequested) return;
				
				// Checked again because the fault may have changed during the steps above.
				if (IsSolvableConflict() && session.IsPlaying())
				{
					try
					{
						session.PlaySession.Pause();
						// A fresh source gives the conflict pass its own 5-second budget.
						cancellationTokenSource = new CancellationTokenSource();
						cancellationTokenSource.CancelAfterSlim(5000);
						var commitStatus = await Synchronizer.Synchronize(cancellationTokenSource.Token);
						if (commitStatus == SynchronizationState.RestoringNewest)
						{
							Debug.Log($"===> ProfileSyncStorageOnResume for {Synchronizer.GetType().Name}: restoring a newer version, reload session");
							spinnerView.SetVisible(false, this);
							await session.Reload();
						}
					}
					catch (Exception e)
					{
						Debug.LogException(new Exception("Unexpected exception: " + e.Message, e));
					}
					finally
					{
						// Runs whether the synchronization succeeded, failed or was cancelled, so
						// the paused play session resumes.
						session.PlaySession.Resume();
					}
				}
			}
			catch (OperationCanceledException)
			{
				Debug.Log($"{GetType().Name} CheckConflicts cancelled");
			}
			finally
			{
				// Keeps the spinner up at least one second overall: after 300 ms the delay is 700
				// ms, after 1500 ms it is 0.
				if (spinnerView.Visible)
				{
					// Minimum 1000ms
					await UniTask.Delay(Mathf.RoundToInt(Mathf.Max(0, Mathf.Min(1000, 1000-watch.ElapsedMilliseconds))));
					spinnerView.SetVisible(false, this);
				}
				watch.Stop();
			}
		}
		
		#region IDisposable
		public override void Dispose()
		{
			// Only the most recent source is cancelled and disposed, and only if it has not
			// already been cancelled or timed out.
			if (cancellationTokenSource != null && !cancellationTokenSource.IsCancellationRequested) 
			{
				cancellationTokenSource.Cancel();
				cancellationTokenSource.Dispose();
			}
			applicationEventManager.Remove(this);
		}
		#endregion
	}
}
