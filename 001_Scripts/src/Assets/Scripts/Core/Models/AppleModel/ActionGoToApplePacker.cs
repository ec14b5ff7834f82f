/*
 * Animates one item flying from where it is into the packer over one second, then hands it to the
 * packer. StartAction turns off the item's physics and builds four interpolators (x, y, z and
 * scale) that all run for the first half second. Update_LL advances them each frame and writes the
 * results to the item. It also plays a receive sound, throttled across all instances by a shared
 * timestamp. From the midpoint on, the item is parented to the packer at a wheel slot. At the end,
 * Update_LL passes the item to ApplePacker.AddOneItem.
 */
using TalreLin.BigNumbers.Actions;
using TalreLin.BigNumbers.Core.Basket;
using TalreLin.BigNumbers.Core.Stages;
using TalreLin.BigNumbers.Maths;
using TalreLin.BigNumbers.Sound;
using UnityEngine;

namespace TalreLin.BigNumbers.Core.Models.Apples
{
	public class ActionGoToApplePacker : ActionBase
	{
		/// <summary>
		/// Total length in seconds. The interpolators cover only the first half; during the second
		/// half the item is held at its wheel slot.
		/// </summary>
		readonly float              m_Duration = 1;
		readonly ApplePacker        m_Packer;

		ItemBase                    m_Item;
		float                       m_StartTime;
		float                       m_CounterMoveTime;
		/// <summary>
		/// Static, so the 0.2 s throttle is shared by every instance. Several items arriving
		/// together produce at most one receive sound per 0.2 s.
		/// </summary>
		public static float         m_LastSoundPackerDone;
		public bool                 m_PackerSoundDone;

		ActionInterpolate           m_ActionX;
		ActionInterpolate           m_ActionY;
		ActionInterpolate           m_ActionZ;
		ActionInterpolate           m_ActionScale;

		public ActionGoToApplePacker (ItemBase _Item, ApplePacker _Packer)
		{
			m_Packer    = _Packer;
			m_Item      = _Item;
		}

		public override void StartAction ()
		{
			m_Item.ActivatePhysic (false);

			Vector3 from = m_Item.transform.position;
			// The 0.07 and 1.05 offsets are the same ones added to the wheel slot below, so the
			// flight ends near where the item is later placed.
			Vector3 to = m_Packer.transform.position + new Vector3 (0.07F, 1.05F, m_Packer.GetItemZ());

			m_StartTime = Time.time;
			// Midpoint of the action, after which the item is reparented into the packer.
			m_CounterMoveTime = m_StartTime + m_Duration * 0.5F;

			m_ActionX = new ActionInterpolate (InterpolateFct.Equations.BackEaseOut, from.x, to.x, m_Duration * 0.5F);
			m_ActionY = new ActionInterpolate (InterpolateFct.Equations.QuadEaseIn,  from.y, to.y, m_Duration * 0.5F);
			m_ActionZ = new ActionInterpolate (InterpolateFct.Equations.QuadEaseOut, from.z, to.z, m_Duration * 0.5F);
			m_ActionScale = new ActionInterpolate (InterpolateFct.Equations.QuadEaseIn, 1.0F, 0.5F, m_Duration * 0.5F);

			m_ActionX.StartAction ();
			m_ActionY.StartAction ();
			m_ActionZ.StartAction ();
			m_ActionScale.StartAction ();
		}

		public override bool Update_LL ()
		{
			if (!m_Item) {
				return false;
			}

			m_ActionX.Update ();
			m_ActionY.Update ();
			m_ActionZ.Update ();
			// All four interpolators share the same duration, so only the scale result is kept to
			// tell whether the flight part has finished.
			bool isScaleActionFinished = m_ActionScale.Update ();

			Vector3 p = m_Item.transform.position;
			p.x = m_ActionX.GetValue ();
			p.y = m_ActionY.GetValue ();
			p.z = m_ActionZ.GetValue ();
			m_Item.transform.position = p;

			float f = m_ActionScale.GetValue ();
			m_Item.transform.localScale = new Vector3 (f, f, 1);

			// The sound plays only while still flying, once per action, at least 0.2 s after any
			// other instance's sound, and never while the basket is open.
			if (!isScaleActionFinished && !m_PackerSoundDone && Time.time - m_LastSoundPackerDone >= 0.2f && !BkBasket.Inst.m_IsOpen)  {
				SoundMgr.PlaySoundOnCam ("Sound/PackerReceive", 0.3F);
				m_LastSoundPackerDone = Time.time;
				m_PackerSoundDone = true;
			}

			// This runs on every frame from the midpoint until the end, replacing the interpolated
			// values. The slot is chosen from the stored count modulo 10, so with 3 items already
			// stored the item takes slot 3 of 10.
			if (Time.time >= m_CounterMoveTime) {
				m_Item.m_GO.transform.parent = m_Packer.gameObject.transform;
				Vector3 loc = BkHandFunc.PosInWheel (m_Packer.GetLItem ().Count % 10, 10, 0.5f);
				loc.x += 0.07f;
				loc.y += 1.05f;
				loc.z = m_Packer.GetItemZ ();

				m_Item.transform.localPosition = loc;
				m_Item.transform.localScale = new Vector3 (0.5f, 0.5f, 1);
			}

			// After the full duration the packer takes ownership of the item, and the false return
			// ends the action, as it also does when the item has been destroyed.
			if (Time.time >= m_StartTime + m_Duration) {
				m_Packer.AddOneItem (m_Item);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Runs EndAction first, so an aborted action also resets the packer's scale.
		/// </summary>
		public override void Abort () {
			EndAction ();
			base.Abort ();
		}

		public override void EndAction () {
			m_Packer.transform.localScale = Vector3.one;
		}
	}
}
