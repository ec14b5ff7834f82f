/*
 * Builds an oriented rectangle from a center, a width, a height and an angle, and answers overlap,
 * containment, closest-point and bounds queries on it. The constructor computes the four corners
 * first, then derives from them the two scaled edge axes and the projected origins that every
 * overlap and containment test reads. Overlap is a separating-axis test: each box projects the
 * other's corners onto its own two axes, and the boxes overlap only when neither finds a gap.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.BigNumbers.Maths
{
    public class OBB2D
    {
        /// <summary>
        /// Corner 0 is the center minus both half-axes, and the corners wind 0→1→2→3 around the
        /// box, so consecutive entries are edges.
        /// </summary>
        public Vector2[] Corners { get; } = new Vector2[4];
        /// <summary>
        /// Edge vectors from corner 0, divided by their squared length, so projecting the box onto
        /// one of them spans exactly one unit.
        /// </summary>
        private readonly Vector2[] m_AAxis = new Vector2[2];
        private readonly float[] m_Size = new float[2];
        /// <summary>
        /// Projection of corner 0 onto each scaled axis; the box covers [origin, origin + 1] along
        /// that axis.
        /// </summary>
        private readonly float[] m_Origin = new float[2];
        private Vector2 m_Center = Vector2.zero;

        /// <summary>
        /// The angle is in radians, since it goes straight to Mathf.Cos and Mathf.Sin.
        /// </summary>
        public OBB2D(Vector2 center, float w, float h, float angle)
        {
            ComputeOBB(center, w, h, angle);
        }

        public Vector2 GetCenter()
        {
            return m_Center;
        }

        private void ComputeOBB(Vector2 center, float w, float h, float angle)
        {
            var xAxis = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
            var yAxis = new Vector2(-Mathf.Sin(angle), Mathf.Cos(angle));

            xAxis *= w / 2;
            yAxis *= h / 2;

            Corners[0] = center - xAxis - yAxis;
            Corners[1] = center + xAxis - yAxis;
            Corners[2] = center + xAxis + yAxis;
            Corners[3] = center - xAxis + yAxis;

            // Must run after the corners are set, because the axes and origins are read from them.
            ComputeAxes();
            m_Center = center;
        }

        private void ComputeAxes()
        {
            m_AAxis[0] = Corners[1] - Corners[0];
            m_AAxis[1] = Corners[3] - Corners[0];
            m_Size[0] = (Corners[0] - Corners[1]).magnitude;
            m_Size[1] = (Corners[1] - Corners[2]).magnitude;

            for (int a = 0; a < 2; ++a)
            {
                // Example: w = 4, angle 0, center (0,0) gives edge (4,0), axis (0.25,0), origin
                // -0.5, and far corner projection 0.5 = origin + 1. A zero width or height would
                // make this a division by zero.
                m_AAxis[a] /= m_AAxis[a].SqrMagnitude();
                m_Origin[a] = Vector2.Dot(Corners[0], m_AAxis[a]);
            }
        }

        /// <summary>
        /// Projects the point onto all four edges and keeps the nearest, so a point inside the box
        /// still gets a point on the boundary, not itself.
        /// </summary>
        public Vector2 ClosestPoint2(Vector2 _pnt)
        {
            Vector2[] PntTmp = new Vector2[4];
            float[] dstTmp = new float[4];

            for (int i = 0; i < 3; ++i)
                PntTmp[i] = MathUtil.PntProjectedOnSegment(_pnt, Corners[i], Corners[i + 1]);
            PntTmp[3] = MathUtil.PntProjectedOnSegment(_pnt, Corners[3], Corners[0]);

            for (int i = 0; i < 4; ++i)
                dstTmp[i] = Vector2.Distance(PntTmp[i], _pnt);

            int dstRes = 0;
            float minDst = dstTmp[0];

            for (int i = 1; i < 4; ++i)
            {
                if (dstTmp[i] < minDst)
                {
                    dstRes = i;
                    minDst = dstTmp[i];
                }
            }

            return PntTmp[dstRes];
        }

        /// <summary>
        /// The Vector2 conversion drops z and the input's z is put back, so the search is purely
        /// planar.
        /// </summary>
        public Vector3 ClosestPoint3(Vector3 _pnt)
        {
            Vector2 pnt0 = _pnt;
            Vector3 res = ClosestPoint2(pnt0);
            res.z = _pnt.z;
            return res;
        }

        /// <summary>
        /// Because the closest point shares the input's z, this equals the planar distance to the
        /// boundary.
        /// </summary>
        public float GetDstFromPoint(Vector3 _pt)
        {
            return Vector3.Distance(ClosestPoint3(_pt), _pt);
        }

        public float GetDstFromPoint( Vector2 _pt)
        {
            return Vector2.Distance(ClosestPoint2(_pt), _pt);
        }

        public bool ContainPnt(Vector2 _pt) 
        {
            for (int i = 0; i < 2; ++i)
            {
                var d = Vector2.Dot(_pt, m_AAxis[i]);
                float mn = d;
                float mx = d;

                d = Vector2.Dot(_pt, m_AAxis[i]);
                if (d < mn)
                {
                    mn = d;
                }
                else if (d > mx)
                {
                    mx = d;
                }
                if (mn > 1 + m_Origin[i] || mx < m_Origin[i])
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Projects the other box's corners onto this box's two axes and reports a gap when their
        /// range misses [origin, origin + 1] on either axis.
        /// </summary>
        private bool Overlaps_LL(OBB2D _obb)
        {
            for (int i = 0; i < 2; ++i)
            {
                var d = Vector2.Dot(_obb.Corners[0], m_AAxis[i]);
                var mn = d;
                var mx = d;
                for (int j = 1; j < 4; ++j)
                {
                    d = Vector2.Dot(_obb.Corners[j], m_AAxis[i]);
                    if (d < mn)
                    {
                        mn = d;
                    }
                    else if (d > mx)
                    {
                        mx = d;
                    }
                }
                if (mn > 1 + m_Origin[i] || mx < m_Origin[i])
                {
                    return false;
                }
            }

            return true;
        }

        public bool Overlaps(OBB2D other)
        {
            // Both directions are needed: one box's axes alone cannot show every separating gap
            // between two rotated boxes.
            return Overlaps_LL(other) && other.Overlaps_LL(this);
        }

        /// <summary>
        /// Bounds get z = 0 for both min and max, so the box is flat in depth.
        /// </summary>
        public Bounds GetBounds()
        {
            Bounds fRes = new Bounds();
            Vector3 _min = Vector3.zero;
            Vector3 _max = Vector3.zero;

            var lTst = new List<Vector3>();
            for (int i = 0; i < Corners.Length; i++)
            {
                lTst.Add(new Vector3(Corners[i].x, Corners[i].y, 0.0f));
            }
            MathUtil.MinMaxVector3(lTst, out _min, out _max);

            fRes.SetMinMax(_min, _max);
            return fRes;
        }
    }
}
