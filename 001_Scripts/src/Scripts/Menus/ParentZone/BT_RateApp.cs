namespace TalreLin.BigNumbers.Menus.ParentZone
{
	using UnityEngine;
	using TalreLin.BigNumbers.App;
	using TalreLin.BigNumbers.Utilities;
	using TalreLin.BigNumbers.App.RateUs;
	
	/// <summary>
	/// Bt rate app.
	/// </summary>
	public class BT_RateApp : Touchable
	{
		/// <summary>
		/// The m show.
		/// </summary>
		private bool m_Show = false;

		/// <summary>
		/// Start this instance.
		/// </summary>
		void Start()
		{
			// Until Start runs, m_Show is false, and ManualUpdate would deactivate the object in
			// that state.
			m_Show = true;
		}

		/// <summary>
		/// Raises the touch up event.
		/// </summary>
		public override void OnTouchUp()
		{
			base.OnTouchUp();

			ProfileContextManager.Instance.rateApp.OpenRateDialog();

		}

		/// <summary>
		/// Manual update.
		/// </summary>
		public override void ManualUpdate()
		{
			base.ManualUpdate();
			
			if (m_Show == false)
			{
				this.gameObject.SetActive(false);
			}
		}
	}
}
