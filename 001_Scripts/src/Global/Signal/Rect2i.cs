/// <summary>
/// Integer rectangle whose Contains includes x and y but excludes x + width and y + height, so
/// width 2 at 0 holds 0 and 1.
/// </summary>
public struct Rect2i
{
    public int x;
    public int y;
    public int width;
    public int height;

    public Rect2i(int _x, int _y, int _width, int _height)
    {
        x = _x;
        y = _y;
        width = _width;
        height = _height;
    }

    public bool Contains(P2i _P)
    {
        return _P.x >= x && _P.x < x + width && _P.y >= y && _P.y < y + height;
    }
}
