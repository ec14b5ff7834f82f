/*
 * Animates a Color by splitting it into four ActionInterpolate children, one per channel, that run
 * together in an ActionParallel. StartAction builds and starts that group. Each child's update
 * event writes its own channel into m_Result, and Update_LL ticks the group and then raises this
 * action's own event. The group is rebuilt on every StartAction, so nothing exists before the
 * action starts.
 */
using TalreLin.BigNumbers.Maths;
using UnityEngine;

namespace TalreLin.BigNumbers.Actions
{
    public class ActionInterpolateColor : ActionBase
    {
        private bool m_DoAction;
        public delegate void Fct();

        public event Fct m_UpdateValue;

        private Color m_Result = Color.black;

        private readonly Color m_StartValue = Color.black, m_EndValue = Color.black;

        private readonly float m_Duration;
        private readonly InterpolateFct.Equations m_InterpolType;

        private ActionParallel m_ActP;

        public ActionInterpolateColor(InterpolateFct.Equations _fct, Color _startV, Color _endV, float _duration, Fct _func = null)
        {
            m_StartValue = _startV;
            m_EndValue = _endV;
            m_Duration = _duration;
            m_InterpolType = _fct;
            m_UpdateValue = _func;
        }


        public override void StartAction()
        {
            m_DoAction = true;

            m_ActP = new ActionParallel();
            var ActInterR = new ActionInterpolate(m_InterpolType, m_StartValue.r, m_EndValue.r, m_Duration, null);
            var ActInterG = new ActionInterpolate(m_InterpolType, m_StartValue.g, m_EndValue.g, m_Duration, null);
            var ActInterB = new ActionInterpolate(m_InterpolType, m_StartValue.b, m_EndValue.b, m_Duration, null);
            var ActInterA = new ActionInterpolate(m_InterpolType, m_StartValue.a, m_EndValue.a, m_Duration, null);

            // Each lambda captures its own child, so a child's tick, or its final EndAction, lands
            // directly in the matching channel of m_Result.
            ActInterR.m_UpdateValue += () => { m_Result.r = ActInterR.GetValue(); };
            ActInterG.m_UpdateValue += () => { m_Result.g = ActInterG.GetValue(); };
            ActInterB.m_UpdateValue += () => { m_Result.b = ActInterB.GetValue(); };
            ActInterA.m_UpdateValue += () => { m_Result.a = ActInterA.GetValue(); };
            m_ActP.AddAction(ActInterR);
            m_ActP.AddAction(ActInterG);
            m_ActP.AddAction(ActInterB);
            m_ActP.AddAction(ActInterA);

            m_ActP.StartAction();
        }

        public override bool Update_LL()
        {
            // m_DoAction is false either before StartAction has run or after the group finished on
            // the previous tick. This adds one extra frame after the last interpolation before
            // false is returned.
            if (!m_DoAction)
            {
                EndAction();
                return false;
            }

            // The group's result is kept for the next tick. The frame that finishes the children
            // still returns true and raises the event, with the end colour already written by the
            // children's EndAction.
            m_DoAction = m_ActP.Update_LL();

            if (m_UpdateValue != null)
                m_UpdateValue();

            return true;
        }


        public Color GetValue()
        {
            return m_Result;
        }

        public override void EndAction()
        {
            // Writes the whole end colour at once, so listeners get the exact target even if a
            // channel's child never ticked.
            m_Result = m_EndValue;
            if (m_UpdateValue != null)
                m_UpdateValue();
        }

        public override void Abort()
        {
            // m_ActP is null until StartAction runs, so aborting an action that never started only
            // reaches the base Abort.
            if(m_ActP != null)
                m_ActP.Abort();
            base.Abort();
        }
    }
}
