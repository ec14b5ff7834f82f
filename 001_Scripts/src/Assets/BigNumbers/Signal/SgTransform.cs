/*
 * Resizes a signal by nearest-neighbour sampling, with one overload for float signals and one
 * generic overload that share the same body. The step is (old size − 1) / (new size − 1), so the
 * first and last rows and columns of the source map onto those of the result.
 */
using UnityEngine;
public class SgTransform
{
    #region Resize
    public static SgSignal<float> Resize (SgSignal<float> _Src, P2i _newSize)
    {
        SgSignal<float> Res = new SgSignal<float>(_newSize.x, _newSize.y);
        int newWidth = Res.GetWidth();
        int newHeight = Res.GetHeight();

        // For example, shrinking width 5 to 3 gives Fx = 2, so result columns 0, 1 and 2 sample
        // source columns 0, 2 and 4. A new size of 1 divides by zero here.
        float Fx = ((float)(_Src.GetWidth() - 1)) / ((float)(newWidth - 1));
        float Fy = ((float)(_Src.GetHeight() - 1)) / ((float)(newHeight - 1));
        for (int y = 0; y < newHeight; y++)
        {
            for (int x = 0; x < newWidth; x++)
            {
                // Rounding picks the nearest source cell; no values are blended.
                int xSrc = Mathf.RoundToInt (x * Fx);
                int ySrc = Mathf.RoundToInt (y * Fy);
                Res.Set(x, y, _Src.Get(xSrc, ySrc));
            }
        }
        return Res;
    }

    public static SgSignal<T> Resize<T>(SgSignal<T> _Src, P2i _newSize)
    {
        SgSignal<T> Res = new SgSignal<T>(_newSize.x, _newSize.y);
        int newWidth = Res.GetWidth();
        int newHeight = Res.GetHeight();

        float Fx = ((float)(_Src.GetWidth() - 1)) / ((float)(newWidth - 1));
        float Fy = ((float)(_Src.GetHeight() - 1)) / ((float)(newHeight - 1));
        for (int y = 0; y < newHeight; y++)
        {
            for (int x = 0; x < newWidth; x++)
            {
                int xSrc = Mathf.RoundToInt(x * Fx);
                int ySrc = Mathf.RoundToInt(y * Fy);
                Res.Set(x, y, _Src.Get(xSrc, ySrc));
            }
        }
        return Res;
    }

    #endregion
}
