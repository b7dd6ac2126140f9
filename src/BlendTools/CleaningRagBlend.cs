/*
 * Rag that wipes dirt off a part by painting a vertex-color mask and blending from a dirty-looking
 * material to the part's base material. Picking it up shrinks it to zero scale, and PutDown tweens
 * it back to the scale captured in Awake. Update highlights it while the player is in its
 * workspace with empty hands and parts remain to clear. Each Clean call keeps a looping rag sound
 * attached to the target and feeds a weighting function to modificator.Modify. When progress
 * reaches 1, OnFinished stops that sound, plays a completion sound, applies the final material,
 * marks the part clean stock with the Dirty fault fixed, and clears the target.
 */
namespace BlendTools
{
	using Controllers;
	using CyriLin;
	using UnityEngine;
	using UnityEngine.AI;

	public class CleaningRagBlend : BlendTool
	{
		[SerializeField] private float ShrinkTime = 0.2f;
		[SerializeField] private LeanTweenType ShrinkEase = LeanTweenType.easeInOutSine;

		public ModifyVertexColors modificator = new ModifyVertexColors();
		public float MaxDist = 0.2f;
		public float MaxDistFullEffect = 0.05f;
		public float DirtSmoothness;

		public Renderer mRenderer;

		public Color DirtTint = Color.white;
		public float DirtMetallic = 0.4f;

		//Testing variables
		bool dev_usedPerFrame = false;

		/// <summary>
		/// if true, Modify is not used, instead damage is always 0.1f to see particels instead of mask material
		/// </summary>
		public bool DEV_UseDummyMethod = false;

		private FMOD.Studio.EventInstance cleaningRagSound;

		private Vector3 originalScale;

		private Workspaces.Cleaning cleaning;

		protected override void Awake()
		{
			if (mRenderer == null) Debug.LogError($"{this } doesn't have dependencies!");

			base.Awake();

			FuncsOnUse.Add(Clean);

			OnPickUpEvent.AddListener(() => { LeanTween.scale(this.gameObject, Vector3.zero, ShrinkTime).setEase(ShrinkEase); });

			// Captured before any pick-up shrink, so PutDown can restore the real size.
			originalScale = this.transform.localScale;

			CanBeUsed = CanBeUsedFunc;

			cleaning = mWorkspace as Workspaces.Cleaning;
		}

		protected override void Update()
		{
			dev_usedPerFrame = false;

			if(Player.INSTANCE.CurrentWorkspace == mWorkspace && Tool.IN_HAND_TOOL == null && cleaning.ArePartsToClear == true)
			{
				Highlight();
			}

			// Stops and releases the loop once the rag is no longer in use. A later Clean call
			// then creates a fresh instance because this one no longer plays.
			if(CurrentTarget != null && cleaningRagSound.IsPlaying() && ! this.isInUse)
			{
				this.cleaningRagSound.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
				this.cleaningRagSound.release();
			}

			base.Update();
		}

		public override void PutDown()
		{
			base.PutDown();
			LeanTween.scale(this.gameObject, originalScale, ShrinkTime).setEase(ShrinkEase);
		}

		protected override void Setup(TargetForBlend t)
		{
			base.Setup(t);
			// Replaces the plain blend material set by base.Setup. It reuses the OriginalMat and
			// FinalMat that base.Setup already stored.
			t.mRenderer.material = CreateBlendMaterial.GET_BLEND_FROM_DIRTY_MATERIAL(OriginalMat, FinalMat, DirtTint, DirtSmoothness, DirtMetallic, true);
			if(DEBUG) Debug.Log($"<color=blue>Setup, Flushing modifictor for {t.mMeshFilter}</color>");
			// Flushes the all-zero colors that base.Setup just wrote.
			modificator.Flush(t.mMeshFilter.mesh.colors32);
		}

        private bool CanBeUsedFunc(InfoOnPart i)
		{
			if (isToolBlocked)
			{
				return false;
			}

			if(Player.INSTANCE.CurrentWorkspace != mWorkspace)
			{
				return false;
			}

			return true;
		}

		protected override Material GetFinalMaterial()
		{
			// base.Setup assigns CurrentTarget before calling this, so mTemplate can be read here.
			return CurrentTarget.mTemplate.mMatSet.MatBase;
		}

		private bool Clean(IClickable t, RaycastHit hit)
		{
			if (DEBUG) Debug.Log($"Clean used on: { t }, Current target: { CurrentTarget }");
			if (CurrentTarget == null) { return false; }

			CleaningRagSound();

			hitPoint = hit.point;
			hitNormal = hit.normal;

			System.Func<Vector3, Vector3, float> mode;
			if (DEV_UseDummyMethod) mode = DummyCheck;
			else mode = CheckDistAndNormal;

			var perc = modificator.Modify(CurrentTarget.mMeshFilter.mesh, CurrentTarget.mMeshFilter.transform, mode);
			if (DEBUG) Debug.Log($"Cleaning progress: { perc }");
			ManageEvents.ShowProgressIcon.Invoke(perc, "cleaning");

			// Progress must equal exactly 1 for the cleaning to finish.
			if (perc == 1)
			{
				OnFinished();
			}

			// OnFinished clears the target, so the finishing hit returns false.
			if(CurrentTarget == null)
			{
				return false;
			}

			// Progress is applied to the current target whatever was hit. True is returned only
			// when the clicked object is that target.
			return t == CurrentTarget.mClickable;
		}

		virtual protected void OnFinished()
		{
			this.cleaningRagSound.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
			this.cleaningRagSound.release();
				
			FMODUnity.RuntimeManager.PlayOneShot(AudioController.workshopSoundsDictionary[WorkshopSounds.cleaningCompleted], this.gameObject.transform.position);


			Debug.Log($"Cleaning finished for: { CurrentTarget }");
			CurrentTarget.mRenderer.material = FinalMat;
			CurrentTarget.mIOP.mCoating = Coating.CleanStock;
			CurrentTarget.mIOP.SetFaultFixed(ExtraProperty.Dirty);
			CurrentTarget = null;
		}

		private float DummyCheck(Vector3 point, Vector3 normal)
		{
			return 0.1f;
		}

		private float CheckDistAndNormal(Vector3 point, Vector3 normal)
		{
			var a = Vector3.Distance(hitPoint, point);
			var b = MaxDist;

			// Inside MaxDistFullEffect (0.05 by default) the weight is 1 whatever the normal.
			if(a < MaxDistFullEffect)
			{
				return 1;
			}

			float damage = Mathf.Sqrt(1f - a / b);
			float aligned = Vector3.Dot(normal, hitNormal);
			if (!dev_usedPerFrame)
			{
				dev_usedPerFrame = true;
			}
			if (aligned > 0f && damage > 0f)
			{
				// Unlike a floored blend, alignment scales the weight directly. At a = 0.1 and
				// MaxDist 0.2, damage = sqrt(0.5) ≈ 0.707, and an alignment of 0.8 gives about
				// 0.566.
				return damage * (aligned);
			}
			else
			{
				return 0f;
			}
		}

		public void FillUp(CleaningSolution solution)
		{
		}

		private void FillAmmo(float f)
		{
		}

		private void CleaningRagSound()
		{
			// Creates a new instance only when none is playing, so per-frame Clean calls do not
			// stack loops.
			if(!this.cleaningRagSound.IsPlaying()) {
				this.cleaningRagSound = FMODUnity.RuntimeManager.CreateInstance(AudioController.workshopSoundsDictionary[WorkshopSounds.ragCleaning]);
				Extensions.AttachInstanceToGameObject(this.cleaningRagSound, this.CurrentTarget.mRenderer.transform, null);
				this.cleaningRagSound.start();
			}
		}

		protected override string CursorScanInfo
		{
			get
			{
				// While the rag cannot be used, the cursor shows an explanation instead of the
				// base info.
				if (CanBeUsed.Invoke(CurrentInHandInfo) == true)
				{
					return base.CursorScanInfo;
				} else
				{
					return "Can't use " + this.name + " now. It is used for cleaning dirty parts during Procurement.";
				}
			}
		}
	}
}
