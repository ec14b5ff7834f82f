/*
 * Decides whether exploration mode is on by asking the claim service for the user's claims and
 * looking for one whose name contains the configured text. Refresh writes the result into the
 * shared ExplorationMode instance and reports whether the flag flipped, so callers can act only on
 * a change. Any failure, including cancellation and network errors, leaves the flag as it was and
 * returns false.
 */
using TalreLin.Accessibility;
using TalreLin.Accessibility.UI;
using TalreLin.AccountServices.UserSession;
using VALROVIA.Backend;
using VALROVIA.Backend.UserBackend;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using TMPro;
using UnityEngine;
using TalreLin.Transitions.UI;
using System;

namespace TalreLin.AccountServices.ExplorationMode
{ 
    public class ExplorationClaimController : IExplorationClaimController
    {
        [Serializable]
        public class Settings
        {
            /// <summary>
            /// Matched as a substring of each claim's Name, not as an exact name.
            /// </summary>
            public string claim;
        }

        private readonly IClaimService claimService;
        private readonly ExplorationMode explorationMode;
        private readonly Settings settings;

        public ExplorationClaimController(
            IClaimService claimService,
            ExplorationMode explorationMode,
            Settings settings) 
        {
            this.claimService = claimService;
            this.explorationMode = explorationMode;
            this.settings = settings;
        } 

        public async UniTask<bool> Refresh(CancellationToken cancellationToken = default)
        { 
            try
            {
                // FirstOrDefault gives null when the list is empty or nothing matches, which turns
                // exploration mode off.
                ClaimInfo info = (await claimService.GetClaimsInfo(cancellationToken)).FirstOrDefault(c => c.Name.Contains(settings.claim));
                bool hasClaim = info != null;
                Debug.Log($"{GetType().Name} {nameof(Refresh)}: Claim {info!=null},{info?.Name},{info?.Type}; HasClaim {hasClaim}");
                var refreshed = explorationMode.Enabled;
                explorationMode.Enabled = hasClaim;
                // Compares the old and new values: Enabled false plus a matching claim gives true,
                // while Enabled already true with a match gives false.
                return refreshed != explorationMode.Enabled;
            }
            catch (OperationCanceledException exception)
            {
                Debug.Log($"{GetType().Name} {nameof(Refresh)}: offline: {exception.Message}");
            }
            catch (BackendNetworkException exception)
            {
                Debug.Log($"{GetType().Name} {nameof(Refresh)}: offline: {exception.Message}");
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
            }
            
            // Reached only after a caught exception, so the flag keeps its previous value.
            return false;
        }
    } 
}
