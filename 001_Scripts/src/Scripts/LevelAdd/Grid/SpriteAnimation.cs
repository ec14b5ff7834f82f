/*
 * Plays a flipbook by enabling one SpriteRenderer at a time, using the serialized list or, if it
 * is empty, every child renderer. Each Update adds frame time and steps at most one frame once a
 * frame's share of duration has passed, then stops or wraps at the end. Particle systems under
 * each sprite start and stop with it. With play off it still shows the chosen frame, and
 * ExecuteInEditMode lets that happen in the editor too.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TalreLin.BigNumbers.Core.Animation
{
    [ExecuteInEditMode]
    public class SpriteAnimation : MonoBehaviour
    {
        [SerializeField] private List<SpriteRenderer> sprites;
        public float duration;
        private float durationLast;

        private float frameDuration;
        private float elapsed;

        [SerializeField] private int frame;

        [SerializeField] private bool resetFrameOnAnimationEnd;

        private int frameOld;
        private int frameCount;
        public bool loop;
        public bool play;
        private bool playLast;
        private bool PlayUp => play && !playLast;
        private bool PlayDown => !play && playLast;

        public int Frame {
            get => frame;
            set => frame = value;
        }

        public void Start()
        {
            sprites = sprites.Count > 0 ? sprites : GetComponentsInChildren<SpriteRenderer>().ToList();
            sprites.ForEach(s => s.enabled = false);
            InitializeFrame();
            playLast = !play;

            durationLast = duration;
        }

        public void OnDisable()
        {
            elapsed = 0;
        }

        private void InitializeFrame()
        {
            frame = 0;
            frameCount = sprites.Count;
            // Each sprite gets an equal share: a duration of 1 over 4 sprites gives 0.25 seconds
            // per frame.
            frameDuration = duration / frameCount;
        }

        public void Update()
        {

            // durationLast is set only in Start, so after any change of duration this recomputes
            // on every Update.
            if (duration != durationLast) {
                frameDuration = duration / frameCount;
            }

            if (sprites.Count != frameCount) {
                InitializeFrame();
            }

            if (play) {
                elapsed += Time.deltaTime;

                if (elapsed >= frameDuration) {
                    frame++;
                    // Subtracting rather than zeroing keeps the overshoot, so frame timing does
                    // not drift.
                    elapsed -= frameDuration;

                    if (frame > frameCount - 1) {
                        if (loop || resetFrameOnAnimationEnd) {
                            frame = 0;
                        }
                        // A non-looping run stops here. Without a reset the frame is left one past
                        // the end, and the clamp at the bottom brings it back to the last sprite.
                        play = loop;
                    }
                }

                int spriteVisibleIndex = 0;
                foreach (SpriteRenderer s in sprites) {
                    s.enabled = frame == spriteVisibleIndex;

                    // Particles are toggled only on the Update where the frame changes, not every
                    // Update.
                    if (frame != frameOld && s.GetComponentInChildren<ParticleSystem>()) {
                        if (frame == spriteVisibleIndex) {
                            s.GetComponentInChildren<ParticleSystem>().Play();
                        } else {
                            s.GetComponentInChildren<ParticleSystem>().Stop();
                        }
                    }

                    spriteVisibleIndex++;
                }

                frameOld = frame;
            }

            /* DEAL WITH THE FRAME SWITCHING BY EDIT MODE AFTER THE ANIMATION ENDED */
            else {
                frame = frame > frameCount - 1 ? frameCount - 1 : frame;
                int spriteVisibleIndex = 0;
                foreach (SpriteRenderer s in sprites) {
                    s.enabled = frame == spriteVisibleIndex;
                    spriteVisibleIndex++;
                }
            }

            frame = frame > frameCount - 1 ? frameCount - 1 : frame;
            frame = frame < 0 ? 0 : frame;
        }

    }
}
