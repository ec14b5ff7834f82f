/*
 * Runs a NoomWall transition around a scene load and checks the manager's states and the wall's
 * geometry. The wall's camera and root sit under a DontDestroyOnLoad object so they outlive the
 * load of "Next". The task callback records the manager's state and whether every column closes
 * the screen, then loads the scene; the test records the state after one frame, runs until the
 * transition ends and checks that the wall has opened again. Columns reads the root's children as
 * pairs of nooms sharing an x.
 */
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using TalreLin.Transitions;
using TalreLin.Transitions.NoomWall;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Start.Scenes;
using State = TalreLin.Transitions.ITransitionerManager.TransitionState;

namespace Tests
{
    public class P3_TransitionTests
    {
        [Fact]
        public void P3_Transition_NoomWallCoversTheSceneLoad()
        {
            NoomTransitioner wall = null;
            Transform root = null;
            Play.Scene(() =>
            {
                GameObject persistent = Object("Transitions");
                GameObject.DontDestroyOnLoad(persistent);
                var cam = Object("Camera", persistent.transform).AddComponent<Camera>();
                root = Object("Root", persistent.transform).transform;
                // The noom prefab is made as an asset, so it is not itself part of the scene.
                var noom = Host.Asset(() => new GameObject("Noom"));
                Object("Block", noom.transform).AddComponent<MeshRenderer>();
                wall = Object("NoomWall", persistent.transform).AddComponent<NoomTransitioner>();
                Set(wall, "cam", cam);
                Set(wall, "root", root.gameObject);
                Set(wall, "numPrefab", noom);
                Set(wall, "numTextures", Enumerable.Range(0, 10).Select(_ => new Texture2D()).ToList());
                Set(wall, "introEase", new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1)));
                Set(wall, "outroEase", new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1)));
            });
            Host.RegisterScene("Next", () => Object("Next"));
            var manager = new TransitionerManager(null);
            var seen = new List<State>();
            bool covered = false;
            // The callback runs while the wall is closed, which is when covered is worked out.
            var transition = manager.Transition(wall, async _ =>
            {
                seen.Add(manager.State);
                // Covered means the lower noom stands at -5, the upper at 5 minus its height, and
                // the heights add to 10; e.g. lower height 4 spans -5 to -1 and upper height 6
                // stands at -1 up to 5, leaving no gap.
                covered = Columns(root).Any() && Columns(root).All(c => c.lower.y == -5 && c.upper.y == 5 - c.upper.v && c.lower.v + c.upper.v == 10);
                await SceneManager.LoadSceneAsync("Next");
            }).AsTask();
            Host.RunFrame();
            // After one frame the intro is running and the callback has not yet run, so this entry
            // comes first in seen.
            seen.Add(manager.State);
            Assert.True(Host.RunUntil(() => transition.IsCompleted, 600));
            // Rethrows any exception the transition or the callback raised.
            transition.GetAwaiter().GetResult();

            Assert.Equal(new[] { State.INTRO, State.TASK }, seen);
            Assert.True(covered);
            Assert.Equal(State.NONE, manager.State);
            Assert.True(SceneManager.GetSceneByName("Next").isLoaded);
            // By the end each lower noom's top is at or below -5 and each upper noom's bottom at
            // or above 5, so the wall is off the screen.
            Assert.All(Columns(root), c => Assert.True(c.lower.y + c.lower.v <= -5 && c.upper.y >= 5));
        }

        // Each column of the wall: its lower and upper noom, their height (the number) and their y.
        static IEnumerable<((float y, float v) lower, (float y, float v) upper)> Columns(Transform root) =>
            root.Cast<Transform>()
                .Select(n => (x: n.localPosition.x, y: n.localPosition.y, v: n.GetComponentInChildren<Renderer>().transform.localScale.y))
                .GroupBy(n => n.x)
                .Select(g => g.OrderBy(n => n.y).ToList())
                .Select(c => ((c[0].y, c[0].v), (c[1].y, c[1].v)));
    }
}
