/*
 * Changes a shared Counter once and ends on its first update, because Update_LL returns false.
 */
using UnityEngine;

namespace TalreLin.BigNumbers.Actions
{
    public class ActionCounter : ActionBase
    {
        /// <summary>
        /// This is a reference type, so several actions given the same Counter all change one
        /// value.
        /// </summary>
        public class Counter
        {
            public int m_Value;
        }

        public int m_ValueToSet;
        public Counter m_Counter;


        public bool m_DoRelative = true;
        public bool m_DoIncrease = true;

        /// <summary>
        /// The bool overload steps the value by one, up or down; the int overload sets it outright.
        /// Example: with value 3, ActionCounter(false, c) gives 2 and ActionCounter(7, c) gives 7.
        /// </summary>
        public ActionCounter(bool _DoIncrease, Counter _Counter)
        {
            m_DoRelative = true;
            m_DoIncrease = _DoIncrease;
            m_Counter = _Counter;
        }

        public ActionCounter(int _ValueToSet, Counter _Counter)
        {
            m_DoRelative = false;
            m_ValueToSet = _ValueToSet;
            m_Counter = _Counter;
        }

        public override bool Update_LL()
        {
            if (m_DoRelative)
            {
                if (m_DoIncrease)
                {
                    m_Counter.m_Value++;
                }
                else
                {
                    m_Counter.m_Value--;
                }
            }
            else
                m_Counter.m_Value = m_ValueToSet;

            return false;
        }
    }
}
