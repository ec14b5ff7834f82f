/*
 * Test double for the claim controller that takes exploration mode straight from installer
 * settings instead of from a claim service.
 */
using TalreLin.Accessibility;
using TalreLin.Accessibility.UI;
using TalreLin.AccountServices.UserSession;
using System.Threading;
using Cysharp.Threading.Tasks;
using TMPro;
using UnityEngine;
using TalreLin.Transitions.UI;

namespace TalreLin.AccountServices.ExplorationMode
{
    public class ExplorationClaimControllerStub : IExplorationClaimController
    {
        private readonly ExplorationMode explorationMode;
        private readonly ExplorationModeScriptableInstaller.Settings settings;

        public ExplorationClaimControllerStub(
            ExplorationMode explorationMode,
            ExplorationModeScriptableInstaller.Settings settings)
        {
            this.explorationMode = explorationMode;
            this.settings = settings;
        }

        public UniTask<bool> Refresh(CancellationToken cancellationToken = default)
        {
            var refreshed = explorationMode.Enabled;
            explorationMode.Enabled = settings.enabled;
            // Reports true only when settings.enabled differs from the current flag; the installer
            // seeds ExplorationMode from the same settings, so a call made right after
            // installation reports no change unless something else set the flag.
            return UniTask.FromResult(refreshed != explorationMode.Enabled);
        } 
    } 
}
