/*
 * Holds a stroke's points and derives from them its mirrored copy, path length, mean point and end
 * points.
 */
using System.Collections.Generic;
using UnityEngine;

// A stroke of a drawn or model letter: its points in drawing order.
public class NbrRecoStrokeBase
{
    public List<NbrRecoPnt> m_LPnt = new List<NbrRecoPnt>();
    // A feature the letter must not have (e.g. no loop).
    public bool m_IsNegated;

    /// <summary>
    /// Mirrors across x = 0, which keeps a letter centred on 0 in the same box. The point list is
    /// new, and the negated flag is copied.
    /// </summary>
    public virtual NbrRecoStrokeBase CreateInvertHorizontal()
    {
        NbrRecoStrokeBase Inverted = new NbrRecoStrokeBase();
        Inverted.m_IsNegated = m_IsNegated;
        for (int i = 0; i < m_LPnt.Count; i++)
        {
            Inverted.m_LPnt.Add(new NbrRecoPnt(new Vector2(-m_LPnt[i].m_Pos.x, m_LPnt[i].m_Pos.y)));
        }
        return Inverted;
    }

    public virtual float GetLength()
    {
        float Length = 0;
        for (int i = 1; i < m_LPnt.Count; i++)
        {
            Length += Vector2.Distance(m_LPnt[i - 1], m_LPnt[i]);
        }
        return Length;
    }

    /// <summary>
    /// Plain mean of the points; an empty stroke gives (0,0).
    /// </summary>
    public virtual Vector2 GetCenter()
    {
        Vector2 Center = Vector2.zero;
        for (int i = 0; i < m_LPnt.Count; i++)
        {
            Center += m_LPnt[i].m_Pos / m_LPnt.Count;
        }
        return Center;
    }

    /// <summary>
    /// Both ends index the list, so the stroke needs at least one point.
    /// </summary>
    public virtual Vector2 GetEnd1()
    {
        return m_LPnt[0];
    }

    public virtual Vector2 GetEnd2()
    {
        return m_LPnt[m_LPnt.Count - 1];
    }
}
