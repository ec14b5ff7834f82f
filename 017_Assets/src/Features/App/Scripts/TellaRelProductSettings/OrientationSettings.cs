/*
 * Inspector-set screen orientation and per-direction autorotation flags, exposed as read-only
 * properties. The defaults are auto-rotation with only the two landscape directions allowed.
 */
using System;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace TellaRel
{
    [Serializable]
    public class OrientationSettings
    {
        /// <summary>
        /// In Unity's ScreenOrientation, only AutoRotation makes the four autorotate flags matter.
        /// </summary>
        [SerializeField] ScreenOrientation screenOrientation = ScreenOrientation.AutoRotation;
        [SerializeField] bool autorotateToLandscapeLeftAllowed = true;
        [SerializeField] bool autorotateToLandscapeRightAllowed = true;
        [SerializeField] bool autorotateToPortraitAllowed = false;
        [SerializeField] bool autorotateToPortraitUpsideDownAllowed = false;

        public ScreenOrientation ScreenOrientation => screenOrientation;
        public bool AutorotateToLandscapeLeftAllowed => autorotateToLandscapeLeftAllowed;
        public bool AutorotateToLandscapeRightAllowed => autorotateToLandscapeRightAllowed;
        public bool AutorotateToPortraitAllowed => autorotateToPortraitAllowed;
        public bool AutorotateToPortraitUpsideDownAllowed => autorotateToPortraitUpsideDownAllowed;
        
        /// <summary>
        /// Passes none of these fields along; it only awaits
        /// ScreenOrientationUtility.RestoreProductOrientation and finishes when that does.
        /// </summary>
        [Obsolete("Use ScreenOrientationUtility.RestoreProductOrientation() instead.")]
        public async UniTask Apply()
        {
            await ScreenOrientationUtility.RestoreProductOrientation();
        }
    }
}
