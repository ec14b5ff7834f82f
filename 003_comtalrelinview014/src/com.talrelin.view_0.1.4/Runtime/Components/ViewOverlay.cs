/*
 * Hides the View on this GameObject each time the assigned overlay Button is clicked.
 */
using UnityEngine;
using UnityEngine.UI;
// include namespaces

namespace valrovia.ViewSystem
{
    [RequireComponent(typeof(View))]
    public class ViewOverlay : MonoBehaviour
    {
        // variables
        private IView view;
        [SerializeField] private Button overlay;

        // methods

		private void Start()
		{
		    this.view = GetComponent<IView>();
            this.overlay.onClick.AddListener(OnOverlayClick);
		}

        private void OnOverlayClick()
        {
            this.view.SetVisible(false);
        }
    }
}
