using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Object = UnityEngine.Object;

namespace TalreLin.Transitions {
    /// <summary>
    /// Covers a change of scenes: an instance of the transition prefab, kept across scene loads, plays its intro and outro
    /// and is destroyed with the transitioner. Without a prefab the scenes change without a transition.
    /// </summary>
    public class SceneTransitioner : ITransitioner {

        [Serializable]
        public class Settings {
            public MonoTransitioner prefab;
        }

        private readonly Settings settings;
        private MonoTransitioner instance;

        public SceneTransitioner(Settings settings) {
            this.settings = settings;
        }

        public async UniTask Intro(CancellationToken cancellationToken = default(CancellationToken))
        {
            if(!instance && settings.prefab) {
                instance = Object.Instantiate(settings.prefab);
                Object.DontDestroyOnLoad(instance.gameObject);
            }
            if(instance) {
                await instance.Intro(cancellationToken);
            }
        }

        public async UniTask Outro(CancellationToken cancellationToken = default(CancellationToken))
        {
            if(instance) {
                await instance.Outro(cancellationToken);
            }
        }

        public void Dispose()
        {
            if(instance) {
                instance.Dispose();
                Object.Destroy(instance.gameObject);
            }
            instance = null;
        }
    }
}
