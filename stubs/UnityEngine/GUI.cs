// Stand-in for Unity's immediate-mode GUI (part of the Unity engine stand-in). Nothing is drawn: the boxes and textures drawn
// in the last OnGUI pass are kept, so that the host can show them.
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
    }

    public class GUIStyle
    {
        public GUIStyle() { }

        public GUIStyle(GUIStyle other)
        {
            fontSize = other.fontSize;
            alignment = other.alignment;
            normal = new GUIStyleState { textColor = other.normal.textColor };
        }

        public int fontSize { get; set; }
        public TextAnchor alignment { get; set; }
        public GUIStyleState normal { get; set; } = new();
    }

    public class GUISkin : ScriptableObject
    {
        public GUIStyle box { get; set; } = new() { alignment = TextAnchor.UpperCenter };
    }

    public static class GUI
    {
        static GUISkin defaultSkin;
        static readonly List<(Rect, string)> drawn = new();
        static readonly List<(Rect, Texture)> drawnTextures = new();

        public static GUISkin skin => defaultSkin ??= ScriptableObject.CreateInstance<GUISkin>();
        public static Color color { get; set; } = Color.white;

        /// <summary>The boxes of the last OnGUI pass: where, and their text.</summary>
        public static IReadOnlyList<(Rect rect, string text)> Drawn => drawn;

        public static void Box(Rect position, string text) => Box(position, text, skin.box);

        public static void Box(Rect position, string text, GUIStyle style) => drawn.Add((position, text));

        /// <summary>The textures drawn in the last OnGUI pass: where, and which.</summary>
        public static IReadOnlyList<(Rect rect, Texture image)> DrawnTextures => drawnTextures;

        public static void DrawTexture(Rect position, Texture image) => drawnTextures.Add((position, image));

        internal static void BeginPass()
        {
            drawn.Clear();
            drawnTextures.Clear();
        }
    }
}
