/*
 * ConnexRegions floods each positive pixel not yet labelled with a new number, using an explicit
 * stack instead of recursion. It leaves the count of regions, which is also the highest label, in
 * _NbRegion. AnalyseRegionMap then counts the pixels per label of such a map.
 */
using System.Collections.Generic;

public static class SgRegionMap
{
    /// <summary>
    /// m_ID is a label of the map, and m_Nb is how many pixels carry it.
    /// </summary>
    public class RegionInfo
    {
        public int m_ID;
        public int m_Nb;
    }

    // Numbers the 4-connected regions of the pixels > 0 from 1 (scan order); the other pixels get 0.
    public static void ConnexRegions(ref SgSignal<int> _Regions, ref int _NbRegion, SgSignal<float> _Src)
    {
        int W = _Src.GetWidth();
        int H = _Src.GetHeight();
        // The caller's signal is replaced by a new one, not cleared.
        _Regions = new SgSignal<int>(W, H);
        _NbRegion = 0;
        Stack<P2i> ToVisit = new Stack<P2i>();
        for (int y = 0; y < H; y++)
        {
            for (int x = 0; x < W; x++)
            {
                if (_Src.Get(x, y) <= 0 || _Regions.Get(x, y) != 0)
                {
                    continue;
                }
                _NbRegion++;
                _Regions.Set(x, y, _NbRegion);
                ToVisit.Push(new P2i(x, y));
                while (ToVisit.Count > 0)
                {
                    P2i P = ToVisit.Pop();
                    Visit(P.x - 1, P.y, _NbRegion, _Regions, _Src, ToVisit);
                    Visit(P.x + 1, P.y, _NbRegion, _Regions, _Src, ToVisit);
                    Visit(P.x, P.y - 1, _NbRegion, _Regions, _Src, ToVisit);
                    Visit(P.x, P.y + 1, _NbRegion, _Regions, _Src, ToVisit);
                }
            }
        }
    }

    static void Visit(int x, int y, int _ID, SgSignal<int> _Regions, SgSignal<float> _Src, Stack<P2i> _ToVisit)
    {
        if (x < 0 || y < 0 || x >= _Src.GetWidth() || y >= _Src.GetHeight())
        {
            return;
        }
        // A pixel is labelled as it is pushed, so it is pushed at most once.
        if (_Src.Get(x, y) > 0 && _Regions.Get(x, y) == 0)
        {
            _Regions.Set(x, y, _ID);
            _ToVisit.Push(new P2i(x, y));
        }
    }

    // One entry per region number, 0 included: its number and its count of pixels.
    public static List<RegionInfo> AnalyseRegionMap(SgSignal<int> _Regions)
    {
        List<RegionInfo> LInfo = new List<RegionInfo>();
        for (int i = 0, NbD = _Regions.GetNb(); i < NbD; i++)
        {
            int ID = _Regions.Get(i);
            // Grows the list until index ID exists. A map holding only 0 and 3 gives four entries,
            // with m_Nb 0 for labels 1 and 2.
            while (LInfo.Count <= ID)
            {
                LInfo.Add(new RegionInfo() { m_ID = LInfo.Count });
            }
            LInfo[ID].m_Nb++;
        }
        return LInfo;
    }
}
