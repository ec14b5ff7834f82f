/*
 * Picks spawn points for new items: a random point in a one-unit square centred on the source at z
 * -0.1, converted to world space through this object's transform, so the transform's scale and
 * rotation stretch or turn that square.
 */
using UnityEngine;

namespace TalreLin.BigNumbers.Core.Models
{
    public class GeneratorSource : MonoBehaviour
    {
        //-----------------------------------------------------------------------------------------------------//
        public virtual Vector3 GetNewItemLocalPosition()
        {
            Vector3 Pos = Vector3.zero;
            Pos.x = Random.Range(-0.5f, 0.5f);
            Pos.y = Random.Range(-0.5f, 0.5f);
            Pos.z = -0.1f;
            return Pos;
        }
        
        //-----------------------------------------------------------------------------------------------------//
        public virtual Vector3 GetNewItemPosition()
        {
            Vector3 Pos = GetNewItemLocalPosition();
            return transform.TransformPoint(Pos);
        }
    }
}
