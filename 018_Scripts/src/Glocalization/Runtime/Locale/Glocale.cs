/*
 * Scriptable asset describing one locale: its culture name, display name, flag sprites in three
 * sizes, an optional base locale and its localization modules. It converts implicitly to its
 * culture name string and to a CultureInfo. The CultureInfo property builds that CultureInfo from
 * the culture name on first access and caches it.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.Serialization;

namespace VALROVIA.Glocalization {
	/// <summary>
	/// Glocale scriptable object.
	/// 
	/// Stores language info of a specific locale, this object has both implicit string and CultureInfo conversion.
	/// </summary>
	[CreateAssetMenu(fileName = "Locale", menuName = "TalreLin/Glocalization/Create Locale", order = 0)]
	public class Glocale : ScriptableObject{
		[Tooltip("This is a name written in the language of the culture, to be displayed to the user")]
		[SerializeField] string displayName = null;
		[CultureInfo]
		[SerializeField] string cultureName = null;

		[Tooltip("When using cascade locale management it defines the locale this locale is based on")]
		[SerializeField] Glocale baseLocale = null;

		[SerializeField] Sprite flagSmall = null;
		[SerializeField] Sprite flagMedium = null;
		[SerializeField] Sprite flagBig = null;
		/// <summary>
		/// FormerlySerializedAs keeps module lists saved under the old field name when assets are
		/// loaded.
		/// </summary>
		[FormerlySerializedAs("localeBundles")] [SerializeField] List<LocalizationModule> localizationModules = new List<LocalizationModule>();
		CultureInfo cultureInfo;

		public static implicit operator string(Glocale locale) { return locale.cultureName; }
		/// <summary>
		/// Reuses the cached CultureInfo once the property has built it; otherwise it builds a new
		/// one on every conversion without storing it.
		/// </summary>
		public static implicit operator CultureInfo(Glocale locale) {
			if (locale.cultureInfo == null) {
				return new CultureInfo(locale.cultureName);
			} else {
				return locale.cultureInfo;
			}
			
		}

		#region Properties
		/// <summary>
		/// An empty display name falls back to the culture name, so a locale with only a culture
		/// name still shows a label.
		/// </summary>
		public string DisplayName { get { return displayName.Length > 0 ? displayName : cultureName; } }
		public string CultureName { get { return cultureName; } }
		public CultureInfo CultureInfo {
			get {
				if (cultureInfo == null) {
					cultureInfo = new CultureInfo(cultureName);
				}
				return cultureInfo;
			}
		}
		public Glocale BaseLocale { get { return baseLocale; } }
		public Sprite FlagSmall { get { return flagSmall; } }
		public Sprite FlagMedium { get { return flagMedium; } }
		public Sprite FlagBig { get { return flagBig; } }
		public List<LocalizationModule> LocalizationModules { get { return localizationModules; } }
		#endregion
	}
}
