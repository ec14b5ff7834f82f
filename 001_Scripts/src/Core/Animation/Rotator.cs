/*
 * Swings an object around its local z axis by interpolating from one angle to another over
 * duration seconds, restarting the timer whenever it passes duration. The x and y angles stay at
 * the values read in Start, since they are never read from the transform again.
 */
using UnityEngine;

namespace TalreLin.BigNumbers.Core.Animation {
    public class Rotator : MonoBehaviour {


        public float duration;
        public float rotationMin;
        public float rotationMax;

        private int direction = 0;
        private float elapsed = 0f;

        private float origin;
        private float target;
        private Vector3 eulerAngles;


        public void Start() {
            eulerAngles = transform.localEulerAngles;
        }

        public void Update() {

            // First frame only: sweep from the starting z angle to rotationMax.
            if (direction == 0) {
                origin = eulerAngles.z;
                target = rotationMax;
                direction = 1;
            }

            elapsed += Time.deltaTime;

            eulerAngles.Set(eulerAngles.x, eulerAngles.y, Mathf.Lerp(origin, target, elapsed / duration));
            transform.localEulerAngles = eulerAngles;

            // Each branch sets the next sweep's endpoints and flips direction; elapsed restarts at
            // zero, dropping any overshoot past duration.
            if (elapsed > duration) {
                elapsed = 0;
                if (direction == 1) {
                    origin = rotationMin;
                    target = rotationMax;
                    direction = -1;
                }
                else if (direction == -1) {
                    origin = rotationMax;
                    target = rotationMin;
                    direction = 1;
                }
            }
        }
    }

}
