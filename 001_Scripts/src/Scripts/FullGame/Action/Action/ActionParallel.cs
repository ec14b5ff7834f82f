/*
 * Runs a group of child actions side by side and finishes when every child has finished. AAction
 * and FinishedAction are parallel lists that AddAction keeps in step, and NbFinishedAction counts
 * the true entries so completion is a single comparison. Children are ticked through Update_LL
 * directly, and a child's finished flag stops further updates to it. Abort ends the unfinished
 * children, while ForceAbort ends all of them and recurses into nested groups.
 */
using System;
using System.Collections.Generic;
using TalreLin.BigNumbers.Maths;
using UnityEngine;

namespace TalreLin.BigNumbers.Actions
{
    public class ActionParallel : ActionBase
    {
        private readonly List<ActionBase> AAction = new List<ActionBase>(16);
        private readonly List<bool> FinishedAction = new List<bool>(16);
        private int NbAction = 0;
        private int NbFinishedAction = 0;

        private bool m_ForceAbort;

        public override void StartAction()
        {
            // Only children added before this call are started. A child added later is ticked
            // without having been started.
            for (int l_iAction = 0; l_iAction < NbAction; ++l_iAction)
            {
                AAction[l_iAction].StartAction();
            }
        }

        public void AddAction(ActionBase AB)
        {
            // Null children are skipped, so every index in both lists refers to a real action.
            if (AB == null)
                return;
            AAction.Add(AB);
            FinishedAction.Add(false);
            NbAction++;
        }


        public override bool Update_LL()
        {
            // m_Aborted comes from ActionBase. Once it is set, the group reports done without
            // ticking any child.
            if (m_Aborted)
                return false;

            for (int l_iAction = 0; l_iAction < NbAction; ++l_iAction)
            {
                // A child that returns false is flagged and never ticked again, so the count rises
                // once per child.
                if (!FinishedAction[l_iAction] && !AAction[l_iAction].Update_LL())
                {
                    FinishedAction[l_iAction] = true;
                    NbFinishedAction++;
                }
            }
            // An empty group has 0 >= 0 and finishes on its first tick.
            if (NbFinishedAction >= NbAction)
                return false;
            return true;
        }

        public void GetActionOfType(Type _t, ref List<ActionBase> _LAction)
        {
            for (int i = 0; i < AAction.Count; i++)
            {
                if (AAction[i].GetType() == _t)
                    _LAction.Add(AAction[i]);

                if (AAction[i] is ActionSerie)
                    (AAction[i] as ActionSerie).GetActionOfType(_t, ref _LAction);
                else if (AAction[i] is ActionParallel)
                    (AAction[i] as ActionParallel).GetActionOfType(_t, ref _LAction);
            }
        }


        public override void EndAction()
        {
            // Marks every child finished only after ForceAbort; a normal end leaves the counts
            // untouched.
            if (m_ForceAbort)
                NbFinishedAction = NbAction;
        }

        public override void Abort()
        {
            if (m_ForceAbort)
            {
                ForceAbort();
                return;
            }
            
            for (int l_iAction = 0; l_iAction < AAction.Count; ++l_iAction)
            {
                // Finished children are skipped so that none is aborted after it has completed.
                if (!FinishedAction[l_iAction] && AAction[l_iAction] != null)
                    AAction[l_iAction].Abort();
            }
            base.Abort();
            // One more pass over the children after aborting them, so the flags and count reflect
            // their state.
            Update_LL();
        }

        public void ForceAbort()
        {
            m_ForceAbort = true;
            // Nested groups are force-aborted so the flag reaches them too. Other children are
            // aborted whether or not they had finished, since no finished flag is checked here.
            for (int l_iAction = 0; l_iAction < AAction.Count; ++l_iAction)
                if (AAction[l_iAction] != null)
                    if (AAction[l_iAction] is ActionParallel)
                        (AAction[l_iAction] as ActionParallel).ForceAbort();
                    else
                        AAction[l_iAction].Abort();
            base.Abort();
        }
    }
}
