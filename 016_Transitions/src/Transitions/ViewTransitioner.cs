/*
 * Shows or hides a View for its intro and outro, then waits a set number of seconds so that
 * callers can await the view's change.
 */
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;
using valrovia.ViewSystem;
using Zenject;
using System;

namespace TalreLin.Transitions {
    public class ViewTransitioner : MonoTransitioner {

        [SerializeField]
        private float introDuration = 0.3f;
        [SerializeField]
        private float outroDuration = 0.3f;
        
        [SerializeField]
        private View view;

        public override async UniTask Intro(CancellationToken cancellationToken = default(CancellationToken))
        {
            // The view is made visible before the wait starts, so the delay only holds the caller
            // while the view appears.
            view.SetVisible(true);

            // The wait uses the token from this component's destruction, so destroying the object
            // cancels it.
            await UniTask.Delay(TimeSpan.FromSeconds(introDuration),cancellationToken: this.GetCancellationTokenOnDestroy());
        }

        public override async UniTask Outro(CancellationToken cancellationToken = default(CancellationToken))
        {
            view.SetVisible(false);

            await UniTask.Delay(TimeSpan.FromSeconds(outroDuration), cancellationToken: this.GetCancellationTokenOnDestroy());
        }

        public override void Dispose(){}
    }
}
