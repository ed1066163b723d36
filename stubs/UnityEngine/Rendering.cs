// Stand-in for UnityEngine's Renderer, LineRenderer, TrailRenderer, MeshFilter, Mesh, Material, Shader and textures (Unity 4 API): state only, nothing is drawn.
namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material material { get; set; }
    }

    public sealed class LineRenderer : Renderer
    {
        internal Vector3[] positions = new Vector3[0];
        internal float startWidth, endWidth;
        internal Color startColor = Color.white, endColor = Color.white;

        public bool useWorldSpace { get; set; } = true;
        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
        public void SetVertexCount(int count) { System.Array.Resize(ref positions, count); }
        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
    }

    public sealed class TrailRenderer : Renderer
    {
    }

    public sealed class MeshFilter : Component
    {
        Mesh m;

        public Mesh mesh { get { return m ?? (m = new Mesh()); } }
    }

    public sealed class Mesh : Object
    {
        public Bounds bounds { get; internal set; }
    }

    public class Material : Object
    {
        public Material(Shader shader) { this.shader = shader; }

        public Shader shader { get; set; }
    }

    public sealed class Shader : Object
    {
        /// <summary>
        /// This always returns a new shader with the given name, even for names that don't exist,
        /// while Unity's Shader.Find returns null for an unknown shader.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Texture : Object
    {
    }

    public sealed class Texture2D : Texture
    {
        readonly Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public int width { get; }
        public int height { get; }
        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color; }
        /// <summary>
        /// This does nothing in the stub, while Unity uploads the pixels set so far to the GPU.
        /// </summary>
        public void Apply() { }
    }

    public class GUIElement : Behaviour
    {
    }

    public sealed class GUIText : GUIElement
    {
    }

    public sealed class GUITexture : GUIElement
    {
    }
}
