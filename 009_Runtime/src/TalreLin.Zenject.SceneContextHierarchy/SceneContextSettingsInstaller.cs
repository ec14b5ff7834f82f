/*
 * Provides a settings asset that binds its SceneContextLoader.Settings instance into the
 * container, where the loader's constructor can receive it.
 */
using Zenject;
using UnityEngine;

namespace TalreLin.Zenject.SceneContextHierarchy
{
    [CreateAssetMenu(menuName = "Create SceneSettings", fileName = "SceneSettings")]
    public class SceneContextSettingsInstaller : ScriptableObjectInstaller
    {
        public SceneContextLoader.Settings scenes;
        public override void InstallBindings()
        {
            Container.BindInstance(scenes);
        }
    }
}
