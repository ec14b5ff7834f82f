/*
 * Spreads the items of a tray in a dice-like layout around the tray's inner centre. StartAction
 * queues one 0.5 s elastic move per item, and Update_LL runs those moves until none remain.
 */
using UnityEngine;
using System.Collections.Generic;
using TalreLin.BigNumbers.Actions;
using TalreLin.BigNumbers.Core.Models;
using TalreLin.BigNumbers.Maths;


namespace TalreLin.BigNumbers.Core.Basket
{
	public class ActionReorderTray : ActionBase
	{
		BkTray	m_Tray;
		List<Vector3>	m_LPosTarget;
		
		ActionManager	mActionManager = new ActionManager();
		
		public ActionReorderTray(BkTray _Tray)
		{
			m_Tray = _Tray;
		}
		
		public override void StartAction()
		{
			base.StartAction();
			
			int NbItem = m_Tray.itemManager.CountNbItem();
			
			Vector3	Min = m_Tray.GetGlobalInternMin();
			Vector3	Max = m_Tray.GetGlobalInternMax();
			
			// for each item
			for (int i=0 ; i<NbItem ; i++)
			{
				ItemBase	CurItem = m_Tray.itemManager.GetItem(i);
				
				// compute Pos to target
				Vector3	TargetPos = BkHandFunc.PosInDice(i,NbItem,(Max.y-Min.y)*0.5f);
				TargetPos += (Max+Min)*0.5f;
				TargetPos.z = Max.z-1;
				
				ActionMoveGameObject Act = new ActionMoveGameObject(CurItem.gameObject,InterpolateFct.Equations.ElasticEaseOut,TargetPos,0.5f);
				mActionManager.Add(Act);
			}
		}
		
		public override bool Update_LL()
		{
			mActionManager.Update();
			// The reorder is finished when no child move is left.
			return (mActionManager.GetNbAction()>0);
		}
	}
}
