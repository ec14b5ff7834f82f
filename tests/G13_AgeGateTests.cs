/*
 * Tests the age gate in front of the parent zone on the intro menu: two numbers are shown, tapping
 * them in order opens the zone, wrong taps draw a new pair, and closing or escaping fails the
 * gate. Boot seeds Unity's random after the game boots, so the drawn pair repeats from run to run.
 * It also adds a Recorder to the analytics' composite service, so the tests can check the events
 * the gate reports.
 */
using System.Collections.Generic;
using System.Reflection;
using TalreLin.BigNumbers.Analytics;
using UnityEngine;
using VALROVIA;
using Xunit;

namespace Tests
{
    public class G13_AgeGateTests
    {
        const string Parents = "MenuBubble/BubbleParents", Gate = "AgeGate/Root";

        // The game's analytics events as its statistics services receive them ("group event").
        class Recorder : StatisticService
        {
            /// <summary>
            /// Each entry is the group, a space, then the metric; values are dropped.
            /// </summary>
            public readonly List<string> Events = new();
            public void Init() { }
            public void NotifyGamePlay() { }
            public void NotifyGameQuit() { }
            public void NotifyCustomMetric(string metric, string group) => Events.Add(group + " " + metric);
            public void NotifyCustomMetricValue(string metric, string group, float value) => Events.Add(group + " " + metric);
            public void NotifyBuyEvent(string currency, int amount, string itemId) { }
        }

        // Boots the game with a fixed chance and a recorder among the analytics' services.
        static Recorder Boot()
        {
            Game.Boot();
            // Seeded after booting so the gate draws the same pair on each run.
            Random.InitState(12);
            var recorder = new Recorder();
            // The composite service sits in a private field of the analytics singleton, so it is
            // read through reflection before the recorder is added to it.
            var services = (CompositeStatisticsService)typeof(GamingStatsMgr).GetField("m_StatisticsService", BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(GamingStatsMgr.GetInstance());
            services.AddStatisticsService(recorder);
            return recorder;
        }

        /// <summary>
        /// The two numbers the gate asks for, read from its X and Y objects.
        /// </summary>
        static (int x, int y) Pair() => (Game.AgeGateNumber(Gate + "/X"), Game.AgeGateNumber(Gate + "/Y"));

        static void TapNumber(int value) => Game.Touch(Gate + "/" + value, 40);

        [Fact]
        public void G13_AgeGate_TheParentsBubbleAsksForTwoNumbersInWords_TappedInOrderTheyOpenTheParentZone()
        {
            Recorder analytics = Boot();
            Game.Touch(Parents);
            Assert.True(Account.Shows(Gate));
            (int x, int y) = Pair();
            // Both lie between 1 and 9 and differ, so each one has a button of its own.
            Assert.InRange(x, 1, 9);
            Assert.InRange(y, 1, 9);
            Assert.NotEqual(x, y);

            // Tapping them in reverse order keeps the gate up and the zone closed.
            TapNumber(y);
            TapNumber(x);
            Assert.True(Account.Shows(Gate));
            Assert.False(Account.Shows("ParentsZone"));

            Game.PassAgeGate();
            Assert.False(Account.Shows(Gate));
            Assert.True(Account.Shows("ParentsZone/Onglet1"));
            // Exactly one start and one completion of the gate are recorded.
            Assert.Equal(new[] { "ProgressionStart ParentsGate:ScIntroPuzzle:ParentsCorner", "ProgressionComplete ParentsGate:ScIntroPuzzle:ParentsCorner" },
                analytics.Events.FindAll(e => e.Contains("ParentsGate")));
        }

        [Fact]
        public void G13_AgeGate_EveryTwoTapsWithoutSuccessDrawANewPair_CloseAndEscapeFailIt()
        {
            Recorder analytics = Boot();
            Game.Touch(Parents);
            (int x, int y) = Pair();
            // A number that is neither x nor y: the one after x, with 9 wrapping to 1, unless that
            // is y, in which case the one after y. For x 3 and y 4 it gives 5; for x 9 and y 2 it
            // gives 1.
            int other = x % 9 + 1 == y ? y % 9 + 1 : x % 9 + 1;

            // One wrong tap keeps the pair. The second tap, even when it is the right first
            // number, draws a new pair, so tapping the old y no longer passes.
            TapNumber(other);
            Assert.Equal((x, y), Pair());
            TapNumber(x);
            (int x2, int y2) = Pair();
            Assert.NotEqual((x, y), (x2, y2));
            TapNumber(y);
            Assert.True(Account.Shows(Gate));

            // Close hides the gate without opening the zone, and a fail is the last event
            // recorded.
            Game.Touch(Gate + "/Close", 10);
            Assert.False(Account.Shows(Gate));
            Assert.False(Account.Shows("ParentsZone"));
            Assert.Equal("ProgressionFail ParentsGate:ScIntroPuzzle:ParentsCorner", analytics.Events[^1]);

            Game.Touch(Parents);
            Assert.True(Account.Shows(Gate));
            // Cleared so that the escape's fail must be the only event.
            analytics.Events.Clear();
            Host.PressKey(KeyCode.Escape);
            Host.RunFrames(10);
            Assert.False(Account.Shows(Gate));
            Assert.Equal(new[] { "ProgressionFail ParentsGate:ScIntroPuzzle:ParentsCorner" }, analytics.Events);

            Game.Touch(Parents);
            Game.PassAgeGate();
            Assert.True(Account.Shows("ParentsZone"));
        }

        [Fact]
        public void G13_AgeGate_WhileItIsOpen_ATapOnABubbleBehindItStartsNothingAndShutsIt_ShutTheBubblesWork()
        {
            Boot();
            Game.Touch(Parents);
            // A tap on the play bubble behind the open gate shuts the gate and stays on the intro
            // scene. Entering the treasure world afterwards shows that the bubbles work again.
            Game.Touch("MenuBubble/BubblePuzzle", 300);
            Assert.False(Account.Shows(Gate));
            Assert.Equal("ScIntroPuzzle", Account.ActiveScene);

            Treasure.Enter();
        }
    }
}
