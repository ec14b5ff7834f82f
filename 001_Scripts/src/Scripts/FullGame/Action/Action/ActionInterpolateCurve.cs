/*
 * Animates one float along a Unity AnimationCurve. Elapsed time is normalised to the duration, the
 * curve is sampled there, and the sample scales the distance from the start value to the end
 * value. StartAction stamps the clock and raises m_StartAction; EndAction snaps to the end value
 * and raises m_UpdateValue.
 */
using TalreLin.BigNumbers.Maths;
using UnityEngine;

namespace TalreLin.BigNumbers.Actions
{
    public class ActionInterpolateCurve : ActionBase
    {
        private float m_Result;
        public delegate void Fct();

        public event Fct m_UpdateValue;
        public event Fct m_StartAction;

        private readonly float m_Duration;
        private float m_StartTime;
        private readonly float m_StartValue, m_EndValue;
        private readonly AnimationCurve m_Curve;

        public ActionInterpolateCurve(AnimationCurve _Curve, float _startV, float _endV, float _duration, Fct _func = null)
        {
            m_StartValue = _startV;
            m_EndValue = _endV;
            m_Duration = _duration;
            m_Curve = _Curve;
            m_UpdateValue = _func;
        }


        public override void StartAction()
        {
            m_StartTime = UnityEngine.Time.time;
            if (m_StartAction != null)
                m_StartAction();
        }

        public float GetProgression()
        {
            return Mathf.Clamp((Time.time - m_StartTime) / m_Duration, 0.0f, 1.0f);
        }


        public override bool Update_LL()
        {
            float l_DeltaTime = Time.time - m_StartTime;
            // Once the duration has passed the curve is no longer sampled. EndAction sets the
            // exact end value, so a curve that does not end at 1 still finishes on the target.
            if (l_DeltaTime >= m_Duration)
            {
                EndAction();
                return false;
            }
            
            // The curve is sampled in [0, 1) and its output is not clamped. With a start of 10, an
            // end of 20 and a sample of 0.5, the result is 10 + 0.5 * 10 = 15.
            m_Result = m_StartValue + m_Curve.Evaluate(l_DeltaTime / m_Duration) * (m_EndValue - m_StartValue);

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
            // Snaps to the end value without raising m_UpdateValue.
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
