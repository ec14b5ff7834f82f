/*
 * Moves image data between textures, colour signals and float signals. Each conversion builds a
 * fresh destination sized like its source, while TextureFromColor reuses the texture when its size
 * already matches. Data from GetPixels runs row by row from the bottom row up.
 */
using UnityEngine;

public static class SgColor
{
    public static void ColorFromTexture(ref SgSignal<Color> _Dst, Texture2D _Tex)
    {
        _Dst = new SgSignal<Color>(_Tex.width, _Tex.height, _Tex.GetPixels());
    }

    public static void TextureFromColor(ref Texture2D _Tex, SgSignal<Color> _Src)
    {
        if (_Tex == null || _Tex.width != _Src.GetWidth() || _Tex.height != _Src.GetHeight())
        {
            _Tex = new Texture2D(_Src.GetWidth(), _Src.GetHeight());
        }
        _Tex.SetPixels(_Src.GetData());
        // Apply uploads the new pixels so the texture shows them.
        _Tex.Apply();
    }

    // Value = r*R + g*G + b*B + a*A of each pixel.
    public static void FloatFromColor(ref SgSignal<float> _Dst, SgSignal<Color> _Src, float _R, float _G, float _B, float _A)
    {
        _Dst = new SgSignal<float>(_Src.GetSize());
        for (int i = 0, NbD = _Src.GetNb(); i < NbD; i++)
        {
            Color C = _Src.Get(i);
            _Dst.Set(i, C.r * _R + C.g * _G + C.b * _B + C.a * _A);
        }
    }

    public static void ColorFromFloat(ref SgSignal<Color> _Dst, SgSignal<float> _Src, float _Min, float _Max, Color _ColMin, Color _ColMax)
    {
        _Dst = new SgSignal<Color>(_Src.GetSize());
        for (int i = 0, NbD = _Src.GetNb(); i < NbD; i++)
        {
            // Maps _Min to _ColMin and _Max to _ColMax. Color.Lerp clamps, so out-of-range values
            // take the end colours. With range 0..10, the value 5 gives the midway colour.
            _Dst.Set(i, Color.Lerp(_ColMin, _ColMax, (_Src.Get(i) - _Min) / (_Max - _Min)));
        }
    }

    // Region 0 is black, each other region number gets its own colour.
    public static void ColorFromRegion<T>(ref SgSignal<Color> _Dst, SgSignal<T> _Regions)
    {
        _Dst = new SgSignal<Color>(_Regions.GetSize());
        for (int i = 0, NbD = _Regions.GetNb(); i < NbD; i++)
        {
            // T must convert to an int. ID 1 gives (97,137,183)/255 and ID 2 gives
            // (194,194,206)/255.
            int ID = System.Convert.ToInt32(_Regions.Get(i));
            _Dst.Set(i, ID == 0 ? Color.black : new Color(((ID * 97) % 256) / 255f, ((ID * 57 + 80) % 256) / 255f, ((ID * 23 + 160) % 256) / 255f, 1f));
        }
    }
}
