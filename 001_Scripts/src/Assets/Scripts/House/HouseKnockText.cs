/*
 * Animates one floating knock number on a TextMesh through a small state machine. Callers set the
 * color and number, then a state and duration, and may queue a follow-up with SetNextState. Update
 * notices a change from stateOld, and UpdateState stops running coroutines before starting the one
 * for the new state. Appear pulses the scale up and back down, then switches to the queued state.
 * Fading drifts the text down while fading it out. Success grows and brightens the text, then
 * shrinks it to nothing and destroys the object.
 */
using TalreLin.BigNumbers.Core.Animation;
using TalreLin.BigNumbers.Maths;

using System.Collections;

using UnityEngine;

using Equations = TalreLin.BigNumbers.Maths.InterpolateFct.Equations;

namespace TalreLin.BigNumbers.Core.House
{
    [RequireComponent(typeof(TextMesh))]
    public class HouseKnockText : MonoBehaviour
    {
        [SerializeField]
        private KnockTextState state = KnockTextState.Appear;
        [SerializeField]
        private KnockTextState stateOld;
        [SerializeField]
        private float duration = 1f;
        /// <summary>
        /// Queued by SetNextState and consumed only at the end of AppearAnimation; the other states
        /// never advance to it.
        /// </summary>
        private float nextDuration = 1f;
        private TextMesh textMesh;
        /// <summary>
        /// AppearAnimation treats KnockTextState.None as nothing queued and resets to it after use.
        /// </summary>
        private KnockTextState nextState;

        public void SetColor(Color color)
        {
            GetComponent<TextMesh>().color = color;
        }

        public void SetState(KnockTextState state, float duration)
        {
            this.state = state;
            this.duration = duration;
        }

        public void SetNextState(KnockTextState state, float duration)
        {
            this.nextState = state;
            this.nextDuration = duration;
        }

        public void Start()
        {
            textMesh = GetComponent<TextMesh>();
        }

        public void Update()
        {
            if (state != stateOld)
            {
                UpdateState();
            }
        }

        private void UpdateState()
        {
            // Stopping first keeps an earlier animation from fighting the new one over scale,
            // position or color, including the Scale and Fade coroutines that SuccessAnimation
            // starts without waiting on them.
            StopAllCoroutines();

            // States with no case here start nothing but are still recorded in stateOld.
            switch (state)
            {
                case KnockTextState.Appear:
                    StartCoroutine(AppearAnimation(duration));
                    break;
                case KnockTextState.Fading:
                    StartCoroutine(FadeAnimation(duration));
                    break;
                case KnockTextState.Success:
                    StartCoroutine(SuccessAnimation(duration));
                    break;
            }

            stateOld = state;
        }

        public void Success()
        {
            if (gameObject)
            {
                // Needs an Animator on the same object; the RequireComponent attribute only
                // guarantees the TextMesh.
                GetComponent<Animator>().SetBool("Success", true);
            }
        }

        public void Destroy()
        {
            Destroy(gameObject);
        }

        public void SetNumber(int number)
        {
            GetComponent<TextMesh>().text = number.ToString();
        }

        private IEnumerator AppearAnimation(float duration)
        {
            // Each half takes duration / 2 and reads the current scale: with duration 1 and scale
            // 1, x goes to 1.5 over 0.5 s, then back to 1 over another 0.5 s.
            yield return StartCoroutine(AnimationUtils.Scale(transform, transform.localScale.x, transform.localScale.x + 0.5f, duration / 2f, Equations.BackEaseOut, Equations.BackEaseOut, Equations.BackEaseOut));
            yield return StartCoroutine(AnimationUtils.Scale(transform, transform.localScale.x, transform.localScale.x - 0.5f, duration / 2f, Equations.BackEaseOut, Equations.BackEaseOut, Equations.BackEaseOut));

            if (nextState != KnockTextState.None)
            {
                // The next Update sees the changed state, and UpdateState then starts the queued
                // animation with nextDuration.
                state = nextState;
                this.duration = nextDuration;
                nextState = KnockTextState.None;
            }
        }

        private IEnumerator FadeAnimation(float duration)
        {
            float elapsed = 0;

            float originalAlpha = 1;
            float targetAlpha = 0;

            float originalY = transform.localPosition.y;
            float targetY = originalY - 2;

            Vector3 animatedPosition = transform.localPosition;
            Color animatedColor = textMesh.color;

            // elapsed can overshoot duration on the last frame, so the lines after the loop snap
            // position and alpha to their exact targets.
            while (elapsed < duration)
            {
                elapsed += Time.deltaTime;

                // Interpol takes a start value and a change, not an end value: with originalY 3
                // the text falls from 3 to 1, while alpha goes from 1 to 0 whatever it was before.
                animatedPosition.y = InterpolateFct.Interpol(Equations.Linear, elapsed, originalY, targetY - originalY, duration);
                transform.localPosition = animatedPosition;

                animatedColor.a = InterpolateFct.Interpol(Equations.Linear, elapsed, originalAlpha, targetAlpha - originalAlpha, duration);
                textMesh.color = animatedColor;

                yield return null;
            }

            animatedColor.a = targetAlpha;
            textMesh.color = animatedColor;

            animatedPosition.y = targetY;
            transform.localPosition = animatedPosition;
        }

        private IEnumerator SuccessAnimation(float duration)
        {
            // Scale and fade run in parallel and are not awaited; the WaitForSeconds below sets
            // the pace, so the shrink starts after duration.
            StartCoroutine(AnimationUtils.Scale(transform, transform.localScale.x, transform.localScale.x + 0.8f, duration, Equations.BounceEaseOut, Equations.BounceEaseOut, Equations.BounceEaseOut));
            StartCoroutine(AnimationUtils.Fade(textMesh, textMesh.color.a, 1, duration, Equations.Linear, false));

            yield return new WaitForSeconds(duration);

            // Shrinks to scale 0 and fades out over a fixed 0.3 s, independent of duration, before
            // the object destroys itself.
            StartCoroutine(AnimationUtils.Scale(transform, transform.localScale.x, 0, 0.3f, Equations.Linear, Equations.Linear, Equations.Linear));
            StartCoroutine(AnimationUtils.Fade(textMesh, textMesh.color.a, 0, 0.3f, Equations.Linear, false));

            yield return new WaitForSeconds(0.3f);
            Destroy(gameObject);
        }
    }
}
