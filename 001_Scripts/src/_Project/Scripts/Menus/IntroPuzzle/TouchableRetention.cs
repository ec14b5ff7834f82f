/*
 * Remembers the Touchable last reported by the TouchableManager and keeps it for m_FollowTime
 * seconds after nothing is touched, so callers can still read what was touched just after release.
 * ComputeRetention runs every frame from Update, and GetTouchable and GetTouchableAs read the
 * retained value.
 */
using TalreLin.BigNumbers.Utilities;
using UnityEngine;
using Zenject;

namespace TalreLin.BigNumbers.Menus.IntroPuzzle
{
    public class TouchableRetention : MonoBehaviour
    {
        [Inject]
        private TouchableManager touchableManager;

        private Touchable m_Touchable;
        public float m_FollowTime = 1.0f; // Can be tuned
        private float m_StarTime = 0.0f;
        private bool m_FollowLastTch = false;

        private void Update()
        {
            ComputeRetention();
        }

        private void ComputeRetention()
        {
            Touchable newTouchable = touchableManager.CurrentTouchable;
            if (newTouchable != null)
            {
                // A different touchable replaces the retained one and cancels any pending release
                // countdown.
                if (newTouchable != m_Touchable)
                {
                    m_FollowLastTch = false;
                    m_Touchable = newTouchable;
                }
            }
            else // Touching nothing
            {
                // Example: releasing at Time.time 6 with m_FollowTime 1 starts the countdown, and
                // the touchable is cleared on the first frame after 7.
                if (m_Touchable != null && !m_FollowLastTch)
                {
                    m_FollowLastTch = true;
                    m_StarTime      = Time.time;
                }
            }

            // Wait a little to see the result of the touch
            if (m_FollowLastTch && Time.time - m_StarTime > m_FollowTime)
            {
                m_FollowLastTch = false;
                m_Touchable     = null;
            }
        }

        public Touchable GetTouchable()
        {
            return m_Touchable;
        }

        public T GetTouchableAs<T>() where T : Touchable
        {
            // Returns null when nothing is retained or the retained touchable is not a T.
            if (m_Touchable != null
              && m_Touchable is T)
            {
                // Return cast version
                return m_Touchable as T;
            }

            // Return default value
            return default(T);
        }
    }
}
