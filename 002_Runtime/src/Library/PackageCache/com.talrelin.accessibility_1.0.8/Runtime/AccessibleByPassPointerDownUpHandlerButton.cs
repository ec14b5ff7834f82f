/*
 * Forwards clicks on this object's Button to a UAP element on another GameObject, sending a
 * synthetic pointer-down followed by pointer-up. Start checks the target before the base Start,
 * which may deactivate this object, and adds the click listener afterwards.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TalreLin.Accessibility
{
    public class AccessibleByPassPointerDownUpHandlerButton : AccessibleBypassComponent<Button>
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
            // Both events share one PointerEventData, and down is sent before up so the target
            // sees a complete press.
            ExecuteEvents.Execute(target.gameObject, pointerData, ExecuteEvents.pointerDownHandler);
            ExecuteEvents.Execute(target.gameObject, pointerData, ExecuteEvents.pointerUpHandler);
        }
    }
}
