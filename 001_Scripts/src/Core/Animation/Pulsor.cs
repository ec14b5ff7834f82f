/*
 * Pulses an object's scale uniformly: each frame Update sets x, y and z to a base size plus
 * amplitude times sin(speed × (elapsed + delay)), with an optional random phase delay. The base is
 * the x scale read in Awake or the value passed to SetScale; with useOriginalScale off, the
 * current x scale is the base for all three axes.
 */
using UnityEngine;

namespace TalreLin.BigNumbers.Core.Animation {
    public class Pulsor : MonoBehaviour {

        public float amplitude;
        public float speed;
        public bool useOriginalScale = true;
        public bool useDelay = false;

        private float originalScale;
        private Vector3 scale = new Vector3();
        private float elapsed = 0;
        private float delay = 0;

        void Awake() {
            if (useDelay) {
                delay += UnityEngine.Random.Range(100, 200);
            }

            originalScale = transform.localScale.x;
        }

        void Update() {
            elapsed += Time.deltaTime;

            scale = transform.localScale;

            scale.x = (useOriginalScale ? originalScale : transform.localScale.x) + amplitude * Mathf.Sin(speed * (elapsed + delay));
            scale.y = (useOriginalScale ? originalScale : transform.localScale.x) + amplitude * Mathf.Sin(speed * (elapsed + delay));
            scale.z = (useOriginalScale ? originalScale : transform.localScale.x) + amplitude * Mathf.Sin(speed * (elapsed + delay));

            transform.localScale = scale;
        }

        public void SetScale(float scale) {
            originalScale = scale;
        }
    }
}
