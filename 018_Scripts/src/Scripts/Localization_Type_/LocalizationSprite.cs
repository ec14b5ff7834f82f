/*
 * Sprite localization: a serializable key and sprite pair, a bundle asset listing them, and a
 * manager serving them through the shared type manager logic.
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
    public class LocalizationSprite : Localization<Sprite>
    {
        /// <summary>
        /// There is no constructor, so entries come only from serialized data.
        /// </summary>
        [SerializeField]
        private Sprite resource;
        public override Sprite Resource { get { return resource; } }
    }

    [CreateAssetMenu(order = 2, fileName = "LocalizationSpriteBundle", menuName = "TalreLin/Glocalization/Create LocalizationSpriteBundle")]
    public class LocalizationSpriteBundle : LocalizationBundle<Sprite>
    {
        [SerializeField]
        List<LocalizationSprite> localizations;
        public override IEnumerable<ILocalization<Sprite>> Localizations
        {
            // Select returns a lazy view over the serialized list, re-read on each enumeration.
            get { return localizations.Select(l => l); }
        }
    }

    public class LocalizationSpriteManager : LocalizationTypeManager<Sprite>
    {
        public override Type LocalizationBundleType { get { return typeof(LocalizationSpriteBundle); } }
    }
}
