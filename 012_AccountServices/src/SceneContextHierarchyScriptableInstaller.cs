/*
 * Binds a SceneContextLoader and its serialized settings into the container.
 */
using TalreLin.Zenject.SceneContextHierarchy;
using UnityEngine;
using Zenject;

namespace TalreLin.AccountServices.Installers
{
    [CreateAssetMenu(menuName = "TalreLin/Account Services/Create SceneContextHierarchyScriptableInstaller", fileName = "SceneContextHierarchyScriptableInstaller")]
    public class SceneContextHierarchyScriptableInstaller : ScriptableObjectInstaller
    {
        [SerializeField]
        private SceneContextLoader.Settings settings;

        public override void InstallBindings()
        {
            // CopyIntoAllSubContainers repeats this binding in every sub-container, so scene
            // contexts further down also resolve a SceneContextLoader.
            Container.BindInterfacesAndSelfTo<SceneContextLoader>().AsSingle().CopyIntoAllSubContainers();
            Container.BindInstance(settings);
        }
    }
}
