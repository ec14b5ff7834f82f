using UnityEngine;

namespace TalreLin.BigNumbers.Utilities
{
    // Moves the GUIAnchor of the object over a world object seen by the main camera
    [RequireComponent(typeof(GUIAnchor))]
    public class GUIAnchorForceFollowTransform : MonoBehaviour
    {
        public GameObject m_ToFollow;

        void LateUpdate()
        {
            if (m_ToFollow == null)
                return;

            GUIAnchor anchor = GetComponent<GUIAnchor>();
            Vector3 pos = Camera.main.WorldToViewportPoint(m_ToFollow.transform.position);
            pos.z = anchor.m_ViewportPosition.z;
            anchor.m_ViewportPosition = pos;
            anchor.RefreshPos();
        }
    }
}
