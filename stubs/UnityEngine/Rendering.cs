// Stand-in for Unity's renderers, materials and textures (part of the Unity engine stand-in): nothing is drawn; a
// renderer keeps its own material, a material its texture, a texture its size.
using System.Linq;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    /// <summary>Keeps its pixels (white at first), so that code that draws into a texture reads back what it drew.</summary>
    public class Texture2D : Texture
    {
        Color[] pixels;

        public Texture2D() { }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        static Texture2D white;

        public static Texture2D whiteTexture => white ??= new Texture2D(4, 4) { name = "UnityWhite" };

        Color[] Pixels => pixels ??= Enumerable.Repeat(Color.white, width * height).ToArray();

        public Color GetPixel(int x, int y) => Pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && x < width && y >= 0 && y < height) Pixels[y * width + x] = color;
        }

        public Color[] GetPixels() => (Color[])Pixels.Clone();

        public void SetPixels(Color[] colors) => pixels = (Color[])colors.Clone();

        public void Apply() { }
    }

    /// <summary>A texture a camera or a video renders into; nothing is rendered.</summary>
    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
        }

        public int depth { get; set; }

        public void Release() { }
    }

    /// <summary>Keeps the shader properties set on it; color and mainTexture are "_Color" and "_MainTex".</summary>
    public class Material : Object
    {
        readonly System.Collections.Generic.Dictionary<string, object> properties = new();

        public Material() { }

        public Material(Material source)
        {
            foreach (var pair in source.properties) properties[pair.Key] = pair.Value;
        }

        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }

        public void SetFloat(string name, float value) => properties[name] = value;
        public float GetFloat(string name) => properties.TryGetValue(name, out object v) && v is float f ? f : 0f;
        public void SetColor(string name, Color value) => properties[name] = value;
        public Color GetColor(string name) => properties.TryGetValue(name, out object v) && v is Color c ? c : Color.white;
        public void SetTexture(string name, Texture value) => properties[name] = value;
        public Texture GetTexture(string name) => properties.TryGetValue(name, out object v) ? v as Texture : null;
        public bool HasProperty(string name) => properties.ContainsKey(name);
    }

    public class Renderer : Component
    {
        Material instance;
        [SerializeField] Material m_SharedMaterial;
        [SerializeField] bool m_Enabled = true;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }

        /// <summary>The renderer's own material, made on first use (a copy of the shared one) as Unity's is.</summary>
        public Material material
        {
            get => instance ??= m_SharedMaterial != null ? new Material(m_SharedMaterial) : new Material();
            set => instance = m_SharedMaterial = value;
        }

        public Material sharedMaterial { get => instance ?? m_SharedMaterial; set => m_SharedMaterial = value; }
        [field: SerializeField] public int sortingOrder { get; set; }
        [field: SerializeField] public string sortingLayerName { get; set; } = "Default";
        public bool isVisible => enabled && gameObject.activeInHierarchy;

        /// <summary>The world-space box of the object's unit quad: nothing has a mesh.</summary>
        public virtual Bounds bounds => new(transform.position, Vector3.Scale(transform.lossyScale, new Vector3(1f, 1f, 0f)));
    }

    public class MeshRenderer : Renderer { }

    public enum SpriteDrawMode { Simple = 0, Sliced = 1, Tiled = 2 }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Color m_Color = Color.white;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Color color { get => m_Color; set => m_Color = value; }
        [field: SerializeField] public bool flipX { get; set; }
        [field: SerializeField] public bool flipY { get; set; }
        [field: SerializeField] public SpriteDrawMode drawMode { get; set; }
        [field: SerializeField] public Vector2 size { get; set; } = Vector2.one;

        /// <summary>The world-space box around the sprite (none without a sprite).</summary>
        public override Bounds bounds
        {
            get
            {
                if (m_Sprite == null) return new Bounds(transform.position, Vector3.zero);
                Bounds local = m_Sprite.bounds;
                var world = new Bounds(transform.TransformPoint(local.center), Vector3.zero);
                for (int corner = 0; corner < 4; corner++)
                {
                    world.Encapsulate(transform.TransformPoint(local.center + Vector3.Scale(local.extents, new Vector3((corner & 1) == 0 ? -1f : 1f, (corner & 2) == 0 ? -1f : 1f, 0f))));
                }
                return world;
            }
        }
    }

    public enum TextAlignment { Left = 0, Center = 1, Right = 2 }

    /// <summary>Text drawn in the world (with the object's MeshRenderer); nothing is drawn, the text is kept.</summary>
    public class TextMesh : Component
    {
        [SerializeField] string m_Text = "";
        [SerializeField] Color m_Color = Color.white;

        public string text { get => m_Text; set => m_Text = value; }
        public Color color { get => m_Color; set => m_Color = value; }
        [field: SerializeField] public Font font { get; set; }
        [field: SerializeField] public int fontSize { get; set; }
        [field: SerializeField] public float characterSize { get; set; } = 1f;
        [field: SerializeField] public TextAnchor anchor { get; set; }
        [field: SerializeField] public TextAlignment alignment { get; set; }
    }
}

namespace UnityEngine.Rendering
{
    /// <summary>Sorts a group of renderers as one; nothing is drawn.</summary>
    public class SortingGroup : Behaviour
    {
        [field: SerializeField] public int sortingOrder { get; set; }
        [field: SerializeField] public string sortingLayerName { get; set; } = "Default";
    }
}
