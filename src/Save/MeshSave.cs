/*
 * Stores a mesh's vertex positions and 32-bit vertex colours as parallel per-component arrays that
 * XmlSerializer can write, and reads them back from XML files under
 * Application.dataPath/MeshTools/SavedMeshMods. LoadMeshFromFile applies a saved file's vertex
 * positions to its object's MeshFilter on Awake, then points any MeshCollider at the updated mesh.
 */
using System.IO;
using System.Xml.Serialization;
using System.Xml;
using UnityEngine;



namespace Save
{
    /// <summary>
    /// Loads FileName in Awake; if the file is missing or unreadable, the mesh is left as it was.
    /// </summary>
    internal class LoadMeshFromFile : MonoBehaviour
    {
        public string FileName;

        private void Awake()
        {
            var m = MeshSave.LOAD_FROM_FILE(FileName);

            var mf = GetComponent<MeshFilter>();
            if (mf && m != null)
            {
                // Only positions are applied; colours in the file are ignored.
                mf.mesh.vertices = m.GetVertices();
            }

            var mc = GetComponent<MeshCollider>();
            if (mc && mf)
            {
                // Reassigning sharedMesh makes the collider use the edited geometry instead of
                // what it had before.
                mc.sharedMesh = mf.mesh;
            }

            if (mf == null && mc == null)
            {
                Debug.LogWarning($"{this} is uselss as it is attached to an object without a mesh!");
            }
        }
    }

    [System.Serializable]
    public class MeshSave
    {
        /// <summary>
        /// Decided by X alone; SetVertices and ClearVertices always size X, Y and Z together.
        /// </summary>
        public bool HasVerts => X.Length > 0;
        public bool HasColors => R.Length > 0;

        /// <summary>
        /// Element i of X, Y and Z together form vertex i (likewise R, G, B, A for colour i).
        /// Arrays start empty, so the Has checks are false and the Get methods return empty arrays.
        /// </summary>
        public float[] X = new float[0];
        public float[] Y = new float[0];
        public float[] Z = new float[0];

        public byte[] R = new byte[0];
        public byte[] G = new byte[0];
        public byte[] B = new byte[0];
        public byte[] A = new byte[0];

        public MeshSave() { }

        public MeshSave(Mesh m)
        {
            SetVertices(m.vertices);
            SetColors(m.colors32);
        }

        public MeshSave(Vector3[] v)
        {
            SetVertices(v);
        }

        public void SetVertices(Vector3[] v)
        {
            X = new float[v.Length];
            Y = new float[v.Length];
            Z = new float[v.Length];
            for (int i = 0; i < v.Length; i++)
            {
                var vert = v[i];
                X[i] = vert.x;
                Y[i] = vert.y;
                Z[i] = vert.z;
            }
        }

        public void ClearVertices()
        {
            X = new float[0];
            Y = new float[0];
            Z = new float[0];
        }

        public void SetColors(Color32[] c)
        {
            R = new byte[c.Length];
            G = new byte[c.Length];
            B = new byte[c.Length];
            A = new byte[c.Length];
            for (int i = 0; i < c.Length; i++)
            {
                var col = c[i];
                R[i] = col.r;
                G[i] = col.g;
                B[i] = col.b;
                A[i] = col.a;
            }
        }

        public void ClearColors()
        {
            R = new byte[0];
            G = new byte[0];
            B = new byte[0];
            A = new byte[0];
        }

        /// <summary>
        /// Length is taken from X, so Y and Z must be at least as long.
        /// </summary>
        public Vector3[] GetVertices()
        {
            var v = new Vector3[X.Length];
            for (int i = 0; i < v.Length; i++)
            {
                v[i] = new Vector3(X[i], Y[i], Z[i]);
            }

            return v;
        }

        public Color32[] GetColors()
        {
            var c = new Color32[R.Length];
            for (int i = 0; i < c.Length; i++)
            {
                c[i] = new Color32(R[i], G[i], B[i], A[i]);
            }

            return c;
        }

        //Static Functions
        public static MeshSave LOAD_FROM_FILE(string fileName)
        {
            //Get the path of the Save File
            string savePath = Application.dataPath + "\\MeshTools" + "\\SavedMeshMods" + "\\" + fileName + ".xml";
            // The path is built with backslash separators. The method returns null when the file
            // does not exist or when its root element is not a MeshSave.
            Debug.Log("Loading mesh from file: " + savePath);

            //Make sure the file exists
            if (!File.Exists(savePath))
            {
                return null;
            }
            else
            {
                //read the file and convert it back into a usable class
                using (XmlReader reader = XmlReader.Create(savePath))
                {
                    var serializer = new XmlSerializer(typeof(MeshSave));
                    // CanDeserialize checks whether the reader's root element matches MeshSave
                    // before any read is attempted.
                    if (serializer.CanDeserialize(reader))
                    {
                        return ((MeshSave)serializer.Deserialize(reader));
                    }
                }
            }
            
            return null;
        }
    }
}
