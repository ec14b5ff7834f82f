/*
 * Base triggers that receive their synchronizer through the explicit
 * ISynchronizationTrigger.Initialize, store it, then call the overridable Initialize. The generic
 * variants re-expose the same synchronizer cast to a more specific type; a cast to a type it
 * doesn't implement throws.
 */
namespace Ralvania.Synchronization
{
    public abstract class SynchronizationTrigger : ISynchronizationTrigger
    {
        protected ISynchronizer Synchronizer { get; private set; }

        void ISynchronizationTrigger.Initialize(ISynchronizer synchronizer)
        {
            // Stored before the overridable Initialize so that overrides can already use
            // Synchronizer.
            Synchronizer = synchronizer;
            Initialize();
        }

        public virtual void Initialize()
        {
        }

        public virtual void Dispose()
        {
        }
    }

    public abstract class SynchronizationTrigger<TEntity> : SynchronizationTrigger
    {
        protected new ISynchronizer<TEntity> Synchronizer => (ISynchronizer<TEntity>)base.Synchronizer;
    }

    public abstract class SynchronizationTrigger<TSync, TEntity> : SynchronizationTrigger<TEntity> where TSync : ISynchronizer<TEntity>
    {
        protected new TSync Synchronizer => (TSync)base.Synchronizer;
    }
}
