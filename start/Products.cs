// What the Unity player holds for each product: its ProjectContext, its scenes (see Scenes) and its first scene.
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace Start
{
    public static class Products
    {
        static readonly Dictionary<string, (string firstScene, Action registerScenes)> products = new()
        {
            ["game"] = ("ScIntroPuzzle", Scenes.RegisterGame),
        };

        public static IEnumerable<string> Names => products.Keys;

        public static bool Exists(string product) => products.ContainsKey(product);

        /// <summary>Boots the engine, creates the ProjectContext and loads the product's first scene.</summary>
        public static void Boot(string product)
        {
            (string firstScene, Action registerScenes) = products[product];
            registerScenes();
            Host.RegisterResource("ProjectContext", Host.Asset(() => new GameObject("ProjectContext", typeof(ProjectContext))));
            Host.Boot(firstScene, ProjectContext.EnsureIsInitialized);
            Host.RunFrame();
        }
    }
}
