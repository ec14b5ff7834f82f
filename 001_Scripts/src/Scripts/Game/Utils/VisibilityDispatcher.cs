using UnityEngine;

namespace TalreLin.BigNumbers.Utilities
{
    /// <summary>Unity can only FindObjectsOfType by type, so we need some dedicated component that wraps a simple event.</summary>
    [RequireComponent(typeof(SpriteRenderer))]
    public class VisibilityDispatcher : MonoBehaviour
    {
        public delegate void VisibilityEvent();

        public event VisibilityEvent onBecameInvisible;
        public event VisibilityEvent onBecameVisible;

        /// <summary>
        /// Unity sends these messages when this object's renderer becomes visible or invisible to
        /// any camera; they are forwarded to subscribers and do nothing when there are none.
        /// </summary>
        public void OnBecameInvisible()
        {
            onBecameInvisible?.Invoke();
        }

        public void OnBecameVisible()
        {
            onBecameVisible?.Invoke();
        }
    }
}
