// Stand-in for UnityEngine.Renderer, MeshRenderer, SkinnedMeshRenderer, SpriteRenderer and MeshFilter
// (Unity engine; Unity can't run here). Renderers keep their materials (renderer.material and
// meshFilter.mesh give a copy of their own on first use, as in Unity) and compute their world bounds;
// nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public abstract class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private Material[] m_Materials = new Material[0];
        /// <summary>The materials that this renderer copied for itself; the others are shared.</summary>
        [NonSerialized] private readonly List<Material> instances = new List<Material>();

        [field: SerializeField] public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;

        public bool enabled
        {
            get => m_Enabled;
            set => m_Enabled = value;
        }

        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set
            {
                if (m_Materials.Length == 0)
                    m_Materials = new Material[1];
                m_Materials[0] = value;
            }
        }

        private Material Instance(int slot)
        {
            Material m = m_Materials[slot];
            if (m == null || instances.Contains(m))
                return m;
            Material copy = new Material(m) { name = m.name + " (Instance)" };
            instances.Add(copy);
            m_Materials[slot] = copy;
            return copy;
        }

        /// <summary>This renderer's own copy of its first material, made on first use.</summary>
        public Material material
        {
            get => m_Materials.Length > 0 ? Instance(0) : null;
            set => sharedMaterial = value;
        }

        /// <summary>The drawn shape's box in local space, if it has one.</summary>
        internal virtual Bounds? LocalShape => null;

        public Bounds bounds => LocalShape is Bounds local ? WorldUtil.TransformBounds(local, transform.localToWorldMatrix) : new Bounds(transform.position, Vector3.zero);
    }

    public class MeshRenderer : Renderer
    {
        internal override Bounds? LocalShape => GetComponent<MeshFilter>() is MeshFilter f && f.sharedMesh != null ? f.sharedMesh.bounds : (Bounds?)null;
    }

    public class SkinnedMeshRenderer : Renderer
    {
        [SerializeField] private List<float> blendShapeWeights = new List<float>();

        [field: SerializeField] public Mesh sharedMesh { get; set; }

        internal override Bounds? LocalShape => sharedMesh != null ? sharedMesh.bounds : (Bounds?)null;

        public void SetBlendShapeWeight(int index, float value)
        {
            while (blendShapeWeights.Count <= index)
                blendShapeWeights.Add(0f);
            blendShapeWeights[index] = value;
        }
    }

    public class SpriteRenderer : Renderer
    {
        [field: SerializeField] public Sprite sprite { get; set; }
        [field: SerializeField] public Vector2 size { get; set; } = Vector2.one;

        internal override Bounds? LocalShape => sprite != null ? sprite.bounds : (Bounds?)null;
    }

    public class MeshFilter : Component
    {
        [SerializeField] private Mesh m_Mesh;
        [NonSerialized] private Mesh instance;

        public Mesh sharedMesh
        {
            get => m_Mesh;
            set => m_Mesh = value;
        }

        /// <summary>This filter's own copy of its mesh, made on first use (named "... Instance", as in Unity); a new
        /// empty mesh when none is set.</summary>
        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null)
                    m_Mesh = instance = new Mesh();
                else if (m_Mesh != instance)
                {
                    instance = Object.Instantiate(m_Mesh);
                    instance.name = m_Mesh.name + " Instance";
                    m_Mesh = instance;
                }
                return m_Mesh;
            }
            set => m_Mesh = value;
        }
    }
}
