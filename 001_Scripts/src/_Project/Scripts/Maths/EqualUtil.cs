/*
 * Static tolerance checks for directions, lengths and points, each using a strict less-than
 * against a default epsilon of 0.001.
 */
using UnityEngine;

namespace TalreLin.BigNumbers.Maths
{
    public class EqualUtil
    {
        public const float m_RadianStdEpsillon = 0.001f;

        /// <summary>
        /// Vector2.Angle gives an unsigned angle in degrees, converted here to radians, so opposite
        /// vectors (180 degrees) never count as the same direction.
        /// </summary>
        public static bool AreSameDirection(Vector2 _Dir1, Vector2 _Dir2, float _RadianEpsilon = m_RadianStdEpsillon)
        {
            return Vector2.Angle(_Dir1, _Dir2) * Mathf.Deg2Rad < _RadianEpsilon;
        }
        
        public const float m_LengthStdEpsillon = 0.001f;
        
        public static bool AreSameLength(float _Length1, float _Length2, float _LengthEpsilon = m_LengthStdEpsillon)
        {
            return Mathf.Abs(_Length1 - _Length2) < _LengthEpsilon;
        }

        public const float m_PntStdEpsillon = 0.001f;
        
        public static bool AreSamePoint(Vector2 _pnt1, Vector2 _pnt2, float _PntEpsillon = m_PntStdEpsillon)
        {
            return Vector2.Distance(_pnt1, _pnt2) < _PntEpsillon;
        }
    }
}
