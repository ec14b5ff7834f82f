/*
 * A video screen view that wraps a Unity VideoPlayer and turns its end, error and skip signals
 * into OnVideoComplete and OnVideoError events. Handlers are attached in OnEnable and detached in
 * OnDisable, and Update passes the player's time to the subtitle displayer while it plays. The
 * skip button starts visible only in the editor and is shown at runtime once the cheat detector
 * fires. A skip steps the player, logs analytics and raises the same completion event as reaching
 * the end.
 */
using System.Collections.Generic;
using TalreLin.Analytics;
using UnityEngine;
using UnityEngine.Video;
using valrovia.ViewSystem;

namespace TellaRel.Video
{
    public class VideoScreenView : View, IVideoPlayerComponent
    {
        [Header("Dependencies")]
        [SerializeField] private VideoPlayer videoPlayer;
        [SerializeField] private CanvasVideoPlayer canvasVideoPlayer;
        [SerializeField] private VideoSkipButton skipButton;
        [SerializeField] private VideoSkipCheatDetector skipCheatDetector;
        [SerializeField] private SubtitleDisplayer subtitleDisplayer;
        
        [Header("Parameters")]
        [SerializeField] private bool playOnStart;
        [SerializeField] private VideoClip videoClip;
        
        public event VideoPlayerEventHandler OnVideoComplete;
        public event VideoPlayerErrorEventHandler OnVideoError;
        
        public SubtitleDisplayer SubtitleDisplayer => subtitleDisplayer;

        public VideoPlayer VideoPlayer => videoPlayer;

        public CanvasVideoPlayer CanvasVideoPlayer => canvasVideoPlayer;
        
        public VideoSkipButton SkipButton => skipButton;
        
        public VideoClip Clip
        {
            get { return CanvasVideoPlayer.Clip; }
            set { CanvasVideoPlayer.Clip = value; }
        }

        private IAnalytics Analytics { get; set; }
        /// <summary>
        /// Analytics is null when no manager instance exists, so later logging uses ?. to skip it.
        /// With playOnStart, the serialized clip is set through Clip, which forwards it to the
        /// canvas player, before the VideoPlayer is told to play.
        /// </summary>
        public override void Start()
        {
            base.Start();

            Analytics = TellaRelManager.Instance?.Analytics;
            
            if (playOnStart && videoClip != null)
            {
                Clip = videoClip;
                videoPlayer.Play();
            }
            
            skipButton.SetVisible(Application.isEditor);
        }

        private void OnEnable()
        {
            SkipButton.OnSkipped += OnSkipButtonClick;
            videoPlayer.loopPointReached += OnVideoCompleteHandler;
            videoPlayer.errorReceived += OnVideoErrorReceivedHandler;
            skipCheatDetector.OnVideoSkipCheatTriggered += OnUserTappedRepeatedlyToSkip;
        }

        private void Update()
        {
            if(videoPlayer != null && videoPlayer.isPlaying)
                subtitleDisplayer.UpdateForTime(videoPlayer.time);
        }

        /// <summary>
        /// Detaches the player handlers before destroying the component. Once the component is
        /// destroyed, Unity's null comparison makes OnDisable skip the player part.
        /// </summary>
        public void DestroyVideoPlayer()
        {
            if (videoPlayer == null)
                return;
            
            videoPlayer.loopPointReached -= OnVideoCompleteHandler;
            videoPlayer.errorReceived -= OnVideoErrorReceivedHandler;
            Destroy(videoPlayer);
        }

        private void OnVideoCompleteHandler(VideoPlayer source)
        {
            OnVideoComplete?.Invoke(source);
        }

        /// <summary>
        /// Unsubscribes itself first, so the detector shows the skip button only once per enable.
        /// </summary>
        private void OnUserTappedRepeatedlyToSkip(VideoPlayer source)
        {
            skipCheatDetector.OnVideoSkipCheatTriggered -= OnUserTappedRepeatedlyToSkip;
            skipButton.SetVisible(true);
        }

        /// <summary>
        /// Raises OnVideoComplete directly, so listeners cannot tell a skip from a natural end.
        /// Duration and skip time are logged as strings with two decimals, for example 12.3456
        /// becomes "12.35".
        /// </summary>
        private void OnSkipButtonClick(VideoPlayer source)
        {
            source.StepForward();
            Analytics?.LogEvent("Video Skipped", new Dictionary<string, object> { { "video_duration", source.length.ToString("0.00") }, { "video_skipped_at_time", source.time.ToString("0.00") } });
            OnVideoComplete?.Invoke(source);
        }

        private void OnVideoErrorReceivedHandler(VideoPlayer source, string message)
        {
            OnVideoError?.Invoke(source, message);
        }

        private void OnDisable()
        {
            SkipButton.OnSkipped -= OnSkipButtonClick;
            skipCheatDetector.OnVideoSkipCheatTriggered -= OnUserTappedRepeatedlyToSkip;
            
            if (videoPlayer == null)
                return;
            
            videoPlayer.loopPointReached -= OnVideoCompleteHandler;
            videoPlayer.errorReceived -= OnVideoErrorReceivedHandler;
        }
    }
}
