namespace BlendTools
{
	using UnityEngine;
	using Controllers;
	using UnityEngine.Events;
	using UnityEngine.AI;
	using UnityEngine.Rendering.PostProcessing;

	/// <summary>
	/// Base class for all blend controllers
	/// </summary>
	public class BlendTool : Tool
	{
		/// <summary>
		/// Target for blend
		/// </summary>
		protected TargetForBlend CurrentTarget;

		/// <summary>Check these materials in realtime in Editor</summary>
		[Header("DEBUG: Check these materials in realtime in Editor:")]
		public Material OriginalMat;	// that will be set when Setup is called
		public Material FinalMat;

		private float tweenTime2 = 1f;
		private LeanTweenType tweenEase2 = LeanTweenType.easeInOutSine;

		private bool isHighlighted2;

		protected override void Awake()
		{
			base.Awake();
			OnCancel = CancelAction;
		}

		/// <summary>
		/// Cancelling restores the original material and drops the target. Vertex colours are left
		/// as they are.
		/// </summary>
		private void CancelAction()
		{
			if (CurrentTarget != null)
			{
				CancelBlend(CurrentTarget);
				CurrentTarget = null;
			}
		}

		/// <summary>
		/// Setup for instance of InteractivePartClone
		/// </summary>
		public void Setup(InteractivePartClone ipc)
		{
			if (ipc == null) { Debug.LogError($"{ this } used on null!"); return; }

			Setup(new TargetForBlend(ipc, ipc.InteractMRenderer, ipc.InteractMFilter, ipc.mInfo));
		}

		/// <summary>
		/// General setup
		/// </summary>
		public void Setup(IClickable cl, Renderer r, MeshFilter mf, InfoOnPart iop)
		{
			Setup(new TargetForBlend(cl, r, mf, iop));
		}	

		/// <summary>
		/// Sets up blending process
		/// </summary>
		protected virtual void Setup(TargetForBlend t)
		{
			if (DEBUG) Debug.Log($"<color=blue>Setup blend tool: { this.name } for:</color> { t }");
			
			// Setup target
			CurrentTarget = null;
			CurrentTarget = t;

			// Setup original material, use material!
			OriginalMat = null;
			// Reading Renderer.material makes a per-renderer instance, so later changes do not
			// touch the shared asset.
			OriginalMat = t.mRenderer.material;

			// Setup final materisl
			FinalMat = null;
			FinalMat = GetFinalMaterial();

			// Set Vertex colors
			SetVertexColors(t, new Color32(0, 0, 0, 0));

			// Set material as blend
			t.mRenderer.material = CreateBlendMaterial.GET_BLEND_MATERIAL(OriginalMat, FinalMat, true);
		}

		protected virtual void SetupDirty(TargetForBlend t) {
			if (DEBUG) Debug.Log($"<color=blue>Setup blend tool: { this.name } for:</color> { t }");

			// Setup target
			CurrentTarget = null;
			CurrentTarget = t;

			// Setup original material, use material!
			OriginalMat = null;
			OriginalMat = t.mRenderer.material;

			// Setup final materisl
			FinalMat = null;
			FinalMat = GetFinalMaterial();

			// Set Vertex colors
			SetVertexColors(t, new Color32(0, 0, 0, 0));

			// Set material as blend
			t.mRenderer.material = CreateBlendMaterial.GET_BLEND_MATERIAL(OriginalMat, FinalMat, true);
		}

		/// <summary>
		/// Setup with special materials specified
		/// </summary>
		public void Setup(InteractivePartClone i, Material before, Material after, Material blend)
		{
			var target = new TargetForBlend(i, i.InteractMRenderer, i.InteractMFilter, i.mInfo);

			if (DEBUG) Debug.Log($"<color=blue>Setup blend tool: {this.name } for:</color> { target }. Manual materials.");

			CurrentTarget = null;
			CurrentTarget = target;

			OriginalMat = null;
			OriginalMat = before;

			FinalMat = null;
			FinalMat = after;

			SetVertexColors(target, new Color32(0, 0, 0, 0));

			target.mRenderer.material = blend;
		}

		/// <summary>
		/// Sets Color on all vertices with specific Color32 on mesh attached to given TargetForBlend
		/// </summary>
		protected virtual void SetVertexColors(TargetForBlend t, Color32 c)
		{
			// One colour per vertex, because the mesh needs a colours array as long as its vertex
			// count.
			Color32[] colors = new Color32[t.mMeshFilter.mesh.vertexCount];
			for (int i = 0; i < colors.Length; i++)
			{
				colors[i] = c;
			}
			t.mMeshFilter.mesh.colors32 = colors;

			if (DEBUG) Debug.Log($"<color=blue>Set vertex color to: { c } for: { colors.Length } verts.</color>");
		}

		/// <summary>
		/// Method for getting Final material for Blend
		/// </summary>
		protected virtual Material GetFinalMaterial()
		{
			// Subclasses must override this. The base version returns null, and that null would
			// then become FinalMat.
			Debug.LogError("Not implemented! Override this!");
			return null;
		}

		/// <summary>
		/// Cancel blending
		/// </summary>
		protected virtual void CancelBlend(TargetForBlend t)
		{
			if (DEBUG) Debug.Log($"{this.name } cancel blend for { t }");
			Material replace = OriginalMat;
			t.mRenderer.material = replace;
			
		}

		/// <summary>
		/// Contains all informations, that are needed to correctly apply blend on target
		/// </summary>
		protected class TargetForBlend
		{
			public IClickable mClickable;
			public Renderer mRenderer;
			public MeshFilter mMeshFilter;
			public InfoOnPart mIOP;

			/// <summary>
			/// Throws if the part info is null. The constructor only logs a null argument and does
			/// not reject it.
			/// </summary>
			public Template mTemplate { get { return mIOP.mTemplate; } }

			public TargetForBlend(IClickable target, Renderer r, MeshFilter mf, InfoOnPart iop)
			{
				mClickable = target;
				mRenderer = r;
				mMeshFilter = mf;
				mIOP = iop;

				if(r == null || mf == null || iop == null || target == null)
				{
					Debug.LogError($"Invalid Target for Blend! { r }, { mf }, { iop }, { target }");
				}
			}

			public override string ToString()
			{
				return $"(BlendTool.TargetForBlend) target: { mClickable } iop: { mIOP }";
			}
		}
	}
}
