// Stand-in for Unity's Input (part of the Unity engine stand-in): the keys and fingers are what the host feeds in;
// the first finger also moves the mouse pointer and presses its left button, as Unity simulates the mouse with touches.
using System.Collections.Generic;
using System.Linq;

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
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public static class Input
    {
        // A finger the host puts down: where it is in each frame, from the one it begins in to the one it ends in.
        sealed class Stroke
        {
            public int fingerId;
            public Vector2[] path;
            public int frame = -1;
            public bool mouse;
        }

        static readonly List<Stroke> pendingStrokes = new();
        static readonly List<Stroke> strokes = new();
        static Touch[] currentTouches = new Touch[0];
        static Vector3 mouse;
        static bool mouseHeld, mouseDown, mouseUp;

        /// <summary>The fingers that touch the screen this frame: the host's touches begin in the next frame and end in the one after it.</summary>
        public static Touch[] touches => (Touch[])currentTouches.Clone();
        public static int touchCount => currentTouches.Length;
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool simulateMouseWithTouches { get; set; } = true;
        public static bool mousePresent => true;
        public static bool touchSupported => true;

        public static Touch GetTouch(int index) => currentTouches[index];

        /// <summary>The pointer: as Unity does, the first finger moves it and presses its left button.</summary>
        public static Vector3 mousePosition => mouse;
        public static Vector2 mouseScrollDelta => Vector2.zero;

        public static bool GetMouseButton(int button) => button == 0 && (mouseHeld || mouseDown);
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
        public static bool GetMouseButtonUp(int button) => button == 0 && mouseUp;

        // The input manager's default buttons that the code names.
        public static bool GetButton(string buttonName) => buttonName == "Fire1" ? GetMouseButton(0) || GetKey(KeyCode.LeftControl) : false;
        public static bool GetButtonDown(string buttonName) => buttonName == "Fire1" ? GetMouseButtonDown(0) || GetKeyDown(KeyCode.LeftControl) : false;
        public static bool GetButtonUp(string buttonName) => buttonName == "Fire1" ? GetMouseButtonUp(0) || GetKeyUp(KeyCode.LeftControl) : false;

        internal static void Touch(Vector2 position) => Touch(new[] { position });

        /// <summary>A finger that goes down at the path's first point, is at the next points in the next frames, and lifts at the last.</summary>
        internal static void Touch(Vector2[] path)
        {
            int id = 0;
            while (strokes.Concat(pendingStrokes).Any(s => s.fingerId == id)) id++;
            pendingStrokes.Add(new Stroke { fingerId = id, path = path });
        }

        /// <summary>The mouse's left button pressed at the path's first point, the pointer at the next points in the next
        /// frames, released at the last: no finger touches the screen (a desktop player, the editor).</summary>
        internal static void Mouse(Vector2[] path) => pendingStrokes.Add(new Stroke { fingerId = -1, path = path, mouse = true });

        /// <summary>True while a finger the host put down has not lifted yet.</summary>
        internal static bool Touching => pendingStrokes.Count > 0 || strokes.Any(s => s.frame < s.path.Length);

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

        static GameObject mouseTarget;

        // Unity's OnMouseDown/Drag/Up/UpAsButton: to the object whose collider the main camera shows under the pointer.
        internal static void SendMouseEvents()
        {
            if (mouseDown)
            {
                mouseTarget = UnderMouse();
                SendMouse(mouseTarget, "OnMouseDown");
            }
            else if (mouseHeld) SendMouse(mouseTarget, "OnMouseDrag");
            if (mouseUp && mouseTarget)
            {
                GameObject target = mouseTarget;
                mouseTarget = null;
                SendMouse(target, "OnMouseUp");
                if (UnderMouse() == target) SendMouse(target, "OnMouseUpAsButton");
            }
        }

        static GameObject UnderMouse()
        {
            Camera camera = Camera.main;
            return camera != null && Physics.Raycast(camera.ScreenPointToRay(mouse), out RaycastHit hit) ? hit.collider.gameObject : null;
        }

        static void SendMouse(GameObject target, string message)
        {
            if (!target) return;
            foreach (MonoBehaviour behaviour in target.GetComponents<MonoBehaviour>())
            {
                if (behaviour && behaviour.isActiveAndEnabled) Engine.Message(behaviour, message);
            }
        }

        internal static void NextFrame()
        {
            strokes.RemoveAll(s => s.frame >= s.path.Length);
            strokes.AddRange(pendingStrokes);
            pendingStrokes.Clear();
            var next = new List<Touch>();
            Touch? pointer = null;
            foreach (Stroke stroke in strokes)
            {
                stroke.frame++;
                int i = System.Math.Min(stroke.frame, stroke.path.Length - 1);
                Vector2 delta = stroke.frame == 0 ? Vector2.zero : stroke.path[i] - stroke.path[System.Math.Min(stroke.frame - 1, stroke.path.Length - 1)];
                TouchPhase phase = stroke.frame == 0 ? TouchPhase.Began
                    : stroke.frame >= stroke.path.Length ? TouchPhase.Ended
                    : delta == Vector2.zero ? TouchPhase.Stationary : TouchPhase.Moved;
                var touch = new Touch { fingerId = stroke.fingerId, position = stroke.path[i], deltaPosition = delta, phase = phase, tapCount = 1 };
                if (!stroke.mouse) next.Add(touch);
                if (pointer == null && (stroke.mouse || simulateMouseWithTouches)) pointer = touch;
            }
            currentTouches = next.ToArray();
            mouseDown = mouseUp = false;
            if (pointer is Touch finger)
            {
                mouse = finger.position;
                mouseDown = finger.phase == TouchPhase.Began;
                mouseUp = finger.phase == TouchPhase.Ended;
                mouseHeld = !mouseUp;
            }
            else if (mouseHeld)
            {
                mouseHeld = false;
                mouseUp = true;
            }
            up.Clear();
            up.UnionWith(down);
            down.Clear();
            down.UnionWith(pending);
            pending.Clear();
        }

        internal static void Reset()
        {
            pendingStrokes.Clear();
            strokes.Clear();
            currentTouches = new Touch[0];
            mouse = Vector3.zero;
            mouseHeld = mouseDown = mouseUp = false;
            mouseTarget = null;
            multiTouchEnabled = simulateMouseWithTouches = true;
            pending.Clear();
            down.Clear();
            up.Clear();
        }
    }
}
