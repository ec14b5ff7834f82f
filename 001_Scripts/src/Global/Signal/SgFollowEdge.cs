/*
 * FindAllEdges scans the source row by row and starts a trace at each pixel that is in while its
 * left neighbour is out, unless an earlier trace already passed over it. Follow marks each pixel
 * it visits in the shared Followed signal, where 0 means not yet on an outline. It returns the
 * outline as one Story, an ordered list of points.
 */
using System.Collections.Generic;

// Follows the outline of each region of pixels > 0 (Moore neighbour tracing).
public static class SgFollowEdge
{
    public class Story
    {
        public List<P2i> m_LP = new List<P2i>();
    }

    /// <summary>
    /// The eight neighbours are in circular order, with index 0 the left one. The search turns
    /// through them starting from Back, so the order must stay circular.
    /// </summary>
    static readonly int[] s_Dx = { -1, -1, 0, 1, 1, 1, 0, -1 };
    static readonly int[] s_Dy = { 0, 1, 1, 1, 0, -1, -1, -1 };

    public static List<Story> FindAllEdges(SgSignal<float> _Src)
    {
        int W = _Src.GetWidth();
        int H = _Src.GetHeight();
        List<Story> LStories = new List<Story>();
        SgSignal<int> Followed = new SgSignal<int>(W, H);
        for (int y = 0; y < H; y++)
        {
            for (int x = 0; x < W; x++)
            {
                if (IsIn(_Src, x, y) && !IsIn(_Src, x - 1, y) && Followed.Get(x, y) == 0)
                {
                    LStories.Add(Follow(_Src, Followed, new P2i(x, y)));
                }
            }
        }
        return LStories;
    }

    static bool IsIn(SgSignal<float> _Src, int x, int y)
    {
        return x >= 0 && y >= 0 && x < _Src.GetWidth() && y < _Src.GetHeight() && _Src.Get(x, y) > 0;
    }

    static Story Follow(SgSignal<float> _Src, SgSignal<int> _Followed, P2i _Start)
    {
        Story S = new Story();
        P2i Current = _Start;
        int Back = 0;
        int NbMax = 4 * _Src.GetNb();
        do
        {
            S.m_LP.Add(Current);
            _Followed.Set(Current, 1);
            int d = 0;
            for (; d < 8; d++)
            {
                int Dir = (Back + d) % 8;
                if (IsIn(_Src, Current.x + s_Dx[Dir], Current.y + s_Dy[Dir]))
                {
                    Current = new P2i(Current.x + s_Dx[Dir], Current.y + s_Dy[Dir]);
                    // The next search starts one step past the pixel just left. For example,
                    // moving right (4) gives Back 1, because 0 is the pixel it came from.
                    Back = (Dir + 5) % 8;
                    break;
                }
            }
            // An isolated pixel has no neighbour that is in, so its Story holds that single point.
            if (d == 8)
            {
                break;
            }
        }
        while ((Current.x != _Start.x || Current.y != _Start.y) && S.m_LP.Count < NbMax);
        return S;
    }
}
