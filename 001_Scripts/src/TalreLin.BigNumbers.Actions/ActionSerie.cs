/*
 * m_Current points at the running child, and m_CurrentStarted keeps it from being started twice,
 * since both StartAction and Update_LL start it. When a child's Update_LL returns false, the next
 * child is started and updated in the same call, so children that end at once all run within one
 * update. An empty series ends on its first update.
 */
using System;
using System.Collections.Generic;

namespace TalreLin.BigNumbers.Actions
{
    // Runs its actions one after the other; each one is started when the previous one ends
    public class ActionSerie : ActionBase
    {
        private readonly List<ActionBase> AAction = new List<ActionBase>(16);
        private int m_Current = 0;
        private bool m_CurrentStarted = false;

        public void AddAction(ActionBase AB)
        {
            // Null actions are dropped, so every index holds an action.
            if (AB == null)
                return;
            AAction.Add(AB);
        }

        public override void StartAction()
        {
            base.StartAction();
            m_Current = 0;
            m_CurrentStarted = false;
            StartCurrent();
        }

        private void StartCurrent()
        {
            if (m_Current < AAction.Count && !m_CurrentStarted)
            {
                m_CurrentStarted = true;
                AAction[m_Current].StartAction();
            }
        }

        public override bool Update_LL()
        {
            if (m_Aborted)
                return false;

            while (m_Current < AAction.Count)
            {
                StartCurrent();
                if (AAction[m_Current].Update_LL())
                    return true;

                m_Current++;
                m_CurrentStarted = false;
            }

            // ready to be played again (ActionLoop)
            m_Current = 0;
            m_CurrentStarted = false;
            return false;
        }

        public void GetActionOfType(Type _t, ref List<ActionBase> _LAction)
        {
            for (int i = 0; i < AAction.Count; i++)
            {
                // Matching is on the exact type, so subclasses are excluded. Results are appended
                // to the caller's list, and a nested series or parallel is searched even when it
                // matched itself.
                if (AAction[i].GetType() == _t)
                    _LAction.Add(AAction[i]);

                if (AAction[i] is ActionSerie)
                    (AAction[i] as ActionSerie).GetActionOfType(_t, ref _LAction);
                else if (AAction[i] is ActionParallel)
                    (AAction[i] as ActionParallel).GetActionOfType(_t, ref _LAction);
            }
        }

        public override void Abort()
        {
            // Children before m_Current have already ended. The later ones are aborted too, even
            // if they were never started.
            for (int l_iAction = m_Current; l_iAction < AAction.Count; ++l_iAction)
                AAction[l_iAction].Abort();
            m_Current = AAction.Count;
            base.Abort();
        }
    }
}
