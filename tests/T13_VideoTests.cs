/*
 * Tests the video screen and the subtitle parsers. Play boots the family app and gives the test
 * server subtitles for "intro" in the chosen language, then selects that locale. It builds a scene
 * in which a VideoScreenViewController holds a view whose video-player parts all share the view's
 * player, launches the screen, and measures the seconds from launch to completion. In German the
 * WebVTT cues must appear at their start times, in English no subtitle may appear, and offline the
 * no-internet dialog must come before playback. The parser tests load SRT and VTT text directly.
 */
using System;
using Start;
using TellaRel.Video;
using UniRx;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class T13_VideoTests
    {
        [Fact]
        public void T13_Video_InGerman_LoadsTheSubtitlesFromTheHlsLink_ShowsEachCueInItsTime_AndCompletesAtTheClipsEnd()
        {
            // playedFor returns null until the launch observable emits, and then returns the
            // completion time minus the launch time.
            VideoScreenView view = Play("de", out Func<float?> playedFor);
            Text subtitle = view.SubtitleDisplayer.textField;

            Assert.True(Host.RunUntil(() => subtitle.gameObject.activeInHierarchy, 600));
            Assert.Equal("Hallo Zahlen!", subtitle.text);
            // The first cue starts at 00:01.000, so the player time must fall between 1 and 1.1
            // seconds when the subtitle first shows.
            Assert.InRange(view.VideoPlayer.time, 1, 1.1);
            Assert.True(Host.RunUntil(() => subtitle.text == "Zählen wir.", 600));
            // The second cue starts at 00:04.000, giving the same 0.1-second window.
            Assert.InRange(view.VideoPlayer.time, 4, 4.1);
            Assert.True(Host.RunUntil(() => playedFor() != null, 600));
            Assert.InRange(playedFor().Value, 6, 6.2);
        }

        [Fact]
        public void T13_Video_InEnglish_PlaysWithoutSubtitles_AndCompletesAtTheClipsEnd()
        {
            VideoScreenView view = Play("en", out Func<float?> playedFor);
            Assert.True(view.VideoPlayer.isPlaying);

            // The wait also stops if a subtitle appears. In that case playedFor() is still null,
            // and .Value throws, so the test fails.
            Assert.True(Host.RunUntil(() => playedFor() != null || view.SubtitleDisplayer.textField.gameObject.activeInHierarchy, 600));
            Assert.InRange(playedFor().Value, 6, 6.2);
        }

        [Fact]
        public void T13_Video_Offline_TheNoInternetGateComesFirst()
        {
            VideoScreenView view = Play("de", out _, online: false);
            Assert.Equal("You are not connected to the internet.", FamilyDialog.Message());
            Assert.False(view.VideoPlayer.isPlaying);

            // Going online before tapping OK lets the gate pass, so playback is expected to start
            // on that tap.
            Host.SetOnline(true);
            FamilyDialog.Tap("OkButton");
            Assert.True(view.VideoPlayer.isPlaying);
        }

        // The family app, with the backend's subtitles of the video in the app's language; then the video screen launched
        // as a host app launches it, in a scene of its own that holds the screen and its view (the view's parts play through
        // its one video player). playedFor: the seconds from the launch to the screen's completion.
        static VideoScreenView Play(string language, out Func<float?> playedFor, bool online = true)
        {
            Family.Boot();
            // Two cues: "Hallo Zahlen!" from 1.0 to 3.5 seconds and "Zählen wir." from 4.0 to 5.0
            // seconds. The English test is given the same text and must show none of it.
            Start.Servers.TellaRel.AddSubtitles("intro", language, "WEBVTT\n\n00:01.000 --> 00:03.500\nHallo Zahlen!\n\n00:04.000 --> 00:05.000\nZählen wir.\n");
            LocalizationSettings.SelectedLocale = Locale.CreateLocale(language);
            Host.RegisterScene("Video", () =>
            {
                var screen = Scenes.Add<VideoScreenViewController>("VideoScreen", Scenes.Object("Canvas").transform);
                var view = Scenes.Wire(Scenes.Add<VideoScreenView>("Screen", screen.transform));
                // Every IVideoPlayerComponent under the view gets the view's own VideoPlayer, so
                // all parts follow one clip.
                foreach (IVideoPlayerComponent part in view.GetComponentsInChildren<IVideoPlayerComponent>()) Scenes.Set(part, "videoPlayer", view.VideoPlayer);
                Scenes.Set(screen, "screen", view);
            });
            SceneManager.LoadScene("Video");
            // One frame lets the scene load before the online state is set and the controller is
            // found by path.
            Host.RunFrames(1);
            Host.SetOnline(online);

            float launched = Time.time;
            float? completed = null;
            // Lifted nullable arithmetic: while completed is null, the difference is null too.
            playedFor = () => completed - launched;
            GameObject.Find("Canvas/VideoScreen").GetComponent<VideoScreenViewController>().Launch(Family.Manager).Subscribe(_ => completed = Time.time);
            Host.RunFrames(30);
            return GameObject.Find("Canvas/VideoScreen/Screen").GetComponent<VideoScreenView>();
        }

        [Fact]
        public void T13_SrtParser_ReadsIndexedBlocksWithCommaMilliseconds_AndSkipsMalformedTimes()
        {
            var parser = new SRTParser();
            // Block 2 uses "00:00:03 -> 00:00:04", with no milliseconds and a single-dash arrow,
            // and must be skipped without losing blocks 3 and 4. For example, 5.5 falls in
            // 5.000–6.000, which gives "Three".
            parser.LoadFromString("1\n00:00:01,000 --> 00:00:02,500\nOne\n\n2\n00:00:03 -> 00:00:04\nBroken\n\n3\n00:00:05,000 --> 00:00:06,000\nThree\n\n4\n00:00:07,000 --> 00:00:08,000\nTwo\nlines\n");

            Assert.Equal("One", parser.GetForTime(1.2).Text);
            Assert.Equal("Three", parser.GetForTime(5.5).Text);
            // A cue spanning two lines keeps its line break in Text.
            Assert.Equal("Two\nlines", parser.GetForTime(7.5).Text);
        }

        [Fact]
        public void T13_VttParser_KeepsACueWithSettingsAfterItsTime()
        {
            var parser = new VTTParser();
            // Settings after the end time, such as align and line, must not stop the cue from
            // being read. Time 2 falls in 1–3 seconds, which gives "Unten links".
            parser.LoadFromString("WEBVTT\n\n00:01.000 --> 00:03.000 align:start line:90%\nUnten links\n\n00:04.000 --> 00:05.000\nZwei\nZeilen\n");

            Assert.Equal("Unten links", parser.GetForTime(2).Text);
            Assert.Equal("Zwei\nZeilen", parser.GetForTime(4.5).Text);
        }
    }
}
