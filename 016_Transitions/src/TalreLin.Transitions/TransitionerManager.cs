using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using Zenject;

namespace TalreLin.Transitions {
    /// <summary>
    /// Plays a transition around a task: its intro, the task, its outro.
    /// Without a transitioner, the factory makes one for the transition and disposes it after.
    /// </summary>
    public class TransitionerManager : ITransitionerManager {

        /// <summary>
        /// Makes a new transitioner for each call that doesn't bring its own.
        /// </summary>
        private readonly IFactory<ITransitioner> factory;

        /// <summary>
        /// One value for the whole manager; overlapping transitions overwrite each other's phase.
        /// </summary>
        public ITransitionerManager.TransitionState State { get; private set; }

        public TransitionerManager(IFactory<ITransitioner> factory) {
            this.factory = factory;
        }

        public UniTask Transition(ITransitioner transitioner, Func<CancellationToken, UniTask> task, CancellationToken cancellationToken = default(CancellationToken), bool intro = true, bool outro = true)
        {
            // A transitioner passed in is played but not disposed; a null one falls back to the
            // factory path.
            return transitioner == null ? Transition(task, cancellationToken, intro, outro) : Play(transitioner, task, cancellationToken, intro, outro);
        }

        public async UniTask Transition(Func<CancellationToken, UniTask> task, CancellationToken cancellationToken = default(CancellationToken), bool intro = true, bool outro = true)
        {
            // The created transitioner belongs to this call and is disposed when Play finishes or
            // throws.
            using(ITransitioner transitioner = factory.Create()) {
                await Play(transitioner, task, cancellationToken, intro, outro);
            }
        }

        private async UniTask Play(ITransitioner transitioner, Func<CancellationToken, UniTask> task, CancellationToken cancellationToken, bool intro, bool outro)
        {
            try {
                // With intro false and outro true, State goes from TASK to OUTRO and then back to
                // NONE.
                if(intro) {
                    State = ITransitionerManager.TransitionState.INTRO;
                    await transitioner.Intro(cancellationToken);
                }
                // The task runs, in the TASK state, even when both flags are false.
                State = ITransitionerManager.TransitionState.TASK;
                await task(cancellationToken);
                if(outro) {
                    State = ITransitionerManager.TransitionState.OUTRO;
                    await transitioner.Outro(cancellationToken);
                }
            }
            finally {
                // The finally resets State after success, failure or cancellation; without it a
                // failed task would leave the manager stuck in a phase.
                State = ITransitionerManager.TransitionState.NONE;
            }
        }
    }
}
