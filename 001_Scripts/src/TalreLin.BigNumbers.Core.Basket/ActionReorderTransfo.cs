/*
 * Spreads every item held by a transformer evenly on a wheel around the transformer's inner area,
 * with a sound. StartAction queues one 0.5 s elastic move per item in its own ActionManager, and
 * Update_LL keeps running while any of those moves remain.
 */
using UnityEngine;
using System.Collections.Generic;
using TalreLin.BigNumbers.Actions;
using TalreLin.BigNumbers.Core.Models;
using TalreLin.BigNumbers.Maths;
using TalreLin.BigNumbers.Sound;

namespace TalreLin.BigNumbers.Core.Basket
{
    public class ActionReorderTransfo : ActionBase
    {
        BkTransfo2 m_Transfo;
        List<Vector3> m_LPosTarget;

        ActionManager mActionManager = new ActionManager();

        public ActionReorderTransfo(BkTransfo2 _Transfo)
        {
            m_Transfo = _Transfo;
        }

        public override void StartAction()
        {
            SoundMgr.PlaySoundOnCam("Sound/HandReleaseInTransfo", 0.4f, false);

            base.StartAction();

            int NbItem = m_Transfo.m_LItem.Count;

            Vector3 Min = m_Transfo.GetGlobalInternMin();
            Vector3 Max = m_Transfo.GetGlobalInternMax();

            // for each item
            for (int i = 0; i < NbItem; i++)
            {
                ItemBase CurItem = m_Transfo.m_LItem[i];

                // compute Pos to target
                Vector3 TargetPos = BkHandFunc.PosInWheel(i, NbItem, (Max.y - Min.y) * 0.5f);
                TargetPos += (Max + Min) * 0.5f;
                // Puts items one unit below the inner area's max z, for every item alike.
                TargetPos.z = Max.z - 1;

                ActionMoveGameObject Act = new ActionMoveGameObject(CurItem.gameObject, InterpolateFct.Equations.ElasticEaseOut, TargetPos, 0.5f);
                mActionManager.Add(Act);
            }
        }

        public override bool Update_LL()
        {
            mActionManager.Update();
            // Returns false only when all the item moves have finished.
            return (mActionManager.GetNbAction() > 0);
        }
    }
}
