// Stand-in for UnityEngine.Mesh (Unity engine; Unity can't run here): vertex data kept in arrays that are
// handed out as copies, as in Unity; bounds computed from the vertices; blend shapes kept by frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        [Serializable]
        private sealed class BlendShapeFrame
        {
            public string shape;
            public float weight;
            public Vector3[] deltaVertices, deltaNormals, deltaTangents;
        }

        private Vector3[] m_Vertices = new Vector3[0];
        private Vector3[] m_Normals = new Vector3[0];
        private Vector4[] m_Tangents = new Vector4[0];
        private Color32[] m_Colors = new Color32[0];
        private Vector2[][] m_UV = { new Vector2[0], new Vector2[0] };
        private List<int[]> m_SubMeshes = new List<int[]> { new int[0] };
        private List<BlendShapeFrame> m_Frames = new List<BlendShapeFrame>();
        private Bounds m_Bounds;

        public Mesh()
        {
            name = "";
        }

        public bool isReadable => true;

        public int vertexCount => m_Vertices.Length;

        public int blendShapeCount => m_Frames.Select(f => f.shape).Distinct().Count();

        public Bounds bounds
        {
            get => m_Bounds;
            set => m_Bounds = value;
        }

        public int subMeshCount
        {
            get => m_SubMeshes.Count;
            set
            {
                while (m_SubMeshes.Count < value)
                    m_SubMeshes.Add(new int[0]);
                if (value >= 0 && m_SubMeshes.Count > value)
                    m_SubMeshes.RemoveRange(value, m_SubMeshes.Count - value);
            }
        }

        /// <summary>Unity refuses a per-vertex array whose length is not the vertex count.</summary>
        private bool Fits(Array data, string what)
        {
            if (data == null || data.Length == 0 || data.Length == m_Vertices.Length)
                return true;
            Debug.LogError("Mesh." + what + " is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
            return false;
        }

        private static T[] Copy<T>(T[] a) => (T[])a.Clone();

        public Vector3[] vertices
        {
            get => Copy(m_Vertices);
            set
            {
                m_Vertices = value == null ? new Vector3[0] : Copy(value);
                RecalculateBounds();
            }
        }

        public Vector3[] normals
        {
            get => Copy(m_Normals);
            set
            {
                if (Fits(value, "normals"))
                    m_Normals = value == null ? new Vector3[0] : Copy(value);
            }
        }

        public Vector4[] tangents
        {
            get => Copy(m_Tangents);
            set
            {
                if (Fits(value, "tangents"))
                    m_Tangents = value == null ? new Vector4[0] : Copy(value);
            }
        }

        public Color32[] colors32
        {
            get => Copy(m_Colors);
            set
            {
                if (Fits(value, "colors"))
                    m_Colors = value == null ? new Color32[0] : Copy(value);
            }
        }

        public Color[] colors
        {
            get => m_Colors.Select(c => (Color)c).ToArray();
            set => colors32 = value?.Select(c => (Color32)c).ToArray();
        }

        public Vector2[] uv { get => GetUV(0); set => SetUV(0, value); }
        public Vector2[] uv2 { get => GetUV(1); set => SetUV(1, value); }

        private Vector2[] GetUV(int channel) => Copy(m_UV[channel]);

        private void SetUV(int channel, Vector2[] value)
        {
            if (Fits(value, "uv"))
                m_UV[channel] = value == null ? new Vector2[0] : Copy(value);
        }

        /// <summary>All the triangles of every sub-mesh.</summary>
        public int[] triangles
        {
            get => m_SubMeshes.SelectMany(t => t).ToArray();
            set
            {
                m_SubMeshes = new List<int[]> { value == null ? new int[0] : Copy(value) };
                RecalculateBounds();
            }
        }

        public void GetVertices(List<Vector3> vertices)
        {
            vertices.Clear();
            vertices.AddRange(m_Vertices);
        }

        public void SetVertices(List<Vector3> inVertices) => vertices = inVertices.ToArray();

        public void SetVertices(Vector3[] inVertices) => vertices = inVertices;

        public void GetNormals(List<Vector3> normals)
        {
            normals.Clear();
            normals.AddRange(m_Normals);
        }

        public void SetNormals(List<Vector3> inNormals) => normals = inNormals.ToArray();

        public void SetNormals(Vector3[] inNormals) => normals = inNormals;

        public void GetTangents(List<Vector4> tangents)
        {
            tangents.Clear();
            tangents.AddRange(m_Tangents);
        }

        public void SetColors(List<Color32> inColors) => colors32 = inColors.ToArray();

        public void SetColors(Color32[] inColors) => colors32 = inColors;

        public int[] GetTriangles(int submesh) => Copy(m_SubMeshes[submesh]);

        public void SetTriangles(int[] triangles, int submesh, bool calculateBounds = true)
        {
            subMeshCount = Mathf.Max(subMeshCount, submesh + 1);
            m_SubMeshes[submesh] = triangles == null ? new int[0] : Copy(triangles);
            if (calculateBounds)
                RecalculateBounds();
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0)
            {
                m_Bounds = default;
                return;
            }
            Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (Vector3 v in m_Vertices)
                b.Encapsulate(v);
            m_Bounds = b;
        }

        /// <summary>Each vertex gets the sum of the normals of the triangles around it, weighted by their areas.</summary>
        public void RecalculateNormals()
        {
            Vector3[] n = new Vector3[m_Vertices.Length];
            foreach (int[] tris in m_SubMeshes)
                for (int i = 0; i + 2 < tris.Length; i += 3)
                {
                    Vector3 a = m_Vertices[tris[i]], b = m_Vertices[tris[i + 1]], c = m_Vertices[tris[i + 2]];
                    Vector3 face = Vector3.Cross(b - a, c - a);
                    n[tris[i]] += face;
                    n[tris[i + 1]] += face;
                    n[tris[i + 2]] += face;
                }
            for (int i = 0; i < n.Length; i++)
                n[i] = n[i].normalized;
            m_Normals = n;
        }

        public void RecalculateTangents()
        {
            m_Tangents = Enumerable.Repeat(new Vector4(1f, 0f, 0f, 1f), m_Vertices.Length).ToArray();
        }

        public void MarkDynamic()
        {
        }

        public void Clear(bool keepVertexLayout = true)
        {
            m_Vertices = new Vector3[0];
            m_Normals = new Vector3[0];
            m_Tangents = new Vector4[0];
            m_Colors = new Color32[0];
            m_UV = new[] { new Vector2[0], new Vector2[0] };
            m_SubMeshes = new List<int[]> { new int[0] };
            m_Bounds = default;
        }

        // ---- Blend shapes ----

        private List<string> ShapeNames() => m_Frames.Select(f => f.shape).Distinct().ToList();

        private List<BlendShapeFrame> Frames(int shapeIndex)
        {
            List<string> names = ShapeNames();
            if (shapeIndex < 0 || shapeIndex >= names.Count)
                throw new ArgumentException("Index out of bounds: blend shape index " + shapeIndex);
            return m_Frames.Where(f => f.shape == names[shapeIndex]).ToList();
        }

        public string GetBlendShapeName(int shapeIndex) => ShapeNames()[shapeIndex];

        public int GetBlendShapeIndex(string blendShapeName) => ShapeNames().IndexOf(blendShapeName);

        public int GetBlendShapeFrameCount(int shapeIndex) => Frames(shapeIndex).Count;

        public float GetBlendShapeFrameWeight(int shapeIndex, int frameIndex) => Frames(shapeIndex)[frameIndex].weight;

        public void GetBlendShapeFrameVertices(int shapeIndex, int frameIndex, Vector3[] deltaVertices, Vector3[] deltaNormals, Vector3[] deltaTangents)
        {
            BlendShapeFrame f = Frames(shapeIndex)[frameIndex];
            f.deltaVertices?.CopyTo(deltaVertices, 0);
            if (deltaNormals != null)
                f.deltaNormals?.CopyTo(deltaNormals, 0);
            if (deltaTangents != null)
                f.deltaTangents?.CopyTo(deltaTangents, 0);
        }

        public void AddBlendShapeFrame(string shapeName, float frameWeight, Vector3[] deltaVertices, Vector3[] deltaNormals, Vector3[] deltaTangents)
        {
            m_Frames.Add(new BlendShapeFrame
            {
                shape = shapeName,
                weight = frameWeight,
                deltaVertices = deltaVertices == null ? null : Copy(deltaVertices),
                deltaNormals = deltaNormals == null ? null : Copy(deltaNormals),
                deltaTangents = deltaTangents == null ? null : Copy(deltaTangents),
            });
        }

        public void ClearBlendShapes() => m_Frames.Clear();
    }
}
