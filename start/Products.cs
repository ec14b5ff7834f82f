// What the Unity player holds for each product: its ProjectContext, its scenes (see Scenes) and its first scene.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Start
{
    public static class Products
    {
        static readonly Dictionary<string, (string firstScene, Action registerScenes, Action<string> servers)> products = new()
        {
            ["game"] = ("ScIntroPuzzle", Scenes.RegisterGame, null),
            ["account"] = ("ScLoginAccess", Scenes.RegisterAccount, Servers.Start),
            ["family"] = ("TellaRelIntro", Scenes.RegisterFamily, Servers.StartFamily),
        };

        public static IEnumerable<string> Names => products.Keys;

        public static bool Exists(string product) => products.ContainsKey(product);

        /// <summary>Starts the servers' stand-ins that the product calls (the backend from the seed file, if one is named),
        /// boots the engine and loads the product's first scene. As in Unity, the ProjectContext is created on first use
        /// (the first scene context that wakes, or the first code that asks for it), in the scene that is then active.</summary>
        public static void Boot(string product, string seedPath = null)
        {
            (string firstScene, Action registerScenes, Action<string> servers) = products[product];
            servers?.Invoke(seedPath);
            // After the engine's reset, so that the prefabs and the scenes load the same assets (Resources' cache is reset at boot).
            Host.Boot(firstScene, () =>
            {
                FrameClockScheduler.Install();
                registerScenes();
            });
            Host.RunFrame();
        }
    }
}
