using System;
using UnityEngine;
using UnityEngine.UI;
using valrovia.ViewSystem;
using Zenject;

namespace VALROVIA.Glocalization {
	/// <summary>
	/// Base class for locale selection menu controller views.
	/// 
	/// Controller can have very specific instanciation, thus base class is created for specialization to copy and adapt
	/// to any view instanciation system.
	/// </summary>
	public abstract class LocaleSelectionMenuControllerBase : MonoBehaviour, ILocaleSelectionMenuController, ILocaleHandler {
		#region Locale setup methods
		/// <summary>
		/// Must be injected before the first OnEnable, because registration happens there.
		/// </summary>
		[Inject] protected LocaleManager localeManager;
		#endregion

		#region Abstract properties
		/// <summary>
		/// The locale selection menu abstract property.
		/// </summary>
		protected abstract ILocaleSelectionMenu LocaleSelectionMenu { get; }
		/// <summary>
		/// The locale selection menu launcher abstract property.
		/// </summary>
		protected abstract ILocaleSelectionMenuButton LocaleSelectionMenuLauncher { get; }
		#endregion

		#region Locale instance fields
		protected Glocale locale = null;
		protected Glocale localeUI = null;
		#endregion

		#region UI instance fields
		protected ILocaleSelectionMenu localeSelectionMenu = null;
		protected ILocaleSelectionMenuButton localeSelectionMenuLauncher = null;
		#endregion

		#region Mono behaviour methods
		/// <summary>
		/// Registering triggers OnLocaleSet immediately once the manager is initialized. Each
		/// OnEnable is paired with an OnDisable, so repeated enable and disable cycles never
		/// register twice.
		/// </summary>
		public void OnEnable() {
			localeManager.RegisterLocaleHandler(this);
		}

		public void Start() {
			if(LocaleSelectionMenu == null) { throw new MissingReferenceException("Missing language choice menu field"); }

			// Assign choice menu, choice menu button and subscribe to their events
			SetLocaleChoiceMenu(LocaleSelectionMenu);
			// The launcher is set up only after OnLocaleSet has stored localeUI, because it
			// displays that locale.
			if(LocaleSelectionMenuLauncher != null) { SetLocaleChoiceMenuLauncher(LocaleSelectionMenuLauncher); }
		}

		public void OnDisable() {
			localeManager.UnregisterLocaleHandler(this);
		}
		#endregion

		#region API functions
		/// <summary>
		/// Assign locale choice menu to use.
		/// 
		/// Set a new locale choice menu (assumed as the visible menu when button is clicked).
		/// Available locales of the locale manager appends automatically to the local selection menu.
		/// </summary>
		/// <remarks>
		/// Subscribes to language selection menu button click event, and if required unsubscribe to any previous selection menu, assumed not null.
		/// Parse locale manager's available locales and append to the menu.
		/// </remarks>
		/// <param name="localeSelectionMenu">New visible menu.</param>
		/// <exception cref="ArgumentNullException">Thrown if given argument is null.</exception>
		public virtual void SetLocaleChoiceMenu(ILocaleSelectionMenu localeSelectionMenu) {
			if (localeSelectionMenu == null) { throw new ArgumentNullException("localeChoiceMenu"); }

			// The previous menu is unsubscribed only when a different menu replaces it.
			if(this.localeSelectionMenu != localeSelectionMenu && this.localeSelectionMenu != null) {
				// Unsubscribing to menu event
				this.localeSelectionMenu.onLocaleSelected -= OnLocaleChoice;
			}

			this.localeSelectionMenu = localeSelectionMenu;

			// Subscribing to locale choice menu event
			this.localeSelectionMenu.onLocaleSelected += OnLocaleChoice;


			// Init locale choice menu buttons
			foreach(Glocale locale in localeManager.AvailableLocales) {
				// Cultures that already have a button are skipped, so calling this again does not
				// throw on duplicates.
				if(!localeSelectionMenu.ContainsLocaleSelectionButton(locale.CultureName))
					localeSelectionMenu.AddLocaleSelectionButton(locale.CultureName, locale.DisplayName, locale.FlagMedium);
			}
		}

		/// <summary>
		/// Assign locale choice menu launcher to use.
		/// 
		/// Set a new locale choice menu launcher.
		/// </summary>
		/// <remarks>
		/// Subscribes to language selection menu button click event, and if required unsubscribe to any previous selection menu, assumed not null.
		/// </remarks>
		/// <param name="button">New button launcher.</param>
		/// <exception cref="ArgumentNullException">Thrown if given argument is null.</exception>
		public virtual void SetLocaleChoiceMenuLauncher(ILocaleSelectionMenuButton button) {
			if (button == null) { throw new ArgumentNullException("localeChoiceMenuButton"); }

			if(button != localeSelectionMenuLauncher && localeSelectionMenuLauncher != null) {
				// Unsubscribing to button menu event
				localeSelectionMenuLauncher.onLocaleSelected -= OnLocaleChoiceMenuButtonClick;
			}
			localeSelectionMenuLauncher = button;

			// Subscribing to menu launch button event
			localeSelectionMenuLauncher.onLocaleSelected += OnLocaleChoiceMenuButtonClick;

			// Throws ArgumentNullException if no UI locale has been received yet.
			SetLocaleSelectionMenuLauncherState(localeUI);
		}
		#endregion

		#region ILocaleHandler methods

		/// <summary>
		/// Event callback method of current locale change and current UI locale change.
		/// </summary>
		/// <param name="locale">The locale.</param>
		/// <param name="localeUI">The locale UI.</param>
		public virtual void OnLocaleSet(Glocale locale, Glocale localeUI) {
			this.locale = locale;
			this.localeUI = localeUI;

			// Before Start assigns a launcher, the locales are only stored.
			// SetLocaleChoiceMenuLauncher applies them later.
			if(localeSelectionMenuLauncher != null)
				SetLocaleSelectionMenuLauncherState(localeUI);
		}

		#endregion

		#region Locale choice menu methods
		/// <summary>
		/// A selection from the menu changes only the UI locale, never the content locale.
		/// </summary>
		protected virtual void OnLocaleChoice(string cultureName) {
			localeManager.SetLocaleUI(cultureName);
		}
		#endregion

		#region Locale choice menu button methods
		/// <summary>
		/// The culture name passed in is ignored. A click only toggles the menu's visibility.
		/// </summary>
		protected virtual void OnLocaleChoiceMenuButtonClick(string cultureName) {
			// Toggle locale selection menu visibility
			localeSelectionMenu.SetVisible(!localeSelectionMenu.Visible);
		}
		#endregion
		#region Locale choice menu button methods
		/// <summary>
		/// The launcher mirrors the given locale's culture name, medium flag and display name.
		/// </summary>
		void SetLocaleSelectionMenuLauncherState(Glocale locale) {
			if (!locale) { throw new ArgumentNullException("Locale parameter is invalid"); }

			localeSelectionMenuLauncher.CultureName = locale.CultureName;
			localeSelectionMenuLauncher.Flag = locale.FlagMedium;
			localeSelectionMenuLauncher.Label = locale.DisplayName;
		}
		#endregion
	}

}
