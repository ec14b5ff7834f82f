// Boots the family app as the start does (servers' stand-ins, "TellaRelIntro" with the manager and the launch), in a
// persistent-data folder of its own; Account's Tap, Type, Shows and Dialog drive it as a user would.
using System;
using System.IO;
using Start;
using TellaRel;
using UnityEngine;

namespace Tests
{
    public static class Family
    {
        public const string Seed = "../../../../stubs/Servers/TellaRel/seed.json";

        /// <summary>Launches the app: a new stub user is signed in and, without access, the paywall opens.</summary>
        public static void Boot(string seedPath = Seed, int frames = 200)
        {
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Directory.CreateTempSubdirectory("bignumbers-test").FullName);
            Products.Boot("family", seedPath);
            Host.RunFrames(frames);
        }

        public static TellaRelManager Manager => TellaRelManager.Instance;
    }
}
