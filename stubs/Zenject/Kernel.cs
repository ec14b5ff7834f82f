// Part of the stand-in for Zenject: the lifecycle interfaces and the managers a context's kernel drives each frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenject
{
    public interface IInitializable
    {
        void Initialize();
    }

    public interface ITickable
    {
        void Tick();
    }

    public interface ILateTickable
    {
        void LateTick();
    }

    public interface IFixedTickable
    {
        void FixedTick();
    }

    /// <summary>Initializes, once and in binding order, every IInitializable bound in its own container.</summary>
    public class InitializableManager
    {
        readonly List<IInitializable> initializables;
        bool initialized;

        public InitializableManager(DiContainer container) => initializables = container.ResolveLocal<IInitializable>(typeof(InitializableManager));

        public void Initialize()
        {
            if (initialized) return;
            initialized = true;
            foreach (IInitializable initializable in initializables)
            {
                try { initializable.Initialize(); }
                catch (Exception e)
                {
                    throw new ZenjectException($"Error while initializing IInitializable with type '{initializable.GetType().Name}': {e.Message}", e);
                }
            }
        }
    }

    /// <summary>Ticks every ITickable, ILateTickable and IFixedTickable bound in its own container.</summary>
    public class TickableManager
    {
        readonly List<ITickable> tickables;
        readonly List<ILateTickable> lateTickables;
        readonly List<IFixedTickable> fixedTickables;

        public TickableManager(DiContainer container)
        {
            tickables = container.ResolveLocal<ITickable>(typeof(TickableManager));
            lateTickables = container.ResolveLocal<ILateTickable>(typeof(TickableManager));
            fixedTickables = container.ResolveLocal<IFixedTickable>(typeof(TickableManager));
        }

        public void Update()
        {
            foreach (ITickable tickable in tickables) tickable.Tick();
        }

        public void LateUpdate()
        {
            foreach (ILateTickable tickable in lateTickables) tickable.LateTick();
        }

        public void FixedUpdate()
        {
            foreach (IFixedTickable tickable in fixedTickables) tickable.FixedTick();
        }
    }

    /// <summary>Disposes, once and in binding order, every IDisposable bound in its own container; an error is logged, not rethrown.</summary>
    public class DisposableManager
    {
        readonly List<IDisposable> disposables;
        bool disposed;

        public DisposableManager(DiContainer container) => disposables = container.ResolveLocal<IDisposable>(typeof(DisposableManager));

        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            foreach (IDisposable disposable in disposables)
            {
                try { disposable.Dispose(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
