using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace TalreLin.Commands
{
    // A command kept as an asset, so that settings and installers can name it.
    public abstract class CommandScriptableObject : ScriptableObject, ICommand
    {
        public abstract UniTask Execute(CancellationToken cancellationToken = default, IProgress<float> progress = null);
    }
}
