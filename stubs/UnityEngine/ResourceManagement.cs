// Stand-in for the handles of Unity's Addressables ResourceManager (part of the Unity engine stand-in).
using System;
using System.Collections;
using System.Threading.Tasks;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None, Succeeded, Failed }

    internal sealed class ResourceOperation
    {
        internal AsyncOperationStatus status;
        internal object result;
        internal Exception exception;
        internal event Action completed;
        internal readonly TaskCompletionSource<object> task = new();

        internal bool IsDone => status != AsyncOperationStatus.None;

        internal void Finish(object value, Exception error)
        {
            result = value;
            exception = error;
            status = error == null ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed;
            task.TrySetResult(value);
            completed?.Invoke();
            completed = null;
        }

        internal void OnCompleted(Action action)
        {
            if (IsDone) action();
            else completed += action;
        }
    }

    public struct AsyncOperationHandle
    {
        internal readonly ResourceOperation operation;

        internal AsyncOperationHandle(ResourceOperation operation) => this.operation = operation;

        public bool IsDone => operation?.IsDone ?? false;
        public AsyncOperationStatus Status => operation?.status ?? AsyncOperationStatus.None;
        public Exception OperationException => operation?.exception;
        public float PercentComplete => IsDone ? 1f : 0f;
        public object Result => operation?.result;
        public Task<object> Task => operation.task.Task;

        public bool IsValid() => operation != null;

        public event Action<AsyncOperationHandle> Completed
        {
            add { AsyncOperationHandle self = this; operation.OnCompleted(() => value(self)); }
            remove { }
        }
    }

    /// <summary>As Unity's, a coroutine may yield it: it runs until the operation is done.</summary>
    public struct AsyncOperationHandle<TObject> : IEnumerator
    {
        internal readonly ResourceOperation operation;

        internal AsyncOperationHandle(ResourceOperation operation) => this.operation = operation;

        internal static AsyncOperationHandle<TObject> FromResult(TObject result)
        {
            var operation = new ResourceOperation();
            operation.Finish(result, null);
            return new AsyncOperationHandle<TObject>(operation);
        }

        object IEnumerator.Current => null;
        bool IEnumerator.MoveNext() => !IsDone;
        void IEnumerator.Reset() { }

        public bool IsDone => operation?.IsDone ?? false;
        public AsyncOperationStatus Status => operation?.status ?? AsyncOperationStatus.None;
        public Exception OperationException => operation?.exception;
        public float PercentComplete => IsDone ? 1f : 0f;
        public TObject Result => operation?.result is TObject value ? value : default;

        public Task<TObject> Task
        {
            get
            {
                ResourceOperation op = operation;
                return op.task.Task.ContinueWith(t => op.result is TObject value ? value : default, TaskContinuationOptions.ExecuteSynchronously);
            }
        }

        public bool IsValid() => operation != null;

        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add { AsyncOperationHandle<TObject> self = this; operation.OnCompleted(() => value(self)); }
            remove { }
        }

        public static implicit operator AsyncOperationHandle(AsyncOperationHandle<TObject> handle) => new(handle.operation);
    }
}

namespace UnityEngine.ResourceManagement.Exceptions
{
    public class OperationException : Exception
    {
        public OperationException(string message, Exception innerException = null) : base(message, innerException) { }
    }
}

namespace UnityEngine.ResourceManagement.Util
{
    // The code names this namespace in a using line only.
    public static class ResourceManagerConfig { }
}
