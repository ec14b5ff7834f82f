/*
 * Opens the launchpad menu when the Button on the same GameObject is clicked, and removes that
 * listener on destroy.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TellaRel.Launchpad
{
    public class LaunchpadButton : MonoBehaviour
    {
        void Start()
        {
            GetComponent<Button>().onClick.AddListener(GoToLaunchpad);
        }
    
        void GoToLaunchpad()
        {
            TellaRelManager.Instance.GoToLaunchpadMenu();
        }

        private void OnDestroy()
        {
            GetComponent<Button>().onClick.RemoveListener(GoToLaunchpad);
        }
    }
}
