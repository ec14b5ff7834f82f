/*
 * Static helpers on Unity Rect values: containment with a margin, distance from a point, union and
 * intersection, an overlap test built from the union, and resizing or recentering. Each method
 * takes its rectangles by value and returns a new result, leaving the inputs unchanged. Widths and
 * heights are assumed non-negative.
 */
using UnityEngine;

namespace TalreLin.BigNumbers.Maths
{
    public class RectUtil
    {
        /// <summary>
        /// Grows the rectangle by _Dist on every side before testing, so the result matches
        /// DistToRect(_R, _Pos) &lt;= _Dist except on the open far edges of Rect.Contains.
        /// </summary>
        public static bool RectContainsPnt(Rect _R, Vector2 _Pos, float _Dist)
        {
            var rct = _R;
            rct.x -= _Dist;
            rct.y -= _Dist;
            rct.width += 2 * _Dist;
            rct.height += 2 * _Dist;
            return rct.Contains(_Pos);
        }

        /// <summary>
        /// Returns the larger of the horizontal and vertical gaps, not the Euclidean distance.
        /// Example: rect (0,0,10,10) and point (13,14) give dx = 3, dy = 4, result 4; any point
        /// inside gives 0.
        /// </summary>
        public static float DistToRect(Rect _R, Vector2 _Pos)
        {
            float dx;
            var xmax = _R.x + _R.width;
            
            if (_Pos.x < _R.x)
            {
                dx = _R.x - _Pos.x;
            }
            else if (_Pos.x > xmax)
            {
                dx = _Pos.x - xmax;
            }
            else
            {   // Point is between east and west lines.
                dx = 0;
            }
            
            float dy;
            var ymax = _R.y + _R.height;
            if (_Pos.y < _R.y)
            {
                dy = _R.y - _Pos.y;
            }
            else if (_Pos.y > ymax)
            {
                dy = _Pos.y - ymax;
            }
            else
            {   // Point is between north and south lines.
                dy = 0;
            }
            return Mathf.Max(dx, dy);
        }

        /// <summary>
        /// Smallest rectangle holding both rectangles.
        /// </summary>
        public static Rect Union(Rect _R1, Rect _R2)
        {
            Rect Res = new Rect();

            Res.x = Mathf.Min(_R1.x, _R2.x);
            Res.y = Mathf.Min(_R1.y, _R2.y);
            Res.width = Mathf.Max(_R1.x + _R1.width, _R2.x + _R2.width) - Res.x;
            Res.height = Mathf.Max(_R1.y + _R1.height, _R2.y + _R2.height) - Res.y;

            return Res;
        }
        
        /// <summary>
        /// When the rectangles are disjoint, width or height is clamped to 0, but x and y stay at
        /// the larger of the two minimums.
        /// </summary>
        public static Rect Intersection(Rect _R1, Rect _R2)
        {
            Rect Res = new Rect();

            Res.x = Mathf.Max(_R1.x, _R2.x);
            Res.y = Mathf.Max(_R1.y, _R2.y);
            Res.width = Mathf.Min(_R1.x + _R1.width, _R2.x + _R2.width) - Res.x;
            Res.height = Mathf.Min(_R1.y + _R1.height, _R2.y + _R2.height) - Res.y;
            Res.width = Mathf.Max (0.0f, Res.width);
            Res.height = Mathf.Max(0.0f, Res.height);
            return Res;
        }

        /// <summary>
        /// Overlap holds when the summed sizes exceed the union's size on both axes. Example:
        /// widths 4 at x = 0 and x = 4 give union 8 and total 8, so touching edges count as not
        /// crossing.
        /// </summary>
        public static bool RctCrossRct(Rect _rct1, Rect _rct2)
        {
            Rect rUnion = Union(_rct1, _rct2);
            float totalWidth = _rct1.width + _rct2.width;
            float totalHeight = _rct1.height + _rct2.height;
            return (totalWidth > rUnion.width) && (totalHeight > rUnion.height);
        }
        
        /// <summary>
        /// Scales about the center. Example: x = 0, width 10, factor 0.5 gives width 5 and x = 2.5.
        /// </summary>
        public static Rect ZoomRect(Rect _Src, float _Fact)
        {
            Rect Res = _Src;

            Res.width *= _Fact;
            Res.height *= _Fact;

            Res.x += (_Src.width - Res.width) / 2.0f;
            Res.y += (_Src.height - Res.height) / 2.0f;

            return Res;
        }

        public static Rect ZoomRect(Rect _Src, float _FactW, float _FactH)
        {
            Rect Res = _Src;

            Res.width *= _FactW;
            Res.height *= _FactH;

            Res.x += (_Src.width - Res.width) / 2.0f;
            Res.y += (_Src.height - Res.height) / 2.0f;

            return Res;
        }

        /// <summary>
        /// A negative _Dist shrinks the rectangle, and width can then go below zero.
        /// </summary>
        public static Rect ExpandRect(Rect _Src, float _Dist)
        {
            Rect Res = _Src;

            Res.width += 2.0f * _Dist;
            Res.height += 2.0f * _Dist;

            Res.x -= _Dist;
            Res.y -= _Dist;

            return Res;
        }

        /// <summary>
        /// Keeps the size and moves the rectangle so its center lands on _Center.
        /// </summary>
        public static Rect SyncRectCenter(Rect _ToSync, Vector2 _Center)
        {
            Rect Res = _ToSync;

            Res.x = _Center.x - _ToSync.width / 2.0f;
            Res.y = _Center.y - _ToSync.height / 2.0f;

            return Res;
        }
        
        public static Vector2 GetPosFromRect(Rect _rct)
        {
            return new Vector2(_rct.x, _rct.y);
        }

        public static Vector2 GetSizeFromRect(Rect _rct)
        {
            return new Vector2(_rct.width, _rct.height);
        }
    }
}
