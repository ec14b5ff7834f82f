using UnityEngine;

namespace TalreLin.BigNumbers.Utilities
{
    // Keeps the object at a viewport position of a camera (x, y in 0..1, z: distance to the camera)
    public class GUIAnchor : MonoBehaviour
    {
        public Vector3 m_ViewportPosition = new Vector3(0.5f, 0.5f, 1.0f);
        public Camera m_Cam;

        void LateUpdate()
        {
            RefreshPos();
        }

        public void RefreshPos()
        {
            Camera cam = m_Cam != null ? m_Cam : Camera.main;
            transform.position = cam.ViewportToWorldPoint(m_ViewportPosition);
        }
    }
}
