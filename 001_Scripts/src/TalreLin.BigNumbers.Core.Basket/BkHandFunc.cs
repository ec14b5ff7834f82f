/*
 * Static layout helpers that give item i of NbTot an offset from a centre point, either in fixed
 * patterns or on circles; BkHand uses PosInDice to arrange the items it holds. They keep no state,
 * though some layouts change with Time.time.
 */
namespace TalreLin.BigNumbers.Core.Basket
{
    using TalreLin.BigNumbers.Maths;
    using UnityEngine;

    public class BkHandFunc
    {
        /// <summary>
        /// Spiral offset: i = 0 is the centre, and item i sits at angle i * 0.618 turns with radius
        /// Diameter / 2 * (1 + sqrt(i) / 10). For example, i = 4 gives a radius of 0.6 * Diameter
        /// and z = 0.4 * Diameter.
        /// </summary>
        public static Vector3 PosInFibonacciCluster(int i, float Diameter)
        {
            Vector3 l = Vector3.zero;

            if (i > 0)
            {
                float angle = i * Mathf.PI * 2 * 0.618f;
                l.x = Mathf.Cos(angle) * Diameter * 0.50f * (1 + Mathf.Sqrt(i) / 10f);
                l.y = Mathf.Sin(angle) * Diameter * 0.50f * (1 + Mathf.Sqrt(i) / 10f);
                l.z = Diameter * 0.1f * i;
            }
            return l;
        }

        /// <summary>
        /// Nested pattern offsets for counts 2 to 10; counts above 10 stay at the planar centre,
        /// and NbTot &lt;= 1 returns a fixed depth.
        /// </summary>
        public static Vector3 PosInFractal(int i, int NbTot, float Radius)
        {
            Vector3 v = Vector3.zero;
         
            if (NbTot <= 1)
            {
                return new Vector3(0, 0, -2.1f);
            }
            if (NbTot == 2)
            {
                v = new Vector3(Radius * (i - 0.5f) * 2, 0, 0);
            }
            // A regular polygon starting at the top, e.g. 3 items at 90, 210 and 330 degrees.
            if (NbTot == 3 || NbTot == 5 || NbTot == 6 || NbTot == 7)
            {
                float x = Mathf.Cos((i * 2 * Mathf.PI) / NbTot + Mathf.PI * 0.5f);
                float y = Mathf.Sin((i * 2 * Mathf.PI) / NbTot + Mathf.PI * 0.5f);
                v = new Vector3(Radius * x, Radius * y, 0);
            }
            if (NbTot == 4)
            {
                Vector3 p1 = PosInFractal(i / 2, 2, Radius);
                Vector3 v1 = PosInFractal(i % 2, 2, Radius);
                v = p1 + (Vector3)MathUtil.ComputePerpendicular(v1);
            }
            // Runs after the polygon block and overrides it for 6: two triangles of radius Radius
            // / 3 around x = -Radius and x = +Radius.
            if (NbTot == 6)
            {
                Vector3 p = PosInFractal(i / 3, 2, Radius);
                float base_angle = (i < 3) ? Mathf.PI : 0;
                float fin_angle = base_angle + (((i % 3) * 2 * Mathf.PI) / 3);
                var xx = Mathf.Cos(fin_angle);
                var yy = Mathf.Sin(fin_angle);
                var pp = new Vector3(Radius * 0.33f * xx, Radius * 0.33f * yy, 0);
                v = p + pp;
            }
            if (NbTot == 8)
            {
                Vector3 p1 = PosInFractal(i / 4, 2, Radius);
                Vector3 v1 = PosInFractal((i / 2) % 2, 2, Radius);
                Vector3 p1v1 = p1 + (Vector3)MathUtil.ComputePerpendicular(v1);
                Vector3 x = PosInFractal(i % 2, 2, Radius / 3);
                x = (Vector3)MathUtil.Rotate(x, (Mathf.Atan2(p1v1.y, p1v1.x)));
                v = p1v1 + x;
            }
            // Three small triangles of radius Radius / 3 at the corners of a large triangle.
            if (NbTot == 9)
            {
                Vector3 p1 = PosInFractal(i / 3, 3, Radius);
                Vector3 v1 = PosInFractal(i % 3, 3, Radius / 3);
                v = p1 + v1;
            }
            // A pentagon of radius Radius for i < 5 and 4/3 Radius for the rest, rotated by an
            // angle that grows with Time.time.
            if (NbTot == 10)
            {
                v = PosInFractal(i % 5, 5, Radius + i / 5 * Radius / 3);
                v = (Vector3)MathUtil.Rotate(v, Time.time * Mathf.PI);
            }

            // Depth grows with planar distance, e.g. an item at distance Radius gets z = -3.1.
            v.z = -2.1f - ((Vector2)v).magnitude / Radius;

            return v;
        }

        /// <summary>
        /// Nine positions on a circle, starting at the top and stepping 40 degrees each; i &gt;= 9
        /// returns the centre, and the result depends only on i.
        /// </summary>
        public static Vector2 PosInWheel(int i, int NbTot, float Radius)
        {
            if (i >= 9)
            {
                return new Vector2(0, 0);
            }
            float x = Mathf.PI * (0.5f - (2 * i / 9f));
            return new Vector2(Mathf.Cos(x) * Radius, Mathf.Sin(x) * Radius);
        }

        /// <summary>
        /// Dice-face offsets. Odd counts up to 9 put item 0 in the centre and lay out the rest as
        /// the next lower even count: NbTot = 5, i = 3 uses index 2 of the 4-layout, giving
        /// (Radius, -Radius). The z values set here are lost in the Vector2 result.
        /// </summary>
        public static Vector2 PosInDice(int i, int NbTot, float Radius)
        {
            Vector3 v = new Vector3(0, 0, -4.1f);

            if (NbTot <= 1)
            {
                return v;
            }
            if (NbTot == 3 || NbTot == 5 || NbTot == 7 || NbTot == 9)
            {
                if (i == 0) return v;
                return PosInDice(i - 1, NbTot - 1, Radius);
            }
            if (NbTot == 2)
            {
                // Two items on a diagonal, at (-Radius, -Radius) and (Radius, Radius).
                v = new Vector3(Radius * ((i - 0.5f) * 2), Radius * ((i - 0.5f) * 2), v.z);
            }
            if (NbTot == 4)
            {
                float x = ((i / 2) - 0.5f) * 2;
                float y = ((i % 2) - 0.5f) * 2;
                v = new Vector3(Radius * x, Radius * y, v.z);
            }
            if (NbTot == 6)
            {
                // Two columns at x = -Radius and x = +Radius, with rows at y = -Radius, 0 and
                // Radius.
                float x = ((i / 3) - 0.5f) * 2;
                float y = ((i % 3) - 1f);
                v = new Vector3(Radius * x, Radius * y, v.z);
            }
            if (NbTot == 8)
            {
                // Two items on the vertical axis, and the other six in the 6-layout.
                if (i < 2) return new Vector3(0, Radius * ((i - 0.5f) * 2), v.z);
                return PosInDice(i - 2, 6, Radius);
            }
            // Ten or more: item 0 in the centre, and the rest evenly on a circle starting at the
            // top, rotated by an angle that grows with Time.time.
            if (NbTot >= 10)
            {
                if (i == 0) return v;
                var x = Mathf.Cos(((i - 1) * 2 * Mathf.PI) / (NbTot - 1) + Mathf.PI * 0.5f);
                var y = Mathf.Sin(((i - 1) * 2 * Mathf.PI) / (NbTot - 1) + Mathf.PI * 0.5f);
                var p = new Vector3(Radius * x, Radius * y, 0);
                p = (Vector3)MathUtil.Rotate(p, -Time.time * Mathf.PI);
                p.z = v.z;
                return p;
            }

            return v;
        }
    }
}
