/*
 * Settings asset holding the default and default UI locales, the list of locales, a management
 * policy and remote locales paired with an asset bundle name. LocaleManager.SetLocaleSettings
 * rejects settings whose default locale or default UI locale is unset. It registers each entry of
 * Locales and throws on duplicates.
 */
using UnityEngine;
using System.Collections.Generic;

namespace VALROVIA.Glocalization {
	[CreateAssetMenu(fileName = "LocaleSettings", menuName = "TalreLin/Glocalization/Create LocaleSettings", order = 0)]
	public class LocaleSettings : ScriptableObject {

		#region Serialized fields
		[SerializeField] Glocale defaultLocale = null;
		[SerializeField] Glocale defaultLocaleUI = null;
		[SerializeField] LocaleManagementPolicy localeManagementPolicy = 0;
		[SerializeField] List<Glocale> locales;
		[SerializeField] List<RemoteLocale> remoteLocales;
		#endregion

		#region Properties
		public Glocale DefaultLocale { get { return defaultLocale; } }
		public Glocale DefaultLocaleUI { get { return defaultLocaleUI; } }
		public List<Glocale> Locales { get { return locales; } }


		/// <summary>
		/// Enumerated lazily, yielding each remote entry's locale in list order, including
		/// unassigned ones.
		/// </summary>
		public IEnumerable<Glocale> DownloadableLocales {
			get {
				foreach(var remoteLocale in remoteLocales) {
					yield return remoteLocale.locale;
				}
			}
		}
		public IEnumerable<RemoteLocale> RemoteLocales { get { return remoteLocales; } }

		public LocaleManagementPolicy LocaleManagementPolicy {  get { return localeManagementPolicy; } }
		#endregion
	}

	[System.Serializable]
	public class RemoteLocale : ISerializationCallbackReceiver {
		[SerializeField]
		[HideInInspector]
		string name;
		public Glocale locale;
		public string assetBundleName;

		#region ISerializationCallbackReceiver methods
		public void OnAfterDeserialize() {
			
		}

		/// <summary>
		/// Before each serialization, refreshes the hidden name with the locale's culture name, or
		/// "none" when no locale is assigned.
		/// </summary>
		public void OnBeforeSerialize() {
			name = locale ? locale.CultureName : "none";
		}
		#endregion
	}
}
