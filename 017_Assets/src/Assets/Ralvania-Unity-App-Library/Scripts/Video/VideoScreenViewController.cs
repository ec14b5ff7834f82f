/*
 * Drives a video screen. Launch reads VideoSettings from Resources, picks the variant closest to
 * the screen's aspect ratio, sizes the render texture and subscribes to completion and error
 * events. Subtitles are requested after an internet check unless the language is English or no
 * streaming link is set. Subtitle success and failure both continue to PlayVideo. Video completion
 * or an empty source ends the screen through Complete.
 */
using System;
using System.IO;
using TellaRel.Main;
using UniRx;
using UnityEngine;
using UnityEngine.Video;

namespace TellaRel.Video
{
    public class VideoScreenViewController : ScreenController<VideoScreenView>
    {
        private VideoSetting settingForCurrentScreen;
        private VideoSettings productVideoSettings;

        protected override void Launch(ScreenLaunchData screenLaunchData)
        {
            productVideoSettings = JsonUtility.FromJson<VideoSettings>(Resources.Load<TextAsset>("VideoSettings").text);

            // The float cast avoids integer division, so 1920 / 1080 gives 1.777... rather than 1.
            settingForCurrentScreen = productVideoSettings.GetClosestVideoSettingToRatio((float)UnityEngine.Screen.width / UnityEngine.Screen.height);
            Screen.CanvasVideoPlayer.Size = new Vector2Int(settingForCurrentScreen.Width, settingForCurrentScreen.Height);

            Screen.OnVideoComplete += OnVideoComplete;
            Screen.OnVideoError += OnVideoError;

            if (Manager.IsInternetReachable)
            {
                LoadSubtitles();
            }
            else
            {
                // Without connectivity, LoadSubtitles is handed to the no-connection popup instead
                // of running now, and AddTo ties that subscription to this controller's lifetime.
                Manager.InternetGate.ShowNoConnectionPopup(LoadSubtitles, false).AddTo(this);
            }
        }

        private void LoadSubtitles()
        {
            // English or a missing streaming link skips the subtitle request and plays the video
            // at once.
            if (LocalizationUtility.GetApplicationLanguageCode() == "en" || string.IsNullOrEmpty(productVideoSettings.HttpLiveStreamingLink))
            {
                PlayVideo();
            }
            else
            {
                Manager.Service.LoadSubtitles(productVideoSettings.HttpLiveStreamingLink, LocalizationUtility.GetApplicationLanguageCode())
                       .Subscribe(OnSubtitlesLoadComplete, OnSubtitlesLoadError)
                       .AddTo(this);
            }
        }

        private void PlayVideo()
        {
            string videoResource;

            if (productVideoSettings.UseEmbeddedVideo)
            {
                videoResource = Path.Combine(UnityEngine.Application.streamingAssetsPath, settingForCurrentScreen.EmbeddedVideoPath);
            }
            else
            {
                videoResource = settingForCurrentScreen.GetURLForLanguageCode(LocalizationUtility.GetApplicationLanguageCode());
            }

            // An empty source can't be played, so the screen completes directly. While the video
            // plays, the device is kept awake; OnVideoComplete and OnVideoError restore the system
            // setting.
            if (!string.IsNullOrEmpty(videoResource))
            {
                Screen.VideoPlayer.url = videoResource;
                UnityEngine.Screen.sleepTimeout = UnityEngine.SleepTimeout.NeverSleep;
                Screen.VideoPlayer.Play();
            }
            else
            {
                Complete();
            }
        }

        public override void Complete(ScreenCompletionDefault completeStatus = null)
        {
            base.Complete(completeStatus);
            // The video player is destroyed after base completion on every path that calls
            // Complete, including an empty video source.
            Screen.DestroyVideoPlayer();
        }

        //SUBTITLES
        private void OnSubtitlesLoadComplete(string fileContent)
        {
            Screen.SubtitleDisplayer.LoadFromString(fileContent);
            PlayVideo();
        }

        private void OnSubtitlesLoadError(Exception e)
        {
            Debug.LogException(e);
            PlayVideo();
        }

        //VIDEO
        private void OnVideoComplete(VideoPlayer source)
        {
            UnityEngine.Screen.sleepTimeout = UnityEngine.SleepTimeout.SystemSetting;
            Screen.VideoPlayer.Stop();
            Complete();
        }

        private void OnVideoError(VideoPlayer source, string message)
        {
            // Streaming-difficulty messages return early, so they don't raise an error or end the
            // screen.
            if (message.StartsWith("Player having difficulty streaming video"))
            {
                return;
            }

            UnityEngine.Screen.sleepTimeout = UnityEngine.SleepTimeout.SystemSetting;
            Error(new Exception("video player error:" + message));
        }

        /// <summary>
        /// Unsubscribes the two handlers that Launch added.
        /// </summary>
        private void OnDestroy()
        {
            Screen.OnVideoComplete -= OnVideoComplete;
            Screen.OnVideoError -= OnVideoError;
        }
    }
}
