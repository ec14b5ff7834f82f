/*
 * Moves a GameObject from its position at start to a target over a fixed duration, using an easing
 * function to produce the blend weight. StartAction captures the start position, world or local
 * according to m_AffectLocalPosition, and raises m_StartCallback. Each Update_LL writes the
 * blended position and then raises m_UpdateValue and m_UpdateCallback. When the duration passes,
 * EndAction places the object exactly on the target. A missing or destroyed object ends the action
 * with a log message.
 */
using TalreLin.BigNumbers.Maths;
using UnityEngine;

namespace TalreLin.BigNumbers.Actions
{
    public class ActionMoveGameObject : ActionBase
    {
        public delegate void Callback(ActionMoveGameObject action);

        public delegate void Fct();

        public event Callback m_UpdateCallback;
        public event Fct m_UpdateValue;
        public event Callback m_StartCallback;
        
        private readonly GameObject m_GameObject;

        /// <summary>
        /// Selects transform.localPosition instead of transform.position. The constructor body runs
        /// before any caller can set this field, so it only takes effect from StartAction on.
        /// </summary>
        public bool m_AffectLocalPosition;

        private readonly float m_Duration;
        private float m_StartTime;

        private Vector3 m_StartValue = Vector3.zero;
        private readonly Vector3 m_EndValue = Vector3.zero;
        private readonly InterpolateFct.Equations m_InterpolType;

        public ActionMoveGameObject(GameObject _GO, InterpolateFct.Equations _fct, Vector3 _endV, float _duration,
                                    Fct _func = null)
        {
            m_GameObject = _GO;
            // The flag is still false at this point, so this always reads the world position.
            // StartAction reads the start again using the flag's value at that time.
            if (m_AffectLocalPosition)
                m_StartValue = m_GameObject.transform.localPosition;
            else
                m_StartValue = m_GameObject.transform.position;

            m_EndValue = _endV;
            m_Duration = _duration;
            m_InterpolType = _fct;
            m_UpdateValue = _func;
        }

        public override void StartAction()
        {
            m_StartTime = UnityEngine.Time.time;

            if (m_AffectLocalPosition)
                m_StartValue = m_GameObject.transform.localPosition;
            else
                m_StartValue = m_GameObject.transform.position;

            if (m_StartCallback != null)
                m_StartCallback(this);
        }

        public float GetProgression()
        {
            return Mathf.Clamp((Time.time - m_StartTime) / m_Duration, 0.0f, 1.0f);
        }

        public GameObject GetGameObject()
        {
            return m_GameObject;
        }

        public override bool Update_LL()
        {
            // Unity's == null is also true for a destroyed object, so this ends the action if the
            // object goes away mid-move. EndAction is not called on this path.
            if (m_GameObject == null)
            {
                Debug.Log("ActionMoveGameObjet Update GO = null");
                return false;
            }
            float l_DeltaTime = Time.time - m_StartTime;
            if (l_DeltaTime >= m_Duration)
            {
                EndAction();
                return false;
            }

            // The easing function is asked for a zero base and a span of 1, giving a blend weight
            // for the elapsed time.
            float l_Xi = InterpolateFct.Interpol(m_InterpolType, l_DeltaTime, 0, 1, m_Duration);

            // Linear blend by that weight: moving from (0,0,0) to (10,0,0) with a weight of 0.3
            // gives (3,0,0).
            Vector3 l_position = m_StartValue * (1.0f - l_Xi) + m_EndValue * l_Xi;

            if (m_AffectLocalPosition)
                m_GameObject.transform.localPosition = l_position;
            else
                m_GameObject.transform.position = l_position;

            if (m_UpdateValue != null)
                m_UpdateValue();

            // The handler receives this action, so it can read progression or the object without
            // capturing them.
            if (m_UpdateCallback != null)
                m_UpdateCallback(this);

            return true;
        }

        public override void Abort()
        {
            // Snaps to the target if the object still exists, but raises no events.
            if (m_GameObject != null)
            {
                if (m_AffectLocalPosition)
                    m_GameObject.transform.localPosition = m_EndValue;
                else
                    m_GameObject.transform.position = m_EndValue;
            }
            else
                Debug.Log("ActionMoveGameObjet Abort GO = null");
            base.Abort();
        }

        public override void EndAction()
        {
            if (m_GameObject != null)
            {
                if (m_AffectLocalPosition)
                    m_GameObject.transform.localPosition = m_EndValue;
                else
                    m_GameObject.transform.position = m_EndValue;
            }
            else
                Debug.Log("ActionMoveGameObjet EndAction GO = null");
            // Only m_UpdateValue is raised on completion; m_UpdateCallback is not.
            if (m_UpdateValue != null)
                m_UpdateValue();
        }
    }
}
