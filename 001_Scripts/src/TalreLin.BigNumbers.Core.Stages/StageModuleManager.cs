/*
 * Loads scenes additively as stage modules. Start sets the singleton and loads the bootstrap
 * scenes one after another. Each loaded scene's StageModule is looked up by scene name, so it must
 * have registered through RegisterModule under a name equal to its scene name. Registering also
 * starts loading that module's own sub-modules.
 */
using System.Collections;
using System.Collections.Generic;
using TalreLin.BigNumbers.App;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TalreLin.BigNumbers.Core.Stages
{
    public class StageModuleManager : MonoBehaviour
    {
        private readonly Dictionary<string, StageModule> registeredModules = new Dictionary<string, StageModule>();
        private readonly Dictionary<string, bool> loadedModules = new Dictionary<string, bool>();

        [SerializeField] private List<SceneField> bootstrapModules;
        public bool dump = false;

        public static StageModuleManager Instance { get; private set; }

        public void Start()
        {
            Instance = this;
            StartCoroutine(Bootstrap());
        }

        private IEnumerator Bootstrap()
        {
            yield return LoadModules(bootstrapModules);
        }

        private IEnumerator LoadModule(string sceneName)
        {
            yield return SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
            // One end-of-frame wait comes between the load and the lookup. If the scene's module
            // hasn't registered by then, the dictionary lookup throws, and Add throws if the same
            // scene is loaded twice.
            yield return new WaitForEndOfFrame();
            loadedModules.Add(sceneName, false);
            StageModule stageModule = registeredModules[sceneName];
            if (stageModule.deactivateOnStart)
            {
                stageModule.gameObject.SetActive(false);
            }
        }

        private IEnumerator LoadModules(List<SceneField> scenes)
        {
            foreach (var scene in scenes)
            {
                // Each nested load finishes before the next scene in the list starts.
                yield return LoadModule(scene.SceneName);
            }
        }

        public void RegisterModule(StageModule stageModule)
        {
            registeredModules.Add(stageModule.name, stageModule);
            // Sub-modules load in their own coroutine, so they run alongside any load already in
            // progress instead of after it.
            StartCoroutine(LoadModules(stageModule.subModules));
        }
    }
}
