using System;
using System.Linq;
using Cysharp.Threading.Tasks;
using UnityEngine.SceneManagement;
using Zenject;

namespace TalreLin.Zenject.SceneContextHierarchy
{
    public static class SceneContextHierarchyExtensions
    {
        /// <summary>
        /// The scene context whose container is this context's parent; null when the parent is the ProjectContext.
        /// </summary>
        public static SceneContext GetParentContext(this SceneContext context, SceneContextRegistry registry)
        {
            var parents = context.Container.ParentContainers;
            return registry.SceneContexts.FirstOrDefault(c => c.Container != null && parents.Contains(c.Container));
        }

        /// <summary>
        /// Loads a scene through the loader of the nearest context, from the loader's own up through its parents,
        /// that has the contract or is the scene named.
        /// </summary>
        public static UniTask<ISceneContextLoader> LoadSceneInAncestorContext(this ISceneContextLoader loader, string ancestorContextContractOrSceneName, string sceneName, LoadSceneParameters parameters, LoadSceneRelationship relationship = LoadSceneRelationship.None, Action<DiContainer> extraBindings = null)
        {
            var context = loader.Context;
            while (context != null && !context.ContractNames.Contains(ancestorContextContractOrSceneName) && context.gameObject.scene.name != ancestorContextContractOrSceneName)
            {
                context = context.GetParentContext(loader.Registry);
            }
            if (context == null)
            {
                throw new ArgumentException($"No ancestor context with contract or scene '{ancestorContextContractOrSceneName}'", nameof(ancestorContextContractOrSceneName));
            }
            return context.Container.Resolve<ISceneContextLoader>().LoadSceneAsync(sceneName, parameters, relationship, extraBindings);
        }
    }
}
