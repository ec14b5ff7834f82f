/*
 * Bobs an object on its local y axis: each frame Update sets y to a base plus amplitude times
 * sin(speed × (elapsed + delay)). The base is the y read in Awake or given to SetY, or the current
 * y when useOriginalY is off.
 */
using UnityEngine;
using System.Collections;
using TalreLin.BigNumbers.Maths;

namespace TalreLin.BigNumbers.Core.Animation {

    public class Levitator : MonoBehaviour {

        public float amplitude;
        public float speed;
        public bool useOriginalY = true;
        public bool useDelay = false;

        private float originalY;
        private Vector3 position = new Vector3();
        private float elapsed = 0;
        private float delay = 0;

        void Awake() {
            if (useDelay) {
                // Random.Range with int bounds yields 100 to 199, a phase shift so objects using
                // the delay bob out of step with each other.
                delay += UnityEngine.Random.Range(100, 200);
            }

            originalY = transform.localPosition.y;
        }

        void Update() {
            elapsed += Time.deltaTime;
            position = transform.localPosition;

            // With amplitude 0.1 and speed 2, y swings 0.1 either side of the base once every π
            // seconds.
            position.y = (useOriginalY ? originalY : transform.localPosition.y) + amplitude * Mathf.Sin(speed * (elapsed + delay));

            transform.localPosition = position;
        }

        public void SetY(float y) {
            originalY = y;
        }

        IEnumerator ResetPosition() {

            var elapsed = 0f;
            var duration = 0.5f;

            float origin = transform.localPosition.y;
            float target = originalY;

            while (elapsed < duration) {
                elapsed += Time.deltaTime;

                position = transform.localPosition;
                position.y = Mathf.Lerp(origin, target, elapsed/duration);
                transform.localPosition = position;

                yield return null;
            }
        }
    }
}
