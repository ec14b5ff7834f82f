/*
 * Animates a Vector2 by running one ActionInterpolate per axis inside an ActionParallel built at
 * StartAction. The children's update events write x and y into m_Result. Update_LL ticks the group
 * and raises m_UpdateValue every frame, then reports completion one tick after the group finishes.
 * m_StartTime is kept only for GetProgression, because the children keep their own clocks.
 */
using TalreLin.BigNumbers.Maths;
using UnityEngine;

namespace TalreLin.BigNumbers.Actions
{
    public class ActionInterpolateVec : ActionBase
    {
        private bool m_DoAction;
        public delegate void Fct();

        public event Fct m_UpdateValue;

        private Vector2 m_Result = Vector2.zero;

        private readonly Vector2 m_StartValue = Vector2.zero, m_EndValue = Vector2.zero;

        private readonly float m_Duration;
        private readonly InterpolateFct.Equations m_InterpolType;
        private float m_StartTime;

        private ActionParallel m_ActP;

        public ActionInterpolateVec(InterpolateFct.Equations _fct, Vector2 _startV, Vector2 _endV, float _duration, Fct _func = null)
        {
            m_StartValue = _startV;
            m_EndValue = _endV;
            m_Duration = _duration;
            m_InterpolType = _fct;
            m_UpdateValue = _func;
        }


        public float GetProgression()
        {
            // Fraction of the duration elapsed since StartAction, clamped to 0..1. It reads 1 as
            // soon as the duration passes, although Update_LL still returns true once more.
            return Mathf.Clamp((Time.time - m_StartTime) / m_Duration, 0.0f, 1.0f);
        }

        public override void StartAction()
        {
            m_StartTime = UnityEngine.Time.time;
            m_DoAction = true;

            m_ActP = new ActionParallel();
            var ActInterX = new ActionInterpolate(m_InterpolType, m_StartValue.x, m_EndValue.x, m_Duration, null);
            var ActInterY = new ActionInterpolate(m_InterpolType, m_StartValue.y, m_EndValue.y, m_Duration, null);

            // Both children share the duration and easing, so x and y finish on the same tick, and
            // their EndAction calls write the exact end coordinates into m_Result.
            ActInterX.m_UpdateValue += () => { m_Result.x = ActInterX.GetValue(); };
            ActInterY.m_UpdateValue += () => { m_Result.y = ActInterY.GetValue(); };
            m_ActP.AddAction(ActInterX);
            m_ActP.AddAction(ActInterY);

            m_ActP.StartAction();
        }

        public override bool Update_LL()
        {
            // False either before StartAction or after the group finished on the previous tick.
            // EndAction then writes m_EndValue and raises the event one last time.
            if (!m_DoAction)
            {
                EndAction();
                return false;
            }

            // Stored for the next tick rather than returned, so the frame that completes the group
            // still reports true.
            m_DoAction = m_ActP.Update_LL();

            if (m_UpdateValue != null)
                m_UpdateValue();

            return true;
        }


        public Vector2 GetValue()
        {
            return m_Result;
        }

        public override void EndAction()
        {
            m_Result = m_EndValue;
            if (m_UpdateValue != null)
                m_UpdateValue();
        }

        public override void Abort()
        {
            // Skipped when StartAction never ran and the group does not exist yet.
            if (m_ActP != null)
                m_ActP.Abort();
            base.Abort();
        }
    }
}
