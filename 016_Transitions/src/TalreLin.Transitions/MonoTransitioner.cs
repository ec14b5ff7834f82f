using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace TalreLin.Transitions {
    /// <summary>
    /// A transition held by a scene component: its intro covers the screen, its outro uncovers it.
    /// </summary>
    public abstract class MonoTransitioner : MonoBehaviour, ITransitioner {
        public abstract UniTask Intro(CancellationToken cancellationToken = default(CancellationToken));
        public abstract UniTask Outro(CancellationToken cancellationToken = default(CancellationToken));
        public abstract void Dispose();
    }
}
