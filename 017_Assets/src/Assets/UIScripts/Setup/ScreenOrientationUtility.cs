/*
 * Controls which screen orientations the device may use and forces a rotation when the current one
 * is of the wrong family. Each public preset builds a ScreenOrientationSettings and passes it to
 * SetScreenOrientationSettings. That method writes the four autorotate flags, resolves a concrete
 * target, and rotates and waits a second only if portrait and landscape differ. It then switches
 * to AutoRotation when that was requested. StoreOrientation snapshots the current Screen values
 * into a static field, while RestoreProductOrientation reapplies the manager's configured
 * settings.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace TellaRel
{
    public static class ScreenOrientationUtility
    {
        /// <summary>
        /// Plain snapshot of the four Screen autorotate flags plus the requested orientation, which
        /// may be AutoRotation.
        /// </summary>
        public class ScreenOrientationSettings
        {
            public bool autorotateToLandscapeLeft;
            public bool autorotateToLandscapeRight;
            public bool autorotateToPortrait;
            public bool autorotateToPortraitUpsideDown;
            public ScreenOrientation orientation;
        }
        
        /// <summary>
        /// Written only by StoreOrientation; it stays null until the first call.
        /// </summary>
        static ScreenOrientationSettings storedScreenOrientationSettings;
        
        public static async UniTask ForcePortrait()
        {
            await SetScreenOrientationSettings(new ()
            {
                autorotateToLandscapeLeft = false,
                autorotateToLandscapeRight = false,
                autorotateToPortrait = true,
                autorotateToPortraitUpsideDown = true,
                orientation = ScreenOrientation.Portrait
            });
        }
        
        public static async UniTask ForceLandscape()
        {
            await SetScreenOrientationSettings(new ()
            {
                autorotateToLandscapeLeft = true,
                autorotateToLandscapeRight = true,
                autorotateToPortrait = false,
                autorotateToPortraitUpsideDown = false,
                orientation = ScreenOrientation.LandscapeLeft
            });
        }
        
        /// <summary>
        /// Keeps the current Screen.orientation value; when that is already concrete, the resolved
        /// target is the same orientation and nothing rotates.
        /// </summary>
        public static async UniTask AllowAny()
        {
            await SetScreenOrientationSettings(new ()
            {
                autorotateToLandscapeLeft = true,
                autorotateToLandscapeRight = true,
                autorotateToPortrait = true,
                autorotateToPortraitUpsideDown = true,
                orientation = Screen.orientation
            });
        }
        
        public static void StoreOrientation()
        {
            storedScreenOrientationSettings = new ()
            {
                autorotateToLandscapeLeft = Screen.autorotateToLandscapeLeft,
                autorotateToLandscapeRight = Screen.autorotateToLandscapeRight,
                autorotateToPortrait = Screen.autorotateToPortrait,
                autorotateToPortraitUpsideDown = Screen.autorotateToPortraitUpsideDown,
                orientation = Screen.orientation
            };
        }
        
        public static async UniTask RestoreProductOrientation()
        {
            var settings = TellaRelManager.Instance.Settings.OrientationSettings;
            await SetScreenOrientationSettings(new ()
            {
                autorotateToLandscapeLeft = settings.AutorotateToLandscapeLeftAllowed,
                autorotateToLandscapeRight = settings.AutorotateToLandscapeRightAllowed,
                autorotateToPortrait = settings.AutorotateToPortraitAllowed,
                autorotateToPortraitUpsideDown = settings.AutorotateToPortraitUpsideDownAllowed,
                orientation = settings.ScreenOrientation
            });
        }

        /// <summary>
        /// Sets orientation settings and if a change is needed then reorients the screen
        /// </summary>
        static async UniTask SetScreenOrientationSettings(ScreenOrientationSettings settings )
        {
            Screen.autorotateToLandscapeLeft = settings.autorotateToLandscapeLeft;
            Screen.autorotateToLandscapeRight = settings.autorotateToLandscapeRight;
            Screen.autorotateToPortrait = settings.autorotateToPortrait;
            Screen.autorotateToPortraitUpsideDown = settings.autorotateToPortraitUpsideDown;

            // Worked case: ForceLandscape while the screen is Portrait resolves to LandscapeLeft
            // here. The match below is then false, so the screen is set to LandscapeLeft and the
            // method waits 1000 ms.
            var nonAmbiguousOrientation = FirstAvailableNonAmbiguousOrientation(settings);
            // Only the portrait/landscape family is compared, so moving between LandscapeLeft and
            // LandscapeRight never forces a rotation.
            var changeScreenOrientation = ScreenOrientationMatch(Screen.orientation, nonAmbiguousOrientation) == false;

            Debug.Log("changeScreenOrientation: " + changeScreenOrientation.ToString());

            if (changeScreenOrientation)
            {
                Screen.orientation = nonAmbiguousOrientation;
                // Gives the platform time to finish rotating before callers continue; this delay
                // takes no cancellation token.
                await UniTask.Delay(1000);
            }

            // The concrete orientation set above is only a stepping stone; restoring AutoRotation
            // lets the device turn freely within the flags written earlier.
            if (settings.orientation == ScreenOrientation.AutoRotation)
            {
                Screen.orientation = ScreenOrientation.AutoRotation;
            }
        }

        static bool ScreenOrientationMatch(ScreenOrientation a, ScreenOrientation b)
        {
            return (IsPortraitOrientation(a) && IsPortraitOrientation(b)) || 
                   (IsLandscapeOrientation(a) && IsLandscapeOrientation(b));
        }

        /// <summary>
        /// Turns a request into one concrete orientation that the autorotate flags permit.
        /// AutoRotation picks the first allowed one in the order landscape left, landscape right,
        /// portrait, upside down, and LandscapeLeft falls back to LandscapeRight. Any other value
        /// is returned unchanged without checking the flags. Throws ArgumentException when nothing
        /// fits, e.g. AutoRotation with all four flags false.
        /// </summary>
        static ScreenOrientation FirstAvailableNonAmbiguousOrientation(ScreenOrientationSettings settings)
        {
            if (settings.orientation == ScreenOrientation.AutoRotation)
            {
                if (settings.autorotateToLandscapeLeft)
                {
                    return ScreenOrientation.LandscapeLeft;
                }
                else if (settings.autorotateToLandscapeRight)
                {
                    return ScreenOrientation.LandscapeRight;
                }
                else if (settings.autorotateToPortrait)
                {
                    return ScreenOrientation.Portrait;
                }
                else if (settings.autorotateToPortraitUpsideDown)
                {
                    return ScreenOrientation.PortraitUpsideDown;
                }
                else
                {
                    throw new System.ArgumentException("No screen rotation available.");
                }
            }
            else if (settings.orientation == ScreenOrientation.LandscapeLeft)
            {
                //ScreenOrientation.LandscapeLeft doesn't work when autorotate to LandscapeLeft is false
                if (settings.autorotateToLandscapeLeft)
                {
                    return ScreenOrientation.LandscapeLeft;
                }
                else if (settings.autorotateToLandscapeRight)
                {
                    return ScreenOrientation.LandscapeRight;
                }
                else
                {
                    throw new System.ArgumentException("No screen rotation available.");
                }
            }
            else
            {
                return settings.orientation;
            }
        }

        /// <summary>
        /// Used with IsLandscapeOrientation as the two families; AutoRotation and other values
        /// belong to neither, so ScreenOrientationMatch treats them as a mismatch.
        /// </summary>
        public static bool IsPortraitOrientation(ScreenOrientation orientation)
        {
            return (orientation == ScreenOrientation.Portrait || orientation == ScreenOrientation.PortraitUpsideDown);
        }
        
        public static bool IsLandscapeOrientation(ScreenOrientation orientation)
        {
            return (orientation == ScreenOrientation.LandscapeRight || 
                    orientation == ScreenOrientation.LandscapeLeft ||
                    orientation == ScreenOrientation.LandscapeLeft);
        }
    }
}
