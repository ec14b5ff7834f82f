/*
 * Each enumeration restarts from m_Start with fresh local state, so one parser can be walked many
 * times. The walk moves one pixel at a time and always ends on m_End, yielding only the pixels
 * m_Clip contains, whether or not that includes the end.
 */
using System.Collections;
using System.Collections.Generic;

// Walks the pixels of a segment (Bresenham), keeping those inside the clip rectangle.
public class SgParser : IEnumerable<P2i>
{
    P2i m_Start;
    P2i m_End;
    Rect2i m_Clip;

    public SgParser(P2i _Start, P2i _End, Rect2i _Clip)
    {
        m_Start = _Start;
        m_End = _End;
        m_Clip = _Clip;
    }

    public IEnumerator<P2i> GetEnumerator()
    {
        int x = m_Start.x;
        int y = m_Start.y;
        int dx = System.Math.Abs(m_End.x - x);
        int dy = -System.Math.Abs(m_End.y - y);
        int sx = x < m_End.x ? 1 : -1;
        int sy = y < m_End.y ? 1 : -1;
        int err = dx + dy;
        while (true)
        {
            P2i P = new P2i(x, y);
            if (m_Clip.Contains(P))
            {
                yield return P;
            }
            if (x == m_End.x && y == m_End.y)
            {
                yield break;
            }
            // err balances the x and y steps (dy is negative), and e2 decides whether to step x, y
            // or both. From (0,0) to (2,1) the walk gives (0,0), (1,1), (2,1).
            int e2 = 2 * err;
            if (e2 >= dy)
            {
                err += dy;
                x += sx;
            }
            if (e2 <= dx)
            {
                err += dx;
                y += sy;
            }
        }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
