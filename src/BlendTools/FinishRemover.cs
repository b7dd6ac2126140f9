/*
 * A tool for the wood finish table that spreads finish remover over a part, one click at a time.
 * Each use weights mesh points by distance and facing relative to the hit, passes those weights to
 * the table's modificator and shows the progress it returns. When progress reaches 1, it marks the
 * part's coating as WithRemover, runs the callback given to Setup and drops the target. Picking
 * the tool up shrinks it to zero scale, and putting it down restores the scale captured in Awake.
 */
using FMOD.Studio;
using FMODUnity;
using System;
using UnityEngine;
using Workspaces;

namespace BlendTools
{
    public class FinishRemover : BlendTool
    {
        [SerializeField]
        private float ShrinkTime = 0.2f;

        [SerializeField]
        private LeanTweenType ShrinkEase = LeanTweenType.easeInOutSine;

        /// <summary>
        /// Points closer than maxDistFullEffect get full weight, and the weight falls to zero at
        /// maxDist.
        /// </summary>
        [SerializeField]
        private float maxDist = 0.2f, maxDistFullEffect = 0.05f;

        [SerializeField]
        private Renderer mRenderer;

        private Vector3 originalScale;
        private WoodFinishTable woodFinish;

        Action onFinishApply;

        private EventInstance finishRemoverSoundInstance;

        /// <summary>
        /// The workspace is cast to WoodFinishTable here, and Update and ApplyRemover rely on that
        /// reference.
        /// </summary>
        protected override void Awake()
        {
            if (mRenderer == null)
            {
                Debug.LogError(string.Format("{0} doesn't have dependencies!", this));
            }

            base.Awake();

            FuncsOnUse.Add(ApplyRemover);
            OnPickUpEvent.AddListener(() =>
            {
                LeanTween.scale(gameObject, Vector3.zero, ShrinkTime).setEase(ShrinkEase);
            });
            originalScale = transform.localScale;

            CanBeUsed = CanBeUsedFunc;

            woodFinish = mWorkspace as WoodFinishTable;
        }

        /// <summary>
        /// The tool starts blocked, so CanBeUsedFunc rejects use until it is unblocked.
        /// </summary>
        private void Start()
        {
            BlockTool(true);
        }

        /// <summary>
        /// Highlights while the player is at this workspace with nothing in hand and parts still
        /// need remover. It stops the sound once the tool is no longer in use on a target.
        /// </summary>
        protected override void Update()
        {
            if (Player.INSTANCE.CurrentWorkspace == mWorkspace && IN_HAND_TOOL == null && woodFinish.ArePartsToPutFinishRemover())
                Highlight();

            if (CurrentTarget != null && finishRemoverSoundInstance.IsPlaying() && !isInUse)
            {
                finishRemoverSoundInstance.stop(STOP_MODE.ALLOWFADEOUT);
                finishRemoverSoundInstance.release();
            }

            base.Update();
        }

        /// <summary>
        /// Both overloads store onFinish, which OnFinished calls once progress reaches 1.
        /// </summary>
        public void Setup(InteractivePartClone clone, InfoOnPart info, Action onFinish)
        {
            Setup(clone, clone.InteractMRenderer, clone.InteractMFilter, info);
            onFinishApply = onFinish;
        }

        public void Setup(InteractivePartClone i, Material before, Material after, Material blend, Action onFinish)
        {
            Setup(i, before, after, blend);
            onFinishApply = onFinish;
        }

        public override void PutDown()
        {
            base.PutDown();

            LeanTween.scale(gameObject, originalScale, ShrinkTime).setEase(ShrinkEase);
        }

        bool CanBeUsedFunc(InfoOnPart i)
        {
            if (isToolBlocked)
                return false;
            if (Player.INSTANCE.CurrentWorkspace != mWorkspace)
                return false;

            return true;
        }

        protected override Material GetFinalMaterial()
        {
            return CreateBlendMaterial.FINISH_REMOVER_MATERIAL();
        }

        /// <summary>
        /// Returns true only when the click landed on the current target. After OnFinished clears
        /// the target, it returns false even on the finishing click.
        /// </summary>
        bool ApplyRemover(IClickable clickable, RaycastHit hit)
        {
            if (CurrentTarget == null)
                return false;

            FinishRemoverSound();

            hitPoint = hit.point;
            hitNormal = hit.normal;

            Func<Vector3, Vector3, float> f = CheckDistAndNormal;

            // Progress comes from the modificator, and only an exact value of 1 triggers
            // completion.
            float progress = woodFinish.modificator.Modify(CurrentTarget.mMeshFilter.mesh, CurrentTarget.mMeshFilter.transform, f);
            if (DEBUG) Debug.Log(string.Format("Applaying finisher progress: {0}", progress));
            ManageEvents.ShowProgressIcon.Invoke(progress, "finishRemover");

            if (progress == 1)
                OnFinished();

            if (CurrentTarget == null)
                return false;

            return clickable == CurrentTarget.mClickable;
        }

        /// <summary>
        /// Within maxDistFullEffect, the weight is 1 whatever the normal. Otherwise it is sqrt(1 -
        /// dist/maxDist) times the dot product of the normals; for example, dist 0.1 and dot 0.8
        /// with maxDist 0.2 give 0.707 × 0.8 ≈ 0.57. Beyond maxDist the root is NaN, which fails f
        /// &gt; 0, and points facing away (dot ≤ 0) also get 0.
        /// </summary>
        float CheckDistAndNormal(Vector3 point, Vector3 normal)
        {
            //Distance
            float dist = Vector3.Distance(hitPoint, point);
            if (dist < maxDistFullEffect) return 1f;

            float f = Mathf.Sqrt(1 - dist / maxDist);

            //N
            float n = Vector3.Dot(normal, hitNormal);
            if (n > 0 && f > 0)
                return f * n;
            else
                return 0;
        }

        private void OnFinished()
        {
            finishRemoverSoundInstance.stop(STOP_MODE.ALLOWFADEOUT);
            finishRemoverSoundInstance.release();

            CurrentTarget.mIOP.mCoating = Coating.WithRemover;
            onFinishApply?.Invoke();

            CurrentTarget = null;
        }

        /// <summary>
        /// A new instance is created only when none is playing, and it is attached to the target's
        /// renderer so the sound follows it.
        /// </summary>
        private void FinishRemoverSound()
        {
            if (!finishRemoverSoundInstance.IsPlaying())
            {
                finishRemoverSoundInstance = RuntimeManager.CreateInstance("event:/workshop SFX/Woodworking/ClothWithLiquid");
                finishRemoverSoundInstance.AttachInstanceToGameObject(CurrentTarget.mRenderer.transform);
                finishRemoverSoundInstance.start();
            }
        }
    }
}
