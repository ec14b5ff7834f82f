/*
 * Re-checks the exploration claim after the app resumes from a long enough pause. The component
 * receives resume callbacks while it is registered with the application event manager, between
 * Start and OnDestroy. The refresh it starts is fire-and-forget and tied to the object's lifetime.
 * It shows a spinner and asks the claim controller with a two-second limit. If the mode flipped
 * while a profile is playing, it reloads the current profile.
 */
using Cysharp.Threading.Tasks;
using TalreLin.ApplicationEvents;
using TalreLin.Views.Spinners;
using Ralvania.Profiles.Session;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using valrovia.ViewSystem;
using Zenject;

namespace TalreLin.AccountServices.ExplorationMode
{
    public class ExplorationClaimRefreshController : MonoBehaviour, IApplicationResumeHandler
    {
        /// <summary>
        /// Seconds of inactivity: a 45-second pause triggers a refresh, but exactly 30 does not,
        /// because the test is strictly greater.
        /// </summary>
        [SerializeField]
        private float pauseInterval = 30;

        [Inject]
        private IApplicationEventManager applicationEventManager;

        [Inject]
        private SpinnerView spinnerView;

        [Inject]
        private IExplorationClaimController explorationClaimController;

        [Inject]
        private IProfileSessionManager profileSessionManager;

        private void Start()
        {
            applicationEventManager.Add(this);
        }

        private void OnDestroy()
        {
            applicationEventManager.Remove(this);
        }

        public void OnApplicationResume(TimeSpan inactivity)
        {
            if (inactivity.TotalSeconds > pauseInterval)
            {
                Refresh(this.GetCancellationTokenOnDestroy())
                    .Forget();
            }
        }

        private async UniTask Refresh(CancellationToken cancellationToken)
        {
            try
            {
                // No profile has a play session, so there is nothing to refresh; the finally block
                // still runs.
                if (profileSessionManager.Sessions.All(s => s.PlaySession == null))
                    return;

                spinnerView.SetVisible(true, this);
                // Waits until this component is first among the spinner's sources, or until the
                // object is destroyed.
                await UniTask.WaitUntil(() => spinnerView.Sources.First() == this, PlayerLoopTiming.Update, cancellationToken);

                var cancellationTokenSource =
                    CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);

                // 2000 ms: if the claim request runs longer, the linked token cancels, the
                // controller logs offline and returns false, and no reload happens.
                cancellationTokenSource.CancelAfterSlim(2000);
                
                var refreshed = await explorationClaimController.Refresh(cancellationTokenSource.Token);
                if (refreshed)
                {
                    // Checks the destroy token, not the timed one, so the reload is skipped if the
                    // object went away during the claim call.
                    if (cancellationToken.IsCancellationRequested) 
                        return;
                    
                    // Reload the profile if the exploration mode changed.
                    if (profileSessionManager.Sessions.Any(s => s.IsPlaying()))
                    {
                        // Hidden before the reload, so this spinner does not cover the profile
                        // reload.
                        spinnerView.SetVisible(false, this);
                        await profileSessionManager.GetCurrent().Reload();
                    }
                } 
            }
            finally
            {
                spinnerView.SetVisible(false, this);
            }
        }
    }
}
