/*
 * Runs the basket test scene and the hold-to-cheat gestures through the start's command runner and
 * simulated touches. The first test opens an addition of 7 and 5 with carry help, moves the apples
 * into the chests and through the carry transformer, and traces the answer in the draw areas. It
 * then checks the result is counted and saved once the basket closes. The second test creates an
 * account profile with a given name, where long holds achieve the constellation or add 2000 of
 * each model, then boots the game alone, where the same holds do nothing. Helpers locate chests
 * and trays in the level's tray manager and drag or draw until the basket reacts.
 */
using System.IO;
using System.Linq;
using Start;
using TalreLin.BigNumbers.Core;
using TalreLin.BigNumbers.Core.Basket;
using TalreLin.BigNumbers.Core.Models;
using TalreLin.BigNumbers.Core.Models.Diamonds;
using UnityEngine;
using Xunit;
using Choice = TalreLin.BigNumbers.Core.ScTreasure.StageChoice;

namespace Tests
{
    public class G20_BasketTestSceneTests
    {
        const string Launcher = "Canvas/BasketLauncher", Ceiling = "MapStage/Container/Diamond/Stage/Ceiling", Aubergine = "DiamondStage/Aubergine";
        /// <summary>
        /// The models checked after each ceiling hold; Apple is set to 7 beforehand so the 2000
        /// shows as added.
        /// </summary>
        static readonly Model[] Models = { Model.Coin, Model.Apple, Model.Fish, Model.Stone, Model.Gold, Model.Diamond };

        [Fact]
        public void G20_BasketTestScene_TheTypedNumbersOpenTheBasket_AndAHelpCarryAdditionNeverFillsAChestPastNine()
        {
            Game.Boot();
            // One start command per string: load the scene, wait, type both numbers into the
            // launcher, pick HelpCarry from the guide dropdown and open the basket.
            Run("load ScBasketTest", "frames 30", $"type {Launcher}/FirstNumber 7", $"type {Launcher}/SecondNumber 5",
                $"tap {Launcher}/GuideMode", $"tap {Launcher}/GuideMode/Dropdown List/Item 1: HelpCarry", $"tap {Launcher}/OpenBasket", "frames 120");
            BkCounter apples = BkCounterMgr.Inst.GetCounter(Model.Apple);
            Assert.True(BkBasket.Inst.m_IsOpen && BkBasket.Inst.CurrentIsAddition(), "the basket is not open for the addition");
            Assert.Equal((BkBasket.GuideMode.HelpCarry, BkBasket.VisuMode.ShowElt), (BkBasket.Inst.GetGuideMode(), BkBasket.Inst.GetVisuMode()));
            // The first number arrives as known apples and the second as unknown, and column 0's
            // two trays hold 7 and 5 items.
            Assert.Equal((7, 5), (apples.GetNb(), apples.GetTotalUnknown()));
            Assert.Equal(new[] { 7, 5 }, Trays(0).Select(tray => tray.itemManager.CountNbItem()));
            // The launcher is hidden while the basket is open and must come back once it closes.
            Assert.False(Account.Shows(Launcher));

            DragAll(0, Chest(0));
            // The 12 items dragged to the chest do not stay there: the chest is empty and the
            // column's trays hold all 12.
            Assert.Equal((0, 12), (Chest(0).itemManager.CountNbItem(), Count(0)));
            BkTransfo2 transfo = BkLevel.Inst.m_TransfoMgr.GetTransfoSup(0);
            // Up to six single drags into the carry transformer while it is on; afterwards column
            // 0 holds 2 and column 1 holds 1, the 12 split across the two columns.
            for (int i = 0; i < 6 && transfo.m_IsOn; i++) DragAll(0, transfo, 1);
            Assert.Equal((2, 1), (Count(0), Count(1)));
            // A single vertical stroke is traced on area 0 once that area appears.
            Draw(0, "0,35 0,0 0,-35");
            DragAll(0, Chest(0));
            DragAll(1, Chest(1));
            // Areas 1 and 2 are traced with the point lists written here; the launcher's return
            // below shows the basket accepted them.
            Draw(1, "-77,77 -60,120 0,137 60,120 77,68 51,9 -86,-137 86,-137");
            Draw(2, "-60,77 0,137 0,-137");

            Assert.True(Host.RunUntil(() => Account.Shows(Launcher), 600), "the launcher is not back once the basket closes");
            // Once the basket closes, all 12 apples are known, none unknown, and 12 is already
            // stored.
            Assert.Equal((12, 0), (apples.GetNb(), apples.GetTotalUnknown()));
            Assert.Equal(12, Treasure.StoredStatus.m_DataBkCounterMgr.GetData("Apple").m_Nb);
        }

        [Fact]
        public void G20_Cheats_ForAProfileNamedValroviaAThreeSecondHoldAchievesTheConstellationOrGivesTwoThousandOfEachModel_ForOthersNothing()
        {
            Account.Boot();
            // Logs in as a teacher, creates a profile with the name the cheats look for, then
            // plays the first profile listed in the selector.
            Account.LogIn("Teacher", "teacher-lin", 120);
            Account.Tap("Canvas/User/Menu", 1);
            Account.Tap("Canvas/StatusMenu/Profiles", 5);
            Account.Tap("Canvas/ProfileManagement/Create", 30);
            Account.Type("Canvas/ProfileManagement/Creator/Name", "valrovia");
            Account.Tap("Canvas/ProfileManagement/Creator/Validate", 60);
            Account.Tap("Canvas/ProfileManagement/Back", 60);
            Account.Tap($"Canvas/ProfileSelector/{GameObject.Find("Canvas/ProfileSelector").transform.GetChild(0).name}", 120);
            ScTreasure world = Treasure.Enter();

            Treasure.GoTo(Choice.Diamond);
            // Held 3.3 seconds, past the three seconds the test name gives.
            Hold(Aubergine, 3.3f);
            Assert.True(world.GetStage<DiamondStage>().GetConstellation().IsAchieved(), "the held aubergine does not achieve the constellation");
            Treasure.GoTo(Choice.Map);
            BkCounterMgr.Inst.GetCounter(Model.Apple).SetNb(7);
            // A 2-second hold is too short: 90 frames later no model has changed.
            Hold(Ceiling, 2f);
            Host.RunFrames(90);
            Assert.All(Models, model => Assert.Equal(model == Model.Apple ? 7 : 0, BkCounterMgr.Inst.GetCounter(model).GetNb()));
            Hold(Ceiling, 3.3f);
            // The 3.3-second hold adds 2000 to every checked model, apples going from 7 to 2007,
            // and the store already holds the new count.
            Assert.All(Models, model => Assert.Equal(model == Model.Apple ? 2007 : 2000, BkCounterMgr.Inst.GetCounter(model).GetNb()));
            Assert.Equal(2007, Treasure.StoredStatus.m_DataBkCounterMgr.GetData("Apple").m_Nb);

            // Booting the game alone repeats the same holds on its own profile, where nothing is
            // achieved or added.
            Game.Boot();
            world = Treasure.Enter();
            Treasure.GoTo(Choice.Diamond);
            Hold(Aubergine, 3.3f);
            Assert.Equal(0, world.GetStage<DiamondStage>().GetConstellation().Achieved);
            Treasure.GoTo(Choice.Map);
            Hold(Ceiling, 3.3f);
            Assert.All(Models, model => Assert.Equal(0, BkCounterMgr.Inst.GetCounter(model).GetNb()));
        }

        static void Run(params string[] lines)
        {
            var commands = new Commands(TextWriter.Null);
            foreach (string line in lines) commands.Run(line);
        }

        // A finger kept still on the touchable for the seconds, then lifted.
        static void Hold(string path, float seconds)
        {
            Vector2 at = Game.ScreenPoint(path);
            // Start and end are the same point, held for seconds divided by the frame time,
            // truncated to whole frames.
            Host.Drag(at, at, (int)(seconds / Host.FrameTime));
            // Waits for the lift, then 5 frames for the gesture to take effect.
            Host.RunUntil(() => !Host.Touching);
            Host.RunFrames(5);
        }

        static BkTrayChest Chest(int column) => BkLevel.Inst.m_TrayMgr.GetChest(column);

        /// <summary>
        /// Every line of the column but the last.
        /// </summary>
        static BkTray[] Trays(int column) => Enumerable.Range(0, BkLevel.Inst.m_TrayMgr.m_NbLine - 1).Select(line => BkLevel.Inst.m_TrayMgr.GetTray(column, line)).ToArray();

        static int Count(int column) => Trays(column).Sum(tray => tray.itemManager.CountNbItem());

        // Drags from the column's items to the chest or transformer until none is left (the hand takes those on its way).
        static void DragAll(int column, BkTrayBase to, int times = 6)
        {
            // A transformer is aimed at its position, a tray at the middle of its outer bounds;
            // any other BkTrayBase would fail the cast.
            Vector3 target = to is BkTransfo2 transfo ? transfo.GetPos() : (((BkTray)to).GetGlobalExternMin() + ((BkTray)to).GetGlobalExternMax()) * 0.5f;
            // Stops after the given number of drags or once no tray in the column has items; with
            // times 1 the caller decides whether to repeat.
            for (int i = 0; i < times && Trays(column).Any(tray => tray.itemManager.CountNbItem() > 0); i++)
            {
                BkTray from = Trays(column).First(tray => tray.itemManager.CountNbItem() > 0);
                // Drags the first item of the first non-empty tray, its world position converted
                // to screen points.
                Host.Drag(Camera.main.WorldToScreenPoint(from.itemManager.GetItem(0).GetPos()), Camera.main.WorldToScreenPoint(target));
                Host.RunUntil(() => !Host.Touching);
                Host.RunFrames(60);
            }
        }

        // A digit traced over the draw area, as the start's draw does, once the area asks for it.
        static void Draw(int area, string points)
        {
            string path = "MainCamera/Basket/DrawAreas/Draw" + area;
            // The draw area appears only when the basket asks for a digit, so its object is waited
            // for, up to 200 frames.
            Assert.True(Host.RunUntil(() => GameObject.Find(path) != null, 200), $"nothing to draw on at {path}");
            Run("frames 30", $"draw {path} {points}", "frames 60");
        }
    }
}
