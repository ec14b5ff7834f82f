namespace TalreLin.BigNumbers.Menus.ParentZone
{
	using UnityEngine;
	using System.Collections.Generic;

	/// <summary>
	/// Pn parent zone.
	/// </summary>
	public class Pn_ParentZone : MonoBehaviour
	{
		/// <summary>
		/// The instance.
		/// </summary>
		public static Pn_ParentZone Instance;

		/// <summary>
		/// The m lB.
		/// </summary>
		public List<BT_OngletParentCorner> m_lBT = new List<BT_OngletParentCorner>();

		/// <summary>
		/// Start this instance.
		/// </summary>
		void Start()
		{
			// Assigned in Start, so Instance is null until then. BT_OngletParentCorner.Clic needs
			// it.
			Instance = this;

			float fScale = 1.0f;
			var scl = transform.localScale;
			// Forces x and y scale to 1 and keeps z.
			scl.x = scl.y = fScale;
			transform.localScale = scl;
		}
	}
}
