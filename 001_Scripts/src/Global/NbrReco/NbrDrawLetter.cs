/*
 * Builds a letter from its control points and turns each stroke into two point lists at different
 * spacings: one for the finger to follow and one for the tutor's animation. Points are served
 * either by stroke or by one running index over all strokes in order. SetLengthBetweenPoint must
 * come before LoadLPnt, since the spacings are only read while loading. Concat appends shifted
 * copies of another loaded letter's strokes so several letters can play as one sequence. Colours
 * live on each stroke and return to white whenever LoadLPnt rebuilds the strokes.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using TalreLin.BigNumbers.Maths;

// A letter to trace: its strokes, as spline points for the finger and as points for the tutor's animation.
// The strokes are read from Resources/NbrLetter/<m_Name>: one stroke a line, its control points "x,y" in a box of
// k_FileSize centred on 0 (y up), a point written twice being a corner; the letter's points are in a box of 1.
public class NbrDrawLetter
{
    /// <summary>
    /// File coordinates are divided by this, so "100,-50" becomes (0.5,-0.25).
    /// </summary>
    const float k_FileSize = 200f;

    class Stroke
    {
        public List<Vector2> m_LSplinePnt = new List<Vector2>();
        public List<Vector2> m_LTutorPnt = new List<Vector2>();
        public Color m_StrokeColor = Color.white;
        public Color m_TutorColor = Color.white;
    }

    public string m_Name;

    List<Stroke> m_LStroke = new List<Stroke>();
    float m_LengthBetweenPoints = 0.05f;
    float m_LengthBetweenPointsTutor = 0.05f;

    public float LengthBetweenPointsTutor
    {
        get { return m_LengthBetweenPointsTutor; }
    }

    public void SetLengthBetweenPoint(float _LengthBetweenPoints, float _LengthBetweenPointsTutor)
    {
        m_LengthBetweenPoints = _LengthBetweenPoints;
        m_LengthBetweenPointsTutor = _LengthBetweenPointsTutor;
    }

    public void LoadLPnt()
    {
        // Clearing first keeps a reload from doubling the strokes; the rebuilt strokes lose any
        // colours set before.
        m_LStroke.Clear();
        foreach (List<Vector2> LCtrlPnt in ReadStrokes(m_Name))
        {
            Stroke S = new Stroke();
            S.m_LSplinePnt = CreateSpline(LCtrlPnt, m_LengthBetweenPoints);
            S.m_LTutorPnt = CreateSpline(LCtrlPnt, m_LengthBetweenPointsTutor);
            m_LStroke.Add(S);
        }
    }

    // A spline through each part of the stroke between corners, the parts one after the other.
    public static List<Vector2> CreateSpline(List<Vector2> _LCtrlPnt, float _LengthBetweenPoints)
    {
        List<Vector2> LSplinePnt = new List<Vector2>();
        List<Vector2> LPart = new List<Vector2>();
        for (int i = 0; i < _LCtrlPnt.Count; i++)
        {
            LPart.Add(_LCtrlPnt[i]);
            // Two equal consecutive control points mark a corner, so the part ends here and the
            // next part starts from the same point.
            bool IsCorner = i + 1 < _LCtrlPnt.Count && _LCtrlPnt[i + 1] == _LCtrlPnt[i];
            if (IsCorner || i == _LCtrlPnt.Count - 1)
            {
                // Before appending the next part, the previous part's last point is dropped,
                // because the next part's control points begin at that same joint.
                if (LSplinePnt.Count > 0)
                {
                    LSplinePnt.RemoveAt(LSplinePnt.Count - 1);
                }
                LSplinePnt.AddRange(SplineUtil.CreateSpline(LPart, _LengthBetweenPoints));
                LPart = new List<Vector2>();
                LPart.Add(_LCtrlPnt[i]);
                // Skips the duplicated corner point. For A B B C, the parts are A..B and B..C.
                i += IsCorner ? 1 : 0;
            }
        }
        return LSplinePnt;
    }

    // The control points of the letter's strokes, in the box of 1.
    public static List<List<Vector2>> ReadStrokes(string _Name)
    {
        List<List<Vector2>> LLPnt = new List<List<Vector2>>();
        TextAsset File = Resources.Load<TextAsset>("NbrLetter/" + _Name);
        if (File == null)
        {
            Debug.Log("NbrDrawLetter: no strokes for letter " + _Name);
            return LLPnt;
        }
        foreach (string Line in File.text.Split('\n'))
        {
            string L = Line.Trim();
            if (L.Length == 0 || L.StartsWith("#"))
            {
                continue;
            }
            List<Vector2> LPnt = new List<Vector2>();
            foreach (string XY in L.Split(new[] { ' ', '\t' }, System.StringSplitOptions.RemoveEmptyEntries))
            {
                string[] C = XY.Split(',');
                // Invariant culture keeps '.' as the decimal mark whatever the device locale. A
                // token that is not "x,y" with numbers makes this throw.
                LPnt.Add(new Vector2(float.Parse(C[0], CultureInfo.InvariantCulture), float.Parse(C[1], CultureInfo.InvariantCulture)) / k_FileSize);
            }
            LLPnt.Add(LPnt);
        }
        return LLPnt;
    }

    // Adds the strokes of _Letter, moved by _Shift (in the file's units).
    public void Concat(NbrDrawLetter _Letter, Vector2 _Shift)
    {
        // The shift is in file units, so (200,0) moves the copy one letter box to the right.
        Vector2 Shift = _Shift / k_FileSize;
        foreach (Stroke S in _Letter.m_LStroke)
        {
            Stroke Moved = new Stroke();
            Moved.m_StrokeColor = S.m_StrokeColor;
            Moved.m_TutorColor = S.m_TutorColor;
            // New stroke objects and lists, so later colour changes or reloads on either letter
            // leave the other's copy untouched.
            Moved.m_LSplinePnt = S.m_LSplinePnt.ConvertAll(P => P + Shift);
            Moved.m_LTutorPnt = S.m_LTutorPnt.ConvertAll(P => P + Shift);
            m_LStroke.Add(Moved);
        }
    }

    public int GetNbStroke()
    {
        return m_LStroke.Count;
    }

    #region Spline (finger)
    public int GetNbSplinePnt()
    {
        int Nb = 0;
        foreach (Stroke S in m_LStroke)
        {
            Nb += S.m_LSplinePnt.Count;
        }
        return Nb;
    }

    // The _Num-th point of all the strokes one after the other (clamped to the last), and the colour of its stroke.
    public Vector2 GetSplinePnt(int _Num, ref Color _Col)
    {
        int Num = Mathf.Max(_Num, 0);
        for (int s = 0; s < m_LStroke.Count; s++)
        {
            Stroke S = m_LStroke[s];
            // A _Num past every stroke falls into the last stroke and is clamped there. With
            // strokes of 10 and 5 points, _Num 12 gives point 2 of stroke 1, and _Num 20 gives
            // point 4.
            if (Num < S.m_LSplinePnt.Count || s == m_LStroke.Count - 1)
            {
                _Col = S.m_StrokeColor;
                return S.m_LSplinePnt[Mathf.Min(Num, S.m_LSplinePnt.Count - 1)];
            }
            Num -= S.m_LSplinePnt.Count;
        }
        // Reached only when there are no strokes; _Col is then left as passed.
        return Vector2.zero;
    }

    public Vector2 GetFirstSplinePnt(ref Color _Col)
    {
        return GetSplinePnt(0, ref _Col);
    }

    public int GetNbSplinePntInStroke(int _Stroke)
    {
        return m_LStroke[_Stroke].m_LSplinePnt.Count;
    }

    public Vector2 GetSplinePntInStroke(int _Stroke, int _Num)
    {
        List<Vector2> LPnt = m_LStroke[_Stroke].m_LSplinePnt;
        return LPnt[Mathf.Clamp(_Num, 0, LPnt.Count - 1)];
    }
    #endregion

    #region Tutor
    public Vector2 GetFirstTutorPnt(ref Color _Col)
    {
        // Needs at least one loaded stroke with at least one tutor point.
        _Col = m_LStroke[0].m_TutorColor;
        return m_LStroke[0].m_LTutorPnt[0];
    }

    public int GetNbTutorPntInStroke(int _Stroke)
    {
        return m_LStroke[_Stroke].m_LTutorPnt.Count;
    }

    public Vector2 GetTutorPntInStroke(int _Stroke, int _Num)
    {
        List<Vector2> LPnt = m_LStroke[_Stroke].m_LTutorPnt;
        return LPnt[Mathf.Clamp(_Num, 0, LPnt.Count - 1)];
    }
    #endregion

    #region Color
    public Color GetStrokeColor(int _Stroke)
    {
        return m_LStroke[_Stroke].m_StrokeColor;
    }

    public Color GetTutorColor(int _Stroke)
    {
        return m_LStroke[_Stroke].m_TutorColor;
    }

    public void SetAllStrokeColor(Color _Col)
    {
        foreach (Stroke S in m_LStroke)
        {
            S.m_StrokeColor = _Col;
        }
    }

    public void SetAllTutorColor(Color _Col)
    {
        foreach (Stroke S in m_LStroke)
        {
            S.m_TutorColor = _Col;
        }
    }
    #endregion
}
