/*
 * Tutorial step that moves the hand's world position linearly between two points, with a duration
 * derived from distance and speed factor. One constructor fixes both points and builds the
 * interpolation at once. The other builds it on start, from wherever the hand is at that moment.
 * ComputeAction wires the interpolation's updates, DoActionEvent and EndActionEvent, so it must
 * run before the interpolation is started.
 */
using UnityEngine;
using TalreLin.BigNumbers.Actions;
using TalreLin.BigNumbers.Maths;

namespace TalreLin.BigNumbers.Tuto.Action
{
    public class ActionTutoMove : ActionTutobase
    {
        private ActionInterpolateVec3 m_ActIntV;
        private Vector3 m_StartPos = Vector3.zero;
        private Vector3 m_EndPos = Vector3.zero;
        private float m_SpeedFactor = 1;
        public ActionTutoMove(GameObject _HandAnim, Vector3 _startPos, Vector3 _endPos, float _speedFactor = 1.0F) : base(_HandAnim)
        {
            m_StartPos = _startPos;
            m_EndPos = _endPos;
            m_SpeedFactor = _speedFactor;

            ComputeAction();

            StartActionEvent += () =>
            {
                //s'assure qu on up au premier frame la valeur initiale
                m_ActIntV.StartAction();
                m_ActIntV.Update_LL();
            };
        }

        public ActionTutoMove(GameObject _HandAnim, Vector3 _endPos, float _speedFactor = 1.0F) : base(_HandAnim)
        {
            m_SpeedFactor = _speedFactor;

            StartActionEvent += () =>
            {
                // Reads the hand position only at start, so the step begins wherever earlier steps
                // left the hand.
                m_StartPos = _HandAnim.transform.position;
                m_EndPos = _endPos;
                ComputeAction();
                m_ActIntV.StartAction();
            };
        }

        /// <summary>
        /// Make and attach the ActionInterpolate
        /// </summary>
        private void ComputeAction()
        {
            //1 seconde toute les 10 unités
            float _duration = (Vector3.Distance(m_StartPos, m_EndPos) / (10.0F * m_SpeedFactor));

            // Duration is distance over 10 times the speed factor: 20 units with factor 2 gives 20
            // / 20 = 1.
            m_ActIntV = new ActionInterpolateVec3(InterpolateFct.Equations.Linear, m_StartPos, m_EndPos, _duration);

            m_ActIntV.m_UpdateValue += () =>
            {
                m_Hand.transform.position = m_ActIntV.GetValue();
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
