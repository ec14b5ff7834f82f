using UnityEngine;

namespace TalreLin.BigNumbers.Utilities
{
    // Destroys its game object m_Duration seconds after being enabled
    public class TimedAutodestroy : MonoBehaviour
    {
        public float m_Duration = 1.0f;

        private float m_StartTime;

        void OnEnable()
        {
            m_StartTime = Time.time;
        }

        void Update()
        {
            if (Time.time - m_StartTime >= m_Duration)
                Destroy(gameObject);
        }
    }
}
