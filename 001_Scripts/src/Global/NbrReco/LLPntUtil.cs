/*
 * Measures and normalises a set of strokes: the bounding box of all their points gives a centre
 * and a larger side. ResizeAndCenterLLP then moves and scales each point so the strokes fill a box
 * of the chosen size around the origin, keeping their proportions.
 */
using System.Collections.Generic;
using UnityEngine;

// Helpers on lists of strokes (lists of lists of points).
public static class LLPntUtil
{
    public static Rect GetBoundingBox(List<List<Vector2>> _LLPnt)
    {
        float MinX = float.MaxValue;
        float MinY = float.MaxValue;
        float MaxX = float.MinValue;
        float MaxY = float.MinValue;
        for (int s = 0; s < _LLPnt.Count; s++)
        {
            for (int p = 0; p < _LLPnt[s].Count; p++)
            {
                Vector2 P = _LLPnt[s][p];
                MinX = Mathf.Min(MinX, P.x);
                MinY = Mathf.Min(MinY, P.y);
                MaxX = Mathf.Max(MaxX, P.x);
                MaxY = Mathf.Max(MaxY, P.y);
            }
        }
        // With no points the starting extremes remain, so the width and height come out negative.
        return new Rect(MinX, MinY, MaxX - MinX, MaxY - MinY);
    }

    // Centre of the bounding box, and its larger side.
    public static Vector2 CenterAndSizeOfLLPoints(List<List<Vector2>> _LLPnt, out float _MaxWidth)
    {
        Rect Box = GetBoundingBox(_LLPnt);
        _MaxWidth = Mathf.Max(Box.width, Box.height);
        return Box.center;
    }

    // New strokes with the bounding box centred on 0 and its larger side equal to _Size.
    public static void ResizeAndCenterLLP(ref List<List<Vector2>> _LLPnt, float _Size)
    {
        float MaxWidth;
        Vector2 Center = CenterAndSizeOfLLPoints(_LLPnt, out MaxWidth);
        // Scaling by the larger side keeps the aspect ratio. A box from (0,0) to (4,2) with _Size
        // 1.5 gives centre (2,1) and Coef 0.375, so (4,2) maps to (0.75,0.375). A zero or negative
        // size leaves the scale at 1.
        float Coef = MaxWidth > 0 ? _Size / MaxWidth : 1f;
        List<List<Vector2>> LLResized = new List<List<Vector2>>();
        for (int s = 0; s < _LLPnt.Count; s++)
        {
            List<Vector2> LResized = new List<Vector2>();
            for (int p = 0; p < _LLPnt[s].Count; p++)
            {
                LResized.Add(TranslateAndRescaleCoordinateSystem(_LLPnt[s][p], Center, Vector2.zero, Coef));
            }
            LLResized.Add(LResized);
        }
        // The caller's reference now points at new lists, and the lists it passed in are left as
        // they were.
        _LLPnt = LLResized;
    }

    public static Vector2 TranslateAndRescaleCoordinateSystem(Vector2 _P, Vector2 _OldOrigin, Vector2 _NewOrigin, float _Coef)
    {
        return (_P - _OldOrigin) * _Coef + _NewOrigin;
    }
}
