/*
 * Wraps a point's position so strokes can be passed straight to Vector2 and Vector3 code, with z
 * at 0 for Vector3. The converters turn whole point lists either way, for List.ConvertAll over
 * lists of strokes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public struct NbrRecoPnt
{
    public Vector2 m_Pos;

    public NbrRecoPnt(Vector2 _Pos)
    {
        m_Pos = _Pos;
    }

    public static implicit operator Vector2(NbrRecoPnt _P)
    {
        return _P.m_Pos;
    }

    public static implicit operator Vector3(NbrRecoPnt _P)
    {
        return _P.m_Pos;
    }

    public static Converter<List<NbrRecoPnt>, List<Vector2>> GetLLPntToV2()
    {
        return delegate (List<NbrRecoPnt> _LP) { return _LP.ConvertAll(P => P.m_Pos); };
    }

    public static Converter<List<Vector2>, List<NbrRecoPnt>> GetLLV2ToPnt()
    {
        return delegate (List<Vector2> _LP) { return _LP.ConvertAll(P => new NbrRecoPnt(P)); };
    }
}
