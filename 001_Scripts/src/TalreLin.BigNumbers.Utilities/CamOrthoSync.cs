using UnityEngine;

namespace TalreLin.BigNumbers.Utilities
{
    // Scales the object with the main camera's orthographic size, so that it keeps its size on screen
    public class CamOrthoSync : MonoBehaviour
    {
        // orthographic size at which the object has its own scale (0: the camera's at start)
        public float m_ForcedOri = 0.0f;

        private float m_OriSize;
        private Vector3 m_OriScale;

        void Start()
        {
            m_OriScale = transform.localScale;
            m_OriSize = m_ForcedOri > 0.0f ? m_ForcedOri : Camera.main.orthographicSize;
        }

        void LateUpdate()
        {
            transform.localScale = m_OriScale * (Camera.main.orthographicSize / m_OriSize);
        }
    }
}
