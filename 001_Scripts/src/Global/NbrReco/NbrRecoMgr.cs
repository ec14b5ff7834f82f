using System.Collections.Generic;
using UnityEngine;

// Recognises a drawn digit: each stroke, resampled, is compared to the strokes of each model of NbrRecoLetterBk that has
// as many strokes (in any order and direction, from any point for a closed stroke), or, with another count of strokes,
// the drawn strokes joined to the model's strokes joined; the nearest model wins if its mean point distance is small
// enough.
public class NbrRecoMgr
{
    const float k_MaxDistance = 0.25f;
    const float k_ClosedDistance = 0.25f;

    public bool m_LetterFound;
    public int m_NumLetterFound = -1;
    public NbrRecoOneModel m_MaxHypo;

    // _LLPnt: the strokes, centred in a box of NbrRecoLetterBk.k_Size (LLPntUtil.ResizeAndCenterLLP).
    // _DebugLevel > 0 logs the distance to each model; _Tolerance scales the accepted distance.
    public void AnalyseLLPnt(List<List<Vector2>> _LLPnt, int _DebugLevel, float _Tolerance, int _NbStrokeMax)
    {
        m_LetterFound = false;
        m_NumLetterFound = -1;
        m_MaxHypo = null;

        List<List<Vector2>> LDrawn = new List<List<Vector2>>();
        foreach (List<Vector2> LPnt in _LLPnt)
        {
            if (LPnt.Count > 1)
            {
                LDrawn.Add(NbrRecoLetterBk.Resample(LPnt, NbrRecoLetterBk.k_NbPntByStroke));
            }
        }
        if (LDrawn.Count == 0 || LDrawn.Count > _NbStrokeMax)
        {
            return;
        }

        List<NbrRecoOneModel> LLetter = NbrRecoLetterBk.Inst.m_LLetter;
        float BestDistance = float.MaxValue;
        for (int l = 0; l < LLetter.Count; l++)
        {
            NbrRecoOneModel Model = LLetter[l];
            List<List<Vector2>> LMatched;
            List<NbrRecoStrokeBase> LModelStroke = Model.m_LStroke;
            float Distance;
            if (Model.m_LStroke.Count == LDrawn.Count)
            {
                Distance = MatchModel(LDrawn, Model, out LMatched);
            }
            else
            {
                NbrRecoStrokeBase Joined = new NbrRecoStrokeBase();
                Joined.m_LPnt = NbrRecoLetterBk.Resample(Join(Model.m_LStroke.ConvertAll(S => S.m_LPnt.ConvertAll(P => P.m_Pos))), 2 * NbrRecoLetterBk.k_NbPntByStroke).ConvertAll(P => new NbrRecoPnt(P));
                LModelStroke = new List<NbrRecoStrokeBase>() { Joined };
                Distance = MatchJoined(LDrawn, Joined.m_LPnt, out LMatched);
            }
            if (_DebugLevel > 0)
            {
                Debug.Log("NbrRecoMgr: " + Model.m_Name + " at " + Distance);
            }
            if (Distance < BestDistance)
            {
                BestDistance = Distance;
                m_NumLetterFound = l;
                m_MaxHypo = new NbrRecoOneModel() { m_Name = Model.m_Name, m_LStroke = LModelStroke };
                foreach (List<Vector2> LPnt in LMatched)
                {
                    m_MaxHypo.m_LStrokeDrawn.Add(new NbrRecoStrokeBase() { m_LPnt = LPnt.ConvertAll(P => new NbrRecoPnt(P)) });
                }
            }
        }
        m_LetterFound = BestDistance < k_MaxDistance * _Tolerance;
        if (!m_LetterFound)
        {
            m_NumLetterFound = -1;
        }
    }

    // The smallest mean distance over the orders of the drawn strokes; _LMatched: the drawn strokes in that order,
    // each turned in the direction of its model stroke.
    static float MatchModel(List<List<Vector2>> _LDrawn, NbrRecoOneModel _Model, out List<List<Vector2>> _LMatched)
    {
        _LMatched = null;
        float Best = float.MaxValue;
        foreach (List<int> Order in Permutations(_LDrawn.Count))
        {
            float Sum = 0;
            List<List<Vector2>> LMatched = new List<List<Vector2>>();
            for (int s = 0; s < Order.Count; s++)
            {
                List<NbrRecoPnt> LModel = _Model.m_LStroke[s].m_LPnt;
                float StrokeBest = float.MaxValue;
                List<Vector2> StrokeMatched = null;
                foreach (List<Vector2> LPnt in Placings(_LDrawn[Order[s]], IsClosed(LModel[0], LModel[LModel.Count - 1])))
                {
                    float Distance = StrokeDistance(LPnt, LModel);
                    if (Distance < StrokeBest)
                    {
                        StrokeBest = Distance;
                        StrokeMatched = LPnt;
                    }
                }
                Sum += StrokeBest;
                LMatched.Add(StrokeMatched);
            }
            if (Sum / Order.Count < Best)
            {
                Best = Sum / Order.Count;
                _LMatched = LMatched;
            }
        }
        return Best;
    }

    // For a drawing with another count of strokes than the model: the drawn strokes one after the other in the order
    // drawn, each in either direction, against the model's strokes one after the other.
    static float MatchJoined(List<List<Vector2>> _LDrawn, List<NbrRecoPnt> _LModel, out List<List<Vector2>> _LMatched)
    {
        _LMatched = null;
        float Best = float.MaxValue;
        for (int Directions = 0; Directions < (1 << _LDrawn.Count); Directions++)
        {
            List<List<Vector2>> LTurned = new List<List<Vector2>>();
            for (int s = 0; s < _LDrawn.Count; s++)
            {
                List<Vector2> LPnt = new List<Vector2>(_LDrawn[s]);
                if ((Directions & (1 << s)) != 0)
                {
                    LPnt.Reverse();
                }
                LTurned.Add(LPnt);
            }
            List<Vector2> LJoined = NbrRecoLetterBk.Resample(Join(LTurned), _LModel.Count);
            float Distance = StrokeDistance(LJoined, _LModel);
            if (Distance < Best)
            {
                Best = Distance;
                _LMatched = new List<List<Vector2>>() { LJoined };
            }
        }
        return Best;
    }

    static List<Vector2> Join(List<List<Vector2>> _LLPnt)
    {
        List<Vector2> LJoined = new List<Vector2>();
        foreach (List<Vector2> LPnt in _LLPnt)
        {
            LJoined.AddRange(LPnt);
        }
        return LJoined;
    }

    static bool IsClosed(Vector2 _Start, Vector2 _End)
    {
        return Vector2.Distance(_Start, _End) < k_ClosedDistance;
    }

    // The drawn stroke in both directions, and, when it and its model stroke are closed, from each of its points.
    static List<List<Vector2>> Placings(List<Vector2> _LPnt, bool _ModelIsClosed)
    {
        List<List<Vector2>> LPlacing = new List<List<Vector2>>();
        int NbStart = _ModelIsClosed && IsClosed(_LPnt[0], _LPnt[_LPnt.Count - 1]) ? _LPnt.Count - 1 : 1;
        for (int Start = 0; Start < NbStart; Start++)
        {
            List<Vector2> LShifted = new List<Vector2>();
            for (int i = 0; i < _LPnt.Count - 1; i++)
            {
                LShifted.Add(_LPnt[(Start + i) % (_LPnt.Count - 1)]);
            }
            LShifted.Add(LShifted[0]);
            if (NbStart == 1)
            {
                LShifted = new List<Vector2>(_LPnt);
            }
            List<Vector2> LReversed = new List<Vector2>(LShifted);
            LReversed.Reverse();
            LPlacing.Add(LShifted);
            LPlacing.Add(LReversed);
        }
        return LPlacing;
    }

    static float StrokeDistance(List<Vector2> _LPnt, List<NbrRecoPnt> _LModel)
    {
        float Sum = 0;
        for (int i = 0; i < _LPnt.Count; i++)
        {
            Sum += Vector2.Distance(_LPnt[i], _LModel[i]);
        }
        return Sum / _LPnt.Count;
    }

    static List<List<int>> Permutations(int _Nb)
    {
        List<List<int>> LOrder = new List<List<int>>();
        if (_Nb == 0)
        {
            LOrder.Add(new List<int>());
            return LOrder;
        }
        foreach (List<int> Order in Permutations(_Nb - 1))
        {
            for (int i = 0; i <= Order.Count; i++)
            {
                List<int> NewOrder = new List<int>(Order);
                NewOrder.Insert(i, _Nb - 1);
                LOrder.Add(NewOrder);
            }
        }
        return LOrder;
    }
}
