using System.Linq;
using UnityEngine;
using UnityEngine.Video;

namespace TellaRel.Video
{
    /// <summary>
    /// Raises OnVideoSkipCheatTriggered once enough frames have seen many new touches during
    /// playback.
    /// </summary>
    public class VideoSkipCheatDetector : MonoBehaviour, IVideoPlayerComponent
    {
        [SerializeField] private VideoPlayer videoPlayer = default;
        
        //If the number of simultaneous touches on the screen reaches a threshold and the video is playing
        [SerializeField] private int simultaneousTouches = 4;

        //After this many frames with such touches, the video gets skipped
        [SerializeField] private int eventThreshold = 2;

        private int repetitions = 0;
        
        public event VideoPlayerEventHandler OnVideoSkipCheatTriggered;
        
        public VideoPlayer VideoPlayer => videoPlayer;

        private void Update()
        {
            if (videoPlayer != null && videoPlayer.isPlaying)
            {
                // Counts only touches that began this frame, so fingers held down do not count
                // again on later frames.
                if (Input.touches.Count(x => x.phase == TouchPhase.Began) >= simultaneousTouches)
                {
                    // repetitions is never reset, so the qualifying frames need not be
                    // consecutive.
                    repetitions++;
                    if (repetitions == eventThreshold)
                    {
                        OnVideoSkipCheatTriggered?.Invoke(videoPlayer);
                        // Disabling stops Update calls, so the event is not raised again on later
                        // frames.
                        enabled = false;
                    }
                }
            }
        }
    }
}
