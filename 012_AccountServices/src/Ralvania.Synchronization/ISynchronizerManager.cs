/*
 * Declares per-entity lookup, creation and removal of synchronizers, plus a summary state and a
 * stream of its changes.
 */
using Cysharp.Threading.Tasks;

namespace Ralvania.Synchronization
{
    public interface ISynchronizerManager<T>
    {
        ISynchronizer<T> Get(T entity);

        ISynchronizer<T> GetOrCreate(T entity);

        void Remove(T entity);

        SynchronizationState GetState();

        IUniTaskAsyncEnumerable<SynchronizationState> GetStateStream();
    }
}
