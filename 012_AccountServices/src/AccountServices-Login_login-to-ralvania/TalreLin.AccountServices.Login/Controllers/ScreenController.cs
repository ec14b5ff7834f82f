/*
 * Forms the base of the login-flow screens. Play logs an analytics event, waits the configured
 * delay, shows the view and then waits until a subclass calls Complete, which hides the view and
 * sets the flag. The generic subclass gives the same view typed as T.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using TalreLin.Analytics;
using UnityEngine;
using valrovia.ViewSystem;
using Zenject;

namespace TalreLin.AccountServices.Login.Controllers
{
    public abstract class ScreenController : MonoBehaviour, IScreenFlowController
    {
        /// <summary>
        /// Linked with the caller's token in every Play wait; OnDestroy only disposes it.
        /// </summary>
        readonly protected CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();

        [Inject] private IAnalytics analytics;
        
        [SerializeField]
        protected float delay;

        [SerializeField]
        protected View screen;

        protected bool complete;

        public virtual async UniTask Play(CancellationToken cancellationToken = default)
        {
            analytics.LogEvent($"Display LoginAccess Screen", new ()
            {
                {"screen_name", ((UnityEngine.Object)screen).name},
            });
            
            // Reset at the start so the same controller can be played again after completing.
            complete = false;
            // The linked source is disposed when Play returns or throws.
            using var linkedSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationTokenSource.Token, cancellationToken);
            await UniTask.Delay(TimeSpan.FromSeconds(delay), cancellationToken: linkedSource.Token);
            // This step uses ToUniTask(this) rather than the linked token.
            await screen.SetVisibleAsync(true).ToUniTask(this);
            // WaitUntil checks complete once per frame until Complete sets it or a token is
            // cancelled.
            await UniTask.WaitUntil(() => complete, cancellationToken: linkedSource.Token);
        }

        protected void Complete()
        {
            Debug.Log($"{GetType()} complete");
            screen.SetVisible(false);
            complete = true;
        }
        
        void OnDestroy()
        {
            cancellationTokenSource.Dispose();
        }
    }
    
    public abstract class ScreenController<T> : ScreenController where T:View
    {
        protected T Screen
        {
            get
            {
                // The as cast yields null when the assigned view isn't a T.
                return screen as T;
            }
        }
    }
}
