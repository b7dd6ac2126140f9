/*
 * Applies a new finish to a part at a wood finish table, working like the scraper. Each successful
 * click drives the table's mesh modifier from the hit point, with a weight from distance and
 * normal, and the progress is shown as an icon. Awake adds ApplyFinish to FuncsOnUse and sets
 * CanBeUsed, and Start blocks the tool until BlockTool(false) is called. At progress 1 the part is
 * marked treated with a clean coating, its bare-wood fault is fixed, the optional callback runs
 * and the target is cleared. A brush sound plays while clicks keep succeeding and stops on the
 * first frame without one.
 */
using UnityEngine;
using UnityEngine.Events;
using FMODUnity;
using FMOD.Studio;
using Controllers;

namespace BlendTools
{
    public class WoodFinish : BlendTool
    {
        /// <summary>
        /// Only checked for null in Awake; a missing renderer is logged but setup continues.
        /// </summary>
        [SerializeField] private Renderer mRenderer;
        
        /// <summary>
        /// Length of the scale tween that shrinks the tool on pick-up and grows it back in PutDown.
        /// </summary>
        [SerializeField] private float ShrinkTime = 0.2f;
        [SerializeField] LeanTweenType ShrinkEase = LeanTweenType.easeInOutSine;

        /// <summary>
        /// With these defaults, points within 0.05 of the hit get weight 1, points at or beyond 0.2
        /// get 0, and points in between fall off as a square root.
        /// </summary>
        [SerializeField] private float maxDist = 0.2f;
        [SerializeField] private float maxDistFullEffect = 0.05f;

        private Vector3 originalScale;

        private Workspaces.WoodFinishTable woodFinish;

        private System.Action onFinishApply;
        private EventInstance woodFinishSoundInstance;

        protected override void Awake()
        {
            if (mRenderer == null)
            {
                Debug.LogError(string.Format("{0} doesn't have dependencies!", this));
            }
            base.Awake();
            // Tool.Use calls this on each click; a true result marks the click as a use.
            FuncsOnUse.Add(ApplyFinish);
            // The tool scales to zero once held; PutDown restores originalScale.
            OnPickUpEvent.AddListener(() => LeanTween.scale(gameObject, Vector3.zero, ShrinkTime).setEase(ShrinkEase));
            originalScale = transform.localScale;
            CanBeUsed = CanBeUsedFunc;
            // Update and ApplyFinish query and modify through this cast reference to the table.
            woodFinish = mWorkspace as Workspaces.WoodFinishTable;
        }

        void Start()
        {
            // Starts blocked: CanBeUsedFunc returns false and the colliders are off until
            // unblocked.
            BlockTool(true);
        }

        protected override void Update()
        {
            if (Player.INSTANCE.CurrentWorkspace == mWorkspace && Tool.IN_HAND_TOOL == null)
            {
                // Highlighted for this frame only when some part awaits finish and no part still
                // awaits finish remover or removal, so the scraper's work comes first.
                if (woodFinish.ArePartsToPutFinish() && !woodFinish.ArePartsToPutFinishRemover() && 
                    !woodFinish.ArePartsToRemoveFinish())
                {
                    Highlight();
                }
            }
            // isInUse is cleared by base.Update after this check, so a frame without a successful
            // use stops and releases the brush sound.
            if (CurrentTarget != null && woodFinishSoundInstance.IsPlaying() && !isInUse)
            {
                woodFinishSoundInstance.stop(STOP_MODE.IMMEDIATE);
                woodFinishSoundInstance.release();
            }
            base.Update();
        }
        public void Setup(InteractivePartClone clone, InfoOnPart info, System.Action onFinish)
        {
            Setup(clone, clone.InteractMRenderer, clone.InteractMFilter, info);
            // Runs from OnFinished once progress reaches 1, while CurrentTarget is still set.
            onFinishApply = onFinish;
        }

        public override void PutDown()
        {
            base.PutDown();
            LeanTween.scale(gameObject, originalScale, ShrinkTime).setEase(ShrinkEase);
        }

        /// <summary>
        /// The part info is ignored; use depends only on the block flag and the player being at
        /// this workspace.
        /// </summary>
        private bool CanBeUsedFunc(InfoOnPart i)
        {
            if (isToolBlocked)
            {
                return false;
            }
            if (Player.INSTANCE.CurrentWorkspace != mWorkspace)
            {
                return false;
            }
            return true;
        }

        protected override Material GetFinalMaterial()
        {
            // Returns the base material from the target's template material set; unlike the
            // scraper, there is no fallback when CurrentTarget is null.
            return CurrentTarget.mTemplate.mMatSet.MatBase;
        }

        private bool ApplyFinish(IClickable clickable, RaycastHit hit)
        {
            if (CurrentTarget == null)
            {
                return false;
            }

            // Starts the brush sound only if it is not already playing, keeping one instance
            // across repeated clicks.
            WoodFinishSound();

            hitPoint = hit.point;
            hitNormal = hit.normal;

            System.Func<Vector3, Vector3, float> checkFunc = CheckDistAndNormal;

            
                // Progress of 1 means the finish covers the whole part and triggers OnFinished.
                float progress = woodFinish.modificator.Modify(CurrentTarget.mMeshFilter.mesh, CurrentTarget.mMeshFilter.transform, checkFunc);
                if (DEBUG)
                {
                    Debug.Log(string.Format("Applaying finisher progress: {0}", progress));
                }
                ManageEvents.ShowProgressIcon.Invoke(progress, "applyFinish");

                if (progress == 1)
                {
                    OnFinished();
                }
            
            // OnFinished clears CurrentTarget, so the completing click returns false.
            if (CurrentTarget == null)
            {
                return false;
            }
            // A use counts only when the clicked object is the target part.
            return (clickable == CurrentTarget.mClickable);
        }

        // Shader helpers
        private float CheckDistAndNormal(Vector3 point, Vector3 normal)
        {
            float dist = Vector3.Distance(hitPoint, point);
            if (dist < maxDistFullEffect)
            {
                return 1;
            }
            // At distance 0.1 this is sqrt(1 - 0.5) ≈ 0.707; beyond maxDist the root of a negative
            // gives NaN, which fails the check below, so the weight is 0.
            float distModif = Mathf.Sqrt(1 - dist / maxDist);
            float normalModif = Vector3.Dot(normal, hitNormal);
            if (normalModif > 0 && distModif > 0)
            {
                return (distModif * normalModif);
            }

            return 0;
        }

        //~Shader helpers

        private void OnFinished()
        {
            woodFinishSoundInstance.stop(STOP_MODE.IMMEDIATE);
            woodFinishSoundInstance.release();

            // The part becomes treated clean stock and the bare-wood fault, which scraping adds,
            // is marked fixed.
            CurrentTarget.mIOP.mMainPaint = MainPaint.Treated;
            CurrentTarget.mIOP.mCoating = Coating.CleanStock;
            CurrentTarget.mIOP.SetFaultFixed(ExtraProperty.BareWood);
            if (onFinishApply != null)
            {
                onFinishApply.Invoke();
            }
            // Cleared after the callback so the callback still runs with the target set.
            CurrentTarget = null;
        }

        private void WoodFinishSound()
        {
            if(!woodFinishSoundInstance.IsPlaying())
            {
                // Attached to the target's renderer so the brush sound follows the part.
                woodFinishSoundInstance = RuntimeManager.CreateInstance("event:/workshop SFX/Woodworking/PaintBrush");
                woodFinishSoundInstance.AttachInstanceToGameObject(CurrentTarget.mRenderer.transform);
                woodFinishSoundInstance.start();
            }
        }
    }
}
