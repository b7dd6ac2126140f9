/*
 * Lets a user reshape a target mesh at runtime with a brush. A mouse click raycasts onto the
 * target and moves a marker there, and axis input then pushes nearby vertices along the reference
 * camera's right and up vectors and along their normals. Before each edit, a copy of the vertices
 * goes into a capped undo list. Q pops copies from that list, O writes the current vertices to an
 * XML file through Save.MeshSave, and P reads them back. After every vertex change the mesh is
 * reassigned to the MeshCollider, so later clicks raycast against the edited shape.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;
using Random = UnityEngine.Random;

namespace MeshTools
{
    public class MeshEditor : MonoBehaviour
    {
        #region UI vars

        [Header("Run in a scene. Q: undo, O: save, P: load")]
        public MeshFilter Target;
        /// <summary>
        /// Reset to false every frame and set true only when a click's ray hits Target.
        /// </summary>
        public bool DEBUG_RayHit;
        /// <summary>
        /// Brush centre, set by a click and shifted in Modify by the mean vertex offset.
        /// </summary>
        public Transform hitIndicator;
        /// <summary>
        /// Supplies the x/y push directions, while mCam, the first camera found, casts the click
        /// ray.
        /// </summary>
        public Camera RelativeToCamera;

        #endregion UI vars

        #region private vars

        private Mesh m;
        private Transform t;
        public string FileName = "test_stock_01";
        private MeshCollider mc;
        private int shaderDebugHash;
        private Camera mCam;
        /// <summary>
        /// Each entry is a full copy of the vertex positions taken before one Modify call, with the
        /// newest last.
        /// </summary>
        private List<Vector3[]> Undo = new List<Vector3[]>(MAX_UNDO);

        #endregion private vars

        /// <summary>
        /// Displacement per frame per unit of input at distance zero, set to 0.001 in Start.
        /// </summary>
        public float Strength { get; set; }
        /// <summary>
        /// World-space radius around hitIndicator; vertices at or beyond this distance are left
        /// alone.
        /// </summary>
        public float MaxDist { get; set; }
        private string Dir { get { return Path.Combine(Application.dataPath, "MeshTools", "SavedMeshMods"); } }
        /// <summary>
        /// With the default FileName this resolves to MeshTools/SavedMeshMods/test_stock_01.xml
        /// under Application.dataPath.
        /// </summary>
        private string FullFileName { get { return Path.Combine(Dir, FileName + ".xml"); } }

        private const int MAX_UNDO = 50;
        private void Awake() {
            shaderDebugHash = Shader.PropertyToID("_Debug");
            mCam = FindObjectOfType(typeof(Camera)) as Camera;
            // Target.mesh returns a per-instance mesh, so edits leave the shared mesh asset
            // untouched.
            m = Target.mesh;
            t = Target.transform;
            mc = Target.GetComponent<MeshCollider>();
            Target.GetComponent<Renderer>().material.SetInt(shaderDebugHash, 1);
        }

        private void Start() {
            Strength = 0.001f;
            MaxDist = 0.03f;
        }

        private void Update() {
            DEBUG_RayHit = false;
            if (Input.GetMouseButtonUp(0)) {
                RaycastHit h;
                // Only a hit on Target moves the indicator; clicks elsewhere keep the previous
                // brush position.
                if (Physics.Raycast(mCam.ScreenPointToRay(Input.mousePosition), out h)) {
                    if (h.collider.gameObject == Target.gameObject) {
                        DEBUG_RayHit = true;
                        hitIndicator.position = h.point;
                    }
                }
                Debug.Log($"{this} ray hit: {DEBUG_RayHit} at: {h.collider} vs target: {Target} ");
            }

            //
            // get input
            float x = Input.GetAxisRaw("Horizontal");
            float y = Input.GetAxisRaw("Vertical");
            float z = 0;
            // Holding X gives z = -1, which moves vertices against their normals.
            if (Input.GetKey( KeyCode.X) ) {
                z = -1;
            }
            Modify(x, y, z);

            // GetKey rather than GetKeyDown, so holding Q undoes one step per frame.
            if (Input.GetKey(KeyCode.Q)) {
                TryUndo();
            }
            if (Input.GetKeyDown(KeyCode.O)) {
                SaveTheMesh();
            }
            if (Input.GetKeyDown(KeyCode.P)) {
                if (!TryLoadTheMesh()) {
                    Debug.LogError("Failed to load mesh from: " + FullFileName);
                }
            }
        }

        private void Modify(float x, float y, float z) {

            // Idle frames return here, before any undo copy is stored.
            if (x == 0 && y == 0 && z==0) {
                return;
            }
            Debug.Log($"Modify verts: {x} : {y} : {z}");

            Vector3[] points = m.vertices;
            // The copy is taken first so that undo restores the state before this frame.
            StoreUndo(points);
            Vector3[] norms = m.normals;
            int count = 0;
            Vector3 average = Vector3.zero;
            Vector3 hitI = hitIndicator.position;

            Vector3 camEdge = mCam.transform.right;
            for (int i = 0; i < points.Length; i++) {
                // Vertices are in local space and are converted to world space to compare with the
                // indicator.
                float d = Vector3.Distance(hitI, t.TransformPoint(points[i]));
                if (d < MaxDist) {
                    // Linear falloff: with MaxDist 0.03 and Strength 0.001, a vertex at d = 0.015
                    // gets att = 0.0005.
                    float att = Strength * ((MaxDist - d) / MaxDist);
                    count += 1;
                    Vector3 offset = Vector3.zero;

                    //
                    // 2020-01-08 - NEW BRUSH - push vertex direction
                    offset += norms[i] * att * z;

                    //
                    // 2020-01-08 - NEW BRUSH - offset x and y
                    offset += RelativeToCamera.transform.TransformVector( Vector3.right ) * att * x;
                    offset += RelativeToCamera.transform.TransformVector( Vector3.up) * att * y;

                    points[i] += offset;
                    average += offset;
                }
            }
            if (count > 0) {
                // The brush follows the surface it drags: offsets of 0.001 and 0.0005 along x move
                // the indicator 0.00075.
                hitIndicator.position += (average / (float)count);
            }
            m.vertices = points;

            // Reassigning the mesh updates the collider so that raycasts see the new shape.
            mc.sharedMesh = m;

        }

        private void TryUndo() {
            if (Undo.Count < 1) {
                Debug.Log("No undo.");
                return;
            }
            Vector3[] points = (Undo[Undo.Count - 1]);
            // Arrays compare by reference, and every entry is a fresh copy, so this removes
            // exactly the popped entry.
            Undo.Remove(points);
            m.vertices = points;
            mc.sharedMesh = m;
            Debug.Log($"Undo done, remaining steps: {Undo.Count}");
        }

        private void StoreUndo(Vector3[] points) {
            Debug.Log($"Storing undo, already stored: {Undo.Count}");
            // When the list is full the oldest entry is dropped, keeping the count at most
            // MAX_UNDO.
            if (Undo.Count == MAX_UNDO) {
                Undo.RemoveAt(0);
            }
            // A separate copy is required because Modify goes on to change points in place.
            List<Vector3> p = new List<Vector3>(points);
            Undo.Add(p.ToArray());
        }

        private void SaveTheMesh() {
            Debug.Log("Loading mesh from file: " + FullFileName);
            if (!Directory.Exists(Dir)) {
                Directory.CreateDirectory(Dir);
            }
            if (File.Exists(FullFileName)) {
                File.Delete(FullFileName);
            }
            // Create an instance of the XmlSerializer specifying type.
            XmlSerializer ser = new XmlSerializer(typeof(Save.MeshSave));

            using (XmlWriter w = XmlWriter.Create(FullFileName)) {
                // This local m shadows the mesh field, so this.m refers to the mesh.
                Save.MeshSave m = new Save.MeshSave(this.m.vertices);
                ser.Serialize(w, m);
            }
        }

        private bool TryLoadTheMesh() {
            // A missing folder or file returns false, which Update reports as an error.
            if (!Directory.Exists(Dir)) {
                return false;
            }
            if (!File.Exists(FullFileName)) {
                return false;
            }
            // Create an instance of the XmlSerializer specifying type.
            XmlSerializer ser = new XmlSerializer(typeof(Save.MeshSave));
            using (XmlReader r = XmlReader.Create(FullFileName)) {

                // Use the Deserialize method to restore the object's state
                if (ser.CanDeserialize(r)) {
                    Save.MeshSave m = (Save.MeshSave)ser.Deserialize(r);
                    this.m.vertices = m.GetVertices();
                    mc.sharedMesh = this.m;
                    return true;
                }
                return false;
            }
        }

        public void UserRequestSave() {
            SaveTheMesh();
        }

        public void UserRequestLoad() {
            // The success flag is discarded, so a failed load through this entry point is silent.
            TryLoadTheMesh();
        }
    }
}
