/*
 * Drives one cut. While the mover sits at point mMoverID and the controllable's Factor is below a
 * threshold, it adds up cutting time, emits particles, heats the drill and swaps the mark sprite.
 * This stops once the time exceeds TimeToCutThrough, and Init rearms it.
 */
using UnityEngine;


namespace Workspaces
{
    public class Cut : MonoBehaviour
    {
        public ParticleCtrl mParticleCtrl;
        public Controllable mControllable;
        public MoveBetweenPoints mMover;
        public int mMoverID = 1;

        public Renderer HoleCoverRenderer;

        public SpriteRenderer XRenderer;

        public Sprite XMark;
        public Sprite XDrilledthrough;

        public ReplaceBit mReplaceBit;

        public float TimeToCutThrough = 0.3f;
        public float DriftPerCutSecond = -0.01f;
        public float TargetFactor = 0.235f;

        float cutTime;

        void Awake()
        {
            if (mParticleCtrl == null || mControllable == null || XRenderer == null || HoleCoverRenderer == null || mMover == null)
            {
                Debug.LogError($"{this} doesn't have dependencies!");
            }
        }
        public void Init()
        {
            enabled = true;
            XRenderer.sprite = XMark;
            HoleCoverRenderer.enabled = true;
            cutTime = 0;
        }

        void Update()
        {
            // The threshold drifts with cutting time. With the defaults, after 0.1 s it is 0.235 -
            // 0.001 = 0.234.
            float requiredFactorToProducePath = TargetFactor + (cutTime * DriftPerCutSecond);

            if (!IsFinished && mControllable.Factor < requiredFactorToProducePath && mMover.IsOnPoint == mMoverID)
            {
                XRenderer.sprite = XDrilledthrough;

                cutTime += Time.deltaTime;

                mParticleCtrl.RequestEmit();

                mReplaceBit.DrillHeating();

                if (IsFinished)
                {
                    XRenderer.enabled = false;
                }
                else
                {
                    // Sets the controllable's target to the threshold, holding it there as the
                    // threshold drifts.
                    mControllable.SlideTo(requiredFactorToProducePath);
                }
            }
        }

        public bool IsFinished
        {
            get
            {
                // The comparison is strictly greater, so with the default 0.3 s, cutting ends on
                // the first frame the accumulated time passes 0.3.
                return cutTime > TimeToCutThrough;
            }
        }
    }
}
