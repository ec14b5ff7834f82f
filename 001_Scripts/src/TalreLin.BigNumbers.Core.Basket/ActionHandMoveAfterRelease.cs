/*
 * After an item is released, picks a spot in a compatible tray and eases the item there over
 * Duration seconds. The constructor finds the nearest compatible position and adds a small random
 * offset, mostly away from the hand. It then keeps the spot inside the tray, moves it away from a
 * nearby zero-valued item, and turns it into local coordinates. Update_LL eases scale toward 1, z
 * rotation toward 0 and x/y toward the target. It stops early if the item is picked up again, and
 * EndAction then snaps to the final values.
 */
using UnityEngine;
using System.Collections.Generic;
using TalreLin.BigNumbers.Actions;
using TalreLin.BigNumbers.Core.Models;
using TalreLin.BigNumbers.Maths;


namespace TalreLin.BigNumbers.Core.Basket
{


	// after release item action: item move smoothly to its target
	public class ActionHandMoveAfterRelease : ActionBase
	{
		static float Duration = 0.75f;

		ItemBase m_Item;
		float m_StartTime = 0;
		Vector3 m_PosStart;
		Vector3 m_PosEnd;
		float	m_AngleStart;
		float	m_StartScale;

		public ActionHandMoveAfterRelease(ItemBase Item,Vector3 m_HandPos,List<BkTray> m_LCompatibleTray)
		{
			m_Item = Item;
			// find item target pos
			Vector3 PosTarget = m_Item.GetPos(); 
			PosTarget = BkTrayMgr.FindNearestCompatiblePos(m_LCompatibleTray,PosTarget);

			BkTray Tray = BkLevel.Inst.m_TrayMgr.FindTray(PosTarget);
			
			// small decal
			Vector2 Decal = PosTarget-m_HandPos;
			// If the target and the hand are at the same place there is no direction, so only a
			// random jitter of ±0.1 is added.
			if (Decal.magnitude<0.001f)
			{
				PosTarget += new Vector3(Random.Range(-0.1f,0.1f),Random.Range(-0.1f,0.1f),0);
			}
			else
			{
				Vector3 v = Decal/Decal.magnitude;
				Vector3 vp = MathUtil.ComputePerpendicular(v);

				// Along the hand-to-target direction the offset runs from -0.1 to +0.2, so it
				// leans away from the hand. Across that direction it is ±0.1.
				PosTarget += v*Random.Range(-0.1f,+0.2f) + vp*Random.Range(-0.1f,+0.1f);
			}
			PosTarget = Tray.FindNearestGlobalInternPos(PosTarget);
			PosTarget = AvoidNegativ(Tray,m_Item,PosTarget);

			m_PosStart = m_Item.GetLocalPos();
			// Subtracting the item's world-minus-local offset turns the world target into the
			// item's local space.
			m_PosEnd   = PosTarget-(m_Item.GetPos()-m_Item.GetLocalPos());
			// Depth follows height: y=2 gives z=-0.98 and y=-2 gives z=-1.02.
			m_PosEnd.z = -1.0f + m_PosEnd.y*0.01f;

			// store start info
			m_AngleStart = m_Item.m_GO.transform.eulerAngles.z;
			m_StartScale = m_Item.m_GO.transform.localScale.x;
		}

		/// <summary>
		/// Looks for the nearest other item within 0.5 of Pos. Only when that item's m_Value is 0
		/// is Pos moved: by (0.3,0.3) if the two are on top of each other, or 0.35 further out
		/// along the direction from that item if closer than 0.35.
		/// </summary>
		Vector3 AvoidNegativ(BkTray _tray,ItemBase _Item,Vector3 Pos)
		{
			ItemBase Other = _tray.itemManager.FindNearest(Pos,0.5f,_Item);
			if (Other!=null && Other.m_Value==0.0f){
				Vector3 PosOther = Other.GetPos();
				Vector2 Decal = Pos-PosOther;
				if (Decal.magnitude<0.001f)
				{
					Pos += new Vector3(Random.Range(0.3f,0.3f),Random.Range(0.3f,0.3f),0);
				}
				else if (Decal.magnitude<0.35f)
				{
					Vector3 v = Decal/Decal.magnitude;
					Pos += v*0.35f;
				}
			}
			return Pos;
	}

		public override void StartAction()
		{
			m_StartTime = Time.time;
		}
		public override bool Update_LL()
		{
			if (m_Item==null) return false;
			float DeltaT = Time.time - m_StartTime;
			// Being picked up again also ends the action, and EndAction then snaps the item to
			// m_PosEnd.
			if ((Time.time - m_StartTime)>Duration || m_Item.m_IsInHand)
			{
				EndAction();
				return false;
			}

			// scale
			float scale = InterpolateFct.Interpol(InterpolateFct.Equations.CubicEaseInOut,DeltaT,m_StartScale,1-m_StartScale,Duration);
			m_Item.m_GO.transform.localScale = new Vector3(scale,scale,1);

			// angle
			if (m_AngleStart>180.0f) m_AngleStart -= 360.0f;
			float Angle = InterpolateFct.Interpol(InterpolateFct.Equations.ElasticEaseOut,DeltaT,m_AngleStart,-m_AngleStart,Duration);
			m_Item.m_GO.transform.eulerAngles = new Vector3(0,0,Angle);

			// pos
			float Ratio = InterpolateFct.Interpol(InterpolateFct.Equations.ElasticEaseOut,DeltaT/Duration,0,1,Duration);
			Vector3 Pos;
			Pos.x = m_PosStart.x*(1-Ratio) + m_PosEnd.x*Ratio;
			Pos.y = m_PosStart.y*(1-Ratio) + m_PosEnd.y*Ratio;
			// With Ratio forced to 1, z uses m_PosEnd.z from the first frame.
			Ratio = 1;
			Pos.z = m_PosStart.z*(1-Ratio) + m_PosEnd.z*Ratio;
			m_Item.m_GO.transform.localPosition = Pos;
			return true;
		}

		public override void EndAction()
		{
			if (m_Item==null) return;
		    m_Item.m_GO.transform.eulerAngles = new Vector3(0,0,0);
			m_Item.m_GO.transform.localScale = new Vector3(1,1,1);
			m_Item.m_GO.transform.localPosition = m_PosEnd;
		}
	}
}
