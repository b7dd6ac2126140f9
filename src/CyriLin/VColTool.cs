/*
 * A hand tool that gradually drives one or more vertex-colour channels of a clicked part clone
 * toward target levels and reports progress. The first use hit on a new target snapshots the
 * current colours into every ModifyVertexColors. Later hits on the same target let each modifier
 * push nearby, similarly facing vertices toward its level, weighted by CheckDistAndNormal. When
 * every modifier reports 1, the tool calls OnFinished, which subclasses extend.
 */
using Misc;
using System;
using UnityEngine;
using CyriLin;

namespace CyriLin{
	/// <summary>
	/// A hand tool used to change Vertex Colors.
	/// It serves as certain type of color modify tool
	/// </summary>
    internal class VColTool : HandTool
    {
        private Vector3 hitPoint;
        private Vector3 hitNormal;
		public float MaxDist = 0.1f;

        public ModifyVertexColors[] ModifyVC = new ModifyVertexColors[]{ new ModifyVertexColors() };

		protected override void Awake()
        {
			base.Awake();
			// Registers ChangeVC as a use action with the HandTool base.
			FuncsOnUse.Add(ChangeVC);
        }

		[ObsoleteAttribute("Won't work for meshes with blend shapes!")]
        protected virtual bool ChangeVC(IClickable target, RaycastHit hit)
        {
			if (ModifyVC.Length == 0)
				return false;
            // Only the InteractivePartClone branch sets the mesh, so a MeshOfPart target leaves m
            // null and the call returns false.
            var meshOfPart = target as MeshOfPart;
            var ipc = target as InteractivePartClone;
			Mesh m = null;
			Transform t = null;
			InfoOnPart i = null;
			if (meshOfPart)
			{
				t = meshOfPart.transform;
				i = meshOfPart.mInfo;
			}
			else if (ipc)
			{
				m = ipc.InteractMFilter.mesh;
				t = ipc.transform;
				i = ipc.mInfo;
			}
            hitPoint = hit.point;
            hitNormal = hit.normal;
			if (m != null && t != null && i != null)
			{
				var vertColors = m.colors32;
				// Switching targets only snapshots the colours; painting starts with the next hit
				// on the same target.
				if (target != currentTarget)
				{
					Debug.Log(string.Format("{0} use: changed target to {1}", name, target));
					currentTarget = target;
					foreach (var house in ModifyVC)
						house.Flush(vertColors);
				}
				else
				{
					Func<Vector3, Vector3, float> condition = CheckDistAndNormal;
					// Overall progress is the lowest result among the modifiers, so the job
					// finishes only when all of them return 1.
					float Max = 1f;
					foreach (var house in ModifyVC)
					{
						var res = house.Modify(m, t, condition);
						if (res < Max)
							Max = res;
					}

					if (Max == 1)
						OnFinished(i, m);
					// The bar stays visible only while this tool is in hand.
					ManageEvents.ShowProgressBar.Invoke(Max, InfoForProgressBar(), () => Tool.IN_HAND_TOOL == this);
				}
				if (DEBUG)
				{

					Debug.Log(string.Format("Using {0} on <<{1}>> which is current {2} at {3}", name, i, target == currentTarget, hitPoint));

					if (debugMarker == null)
					{
						var obj = new GameObject();
						obj.AddComponent<GizmoTransform>();
						debugMarker = obj.transform;
					}
					debugMarker.transform.position = hitPoint;
				}
				return true;
			}
			if (DEBUG)
			{
				Debug.Log(string.Format("Using: {0} but target: {1} is invalid. Variables: {2}, {3}, {4}.", name, target, m, t, i));
			}
			return false;
        }

		/// <summary>
		/// Weight falls linearly from 1 at the hit to 0 at MaxDist and is multiplied by the dot
		/// product of the vertex and hit normals. For MaxDist 0.1, a vertex 0.025 away whose normal
		/// is 60° off gets 0.75 × 0.5 = 0.375. Normals facing away return 0, and vertices beyond
		/// MaxDist come out negative, which Modify skips.
		/// </summary>
		private float CheckDistAndNormal(Vector3 point, Vector3 normal)
        {
			var ratio = (MaxDist - Vector3.Distance(hitPoint, point))/MaxDist;
			var normalRatio = Vector3.Dot(normal, hitNormal);
			if (normalRatio > 0f)
			{
				return ratio * normalRatio;
			}
			return 0f;
        }

		protected virtual void OnFinished(InfoOnPart i, Mesh m)
		{
			Debug.Log("Finished!");
            // Clearing the target means the next use flushes again before painting.
            currentTarget = null;
			i.SetToModifiers(ModifyVC);
		}

		protected virtual string InfoForProgressBar() => "Vert Col Modification";

		IClickable currentTarget;
		Transform debugMarker;
	}

	[Serializable]
	public class ModifyVertexColors{
		public ColChannel TargetChannel;
		public float Flow = 200f;
		public byte TargetLevel = 255;
		public float AllowedDivergence = 20f;
		public bool DEBUG = false;

		public ModifyVertexColors(){}
		/// <summary>
		/// Copies settings only; the float buffer and finished flag start fresh, so Flush must run
		/// before Modify.
		/// </summary>
		public ModifyVertexColors(ModifyVertexColors original)
        {
			Flow = original.Flow;
			TargetLevel = original.TargetLevel;
			TargetChannel = original.TargetChannel;
			AllowedDivergence = original.AllowedDivergence;
			DEBUG = original.DEBUG;
        }

		bool finished = false;
		/// <summary>
		/// Channel values kept as floats so sub-byte steps accumulate between frames instead of
		/// being lost to byte truncation.
		/// </summary>
		float[] currentValues;
		/// <summary>
		/// Must run before Modify, and the array length must match the mesh's vertex count. Any
		/// channel value without a case of its own reads alpha.
		/// </summary>
		public void Flush(Color32[] vertColors){
			currentValues = new float[vertColors.Length];
			float sum = 0f;
			for (int i = 0; i < vertColors.Length; i++){
				switch (TargetChannel){
					default:
						currentValues[i] = vertColors[i].a;
						break;
					case ColChannel.red_coating:
						currentValues[i] = vertColors[i].r;
						break;
					case ColChannel.green_surface:
						currentValues[i] = vertColors[i].g;
						break;
					case ColChannel.blue_main_paint:
						currentValues[i] = vertColors[i].b;
						break;
				}
				sum += currentValues[i];
			}
			sum /= currentValues.Length;
			finished = false;
			if (DEBUG){
				Debug.Log(string.Format("<color=blue>Flushed vert colors in modificator, verts count: {0}, avg value: {1}</color>", currentValues.Length, sum));
			}
		}

		public void SetFinished(bool b) => finished = b;

		/// <summary>
		/// Returns progress in 0..1 from the integer average of the buffer; for target 255 and an
		/// average of 200, that is 1 − 55/255 ≈ 0.78. Once the average is within AllowedDivergence,
		/// every colour is passed through the Color32 Modify helper with the target level and
		/// channel, finished is set, and 1 is returned until the next Flush.
		/// </summary>
		public float Modify(Mesh m, Transform t, Func<Vector3, Vector3, float> condition)
        {
			if (finished)
            {
				if (DEBUG)
				{
					Debug.Log("Modify returns, job already finished");
				}
				return 1f;
            }
			var vertColors = m.colors32;
			var normals = m.normals;
			var verts = m.vertices;
			if (m.vertexCount == 0){
				return 0;
			}
			int sum = 0;
			for(int i = 0; i < vertColors.Length; i++){
				var ratio = condition(t.TransformPoint(verts[i]), t.TransformVector(normals[i]));
                if (ratio > 0f)
                {
					// Flow is units per second scaled by the weight: Flow 200, a 0.02 s frame and
					// weight 0.5 give a step of 2.
					currentValues[i] = Mathf.MoveTowards(currentValues[i], TargetLevel, Time.deltaTime * Flow * ratio);
					byte r = vertColors[i].r, g = vertColors[i].g, b = vertColors[i].b, a = vertColors[i].a;
					switch (TargetChannel)
					{
						default:
							a = (byte)currentValues[i];
							break;
						case ColChannel.red_coating:
							r = (byte)currentValues[i];
							break;
						case ColChannel.green_surface:
							g = (byte)currentValues[i];
							break;
						case ColChannel.blue_main_paint:
							b = (byte)currentValues[i];
							break;
					}
					vertColors[i] = new Color32(r, g, b, a);
				}
				sum += (int)currentValues[i];
			}
			var val = sum /m.vertexCount;

			if (DEBUG){
				Debug.Log(string.Format("Modified {0} on {1}, now average level = {2}. VCount: {3}.", t.name, TargetChannel, val, m.vertexCount));
			}

			if (Mathf.Abs(val - TargetLevel) < AllowedDivergence){
				vertColors = m.colors32;
				for (int i = 0; i < vertColors.Length; i++){
					vertColors[i] = vertColors[i].Modify(TargetLevel, TargetChannel);
				}
				finished = true;
				m.colors32 = vertColors;
				if (DEBUG){
					Debug.Log(string.Format("Modify finished for {0}", TargetChannel));
				}
				return 1f;
			}
			m.colors32 = vertColors;
			return 1f - Mathf.Abs(val - TargetLevel) /255f;
        }

		/// <summary>
		/// Basic overwrite it to target channel
		/// </summary>
		/// <returns></returns>
		public Color32 Overwrite(Color32 input)
        {
			switch (TargetChannel)
			{ 
				case ColChannel.red_coating:
					return new Color32(TargetLevel, input.g, input.b, input.a);
				case ColChannel.green_surface:
					return new Color32(input.r, TargetLevel, input.b, input.a);
				case ColChannel.blue_main_paint:
					return new Color32(input.r, input.g, TargetLevel, input.a);
				default:
					return new Color32(input.r, input.g, input.b, TargetLevel);
			}
        }

		/// <summary>
		/// Applies all modifiers' target levels in order, so a later modifier on the same channel
		/// wins; channels with no matching modifier keep the input value.
		/// </summary>
		public static Color32 OVERWRITE(Color32 input, ModifyVertexColors[] mod)
        {
			byte r = input.r, g = input.g, b = input.b, a = input.a;
			foreach(var m in mod)
            {
				switch (m.TargetChannel)
				{
					case ColChannel.red_coating:
						r = m.TargetLevel;
						break;
					case ColChannel.green_surface:
						g = m.TargetLevel;
						break;
					case ColChannel.blue_main_paint:
						b = m.TargetLevel;
						break;
					case ColChannel.alpha_sec_paint:
						a = m.TargetLevel;
						break;
				}
			}
			return new Color32(r, g, b, a);
        }
	}
}
