/*
 * Integer 2D point. Converting from Vector2 floors each coordinate, so (-0.5,1.7) becomes (-1,1).
 */
using UnityEngine;

public struct P2i
{
    public int x;
    public int y;

    public P2i(int _x, int _y)
    {
        x = _x;
        y = _y;
    }

    public static explicit operator P2i(Vector2 _V)
    {
        return new P2i(Mathf.FloorToInt(_V.x), Mathf.FloorToInt(_V.y));
    }
}
