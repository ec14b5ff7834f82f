/*
 * Draws a thick GUI line by stamping a tinted 1x1 white texture in overlapping squares.
 */
using UnityEngine;

public static class NbrRecoGUIDraw
{
    static Texture2D s_Texture;

    // Draws a line in OnGUI (GUI coordinates) as squares of _Width every half width.
    public static void DrawLine(Vector2 _PntA, Vector2 _PntB, float _Width, Color _Color)
    {
        if (s_Texture == null)
        {
            s_Texture = new Texture2D(1, 1);
            s_Texture.SetPixel(0, 0, Color.white);
            s_Texture.Apply();
        }
        Color SavedColor = GUI.color;
        GUI.color = _Color;
        // Two squares per width of length: distance 10 and width 4 give 5 steps, so 6 squares 2
        // apart.
        int NbStep = Mathf.Max(1, Mathf.CeilToInt(2 * Vector2.Distance(_PntA, _PntB) / _Width));
        for (int i = 0; i <= NbStep; i++)
        {
            Vector2 P = Vector2.Lerp(_PntA, _PntB, (float)i / NbStep);
            GUI.DrawTexture(new Rect(P.x - _Width / 2, P.y - _Width / 2, _Width, _Width), s_Texture);
        }
        // Restores the caller's GUI tint.
        GUI.color = SavedColor;
    }
}
