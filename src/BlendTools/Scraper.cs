/*
 * Scrapes the old finish off a part at a wood finish table. Each successful click drives the
 * table's mesh modifier around the hit point and shows the returned progress as an icon. Awake
 * adds RemoveFinish to the inherited FuncsOnUse list, so Tool.Use calls it on a click, and sets
 * CanBeUsed. CheckDistAndNormal is handed to the modifier as the weight for each point and normal.
 * At progress 1 the part's data is reset to bare wood, the optional callback runs and
 * CurrentTarget is cleared. A scraping sound plays while clicks keep succeeding, and Start leaves
 * the tool blocked until BlockTool(false) is called.
 */
using UnityEngine;
using UnityEngine.Events;
using FMODUnity;
using FMOD.Studio;
using Controllers;

/// <summary>
/// Reseting paint to clean paint.
/// </summary>
namespace BlendTools
{
    public class Scraper : BlendTool
    {
        /// <summary>
        /// Only checked for null in Awake; a missing renderer is logged but setup continues.
        /// </summary>
        [SerializeField] private Renderer mRenderer;

        /// <summary>
        /// Length of the scale tween that shrinks the tool to zero on pick-up and grows it back to
        /// originalScale in PutDown.
        /// </summary>
        [SerializeField] private float ShrinkTime = 0.2f;
        [SerializeField] LeanTweenType ShrinkEase = LeanTweenType.easeInOutSine;

        /// <summary>
        /// Outer radius of the falloff in CheckDistAndNormal; points at or beyond this distance
        /// from the hit get weight 0.
        /// </summary>
        [SerializeField] private float maxDist = 0.2f;
        /// <summary>
        /// Points closer than this to the hit point get full weight 1, whatever their normal.
        /// </summary>
        [SerializeField] private float maxDistFullEffect = 0.05f;

        private Vector3 originalScale;

        private Workspaces.WoodFinishTable woodFinish;

        private System.Action onFinishScraping;
        private EventInstance scraperSoundInstance;

        protected override void Awake()
        {
            if (mRenderer == null)
            {
                Debug.LogError(string.Format("{0} doesn't have dependencies!", this));
            }
            base.Awake();
            // Tool.Use runs every function in FuncsOnUse on a click and treats a true result as a
            // successful use.
            FuncsOnUse.Add(RemoveFinish);
            // The tool scales to nothing once it is in hand; PutDown restores originalScale.
            OnPickUpEvent.AddListener(() => LeanTween.scale(gameObject, Vector3.zero, ShrinkTime).setEase(ShrinkEase));
            originalScale = transform.localScale;
            CanBeUsed = CanBeUsedFunc;
            // Update and RemoveFinish call the table's finish queries and modifier through this
            // cast reference.
            woodFinish = mWorkspace as Workspaces.WoodFinishTable;
        }

        void Start()
        {
            // Blocking sets isToolBlocked, so CanBeUsedFunc returns false, and disables the tool's
            // colliders.
            BlockTool(true);
        }

        protected override void Update()
        {
            // Highlight lasts one frame, so it is requested again every frame before base.Update
            // consumes it. It applies while the player is at this workspace with no tool in hand,
            // some part still needs its finish removed and none is queued for finish remover.
            if (Player.INSTANCE.CurrentWorkspace == mWorkspace && Tool.IN_HAND_TOOL == null)
            {
                if (woodFinish.ArePartsToRemoveFinish() && !woodFinish.ArePartsToPutFinishRemover())
                {
                    Highlight();
                }
            }
            // base.Update clears isInUse after this check, so isInUse here means a use succeeded
            // since the last frame; a frame without one stops and releases the sound.
            if (CurrentTarget != null && scraperSoundInstance.IsPlaying() && !isInUse)
            {
                scraperSoundInstance.stop(STOP_MODE.IMMEDIATE);
                scraperSoundInstance.release();
            }
            base.Update();
        }

        public void Setup(InteractivePartClone clone, InfoOnPart info, System.Action onFinish)
        {
            Setup(clone, clone.InteractMRenderer, clone.InteractMFilter, info);
            // Runs from OnFinished once progress reaches 1, while CurrentTarget is still set.
            onFinishScraping = onFinish;
        }

        public void Setup(InteractivePartClone i, Material before, Material after, Material blend, System.Action onFinish)
        {
            Setup(i, before, after, blend);
            onFinishScraping = onFinish;
        }


        public override void PutDown()
        {
            base.PutDown();
            // Grows the tool back from the zero scale it took on pick-up, while base.PutDown
            // tweens it home.
            LeanTween.scale(gameObject, originalScale, ShrinkTime).setEase(ShrinkEase);
        }

        /// <summary>
        /// The part info is ignored; use depends only on the block flag and the player standing at
        /// this tool's workspace.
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
            // Without a target there is no part info, so the generic bare material is returned
            // after logging.
            if (CurrentTarget == null)
            {
                Debug.LogError(string.Format("{0} tries to get final material, without CurrentTarget assigned!", this));
                return CreateBlendMaterial.GET_BARE_MATERIAL();
            }
            return CreateBlendMaterial.GET_BARE_MATERIAL(CurrentTarget.mIOP);
        }

        private bool RemoveFinish(IClickable clickable, RaycastHit hit)
        {
            if (CurrentTarget == null)
            {
                return false;
            }
            // Starts the sound only if it is not already playing, so calling this on every click
            // keeps a single instance.
            ScraperSound();

            // Stored for CheckDistAndNormal, which the modifier calls back while it works on the
            // mesh.
            hitPoint = hit.point;
            hitNormal = hit.normal;

            System.Func<Vector3, Vector3, float> checkFunc = CheckDistAndNormal;

            // Progress of 1 means the whole finish is gone and triggers OnFinished below.
            float progress = woodFinish.modificator.Modify(CurrentTarget.mMeshFilter.mesh, CurrentTarget.mMeshFilter.transform, checkFunc);
            if (DEBUG)
            {
                Debug.Log(string.Format("Removing old finish: {0}", progress));
            }

            ManageEvents.ShowProgressIcon.Invoke(progress, "removeFinish");

            if (progress == 1)
            {
                OnFinished();
            }

            // OnFinished clears CurrentTarget, so the click that completes the job returns false.
            if (CurrentTarget == null)
            {
                return false;
            }
            // Counts as a use only when the clicked object is the target part itself.
            return (clickable == CurrentTarget.mClickable);
        }

        // Shader helpers
        private float CheckDistAndNormal(Vector3 point, Vector3 normal)
        {
            // Example with the defaults, a 0.03 distance returns 1 here regardless of the normal.
            float dist = Vector3.Distance(hitPoint, point);
            if (dist < maxDistFullEffect)
            {
                return 1;
            }
            // At distance 0.1 this is sqrt(1 - 0.5) ≈ 0.707; a normal matching the hit normal then
            // gives 0.707. At 0.2 it is 0, and beyond 0.2 the root of a negative is NaN, which
            // fails the check below and returns 0.
            float distModif = Mathf.Sqrt(1 - dist / maxDist);
            // Surfaces facing away from the hit normal give a dot of 0 or less and get no effect.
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
            // The sound is released before the part state changes so it does not outlive the
            // finished job.
            scraperSoundInstance.stop(STOP_MODE.IMMEDIATE);
            scraperSoundInstance.release();
            // Marks the part as bare clean stock: the rusty-wood fault is fixed and a bare-wood
            // fault is added for later treatment.
            CurrentTarget.mIOP.mMainPaint = MainPaint.Bare;
            CurrentTarget.mIOP.mCoating = Coating.CleanStock;
            CurrentTarget.mIOP.SetFaultFixed(ExtraProperty.RustyWood);
            CurrentTarget.mIOP.AddFault(ExtraProperty.BareWood);
            if (onFinishScraping != null)
            {
                onFinishScraping.Invoke();
            }
            // Cleared last so the callback above still runs with the target set.
            CurrentTarget = null;
        }

        private void ScraperSound()
        {
            if (!scraperSoundInstance.IsPlaying())
            {
                // Attached to the target's renderer so the sound follows the part being scraped.
                scraperSoundInstance = RuntimeManager.CreateInstance("event:/workshop SFX/Woodworking/PaintScrapping");
                scraperSoundInstance.AttachInstanceToGameObject(CurrentTarget.mRenderer.transform);
                scraperSoundInstance.start();
            }
        }
    }
}
