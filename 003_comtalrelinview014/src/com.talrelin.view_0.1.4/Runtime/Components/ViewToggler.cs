/*
 * Keeps a Toggle and a target View in sync both ways. Flipping the toggle shows or hides the
 * target, and visibility changes on the target update the toggle.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace valrovia.ViewSystem
{
    [RequireComponent(typeof(View))]
    public class ViewToggler : MonoBehaviour
    {
        // variables
        private bool selfChange;
        private IView view;
        [SerializeField] private View target;
        [SerializeField] private Toggle toggle;
        
        // methods

		private void Start()
		{
		    this.view = GetComponent<IView>();

            this.target.OnVisibleChange += this.OnVisibilityChange;
            this.toggle.onValueChanged.AddListener(this.OnOverlayClick);
		}

        private void OnDestroy()
        {
            // Unsubscribes from the target and the toggle so neither keeps calling back after this
            // component is destroyed.
            this.target.OnVisibleChange -= this.OnVisibilityChange;
            this.toggle.onValueChanged.RemoveListener(this.OnOverlayClick);
        }

        private void OnVisibilityChange(IView view)
        {
            if (!this.selfChange)
            {
                this.toggle.isOn = view.Visible;
            }
        }

        private void OnOverlayClick(bool value)
        {
            // While selfChange is true, OnVisibilityChange does not write the target's change back
            // into the toggle that caused it.
            this.selfChange = true;
            this.target.SetVisible(value);
            this.selfChange = false;
        }
    }
}
