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
        private List<int[]> m_SubMeshes = new List<int[]> { new int[0] };
        private List<BlendShapeFrame> m_Frames = new List<BlendShapeFrame>();
        private Bounds m_Bounds;

        public Mesh()
        {
            name = "";
        }

        public int vertexCount => m_Vertices.Length;

        public int blendShapeCount => m_Frames.Select(f => f.shape).Distinct().Count();

        public Bounds bounds
        {
            get => m_Bounds;
            set => m_Bounds = value;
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

        public Color32[] colors32
        {
            get => Copy(m_Colors);
            set
            {
                if (Fits(value, "colors"))
                    m_Colors = value == null ? new Color32[0] : Copy(value);
            }
        }

        /// <summary>All the triangles of every sub-mesh.</summary>
        public int[] triangles
        {
            get => m_SubMeshes.SelectMany(t => t).ToArray();
            set
            {
                // Indices are not checked against the vertex count here; Unity logs an error and
                // refuses triangles that point past the vertices, while here RecalculateNormals
                // later throws on them.
                m_SubMeshes = new List<int[]> { value == null ? new int[0] : Copy(value) };
                RecalculateBounds();
            }
        }

        public void GetVertices(List<Vector3> vertices)
        {
            vertices.Clear();
            vertices.AddRange(m_Vertices);
        }

        public void SetVertices(Vector3[] inVertices) => vertices = inVertices;

        public void GetNormals(List<Vector3> normals)
        {
            normals.Clear();
            normals.AddRange(m_Normals);
        }

        public void SetNormals(Vector3[] inNormals) => normals = inNormals;

        /// <summary>
        /// This always gives an empty list in this stub, since nothing fills the tangents; Unity's
        /// tangents property and SetTangents do.
        /// </summary>
        public void GetTangents(List<Vector4> tangents)
        {
            tangents.Clear();
            tangents.AddRange(m_Tangents);
        }

        public void SetColors(Color32[] inColors) => colors32 = inColors;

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

        public int GetBlendShapeFrameCount(int shapeIndex) => Frames(shapeIndex).Count;

        public void GetBlendShapeFrameVertices(int shapeIndex, int frameIndex, Vector3[] deltaVertices, Vector3[] deltaNormals, Vector3[] deltaTangents)
        {
            BlendShapeFrame f = Frames(shapeIndex)[frameIndex];
            f.deltaVertices?.CopyTo(deltaVertices, 0);
            if (deltaNormals != null)
                f.deltaNormals?.CopyTo(deltaNormals, 0);
            if (deltaTangents != null)
                f.deltaTangents?.CopyTo(deltaTangents, 0);
        }

        /// <summary>
        /// No check is made here; Unity rejects a frame whose delta arrays differ in length from
        /// the vertex count or whose weight is not above the shape's previous frame.
        /// </summary>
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
    }
}
