/*
 * Spins every child transform of this object around its z axis each frame by a slightly random
 * amount.
 */
using UnityEngine;

namespace TellaRel.Launchpad
{
    public class LaunchpadConfetti : MonoBehaviour
    {
        private Transform[] confettis;

        private void Awake()
        {
            // The result includes this object's own transform as well as all its descendants.
            confettis = GetComponentsInChildren<Transform>();
        }

        private void Update()
        {
            // Index 0 is this object's own transform, so the loop starts at 1 and rotates only the
            // descendants.
            for (int i = 1; i < confettis.Length; i++)
            {
                var randomPos = Vector3.zero;
                var random = Random.Range(0f, 1f);
                // The new z angle is the old one plus 1 to 2 degrees; x and y are reset to 0
                // because randomPos starts at zero.
                randomPos.z = confettis[i].localEulerAngles.z + 1f + random;
                confettis[i].localEulerAngles = randomPos;
            }
        }
    }
}
