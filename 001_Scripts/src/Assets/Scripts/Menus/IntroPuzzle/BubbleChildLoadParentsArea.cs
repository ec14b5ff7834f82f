namespace TalreLin.BigNumbers.Menus.IntroPuzzle
{
	using UnityEngine;
	using TalreLin.BigNumbers.Utilities;
	using TalreLin.BigNumbers.App;

	/// <summary>
	/// Bubble child load parents area.
	/// </summary>
	public class BubbleChildLoadParentsArea : MonoBehaviour
	{
		/// <summary>
		/// The m touchable.
		/// </summary>
		[SerializeField]
		private Touchable touchable = null;

		/// <summary>
		/// Awake this instance.
		/// </summary>
		void Awake()
		{
			// Subscribed here and removed in OnDestroy, so the handler never stays on the
			// touchable after this object is destroyed.
			touchable.m_ClickedUp += HandleClick;
		}

		/// <summary>
		/// Handles the click.
		/// </summary>
		private void HandleClick()
		{
			ProfileContextManager.AppContextService.GoToParentArea();
		}

		/// <summary>
		/// Raises the destroy event.
		/// </summary>
		void OnDestroy()
		{
			touchable.m_ClickedUp -= HandleClick;
		}
	}
}
