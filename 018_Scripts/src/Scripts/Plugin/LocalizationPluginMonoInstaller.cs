/*
 * Base for a MonoBehaviour installer that can also run against another container. Install injects
 * it, runs its bindings, then asserts that ILocalizationTypeManager<T> got bound.
 */
using ModestTree;
using UnityEngine;
using Zenject;

namespace VALROVIA.Glocalization.Plugin
{
    public abstract class LocalizationPluginMonoInstaller<T> : MonoInstaller, ILocalizationPlugin
    {
        public abstract override void InstallBindings();

        public void Install(DiContainer container)
        {
            // Injection sets Container, which the bindings and the check below use.
            container.Inject(this);
            InstallBindings();
            Assert.That(Container.HasBinding(typeof(ILocalizationTypeManager<T>)));
        }
    }
}
