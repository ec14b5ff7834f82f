using UnityEngine;

namespace VALROVIA.Glocalization {
	/// <summary>
	/// Glocale handler interface implement by localizers.
	/// 
	/// Glocale handlers work in synchrony with a <see cref="LocaleManager"/>.
	/// </summary>
	public interface ILocaleHandler {

		/// <summary>
		/// Method which notifies the handler from a locale event (changes).
		/// </summary>
		/// <param name="locale">The new locale.</param>
		/// <param name="localeUI">The new UI locale.</param>
		void OnLocaleSet(Glocale locale, Glocale localeUI);
	}

	/// <summary>
	/// Class which defines Glocale handler extensions methods.
	/// </summary>
	public static class ILocaleHandlerExtensions {
		/// <summary>
		/// Handlers that are not IPrioritizable count as priority 0. LocaleManager notifies higher
		/// values first.
		/// </summary>
		public static int Priority(this ILocaleHandler self) {
			if (self is IPrioritizable) {
				return (self as IPrioritizable).Priority;
			} else {
				return 0;
			}
		}
	}
}
