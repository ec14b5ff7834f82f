/*
 * Clickable view that carries a culture name, label and flag sprite, and raises onLocaleSelected
 * with its culture name when its button is clicked. The Label and Flag setters write straight to
 * the Text and Image.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VALROVIA.Glocalization {
	/// <summary>
	/// Button view class used to select a locale.
	/// </summary>
	public class LocaleSelectionMenuButton : valrovia.ViewSystem.View, ILocaleSelectionMenuButton {
		#region Serialized fields
		[Header("Parameters")]
		[SerializeField] string cultureName = null;
		[SerializeField] string label = null;
		[SerializeField] Sprite flag = null;

		[Header("Dependencies")]
		[SerializeField] Button button = null;
		[SerializeField] Image image = null;
		[SerializeField] Text text = null;
		#endregion

		#region ILocaleSelectionMenuButton properties
		public string Label { get { return label; } set { label = value; text.text = label; } }
		public Sprite Flag { get { return flag; } set { flag = value; image.sprite = flag; } }
		public string CultureName { get { return cultureName; } set { cultureName = value; } }
		public Transform Transform { get { return transform; } }
		#endregion

		#region ILocaleSelectionMenuButton events
		public event LocaleEvent onLocaleSelected;
		#endregion

		public override void Start() {
			base.Start();

			// Start throws if the button, image or text reference is missing, before any click
			// listener is added.
			if(!button) { throw new MissingReferenceException("button field is not defined"); }
			if(!image) { throw new MissingReferenceException("button field is not defined"); }
			if(!text) { throw new MissingReferenceException("button field is not defined"); }

			button.onClick.AddListener(OnClick);

			// Reapplies the serialized label and flag through the setters, so the Text and Image
			// match the stored values.
			Label = label;
			Flag = flag;
		}

		void OnClick() {
			if(onLocaleSelected != null) { onLocaleSelected(cultureName); }
		}
	}
}
