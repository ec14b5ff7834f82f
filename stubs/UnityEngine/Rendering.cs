// Stand-in for Unity's renderers, materials and textures (part of the Unity engine stand-in): nothing is drawn; a
// renderer keeps its own material, a material its texture, a texture its size.
namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public class Texture2D : Texture { }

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

    public class Material : Object
    {
        public Texture mainTexture { get; set; }
    }

    public class Renderer : Component
    {
        Material instance;

        /// <summary>The renderer's own material, made on first use as Unity's is.</summary>
        public Material material => instance ??= new Material();
    }

    public class MeshRenderer : Renderer { }
}
