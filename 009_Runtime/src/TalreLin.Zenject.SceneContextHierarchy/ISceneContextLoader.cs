/*
 * Declares how scenes are loaded and unloaded so that a new scene's Zenject context can inherit
 * from an existing one. It also declares a separate hook for an animation that callers can await
 * before a load.
 */
using System;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace TalreLin.Zenject.SceneContextHierarchy
{
    public interface ISceneContextLoader
    {
        SceneContext Context { get; }
        SceneContextRegistry Registry { get; }
        UniTask<ISceneContextLoader> LoadSceneAsync(string sceneName, LoadSceneParameters parameters, LoadSceneRelationship relationship = LoadSceneRelationship.None, Action<DiContainer> extraBindings = null, Action<DiContainer> extraBindingsLate = null, Action<AsyncOperation> customOperation = null);
        UniTask UnloadSceneAsync(string sceneName);
        UniTask UnloadSceneAsync(string sceneName, UnloadSceneOptions unloadSceneOptions);
    }

    public interface ISceneLoaderAnimation
    {
        UniTask Animate();
    }
}
