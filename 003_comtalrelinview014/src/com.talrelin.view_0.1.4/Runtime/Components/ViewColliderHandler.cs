/*
 * Enables the BoxCollider on the same GameObject while the View is visible and disables it while
 * hidden, both at initialization and on each visibility change.
 */
using UnityEngine;
using valrovia.ViewSystem;

namespace TalreLin.Numbers.App.ServiceLayers.TalreLinAccount
{
    public class ViewColliderHandler : ViewHandler, IViewInitializer
    {
        // variables
        private Collider collider;

        // methods

		void Start()
		{
            this.collider = collider ?? GetComponent<BoxCollider>();
		}

		public override System.Collections.IEnumerator SetVisibleAnimation(bool visible)
        {
            this.collider.enabled = visible;
            yield return null;
        }

        public void Initialize(bool visible)
        {
            // Initialize looks the collider up itself because View.Start may call it before this
            // component's own Start has run.
            this.collider = GetComponent<BoxCollider>();
            this.collider.enabled = visible;
        }

    }
}
