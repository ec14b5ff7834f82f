/*
 * Fades a SpriteRenderer's alpha through coroutines driven by the public pulsion flag. Update
 * compares the flag with its last seen value, and on a change it stops all coroutines and starts
 * one of two things. If pulsion is on, it runs an endless pulse between alphaMin and alphaMax. If
 * off, it runs a single fade to zero or back to the alpha read at Start. Pulse and Depulse only
 * set fields and the flag, so they take effect on the next Update.
 */
using System.Collections;
using UnityEngine;

namespace TalreLin.BigNumbers.Core.Animation
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class SpritePulsion : MonoBehaviour
    {
        public bool pulsion;
        public bool pulsionOld;
        public float pulsionDelay;
        public float alphaMin;
        public float duration = 1.0f;
        public float alphaMax = 1.0f;
        public bool fadeOut = true;
        public bool fadeOutDeactivation = true;
        public bool reactivateOnEnable;
        private float originalAlpha;
        private bool pulsing;

        [SerializeField] private SpriteRenderer sprite;

        public void Start()
        {
            sprite = GetComponent<SpriteRenderer>();
            originalAlpha = sprite.color.a;
        }

        public void OnEnable()
        {
            if (reactivateOnEnable)
            {
                // Disabling a GameObject stops its coroutines, so forcing a mismatch makes the
                // next Update restart the current mode.
                pulsionOld = !pulsion;
            }
        }

        public void Update()
        {
            if (pulsion != pulsionOld)
            {
                StopAllCoroutines();
                if (pulsion)
                {
                    StartCoroutine(AlphaPulsion());
                }
                else if (fadeOut)
                {
                    StartCoroutine(AlphaAnimation(sprite.color.a, 0, duration, fadeOutDeactivation));
                }
                else StartCoroutine(AlphaAnimation(sprite.color.a, originalAlpha, duration, fadeOutDeactivation));

                pulsionOld = pulsion;
            }
        }

        public void Pulse(float alphaMin, float alphaMax, float duration)
        {
            this.alphaMin = alphaMin;
            this.alphaMax = alphaMax;
            this.duration = duration;
            pulsion = true;
        }
        public void Pulse()
        {
            pulsion = true;
        }
        public void Depulse(bool fadeOut = false, bool fadeOutDeactivation = true)
        {
            this.fadeOut = fadeOut;
            this.fadeOutDeactivation = fadeOutDeactivation;
            pulsion = false;
        }

        public bool IsPulsing()
        {
            return pulsing;
        }

        private IEnumerator AlphaAnimation(float origin, float target, float duration, bool deactivate = false)
        {
            // This delay applies only to the one-shot fades; the pulse loop starts at once.
            yield return new WaitForSeconds(pulsionDelay);
            pulsing = true;
            float elapsed = 0;
            float percentage = 0;
            Color color = sprite.color;
            while (elapsed < duration)
            {
                elapsed += Time.deltaTime;
                // The last step overshoots duration, but Mathf.Lerp clamps t to 1, so alpha ends
                // exactly at target.
                percentage = elapsed / duration;
                color.a = Mathf.Lerp(origin, target, percentage);
                sprite.color = color;
                yield return null;
            }

            if (deactivate)
            {
                gameObject.SetActive(false);
            }
            pulsing = false;
        }

        private IEnumerator AlphaPulsion()
        {
            // This loop never clears pulsing; it ends only through StopAllCoroutines, so pulsing
            // stays true until a fade finishes.
            pulsing = true;
            float alphaOrigin = sprite.color.a;
            // The first leg targets alphaMax only if alpha already equals it exactly, which holds
            // it at max for one duration. Any other starting alpha falls toward alphaMin first.
            float alphaTarget = sprite.color.a == alphaMax ? alphaMax : alphaMin;
            bool first = true;
            while (true)
            {
                float elapsed = 0;
                float percentage = 0;

                if (!first)
                {
                    // Later legs flip direction by exact comparison, which works because the
                    // clamped Lerp leaves alpha exactly on the previous target. With alphaMin 0.2,
                    // alphaMax 1 and a start of 0.5, the legs run 0.5→0.2, 0.2→1, 1→0.2.
                    alphaOrigin = sprite.color.a == alphaMax ? alphaMax : alphaMin;
                    alphaTarget = alphaOrigin == alphaMax ? alphaMin : alphaMax;
                }
                else
                    first = false;


                Color color = sprite.color;
                color.a = alphaOrigin;

                while (elapsed < duration)
                {
                    elapsed += Time.deltaTime;
                    percentage = elapsed / duration;
                    color.a = Mathf.Lerp(alphaOrigin, alphaTarget, percentage);
                    sprite.color = color;
                    yield return null;
                }
            }
        }
    }
}
