/*
 * Checks the treasure world opened through Treasure.Enter. Entering must load the stage module
 * scenes and start a new player on the apple stage. Switching stages shows one stage at a time,
 * and the map or menu button appears depending on whether the map is current. Gravity is −20 only
 * on the apple stage. While the map is shown, hidden stages' generators keep advancing by real
 * elapsed time.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using TalreLin.BigNumbers.Core;
using TalreLin.BigNumbers.Core.Models;
using TalreLin.BigNumbers.Core.Models.Apples;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Choice = TalreLin.BigNumbers.Core.ScTreasure.StageChoice;

namespace Tests
{
    public class G4_TreasureWorldTests
    {
        const string MapButton = "MainCamera/MapButton/ButGoToMap", MenuButton = "MainCamera/MenuButton/ButGoToMenu";

        /// <summary>
        /// Every StageChoice except Bee, Casino and None counts as a stage the world can show
        /// alone.
        /// </summary>
        static readonly Choice[] Stages = Enum.GetValues<Choice>().Except(new[] { Choice.Bee, Choice.Casino, Choice.None }).ToArray();

        [Fact]
        public void G4_TreasureWorld_ThePlayBubbleLoadsEveryStageModule_AndANewPlayerStartsAmongTheAppleTrees()
        {
            Game.Boot();
            ScTreasure world = Treasure.Enter();

            Assert.Equal("ScTreasure", Account.ActiveScene);
            foreach (string module in new[] { "MapStage", "DiamondStage", "Markets", "AppleStage", "FishStage", "StStage", "GoldStage" })
            {
                Assert.True(SceneManager.GetSceneByName(module).isLoaded, $"{module} is not loaded");
            }
            // GetStage must return an object for every one of these stages.
            Assert.All(Stages, stage => Assert.NotNull(world.GetStage(stage)));
            Assert.Equal(Choice.Apple, world.GetCurrentStage());
            Assert.Equal(new[] { "AppleStage" }, ShownStages(world));
            // The apple stage, current at entry, leaves gravity at −20.
            Assert.Equal(-20f, Physics.gravity.y);
            Assert.True(Account.Shows(MapButton));
            Assert.False(Account.Shows(MenuButton));
        }

        [Fact]
        public void G4_TreasureWorld_EachStageShowsAlone_WithTheMapButton_ButTheMapWithTheMenuButton()
        {
            Game.Boot();
            ScTreasure world = Treasure.Enter();

            foreach (Choice stage in Stages.Reverse())
            {
                // Gravity is reset before each switch, so a −20 after switching can only come from
                // choosing the apple stage and every other stage is expected to leave −9.81.
                Physics.gravity = new Vector3(0f, -9.81f, 0f);
                world.SetCurrentStage(stage);

                // Exactly one stage, the chosen one, must be active in the hierarchy.
                Assert.Equal(new[] { world.GetStage(stage).name }, ShownStages(world));
                Assert.Equal(stage != Choice.Map, Account.Shows(MapButton));
                Assert.Equal(stage == Choice.Map, Account.Shows(MenuButton));
                Assert.Equal(stage == Choice.Apple ? -20f : -9.81f, Physics.gravity.y);
                // Thirty frames run before the next switch.
                Host.RunFrames(30);
            }
        }

        [Fact]
        public void G4_TreasureWorld_OnTheMapTheHiddenStagesLiveOnAtTheClocksPace()
        {
            Game.Boot();
            ScTreasure world = Treasure.Enter();
            Treasure.GoTo(Choice.Map);
            GeneratorBase[] generators = world.GetStage<AppleStage>().generatorManager.m_LGenerator.Concat(world.GetStage<MarketStage>().generatorManager.m_LGenerator).ToArray();
            // Each generator's m_StateLength is recorded before real time passes.
            TimeSpan[] before = generators.Select(generator => generator.m_Logic.m_StateLength).ToArray();
            var clock = Stopwatch.StartNew();

            // Sleeping does not run any frames. The single frame afterwards must add the whole
            // wall-clock gap.
            Thread.Sleep(1500);
            Host.RunFrame();

            double elapsed = clock.Elapsed.TotalSeconds + 0.1;
            // Each generator must grow by at least the 1.5 seconds slept and at most the measured
            // time plus 0.1 seconds of slack. For example, 1.52 seconds measured allows up to 1.62
            // seconds of growth.
            Assert.All(generators.Select((generator, i) => (generator.m_Logic.m_StateLength - before[i]).TotalSeconds), grown => Assert.InRange(grown, 1.5, elapsed));
        }

        /// <summary>
        /// Names the stages active in the hierarchy, in the order of Stages.
        /// </summary>
        static string[] ShownStages(ScTreasure world) =>
            Stages.Select(world.GetStage).Where(stage => stage.gameObject.activeInHierarchy).Select(stage => stage.name).ToArray();
    }
}
