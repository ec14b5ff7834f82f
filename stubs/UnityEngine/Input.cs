// Stand-in for Unity's Input (part of the Unity engine stand-in): the keys are what the host feeds in.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, KeypadEnter = 271, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306,
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> pending = new();
        static readonly HashSet<KeyCode> down = new();
        static readonly HashSet<KeyCode> up = new();

        public static bool anyKey => down.Count > 0;
        public static bool anyKeyDown => down.Count > 0;

        public static bool GetKey(KeyCode key) => down.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);

        // A pressed key is down during the next frame and released in the frame after it.
        internal static void Press(KeyCode key) => pending.Add(key);

        internal static void NextFrame()
        {
            up.Clear();
            up.UnionWith(down);
            down.Clear();
            down.UnionWith(pending);
            pending.Clear();
        }

        internal static void Reset()
        {
            pending.Clear();
            down.Clear();
            up.Clear();
        }
    }
}
