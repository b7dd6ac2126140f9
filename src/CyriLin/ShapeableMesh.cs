/*
 * Morphs a part's mesh from a start shape to a finished shape under the cursor, then paints a
 * sanded state into its vertex colours. The start shape is the reference mesh plus its first
 * blend-shape frame, and the finished shape is the plain reference mesh. OnEnable loads both and
 * puts a fresh copy at the start shape on the filter and collider. A caller runs StartShaping,
 * then feeds raycast hits into Shape or Sand each frame; both count vertices that have reached
 * their goal and call the finishing callback once all have. Red vertex colour records shaping
 * progress and green records sanding.
 */
using EPOOutline;
using Misc;
using System;
using System.Collections.Generic;
using UnityEngine;
using Controllers;
using Debug = UnityEngine.Debug;
using I2.Loc;

namespace CyriLin{

	/// <summary>
	/// This component controls shaping behaviour of a mesh.
	/// attach it to the workpart's mesh clone prefab.
	/// </summary>
	[RequireComponent(typeof(MeshFilter), typeof(Outlinable), typeof(Renderer))]
	public class ShapeableMesh : MonoBehaviour, IClickable
    {
		/// <summary>
		/// Source mesh. It must have at least one blend shape with a frame; otherwise Awake logs an
		/// error and stops before allocating the working arrays.
		/// </summary>
		[SerializeField] Mesh Reference;
		[SerializeField] float ShapingSpeed = 0.1f;
		/// <summary>
		/// World distance from the hit point within which a vertex snaps straight to its goal.
		/// MaxDist is the outer reach, beyond which vertices are left alone.
		/// </summary>
		[SerializeField] float SnapDist = 0.002f;
		[SerializeField] float MaxDist = 0.1f;
		[SerializeField] float SurfaceSpeed = 10f;
		[SerializeField] bool DEBUG;

		public Action OnClickAction { get; set; }
		int idMode = Shader.PropertyToID("_Mode");

		Action shapingFinishedAction;
		Controllers.ShaderCtrl shadeControl;
		MeshFilter mFilter;
		MeshCollider mCollider;
		public Outlinable mOutline { get; private set; }
		public Renderer mRenderer { get; private set; }

		/// <summary>
		/// Working copies of the mesh being edited. The Before arrays hold the start shape
		/// (reference plus blend frame) and the After arrays hold the finished shape.
		/// </summary>
		Vector3[] vertices;
		Vector3[] normals;
		Vector4[] tangents;
		Vector3[] deltaVertices;
		Vector3[] deltaNormals;
		Vector3[] deltaTangents;
		Vector3[] verticesBefore;
		Vector3[] normalsBefore;
		Vector4[] tangentsBefore;
		Vector3[] verticesAfter;
		Vector3[] normalsAfter;
		Vector4[] tangentsAfter;
		Color32[] colors;
		/// <summary>
		/// Count of finished vertices at the last Shape or Sand call that made progress;
		/// StartShaping resets it to zero.
		/// </summary>
		int lastDone;
		Transform debugMark;

		void Awake(){
			mFilter = GetComponent<MeshFilter>();
			mOutline = GetComponent<Outlinable>();
			mRenderer = GetComponent<Renderer>();
			mCollider = GetComponent<MeshCollider>();
			shadeControl = GetComponent<Controllers.ShaderCtrl>();
			if (Reference.blendShapeCount == 0){
				Debug.LogError(string.Format("{0} failed Init, reference mesh: {1} doesn't have blend shapes!", this, Reference));
				return;
			}
			if (Reference.GetBlendShapeFrameCount(0) == 0){
				Debug.LogError(string.Format("{0} failed Init, reference mesh: {1} doesn't have frames for shape: {2}", this, Reference, Reference.GetBlendShapeName(0)));
				return;
			}
			for (int i = 0; i < Reference.blendShapeCount; i++){
				Debug.Log(string.Format("{0} blend shape found: {1}, named: {2}", this, i, Reference.GetBlendShapeName(i)));
			}
			mFilter.mesh = Reference;
			var count = Reference.vertexCount;
			deltaVertices = new Vector3[count];
			deltaNormals = new Vector3[count];
			deltaTangents = new Vector3[count];
			verticesBefore = new Vector3[count];
			normalsBefore = new Vector3[count];
			tangentsBefore = new Vector4[count];
			verticesAfter = new Vector3[count];
			normalsAfter = new Vector3[count];
			tangentsAfter = new Vector4[count];
		}

		void OnEnable(){
			// The arrays are read from the reference only once and reused on later enables. The
			// lines below still reset the working vertices and normals to the start shape and
			// clear the colours.
			if (vertices == null){
				List<Vector3> v = new List<Vector3>();
				Reference.GetVertices(v);
				vertices = v.ToArray();
				List<Vector3> n = new List<Vector3>();
				Reference.GetNormals(n);
				normals = n.ToArray();
				List<Vector4> t = new List<Vector4>();
				Reference.GetTangents(t);
				tangents = t.ToArray();
				Debug.Log(string.Format("Tangents found: {0}", tangents.Length));
				Reference.GetBlendShapeFrameVertices(0, 0, deltaVertices, deltaNormals, deltaTangents);
				Debug.Log(string.Format("{0} Init: {1} vertices found. Blend shapes count: {2}.", this, vertices.Length, Reference.blendShapeCount));
				for (int i = 0; i < vertices.Length; i++){
					verticesBefore[i] = vertices[i] + deltaVertices[i];
					normalsBefore[i] = normals[i] + deltaNormals[i];
					verticesAfter[i] = vertices[i];
					normalsAfter[i] = normals[i];
				}
			}
			colors = new Color32[vertices.Length];
			// Edits go to this copy of the reference rather than to the reference asset itself.
			var shape = Instantiate(Reference);
			shape.SetVertices(verticesBefore);
			shape.SetNormals(normalsBefore);
			shape.SetColors(colors);
			mFilter.mesh = shape;
			mCollider.sharedMesh = shape;
			verticesBefore.CopyTo(vertices, 0);
			normalsBefore.CopyTo(normals, 0);
			shadeControl.IsUsingInput = false;
		}

		public void SwitchMesh(Mesh m){
			Debug.LogWarning("Implement switching meshes for drilling openings!");
		}

		/// <summary>
		/// Permanent, none optional mesh shaping
		/// </summary>
		public void StartShaping(Action onFinished, int mode){
			// The callback gets a second step appended that turns shader input off again. lastDone
			// is reset so the first hit that finishes a vertex counts as progress.
			mRenderer.material.SetFloat(idMode, mode);
			shapingFinishedAction = onFinished;
			shapingFinishedAction += ()=>{
				shadeControl.IsUsingInput = false;
			};
			lastDone = 0;
			shadeControl.IsUsingInput = true;
		}

		/// <summary>
		/// Moves each unfinished vertex within MaxDist of the hit toward its finished position,
		/// with closer vertices moving faster, and snaps those within SnapDist. It returns false
		/// and uploads nothing when no additional vertex has finished since the last progressing
		/// call, so partial moves reach the mesh only with a call that completes at least one more
		/// vertex.
		/// </summary>
		public bool Shape(RaycastHit hit){
			mRenderer.material.SetFloat(idMode, 1);
			int done = 0;
			int count = 0;
			float minDist = 1000f;
			float delta = 1f;
			delta *= Time.deltaTime * ShapingSpeed;
			var t = this.transform;
			var p = hit.point;
			try{
				for (int i = 0; i < vertices.Length; i++){
					count++;
					if (vertices[i] == verticesAfter[i]){
						done++;
						continue;
					}
					var v = t.TransformPoint(vertices[i]);
					var dist = Vector3.Distance(v, p);
					if (dist < SnapDist){
						vertices[i] = verticesAfter[i];
						normals[i] = normalsAfter[i];
						colors[i] = new Color32(255, 0, 0, 0);
						done++;
					}else if (dist < MaxDist){
						// mix ratio should be <0;1>; 0-cant move; 1-fully moved
						var mixRatio = delta * (MaxDist/dist);
						// With ShapingSpeed 0.1 and a 0.02 s frame, delta is 0.002; a vertex 0.05
						// from the hit with MaxDist 0.1 moves 0.002 × 2 = 0.004 units this frame.
						vertices[i] = Vector3.MoveTowards(vertices[i], verticesAfter[i], mixRatio);
						normals[i] = normalsAfter[i];
						// Red is the fraction of the blend offset already travelled, scaled to
						// 0–255: a vertex halfway from start to finish gets about 127.
						var posMixRatio = Vector3.Distance(vertices[i], verticesBefore[i]);
						posMixRatio = posMixRatio / deltaVertices[i].magnitude *255f;
						colors[i] = new Color32((byte)posMixRatio, 0, 0, 0);
					}
					if (dist < minDist){
						minDist = dist;
					}
				}
			} catch (Exception e){
				Debug.LogError(string.Format("Failed Modifying Vertices for: {0} on vertex: {1}", this, count));
				Debug.LogError(string.Format("Vertex counts target: {0}, reference: {1}.", vertices.Length, mFilter.mesh.vertexCount));
				Debug.LogError(e);
			}
			float progress = (float) done / (float) count;
			ManageEvents.ShowProgressIcon.Invoke(progress, "shape");
			if (done == lastDone){
				if (DEBUG){
					Debug.Log(string.Format("Shaping: {0}, no effect. Vertices: {1}, count: {2}, done: {3}, min dist: {4}.", name, vertices.Length, count, done, minDist));
				}
				return false;
			}
			lastDone = done;
			// On completion the mesh gets the finished arrays directly, and the callback runs,
			// which also disables shader input.
			if (done >= vertices.Length){
				Debug.Log(string.Format("Shaping of: {0} was just finished", this));
				mFilter.mesh.SetVertices(verticesAfter);
				mFilter.mesh.SetNormals(normalsAfter);
				shapingFinishedAction();
				return true;
			}
			mFilter.mesh.SetVertices(vertices);
			mFilter.mesh.SetColors(colors);
			mFilter.mesh.SetNormals(normals);
			mCollider.sharedMesh = mFilter.mesh;
			if (DEBUG){
				Debug.Log(string.Format("Shaping: {0}, modified: {1}/{2} vertices.", name, done, vertices.Length));
				if (debugMark == null){
					debugMark = new GameObject("Debug Mark", typeof(GizmoTransform)).transform;
					debugMark.SetParent(transform);
				}
				debugMark.transform.position = hit.point;
			}
			return true;
		}

		float mouseMoveSpeed;
		Vector3 lastMousePos;
		/// <summary>
		/// Raises the green channel of vertices near the hit, scaled by how fast the mouse moved,
		/// so holding still makes no progress. A vertex counts as done once green reaches 255. Sand
		/// shares lastDone and the finishing path with Shape, and colours are uploaded on every
		/// call even when it returns false.
		/// </summary>
		public bool Sand(RaycastHit hit){
			mRenderer.material.SetFloat(idMode, 2);
			int done = 0;
			int count = 0;
			float minDist = 1000f;
			float delta = mouseMoveSpeed;
			delta *= Time.deltaTime * ShapingSpeed;
			var t = this.transform;
			var p = hit.point;
			try{
				for (int i = 0; i < vertices.Length; i++){
					count++;
					if (colors[i].g == 255){
						done++;
						continue;
					}
					var v = t.TransformPoint(vertices[i]);
					var dist = Vector3.Distance(v, p);
					if (dist < SnapDist){
						colors[i] = new Color32(255, 255, 0, 0);
						done++;
					}else if (dist < MaxDist){
						// mix ratio should be <0;1>; 0-cant move; 1-fully moved
						var mixRatio = delta * (MaxDist/dist);
						// Green grows from the vertex's current green value and is
						// clamped to a byte.
						var rIntensity = (byte) Mathf.Clamp(colors[i].g + (SurfaceSpeed*mixRatio), 0, 255);
						// For example, a mouse speed of 500 px/s, a 0.02 s frame and ShapingSpeed
						// 0.1 give delta 1; at half MaxDist the weight is 2, so with SurfaceSpeed
						// 10 green rises by 20. Red is held at 255, the shaped value.
						colors[i] = new Color32(255, rIntensity, 0, 0);
					}
					if (dist < minDist){
						minDist = dist;
					}
				}
			} catch (Exception e){
				Debug.LogError(string.Format("Failed sanding for: {0} on vertex: {1}", this, count));
				Debug.LogError(string.Format("Vertex counts target: {0}, reference: {1}.", vertices.Length, mFilter.mesh.vertexCount));
				Debug.LogError(e);
			}
			float progress = (float) done / (float) count;
			ManageEvents.ShowProgressIcon.Invoke(progress, "sand");
			mFilter.mesh.SetColors(colors);
			if (done == lastDone){
				if (DEBUG){
					Debug.Log(string.Format("Sanding: {0}, no effect. Vertices: {1}, count: {2}, done: {3}, min dist: {4}.", name, vertices.Length, count, done, minDist));
				}
				return false;
			}
			lastDone = done;
			if (done >= vertices.Length){
				Debug.Log(string.Format("Shaping of: {0} was just finished", this));
				mFilter.mesh.SetVertices(verticesAfter);
				mFilter.mesh.SetNormals(normalsAfter);
				shapingFinishedAction();
				return true;
			}
			if (DEBUG){
				Debug.Log(string.Format("Shaping: {0}, modified: {1}/{2} vertices.", name, done, vertices.Length));
				if (debugMark == null){
					debugMark = new GameObject("Debug Mark", typeof(GizmoTransform)).transform;
					debugMark.SetParent(transform);
				}
				debugMark.transform.position = hit.point;
			}
			return true;
		}

		void Update(){
			// Mouse speed in screen pixels per second, read by Sand.
			mouseMoveSpeed = Vector3.Distance(Input.mousePosition, lastMousePos)/Time.deltaTime;
			lastMousePos = Input.mousePosition;
		}

		public bool OnScan(bool cursorPointing = true){
			if (cursorPointing)
				ManageEvents.SetCursorActive.Invoke();
			return false;
		}

		/// <summary>
		/// The click action runs at most once; it is cleared after each invocation.
		/// </summary>
		public bool OnClick(){
			if (OnClickAction != null){
				OnClickAction();
				OnClickAction = null;
				return true;
			}else{
				return false;
			}
		}

		public bool OnPress(int id){
			return false;
		}

		public bool OnGrab(){
			return false;
		}

		public void EnableCollider(bool enable){
			if (mCollider == null)
				mCollider = GetComponent<MeshCollider>();
			mCollider.enabled = enable;
		}

		/// <summary>
		/// Jumps straight to the finished geometry with red at 255, without touching the callback
		/// or lastDone.
		/// </summary>
		public void SetAsShaped(){
			mRenderer.material.SetFloat(idMode, 1);
			mFilter.mesh.SetVertices(verticesAfter);
			mFilter.mesh.SetNormals(normalsAfter);
			SetVerticesColor(new Color32(255, 0, 0, 0));
			mCollider.sharedMesh = mFilter.mesh;
		}

		/// <summary>
		/// Sanded builds on shaped: geometry and red come from SetAsShaped, then green is set to
		/// 255 and the material mode to 2.
		/// </summary>
		public void SetAsSanded(){
			SetAsShaped();
			mRenderer.material.SetFloat(idMode, 2);
			SetVerticesColor(new Color32(255, 255, 0, 0));
		}

		void SetVerticesColor(Color32 color){
			for (int i = 0; i < vertices.Length; i++){
				colors[i] = color;
			}
			mFilter.mesh.SetColors(colors);
		}
	}
}
