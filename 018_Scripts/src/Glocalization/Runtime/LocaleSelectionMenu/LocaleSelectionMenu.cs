/*
 * Menu view that shows one button per culture under a container transform and reports the culture
 * of a clicked button through its onLocaleSelected event. AddLocaleSelectionButton creates each
 * button from a prefab and wires the button's own event to OnLocaleSelected. When
 * closeOnLocaleSelection is set, the menu hides itself after a selection. The container's children
 * are the only record of which buttons exist, so lookups, removal and clearing all enumerate them.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace VALROVIA.Glocalization {
	/// <summary>
	/// Defines a view of available locales to change to for the player.
	/// 
	/// Implements <see cref="ILocaleSelectionMenu"/>.
	/// </summary>
	public class LocaleSelectionMenu : valrovia.ViewSystem.View, ILocaleSelectionMenu {

		#region Serialized fields
		[Header("Parameters")]
		[SerializeField] protected string title;
		[SerializeField] protected bool closeOnLocaleSelection = true;

		[Header("Dependencies")]
		[SerializeField] protected LocaleSelectionMenuButton localeSelectionButtonPrefab = null;
		[SerializeField] protected Text titleText = null;
		[SerializeField] protected Transform container = null;
		[SerializeField] protected Button closeButton = null;
		#endregion

		#region ILocaleSelectionMenu properties
		/// <summary>
		/// The setter writes to titleText at once, so titleText must be assigned before Title is
		/// set.
		/// </summary>
		public string Title { get { return title; } set { title = value; titleText.text = value; } }
		public bool CloseOnLocaleSelection { get { return closeOnLocaleSelection; } set { closeOnLocaleSelection = value; } }
		#endregion
		/// <summary>
		/// Yields the button component of each child of the container, or null for a child that
		/// lacks one.
		/// </summary>
		private IEnumerable<LocaleSelectionMenuButton> LocaleSelectionMenuButtons {
			get {
				foreach(Transform c in container) {
					yield return c.GetComponent<LocaleSelectionMenuButton>();
				}
			}
		}
		#region ILocaleSelectionMenu events
		public event LocaleEvent onLocaleSelected;
		#endregion

		/// <summary>
		/// Runs before Start, so any children already under the container are destroyed before
		/// buttons are added.
		/// </summary>
		void Awake() {
			ClearLocaleSelectionButtons();
		}

		public override void Start() {
			base.Start();

			if(!localeSelectionButtonPrefab) { throw new MissingReferenceException("Missing localeSelectionButtonPrefab mantadatory field"); }
			if(!titleText) { throw new MissingReferenceException("Missing titleText mantadatory field"); }
			if(!container) { throw new MissingReferenceException("Missing container mantadatory field"); }
			if(!closeButton) { throw new MissingReferenceException("Missing close button mantadatory field"); }


			closeButton.onClick.AddListener(OnClose);
		}

		void OnClose() {
			SetVisible(false);
		}

		/// <summary>
		/// Forwards the culture name to subscribers first, then hides the menu if configured to
		/// close.
		/// </summary>
		protected void OnLocaleSelected(string cultureName) {
			if(onLocaleSelected != null) { onLocaleSelected(cultureName); }

			if(closeOnLocaleSelection) {
				SetVisible(false);
			}
		}

		#region ILocaleSelectionMenu methods
		/// <summary>
		/// Object.Destroy is deferred until the end of the frame, so cleared or removed buttons
		/// remain visible to ContainsLocaleSelectionButton until then.
		/// </summary>
		public void ClearLocaleSelectionButtons() {
			foreach(var element in LocaleSelectionMenuButtons) {
				Destroy(element.gameObject);
			}
		}
		/// <summary>
		/// Throws when a button for the culture already exists. The new instance is parented to the
		/// container, which makes it visible to the lookups.
		/// </summary>
		public void AddLocaleSelectionButton(string cultureName, string label, Sprite flag) {
			if(ContainsLocaleSelectionButton(cultureName)) { throw new System.ArgumentException("The menu already contains a button for culture " + cultureName); }

			LocaleSelectionMenuButton inst = Instantiate(localeSelectionButtonPrefab, container);
			inst.CultureName = cultureName;
			inst.Label = label;
			inst.Flag = flag;

			inst.onLocaleSelected += OnLocaleSelected;
		}

		public void RemoveLocaleSelectionButton(string cultureName) {
			if(!ContainsLocaleSelectionButton(cultureName)) { throw new System.ArgumentException("The menu does not contain a button for culture " + cultureName); }

			// Destroys the first child whose culture name matches; the check above guarantees one
			// exists.
			Destroy(LocaleSelectionMenuButtons.Where(b => b.CultureName == cultureName).FirstOrDefault().gameObject);
		}

		public bool ContainsLocaleSelectionButton(string cultureName) {
			return LocaleSelectionMenuButtons.Where(b => b.CultureName == cultureName).Count() > 0;
		}
		#endregion
	}
}
