/*
 * Shows a spinner overlay while a scene load or other long operation runs, then hides it and
 * destroys itself. A static Start loads the prefab from Resources and instantiates it, stores
 * either a coroutine-style operation or a cancellable UniTask, and calls StartTransition, which
 * picks the path by whether the task is set. Both paths follow the same timing: show the spinner,
 * wait 0.35 s, run the work, wait the extra pause, hide the spinner, wait 0.3 s, destroy.
 */
using System;
using System.Collections;
using Cysharp.Threading.Tasks;
using UnityEngine;
using valrovia.ViewSystem;

namespace TellaRel
{
    public class SceneTransitioner : MonoBehaviour
    {
        private const string sceneTransitionerPrefabResourcePath = "SceneTransitioner";
        
        Func<YieldInstruction> operation;
        /// <summary>
        /// Takes priority over operation in StartTransition; the Start overload that sets it leaves
        /// operation null.
        /// </summary>
        Func<System.Threading.CancellationToken, IProgress<float>, UniTask> task;
        private System.Threading.CancellationToken cancellationToken;
        private IProgress<float> progress;

        [SerializeField] View spinnerScreen;
        [SerializeField] float pause;

        public static void Start(Func<YieldInstruction> loadOperation, float pause = 0)
        {
            // Awake runs inside Instantiate, so the spinner is already hidden before these fields
            // are assigned.
            var transitioner = Instantiate(Resources.Load<SceneTransitioner>(sceneTransitionerPrefabResourcePath));
            transitioner.operation = loadOperation;
            transitioner.pause = pause;
            transitioner.StartTransition();
        }
        
        public static void Start(Func<System.Threading.CancellationToken, IProgress<float>, UniTask> task, 
            System.Threading.CancellationToken cancellationToken = default, IProgress<float> progress = default, float pause = 0)
        {
            var transitioner = Instantiate(Resources.Load<SceneTransitioner>(sceneTransitionerPrefabResourcePath));
            transitioner.pause = pause;
            transitioner.task = task;
            transitioner.cancellationToken = cancellationToken;
            transitioner.progress = progress;
            
            transitioner.StartTransition();
        }

        void Awake()
        {
            spinnerScreen.Visible = false;
        }

        public void StartTransition()
        {
            // Keeps the overlay alive when the operation unloads the current scene; the object
            // destroys itself once the sequence ends.
            DontDestroyOnLoad(gameObject);

            if (task != null)
            {
                TransitionTask().SuppressCancellationThrow();
            }
            else
            {
                StartCoroutine(TransitionCoroutine());
            }
        }

        IEnumerator TransitionCoroutine()
        {
            spinnerScreen.SetVisible(true);
            yield return new WaitForSeconds(0.35f);
          
            yield return operation();
            yield return new WaitForSeconds(pause);

            spinnerScreen.SetVisible(false);
            yield return new WaitForSeconds(0.3f);
            Destroy(gameObject);
        }
        
        async UniTask TransitionTask()
        {
            // Cancels when either the caller's token fires or this object is destroyed.
            var cancellationToken = System.Threading.CancellationTokenSource.CreateLinkedTokenSource(this.cancellationToken, this.GetCancellationTokenOnDestroy());

            try
            {
                spinnerScreen.SetVisible(true);
                await UniTask.Delay(350, cancellationToken: cancellationToken.Token);

                // Cancellation inside the task is swallowed here, but the delay that follows then
                // sees the cancelled linked token and throws.
                await task(cancellationToken.Token, progress).SuppressCancellationThrow();

                await UniTask.Delay(TimeSpan.FromSeconds(pause), cancellationToken: cancellationToken.Token);

                spinnerScreen.SetVisible(false);
                await UniTask.Delay(300, cancellationToken: cancellationToken.Token);
                Destroy(gameObject);
            }
            catch (OperationCanceledException)
            {
                // Unity's overloaded null check is false once the object has been destroyed, which
                // is one way the cancellation can be triggered.
                if (this != null)
                {
                    spinnerScreen.SetVisible(false);
                    Destroy(gameObject);
                }
                throw;
            }
        }
    }
}
