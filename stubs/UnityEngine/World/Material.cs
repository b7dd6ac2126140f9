// Stand-in for UnityEngine.Material and Shader (Unity engine; Unity can't run here):
// properties kept by Shader.PropertyToID id (names map to the same ids), keywords and tags kept; nothing
// is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        private static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        /// <summary>The render queue that materials of this shader use by default (Geometry).</summary>
        public int renderQueue { get; set; } = 2000;

        /// <summary>The shader of that name: made the first time it is asked for, then always the same one.</summary>
        public static Shader Find(string name)
        {
            if (name == null)
                return null;
            if (!shaders.TryGetValue(name, out Shader s))
                shaders[name] = s = new Shader { name = name };
            return s;
        }

        /// <summary>A stable id per property name.</summary>
        public static int PropertyToID(string name)
        {
            lock (ids)
            {
                if (!ids.TryGetValue(name, out int id))
                    ids[name] = id = ids.Count + 1;
                return id;
            }
        }
    }

    /// <summary>Property values by id: floats, vectors (and colours), textures with their scale and offset.</summary>
    [Serializable]
    internal sealed class MaterialProperty
    {
        public int id;
        public float number;
        public Vector4 vector;
        public Texture texture;
        public Vector4 scaleOffset = new Vector4(1f, 1f, 0f, 0f);
        public byte kind;

        public const byte Float = 1, Vector = 2, Tex = 3;
    }

    public class Material : Object
    {
        private static readonly int colorId = Shader.PropertyToID("_Color");

        [SerializeField] private Shader m_Shader;
        [SerializeField] private int m_RenderQueue = -1;
        [SerializeField] private List<MaterialProperty> properties = new List<MaterialProperty>();
        [SerializeField] private List<string> keywords = new List<string>();
        [SerializeField] private List<string> tags = new List<string>();

        private Material()
        {
        }

        public Material(Shader shader)
        {
            m_Shader = shader;
        }

        public Material(Material source)
        {
            m_Shader = source.m_Shader;
            name = source.name;
            CopyPropertiesFromMaterial(source);
        }

        public Shader shader
        {
            get => m_Shader;
            set => m_Shader = value;
        }

        /// <summary>-1 means the shader's queue, as in Unity.</summary>
        public int renderQueue
        {
            get => m_RenderQueue >= 0 ? m_RenderQueue : m_Shader != null ? m_Shader.renderQueue : 2000;
            set => m_RenderQueue = value;
        }

        public Color color
        {
            get => GetColor(colorId);
            set => SetColor(colorId, value);
        }

        private MaterialProperty Get(int id, byte kind) => properties.FirstOrDefault(p => p.id == id && p.kind == kind);

        private MaterialProperty Set(int id, byte kind)
        {
            MaterialProperty p = Get(id, kind);
            if (p == null)
                properties.Add(p = new MaterialProperty { id = id, kind = kind });
            return p;
        }

        public bool HasProperty(int nameID) => properties.Any(p => p.id == nameID);

        public void SetFloat(int nameID, float value) => Set(nameID, MaterialProperty.Float).number = value;

        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);

        public float GetFloat(int nameID) => Get(nameID, MaterialProperty.Float)?.number ?? 0f;

        public void SetInt(int nameID, int value) => SetFloat(nameID, value);

        public void SetInt(string name, int value) => SetFloat(name, value);

        public void SetVector(int nameID, Vector4 value) => Set(nameID, MaterialProperty.Vector).vector = value;

        public void SetColor(int nameID, Color value) => SetVector(nameID, value);

        /// <summary>A colour never set reads as white for _Color (Unity's default) and as clear black otherwise.</summary>
        public Color GetColor(int nameID) => Get(nameID, MaterialProperty.Vector)?.vector ?? (nameID == colorId ? Color.white : new Color(0f, 0f, 0f, 0f));

        public void SetTexture(int nameID, Texture value) => Set(nameID, MaterialProperty.Tex).texture = value;

        public Texture GetTexture(int nameID) => Get(nameID, MaterialProperty.Tex)?.texture;

        public void SetTextureScale(int nameID, Vector2 value)
        {
            MaterialProperty p = Set(nameID, MaterialProperty.Tex);
            p.scaleOffset = new Vector4(value.x, value.y, p.scaleOffset.z, p.scaleOffset.w);
        }

        public void EnableKeyword(string keyword)
        {
            if (!keywords.Contains(keyword))
                keywords.Add(keyword);
        }

        public void DisableKeyword(string keyword) => keywords.Remove(keyword);

        /// <summary>Override tags are kept as "tag=value" entries.</summary>
        public void SetOverrideTag(string tag, string val)
        {
            tags.RemoveAll(t => t.StartsWith(tag + "=", StringComparison.Ordinal));
            if (!string.IsNullOrEmpty(val))
                tags.Add(tag + "=" + val);
        }

        /// <summary>Copies every property value and keyword (the shader stays).</summary>
        public void CopyPropertiesFromMaterial(Material mat)
        {
            properties = mat.properties.Select(p => new MaterialProperty
            {
                id = p.id, kind = p.kind, number = p.number, vector = p.vector, texture = p.texture, scaleOffset = p.scaleOffset
            }).ToList();
            keywords = new List<string>(mat.keywords);
            tags = new List<string>(mat.tags);
            m_RenderQueue = mat.m_RenderQueue;
        }
    }
}
