/*
 * Wraps an action whose creation waits until the first update. At that point the factory in m_Func
 * builds and starts the inner action, the inner Update_LL drives this action, and the inner
 * EndAction runs when this action ends.
 */
using UnityEngine;

namespace TalreLin.BigNumbers.Actions
{
    public class ActionInsertAction : ActionDelegate
    {
        public delegate ActionBase ActDel();

        public ActionInsertAction(ActDel _func)
        {
            m_Aborted = false;
            m_Func = _func;

            StartActionEvent += () =>
            {
                return;
            };

            DoActionEvent += () =>
            {
                if (!m_Started)
                {
                    m_ActToCreate = m_Func();
                    m_Started = true;
                    m_ActToCreate.StartAction();
                }

                return m_ActToCreate.Update_LL();
            };

            EndActionEvent += () =>
            {
                m_ActToCreate.EndAction();
                return;
            };
        }

        /// <summary>
        /// Builds the inner action if none exists yet so that it can be aborted. Marking it started
        /// keeps the DoActionEvent call made by the base abort from building a second one.
        /// </summary>
        public override void Abort()
        {
            m_Started = true;

            if (m_ActToCreate == null)
                m_ActToCreate = m_Func();

            m_ActToCreate.Abort();
            base.Abort();
        }

        private ActionBase m_ActToCreate;
        private bool m_Started;
        public event ActDel m_Func;
    }
}
