using Start;
using TellaRel.Video;
using UniRx;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class T13_VideoTests
    {
        [Fact]
        public void T13_Video_LoadsTheLanguagesSubtitlesFromTheHlsLink_AndShowsEachCueInItsTime()
        {
            Family.Boot();
            Start.Servers.TellaRel.AddSubtitles("intro", "de", "WEBVTT\n\n00:01.000 --> 00:03.500\nHallo Zahlen!\n\n00:04.000 --> 00:05.000\nZählen wir.\n");
            string vtt = null;
            Family.Manager.Service.LoadSubtitles(Start.Servers.TellaRel.HlsLink("intro"), "de").Subscribe(text => vtt = text);
            Assert.True(Host.RunUntil(() => vtt != null, 600));

            var parser = new VTTParser();
            parser.LoadFromString(vtt);
            Assert.Equal("", parser.GetForTime(0.5).Text);
            Assert.Equal("Hallo Zahlen!", parser.GetForTime(2).Text);
            Assert.Equal("Zählen wir.", parser.GetForTime(4.2).Text);
            Assert.Null(parser.GetForTime(6));
        }

        [Fact]
        public void T13_SrtParser_ReadsIndexedBlocksWithCommaMilliseconds_AndSkipsMalformedTimes()
        {
            var parser = new SRTParser();
            parser.LoadFromString("1\n00:00:01,000 --> 00:00:02,500\nOne\n\n2\n00:00:03 -> 00:00:04\nBroken\n\n3\n00:00:05,000 --> 00:00:06,000\nThree\n");

            Assert.Equal("One", parser.GetForTime(1.2).Text);
            Assert.Equal("Three", parser.GetForTime(5.5).Text);
        }

        [Fact]
        public void T13_VttParser_KeepsACueWithSettingsAfterItsTime()
        {
            var parser = new VTTParser();
            parser.LoadFromString("WEBVTT\n\n00:01.000 --> 00:03.000 align:start line:90%\nUnten links\n");

            Assert.Equal("Unten links", parser.GetForTime(2).Text);
        }
    }
}
