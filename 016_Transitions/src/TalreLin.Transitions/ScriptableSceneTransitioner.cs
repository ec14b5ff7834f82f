/*
 * Holds at most one SceneTransitioner at a time. Intro creates one if needed and plays its intro;
 * Outro plays the outro and then disposes it, which destroys the transition's instance. A second
 * Intro before an Outro reuses the same transitioner.
 */
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace TalreLin.Transitions {
    /// <summary>
    /// A scene transition kept as an asset: each intro opens a <see cref="SceneTransitioner"/>, its outro closes it.
    /// </summary>
    [CreateAssetMenu(menuName = "TalreLin/Transitions/Create ScriptableSceneTransitioner", fileName = "ScriptableSceneTransitioner")]
    public class ScriptableSceneTransitioner : ScriptableObject, ITransitioner {

        [SerializeField]
        private SceneTransitioner.Settings settings;

        private SceneTransitioner current;

        public async UniTask Intro(CancellationToken cancellationToken = default(CancellationToken))
        {
            // Reuses the open transitioner, so repeated intros don't create a second one.
            current ??= new SceneTransitioner(settings);
            await current.Intro(cancellationToken);
        }

        public async UniTask Outro(CancellationToken cancellationToken = default(CancellationToken))
        {
            // An Outro without an earlier Intro does nothing.
            if(current == null) {
                return;
            }
            try {
                await current.Outro(cancellationToken);
            }
            finally {
                // Disposing in finally removes the transition even when the outro throws or is
                // cancelled, and the next Intro starts fresh.
                Dispose();
            }
        }

        public void Dispose()
        {
            current?.Dispose();
            current = null;
        }
    }
}
