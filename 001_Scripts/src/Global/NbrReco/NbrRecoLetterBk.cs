/*
 * Builds the recogniser's reference letters once, on first access, and keeps them in one shared
 * list. Each listed letter is read from its control points and splined finely. The whole letter is
 * scaled and centred into a box of k_Size, and each stroke is resampled to k_NbPntByStroke evenly
 * spaced points so strokes can be compared point by point. A letter marked "Inv" is followed in
 * the list by its mirrored copy.
 */
using System.Collections.Generic;
using UnityEngine;

// The models the recogniser compares a drawing to: the letters that Resources/NbrReco/LetterBk lists (a name a line,
// "Inv" after it to add the mirrored letter too), with the strokes of Resources/NbrLetter/<name>.
public class NbrRecoLetterBk
{
    public const float k_Size = 1.5f;
    public const int k_NbPntByStroke = 32;

    static NbrRecoLetterBk s_Inst;

    public static NbrRecoLetterBk Inst
    {
        get
        {
            // Lazy creation: the resource files are read on the first Inst access and never again.
            if (s_Inst == null)
            {
                s_Inst = new NbrRecoLetterBk();
                s_Inst.Load();
            }
            return s_Inst;
        }
    }

    public List<NbrRecoOneModel> m_LLetter = new List<NbrRecoOneModel>();

    void Load()
    {
        TextAsset List = Resources.Load<TextAsset>("NbrReco/LetterBk");
        foreach (string Line in List.text.Split('\n'))
        {
            string[] Words = Line.Trim().Split(new[] { ' ', '\t' }, System.StringSplitOptions.RemoveEmptyEntries);
            if (Words.Length == 0 || Words[0].StartsWith("#"))
            {
                continue;
            }
            NbrRecoOneModel Model = CreateModel(Words[0]);
            m_LLetter.Add(Model);
            // The mirrored model goes right after its source, with "Inv" added to the name.
            if (Words.Length > 1 && Words[1] == "Inv")
            {
                NbrRecoOneModel Inverted = new NbrRecoOneModel() { m_Name = Words[0] + "Inv" };
                foreach (NbrRecoStrokeBase S in Model.m_LStroke)
                {
                    Inverted.m_LStroke.Add(S.CreateInvertHorizontal());
                }
                m_LLetter.Add(Inverted);
            }
        }
    }

    static NbrRecoOneModel CreateModel(string _Name)
    {
        // Fine spacing of 0.01 in the box of 1 gives a dense curve, so the resampling that follows
        // keeps its shape.
        List<List<Vector2>> LLPnt = NbrDrawLetter.ReadStrokes(_Name).ConvertAll(LCtrlPnt => NbrDrawLetter.CreateSpline(LCtrlPnt, 0.01f));
        LLPntUtil.ResizeAndCenterLLP(ref LLPnt, k_Size);
        NbrRecoOneModel Model = new NbrRecoOneModel() { m_Name = _Name };
        foreach (List<Vector2> LPnt in LLPnt)
        {
            NbrRecoStrokeBase S = new NbrRecoStrokeBase();
            S.m_LPnt = Resample(LPnt, k_NbPntByStroke).ConvertAll(P => new NbrRecoPnt(P));
            Model.m_LStroke.Add(S);
        }
        return Model;
    }

    // _Nb points evenly spaced along the stroke.
    public static List<Vector2> Resample(List<Vector2> _LPnt, int _Nb)
    {
        float Length = 0;
        for (int i = 1; i < _LPnt.Count; i++)
        {
            Length += Vector2.Distance(_LPnt[i - 1], _LPnt[i]);
        }
        List<Vector2> LResampled = new List<Vector2>();
        LResampled.Add(_LPnt[0]);
        // Points are placed every Length/(_Nb-1) along the path. (0,0),(1,0),(1,1) with _Nb 5
        // gives step 0.5 and points (0,0),(0.5,0),(1,0),(1,0.5),(1,1).
        float Step = Length / (_Nb - 1);
        float Walked = 0;
        float NextAt = Step;
        // The loop stops one point short so the stroke's true end is always the last point.
        // Zero-length segments are skipped to avoid dividing by zero.
        for (int i = 1; i < _LPnt.Count && LResampled.Count < _Nb - 1; i++)
        {
            float Segment = Vector2.Distance(_LPnt[i - 1], _LPnt[i]);
            while (Segment > 0 && NextAt <= Walked + Segment && LResampled.Count < _Nb - 1)
            {
                LResampled.Add(Vector2.Lerp(_LPnt[i - 1], _LPnt[i], (NextAt - Walked) / Segment));
                NextAt += Step;
            }
            Walked += Segment;
        }
        // Adds the end point and pads with it if rounding placed too few points, so the result
        // always has exactly _Nb points.
        while (LResampled.Count < _Nb)
        {
            LResampled.Add(_LPnt[_LPnt.Count - 1]);
        }
        return LResampled;
    }
}
