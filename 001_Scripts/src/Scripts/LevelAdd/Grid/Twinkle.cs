/*
 * Jitters a sprite's scale at random intervals around the x scale captured at the first Start or
 * OnEnable. Each axis gets its own random offset, and a captured size of zero or less turns the
 * effect off.
 */
using UnityEngine;

namespace TalreLin.BigNumbers.Core.Animation
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class Twinkle: MonoBehaviour
    {
        [Range(0f, 2f)] public float sizeDelay = 0.1f;
        [Range(0f, 1f)] public float sizeDelayVariance = 0.3f;
        [Range(0f, 1f)] public float sizeVariance = 0.3f;

        private float elapsed = 0;
        private float delay = 0;

        private float size;

        private bool initialized = false;
        SpriteRenderer sprite;

        public void Start()
        {
            Initialize();
        }

        private void Initialize()
        {
            if (!initialized)
            {
                sprite = GetComponent<SpriteRenderer>();
                size = transform.localScale.x;
                initialized = true;
            }
        }

        public void Update()
        {
            if (size > 0)
            {
                elapsed += Time.deltaTime;
                // A new delay is drawn only after the last one was used. With sizeDelay 0.1 and
                // variance 0.3 the draw can be negative; such a delay is exceeded at once and
                // redrawn on the next frame.
                delay = delay > 0 ? delay : sizeDelay + Random.Range(-sizeDelayVariance, sizeDelayVariance);

                if (elapsed > delay)
                {
                    elapsed = 0;
                    delay = 0;
                    float sizeMod = Random.Range(-sizeVariance, sizeVariance);
                    float sizeMod2 = Random.Range(-sizeVariance, sizeVariance);
                    // The z scale is always set to 1, whatever it was originally.
                    transform.localScale = new Vector3(size + sizeMod, size + sizeMod2, 1);
                }
            }
        }

        public void OnEnable()
        {
            Initialize();
        }
    }
}
