/*
 * Checks how the game speaks and reads numbers. A tapped counter says its number without talking
 * over itself, and a 3 traced in the basket is counted. The digit templates change with the
 * language, and the recogniser accepts each digit in a table of typed stroke strings while
 * rejecting a scribble. ApplesSaid boots the game and gets a counter speaking. Recognise turns a
 * stroke string into point lists, normalises them and asks the recogniser for a digit, returning
 * -1 when none is found.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Start;
using TalreLin.BigNumbers.App;
using TalreLin.BigNumbers.Core;
using TalreLin.BigNumbers.Core.Basket;
using TalreLin.BigNumbers.Core.Models;
using TalreLin.BigNumbers.Localization;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class G16_NumbersSpokenDrawnTests
    {
        // Each digit as a player types its strokes ("|" between strokes), in pixels, y up.
        static readonly (int digit, string strokes)[] Typed =
        {
            (0, "0,40 -25,20 -25,-20 0,-40 25,-20 25,20 0,40"),
            (1, "0,40 0,0 0,-40"),
            (1, "-20,20 0,40 0,-40"),
            (2, "-25,25 0,40 25,25 -25,-40 25,-40"),
            (3, "-25,30 20,30 0,0 25,-20 -25,-40"),
            (4, "10,40 -25,-10 25,-10 | 10,40 10,-40"),
            (4, "-20,40 -20,-10 25,-10 | 10,40 10,-40"),
            (5, "-20,40 -20,0 25,-10 20,-40 -25,-40 | -20,40 25,40"),
            (5, "25,40 -20,40 -20,0 25,-10 20,-40 -25,-40"),
            (6, "20,40 -25,0 -20,-40 20,-30 15,-5 -25,-10"),
            (7, "-30,40 30,40 -10,-40"),
            (7, "-30,40 30,40 -10,-40 | -5,0 20,0"),
            (8, "20,30 -20,30 20,-30 -20,-30 20,30"),
            (9, "25,30 -20,30 -20,0 25,0 25,30 25,-40"),
        };

        // In the world, the apple counter holding the number given, tapped: it says the number.
        static BkCounter ApplesSaid(int number)
        {
            Game.Boot();
            Treasure.Enter();
            BkCounter apples = BkCounterMgr.Inst.GetCounter(Model.Apple);
            // SetNb sets the number as known; the touch then starts speech that must contain the
            // number's text within 60 frames.
            apples.SetNb(number);
            Game.Touch(apples.gameObject, 1);
            Assert.True(Host.RunUntil(() => Treasure.Spoken().Contains(number.ToString()), 60), $"the counter did not say {number}");
            return apples;
        }

        [Fact]
        public void G16_NumbersSpokenDrawn_ACounterSaysItsNumber_AndAHandWritten3IsReadInTheBasket()
        {
            ApplesSaid(7);

            BkCounter fish = BkCounterMgr.Inst.GetCounter(Model.Fish);
            // Three fish are added as not yet counted, and the counter is made visible so it can
            // be touched.
            fish.AddNbUnknown(3, 0);
            BkCounterMgr.Inst.SetCounterVisible(Model.Fish, true);
            Host.RunFrames(5);
            Game.Touch(fish.gameObject, 1);
            Host.RunFrames(200);
            // The draw command traces the same points as the typed 3 in the table over the tray
            // chest; the fish count turning to 3 shows the written digit was read and counted.
            new Commands(TextWriter.Null).Run("draw MainCamera/Basket/Created/Level/TrayChest(Clone) -25,30 20,30 0,0 25,-20 -25,-40");
            Assert.True(Host.RunUntil(() => fish.GetNb() == 3, 400), "the written 3 was not counted");
        }

        [Fact]
        public void G16_NumbersSpokenDrawn_ATapWhileTheNumberIsSpokenSaysNothingOverIt()
        {
            BkCounter apples = ApplesSaid(12);
            // A second tap while 12 is still spoken must not start another utterance;
            // Assert.Single with a value checks that exactly one spoken entry equals 12.
            Game.Touch(apples.gameObject, 1);
            Host.RunFrames(10);
            Assert.Single(Treasure.Spoken(), "12");
            // The speech is left to end, its result unchecked, before the next tap, which must say
            // the number again.
            Host.RunUntil(() => !Treasure.Spoken().Contains("12"), 200);
            Game.Touch(apples.gameObject, 1);
            Assert.True(Host.RunUntil(() => Treasure.Spoken().Contains("12"), 60), "the counter did not say 12 again");
        }

        [Fact]
        public void G16_NumbersSpokenDrawn_TheDigitToTraceIsWrittenTheLanguagesWay()
        {
            Game.Boot();
            AppPrefManager prefs = ProfileContextManager.Instance.AppPrefManager;
            // Letter returns the template's name and stroke count; before any language is set, 7
            // and 1 use variant templates, and each language switch changes which template a digit
            // traces.
            Assert.Equal(("7bis", 2), Letter(7));
            Assert.Equal(("1bis", 1), Letter(1));
            prefs.SetCurrentLanguage(TextManager.Language.French);
            Assert.Equal(("7", 1), Letter(7));
            Assert.Equal(("4ter", 2), Letter(4));
            prefs.SetCurrentLanguage(TextManager.Language.Danish);
            Assert.Equal(("1", 1), Letter(1));
            Assert.Equal(("4quad", 1), Letter(4));
        }

        [Fact]
        public void G16_NumbersSpokenDrawn_EachTypedDigitIsRecognised_AScribbleIsNot()
        {
            Game.Boot(1);
            var recogniser = new NbrRecoMgr();
            foreach ((int digit, string strokes) in Typed)
            {
                // Putting the stroke string in the compared tuple makes a failure show which typed
                // entry was misread, together with the found flag.
                Assert.Equal((digit, strokes, true), (Recognise(recogniser, strokes), strokes, recogniser.m_LetterFound));
            }
            // A six-point zigzag must leave m_LetterFound false; its returned -1 is not checked.
            Recognise(recogniser, "-30,0 30,10 -30,20 30,-30 -20,40 10,-40");
            Assert.False(recogniser.m_LetterFound);
        }

        // As the basket hands a drawing to the recogniser: its strokes centred and sized, up to three.
        static int Recognise(NbrRecoMgr recogniser, string strokes)
        {
            // Strokes are split on '|', points on spaces and coordinates on commas; for example
            // "10,40 10,-40" becomes one stroke of the points (10,40) and (10,-40).
            List<List<Vector2>> drawn = strokes.Split('|').Select(stroke => stroke.Trim().Split(' ').Select(point =>
            {
                string[] xy = point.Split(',');
                return new Vector2(float.Parse(xy[0]), float.Parse(xy[1]));
            }).ToList()).ToList();
            // Resized and centred in place through ref to the letter bank's size, so the pixel
            // coordinates typed above need not match the templates' scale.
            LLPntUtil.ResizeAndCenterLLP(ref drawn, NbrRecoLetterBk.k_Size);
            recogniser.AnalyseLLPnt(drawn, 0, 1f, 3);
            // The found index points into the letter bank, whose entry gives the digit; -1 stands
            // for no match.
            return recogniser.m_LetterFound ? NbrRecoLetterBk.Inst.m_LLetter[recogniser.m_NumLetterFound].GetNum() : -1;
        }

        static (string, int) Letter(int digit)
        {
            NbrDrawLetter letter = NbDrawLetterBk.GetLetter(digit);
            return (letter.m_Name, letter.GetNbStroke());
        }
    }
}
