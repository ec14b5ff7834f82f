// Boots the game as the start does (the ProjectContext with the app's installer asset, "ScIntroPuzzle"), in a
// persistent-data folder of its own; a finger on the game's touchables as the start's tap and drag put it. Account's
// Tap (UI buttons), Shows and ActiveScene drive the rest.
using System;
using System.IO;
using Start;
using UnityEngine;
using Xunit;

namespace Tests
{
    public static class Game
    {
        /// <summary>Launches the game: the intro menu's bubbles are up after the frames.</summary>
        public static void Boot(int frames = 200)
        {
            // Each boot gets a new temporary data folder, so saves from an earlier test never
            // carry over.
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Directory.CreateTempSubdirectory("bignumbers-test").FullName);
            Products.Boot("game");
            Host.RunFrames(frames);
        }

        /// <summary>A finger down then up where the main camera shows the touchable at the path, then frames.</summary>
        public static void Touch(string path, int frames = 60) => Touch(ScreenPoint(path), frames);

        public static void Touch(GameObject target, int frames = 60) => Touch(Host.ScreenPoint(target).Value, frames);

        static void Touch(Vector2 point, int frames)
        {
            Host.Touch(point);
            RunWhileTouching();
            Host.RunFrames(frames);
        }

        /// <summary>A finger down on the first object, moved to the second over frames, lifted there; then frames.</summary>
        public static void Drag(string fromPath, string toPath, int frames = 60)
        {
            Host.Drag(ScreenPoint(fromPath), ScreenPoint(toPath));
            RunWhileTouching();
            Host.RunFrames(frames);
        }

        public static Vector2 ScreenPoint(string path)
        {
            Assert.True(Account.Shows(path), $"no object on screen at {path}");
            // Null when no main camera shows the object, which is reported separately from the
            // object being off screen.
            Vector2? point = Host.ScreenPoint(GameObject.Find(path));
            Assert.True(point != null, $"no main camera shows {path}");
            return point.Value;
        }

        static void RunWhileTouching()
        {
            // Runs at least one frame even if the finger has already lifted, then keeps going
            // until it has.
            do Host.RunFrame();
            while (Host.Touching);
        }

        static readonly string[] NumberNames = { "One", "Two", "Three", "Four", "Five", "Six", "Seven", "Eight", "Nine" };

        /// <summary>The number (1..9) that the age gate's word at the path names, read in the current language.</summary>
        public static int AgeGateNumber(string path)
        {
            string word = GameObject.Find(path).GetComponent<TextMesh>().text;
            // Index 0 ("One") gives 1. A word that matches no name gives -1 + 1 = 0.
            return Array.FindIndex(NumberNames, name => TalreLin.BigNumbers.App.ProfileContextManager.Instance.TextManager.Get("Number." + name) == word) + 1;
        }

        /// <summary>Taps the two numbers that the open age gate asks for, in order, each after the last one's bounce.</summary>
        public static void PassAgeGate()
        {
            // Both numbers are read before any tap, since tapping can change the gate. The 40
            // frames after each tap cover its bounce.
            int x = AgeGateNumber("AgeGate/Root/X"), y = AgeGateNumber("AgeGate/Root/Y");
            Touch("AgeGate/Root/" + x, 40);
            Touch("AgeGate/Root/" + y, 40);
        }
    }
}
