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

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly List<Touch> pendingTouches = new();
        static Touch[] currentTouches = new Touch[0];

        /// <summary>The fingers that touch the screen this frame: the host's touches begin in the next frame and end in the one after it.</summary>
        public static Touch[] touches => (Touch[])currentTouches.Clone();
        public static int touchCount => currentTouches.Length;

        internal static void Touch(Vector2 position) => pendingTouches.Add(new Touch { fingerId = pendingTouches.Count, position = position, phase = TouchPhase.Began });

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
            var next = new List<Touch>();
            foreach (Touch touch in currentTouches) if (touch.phase == TouchPhase.Began) next.Add(new Touch { fingerId = touch.fingerId, position = touch.position, phase = TouchPhase.Ended });
            next.AddRange(pendingTouches);
            currentTouches = next.ToArray();
            pendingTouches.Clear();
            up.Clear();
            up.UnionWith(down);
            down.Clear();
            down.UnionWith(pending);
            pending.Clear();
        }

        internal static void Reset()
        {
            pendingTouches.Clear();
            currentTouches = new Touch[0];
            pending.Clear();
            down.Clear();
            up.Clear();
        }
    }
}
