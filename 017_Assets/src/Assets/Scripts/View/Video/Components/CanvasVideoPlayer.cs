/*
 * Renders a VideoPlayer into a RawImage. Awake switches the player to render-texture output.
 * Setting Size or Clip creates a matching RenderTexture, hands it to both the player and the
 * image, and updates the aspect-ratio fitter.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using UnityEngine.Video;

namespace TellaRel.Video
{
    [RequireComponent(typeof(RectTransform))]
    public class CanvasVideoPlayer : MonoBehaviour, IVideoPlayerComponent
    {
        [SerializeField] private VideoPlayer videoPlayer = default;

        [SerializeField] private RawImage videoRenderer = default;

        [SerializeField] private AspectRatioFitter videoRendererAspectRatioFitter = default;
        
        public VideoPlayer VideoPlayer => videoPlayer;

        public Vector2Int Size
        {
            get => new Vector2Int(videoPlayer.targetTexture.width, videoPlayer.targetTexture.height);
            set
            {
                // A new texture without a depth buffer replaces the old one, which is released
                // first. A size of 1920x1080 gives the fitter a ratio of 1.777...
                var videoTexture = new RenderTexture(value.x, value.y,0);
                videoPlayer.targetTexture?.Release();
                videoPlayer.targetTexture = videoTexture;

                videoRendererAspectRatioFitter.aspectRatio = (float) value.x / value.y;
                videoRenderer.texture = videoTexture;
            }
        }

        public VideoClip Clip
        {
            get => videoPlayer.clip;
            set
            {
                // Size is set before the clip is assigned, so the texture already matches the
                // clip's pixel dimensions.
                Size = new Vector2Int((int)value.width, (int)value.height);
                videoPlayer.clip = value;
            }
        }
        
        private void Awake()
        {
            //Directly render to a 'render texture' the UI canvas can display.
            videoPlayer.renderMode = VideoRenderMode.RenderTexture;
        }
    }
}
