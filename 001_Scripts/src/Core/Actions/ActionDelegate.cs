/*
 * Builds an action out of events. StartActionEvent fires on start, DoActionEvent runs on each
 * update until it returns false, and EndActionEvent fires at the end. Each event is cleared after
 * it fires, so the extra EndAction call from the base Update does not fire it again.
 */
using UnityEngine;

namespace TalreLin.BigNumbers.Actions
{
    // this action links multiple functions to a single action
    public class ActionDelegate : ActionBase
    {
        public delegate bool BoolDelegate();
        public delegate void VoidDelegate();

        public event BoolDelegate DoActionEvent;
        public event VoidDelegate StartActionEvent;
        public event VoidDelegate EndActionEvent;

        public bool m_DoAction;

        public override void StartAction()
        {
            if (StartActionEvent != null)
            {
                StartActionEvent();
                StartActionEvent = null;
            }

            m_DoAction = true;
        }

        /// <summary>
        /// Ending lags by one update: the update where DoActionEvent returns false still returns
        /// true, and the next update ends the action. Example: DoActionEvent results true then
        /// false give updates returning true, true, then false. With no DoActionEvent subscribed,
        /// the action ends on the second update.
        /// </summary>
        public override bool Update_LL()
        {
            if (!m_DoAction)
            {
                EndAction();
                return false;
            }

            if (DoActionEvent != null)
            {
                m_DoAction = DoActionEvent();
            }
            else
            {
                m_DoAction = false;
                DoActionEvent = null;           
            }

            return true;
        }

        public override void EndAction()
        {
            if (EndActionEvent != null)
            {
                EndActionEvent();
                EndActionEvent = null;                
            }
        }

        /// <summary>
        /// Fires whichever events have not fired yet, in start, do, end order, ignoring the do
        /// result, and then runs the base abort.
        /// </summary>
        public override void Abort()
        {
            if (StartActionEvent != null)
            {
                StartActionEvent();
                StartActionEvent = null;
            }

            if (DoActionEvent != null)
            {
                DoActionEvent();
                DoActionEvent = null;
            }

            if (EndActionEvent != null)
            {
                EndActionEvent();
                EndActionEvent = null;
            }

            base.Abort();
        }
    }
}
