using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.BigNumbers.Maths
{
    public class MathUtil
    {
        public static float AsPercent(float _Val)
        {
            return Within(_Val, 0.0f, 1.0f);
        }

        public static float Within(float _Val, float _Min, float _Max)
        {
            if (_Val <= _Min) _Val = _Min;
            if (_Val >= _Max) _Val = _Max;
            return _Val;
        }

        public static int Within(int _Val, int _Min, int _Max)
        {
            if (_Val <= _Min) _Val = _Min;
            if (_Val >= _Max) _Val = _Max;
            return _Val;
        }

        public static float GetAngle(Vector2 _vec1, Vector2 _vec2, bool _degreeResult = true)
        {
            float angle = Mathf.Atan2(_vec1.x * _vec2.y - _vec1.y * _vec2.x, _vec1.x * _vec2.x + _vec1.y * _vec2.y);

            if(_degreeResult == false)
                return angle;

            return angle * 180.0f / (float)System.Math.PI;
        }

        public static Vector2 ComputeOrtho(Vector2 _V0)
        {
            return new Vector2(-_V0.y, _V0.x);
        }

        /// <summary>
        /// Computes the distance between a point and a line (not a segment)
        /// </summary>
        /// <returns>the distance</returns>
        /// <param name="P">P.</param>
        /// <param name="L1">L 1.</param>
        /// <param name="L2">L2.</param>
        public static float DistPntLine(Vector2 _P, Vector2 _L1, Vector2 _L2)
        {
            Vector2 L = _L2 - _L1;
            Vector2 W = _P - _L1;
            return Mathf.Abs((L.x * W.y - L.y * W.x) / L.magnitude);
        }	

        /// <summary>
        /// Retourne la distance entre un point et un segment
        /// </summary>
        public static float DistPntSegment(Vector2 _P, Vector2 _L1, Vector2 _L2)
        {
            if (_L1 == _L2) return Vector2.Distance(_P, _L1);
            if (PntIsInsideSegmentSector(_P, _L1, _L2))
                return DistPntLine(_P, _L1, _L2);
            float l = Vector2.Distance(_P, _L1);
            float j = Vector2.Distance(_P, _L2);
            return Mathf.Min (l, j);
        }

        /// <summary>
        /// Return true if the pnt _P is in the segment's section drawn by points _P1 and _P2 (i.e. inside the rect of width _P1_P2)
        /// </summary>
        public static bool PntIsInsideSegmentSector(Vector2 _P, Vector2 _P1, Vector2 _P2)
        {
            float fDotProd1 = Vector2.Dot(_P - _P1, _P2 - _P1);
            float fDotProd2 = Vector2.Dot(_P - _P2, _P1 - _P2);
            return fDotProd1 >= 0.0f && fDotProd2 >= 0.0f;
        }

        public static bool IsASegment(List<Vector2> _Lv, int _indexS = 0, int _indexE = -1)
        {
            if (_indexE == -1)
                _indexE = _Lv.Count;
            
            Vector2 V1 = Vector2.zero;
            Vector2 V0 = new Vector2(_Lv[_indexS].x * 2.0f - 0.0f - (float)_Lv[_indexS].x, _Lv[_indexS].y * 2.0f - 0.0f - (float)_Lv[_indexS].y);
            float angle0 = -1.0f;
            for (int i = _indexS + 1; i < _indexE - 1; ++i)
            {
                V1 = new Vector2((float)_Lv[i].x - (float)_Lv[_indexS].x, (float)_Lv[i].y - (float)_Lv[_indexS].y);

                if (angle0 == -1)
                {
                    V0 = V1;
                    angle0 = Vector2.Angle(V1, V0);
                }

                var angle1 = Vector2.Angle(V1, V0);

                float DA = Mathf.Abs(Mathf.DeltaAngle(angle0, angle1));

                if (DA > 10.0f)
                    return false;

            }
            return true;
        }

        // Produit vectoriel dans le plan z = 0
        public static float VectorProduct(Vector2 p1, Vector2 p2)
        {
            return p1.x * p2.y - p2.x * p1.y;
        }

        /// <summary>
        /// Return true if the point is "within" the angle created by vectors v1 and v2 with origin sommit;
        /// More precisely it will crate two new vectors with origin sommit:
        /// - The first one is in the middle of the angle and named middle
        /// - The second one is perpendicular to middle and crossing sommt
        /// The position of pt is dependant on the test of position for middle and perp
        ///     middle position = pt is on the same side as v2 compared to v1
        ///     perp position = pt is on the same side as middle compared to sommit
        /// </summary>
        /// <param name="_pt">The test point</param>
        /// <param name="_sommit">The origin of vectors v1 and v2</param>
        /// <param name="_v1">The first segment</param>
        /// <param name="_v2">The second segment</param>
        /// <returns>true if _pt is inside the angle formed by v1 and v2</returns>
        public static bool PntIsInsideAngle(Vector2 _pt, Vector2 _sommit, Vector2 _v1, Vector2 _v2)
        {
            // Test sur la position relative
            float sign1 = VectorProduct(_pt - _sommit, _v1 - _sommit);
            float sign2 = VectorProduct(_v2 - _sommit, _pt - _sommit);
            bool relativePosition = (Mathf.Sign(sign1) == Mathf.Sign(sign2));

            // Test de sécurité sur l"angle obtus
            bool absolutePosition = (Vector2.Dot(_pt - _sommit, (_v1 + _v2) / 2 - _sommit) >= 0.0f);

            return relativePosition && absolutePosition;
        }

        /// <summary>
        /// Return true if the point is "within" the triangle created by points v1, v2 and v3
        /// More precisely it will test with PntIsInsideAngle each segment and the opposite point into different cases
        /// </summary>
        /// <param name="pt">The test point</param>
        /// <param name="v1">The first triangle point</param>
        /// <param name="v2">The second triangle point</param>
        /// <param name="v3">The third triangle point</param>
        public static bool PntIsInsideTriangle(Vector2 pt, Vector2 v1, Vector2 v2, Vector2 v3)
        {
            // Test sur la position relative

            float s0 = VectorProduct(pt - v1, v2 - v1);

            if (s0 == 0.0f)
                return PntIsInsideSegmentSector(pt, v1, v2);

            bool sign1 = (VectorProduct(pt - v2, v3 - v2) * s0) >= 0.0f;
            bool sign2 = (VectorProduct(pt - v3, v1 - v3) * s0) >= 0.0f;

            return (sign1 && sign2);
        }

        public static bool PntIsInsideConvexPolygon(Vector2 pt, List<Vector2>_LP)
        {
            for (int i = 2; i < _LP.Count; i++)
                if (PntIsInsideTriangle(pt, _LP[0], _LP[i - 1], _LP[i]))
                    return true;

            return false;
        }

        public static Vector2 GetAverage(List<Vector2> _lPnt, int _indexS, int _indexE)
        {
            Vector2 fRes = Vector2.zero;
            int count = 0;
            for (int i = Mathf.Min(Mathf.Max(0, _indexS), _lPnt.Count - 1);
                i < _lPnt.Count && i <= _indexE; ++i)
            {
                fRes += _lPnt[i];
                count++;
            }
            if (count == 0)
                return fRes;
            return fRes / (float)count;
        }
        
        public static Vector2 ComputeGravityCenter(List<Vector2> _LPnt)
        {
            Vector2 fRes = new Vector2();
            if (_LPnt.Count == 0)
                return fRes;
            
            for (int i = 0; i < _LPnt.Count; ++i)
            {
                fRes.x += _LPnt[i].x;
                fRes.y += _LPnt[i].y;
            }
            
            fRes /= (float)_LPnt.Count;
            
            return fRes;
        }

        public static float GetLength(List<Vector2> _LPnt)
        {
            float fRes = 0.0f;
            for (int i = 1; i < _LPnt.Count; ++i)
            {
                float dtmp = Vector2.Distance(_LPnt[i - 1], _LPnt[i]);
                fRes += dtmp;
            }
            return fRes;
        }
        
        public static bool AreTwoVectorAtSamePlace(Vector2 _P11, Vector2 _P12, Vector2 _P21, Vector2 _P22)
        {
            return ((EqualUtil.AreSamePoint(_P11, _P21) && EqualUtil.AreSamePoint(_P12, _P22))
                || (EqualUtil.AreSamePoint(_P11, _P22) && EqualUtil.AreSamePoint(_P12, _P21)));
        }

        public static bool AreParallel(Vector2 _P1, Vector2 _P2, float _RadianEpsilon = 0.001f)
        {
            float theta_v = Mathf.Atan2(_P1.y, _P1.x);
            float tehta_w = Mathf.Atan2(_P2.y, _P2.x);
            float diff = Mathf.Abs(theta_v - tehta_w);
            diff = Mathf.Repeat(diff, Mathf.PI);
            return (diff < _RadianEpsilon || Mathf.Abs(diff - Mathf.PI) < _RadianEpsilon);
        }

        public static bool AreLinesParallel(Vector2 _P11, Vector2 _P12, Vector2 _P21, Vector2 _P22, float _LengthEpsilon = 0.001f)
        {
            Vector2 fDir1 = (_P12 - _P11).normalized;
            Vector2 fDir2 = (_P21 - _P22).normalized;

            return (Mathf.Abs(fDir1.x - fDir2.x) < _LengthEpsilon && Mathf.Abs(fDir1.y - fDir2.y) < _LengthEpsilon)
                || (Mathf.Abs(fDir1.x + fDir2.x) < _LengthEpsilon && Mathf.Abs(fDir1.y + fDir2.y) < _LengthEpsilon);
        }

        public static bool AreLinesSame(Vector2 _P11, Vector2 _P12, Vector2 _P21, Vector2 _P22)
        {
            if (AreLinesParallel(_P11, _P12, _P21, _P22) == false)
                return false;

            if (AreLinesParallel(_P11, _P12, _P11, _P22) == false)
                return false;

            return true;
        }

        public static Vector2 ComputeMiddle(Vector2 _P1, Vector2 _P2)
        {
            return (_P1 + _P2) * 0.5f;
        }

        public static Vector2 ComputePerpendicular(Vector2 _V)
        {
            return new Vector2(_V.y, -_V.x);
        }

        public static Vector2 Rotate(Vector2 _V, float _AlphaRad)
        {
            float cosa = Mathf.Cos(_AlphaRad);
            float sina = Mathf.Sin(_AlphaRad);
            return new Vector2((cosa * _V.x + sina * _V.y), (cosa * _V.y - sina * _V.x));
        }

        /// <summary>
        /// Retourne le vecteur perpendiculaire à la droite (_P1, _P2)
        /// </summary>
        public static Vector2 ComputePerpendicular(Vector2 _P1, Vector2 _P2)
        {
            Vector2 tmp = _P2 - _P1;
            return new Vector2(tmp.y, -tmp.x);
        }

        public static void ComputeMediatrice(ref Vector2 _Dst1, ref Vector2 _Dst2, Vector2 _P1, Vector2 _P2)
        {
            Vector2 mid = ComputeMiddle(_P1, _P2);
            Vector2 perp = ComputePerpendicular(_P1, _P2);
            _Dst1 = mid - perp * 0.5f;
            _Dst2 = mid + perp * 0.5f;
        }

        /// <summary>
        /// Calcule le point d'intersection entre (P11,P12) & (P21, P22)
        /// returns false if lines is parallel
        /// le resultat est contenu dans _Dst
        /// </summary>
        public static bool IntersectLineLine(ref Vector2 _Dst, Vector2 P11, Vector2 P12, Vector2 P21, Vector2 P22)
        {
            Vector2 va = (P12 - P11);
            Vector2 vb = (P22 - P21);

            float denom = vb.x * va.y - vb.y * va.x;
            if (Mathf.Abs(denom) < 0.001f)
            {
                return false;
            }

            float numer = ((P11.x - P21.x) * va.y - (P11.y - P21.y) * va.x);
            float mu = numer / denom;
            _Dst.x = P21.x + (mu * vb.x);
            _Dst.y = P21.y + (mu * vb.y);
            return true;
        }

        /// <summary>
        /// Calcule le point d'intersection entre (P11,P12) & (P21, P22)
        /// returns false if lines is parallel or intersection is outside of (P11, P12)
        /// le resultat est contenu dans _Dst si l'intersection est dans le premier segment
        /// </summary>
        public static bool IntersectSegmentLine(ref Vector2 _Dst, Vector2 P11, Vector2 P12, Vector2 P21, Vector2 P22)
        {
            return IntersectLineLine(ref _Dst, P11, P12, P21, P22) && PntIsInsideSegmentSector(_Dst, P11, P12);
        }

        /// <summary>
        /// Calcule le point d'intersection entre (P11,P12) & (P21, P22)
        /// returns false if lines is parallel or intersection is outside of (P11, P12) or (P21, P22)
        /// le resultat est contenu dans _Dst si l'intersection est dans le premier segment
        /// </summary>
        public static bool IntersectSegmentSegment(ref Vector2 _Dst, Vector2 P11, Vector2 P12, Vector2 P21, Vector2 P22)
        {
            return IntersectLineLine(ref _Dst, P11, P12, P21, P22) && PntIsInsideSegmentSector(_Dst, P11, P12) && PntIsInsideSegmentSector(_Dst, P21, P22);
        }

        public static bool PntIsInsideHalfLineSector(Vector2 _P, Vector2 _P1, Vector2 _P2)
        {
            float fDotProd1 = Vector2.Dot(_P - _P1, _P2 - _P1);
            return fDotProd1 >= 0.0f;
        }

        public static Vector2 PntProjectedOnLine(Vector2 _Src, Vector2 _P1, Vector2 _P2)
        {
            float fDist = Vector2.Distance(_P2, _P1);
            if (fDist == 0.0f)
                Debug.Log("Line is defined by two same points in PntProjectedOnLine");

            float fDotProd1 = Vector2.Dot(_Src - _P1, _P2 - _P1);

            return _P1 + (_P2 - _P1) * fDotProd1 / fDist / fDist;
        }

        public static Vector2 PntProjectedOnSegment(Vector2 _SourcePos, Vector2 _P1, Vector2 _P2)
        {
            Vector2 fRes = PntProjectedOnLine(_SourcePos, _P1, _P2);

            float fDotProd1 = Vector2.Dot(fRes - _P1, _P2 - _P1);
            if (fDotProd1 < 0.0f)
                return _P1;

            float fDotProd2 = Vector2.Dot(fRes - _P2, _P1 - _P2);
            if (fDotProd2 < 0.0f)
                return _P2;

            return fRes;
        }

        /// <summary>
        /// Returns the number of intersections : 0, 1 or 2 elements in _Dst1 & _Dst2
        /// </summary>
        /// <returns>0, 1 or 2</returns>
        /// <param name="_Dst1">_Dst1.</param>
        /// <param name="_Dst2">_Dst2.</param>
        /// <param name="_P1">_P1.</param>
        /// <param name="_P2">_P2.</param>
        /// <param name="_Center">_Center.</param>
        /// <param name="_Radius">_Radius.</param>
        public static int IntersectLineCircle(ref Vector2 _Dst1, ref Vector2 _Dst2, Vector2 _P1,
                                                    Vector2 _P2, Vector2 _Center, float _Radius)
        {
            Vector2 fProj = PntProjectedOnLine(_Center, _P1, _P2);
            Vector2 fSub = fProj - _Center;

            float fd = fSub.sqrMagnitude;
            if (fd > _Radius * _Radius)
                return 0;

            if (fd == _Radius * _Radius)
            {
                _Dst1 = fProj;
                return 1;
            }

            Vector2 fDir = _P2 - _P1;
            Vector2 fNDir = fDir / fDir.magnitude;

            float rd = Mathf.Sqrt(_Radius * _Radius - fd);

            _Dst1 = fProj + fNDir * rd;
            _Dst2 = fProj - fNDir * rd;

            return 2;
        }

        /// <summary>
        /// Returns the number of intersections : 0, 1 or 2 elements in _Dst1 & _Dst2
        /// </summary>
        /// <returns>0, 1 or 2</returns>
        /// <param name="_Dst1">_Dst1.</param>
        /// <param name="_Dst2">_Dst2.</param>
        /// <param name="_Center1">_Center.</param>
        /// <param name="_Radius1">_Radius.</param>
        /// <param name="_Center2">_Center2.</param>
        /// <param name="_Radius2">_Radius2.</param>
        public static int IntersectCircleCircle(ref Vector2 _Dst1, ref Vector2 _Dst2, Vector2 _Center1, float _Radius1,
                                                    Vector2 _Center2, float _Radius2)
        {
            float dC = (_Center1 - _Center2).sqrMagnitude;
            if (dC <= 0.001f)
                return 0;
            float db = Mathf.Sqrt(dC);
            /* outside cases */
            if (db > _Radius1 + _Radius2)
                return 0;

            if (db == _Radius1 + _Radius2)
            {
                _Dst1 = _Center1 + (_Center2 - _Center1) * _Radius1 / db;
                return 1;
            }


            /* inside cases */
            if ((db + _Radius1 < _Radius2) || (db + _Radius2 < _Radius1))
                return 0;

            if (db + _Radius1 == _Radius2)
            {
                _Dst1 = _Center1 + (_Center2 - _Center1) * (-_Radius1) / db;
                return 1;
            }

            if (db + _Radius2 == _Radius1)
            {
                _Dst1 = _Center2 + (_Center1 - _Center2) * (-_Radius2) / db;
                return 1;
            }

            /* Regular cases */
            Vector2 d2 = (_Center2 - _Center1) / db;
            float a = (_Radius1 * _Radius1 - _Radius2 * _Radius2 + dC) / (2 * db);
            Vector2 P = _Center1 + a * d2;
            Vector2 d3N = new Vector2(d2.y, -d2.x);
            float h = Mathf.Sqrt(_Radius1 * _Radius1 - a * a);

            _Dst1 = P + d3N * h;
            _Dst2 = P - d3N * h;

            return 2;
        }

        /// <summary>
        /// Return true if segment If defined by _P1 and _P2 is on the circle if center _Center and radius _Radius
        /// </summary>
        public static bool IsSegmentOnCircle(Vector2 _Center, float _Radius, Vector2 _P1, Vector2 _P2)
        {
            if (EqualUtil.AreSamePoint(_Center, _P1) || EqualUtil.AreSamePoint(_Center, _P2))
                return EqualUtil.AreSameLength(_Radius, (_P2 - _P1).magnitude);

            return false;
        }

        public static float GetTriSurface(Vector2 _P1, Vector2 _P2, Vector2 _P3)
        {
            float fRes = 0.0f;
            Vector2 PTmp = MathUtil.PntProjectedOnLine(_P1, _P2, _P3);
            fRes = Vector2.Distance(_P1, PTmp);
            return Vector2.Distance(_P2, _P3) * fRes / 2.0f;
        }

        /// <summary>
        /// Find the center and the radius of a triangle (a,b,c) smallest inscribed circle
        /// </summary>
        public static void CalculTriCercleInscrit(Vector2 _P1, Vector2 _P2, Vector2 _P3,
                                                        out Vector2 _center, out float _radius)
        {
            float fSurf = GetTriSurface(_P1, _P2, _P3);

            float fPeri = Vector2.Distance(_P1, _P2) + Vector2.Distance(_P2, _P3) + Vector2.Distance(_P1, _P3);

            Vector2 fDir31 = (_P3 - _P1).normalized;
            Vector2 fDir21 = (_P2 - _P1).normalized;

            Vector2 P = _P1 + (fDir31 + fDir21)
                * Mathf.Max(Vector2.Distance(_P1, _P2), Vector2.Distance(_P1, _P3));

            Vector2 fDir32 = (_P2 - _P3).normalized;
            Vector2 fDir12 = (_P1 - _P3).normalized;

            Vector2 Q = _P3 + (fDir32 + fDir12)
                * Mathf.Max(Vector2.Distance(_P3, _P2), Vector2.Distance(_P1, _P3));

            Vector2 R = Vector2.zero;
            IntersectSegmentSegment(ref R, _P1, P, _P3, Q);

            _center = R;
            _radius = 2.0f * fSurf / fPeri;
        }

        public static int[] GetArrayFromNumber(int n)
        {
            var number_of_digits = (int) Mathf.Floor (Mathf.Log10(Mathf.Max(1, Mathf.Abs(n)))) + 1;
            var result = new int[number_of_digits];
            for (int i = 0; i < number_of_digits; ++i)
            {
                result [i] = (int)(n / Mathf.Pow(10, i)) % 10;
            }
            return result;
        }

        public static bool RectIntersectRect(
            Vector2 _center1,
            Vector2 _size1,
            float _angle1,
            Vector2 _center2,
            Vector2 _size2,
            float _angle2)
        {
            OBB2D a = new OBB2D(_center1, _size1.x, _size1.y, _angle1);
            OBB2D b = new OBB2D(_center2, _size2.x, _size2.y, _angle2);

            return a.Overlaps(b);
        }

        public static bool RectIntersectRect(Vector2[] _Rct1, Vector2[] _Rct2)
        {
            if (_Rct1.Length == 4 && _Rct2.Length == 4)
            {
                for (int i = 0; i < 4; ++i)
                    for (int j = 0; j < 4; ++j)
                    {

                    }
            }
            return false;
        }
         
        public static void MinMaxVector3(List<Vector3> _lpnt, out Vector3 _min, out Vector3 _max)
        {
            float xmin = Mathf.Infinity;
            float xmax = -Mathf.Infinity;
            
            float ymin = Mathf.Infinity;
            float ymax = -Mathf.Infinity;
            
            for (int i = 0; i < _lpnt.Count; ++i)
            {
                xmin = Mathf.Min(xmin, _lpnt[i].x);
                xmax = Mathf.Max(xmax, _lpnt[i].x);

                ymin = Mathf.Min(ymin, _lpnt[i].y);
                ymax = Mathf.Max(ymax, _lpnt[i].y);
            }
            
            _min = new Vector3(xmin, ymin, 0.0f);
            _max = new Vector3(xmax, ymax, 0.0f);
        }
    }
}
