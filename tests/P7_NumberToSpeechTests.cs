/*
 * Tests the number-to-speech player on a scene that holds a main camera and a speech object.
 * Speaker builds that scene and returns the player with the camera. Each test reads the played
 * clip names from the AudioSources under the camera. Until a language is loaded, PlayNumber
 * returns -1 and plays nothing. After that, each number is split into word clips that play one
 * after another, and IsPlayingSentence stays true for an id until its last clip ends.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using UnityEngine;
using VALROVIA.NumberSentenceToSpeech;
using Xunit;

namespace Tests
{
    public class P7_NumberToSpeechTests
    {
        /// <summary>
        /// Play.Scene's build callback returns nothing, so the camera transform and the speech
        /// component are captured through these locals. Initialize runs only after the scene
        /// exists, and it gets a stub audio bridge.
        /// </summary>
        static (NumberSentenceToSpeechPlayer, Transform) Speaker()
        {
            Transform camera = null;
            NumberSentenceToSpeechMono speech = null;
            Play.Scene(() =>
            {
                GameObject main = Start.Scenes.Object("Main Camera");
                main.tag = "MainCamera";
                camera = main.AddComponent<Camera>().transform;
                speech = Start.Scenes.Object("NumberSentenceToSpeech").AddComponent<NumberSentenceToSpeechMono>();
            });
            speech.Initialize(new StubAudioPlayerBridge());
            return (speech.Player, camera);
        }

        // Each word is a source under the camera, in the order it was played.
        static string[] Played(Transform camera) =>
            Enumerable.Range(0, camera.childCount).Select(i => camera.GetChild(i).GetComponent<AudioSource>().clip.name).ToArray();

        [Fact]
        public void P7_NumberToSpeech_PlaysANumberAndASentenceClipByClip()
        {
            (NumberSentenceToSpeechPlayer player, Transform camera) = Speaker();
            // Forget drops the UniTask without awaiting it, so the test relies on the language
            // being usable by the time the next frames run.
            player.InitializeLanguage(new CultureInfo("en-US")).Forget();

            // 16025 is expected to become three clips: "16", "1000 MILLIER", "25". After one frame
            // only the first has started, and after 60 more frames all three have played.
            int id = player.PlayNumber(16025);
            Host.RunFrames(1);
            Assert.Equal(new[] { "16" }, Played(camera));
            Assert.True(player.IsPlayingSentence(id));
            Host.RunFrames(60);
            Assert.False(player.IsPlayingSentence(id));
            Assert.Equal(new[] { "16", "1000 MILLIER", "25" }, Played(camera));

            // "125" is expected to be spoken as "100 LIAISON" then "25", while "PLUS" and "7" each
            // stay one clip of their own.
            player.PlayNumberSentence(new List<string> { "125", "PLUS", "7" }, Option.BASE);
            Host.RunFrames(60);
            // Skip(3) drops the three clips of the first number, which are still under the camera.
            Assert.Equal(new[] { "100 LIAISON", "25", "PLUS", "7" }, Played(camera).Skip(3));
        }

        [Fact]
        public void P7_NumberToSpeech_TwoSentencesAtOnce_EachTellsItsOwnWordsAndIsPlayingUntilItsOwnEnd()
        {
            (NumberSentenceToSpeechPlayer player, Transform camera) = Speaker();
            player.InitializeLanguage(new CultureInfo("en-US")).Forget();
            var first = new List<int>();
            var second = new List<int>();

            // The callback receives the index of each word as it is played. The three words of
            // 16025 report 0, 1, 2, and the one word of 7 reports only 0, each to its own list.
            int id = player.PlayNumber(16025, Option.BASE, first.Add);
            Host.RunFrames(1);
            player.PlayNumber(7, Option.BASE, second.Add);
            Host.RunFrames(1);
            // The second sentence has started one frame after the first, and the first id must
            // still count as playing.
            Assert.True(player.IsPlayingSentence(id));
            Host.RunFrames(120);

            Assert.Equal(new[] { 0, 1, 2 }, first);
            Assert.Equal(new[] { 0 }, second);
        }

        [Fact]
        public async Task P7_NumberToSpeech_SpeaksOnlyInASupportedLanguageAndSaysPlusForAnUnknownWord()
        {
            (NumberSentenceToSpeechPlayer player, Transform camera) = Speaker();
            // No language is loaded yet, so -1 stands for a refused call.
            Assert.Equal(-1, player.PlayNumber(5));
            // "ru" is rejected with LanguageSupportException, and the player must still refuse to
            // play afterwards.
            await Assert.ThrowsAsync<LanguageSupportException>(() => player.InitializeLanguage(new CultureInfo("ru")).AsTask());
            Assert.Equal(-1, player.PlayNumber(5));
            Host.RunFrames(10);
            Assert.Empty(Played(camera));

            // A neutral "en" culture, with no region, is accepted.
            player.InitializeLanguage(new CultureInfo("en")).Forget();
            player.PlayNumberSentence(new List<string> { "5", "FOO" });
            Host.RunFrames(60);
            // The unknown word "FOO" is expected to be spoken with the PLUS clip.
            Assert.Equal(new[] { "5", "PLUS" }, Played(camera));
        }
    }
}
