/*
 * Starts a synchronization when the application resumes after a long enough pause. The trigger
 * registers with the application event manager in Initialize and unregisters in Dispose. On resume
 * it starts a sync unless one is already running.
 */
using TalreLin.ApplicationEvents;
using Ralvania.Synchronization;
using System;
using UnityEngine;

namespace TalreLin.AccountServices.Profiles.Synchronization.Triggers
{
    public class SynchronizeOnResumeTrigger : SynchronizationTrigger, IApplicationResumeHandler
    {
        private readonly IApplicationEventManager applicationEventManager;
        [Serializable]
        public class Settings
        {
            /// <summary>
            /// Seconds of inactivity; a resume after exactly 120 s does not sync, while one after
            /// 121 s does.
            /// </summary>
            public int intervalThreshold = 120;
        }

        protected readonly Settings settings;

        public SynchronizeOnResumeTrigger(IApplicationEventManager applicationEventManager, Settings settings = null)
        {
            this.applicationEventManager = applicationEventManager;

            this.settings = settings ?? new Settings();
        }

        public override void Initialize()
        {
            applicationEventManager.Add(this);
        }

        public override void Dispose()
        {
            applicationEventManager.Remove(this);
        }

        public virtual void OnApplicationResume(TimeSpan inactivity)
        {
            if (Synchronizer.IsSynchronizing == false && inactivity.TotalSeconds > settings.intervalThreshold)
            {
                Debug.Log($"{GetType().Name} sync {Synchronizer.GetType()} after sleep time {inactivity.TotalSeconds}s > {settings.intervalThreshold}s");
                // The sync is not awaited: cancellation is suppressed and the handler returns at
                // once.
                Synchronizer.Synchronize().SuppressCancellationThrow();
            }
        }
    }
}
