using UnityEngine;

public static class NbrRecoGUIDraw
{
    // Draws a line in OnGUI (GUI coordinates) as squares of _Width every half width.
    public static void DrawLine(Vector2 _PntA, Vector2 _PntB, float _Width, Color _Color)
    {
        Color SavedColor = GUI.color;
        GUI.color = _Color;
        int NbStep = Mathf.Max(1, Mathf.CeilToInt(2 * Vector2.Distance(_PntA, _PntB) / _Width));
        for (int i = 0; i <= NbStep; i++)
        {
            Vector2 P = Vector2.Lerp(_PntA, _PntB, (float)i / NbStep);
            GUI.DrawTexture(new Rect(P.x - _Width / 2, P.y - _Width / 2, _Width, _Width), Texture2D.whiteTexture);
        }
        GUI.color = SavedColor;
    }
}
