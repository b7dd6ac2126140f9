/*
 * Flattens a block under a moving drill. Each frame while active, vertices the drill swept over
 * are lowered to the drill's height and marked with full red and green colour. Only vertices whose
 * reference colour has some green may move. Shape tests vertex positions in world XZ against a
 * circle around the drill and a box spanning the drill's last and current positions, so fast moves
 * still cut a continuous path. ResetMesh restores the reference state.
 */
using Misc;
using UnityEngine;

namespace CyriLin{

	/// <summary>
	/// Shapes a block by lowering the vertices that a drill point passes over.
	/// </summary>
	[RequireComponent(typeof(MeshFilter), typeof(Renderer))]
    internal class ShapeableMillBlock : MonoBehaviour
    {
        [SerializeField] Mesh Reference;
        [SerializeField] float DrillRadius = 0.02f;
        [SerializeField] Transform DrillPoint;
        [SerializeField] bool DEBUG;
        /// <summary>
        /// The two tests in PointEnveloped; a vertex moves if either enabled test accepts it.
        /// </summary>
        [SerializeField] bool UseRadius = true, UseBox = true;
        public Renderer mRenderer { get; private set; }
        MeshFilter mFilter { get; set; }

        Vector3[] vertices;
        Vector3[] normals;
        Color32[] colors;
        bool[] affected;
        bool[] affectable;
        Vector3 lastPoint;
        Vector3 currentPoint;
        bool hasPoint;
        /// <summary>
        /// Grows by one for each vertex moved in each Shape call, not by distinct vertices.
        /// OnEnable uses it only to tell whether anything was cut.
        /// </summary>
        int lastDone;

        void Awake()
        {
            mFilter = GetComponent<MeshFilter>();
            mRenderer = GetComponent<Renderer>();
            mFilter.mesh = Reference;
        }

        void OnEnable()
        {
            // Re-enabling resets the mesh once anything has been cut, or when the arrays were
            // never loaded.
            if (lastDone > 0 || vertices == null || vertices.Length == 0)
            {
                ResetMesh();
                
            }
            lastDone = 0;
        }

        float boxMinX, boxMaxX, boxMinZ, boxMaxZ;
        public void ResetMesh()
        {
            vertices = (Vector3[])Reference.vertices.Clone();
            normals = (Vector3[])Reference.normals.Clone();
            colors = (Color32[])Reference.colors32.Clone();
            affectable = new bool[vertices.Length];
            affected = new bool[vertices.Length];
            for(int i = 0; i < affectable.Length; i++)
            {
                // Green above zero in the reference colours marks the region that may be milled;
                // because g is a byte, this means g of 1 or more.
                if(colors[i].g > 0.01f)
                {
                    affectable[i] = true;
                }
            }
            mFilter.mesh.SetVertices(Reference.vertices);
            mFilter.mesh.SetNormals(Reference.normals);
            mFilter.mesh.SetColors(Reference.colors32);
        }

        bool isActive;
        public void SetShapingActive(bool active)
        {
            isActive = active;
            // Each start of shaping sweeps from where the drill is then, not from where it stopped.
            hasPoint = false;
        }

        void Update()
        {
            if(isActive)
            Shape();
        }

        public void Shape()
        {
            int done = 0;
            // On the first call after SetShapingActive, the sweep starts and ends at the current
            // drill position, so the box shrinks to a square of side twice DrillRadius.
            lastPoint = hasPoint ? currentPoint : DrillPoint.position;
            hasPoint = true;
            currentPoint = DrillPoint.position;
            // Target height is the drill's y in the block's local space, matching the local vertex
            // positions it is written into.
            var l = transform.InverseTransformPoint(currentPoint).y;
            boxMaxX = Mathf.Max(currentPoint.x, lastPoint.x) + DrillRadius;
            boxMinX = Mathf.Min(currentPoint.x, lastPoint.x) - DrillRadius;
            boxMaxZ = Mathf.Max(currentPoint.z, lastPoint.z) + DrillRadius;
            boxMinZ = Mathf.Min(currentPoint.z, lastPoint.z) - DrillRadius;
            try
            {
                for (int i = 0; i < vertices.Length; i++)
                {
                    done++;
                    if (affectable[i] && PointEnveloped(transform.TransformPoint(vertices[i])))
                    {
                        // Moved vertices keep their x and z and take the drill height; their
                        // colour changes only the first time.
                        lastDone++;
                        vertices[i] = new Vector3(vertices[i].x, l, vertices[i].z);
                        if (!affected[i])
                        {
                            affected[i] = true;
                            colors[i] = new Color32(255, 255, 0, 0);
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError(string.Format("Failed Modifying Vertices for: {0} on vertex: {1}", this, done));
                Debug.LogError(string.Format("Vertex counts target: {0}, reference: {1}.", vertices.Length, Reference.vertexCount));
                Debug.LogError(e);
            }

            // Normals are uploaded unchanged from the reference.
            mFilter.mesh.SetVertices(vertices);
            mFilter.mesh.SetColors(colors);
            mFilter.mesh.SetNormals(normals);
        }

        /// <summary>
        /// Lowers every affectable vertex to the height of the last drill position, regardless of
        /// distance, and marks it. Only the arrays change, so the mesh shows the result on the next
        /// Shape call.
        /// </summary>
        public void SnapTo()
        {
            int done = 0;
            var l = transform.InverseTransformPoint(currentPoint).y;
            try
            {
                for (int i = 0; i < vertices.Length; i++)
                {
                    done++;
                    if (affectable[i])
                    {
                        vertices[i] = new Vector3(vertices[i].x, l, vertices[i].z);
                        if (!affected[i])
                        {
                            affected[i] = true;
                            colors[i] = new Color32(255, 255, 0, 0);
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError(string.Format("Failed Snapping Vertices for: {0} on vertex: {1}", this, done));
                Debug.LogError(e);
            }
        }

        private bool PointEnveloped(Vector3 pointWorldPos)
        {
            var v1 = pointWorldPos.x;
            var v2 = pointWorldPos.z;
          
            // The circle test builds 2D points from x and z, placing z in the y slot, so the
            // distance is measured in the horizontal plane.
            if (UseRadius && (Vector3.Distance(new Vector3(v1, v2), new Vector3(currentPoint.x, currentPoint.z)) < DrillRadius))
            {
                return true;
            }

            if (UseBox)
            {
                // The box bounds and the vertex coordinates are both in world space.
                if (v1 > boxMaxX)
                {
                    return false;
                }

                if (v1 < boxMinX)
                {
                    return false;
                }

                if (v2 > boxMaxZ)
                {
                    return false;
                }

                if (v2 < boxMinZ)
                {
                    return false;
                }
                return true;
            }
            return false;
        }
    }
}
