/*
 * Animates one float from a start value to an end value over a fixed duration, measured in game
 * time. StartAction stamps the start time, and each Update_LL recomputes the value from the
 * elapsed time. Once the duration has passed, EndAction snaps the value to the end. The
 * m_UpdateValue event passes no arguments, so listeners read the current value back through
 * GetValue.
 */
using TalreLin.BigNumbers.Maths;
using UnityEngine;

namespace TalreLin.BigNumbers.Actions
{
    public class ActionInterpolate : ActionBase
    {
        private float m_Result;
        public delegate void Fct();

        public event Fct m_UpdateValue;

        private readonly float m_Duration;
        private float m_StartTime;
        private readonly float m_StartValue, m_EndValue;
        private readonly InterpolateFct.Equations m_InterpolType;

        public ActionInterpolate(InterpolateFct.Equations _fct, float _startV, float _endV, float _duration, Fct _func = null)
        {
            m_StartValue = _startV;
            m_EndValue = _endV;
            m_Duration = _duration;
            m_InterpolType = _fct;
            m_UpdateValue = _func;
        }

        public override void StartAction()
        {
            m_StartTime = UnityEngine.Time.time;
        }

        public float GetProgression()
        {
            // Fraction of the duration elapsed, clamped to 0..1. Started at time 2 with a duration
            // of 4, at time 3 this gives (3-2)/4 = 0.25.
            return Mathf.Clamp((Time.time - m_StartTime) / m_Duration, 0.0f, 1.0f);
        }

        public override bool Update_LL()
        {
            float l_DeltaTime = Time.time - m_StartTime;
            // The final tick does not interpolate: EndAction writes the exact end value and
            // notifies listeners, and false tells the owner the action is done.
            if (l_DeltaTime >= m_Duration)
            {
                EndAction();
                return false;
            }
            // The easing function works on offsets. It gets the elapsed time, a zero base, the
            // full span and the duration, and its result is shifted by the start value.
            m_Result = m_StartValue + InterpolateFct.Interpol(m_InterpolType, l_DeltaTime, 0, m_EndValue - m_StartValue, m_Duration);

            if (m_UpdateValue != null)
                m_UpdateValue();

            return true;
        }


        public float GetValue()
        {
            return m_Result;
        }

        public override void Abort()
        {
            // Snaps to the end value but, unlike EndAction, raises no m_UpdateValue event.
            m_Result = m_EndValue;
            base.Abort();
        }

        public override void EndAction()
        {
            m_Result = m_EndValue;
            if (m_UpdateValue != null)
                m_UpdateValue();
        }
    }
}
