/*
 * Exercises the image-signal routines and the rod sprites. The first test follows a fixed order:
 * Picture fills the sample texture, then Load opens the scene and returns the "Number of regions"
 * log line and the textures drawn that frame, and Lit turns a pane into its set of non-black
 * coordinates. Signal builds an SgSignal from rows of '#' and '.', and Regions and Edges pass it
 * to the region and edge routines. Rod assembles a RodSprite by hand, so the tests can check which
 * sprite, colour, alpha and position Configure picks.
 */
using System.Collections.Generic;
using System.Linq;
using Start;
using TalreLin.BigNumbers.Menus.Common;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class G20_RodsSignalTests
    {
        // The sample's picture, filled before its scene opens: black, with coloured squares (x, y, size, colour) drawn in turn.
        static Texture2D Picture(params (int x, int y, int size, Color color)[] squares)
        {
            // The loaded resource is changed in place and the same instance is returned, so the
            // scene opened afterwards reads these pixels and pane 0 can be checked with
            // Assert.Same.
            var picture = Resources.Load<Texture2D>("SgSignalSample");
            // Everything starts black, and each later square overwrites earlier ones, which is how
            // a black square cuts a hole in a red one.
            var pixels = Enumerable.Repeat(Color.black, picture.width * picture.height).ToArray();
            foreach ((int x, int y, int size, Color color) in squares)
            {
                // i walks the size × size block row by row: column x + i % size, row y + i / size,
                // flattened as column + row × width. For example, size 12 and i = 13 give pixel
                // (x+1, y+1). Squares must fit inside the texture because nothing checks bounds.
                for (int i = 0; i < size * size; i++) pixels[x + i % size + (y + i / size) * picture.width] = color;
            }
            picture.SetPixels(pixels);
            return picture;
        }

        // Opens the sample's scene as `load SgSignalSample` does: its log line and the panes its OnGUI draws.
        static (string log, Texture2D[] panes) Load()
        {
            string log = null;
            // The ??= keeps the first message that starts with "Number of regions", and later
            // messages cannot replace it.
            Application.LogCallback keep = (message, stack, type) => log ??= message.StartsWith("Number of regions") ? message : null;
            Application.logMessageReceived += keep;
            // The handler is attached only while the scene loads and one frame runs, so only
            // messages from that span are kept.
            SceneManager.LoadScene("SgSignalSample");
            Host.RunFrame();
            Application.logMessageReceived -= keep;
            // The panes come back in draw order, and the test relies on their indices.
            return (log, GUI.DrawnTextures.Select(d => (Texture2D)d.image).ToArray());
        }

        /// <summary>
        /// Index i maps back to (i % width, i / width), the same layout Picture writes, so the
        /// coordinates match the squares.
        /// </summary>
        static HashSet<(int, int)> Lit(Texture2D pane) =>
            pane.GetPixels().Select((color, i) => (color, i)).Where(p => p.color != Color.black).Select(p => (p.i % pane.width, p.i / pane.width)).ToHashSet();

        [Fact]
        public void G20_SignalSample_CountsTheRedBlobsAndTracesTheirBorders()
        {
            Game.Boot(10);
            // This draws three red blobs: 12-pixel squares at (4,4) and (30,4), and a 24-pixel
            // square at (8,30) with a black 8-pixel hole covering (16..23, 38..45). The green
            // square at (44,40) is not expected to count.
            Texture2D picture = Picture((4, 4, 12, Color.red), (30, 4, 12, Color.red), (8, 30, 24, Color.red), (16, 38, 8, Color.black), (44, 40, 12, Color.green));

            (string log, Texture2D[] panes) = Load();
            Assert.Equal("Number of regions in image : 3", log);
            Assert.Equal(6, panes.Length);
            Assert.Same(picture, panes[0]);
            HashSet<(int x, int y)> thresh = Lit(panes[3]);
            // Pane 4 should hold three colours besides one background colour, one per region.
            Assert.Equal(3, panes[4].GetPixels().Distinct().Count() - 1);
            // (20,34) lies in the big square above the hole, (20,41) lies inside the hole, and
            // (50,46) lies inside the green square.
            Assert.Contains((20, 34), thresh);
            Assert.DoesNotContain((20, 41), thresh);
            Assert.DoesNotContain((50, 46), thresh);
            // The border: the thresholded pixels beside a pixel that is not, each in its region's colour.
            var border = thresh.Where(p => new[] { (p.x - 1, p.y), (p.x + 1, p.y), (p.x, p.y - 1), (p.x, p.y + 1) }.Any(n => !thresh.Contains(n))).ToHashSet();
            // Neighbours outside the image are never in thresh, so lit pixels on the image's rim
            // count as border, and so does the rim around the hole.
            Assert.Equal(border, Lit(panes[5]));
            // Each border pixel in pane 5 must carry the colour that pane 4 gives its region.
            Assert.All(border, p => Assert.Equal(panes[4].GetPixel(p.x, p.y), panes[5].GetPixel(p.x, p.y)));
        }

        // A rod as its prefab holds it: its rod, ten-rod and power renderers, a sprite per nuance (two heads), per power, a colour per nuance.
        static RodSprite Rod(out List<Sprite> square, out List<Sprite> round, out List<Sprite> powers, out List<Color> colors)
        {
            // Each sprite gets its own 4×4 texture named name1..nameN, so Assert.Same can tell
            // them apart.
            static List<Sprite> Sprites(string name, int count) => Enumerable.Range(1, count).Select(i => Sprite.Create(new Texture2D(4, 4) { name = name + i }, new Rect(0, 0, 4, 4), Vector2.zero)).ToList();
            RodSprite rod = Scenes.Add<RodSprite>("Rod", null);
            foreach (string renderer in new[] { "m_RodSpriteRenderer", "m_Rod10SpriteRenderer", "m_PowSpriteRenderer" })
            {
                // Each renderer is a child named after its field, which lets Renderer find it
                // again with transform.Find.
                Scenes.Set(rod, renderer, Scenes.Add<SpriteRenderer>(renderer, rod.transform));
            }
            Scenes.Set(rod, "m_LRodSprite", square = Sprites("Square", 10));
            Scenes.Set(rod, "m_LRodSprite2", round = Sprites("Round", 10));
            Scenes.Set(rod, "m_LPowSprite", powers = Sprites("Pow", 3));
            // Colour i is (i/10, 0.5, 1 − i/10, 0.2). Nuance 7 is index 6, giving (0.7, 0.5, 0.3),
            // which the power renderer is expected to show with alpha 1.
            Scenes.Set(rod, "m_LColor", colors = Enumerable.Range(1, 10).Select(i => new Color(i / 10f, 0.5f, 1f - i / 10f, 0.2f)).ToList());
            return rod;
        }

        static SpriteRenderer Renderer(RodSprite rod, string name) => rod.transform.Find(name).GetComponent<SpriteRenderer>();

        static SgSignal<float> Signal(params string[] rows)
        {
            // Width comes from the first row and height from the row count, so all rows must have
            // the same length.
            var signal = new SgSignal<float>(rows[0].Length, rows.Length);
            // The loop treats GetNb() as width × height and walks row-major. For example, with
            // width 4, i = 5 sets (1,1) from rows[1][1], where '#' gives 1 and anything else gives
            // 0.
            for (int i = 0; i < signal.GetNb(); i++) signal.Set(i % rows[0].Length, i / rows[0].Length, rows[i / rows[0].Length][i % rows[0].Length] == '#' ? 1f : 0f);
            return signal;
        }

        static int Regions(SgSignal<float> signal)
        {
            var regions = new SgSignal<int>();
            int count = 0;
            // The region map is filled through ref but thrown away, and only the count is
            // returned.
            SgRegionMap.ConnexRegions(ref regions, ref count, signal);
            return count;
        }

        /// <summary>
        /// Each edge becomes one string of its m_LP points, written "x,y" and kept in traced order.
        /// </summary>
        static IEnumerable<string> Edges(SgSignal<float> signal) => SgFollowEdge.FindAllEdges(signal).Select(s => string.Join(" ", s.m_LP.Select(p => $"{p.x},{p.y}")));

        [Fact]
        public void G20_Signal_ThresholdFromItsMin_FuzzFadesThinLines_RegionsTouchBySides_EdgesGoRoundHoles()
        {
            var thresh = new SgSignal<float>();
            // With minimum 0.9, the values 0.9 and 1 pass and 0.89 does not, so a value equal to
            // the minimum counts as lit.
            SgMorpho.ThresholdMin(ref thresh, new SgSignal<float>(3, 1, new[] { 0.9f, 0.89f, 1f }), 0.9f);
            Assert.Equal(new[] { 1f, 0f, 1f }, thresh.GetData());

            // The grid is 21 wide and 9 tall with one lit column at x = 10, so the total mass is
            // 9.
            SgSignal<float> line = Signal(Enumerable.Repeat("..........#..........", 9).ToArray());
            var fuzz = new SgSignal<float>();
            SgConvolve.GaussianFuzz(ref fuzz, line, 2);
            // Blurring with radius 2 must keep the sum at 9 to three decimals.
            Assert.Equal(9f, fuzz.GetData().Sum(), 3);
            // The one-pixel column must spread so that its peak drops to between 0.15 and 0.25.
            Assert.InRange(fuzz.GetData().Max(), 0.15f, 0.25f);

            // These two squares meet only at the corner between (1,1) and (2,2), and they count as
            // two regions, so diagonal contact does not connect.
            Assert.Equal(2, Regions(Signal("##..", "##..", "..##", "..##")));
            // The "####" row joins the two halves along their sides, which gives one region.
            Assert.Equal(1, Regions(Signal("##..", "####", "..##")));

            // For the plus shape, only the four tips are traced, in the order top, left, bottom,
            // right, and the centre pixel is skipped.
            Assert.Equal(new[] { "1,0 0,1 1,2 2,1" }, Edges(Signal(".#.", "###", ".#.")));
            // The 6×6 ring around a 2×2 hole gives two edges. The outer edge runs from (1,1) down,
            // across, up and back over 20 points. The inner edge takes the hole's rim in 8 points
            // and cuts its corners.
            Assert.Equal(new[] { "1,1 1,2 1,3 1,4 1,5 1,6 2,6 3,6 4,6 5,6 6,6 6,5 6,4 6,3 6,2 6,1 5,1 4,1 3,1 2,1", "5,3 5,4 4,5 3,5 2,4 2,3 3,2 4,2" },
                Edges(Signal("........", ".######.", ".######.", ".##..##.", ".##..##.", ".######.", ".######.", "........")));
        }

        [Fact]
        public void G20_Signal_TheRecognisersStrokeLoops_AnOHasOne_AnEightTwo_AOneNone()
        {
            // This wraps count points taken from at(i) into a single stroke.
            static List<List<NbrRecoPnt>> Stroke(int count, System.Func<int, Vector2> at) => new() { Enumerable.Range(0, count).Select(i => new NbrRecoPnt(at(i))).ToList() };
            // 41 steps of 0.16 radians cover 6.4 radians, just past one full turn of 2π on radius
            // 50, which should give one loop.
            Assert.Single(NbrRecoStrokeLoop2D.FindAllLoop(Stroke(41, i => new Vector2(Mathf.Cos(i * 0.16f), Mathf.Sin(i * 0.16f)) * 50f)));
            // x runs at twice the rate of y, and 158 points take 0.04·i to 6.32, just past 2π.
            // That traces a figure eight, which should give two loops.
            Assert.Equal(2, NbrRecoStrokeLoop2D.FindAllLoop(Stroke(158, i => new Vector2(Mathf.Sin(i * 0.08f) * 30f, Mathf.Sin(i * 0.04f) * 80f))).Count);
            // These 20 collinear points, 5 apart, close no loop.
            Assert.Empty(NbrRecoStrokeLoop2D.FindAllLoop(Stroke(20, i => new Vector2(0f, i * 5f))));
        }

        [Fact]
        public void G20_Rods_TheLoadingScreensRodsGetValues_AConfiguredRodShowsItsNuancePowerAndAlpha()
        {
            Game.Boot();
            // Seeding Unity's random keeps the loading screen's rod values the same on every run.
            Random.InitState(3);
            Game.Touch("MenuBubble/BubblePuzzle", 10);
            List<int> values = Object.FindObjectsOfType<RodSprite>().Select(r => r.Value).ToList();
            Assert.True(values.Count >= 100, $"{values.Count} rods");
            // Each rod value on the loading screen must lie between 1 and 9, and more than five
            // different values must appear.
            Assert.All(values, v => Assert.InRange(v, 1, 9));
            Assert.True(values.Distinct().Count() > 5);

            RodSprite rod = Rod(out List<Sprite> square, out List<Sprite> round, out List<Sprite> powers, out List<Color> colors);
            rod.Configure(new RodConfig { Value = 7, TenPow = 2, Alpha = 0.5f, Position = new Vector3(1f, 2f, 0f) });
            // With round heads, value 7 selects the seventh sprite of the round list, index 6.
            Assert.Same(round[6], Renderer(rod, "m_RodSpriteRenderer").sprite);
            // Power n shows the n-th power sprite, so TenPow 2 selects powers[1].
            Assert.Same(powers[1], Renderer(rod, "m_PowSpriteRenderer").sprite);
            Assert.Equal(new Color(0.7f, 0.5f, 0.3f, 1f), Renderer(rod, "m_PowSpriteRenderer").color);
            Assert.Equal(0.5f, Renderer(rod, "m_RodSpriteRenderer").color.a);
            Assert.False(Renderer(rod, "m_Rod10SpriteRenderer").gameObject.activeSelf);
            // With a round head, the power sprite sits at local y 3.7, while the square head below
            // puts it at 0.7.
            Assert.Equal(new Vector3(0f, 3.7f, 0f), Renderer(rod, "m_PowSpriteRenderer").transform.localPosition);
            Assert.Equal(new Vector3(1f, 2f, 0f), rod.transform.position);

            // This RodConfig sets no Alpha and no Position, and the rod alpha is expected to
            // return to 1.
            rod.Configure(new RodConfig { Value = 7, TenPow = 2, SquareHead = true });
            Assert.Same(square[6], Renderer(rod, "m_RodSpriteRenderer").sprite);
            Assert.Equal(new Vector3(0f, 0.7f, 0f), Renderer(rod, "m_PowSpriteRenderer").transform.localPosition);
            Assert.Equal(1f, Renderer(rod, "m_RodSpriteRenderer").color.a);
        }

        [Fact]
        public void G20_Rods_ValueFrom1_OverTenShowsTheTenRod_PowerClampedTo0To3_AlphaTo0To1()
        {
            Game.Boot(10);
            RodSprite rod = Rod(out List<Sprite> square, out List<Sprite> round, out List<Sprite> powers, out List<Color> colors);
            // Value 13 stays 13, TenPow 5 clamps to 3, and alpha 2 clamps to 1.
            rod.Configure(new RodConfig { Value = 13, TenPow = 5, Alpha = 2f });
            Assert.Equal((13, 3, 1f), (rod.Value, rod.TenPow, rod.Alpha));
            // Value 13 uses the nuance 13 − 10 = 3, which is index 2, and the ten-rod is shown.
            Assert.Same(round[2], Renderer(rod, "m_RodSpriteRenderer").sprite);
            Assert.True(Renderer(rod, "m_Rod10SpriteRenderer").gameObject.activeSelf);
            Assert.Same(powers[2], Renderer(rod, "m_PowSpriteRenderer").sprite);

            // Value 0 is raised to 1, TenPow −1 to 0, and alpha −1 to 0.
            rod.Configure(new RodConfig { Value = 0, TenPow = -1, Alpha = -1f });
            Assert.Equal((1, 0, 0f), (rod.Value, rod.TenPow, rod.Alpha));
            Assert.Same(round[0], Renderer(rod, "m_RodSpriteRenderer").sprite);
            Assert.False(Renderer(rod, "m_Rod10SpriteRenderer").gameObject.activeSelf);
            // At power 0 the power renderer shows no sprite.
            Assert.Null(Renderer(rod, "m_PowSpriteRenderer").sprite);

            Assert.True(rod.CanConfig(new NumConfig()));
            // A NumConfig also configures the rod, and its TenPower 1 selects powers[0].
            rod.Configure(new NumConfig { Value = 4, TenPower = 1 });
            Assert.Equal((4, 1), (rod.Value, rod.TenPow));
            Assert.Same(powers[0], Renderer(rod, "m_PowSpriteRenderer").sprite);
        }
    }
}
