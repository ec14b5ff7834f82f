/*
 * Static digit helpers: GetColumn gives the index of the highest decimal digit of |Val| (345 gives
 * 2), GetNbFigure gives the digit count, and GetValueOfColumn gives that power of ten.
 */
using UnityEngine;

namespace TalreLin.BigNumbers.Core.Basket
{
    public class BkMathFunc
    {
        public static int GetNbFigure(int Val)
        {
            return GetColumn(Val) + 1;
        }

        public static int GetColumn(int Val)
        {
            if (Val < 0)
                Val = -Val;
            return Mathf.FloorToInt(Mathf.Log10(Val));
        }
        public static int GetValueOfColumn(int Column)
        {
            return Mathf.RoundToInt(Mathf.Pow(10, Column));
        }
    }
}
