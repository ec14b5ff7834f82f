/*
 * Moves a button's surface rect down while pressed and back up when released, changing only its
 * vertical offsets.
 */
using UnityEngine;

public class ButtonAnimation : MonoBehaviour
{
    [SerializeField]
    private RectTransform surface;

    /// <summary>
    /// Both states inset the surface by 4 in total, so its height stays the same and it slides down
    /// by 3 when pressed.
    /// </summary>
    public void SetPressed(bool pressed)
    {
        if (pressed)
        {
            SetTop(3f);
            SetBottom(1f);
        }
        else
        {
            SetTop(0f);
            SetBottom(4f);
        }
    }

    private void SetTop(float top)
    {
        surface.offsetMax = new Vector2(surface.offsetMax.x, -top);
    }

    private void SetBottom(float bottom)
    {
        surface.offsetMin = new Vector2(surface.offsetMin.x, bottom);
    }
}
