/*
 * Turns touch phases, called in from outside, into delegates and events for one object. A
 * touch-down clears the drag flag, and the first drag call after it raises the drag start once. A
 * touch-up raises a click only when no drag came in between. Every phase handler first refreshes
 * the stored screen position. Unity's Update only forwards to ManualUpdate, the per-frame hook for
 * subclasses.
 */
using System;
using UnityEngine;

namespace TalreLin.BigNumbers.Utilities
{
    // Base of the objects with a collider that TouchableManager sends the touches to
    public class Touchable : MonoBehaviour
    {
        // finger touching this object (-1: none)
        public int m_ID = -1;
        public TouchableManager MTouchManager;

        /// <summary>
        /// The parameterless delegates of a phase run before the event of the same phase, which
        /// passes this object.
        /// </summary>
        public Action m_TouchDown;
        public Action m_TouchUp;
        public Action m_ClickedUp;
        public Action m_DraggedStart;

        public event Action<Touchable> OnTouchDownEvent;
        public event Action<Touchable> OnTouchUpEvent;
        public event Action<Touchable> OnClicked;
        public event Action<Touchable> OnDragStart;
        public event Action<Touchable> OnDragged;

        /// <summary>
        /// Set by the first OnDrag of a touch and cleared on touch-up, so a touch that moved does
        /// not count as a click.
        /// </summary>
        private bool m_IsDragged = false;
        private Vector3 m_TouchPosition;

        void Update()
        {
            ManualUpdate();
        }

        public virtual void ManualUpdate()
        {
        }

        public virtual void OnTouchDown()
        {
            m_IsDragged = false;
            RefreshTouchPosition();

            if (m_TouchDown != null)
                m_TouchDown();
            if (OnTouchDownEvent != null)
                OnTouchDownEvent(this);
        }

        public virtual void OnDrag()
        {
            RefreshTouchPosition();

            if (!m_IsDragged)
            {
                m_IsDragged = true;
                if (m_DraggedStart != null)
                    m_DraggedStart();
                if (OnDragStart != null)
                    OnDragStart(this);
            }
            if (OnDragged != null)
                OnDragged(this);
        }

        public virtual void OnStationnary()
        {
            RefreshTouchPosition();
        }

        public virtual void OnTouchOver()
        {
        }

        public virtual void OnTouchUp()
        {
            RefreshTouchPosition();

            if (m_TouchUp != null)
                m_TouchUp();
            if (!m_IsDragged)
            {
                if (m_ClickedUp != null)
                    m_ClickedUp();
                if (OnClicked != null)
                    OnClicked(this);
            }
            m_IsDragged = false;

            FireTouchUpEvent();
        }

        /// <summary>
        /// Public so the touch-up event can be raised alone, without the touch-up delegate or the
        /// click check.
        /// </summary>
        public void FireTouchUpEvent()
        {
            if (OnTouchUpEvent != null)
                OnTouchUpEvent(this);
        }

        // screen position of the finger (or the mouse) touching this object
        public Vector3 GetMyTouchPosition()
        {
            RefreshTouchPosition();
            return m_TouchPosition;
        }

        private void RefreshTouchPosition()
        {
            // With no touches the mouse position is used instead.
            if (Input.touchCount == 0)
            {
                m_TouchPosition = Input.mousePosition;
                return;
            }
            // When no current touch has finger id m_ID, as with -1, the position from the last
            // refresh stays.
            foreach (Touch touch in Input.touches)
            {
                if (touch.fingerId == m_ID)
                    m_TouchPosition = touch.position;
            }
        }
    }
}
