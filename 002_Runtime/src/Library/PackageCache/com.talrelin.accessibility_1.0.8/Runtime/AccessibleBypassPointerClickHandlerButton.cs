/*
 * Forwards clicks on this object's Button to a UAP element on another GameObject as one synthetic
 * pointer-click event. The target is checked before the base Start, which may deactivate this
 * object, and the click listener is added afterwards.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TalreLin.Accessibility
{
    [RequireComponent(typeof(Button))]
    public class AccessibleBypassPointerClickHandlerButton : AccessibleBypassComponent<Button>
    {
        [SerializeField] public UAP_BaseElement target;
        protected override void Start()
        {
            if (target.gameObject == gameObject)
            {
                throw new Exception("Target must be different from this gameobject");
            }
            base.Start();

            component.onClick.AddListener(PointerClickHandlerTrigger);
        }

        private void PointerClickHandlerTrigger()
        {
            PointerEventData pointerData = new PointerEventData(EventSystem.current);
            // A fresh PointerEventData is built for the current EventSystem on every click.
            ExecuteEvents.Execute(target.gameObject, pointerData, ExecuteEvents.pointerClickHandler);
        }
    }
}
