/*
 * Never ends on its own, because Update_LL always returns true; actionIdle is a shared instance.
 */
using UnityEngine;

namespace TalreLin.BigNumbers.Actions
{
    public class ActionIdle : ActionBase
    {
        public override bool Update_LL()
        {
            return true;
        }

        public static ActionIdle actionIdle = new ActionIdle();
    }
}
