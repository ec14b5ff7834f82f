/*
 * Static coroutines for timed tweens of position, alpha and scale, plus a delayed sound; each is
 * driven by a MonoBehaviour's StartCoroutine and advances once per frame by Time.deltaTime.
 * Tweened values come from InterpolateFct.Interpol, called with the chosen equation, elapsed time,
 * start value, change (end minus start) and duration. After every yield, each loop checks that its
 * target still exists and stops quietly if it was destroyed, so callers may destroy objects
 * mid-tween. Delayed variants wait with WaitForSeconds and check the target again before touching
 * it.
 */
using System.Collections;
using TalreLin.BigNumbers.Maths;
using TalreLin.BigNumbers.Sound;
using UnityEngine;

namespace TalreLin.BigNumbers.Core.Animation {
    public class AnimationUtils {

        /// <summary>
        /// Tweens localPosition on x and y with separate equations; z stays at from.z. The start is
        /// written at once, and the loop ends on the first frame where elapsed reaches duration,
        /// with no separate write of to afterwards.
        /// </summary>
        public static IEnumerator Move(Transform transform, Vector3 from, Vector3 to, float duration, InterpolateFct.Equations equationX, InterpolateFct.Equations equationY) {
            if (!transform) {
                yield break;
            }

            var elapsed = 0f;
            var progress = 0f;

            transform.localPosition = from;

            while (elapsed < duration) {
                elapsed += Time.deltaTime;
                progress = elapsed / duration;

                var x = InterpolateFct.Interpol(equationX, elapsed, from.x, to.x - from.x, duration);
                var y = InterpolateFct.Interpol(equationY, elapsed, from.y, to.y - from.y, duration);
                var z = from.z;

                transform.localPosition = new Vector3(x, y, z);

                yield return null;

                // Unity's overloaded bool turns false once the object is destroyed between frames,
                // so this ends the tween instead of touching a dead Transform.
                if (!transform) {
                    yield break;
                }
            }
        }

        /// <summary>
        /// Same tween after waiting delay seconds; when activate is true it switches the object on
        /// if needed, and when destroy is true it destroys the whole GameObject once the tween
        /// finishes with the object alive.
        /// </summary>
        public static IEnumerator Move(float delay, Transform transform, Vector3 from, Vector3 to, float duration, InterpolateFct.Equations equationX, InterpolateFct.Equations equationY, bool destroy = false, bool activate = true) {
            if (!transform) {
                yield break;
            }
            yield return new WaitForSeconds(delay);

            if (!transform || !transform.gameObject) {
                yield break;
            }

            if (activate && !transform.gameObject.activeInHierarchy) {
                transform.gameObject.SetActive(true);
            }

            var elapsed = 0f;
            var progress = 0f;

            transform.localPosition = from;

            while (elapsed < duration) {
                elapsed += Time.deltaTime;
                progress = elapsed / duration;

                var x = InterpolateFct.Interpol(equationX, elapsed, from.x, to.x - from.x, duration);
                var y = InterpolateFct.Interpol(equationY, elapsed, from.y, to.y - from.y, duration);
                var z = from.z;

                transform.localPosition = new Vector3(x, y, z);

                yield return null;

                if (!transform) {
                    yield break;
                }
            }

            if (destroy && transform) {
                Object.Destroy(transform.gameObject);
            }
        }

        /// <summary>
        /// With a delay of zero or less nothing is yielded before the call, so the sound plays
        /// during the StartCoroutine call itself.
        /// </summary>
        public static IEnumerator PlaySoundDelayed(float delay, string sound, float volume = 1f, bool loop = false, float time = 0) {

            if (delay > 0) {
                yield return new WaitForSeconds(delay);
            }
            SoundMgr.PlaySoundOnCam(sound, volume, loop, time);
        }

        /// <summary>
        /// Fades the renderer's alpha, keeping its RGB. Alpha is set to from immediately, an
        /// inactive object is switched on only when the fade ends visible (to above 0), and after
        /// the loop alpha is set exactly to to. With duration 0 the loop is skipped and alpha jumps
        /// straight to to.
        /// </summary>
        public static IEnumerator Fade(SpriteRenderer renderer, float from, float to, float duration, InterpolateFct.Equations equation = InterpolateFct.Equations.Linear, bool deactivateOnInvisible = false) {
            if (!renderer || !renderer.gameObject) {
                yield break;
            }

            var color = renderer.color;
            color.a = from;
            renderer.color = color;

            if (!renderer.gameObject.activeInHierarchy && to > 0) {
                renderer.gameObject.SetActive(true);
            }

            var elapsed = 0f;

            while (elapsed < duration) {
                elapsed += Time.deltaTime;
                color.a = InterpolateFct.Interpol(equation, elapsed, from, to - from, duration);
                renderer.color = color;

                yield return null;

                if (!renderer) {
                    yield break;
                }
            }

            color.a = to;
            renderer.color = color;

            // Both operands are bools, so & gives the same result as &&; the object is switched
            // off only when the fade ends fully transparent and the caller asked for it.
            if ((to == 0) & deactivateOnInvisible) {
                renderer.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// TextMesh twin of the SpriteRenderer fade, following the same steps.
        /// </summary>
        public static IEnumerator Fade(TextMesh textMesh, float from, float to, float duration, InterpolateFct.Equations equation = InterpolateFct.Equations.Linear, bool deactivateOnInvisible = false) {
            if (!textMesh || !textMesh.gameObject) {
                yield break;
            }

            var color = textMesh.color;
            color.a = from;
            textMesh.color = color;

            if (!textMesh.gameObject.activeInHierarchy && to > 0) {
                textMesh.gameObject.SetActive(true);
            }

            var elapsed = 0f;

            while (elapsed < duration) {
                elapsed += Time.deltaTime;
                color.a = InterpolateFct.Interpol(equation, elapsed, from, to - from, duration);
                textMesh.color = color;

                yield return null;

                if (!textMesh) {
                    yield break;
                }
            }

            color.a = to;
            textMesh.color = color;

            if ((to == 0) & deactivateOnInvisible) {
                textMesh.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Scales uniformly from one size to another, but each axis has its own equation, so x, y
        /// and z can ease differently. The start scale is not written up front; the first write
        /// comes after one frame of deltaTime.
        /// </summary>
        public static IEnumerator Scale(Transform transform, float from, float to, float duration, InterpolateFct.Equations sx = InterpolateFct.Equations.Linear, InterpolateFct.Equations sy = InterpolateFct.Equations.Linear, InterpolateFct.Equations sz = InterpolateFct.Equations.Linear) {
            if (!transform) {
                yield break;
            }

            var elapsed = 0f;

            var originalScale = new Vector3(@from, @from, @from);
            var targetScale = new Vector3(to, to, to);
            var scale = new Vector3();

            while (elapsed < duration) {
                elapsed += Time.deltaTime;

                scale.x = InterpolateFct.Interpol(sx, elapsed, originalScale.x, targetScale.x - originalScale.x, duration);
                scale.y = InterpolateFct.Interpol(sy, elapsed, originalScale.y, targetScale.y - originalScale.y, duration);
                scale.z = InterpolateFct.Interpol(sz, elapsed, originalScale.z, targetScale.z - originalScale.z, duration);

                transform.localScale = scale;

                yield return null;

                if (!transform) {
                    yield break;
                }
            }
        }

        /// <summary>
        /// Delayed Scale: waits only when delay is positive, then checks the Transform again
        /// because it may have been destroyed during the wait.
        /// </summary>
        public static IEnumerator Scale(float delay, Transform transform, float from, float to, float duration, InterpolateFct.Equations sx = InterpolateFct.Equations.Linear, InterpolateFct.Equations sy = InterpolateFct.Equations.Linear, InterpolateFct.Equations sz = InterpolateFct.Equations.Linear) {
            if (!transform) {
                yield break;
            }

            if (delay > 0) {
                yield return new WaitForSeconds(delay);
            }

            if (!transform) {
                yield break;
            }

            var elapsed = 0f;

            var originalScale = new Vector3(@from, @from, @from);
            var targetScale = new Vector3(to, to, to);
            var scale = new Vector3();

            while (elapsed < duration) {
                elapsed += Time.deltaTime;

                scale.x = InterpolateFct.Interpol(sx, elapsed, originalScale.x, targetScale.x - originalScale.x, duration);
                scale.y = InterpolateFct.Interpol(sy, elapsed, originalScale.y, targetScale.y - originalScale.y, duration);
                scale.z = InterpolateFct.Interpol(sz, elapsed, originalScale.z, targetScale.z - originalScale.z, duration);

                transform.localScale = scale;

                yield return null;

                if (!transform) {
                    yield break;
                }
            }
        }
    }
}
