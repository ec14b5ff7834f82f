/*
 * Scales a GameObject's localScale from its value at start to a target over a fixed duration,
 * using an easing function for the blend weight. StartAction stamps the clock and reads the start
 * scale again. Update_LL writes the blended scale and raises m_UpdateValue, and EndAction snaps to
 * the target and raises it once more.
 */
using TalreLin.BigNumbers.Maths;
using UnityEngine;

namespace TalreLin.BigNumbers.Actions
{
    public class ActionScaleGameObject : ActionBase
    {
        public delegate void Fct();

        public event Fct m_UpdateValue;

        private readonly GameObject m_GameObject;

        private readonly float m_Duration;
        private float m_StartTime;

        private Vector3 m_StartValue = Vector3.zero;
        private readonly Vector3 m_EndValue = Vector3.zero;
        private readonly InterpolateFct.Equations m_InterpolType;

        public ActionScaleGameObject(GameObject _GO, InterpolateFct.Equations _fct, Vector3 _endV, float _duration,
                                     Fct _func = null)
        {
            m_GameObject = _GO;
            // Reads the transform immediately, so _GO must not be null. StartAction reads the
            // scale again in case it changed before the action started.
            m_StartValue = m_GameObject.transform.localScale;
            m_EndValue = _endV;
            m_Duration = _duration;
            m_InterpolType = _fct;
            m_UpdateValue = _func;
        }

        public override void StartAction()
        {
            m_StartTime = UnityEngine.Time.time;
            m_StartValue = m_GameObject.transform.localScale;
        }

        public float GetProgression()
        {
            return Mathf.Clamp((Time.time - m_StartTime) / m_Duration, 0.0f, 1.0f);
        }


        public override bool Update_LL()
        {
            float l_DeltaTime = Time.time - m_StartTime;
            // Past the duration, EndAction sets the exact target scale and false ends the action.
            if (l_DeltaTime >= m_Duration)
            {
                EndAction();
                return false;
            }

            // Zero base and a span of 1, so the easing function yields a weight rather than a
            // scale.
            float l_Xi = InterpolateFct.Interpol(m_InterpolType, l_DeltaTime, 0, 1, m_Duration);

            // Blended per axis by that weight: scaling from 1 to 2 with a weight of 0.25 gives
            // 1.25 on each axis.
            m_GameObject.transform.localScale = m_StartValue * (1.0f - l_Xi) + m_EndValue * l_Xi;

            if (m_UpdateValue != null)
                m_UpdateValue();

            return true;
        }

        public override void Abort()
        {
            // Snaps to the target scale without raising m_UpdateValue.
            m_GameObject.transform.localScale = m_EndValue;
            base.Abort();
        }

        public override void EndAction()
        {
            m_GameObject.transform.localScale = m_EndValue;
            if (m_UpdateValue != null)
                m_UpdateValue();
        }
    }
}
