/*
 * Builds smooth 2D curves as lists of points spaced roughly a given distance apart. The two-point
 * overload offsets points along a cubic whose end slopes match the start and end tangents,
 * measured relative to the chord. The list overloads chain such segments through every knot,
 * choosing inner tangents with CalcTangent. The simplest overload also derives both end tangents
 * from the first and last three points.
 */
using UnityEngine;
using System.Collections.Generic;
using TalreLin.BigNumbers.Utilities;

namespace TalreLin.BigNumbers.Maths
{
    public class SplineUtil {
        public static List<Vector2> CreateSpline(Vector2 _P0, Vector2 _V0, Vector2 _P1, Vector2 _V1, float _LengthBetweenPoints) {
            List<Vector2> splinePoints = new List<Vector2>();
            splinePoints.Add(_P0);
            Vector2 DP = _P1 - _P0;
            // Curve points are offset along this vector, scaled by the cubic s(t).
            Vector2 DPo = MathUtil.ComputeOrtho(DP);
            float alpha = Mathf.Atan2(DP.y, DP.x); // angle of line
            float beta0 = Mathf.Atan2(_V0.y, _V0.x) - alpha; // angle of start tangent relative to line
            float beta1 = Mathf.Atan2(_V1.y, _V1.x) - alpha; // angle of end tangent relative to line
            
            // Only the tangent of each angle is used. A tangent vector pointing backwards (angle
            // plus 180 degrees) gives the same slope.
            float p0 = Mathf.Tan(beta0);
            float p1 = Mathf.Tan(beta1);
            float p = p0 + p1;
            // For s(t) = p·t³ + q·t² + r·t, these coefficients give s(0) = s(1) = 0, so the curve
            // meets both endpoints. They also give s'(0) = p0 and s'(1) = 3p + 2q + r = p1.
            float q = -2*p0 - p1;
            float r = p0;

            // Number of sub-segments. For example, a chord length of 10 with spacing 3 gives
            // ceil(3.33) = 4, so interior points are at t = 0.25, 0.5 and 0.75, for 5 points
            // including the ends. When P0 equals P1, the count is 0 and only the two endpoints are
            // returned.
            float LengthBetweenPoints = Mathf.Ceil(DP.magnitude / _LengthBetweenPoints);
            if (LengthBetweenPoints > 10000f)
            {
                // Only reports the large count; generation still continues.
                BugFix.Report("SplineUtil#CreateSpline NbPoints > 10000: DP is " + DP + ", P0 is " + _P0 + ", P1 is " + _P1 + " and _LengthBetweenPoints is " + _LengthBetweenPoints);
            }

            for (int i = 1; i < LengthBetweenPoints; i++) {
                // f(x) : get interpolated y value
                float t = i / LengthBetweenPoints;
                float s = p * t * t * t  + q * t * t + r * t;

                Vector2 v;
                v = _P0 + t*(DP) + s*DPo;
                splinePoints.Add(v);
            }

            splinePoints.Add(_P1);
            return splinePoints;
        }

        /// <summary>
        /// Each segment except the last drops its final point, because the next segment starts at
        /// that same knot. The first segment ends with tangent P2 − P0; inner segments use
        /// CalcTangent at both ends. For exactly three points the inner loop does not run, and only
        /// the first and last segments are built.
        /// </summary>
        public static List<Vector2> CreateSpline(List<Vector2> _LPnt, Vector2 _V0, Vector2 _VN, float _LengthBetweenPoints) {
            List<Vector2> splinePoints = new List<Vector2>();

            if (_LPnt.Count > 2) {
                {
                    List<Vector2> seg = CreateSpline(_LPnt[0], _V0, _LPnt[1], _LPnt[2] - _LPnt[0], _LengthBetweenPoints);
                    seg.RemoveAt(seg.Count - 1);
                    splinePoints.AddRange(seg);
                }

                for (int i = 1; i < _LPnt.Count - 2; i++) {
                    Vector2 v0 = CalcTangent(_LPnt[i - 1], _LPnt[i], _LPnt[i + 1]);
                    Vector2 v1 = CalcTangent(_LPnt[i], _LPnt[i + 1], _LPnt[i + 2]);
                    List<Vector2> seg = CreateSpline(_LPnt[i], v0, _LPnt[i + 1], v1, _LengthBetweenPoints);
                    seg.RemoveAt(seg.Count - 1);
                    splinePoints.AddRange(seg);
                }

                int N = _LPnt.Count - 1;
                Vector2 vn = CalcTangent(_LPnt[N - 2], _LPnt[N - 1], _LPnt[N]);
                {
                    List<Vector2> seg = CreateSpline(_LPnt[N - 1], vn, _LPnt[N], _VN, _LengthBetweenPoints);
                    splinePoints.AddRange(seg);
                }
            }

            // With one point, that point alone is returned. With two points, one segment is built
            // from the given end tangents. An empty list returns an empty result.
            if (_LPnt.Count > 0) {
                if (_LPnt.Count == 1) {
                    splinePoints.Add(_LPnt[0]);
                } else if (_LPnt.Count == 2) {
                    splinePoints = CreateSpline(_LPnt[0], _V0, _LPnt[1], _VN, _LengthBetweenPoints);
                }
            }

            return splinePoints;
        }

        /// <summary>
        /// When the arms from P1 to P0 and from P1 to P2 differ by less than 90 degrees (cosine
        /// above cos 90°), it returns a unit vector at the mean of the two arm angles. Otherwise it
        /// returns the chord P2 − P0, which is not normalised.
        /// </summary>
        public static Vector2 CalcTangent(Vector2 _P0, Vector2 _P1, Vector2 _P2) {
            const float B = 90 * Mathf.Deg2Rad;

            float beta0 = Mathf.Atan2(_P0.y - _P1.y, _P0.x - _P1.x);
            float beta2 = Mathf.Atan2(_P2.y - _P1.y, _P2.x - _P1.x);

            float a = Mathf.Cos(B);
            float z = Mathf.Cos(beta2 - beta0);
            bool elbowPassedThrough45DegLine = z > a;
            if (elbowPassedThrough45DegLine) {
                float mid = (beta0 + beta2) / 2;
                return new Vector2(Mathf.Cos(mid), Mathf.Sin(mid));
            } else {
                return (_P2 - _P0);
            }
        }

        public static List<Vector2> CreateSpline(List<Vector2> _LPnt, float _LengthBetweenPoints) {
            List<Vector2> splinePoints;

            if (_LPnt.Count > 2) {
                Vector2 v0 = _LPnt[2] - _LPnt[0];
                float l0 = Mathf.Atan2(v0.y, v0.x);
                Vector2 vStart = _LPnt[1] - _LPnt[0];
                float lStart = Mathf.Atan2(vStart.y, vStart.x);
                // Equals lStart + (lStart − l0)/8: the start direction is pushed one eighth
                // further away from the direction toward P2. For example, lStart = 0.8 and l0 = 0
                // give 0.9 radians.
                float lFirst = (9 * lStart - l0)/8;
                Vector2 _V0 = new Vector2(Mathf.Cos(lFirst), Mathf.Sin(lFirst));

                int N = _LPnt.Count - 1;
                // Built from the last point backwards. Because only the slope of the end tangent
                // is used, the reversed direction does not change the result.
                Vector2 vN = _LPnt[N - 2] - _LPnt[N];
                float lN = Mathf.Atan2(vN.y, vN.x);
                Vector2 vEnd = _LPnt[N - 1] - _LPnt[N];
                float lEnd = Mathf.Atan2(vEnd.y, vEnd.x);
                float lLast = (9 * lEnd - lN)/8;
                Vector2 _VN = new Vector2(Mathf.Cos(lLast), Mathf.Sin(lLast));

                splinePoints = CreateSpline(_LPnt, _V0, _VN, _LengthBetweenPoints);
            } else {
                splinePoints = new List<Vector2>();
                if (_LPnt.Count > 0) {
                    if (_LPnt.Count == 1) {
                        splinePoints.Add(_LPnt[0]);
                    } else if (_LPnt.Count == 2) {
                        // Two points form a single segment with both tangents along the chord.
                        // This makes beta zero at both ends, so every offset is 0 and the points
                        // lie on a straight line.
                        splinePoints = CreateSpline(_LPnt[0], _LPnt[1] - _LPnt[0], _LPnt[1], _LPnt[1] - _LPnt[0], _LengthBetweenPoints);
                    }
                }
            }

            return splinePoints;
        }
    }
}
