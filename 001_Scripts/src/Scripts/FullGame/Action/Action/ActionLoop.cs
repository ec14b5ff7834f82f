/*
 * Repeats the series inherited from ActionSerie a set number of times, counting each time the base
 * update reports that the series is done.
 */
using TalreLin.BigNumbers.Maths;
using UnityEngine;

namespace TalreLin.BigNumbers.Actions
{
    public class ActionLoop : ActionSerie
    {
        public int m_CurrentLoop;
        public int m_NbLoop = 1;

        public ActionLoop(int _NbLoop)
        {
            m_NbLoop = _NbLoop;
        }

        public override void StartAction()
        {
            base.StartAction();
            m_CurrentLoop = 0;
        }

        public override bool Update_LL()
        {
            if (base.Update_LL())
                return true;

            m_CurrentLoop++;
            // With m_NbLoop at 3, the third completion brings the count to 3 and ends the loop. A
            // value of 0 or less is never matched, because the count starts at 1 after the first
            // completion.
            if (m_CurrentLoop == m_NbLoop)
                return false;

            return true;
        }

    }
}
