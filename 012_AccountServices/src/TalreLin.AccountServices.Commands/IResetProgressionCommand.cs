using System;
using System.Threading;
using Cysharp.Threading.Tasks;

namespace TalreLin.AccountServices.Commands
{
    /// <summary>
    /// Resets the progression of the profile being played.
    /// </summary>
    public interface IResetProgressionCommand
    {
        UniTask Execute(CancellationToken cancellationToken = default, IProgress<float> progress = null);
    }
}
