/*
 * Declares a manager contract with two Transition overloads, one with and one without an
 * ITransitioner. Both take a task factory that receives a CancellationToken and intro/outro flags
 * that default to true. State reports one of four TransitionState phases.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using TalreLin.Transitions;

namespace TalreLin.Transitions {
    public interface ITransitionerManager {
        
        /// <summary>
        /// NONE is the first member, so it is the enum's default value.
        /// </summary>
        public enum TransitionState {
            NONE,
            INTRO,
            TASK,
            OUTRO
        }

        public TransitionState State { get; }

        public UniTask Transition(ITransitioner transitioner, Func<CancellationToken, UniTask> task, CancellationToken cancellationToken = default(CancellationToken), bool intro = true, bool outro = true);
        public UniTask Transition(Func<CancellationToken, UniTask> task, CancellationToken cancellationToken = default(CancellationToken), bool intro = true, bool outro = true);
    }
}
