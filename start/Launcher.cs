// The start: does the Unity player's part for one product, then reads typed commands, one a line (see Commands).
using System;
using UnityEngine;

namespace Start
{
    public static class Launcher
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1 || args.Length > 2 || !Products.Exists(args[0]))
            {
                Console.Error.WriteLine($"usage: dotnet run --project start -- <{string.Join("|", Products.Names)}> [backend seed file]");
                return 2;
            }
            Products.Boot(args[0], args.Length > 1 ? args[1] : null);
            var commands = new Commands(Console.Out);
            string line;
            while ((line = Console.In.ReadLine()) != null && commands.Run(line)) { }
            Host.Quit();
            Servers.Stop();
            return 0;
        }
    }
}
