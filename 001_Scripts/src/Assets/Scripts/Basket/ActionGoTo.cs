/*
 * Moves a transform's local x and y from one point to another over a fixed duration, each axis
 * with its own easing curve. The transform's current local z is kept on every frame. Update_LL
 * returns true while the move is running and snaps the transform exactly onto the target on its
 * last call.
 */
using UnityEngine;

using TalreLin.BigNumbers;
using TalreLin.BigNumbers.Actions;
using TalreLin.BigNumbers.Maths;
using static TalreLin.BigNumbers.Maths.InterpolateFct;

namespace TalreLin.BigNumbers.Core.Basket
{
	public class ActionGoTo : ActionBase
	{
		private Transform m_ActionGoToTransform;

		private Vector3 m_From;

		private Vector3 m_To;

		private float m_Duration;

		private Equations m_XInterpolateFct;

		private Equations m_YInterpolateFct;

		private float m_ActionGoToElapsed;

		public ActionGoTo( Transform transform, Vector3 from, Vector3 to, float duration, Equations xInterpolateFct = Equations.Linear, Equations yInterpolateFct = Equations.Linear)
		{
			this.m_ActionGoToTransform = transform;
			this.m_From = from;
			this.m_To = to;
			this.m_Duration = duration;
			this.m_XInterpolateFct = xInterpolateFct;
			this.m_YInterpolateFct = yInterpolateFct;
		}
		
		public override void StartAction()
		{
			base.StartAction();
			m_ActionGoToElapsed = 0f;
		}

		/// <summary>
		/// Elapsed time over duration, clamped to 0..1; 0.25 s into a 1 s move gives 0.25.
		/// </summary>
		public float GetProgression()
		{
			return Mathf.Clamp(m_ActionGoToElapsed / m_Duration, 0, 1f);
		}
		
		public override bool Update_LL()
		{
			// Time is accumulated from frame deltas, so it starts from 0 at StartAction.
			m_ActionGoToElapsed += Time.deltaTime;
			if(m_ActionGoToElapsed < m_Duration)
			{
				Vector3 newPos = new Vector3(0f, 0f, m_ActionGoToTransform.localPosition.z);
				
				// Interpol receives elapsed time, start value, total change and duration, and
				// returns the eased position for that moment.
				newPos.x = InterpolateFct.Interpol(m_XInterpolateFct, m_ActionGoToElapsed, m_From.x, m_To.x - m_From.x, m_Duration);
				newPos.y = InterpolateFct.Interpol(m_YInterpolateFct, m_ActionGoToElapsed, m_From.y, m_To.y - m_From.y, m_Duration);
				
				m_ActionGoToTransform.localPosition = newPos;
				return true;
			}
			// Once time is up, the transform is set exactly on the target so easing never leaves
			// it short.
			m_ActionGoToTransform.localPosition = new Vector3(m_To.x, m_To.y, m_ActionGoToTransform.localPosition.z);
			return false;
		}
	}
}
