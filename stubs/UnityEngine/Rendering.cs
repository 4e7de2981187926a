// Stand-in for Unity's engine (UnityEngine.Material, Shader, Texture, RenderTexture, Graphics, Renderer,
// MeshRenderer, SpriteRenderer, RenderSettings): materials keep the property values set on them;
// renderers keep their enabled flag, shared material and colour. Nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();

        /// <summary>The shader of that name (one object per name).</summary>
        public static Shader Find(string name)
        {
            Shader s;
            if (!s_shaders.TryGetValue(name, out s)) s_shaders[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> m_properties = new Dictionary<string, object>();

        readonly Shader m_shader;

        public Material(Shader shader)
        {
            m_shader = shader;
        }

        /// <summary>A new material with the source's name, shader and property values.</summary>
        public Material(Material source)
        {
            name = source.name;
            m_shader = source.m_shader;
            foreach (var p in source.m_properties) m_properties[p.Key] = p.Value;
        }

        public void SetColor(string propertyName, Color value) { m_properties[propertyName] = value; }
        public void SetFloat(string propertyName, float value) { m_properties[propertyName] = value; }
        public void SetInt(string propertyName, int value) { m_properties[propertyName] = (float)value; }
        public void SetVector(string propertyName, Vector4 value) { m_properties[propertyName] = value; }
        public void SetMatrix(string propertyName, Matrix4x4 value) { m_properties[propertyName] = value; }
        public void SetTexture(string propertyName, Texture value) { m_properties[propertyName] = value; }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    public class RenderTexture : Texture
    {
        static readonly List<RenderTexture> s_free = new List<RenderTexture>();

        public int depth { get; set; }

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
        }

        /// <summary>A pooled texture of that size (reused after ReleaseTemporary).</summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer)
        {
            for (int i = 0; i < s_free.Count; i++)
            {
                RenderTexture t = s_free[i];
                if (t.width == width && t.height == height && t.depth == depthBuffer) { s_free.RemoveAt(i); return t; }
            }
            return new RenderTexture(width, height, depthBuffer) { name = "TempBuffer" };
        }

        internal static void DropFree() { s_free.Clear(); }

        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (temp != null && !s_free.Contains(temp)) s_free.Add(temp);
        }
    }

    public static class Graphics
    {
        /// <summary>Copies source to dest through the material's shader: the stand-in has no GPU, so nothing is drawn.</summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat) {}
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material m_SharedMaterial;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public Material sharedMaterial { get { return m_SharedMaterial; } set { m_SharedMaterial = value; } }
    }

    public class MeshRenderer : Renderer {}

    public class SpriteRenderer : Renderer
    {
        [SerializeField] Color m_Color = Color.white;

        public Color color { get { return m_Color; } set { m_Color = value; } }
    }

    public static class RenderSettings
    {
        public static Material skybox { get; set; }
    }
}
