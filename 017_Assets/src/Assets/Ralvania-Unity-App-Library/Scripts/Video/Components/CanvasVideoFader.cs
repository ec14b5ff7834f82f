/*
 * Fades a RawImage from transparent to opaque whenever its VideoPlayer starts. Start hides the
 * image and subscribes to the player's started event. Each start then fires onFadeInStart and runs
 * a coroutine that raises alpha over the configured duration.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Video;

namespace TellaRel.Video
{
    public class CanvasVideoFader : MonoBehaviour, IVideoPlayerComponent
    {
        [SerializeField] private UnityEvent onFadeInStart = default;

        [SerializeField] private float duration = 0.3f;

        [SerializeField] private VideoPlayer videoPlayer = default;
        [SerializeField] private RawImage renderTexture = default;

        public VideoPlayer VideoPlayer => videoPlayer;

        private void Start()
        {
            videoPlayer.started += OnStartedVideoPlayer;

            //As soon as the component is enabled, we immediately make its graphics fully transparent.
            var newColor = renderTexture.color;
            newColor.a = 0;
            renderTexture.color = newColor;
        }

        private void OnDestroy()
        {
            videoPlayer.started -= OnStartedVideoPlayer;
        }

        private void OnStartedVideoPlayer(VideoPlayer source)
        {
            onFadeInStart.Invoke();
            StartCoroutine(FadeIn(duration));
        }

        /// <summary>
        /// Alpha rises linearly from the colour's current alpha; with duration 0.3 at 60 fps
        /// (deltaTime about 0.0167) it takes roughly 19 frames. Progress is computed before elapsed
        /// grows, so the first frame stays at the origin colour. Clamp01 lets progress land exactly
        /// on 1, which ends the loop.
        /// </summary>
        private IEnumerator FadeIn(float duration)
        {
            var progress = 0.0f;
            var elapsed = 0.0f;

            var origin = renderTexture.color;
            var target = new Color(origin.r, origin.g, origin.b, 1);

            while (progress != 1.0f)
            {
                progress = Mathf.Clamp01(elapsed / duration);
                elapsed += Time.deltaTime;

                renderTexture.color = Color.Lerp(origin, target, progress);

                yield return null;
            }
        }
    }
}
