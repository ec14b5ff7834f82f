/*
 * A carousel button for an AddPannel that steps on a tap or on a drag. OnTouchDown starts
 * tracking, and ManualUpdate checks the drag each time the owner calls it. A drag past 0.005 of
 * the viewport steps by its vertical direction and marks the touch as used. OnTouchUp then steps
 * in the m_Sens direction only if clicks are allowed and no drag step has happened.
 */
using UnityEngine;

namespace TalreLin.BigNumbers.Menus.ParentZone
{
    using Utilities;

    public class BT_AddNextPrec : Touchable
    {
        public AddPannel m_Ctrl;
        /// <summary>
        /// Direction of a tap: above 0 calls Next, and 0 or below calls Prec.
        /// </summary>
        public int m_Sens;
        public bool m_AllowClick = true;
        bool    m_UpdateDrag;
        bool    m_NextDone;
        Vector3 m_startDragPos;
        Vector3 m_currenDragPos;

        public override void OnTouchDown()
        {
            base.OnTouchDown();
            m_UpdateDrag = true;
            m_startDragPos = GetPos();
            m_currenDragPos = GetPos();
            // Reset on every touch, so a drag step suppresses the tap only for that same touch.
            m_NextDone = false;
        }

        public override void OnTouchUp()
        {
            base.OnTouchUp();
            if (m_AllowClick && !m_NextDone)
            {
                Next_LL(m_Sens);
            }
        }

        void Next()
        {
            Next_LL(m_Sens);
        }

        void Next_LL(int _sens)
        {
            if (_sens > 0)
            {
                m_Ctrl.Next();
            }
            else
            {
                m_Ctrl.Prec();
            }
        }

        /// <summary>
        /// The drag is checked only when this ManualUpdate is called, not from a Unity Update.
        /// </summary>
        public override void ManualUpdate()
        {
            base.ManualUpdate();
            UpdateDrag();
        }

        Vector3 GetPos()
        {
            return Camera.main.ScreenToViewportPoint(Input.mousePosition);
        }

        void UpdateDrag()
        {
            if (m_UpdateDrag)
            {
                if (mTouchableManager.CurrentState == TouchableManager.TouchState.ClickUp || mTouchableManager.CurrentState == TouchableManager.TouchState.None)
                {
                    m_UpdateDrag = false;
                    return;
                }
                if (mTouchableManager.CurrentState == TouchableManager.TouchState.Drag)
                {
                    m_currenDragPos = GetPos();
                    float _DeltaDragPos = Vector3.Distance(m_startDragPos, m_currenDragPos);
                    if (_DeltaDragPos > 0.005f)
                    {
                        m_NextDone = true;
                        // Upward drags call Next, downward drags call Prec, and a zero vertical
                        // change counts as upward because Mathf.Sign(0) is 1.
                        Next_LL((int)Mathf.Sign(m_currenDragPos.y - m_startDragPos.y));
                        m_startDragPos = GetPos();
                        m_UpdateDrag = false;
                    }
                }
            }
        }
        [global::Zenject.InjectAttribute] TouchableManager mTouchableManager;
    }
}
