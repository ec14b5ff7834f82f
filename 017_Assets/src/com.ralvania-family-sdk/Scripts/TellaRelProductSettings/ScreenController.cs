/*
 * Base for MonoBehaviours that run one screen as an observable task. Subscribing to Launch shows
 * an optional spinner, waits the configured delay, then shows the screen and calls the subclass's
 * Launch. The subclass later reports back through Complete or Error, which push into the
 * subscriber.
 */
using System;
using UnityEngine;
using valrovia.ViewSystem;
using UniRx;
using TalreLin.Analytics;

namespace TellaRel
{
    public abstract class ScreenController : MonoBehaviour
    {
        [SerializeField] float delay;
        [SerializeField] protected View screen, spinnerView;

        protected abstract void Launch(ScreenLaunchData screenLaunchData);

        /// <summary>
        /// Set only when the observable from Launch is subscribed, so Session and Analytics cannot
        /// be read before that.
        /// </summary>
        protected TellaRelManager Manager { get; private set; }
        protected Session Session => Manager.Session;
        protected IAnalytics Analytics => Manager.Analytics;

        /// <summary>
        /// There is one field per controller, so a second subscription replaces the first
        /// subscriber, and Complete or Error only reach the latest one.
        /// </summary>
        private IObserver<ScreenCompletionDefault> Observer { get; set; }

        public IObservable<ScreenCompletionDefault> Launch(TellaRelManager manager, ScreenLaunchData screenLaunchData = null)
        {
            return Observable.Create<ScreenCompletionDefault>(o =>
            {
                Manager = manager;
                Observer = o;
            
                if (spinnerView != null)
                {
                    spinnerView.Visible = true;
                }
                
                var timer = Observable.Timer(TimeSpan.FromSeconds(delay)).Subscribe(_ =>
                {
                    Debug.Log($"{GetType()} launched");
                    screen?.SetVisible(true);
                    Launch(screenLaunchData);
                });
            
                // Disposing before the delay ends cancels the pending show; AddTo also disposes it
                // when this component's GameObject is destroyed.
                return Disposable.Create(() =>
                {
                    timer.Dispose();
                }).AddTo(this);
            });
        
        }

        public virtual void Complete(ScreenCompletionDefault completeStatus = null)
        {
            Debug.Log($"{GetType()} complete");
            
            completeStatus ??= new ScreenCompletionDefault();
            
            if (spinnerView != null)
            {
                spinnerView.Visible = false;
                spinnerView.gameObject.SetActive(false);
            }
            
            screen?.SetVisible(false);
            // Emits the status (a plain ScreenCompletionDefault when none was passed) and then
            // completes the stream.
            Observer?.OnNext(completeStatus);
            Observer?.OnCompleted();
        }

        protected virtual void Error(Exception exception)
        {
            Debug.LogException(exception);
            Observer.OnError(exception);
        }
    }

    public abstract class ScreenController<T> : ScreenController where T : View
    {
        protected T Screen => screen as T;
    }
}
