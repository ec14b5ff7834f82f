/*
 * Provides the base for actions. Update and FixedUpdate drive the overridable Update_LL and
 * FixedUpdate_LL hooks, skip a second call in the same frame or fixed step, and call EndAction
 * whenever a hook returns false. ToTheEnd makes the next update end the action without running the
 * hook. Abort flags the action and removes it from its owning ActionManager.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.BigNumbers.Actions
{
    public class ActionBase
    {
        /// <summary>
        /// Abort removes this action from this owner; when the owner is null, Abort only sets the
        /// flag.
        /// </summary>
        public ActionManager m_Root;

        protected float m_UpdateTime;
        protected float m_FixedUpdateTime;

        protected bool m_ToTheEnd = false;
        protected bool m_Aborted = false;

        public bool IsAborted
        {
            get { return m_Aborted; }
        }

        public virtual void StartAction()
        {
            m_ToTheEnd = false;
        }


        // manage updating, endaction will be called automatically
        public bool Update()
        {
            // A repeat call within the same frame reports the action as still running without
            // re-running the hook. ToTheEnd bypasses this guard, so the end is not delayed to the
            // next frame.
            if (!m_ToTheEnd && Time.time == m_UpdateTime)
                return true;

            m_UpdateTime = Time.time;
            bool result = !m_ToTheEnd;

            if (result)
                result = Update_LL();

            if (!result)
                EndAction();

            return result;
        }
        public virtual bool Update_LL()
        {
            return true;
        }
        public bool FixedUpdate()
        {
            if (!m_ToTheEnd && Time.fixedTime == m_FixedUpdateTime)
                return true;

            m_FixedUpdateTime = Time.fixedTime;
            bool result = !m_ToTheEnd;

            if (result)
                result = FixedUpdate_LL();

            if (!result)
                EndAction();

            return result;
        }
        public virtual bool FixedUpdate_LL()
        {
            return true;
        }

        public virtual void OnGUI()
        {
        }
        public virtual void EndAction()
        {
        }
        public virtual void Abort()
        {
            m_Aborted = true;

            if (m_Root != null)
                m_Root.Remove(this);
        }
        public virtual void ToTheEnd()
        {
            m_ToTheEnd = true;
        }
    }

}
