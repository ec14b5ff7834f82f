/*
 * Lets a scriptable installer be applied directly to a given container and checked afterwards.
 */
using System;
using ModestTree;
using UnityEngine;
using Zenject;

namespace TalreLin.AccountServices.Installers
{
    /// <summary>
    /// Handles installing the scriptable object on its own, not requiring the SceneContext.
    /// </summary>
    public abstract class StandaloneScriptableInstaller : ScriptableObjectInstaller
    {
        public abstract Type GetComponentType();
        public abstract void Install(DiContainer container);
    }

    public abstract class StandaloneScriptableInstaller<T> : StandaloneScriptableInstaller
    {
        public override Type GetComponentType()
        {
            return typeof(T);
        }

        public override void Install(DiContainer container)
        {
            // Injection runs first, so Inject-marked fields are filled before InstallBindings
            // reads them.
            container.Inject(this);
            InstallBindings();
            // Fails when the subclass bound nothing for T, for example an exploration installer
            // that skipped IExplorationClaimController.
            Assert.That(container.HasBinding<T>(), GetType().Name + " does not bind a type " + typeof(T).Name);
        }
    }
}
