/*
 * Shows a star sprite dim when Closed and bright when Open. Update polls State against stateOld,
 * so setting State from outside takes effect next frame. Opening fades alpha from its current
 * value to openAlpha over openDuration and then plays the particles; closing sets closedAlpha at
 * once.
 */
using System.Collections;
using TalreLin.BigNumbers.Core.Animation;
using UnityEngine;

namespace TalreLin.BigNumbers.Core.Map {
    [RequireComponent(typeof(SpriteRenderer))]
    public class Star : MonoBehaviour {
        [SerializeField] private ParticleSystem particles;
        [SerializeField] private SpriteRenderer sprite;
        [SerializeField] private StarState state;
        [SerializeField] private StarState stateOld;
        [SerializeField] private float openAlpha = 1;
        public float openDuration = 1f;
        [SerializeField] private float closedAlpha = 0.1f;

        public StarState State {
            get => state;
            set => state = value;
        }

        public void Start() {
            // Missing references fall back to components on the same object; the serialized state
            // is then applied with animation.
            sprite = sprite ? sprite : GetComponent<SpriteRenderer>();
            particles = particles ? particles : GetComponent<ParticleSystem>();
            UpdateState();
        }

        public void Update() {
            if (state != stateOld) {
                UpdateState();
            }
        }

        public void UpdateState(bool animate = true) {
            switch (state) {
                case StarState.Closed:
                    sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, closedAlpha);
                    break;
                case StarState.Open:
                    if (animate) {
                        // Stops an earlier fade so two fades do not compete for the alpha.
                        StopAllCoroutines();
                        StartCoroutine(OpenAnimated());
                    }
                    else {
                        Open();
                    }
                    break;
            }

            stateOld = state;
        }

        private IEnumerator OpenAnimated() {
            yield return AnimationUtils.Fade(sprite, sprite.color.a, openAlpha, openDuration);
            particles.Play();
        }

        private void Open() {
            sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, openAlpha);            
        }
    }
}
