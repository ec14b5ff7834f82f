/*
 * A loop-shaped stroke that holds either sampled points or just a center and radius; ComputeCenter
 * derives both the center and the radius from the points.
 */
using UnityEngine;
using System.Collections.Generic;

public class NbrRecoStrokeLoop : NbrRecoStrokeBase
{
    /// <summary>
    /// Appends the given points; the center stays at zero and the radius stays unset until
    /// ComputeCenter runs.
    /// </summary>
    public NbrRecoStrokeLoop(List<NbrRecoPnt> _LP)
    {
        m_LPnt.AddRange(_LP);
    }
    public NbrRecoStrokeLoop(float _CenterX, float _CenterY, float _Radius, bool _Negate = false)
    {
        m_Center = new Vector2(_CenterX, _CenterY);
        m_Radius            = _Radius;
        m_IsNegated         = _Negate;
    }
    public Vector2 m_Center     = Vector2.zero;
    public float m_Radius;

    /// <summary>
    /// Mirrors only the center's x, and the new loop carries no points.
    /// </summary>
    public override NbrRecoStrokeBase CreateInvertHorizontal()
    {
        return new NbrRecoStrokeLoop(-m_Center.x, m_Center.y, m_Radius, m_IsNegated);
    }
    /// <summary>
    /// Sums the segment lengths along the points, so fewer than two points gives 0.
    /// </summary>
    public override float GetLength()
    {
        float length = 0;
        for (int idP2 = 1; idP2 < m_LPnt.Count; idP2++)
        {
            length += Vector2.Distance( m_LPnt[idP2 - 1], m_LPnt[idP2] );
        }
        return length;
    }
    public override Vector2 GetCenter() { return m_Center; }
    public override Vector2 GetEnd1()   {return m_LPnt[0]; }
    public override Vector2 GetEnd2()   {return m_LPnt[m_LPnt.Count-1]; }

    public void ComputeCenter()
    {
        m_Center = Vector2.zero;
        for (int idPnt = 0; idPnt < m_LPnt.Count; idPnt++)
        {
            m_Center = m_Center + (Vector2)m_LPnt[idPnt] / m_LPnt.Count;
        }

        float radius = 0;
        for (int idPnt = 0; idPnt < m_LPnt.Count; idPnt++)
        {
            radius += Vector2.SqrMagnitude((Vector2)m_LPnt[idPnt] - m_Center);
        }
        // The radius is the mean squared distance, not its root: points (0,0) and (4,0) give
        // center (2,0) and radius 4.
        m_Radius = radius / m_LPnt.Count;
    }
    public float GetLoopCoefForModel(NbrRecoStrokeLoop _ModelLoop)
    {
        return 1;
    }
}
