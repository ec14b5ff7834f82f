/*
 * Reads and sets a RectTransform's top and bottom offsets through offsetMax and offsetMin, keeping
 * the x values. Top is stored negated: SetTop(20) sets offsetMax.y to -20, and GetTop then returns
 * 20.
 */
using UnityEngine;

namespace TellaRel
{
    public static class RectTransformExtensions
    {
        public static void SetTop(this RectTransform rectTransform, float top)
        {
            rectTransform.offsetMax = new Vector2(rectTransform.offsetMax.x, -top);
        }

        public static float GetTop(this RectTransform rectTransform)
        {
            return -rectTransform.offsetMax.y;
        }

        public static void SetBottom(this RectTransform rectTransform, float bottom)
        {
            rectTransform.offsetMin = new Vector2(rectTransform.offsetMin.x, bottom);
        }
    }
}
