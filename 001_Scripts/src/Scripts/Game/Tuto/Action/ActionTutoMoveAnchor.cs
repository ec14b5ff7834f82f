/*
 * Tutorial step that interpolates the viewport position of the hand's GUIAnchor between two
 * points, rather than its transform. It follows the same pattern as ActionTutoMove, but the
 * _speedFactor argument is used directly as the interpolation duration instead of being scaled by
 * distance. The constructor that takes only an end point reads the start from the hand's transform
 * position when the step starts.
 */
using UnityEngine;
using TalreLin.BigNumbers.Actions;
using TalreLin.BigNumbers.Maths;
using TalreLin.BigNumbers.Utilities;

namespace TalreLin.BigNumbers.Tuto.Action
{
    public class ActionTutoMoveAnchor : ActionTutobase
    {
        private ActionInterpolateVec3 m_ActIntV;
        private Vector3 m_StartPos = Vector3.zero;
        private Vector3 m_EndPos = Vector3.zero;
        private float m_Duration = 1;
        public ActionTutoMoveAnchor(GameObject _HandAnim, Vector3 _startPos, Vector3 _endPos, float _speedFactor = 1.0F) : base(_HandAnim)
        {
            m_StartPos = _startPos;
            m_EndPos = _endPos;
            // Duration example: _speedFactor 1.5 makes the move last 1.5 regardless of distance.
            m_Duration = _speedFactor;

            ComputeAction();

            StartActionEvent += () =>
            {
                //s'assure qu on up au premier frame la valeur initiale
                m_ActIntV.StartAction();
                m_ActIntV.Update_LL();
            };
        }

        public ActionTutoMoveAnchor(GameObject _HandAnim, Vector3 _endPos, float _speedFactor = 1.0F) : base(_HandAnim)
        {
            StartActionEvent += () =>
            {
                m_StartPos = _HandAnim.transform.position;
                m_EndPos = _endPos;
                m_Duration = _speedFactor;
                ComputeAction();
                m_ActIntV.StartAction();
            };
        }

        /// <summary>
        /// Make and attach the ActionInterpolate
        /// </summary>
        private void ComputeAction()
        {
            m_ActIntV = new ActionInterpolateVec3(InterpolateFct.Equations.Linear, m_StartPos, m_EndPos, m_Duration);

            m_ActIntV.m_UpdateValue += () =>
            {
                // The GUIAnchor is looked up on each update, so the hand object must carry one for
                // the whole move.
                GUIAnchor _a = m_Hand.GetComponent<GUIAnchor>();
                _a.m_ViewportPosition = m_ActIntV.GetValue();
            };

            DoActionEvent += () =>
            {
                return m_ActIntV.Update_LL();
            };

            EndActionEvent += () =>
            {
                m_ActIntV.EndAction();
            };
        }
    }
}
