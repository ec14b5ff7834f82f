/*
 * Audio clip localization: a serializable key and clip pair, a bundle asset holding a list of
 * them, and a manager that serves them through the shared type manager logic.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using VALROVIA.Core.Framework;
using VALROVIA.Glocalization;

namespace VALROVIA.Glocalization.Plugin
{
    [Serializable]
    public class LocalizationAudioClip : Localization<AudioClip>
    {
        [SerializeField]
        private AudioClip resource;
        public override AudioClip Resource { get { return resource; } }

        /// <summary>
        /// Sets the inherited key directly, so entries can be built in code as well as through
        /// serialization.
        /// </summary>
        public LocalizationAudioClip(string key, AudioClip resource)
        {
            this.key = key;
            this.resource = resource;
        }
    }

    [CreateAssetMenu(order = 2, fileName = "LocalizationAudioClipBundle", menuName = "TalreLin/Glocalization/Create LocalizationAudioClipBundle")]
    public class LocalizationAudioClipBundle : LocalizationBundle<AudioClip>
    {
        [SerializeField]
        List<LocalizationAudioClip> localizations;
        public override IEnumerable<ILocalization<AudioClip>> Localizations
        {
            // Select returns a lazy view over the serialized list, so changes to the list show in
            // the next enumeration.
            get { return localizations.Select(l => l); }
        }
    }

    public class LocalizationAudioClipManager : LocalizationTypeManager<AudioClip>
    {
        public override Type LocalizationBundleType { get { return typeof(LocalizationAudioClipBundle); } }
    }
}
