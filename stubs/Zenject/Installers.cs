// Part of the stand-in for Zenject: installers (plain, MonoBehaviour and ScriptableObject ones); the container injects Container.
using System;
using UnityEngine;

namespace Zenject
{
    public abstract class InstallerBase
    {
        [Inject] DiContainer _container;

        protected DiContainer Container => _container;

        public virtual bool IsEnabled => true;

        public abstract void InstallBindings();
    }

    public abstract class Installer : InstallerBase { }

    /// <summary>Install(container) creates the installer through the container, then runs its InstallBindings.</summary>
    public abstract class Installer<TDerived> : Installer where TDerived : Installer<TDerived>
    {
        public static void Install(DiContainer container) => container.Instantiate<TDerived>().InstallBindings();
    }

    /// <summary>Install(container, p1) creates the installer with p1 as an argument (to its constructor or [Inject] members).</summary>
    public abstract class Installer<TParam1, TDerived> : Installer where TDerived : Installer<TParam1, TDerived>
    {
        public static void Install(DiContainer container, TParam1 p1) =>
            ((TDerived)container.Instantiate(typeof(TDerived), new[] { TypeValuePair.Of(p1) })).InstallBindings();
    }

    public abstract class Installer<TParam1, TParam2, TParam3, TDerived> : Installer where TDerived : Installer<TParam1, TParam2, TParam3, TDerived>
    {
        public static void Install(DiContainer container, TParam1 p1, TParam2 p2, TParam3 p3) =>
            ((TDerived)container.Instantiate(typeof(TDerived), new[] { TypeValuePair.Of(p1), TypeValuePair.Of(p2), TypeValuePair.Of(p3) })).InstallBindings();
    }

    /// <summary>An installer component: a context's Installers list names it.</summary>
    public class MonoInstaller : MonoBehaviour
    {
        [Inject] DiContainer _container;

        protected DiContainer Container => _container;

        public virtual bool IsEnabled => enabled;

        public virtual void InstallBindings() => throw new NotImplementedException($"{GetType().Name} does not override InstallBindings.");
    }

    public class MonoInstaller<TDerived> : MonoInstaller where TDerived : MonoInstaller<TDerived> { }

    /// <summary>An installer asset: a context's ScriptableObjectInstallers list names it.</summary>
    public class ScriptableObjectInstaller : ScriptableObject
    {
        [Inject] DiContainer _container;

        protected DiContainer Container => _container;

        public virtual void InstallBindings() => throw new NotImplementedException($"{GetType().Name} does not override InstallBindings.");
    }

    public class ScriptableObjectInstaller<TDerived> : ScriptableObjectInstaller where TDerived : ScriptableObjectInstaller<TDerived> { }
}
