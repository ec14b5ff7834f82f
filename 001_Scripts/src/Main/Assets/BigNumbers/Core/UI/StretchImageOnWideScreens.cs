/*
 * On Awake, for screens wider than 16:9, divides the local scale on the enabled axes by
 * (16/9)·(height/width) so the image covers the extra width. E.g. at 2400×1080: 1.778 × 0.45 =
 * 0.8, so the scale grows by 1.25.
 */
using UnityEngine;

namespace TalreLin.BigNumbers.Core.UI
{
    public class StretchImageOnWideScreens : MonoBehaviour
    {
        public bool scaleX = true;
        public bool scaleY = true;

        private void Awake()
        {
            float screenRatio = (float)Screen.width / (float)Screen.height;
            float realRatio = 16.0f / 9.0f;

            if (screenRatio > realRatio)
            {
                float imageRatioFactor = (float)Screen.height / (float)Screen.width;
                float realRatioFactor = realRatio * imageRatioFactor;
                Vector3 newScale = transform.localScale;

                // Always true inside this branch, since the factor equals (16/9) divided by a
                // larger screen ratio.
                if (realRatioFactor < 1)
                {
                    if (this.scaleX)
                        newScale.x /= realRatioFactor;
                    if (this.scaleY)
                        newScale.y /= realRatioFactor;
                }

                transform.localScale = newScale;
            }
        }
    }
}
