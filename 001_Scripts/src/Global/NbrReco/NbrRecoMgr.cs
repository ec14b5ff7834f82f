using System.Collections.Generic;
using UnityEngine;

// Recognises a drawn digit: each stroke, resampled, is compared to the strokes of each model of NbrRecoLetterBk that has
// as many strokes (in any order and direction); the nearest model wins if its mean point distance is small enough.
public class NbrRecoMgr
{
    const float k_MaxDistance = 0.25f;

    public bool m_LetterFound;
    public int m_NumLetterFound = -1;
    public NbrRecoOneModel m_MaxHypoKRM;

    // _LLPnt: the strokes, centred in a box of NbrRecoLetterBk.k_Size (LLPntUtil.ResizeAndCenterLLP).
    // _DebugLevel > 0 logs the distance to each model; _Tolerance scales the accepted distance.
    public void AnalyseLLPnt(List<List<Vector2>> _LLPnt, int _DebugLevel, float _Tolerance, int _NbStrokeMax)
    {
        m_LetterFound = false;
        m_NumLetterFound = -1;
        m_MaxHypoKRM = null;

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
            if (Model.m_LStroke.Count != LDrawn.Count)
            {
                continue;
            }
            List<List<Vector2>> LMatched;
            float Distance = MatchModel(LDrawn, Model, out LMatched);
            if (_DebugLevel > 0)
            {
                Debug.Log("NbrRecoMgr: " + Model.m_Name + " at " + Distance);
            }
            if (Distance < BestDistance)
            {
                BestDistance = Distance;
                m_NumLetterFound = l;
                m_MaxHypoKRM = new NbrRecoOneModel() { m_Name = Model.m_Name, m_LStroke = Model.m_LStroke };
                foreach (List<Vector2> LPnt in LMatched)
                {
                    m_MaxHypoKRM.m_LStrokeDrawn.Add(new NbrRecoStrokeBase() { m_LPnt = LPnt.ConvertAll(P => new NbrRecoPnt(P)) });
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
                List<Vector2> LPnt = _LDrawn[Order[s]];
                List<Vector2> LReversed = new List<Vector2>(LPnt);
                LReversed.Reverse();
                List<NbrRecoPnt> LModel = _Model.m_LStroke[s].m_LPnt;
                float Forward = StrokeDistance(LPnt, LModel);
                float Backward = StrokeDistance(LReversed, LModel);
                Sum += Mathf.Min(Forward, Backward);
                LMatched.Add(Forward <= Backward ? LPnt : LReversed);
            }
            if (Sum / Order.Count < Best)
            {
                Best = Sum / Order.Count;
                _LMatched = LMatched;
            }
        }
        return Best;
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
