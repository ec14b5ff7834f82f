using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Zenject;

namespace VALROVIA.Glocalization {
	/// <summary>
	/// Locale Manager is the locale management engine.
	/// 
	/// Locale manager notifies <see cref="ILocaleHandler"/>.
	/// </summary>
	public class LocaleManager : IInitializable{
		/// <summary>
		/// DefaultLocale, DefaultLocaleUI, CurrentLocale and CurrentLocaleUI are all set together
		/// by SetLocaleSettings. The two current locales start out as the defaults.
		/// </summary>
		public Glocale DefaultLocale { get; private set; } = null;
		public Glocale DefaultLocaleUI { get; private set; } = null;
		public Glocale CurrentLocale { get; private set; } = null;
		public Glocale CurrentLocaleUI { get; private set; } = null;

		#region Public access fields
		
		/// <summary>
		/// Enumerable object of all available locales.
		/// </summary>
		public IEnumerable<Glocale> AvailableLocales { get { return locales; } }

		/// <summary>
		/// Returns true if current locale and current locale UI are not null.
		/// </summary>
		public bool Initialized { get { return (CurrentLocale && CurrentLocaleUI); } }
		#endregion

		bool initialized = false;

		#region Locale management fields
		/// <summary>
		/// Kept sorted by descending priority. Handlers with equal priority stay in registration
		/// order.
		/// </summary>
		readonly List<ILocaleHandler> localeHandlers = new List<ILocaleHandler>();
		readonly List<Glocale> locales = new List<Glocale>();
		LocaleSettings localeSettings = null;
		#endregion

		#region Initialization and setup methods
		/// <summary>
		/// Constructor called by zenject binding.
		/// 
		/// Setup original locale settings and registers every locale handlers.
		/// </summary>
		/// <param name="localeSettings">The settings bound by the mono behaviour installer.
		/// The settings contains the initial locale settings, other related settings such as available locales or locale management policy.</param>
		/// <param name="handlers">An enumerable object of locale handlers.
		/// An ILocaleHandler object implements a callback fonction, which is called every time a locale changes.</param>
		/// <seealso cref="GlocalizationInstaller.InstallBindings"/>
		/// <seealso cref="Glocale"/>
		/// <seealso cref="ILocaleHandler"/>
		public LocaleManager(LocaleSettings localeSettings, IEnumerable<ILocaleHandler> handlers) {
			// Assigning locale settings to this LocaleManager
			SetLocaleSettings(localeSettings);

			// Registering locale handlers
			foreach(ILocaleHandler handler in handlers) {
				// SetLocaleSettings has already made Initialized true by this point. Each handler
				// is therefore notified here at registration and then again by Initialize.
				RegisterLocaleHandler(handler);
			}
		}

		/// <summary>
		/// Called by Zenject through the IInitializable binding. It re-sends the current locales to
		/// every handler.
		/// </summary>
		public void Initialize() {
            NotifyLocaleHandlers();
		}

		/// <summary>
		/// Locale settings assignation (construction or dynamic re-assignation).
		/// 
		/// Locale management settings can be assigned in any time during runtime (giving a coherent locale <see cref="LocaleSettings"/>).
		/// </summary>
		/// <param name="localeSettings">The new locale settings object, assigned.</param>
		/// <exception cref="ArgumentException">The locale settings has no default locale or no default UI locale.</exception>
		public void SetLocaleSettings(LocaleSettings localeSettings) {
			// Both defaults are validated before anything is assigned, so settings that fail these
			// checks change no state. The defaults do not have to appear in the Locales list.
			if(!localeSettings.DefaultLocale) { throw new System.ArgumentException("Invalid locale settings: default locale must be defined"); }
			if(!localeSettings.DefaultLocaleUI) { throw new System.ArgumentException("Invalid locale settings: default locale UI must be defined"); }

			this.localeSettings = localeSettings;

			// Registering locales
			locales.Clear();
			// A duplicate entry throws partway through this loop. At that point the list holds
			// only the entries before the duplicate, while the settings object has already been
			// replaced.
			foreach (var locale in localeSettings.Locales) {
				RegisterLocale(locale);
			}

			// Applying settings resets the current locales to the defaults, discarding any earlier
			// SetLocale choice.
			DefaultLocale = localeSettings.DefaultLocale;
			DefaultLocaleUI = localeSettings.DefaultLocaleUI;
			CurrentLocale = localeSettings.DefaultLocale;
			CurrentLocaleUI = localeSettings.DefaultLocaleUI;

			// This always notifies, even if the current locales did not change.
			NotifyLocaleHandlers();
        }
        #endregion
        #region Locale Manager methods

        #region Locale and available management
        /// <summary>
        /// Register the given locale in this LocaleManager.
        /// 
        /// Assignment will fail if locale was already registered.
        /// </summary>
        /// <param name="locale">The locale to add.</param>
        /// <exception cref="ArgumentException">This locale was already registered.</exception>
        public void RegisterLocale(Glocale locale) {
			// Checking if locale is already registered
			if (locales.Contains(locale)) { throw new ArgumentException("The given locale " + locale.CultureName + " was already added"); }

			// The duplicate check uses List.Contains, which compares references. Two assets with
			// the same culture name can therefore both be registered. GetLocale then returns the
			// first of them.
			locales.Add(locale);
		}

		/// <summary>
		/// Unregister the given locale in this LocaleManager.
		/// 
		/// Unregisterring will fail if:
		/// - Locale is not already registered
		/// - Locale cannot be unregistered i.e. Locale is the current or the current UI locale
		/// </summary>
		/// <param name="locale"></param>
		/// <exception cref="ArgumentException">One of the above reason applies to argument exception.</exception>
		public void UnregisterLocale(Glocale locale) {
			// Checking if locale is already registered
			if (!locales.Contains(locale)) { throw new ArgumentException("The given locale " + locale.CultureName + " cannot be removed: not found"); }

			// Checking if locale is not used one
			if (CurrentLocale == locale) { throw new ArgumentException("The given locale " + locale.CultureName + " is the current locale, it cannot be removed"); }
			// Only the current locales are protected from removal. Defaults are not checked here.
			if (CurrentLocaleUI == locale) { throw new ArgumentException("The given locale " + locale.CultureName + " is the current UI locale, it cannot be removed"); }

			locales.Remove(locale);
		}

		/// <summary>
		/// Sets the current locale.
		/// </summary>
		/// <param name="locale">The new current locale.</param>
		/// <exception cref="ArgumentOutOfRangeException">The given locale has not been registered before assignment.</exception>
		public void SetLocale(Glocale locale) {
			// Checked against the registered list, so a locale must be registered before it can
			// become current.
			if (!IsAvailable(locale)) { throw new ArgumentOutOfRangeException("The given locale (" + locale.CultureName + ") is not available in the current settings"); }

			// Setting the same locale again does not notify handlers.
			if (CurrentLocale != locale) {
				CurrentLocale = locale;

				NotifyLocaleHandlers();
			}
		}

		/// <summary>
		/// Sets the current locale.
		/// </summary>
		/// <param name="localeName">The new current locale culture name.</param>
		/// <exception cref="ArgumentOutOfRangeException">The given locale culture name has not been registered,
		/// no existing locale were found.</exception>
		public void SetLocale(string localeName) {
			if (!IsAvailable(localeName)) { throw new ArgumentOutOfRangeException("The given locale name (" + localeName + ") does not correspond to any existing locale"); }

			// The name match is exact and case-sensitive, so "en-us" does not find a locale named
			// "en-US".
			SetLocale(GetLocale(localeName));
		}

		/// <summary>
		/// Sets the current locale.
		/// </summary>
		/// <param name="cultureInfo">The new current locale culture info.</param>
		/// <exception cref="ArgumentOutOfRangeException">The given locale culture info has not been registered,
		/// no existing locale were found.</exception>
		public void SetLocale(CultureInfo cultureInfo) {
			if (!IsAvailable(cultureInfo)) { throw new ArgumentOutOfRangeException("The given culture info (" + cultureInfo.Name + ") does not correspond to any existing locale"); }

			SetLocale(GetLocale(cultureInfo));
		}

		/// <summary>
		/// Sets the current UI locale.
		/// </summary>
		/// <param name="locale">The new current UI locale.</param>
		public void SetLocaleUI(Glocale locale) {
			// The result of this call is not used, so the argument is not checked against the
			// registered locales before assignment.
			IsAvailable(CurrentLocale);

			// Setting the same UI locale again does not notify handlers.
			if (CurrentLocaleUI != locale) {
				CurrentLocaleUI = locale;

				NotifyLocaleHandlers();
			}
		}

		/// <summary>
		/// Sets the current UI locale.
		/// </summary>
		/// <param name="localeName">The new current UI locale culture name.</param>
		/// <exception cref="ArgumentOutOfRangeException">The given UI locale culture name has not been registered,
		/// no existing locale were found.</exception>
		public void SetLocaleUI(string localeName) {
			if (!IsAvailable(localeName)) { throw new ArgumentOutOfRangeException("The given locale (" + localeName + ") is not available in the current settings"); }

			SetLocaleUI(GetLocale(localeName));
		}

		/// <summary>
		/// Sets the current UI locale.
		/// </summary>
		/// <param name="cultureInfo">The new current UI locale culture info.</param>
		/// <exception cref="ArgumentOutOfRangeException">The given UI locale culture info has not been registered,
		/// no existing locale were found.</exception>
		public void SetLocaleUI(CultureInfo cultureInfo) {
			if (!IsAvailable(cultureInfo)) { throw new ArgumentOutOfRangeException("The given locale (" + cultureInfo.Name + ") is not available in the current settings"); }

			SetLocaleUI(GetLocale(cultureInfo));
		}

		/// <summary>
		/// Sets the current default locale.
		/// </summary>
		/// <param name="locale">The new current default locale.</param>
		/// <exception cref="ArgumentOutOfRangeException">The given default locale has not been registered before assignment.</exception>
		public void SetDefaultLocale(Glocale locale) {
			// Defaults change without notifying handlers. They take effect only through a later
			// SetLocaleSettings, or wherever DefaultLocale is read.
			if (!IsAvailable(locale)) { throw new ArgumentOutOfRangeException("The given locale (" + locale.CultureName + ") is not available in the current settings"); }

			DefaultLocale = locale;
		}

		/// <summary>
		/// Sets the current default locale.
		/// </summary>
		/// <param name="localeName">The new current default locale culture name.</param>
		/// <exception cref="ArgumentOutOfRangeException">The given default locale culture name has not been registered,
		/// no existing locale were found.</exception>
		public void SetDefaultLocale(string localeName) {
			if (!IsAvailable(localeName)) { throw new ArgumentOutOfRangeException("The given locale name (" + localeName + ") does not correspond to any existing locale"); }

			SetDefaultLocale(GetLocale(localeName));
		}

		/// <summary>
		/// Sets the current default locale.
		/// </summary>
		/// <param name="cultureInfo">The new current default locale culture info.</param>
		/// <exception cref="ArgumentOutOfRangeException">The given default locale culture info has not been registered,
		/// no existing locale were found.</exception>
		public void SetDefaultLocale(CultureInfo cultureInfo) {
			if (!IsAvailable(cultureInfo)) { throw new ArgumentOutOfRangeException("The given culture info (" + cultureInfo.Name + ") does not correspond to any existing locale"); }

			SetDefaultLocale(GetLocale(cultureInfo));
		}

		/// <summary>
		/// Sets the current default UI locale.
		/// </summary>
		/// <param name="locale">The new current default UI locale.</param>
		/// <exception cref="ArgumentOutOfRangeException">The given default UI locale has not been registered before assignment.</exception>
		public void SetDefaultLocaleUI(Glocale locale) {
			if (!IsAvailable(locale)) { throw new ArgumentOutOfRangeException("The given locale (" + locale.CultureName + ") is not available in the current settings"); }

			DefaultLocaleUI = locale;
		}

		/// <summary>
		/// Sets the current default UI locale.
		/// </summary>
		/// <param name="localeName">The new current default UI locale culture name.</param>
		/// <exception cref="ArgumentOutOfRangeException">The given default UI locale culture name has not been registered,
		/// no existing locale were found.</exception>
		public void SetDefaultLocaleUI(string localeName) {
			if (!IsAvailable(localeName)) { throw new ArgumentOutOfRangeException("The given locale name (" + localeName + ") does not correspond to any existing locale"); }

			SetDefaultLocaleUI(GetLocale(localeName));
		}

		/// <summary>
		/// Sets the current default UI locale.
		/// </summary>
		/// <param name="cultureInfo">The new current default UI locale culture info.</param>
		/// <exception cref="ArgumentOutOfRangeException">The given default UI locale culture info has not been registered,
		/// no existing locale were found.</exception>
		public void SetDefaultLocaleUI(CultureInfo cultureInfo) {
			if (!IsAvailable(cultureInfo)) { throw new ArgumentOutOfRangeException("The given culture info (" + cultureInfo.Name + ") does not correspond to any existing locale"); }

			SetDefaultLocaleUI(GetLocale(cultureInfo));
		}
		#endregion

		#region Locale handling API
		#region Registration API
		/// <summary>
		/// Registers a new locale handler.
		/// 
		/// The handler will directly, if the locale manager has initialized (<see cref="Initialized"/>), receive the current locales.
		/// </summary>
		/// <param name="localeHandler">The new locale handler.</param>
		/// <exception cref="ArgumentException">The locale handler was already registered.</exception>
		public void RegisterLocaleHandler(ILocaleHandler localeHandler) {
			// Checking if handler is already registered
			if (localeHandlers.Contains(localeHandler)) { throw new ArgumentException("Locale Handler '" + localeHandler + "' is already registered"); }

			// The new handler goes after every handler whose priority is equal or higher. Example:
			// with priorities [5, 3, 3, 0], a new handler of priority 3 is inserted at index 3,
			// giving [5, 3, 3, 3 (new), 0].
			int index = 0;
			for (int i = 0; i < localeHandlers.Count; i++) {
				var element = localeHandlers[i];
				if (localeHandler.Priority() > element.Priority()) { break; }
				index = i + 1;
			}

			localeHandlers.Insert(index, localeHandler);

			// Calling callback to make sure handler updates itself
			if (Initialized) {
				// Late registrants get the current locales straight away, so they need not wait
				// for the next change.
				localeHandler.OnLocaleSet(CurrentLocale, CurrentLocaleUI);
			}
		}

		/// <summary>
		/// Unregister the given locale handler in this LocaleManager.
		/// 
		/// Unregisters a locale handler, prevents it to receive any locale change notification.
		/// </summary>
		/// <param name="localeHandler">The handler to unregister.</param>
		/// <exception cref="ArgumentException">The given handler was not already registered.</exception>
		public void UnregisterLocaleHandler(ILocaleHandler localeHandler) {
			// Checking if handler exists
			if(!IsLocaleHandlerRegistered(localeHandler)) { throw new ArgumentException("Impossible to unregister locale handler '" + localeHandler + "' because it is not registered"); }

			// Removal keeps the priority order of the remaining handlers.
			localeHandlers.Remove(localeHandler);
		}

		/// <summary>
		/// Evaluates if a given handler is or not already registered in this LocaleManager.
		/// </summary>
		/// <param name="localeHandler">The handler to evaluate.</param>
		/// <returns>Returns true if the handler was already registered.</returns>
		public bool IsLocaleHandlerRegistered(ILocaleHandler localeHandler) {
			return localeHandlers.Contains(localeHandler);
		}
		#endregion

		#region Notification API
		/// <summary>
		/// Notifies all registered locale handlers of change locales events.
		/// </summary>
		void NotifyLocaleHandlers() {
			// Calling callback to make sure handler updates itself
			foreach (ILocaleHandler handler in localeHandlers) {
				// Handlers must not register or unregister from inside OnLocaleSet. Changing the
				// list during this foreach makes the enumerator throw.
				handler.OnLocaleSet(CurrentLocale, CurrentLocaleUI);
			}
		}
		#endregion
		#endregion

		#region Locale search and filtering
		/// <summary>
		/// Evaluates if a given locale was registered as available locale.
		/// </summary>
		/// <param name="locale">The locale to evaluate.</param>
		/// <returns>True if locale was correctly registered as available.</returns>
		public bool IsAvailable(Glocale locale) {
			// Find returns null when the locale is absent, and the UnityEngine.Object bool
			// conversion turns that into false. A destroyed locale also reads as false.
			return locales.Find(l => l == locale);
		}

		/// <summary>
		/// Evaluates if a given culture info name was registered as available locale.
		/// </summary>
		/// <param name="cultureInfo">The culture info name to evaluate.</param>
		/// <returns>True if a locale with such culture info is available.</returns>
		public bool IsAvailable(CultureInfo cultureInfo) {
			// True only when GetLocale finds a locale whose CultureName equals cultureInfo.Name.
			return GetLocale(cultureInfo);
		}

		/// <summary>
		/// Evaluates if a given locale name was registered as available locale.
		/// </summary>
		/// <param name="localeName">The locale name to evaluate.</param>
		/// <returns>True if a locale with such name is available.</returns>
		public bool IsAvailable(string localeName) {
			return GetLocale(localeName);
		}

		/// <summary>
		/// Gets a registered locale from the given culture info.
		/// </summary>
		/// <param name="cultureInfo">The culture info to search for.</param>
		/// <returns>The registered locale with the given culture info.</returns>
		public Glocale GetLocale(CultureInfo cultureInfo) {
			// Returns null when nothing matches. If several locales share a name, the first
			// registered one wins.
			return locales.Find(l => l.CultureName == cultureInfo.Name);
		}

		/// <summary>
		/// Gets a registered locale from the given locale name.
		/// </summary>
		/// <param name="localeName">The locale name to search for.</param>
		/// <returns>The registered locale with the given name.</returns>
		public Glocale GetLocale(string localeName) {
			// Uses the same exact, case-sensitive match as SetLocale(string). Returns null when
			// nothing matches.
			return locales.Find(l => l.CultureName == localeName);
		}
		#endregion
		#endregion
	}
}
