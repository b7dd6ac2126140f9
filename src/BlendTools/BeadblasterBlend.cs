/*
 * Sandblasts an aluminium or steel part that is neither broken nor bare by painting a vertex-color
 * mask on its mesh and then switching it to the bare material. Setup must run first: it stores the
 * target and flushes the modificator with the freshly cleared vertex colors. Each Use records the
 * hit point and normal and passes CheckDistAndNormal to modificator.Modify, which returns a
 * progress value. When that value reaches exactly 1, OnFinished writes the bare, clean and matt
 * state into the part info and drops the target.
 */
namespace BlendTools
{
	using Controllers;
	using CyriLin;
	using System;
	using System.Linq;
	using UnityEngine;
	using Workspaces;
	using UnityEngine.Events;
	using UnityEngine.AI;

	internal class BeadblasterBlend : BlendTool
	{
		new private Sandblasting mSandblasting;

		public ModifyVertexColors modificator = new ModifyVertexColors();
		public float MaxDist = 0.2f;

		Substance[] worksForSubstances = new Substance[] { Substance.aluminium, Substance.steel };
		

		protected override void Awake()
		{
			base.Awake();

			// If the workspace is not a Sandblasting, the cast yields null and only an error is
			// logged.
			mSandblasting = mWorkspace as Sandblasting;
			if (mSandblasting == null)
			{
				Debug.LogError($"{ this } has wrong type of workspace assigned!");
			}

			FuncsOnUse.Add(Use);
			CanBeUsed = CanBeUsedFunc;

			
			mWorkspace.PickPartEvent.AddListener(WorkspacePickUpPart);
			mWorkspace.PutDownPartEvent.AddListener((IClickable c) => { PutDown(); }); // automaticaly put back in INITIAl PLACE!
		}

		private void WorkspacePickUpPart(IClickable c)
		{
			// Skips PickUp when this tool is already in hand, so picking up another part does not
			// pick the tool up twice.
			if (Tool.IN_HAND_TOOL != this)
			{
				PickUp();
			}
		}

		protected override void PickupAction(Action onComplete)
		{	
			Debug.Log($"Pickup: {this}");
			base.PickupAction(onComplete);
		}

		protected override void PutDownAction(Action onComplete)
		{
			base.PutDownAction(onComplete);
		}

		private bool CanBeUsedFunc(InfoOnPart i)
		{
			if (!worksForSubstances.Contains(i.mBasicSubstance))
			{
				return false;
			}

			if (i.IsBroken || i.IsBare)
			{
				return false;
			}

			return true;
		}

		protected override void Setup(TargetForBlend t)
		{
			base.Setup(t);
			// base.Setup has just set every vertex color to (0,0,0,0), so the modificator starts
			// from a fully cleared mask.
			modificator.Flush(t.mMeshFilter.mesh.colors32);
		}

		private bool Use(IClickable c, RaycastHit hit)
		{
			if (CurrentTarget != null && CurrentTarget.mClickable == c)
			{
				hitPoint = hit.point;
				hitNormal = hit.normal;

				var perc = modificator.Modify(CurrentTarget.mMeshFilter.mesh, CurrentTarget.mMeshFilter.transform, CheckDistAndNormal);
				if (DEBUG) Debug.Log($"Blasting progress: { perc }");
				ManageEvents.ShowProgressIcon.Invoke(perc, "blasting");

				// Exact comparison, so the part finishes only when Modify returns exactly 1.
				if (perc == 1)
				{
					OnFinished();
				}
				return true;
			}

			return false;
		}

		private void OnFinished()
		{
			Debug.Log("Finished blasting");
			CurrentTarget.mIOP.mMainPaint = MainPaint.Bare;
			CurrentTarget.mIOP.mCoating = Coating.CleanMade;
			CurrentTarget.mIOP.mSurface = Surface.Matt;
			CurrentTarget.mRenderer.material = FinalMat;
			// With the target cleared, later Use calls return false until Setup is called again.
			CurrentTarget = null;
		}

		private float CheckDistAndNormal(Vector3 point, Vector3 normal)
		{
			var a = Vector3.Distance(hitPoint, point);
			var b = MaxDist;

			// At the default MaxDist of 0.2, a distance of 0.05 gives sqrt(0.75) ≈ 0.866.
			// Distances at or beyond MaxDist give 0 or NaN, and the check below turns either into
			// 0.
			float damage = Mathf.Sqrt(1f - a / b);
			float aligned = Vector3.Dot(normal, hitNormal);

			if (aligned > 0f && damage > 0f)
			{
				// The alignment term stays between 0.5 and 1, so a facing normal of 0.5 scales
				// 0.866 to about 0.65.
				return damage * (0.5f + 0.5f * aligned);
			}
			else
			{
				return 0f;
			}
		}

		protected override Material GetFinalMaterial()
		{
			// With no target, this falls back to the part-independent bare material.
			if (CurrentTarget == null)
			{
				Debug.LogError($"{this } tries to get final material, without CurrentTarget assigned!");
				return CreateBlendMaterial.GET_BARE_MATERIAL();
			}
			return CreateBlendMaterial.GET_BARE_MATERIAL(CurrentTarget.mIOP);
		}
	}
}
