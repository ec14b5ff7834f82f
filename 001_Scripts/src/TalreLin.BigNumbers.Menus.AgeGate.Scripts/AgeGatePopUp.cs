/*
 * Shows a popup that runs a stored callback only after a touch on its Touchable is held for
 * m_InputDuration seconds, and releasing early cancels it. Open stores the callback and rewires
 * the Touchable so that TouchDown starts the timer and TouchUp calls Reset. Each frame, Update
 * shows or hides the collider and all renderers according to IsOpened, then fires the callback
 * once the held time has passed. Start publishes the component through the static Instance.
 */
using TalreLin.BigNumbers.Utilities;
using UnityEngine;

namespace TalreLin.BigNumbers.Menus.AgeGate.Scripts
{
    public class AgeGatePopUp : MonoBehaviour
    {
        /// <summary>
        /// Hold time in seconds, compared against Time.time in Update.
        /// </summary>
        protected const float m_InputDuration = 3.0f;
        
        [SerializeField]     protected Touchable m_Tch;
        
        /// <summary>
        /// Zero means no press is in progress; TouchDown sets it and Reset returns it to zero.
        /// </summary>
        protected            float      m_StartInputTime;
        
        protected            bool       m_IsOpened;
        public               bool       IsOpened { get { return m_IsOpened; } }

        
        protected event PassThroughAction m_Action;
        public delegate void PassThroughAction();

        public static AgeGatePopUp Instance;
        
        private void Start()
        {
            Instance = this;
        }
        
        protected void InvokeAction()
        {
            if (m_Action != null)
            {
                m_Action.Invoke();
            }
        }
        
        protected void ClearAction()
        {
            m_Action = null;
        }
        
        public virtual void Open(PassThroughAction _Action, string GAInfo_CallingButton)
        {
            m_Action              = _Action;
            m_IsOpened            = true;
            // Clearing before attaching leaves these handlers as the only ones on the Touchable,
            // so a second Open does not stack them.
            m_Tch.m_TouchUp      = null;
            m_Tch.m_TouchUp      += TouchUp;
            m_Tch.m_TouchDown    = null;
            m_Tch.m_TouchDown    = TouchDown;
        }

        private void Update()
        {
            GetComponent<UnityEngine.Collider>().enabled  = IsOpened;
            GetComponent<UnityEngine.Renderer>().enabled  = IsOpened;
            foreach (var rdr in GetComponentsInChildren<UnityEngine.Renderer>())
            {
                rdr.enabled = IsOpened;
            }

            // Example: a press starting at Time.time 10 fires the callback on the first frame
            // after 13, and Reset then zeroes the timer so it fires once.
            if (m_StartInputTime != 0 && m_StartInputTime + m_InputDuration < Time.time)
            {
                m_Action.Invoke();
                Reset();
            }
        }
        
        public virtual void Reset()
        {
            m_IsOpened       = false;
            m_StartInputTime = 0.0f;
            m_Action = null;
        }

        private void TouchUp()
        {
            Reset();
        }
        
        private void TouchDown()
        {
            // Only the first TouchDown of a press is recorded, so further downs do not restart the
            // countdown.
            if (m_StartInputTime == 0) m_StartInputTime = Time.time;
        }
    }
}
