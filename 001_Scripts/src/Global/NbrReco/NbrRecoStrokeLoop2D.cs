/*
 * Finds closed loops in a handwritten digit. It rasterises the strokes into a 40×40 image, with
 * ink 0 on a background of 1, and labels the connected regions. A labelled region that owns none
 * of the four corner pixels is a hole enclosed by ink. FindAllLoop keeps holes larger than 10
 * pixels, grows each by three pixels, gathers the original points lying inside, and builds one
 * NbrRecoStrokeLoop per hole with its center computed. FindAllLoopDisplayer runs the same steps on
 * raw vectors and renders the labels and loop masks as 444-pixel textures for inspection.
 */
using System.Collections.Generic;
using UnityEngine;


public static class NbrRecoStrokeLoop2D
{
    /// <summary>
    /// This is the capsule radius for each drawn segment; its floor also sets the dilation in
    /// GetLoopPnts, since floor(1.1)·2+1 = 3 steps.
    /// </summary>
    static float m_thickness    = 1.1f;
    static int m_imgSize        = 40;
    static int m_displayerSize  = 444;

    public static List<NbrRecoStrokeLoop> FindAllLoop(List<List<NbrRecoPnt>> _LLPnt)
    {
        List<NbrRecoStrokeLoop> loops = new List<NbrRecoStrokeLoop>();
        var LLPnt = _LLPnt.ConvertAll<List<Vector2>>(NbrRecoPnt.GetLLPntToV2());

        float maxWidth;
        var center          = LLPntUtil.CenterAndSizeOfLLPoints(LLPnt, out maxWidth);
        var nrmSignal       = LLPntsToSignal(LLPnt, maxWidth, center);

        var segmentation    = new SgSignal<int>();
        int nbRegion        = 0;
        SgRegionMap.ConnexRegions(ref segmentation, ref nbRegion, nrmSignal);

        var regionInfo      = SgRegionMap.AnalyseRegionMap(segmentation);

        // Indices below 2 are never taken as loops. For a 40×40 signal of 1600 cells, indices 0,
        // 39, 1560 and 1599 are the four corners, so a region holding any of them is outside the
        // ink. A hole must also exceed 10 pixels to count.
        for (int regionIdx = 2; regionIdx < regionInfo.Count; regionIdx++)
        {
            var dilated_1 = new SgSignal<int>();
            if (regionIdx != segmentation.Get(0)
             && regionIdx != segmentation.Get(m_imgSize-1)
             && regionIdx != segmentation.Get(segmentation.GetNb() - m_imgSize)
             && regionIdx != segmentation.Get(segmentation.GetNb() - 1)
             && regionInfo[regionIdx].m_Nb > 10)
            {
                NbrRecoStrokeLoop _loop = new NbrRecoStrokeLoop(GetLoopPnts(_LLPnt,center, maxWidth, segmentation, regionInfo[regionIdx].m_ID, out dilated_1));
                loops.Add(_loop);
            }
        }


        for(int idL = 0; idL < loops.Count; idL++)
            loops[idL].ComputeCenter();

        return loops;
    }

    public static SgSignal<float> LLPntsToSignal(List<List<Vector2>> _LLPnt, float _maxWidth, Vector2 _center)
    {
        int hs = m_imgSize >> 1;
        Vector2 halfImg = new Vector2(hs, hs);

        byte eraseVal = (byte)0;

        SgSignal<float> image   = new SgSignal<float>(m_imgSize, m_imgSize);

        image.SetAll( 1 );

        // coef = 800 / (28 · maxWidth), so maxWidth 100 gives about 0.286. GetLoopPnts and
        // DrawLLPntsInSignal recompute the same coef and half-image offset, so points map to the
        // same pixels in all three methods.
        float coef = 20 * m_imgSize / (28 * _maxWidth);
        // Plot the points of each strokes in a image
        for (int idLP = 0; idLP < _LLPnt.Count; idLP++)
        {
            // A one-point stroke draws nothing, since plotting needs a segment.
            List<Vector2> LPnt = _LLPnt[idLP];
            var prevPnt = LLPntUtil.TranslateAndRescaleCoordinateSystem(LPnt[0], _center, halfImg, coef);

            for (int idP = 1; idP < LPnt.Count; idP++)
            {
                var currentPnt = LLPntUtil.TranslateAndRescaleCoordinateSystem(LPnt[idP], _center, halfImg, coef);
                float distPnt = Vector2.Distance(prevPnt, currentPnt);
                // Each segment is stretched past both ends by 1.5 × its length, capped at 2
                // pixels, so neighbouring capsules overlap and no gap leaks between regions. A
                // 1-pixel step extends by 1.5 and a 4-pixel step by 2. Repeated points have a zero
                // direction and add nothing.
                float nbExt = Mathf.Min(1.5f * distPnt, 2);
                var begPnt = prevPnt + (prevPnt - currentPnt).normalized * nbExt;
                var endPnt = currentPnt + (currentPnt - prevPnt).normalized * nbExt;
                image.SetCapsule((P2i)begPnt, (P2i)endPnt, m_thickness, eraseVal);
                prevPnt = currentPnt;
            }
        }
        image.SetBorder(1);

        return image;
    }

    static List<NbrRecoPnt> GetLoopPnts(List<List<NbrRecoPnt>> _LLPnt, Vector2 _center, float _mawWidthOfLLPnt, SgSignal<int> _region, int _regionIdx, out SgSignal<int> _dilated)
    {
        var loopPnts = new List<NbrRecoPnt>();
        var mask = new SgSignal<int>();
        SgCalcul.EqualValue(ref mask, _region, _regionIdx);
        var dilated_1 = new SgSignal<int>();
        // There are 3 dilations in total. The loop runs once (i = 0) for two of them, passing the
        // mask back and forth between buffers, and one more lands in dilated_1. The hole grows by
        // three 8-connected pixels, so it reaches the ink around it.
        int nbDilateX2 = Mathf.FloorToInt(m_thickness) * 2 + 1;
        for (int i = 0; i < nbDilateX2 - 1; i += 2)
        {
            SgMorpho.DilateOnce8C(ref dilated_1, mask);
            SgMorpho.DilateOnce8C(ref mask, dilated_1);
        }
        SgMorpho.DilateOnce8C(ref dilated_1, mask);
        mask = dilated_1;
        _dilated = mask;

        int hs = m_imgSize >> 1;
        Vector2 halfImg = new Vector2(hs, hs);
        float coef = 20 * m_imgSize / (28 * _mawWidthOfLLPnt);
        for (int idLP = 0; idLP < _LLPnt.Count; idLP++)
        {
            List<NbrRecoPnt> LPnt = _LLPnt[idLP];
            for (int idPnt = 0; idPnt < LPnt.Count; idPnt++)
            {
                var pos = (P2i)LLPntUtil.TranslateAndRescaleCoordinateSystem((Vector2)LPnt[idPnt], _center, halfImg, coef);
                // A point is kept when its pixel is in range and inside the grown hole. Points
                // keep their stroke order, with the strokes concatenated.
                if (mask.GetRect2i().Contains(pos)
                && mask.Get(pos) > 0)
                {
                    loopPnts.Add(LPnt[idPnt]);
                }
            }
        }

        return loopPnts;
    }

    public static void DrawLLPntsInSignal(ref SgSignal<int> _Signal, List<NbrRecoPnt> _LLPnt, float _maxWidth, Vector2 _center, int _color)
    {
        // Marks each point's pixel in _Signal with _color, using the same mapping as the other
        // methods.
        int v = m_imgSize >> 1;
        var o = new Vector2(v, v);
        var image = new SgSignal<int>(m_imgSize, m_imgSize);
        image.SetAll((int)1);
        var coef = 20 * m_imgSize / (28 * _maxWidth);
        for (var idLP = 0; idLP < _LLPnt.Count; idLP++)
        {
            _Signal.Set( (P2i)LLPntUtil.TranslateAndRescaleCoordinateSystem(_LLPnt[idLP], _center, o, coef), _color);
        }
    }

    public static void FindAllLoopDisplayer(List<List<Vector2>> _LLPnt, out Texture2D _tex, out Texture2D _segmentationTex)
    {
        List<NbrRecoStrokeLoop> loops = new List<NbrRecoStrokeLoop>();
        var LLPnt = _LLPnt;

        float maxWidth;
        var center = LLPntUtil.CenterAndSizeOfLLPoints(LLPnt, out maxWidth);
        var nrmSignal = LLPntsToSignal(LLPnt, maxWidth, center);

        var colorSignal = new SgSignal<Color>(nrmSignal.GetSize());
        var segmentation = new SgSignal<int>();
        int nbRegion = 0;
        SgRegionMap.ConnexRegions(ref segmentation, ref nbRegion, nrmSignal);
        SgColor.ColorFromRegion(ref colorSignal, segmentation);
        colorSignal = SgTransform.Resize(colorSignal, new P2i(m_displayerSize, m_displayerSize));
        _tex        = new Texture2D(colorSignal.GetWidth(), colorSignal.GetHeight());
        SgColor.TextureFromColor(ref _tex, colorSignal);

        var regionInfo = SgRegionMap.AnalyseRegionMap(segmentation);

        var loopSegmentation = new SgSignal<int>(nrmSignal.GetSize());
        for (int regionIdx = 2; regionIdx < regionInfo.Count; regionIdx++)
        {
            var dilated_1 = new SgSignal<int>();
            // This is the same corner test as in FindAllLoop but without the 10-pixel minimum, so
            // small holes appear here too.
            if (regionIdx != segmentation.Get(0)
             && regionIdx != segmentation.Get(m_imgSize - 1)
             && regionIdx != segmentation.Get(segmentation.GetNb() - m_imgSize)
             && regionIdx != segmentation.Get(segmentation.GetNb() - 1))
            {
                NbrRecoStrokeLoop _loop = new NbrRecoStrokeLoop(GetLoopPnts(_LLPnt.ConvertAll<List<NbrRecoPnt>>(NbrRecoPnt.GetLLV2ToPnt()),center, maxWidth, segmentation, regionInfo[regionIdx].m_ID, out dilated_1));
                loops.Add(_loop);
                // The grown masks of all holes accumulate here to build the second texture.
                SgCalcul.AddEqual(ref loopSegmentation, dilated_1);
            }
        }
        Debug.Log("Found " + regionInfo.Count.ToString() + " regions. And " + loops.Count.ToString() + " loops.");
        foreach (NbrRecoStrokeLoop loop in loops)
        {
            // Each loop's points are painted with a new label past the region count, which gives
            // them their own colour.
            DrawLLPntsInSignal(ref segmentation, loop.m_LPnt, maxWidth, center, ++nbRegion);
        }

        SgColor.ColorFromRegion(ref colorSignal, segmentation);
        colorSignal = SgTransform.Resize(colorSignal, new P2i(m_displayerSize, m_displayerSize));
        _tex        = new Texture2D(colorSignal.GetWidth(), colorSignal.GetHeight());
        SgColor.TextureFromColor(ref _tex, colorSignal);
        var loopSegmentationC = new SgSignal<Color>(loopSegmentation.GetSize());
        SgColor.ColorFromRegion(ref loopSegmentationC, loopSegmentation);
        colorSignal = SgTransform.Resize(loopSegmentationC, new P2i(m_displayerSize, m_displayerSize));
        _segmentationTex = new Texture2D(colorSignal.GetWidth(), colorSignal.GetHeight());
        SgColor.TextureFromColor(ref _segmentationTex, colorSignal);
    }
}
