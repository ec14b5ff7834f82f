/*
 * Starts the launchpad screen once on Start and logs the completion it returns.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace TellaRel.Launchpad
{
    public class TellaRelLaunchpadController : MonoBehaviour
    {
        [SerializeField] private LaunchpadViewController launchpadViewController = default;

        private void Start()
        {
            Launch().Forget();
        }

        private async UniTaskVoid Launch()
        {
            // The result is cast to PurchaseScreenCompletion for logging, so the launchpad must
            // complete with that type.
            var result = await launchpadViewController.Launch(TellaRelManager.Instance).ToUniTask();
            Debug.Log((PurchaseMenu.PurchaseScreenCompletion)result);
        }
    }
}
