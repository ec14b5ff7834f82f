using System.Collections;
using UnityEngine;
using valrovia.ViewSystem;

namespace TellaRel
{
    /// <summary>
    /// Base class for Views that need to know about changing orientation.
    /// When changing UI structure inheriting views are also responsible for refreshing (ex. rebuilding lists).
    /// </summary>
    public abstract class ViewSupportingOrientationChange : View
    {
        /// <summary>
        /// Starts as Landscape, so the first dimension check on a portrait screen triggers
        /// ChangeOrientation and a landscape one does not.
        /// </summary>
        protected ScreenOrientation orientation = ScreenOrientation.Landscape;
        
        protected virtual void ChangeOrientation()
        {
        }

        protected virtual void OnRectTransformDimensionsChange()
        {
            // OnRectTransformDimensionsChange is called for all UIElements in a view - so there are many calls per orientation change
            ScreenOrientation screenOrientation = Screen.height > Screen.width ? ScreenOrientation.Portrait : ScreenOrientation.Landscape;
            if (screenOrientation != orientation)
            {
                orientation = screenOrientation;
                ChangeOrientation();
            }
        }

        public override IEnumerator SetVisibleAnimation(bool visible)
        {
            if (visible)
            {
                // Runs on every show even if the orientation hasn't changed, so overrides must
                // handle repeated calls.
                ChangeOrientation();
            }
            return base.SetVisibleAnimation(visible);
        }
    }
}
