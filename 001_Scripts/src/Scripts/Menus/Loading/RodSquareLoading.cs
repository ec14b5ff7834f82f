namespace TalreLin.BigNumbers.Menus.Loading
{
	using UnityEngine;
	using TalreLin.BigNumbers.Utilities;
	using TalreLin.BigNumbers.Sound;
	using TalreLin.BigNumbers.Menus.AgeGate.Scripts;

	/// <summary>
	/// Rod square loading.
	/// </summary>
	public class RodSquareLoading : Touchable
	{
		/// <summary>
		/// The rod sprite.
		/// </summary>
		public Menus.Common.RodSprite m_RdSprt = null;

		/// <summary>
		/// Raises the touch down event.
		/// </summary>
		public override void OnTouchDown()
		{
			// Base touch handling runs first. Then the rod is hidden and a sound picked from its
			// value plays at volume 0.4.
			base.OnTouchDown();

			m_RdSprt.Alpha = 0.0f;
			SoundMgr.PlaySoundOnCam(BT_AgeGateNum.RandomFileName(m_RdSprt.Value, true), 0.4f, false, 0.0f);
		}
	}
}
