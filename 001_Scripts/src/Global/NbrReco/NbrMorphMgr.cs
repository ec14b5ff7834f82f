using System.Collections.Generic;
using UnityEngine;

// Shows a recognised drawing turning into its model: the drawn strokes of the hypothesis move, over the duration,
// to the model's strokes (the unmirrored ones for a mirrored model), placed in the box where the drawing was.
public class NbrMorphMgr
{
    List<List<Vector2>> m_LFrom = new List<List<Vector2>>();
    List<List<Vector2>> m_LTo = new List<List<Vector2>>();
    float m_StartTime;
    float m_Duration;
    float m_DurationAfterMorph;

    public bool IsMorphing { get; private set; }

    public List<NbrRecoStrokeBase> MorphedFeatures { get; private set; } = new List<NbrRecoStrokeBase>();

    public void StartMorph(NbrRecoOneModel _Hypo, Rect _Box, float _Duration, float _DurationAfterMorph)
    {
        m_LFrom = _Hypo.m_LStrokeDrawn.ConvertAll(S => S.m_LPnt.ConvertAll(P => P.m_Pos));
        bool IsInverted = _Hypo.m_Name.EndsWith("Inv");
        m_LTo = _Hypo.m_LStroke.ConvertAll(S => (IsInverted ? S.CreateInvertHorizontal() : S).m_LPnt.ConvertAll(P => P.m_Pos));

        float Size;
        Vector2 Center = LLPntUtil.CenterAndSizeOfLLPoints(m_LFrom, out Size);
        float Coef = Size > 0 ? Mathf.Max(_Box.width, _Box.height) / Size : 1f;
        for (int s = 0; s < m_LFrom.Count; s++)
        {
            m_LFrom[s] = m_LFrom[s].ConvertAll(P => LLPntUtil.TranslateAndRescaleCoordinateSystem(P, Center, _Box.center, Coef));
            m_LTo[s] = m_LTo[s].ConvertAll(P => LLPntUtil.TranslateAndRescaleCoordinateSystem(P, Center, _Box.center, Coef));
        }

        m_StartTime = Time.time;
        m_Duration = _Duration;
        m_DurationAfterMorph = _DurationAfterMorph;
        IsMorphing = true;
        MorphedFeatures = m_LFrom.ConvertAll(LPnt => new NbrRecoStrokeBase() { m_LPnt = LPnt.ConvertAll(P => new NbrRecoPnt(P)) });
    }

    // Moves the strokes; true once the morph and the time after it are over.
    public bool ManualUpdate()
    {
        float t = Mathf.SmoothStep(0f, 1f, (Time.time - m_StartTime) / m_Duration);
        for (int s = 0; s < m_LFrom.Count; s++)
        {
            List<NbrRecoPnt> LPnt = MorphedFeatures[s].m_LPnt;
            for (int p = 0; p < LPnt.Count; p++)
            {
                LPnt[p] = new NbrRecoPnt(Vector2.Lerp(m_LFrom[s][p], m_LTo[s][p], t));
            }
        }
        if (Time.time >= m_StartTime + m_Duration + m_DurationAfterMorph)
        {
            IsMorphing = false;
        }
        return !IsMorphing;
    }
}
