/*
 * Concrete controller that gives the base controller an inspector-assigned menu and an optional
 * launcher button.
 */
using UnityEngine;
using UnityEngine.UI;
using valrovia.ViewSystem;

namespace VALROVIA.Glocalization {
	/// <summary>
	/// Locale choice menu controller mono behaviour.
	/// </summary>
	public class LocaleSelectionMenuController : LocaleSelectionMenuControllerBase {

		#region Serialized fields
		/// <summary>
		/// May be left empty; the base Start wires a launcher only when this property returns
		/// non-null.
		/// </summary>
		[Header("Parameters (optional)")]
		[SerializeField] LocaleSelectionMenuButton myLocaleChoiceMenuLauncher = null;

		[Header("Dependencies")]
		[SerializeField] LocaleSelectionMenu myLocaleChoiceMenu = null;
		#endregion

		#region LocaleSelectionMenuControllerBase properties
		protected override ILocaleSelectionMenu LocaleSelectionMenu { get { return myLocaleChoiceMenu; } }
		protected override ILocaleSelectionMenuButton LocaleSelectionMenuLauncher { get { return myLocaleChoiceMenuLauncher; } }
		#endregion
	}
}
