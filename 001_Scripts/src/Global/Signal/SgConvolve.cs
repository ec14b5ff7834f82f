/*
 * Blurs a float signal with a normalised Gaussian applied as two one-dimensional passes: rows into
 * a temporary signal, then columns into the result. Samples beyond the edges repeat the nearest
 * border value.
 */
using UnityEngine;

public static class SgConvolve
{
    public static void GaussianFuzz(ref SgSignal<float> _Dst, SgSignal<float> _Src, float _Sigma)
    {
        // Three sigmas cover almost all of the curve. Sigma 1 gives radius 3 and 7 weights.
        int Radius = Mathf.CeilToInt(3 * _Sigma);
        float[] Kernel = new float[2 * Radius + 1];
        float Sum = 0;
        for (int k = -Radius; k <= Radius; k++)
        {
            Kernel[k + Radius] = Mathf.Exp(-k * k / (2 * _Sigma * _Sigma));
            Sum += Kernel[k + Radius];
        }
        // Dividing by the sum makes the weights total 1, so a flat signal stays flat.
        for (int k = 0; k < Kernel.Length; k++)
        {
            Kernel[k] /= Sum;
        }

        int W = _Src.GetWidth();
        int H = _Src.GetHeight();
        SgSignal<float> Horizontal = new SgSignal<float>(W, H);
        for (int y = 0; y < H; y++)
        {
            for (int x = 0; x < W; x++)
            {
                float V = 0;
                for (int k = -Radius; k <= Radius; k++)
                {
                    V += Kernel[k + Radius] * _Src.Get(Mathf.Clamp(x + k, 0, W - 1), y);
                }
                Horizontal.Set(x, y, V);
            }
        }
        _Dst = new SgSignal<float>(W, H);
        for (int y = 0; y < H; y++)
        {
            for (int x = 0; x < W; x++)
            {
                float V = 0;
                for (int k = -Radius; k <= Radius; k++)
                {
                    V += Kernel[k + Radius] * Horizontal.Get(x, Mathf.Clamp(y + k, 0, H - 1));
                }
                _Dst.Set(x, y, V);
            }
        }
    }
}
