/*
 * An asynchronous, cancellable operation that may report progress as a float.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;

namespace TalreLin.Commands
{
    public interface ICommand
    {
        UniTask Execute(CancellationToken cancellationToken = default, IProgress<float> progress = null);
    }
}
