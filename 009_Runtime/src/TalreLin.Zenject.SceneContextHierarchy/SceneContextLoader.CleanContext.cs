using System.Linq;
using Cysharp.Threading.Tasks;
using UnityEngine.SceneManagement;
using Zenject;

namespace TalreLin.Zenject.SceneContextHierarchy
{
    public partial class SceneContextLoader
    {
        /// <summary>
        /// A single load under a parent context replaces the parent's descendants, not the whole hierarchy:
        /// unloads the scenes of every context below the parent before the new scene is added.
        /// </summary>
        private async UniTask CleanContext(LoadSceneMode mode, SceneContext parentContext)
        {
            if (mode == LoadSceneMode.Additive || parentContext == null)
            {
                return;
            }
            var scenes = Registry.SceneContexts
                .Where(c => c != parentContext && c.Container != null && IsDescendant(c.Container, parentContext.Container))
                .Select(c => c.gameObject.scene)
                .Distinct()
                .ToList();
            foreach (var scene in scenes)
            {
                await SceneManager.UnloadSceneAsync(scene);
            }
        }

        private static bool IsDescendant(DiContainer container, DiContainer ancestor)
        {
            return container.ParentContainers.Any(p => p == ancestor || IsDescendant(p, ancestor));
        }
    }
}
