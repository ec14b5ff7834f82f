/// <summary>
/// Per-element int signal arithmetic: EqualValue builds a new 0/1 mask of matching elements, and
/// AddEqual accumulates a source into the destination in place, indexing the source up to the
/// destination's count.
/// </summary>
public static class SgCalcul
{
    public static void EqualValue(ref SgSignal<int> _Dst, SgSignal<int> _Src, int _Value)
    {
        _Dst = new SgSignal<int>(_Src.GetSize());
        for (int i = 0, NbD = _Src.GetNb(); i < NbD; i++)
        {
            _Dst.Set(i, _Src.Get(i) == _Value ? 1 : 0);
        }
    }

    public static void AddEqual(ref SgSignal<int> _Dst, SgSignal<int> _Src)
    {
        for (int i = 0, NbD = _Dst.GetNb(); i < NbD; i++)
        {
            _Dst.Set(i, _Dst.Get(i) + _Src.Get(i));
        }
    }
}
