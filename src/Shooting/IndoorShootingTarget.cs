/*
 * Drives an indoor paper target hung from a slider: it raises and lowers the hang, can bob and
 * slide it, scores one hit by distance from the bullseye and spins when hit. All motion runs
 * through LeanTween, and the three stored tween ids let later calls cancel running loops before
 * starting new ones. A hit sets isTargetShotted, which blocks further hits and movement until
 * ShowTarget(true) or ResetTarget clears it; points add up across hits until ResetPoints.
 */
using Helpers;
using UnityEngine;
using System;

namespace Shooting
{
    public class IndoorShootingTarget : HitAbsorb
    {
        [SerializeField] private bool isTargetFront;
        [SerializeField] private Transform targetHang;
        [SerializeField] private Transform targetSlider;
        [SerializeField] private Transform Bullseye;

        [ReadOnly] public int Points;
        [ReadOnly] public bool isTargetShown;
        [ReadOnly] public bool isTargetShotted; // Used only to disable target movement

        public float shottedTargetRotateTime = 0.9f;

        private Vector3 targetSliderPos;
        private Vector3 targetHangPosDown;
        private Vector3 targetHangPosUp;
        private bool waitForShotgun;
        private int horizontalTweenID;
        private int verticalTweenID;
        private int moveYTweenID;

        private void Awake()
        {
            targetHangPosDown = targetHang.localPosition;
            targetHangPosUp = targetHangPosDown + new Vector3(0f, 0f, 0.012f);
            targetSliderPos = targetSlider.localPosition;
            isTargetShown = true;
            waitForShotgun = false;
            // Awake shows the target right away, so it starts visible and accepting hits.
            ShowTarget(true);
        }


        //Showing and hiding target
        public void ShowTarget(bool show, Action onComplete = null)
        {
            // Stops the bobbing tween started by TargetMove, which drives the same hang object and
            // would otherwise run against this move.
            LeanTween.cancel(verticalTweenID);

            if (show)
            {
                transform.localRotation = new Quaternion(0, 0, 0, 0);

                isTargetShotted = false;
                isTargetShown = true;
                //If used MoveLocalY only, animation would playback twice so I used additional object for it (BackTargetHanger)
                moveYTweenID = LeanTween.moveLocalY(targetHang.gameObject, targetHangPosDown.z, 2.3f).setEase(LeanTweenType.easeOutElastic )
                    .setOnComplete(() => onComplete?.Invoke()).id;
            }
            else
            {
                // isTargetShown becomes false only once the hang has finished rising, and the body
                // then turns back to zero rotation from the hit spin.
                moveYTweenID = LeanTween.moveLocalY(targetHang.gameObject, targetHangPosUp.z, 2.25f).setEase(LeanTweenType.easeOutQuad)
                    .setOnComplete(() =>
                    {
                        isTargetShown = false;
                        LeanTween.rotateLocal(gameObject, Vector3.zero, 0.6f);
                        onComplete?.Invoke();
                   }).id;
            }
        }

        public void TargetMove(IndoorTargetsMoveType moveType)
        {
            if (isTargetShotted)
                return;
            if (moveType == IndoorTargetsMoveType.HorizontalEaseInOutQuad)
            {
                // Bobs the hang 0.0035 back and forth every 0.85 s while the slider swings 0.0075
                // over 2 s; front and back targets slide in opposite directions. Other move types
                // do nothing.
                verticalTweenID = LeanTween.moveLocalY(targetHang.gameObject, targetHangPosDown.z + 0.0035f, 0.85f).setLoopPingPong().setEase(LeanTweenType.linear).id;

                if (isTargetFront)
                    horizontalTweenID = LeanTween.moveLocalY(targetSlider.gameObject, targetSliderPos.y + 0.0075f, 2f).setLoopPingPong().setEase(LeanTweenType.easeInOutQuad).id;
                else
                    horizontalTweenID = LeanTween.moveLocalY(targetSlider.gameObject, targetSliderPos.y + -0.0075f, 2f).setLoopPingPong().setEase(LeanTweenType.easeInOutQuad).id;
            }
        }

        public void ResetTarget(Action onComplete = null)
        {
            isTargetShotted = false;
            LeanTween.cancel(verticalTweenID);
            LeanTween.cancel(horizontalTweenID);
            LeanTween.cancel(moveYTweenID);
            // Steps run in order: the slider returns over 1.5 s, then the hang rises over 3 s,
            // then the turn back starts and points clear, so onComplete fires after about 4.5 s,
            // as the 0.6 s turn begins.
            LeanTween.moveLocalY(targetSlider.gameObject, targetSliderPos.y, 1.5f).setOnComplete(
                () => LeanTween.moveLocalY(targetHang.gameObject, targetHangPosUp.z, 3f).setEase(LeanTweenType.easeOutElastic).setOnComplete(() => { LeanTween.rotateLocal(gameObject, Vector3.zero, 0.6f); ResetPoints();  onComplete?.Invoke(); }));

        }

        public void ResetPoints()
        {
            Points = 0;
        }

        public override void AbsorbAHit(RaycastHit hit, Gun shotFrom)
        {
            
            // Only the first hit counts; later hits, including other pellets of the same shotgun
            // shot, return here because the flag below is set without delay.
            if (isTargetShotted)
                return;

            Vector3 localHitPoint = Bullseye.InverseTransformPoint(hit.point); // Get local position (x/-x) (y) (Maybe can do same with (z))
            localHitPoint = -localHitPoint.x * Vector3.right + localHitPoint.y * Vector3.up; // Alter local position so everything moving towards same direction for distance

            // Shotgun hit - only one bullet is register to score
            if (shotFrom.mTemplate.Tags.Contains(TagOfGun.Shotgun))
                LeanTween.delayedCall(0.1f, () =>
                {
                    // For shotguns the score and event wait 0.1 s, using the first pellet's
                    // position.
                    Points = Points + CalculateScore(localHitPoint.magnitude);
                    ManageEvents.IndoorHitEvent.Invoke(this);

                }); // Ulazak u poene
            else
            {
                Points = Points + CalculateScore(localHitPoint.magnitude); // Ulazak u poene
                ManageEvents.IndoorHitEvent.Invoke(this);
            }

            isTargetShotted = true;

            // A hit below the target's origin spins it to -180 degrees on y, any other hit to 180,
            // over 0.65 s.
            LeanTween.rotateLocal(gameObject, transform.position.y - hit.point.y > 0 ? new Vector3(0, -180, 0) : new Vector3(0, 180, 0), 0.65f).setEase(LeanTweenType.easeOutBack);

            shotFrom.HitSomeTarget();

            ShowTarget(false);
        }

        private int CalculateScore(float pointDist)
        {
            // Bands are 0.00022 wide from 0.00021 up to 0.00219: a distance of 0.0010 falls in
            // 0.00087 to 0.00109 and scores 6, anything at 0.00219 or beyond scores 0, and
            // anything below 0.00021 scores 10.
            if (pointDist >= 0.00219f)
                return 0;
            else if (pointDist < 0.00219f && pointDist >= 0.00197f)
                return 1;
            else if (pointDist < 0.00197f && pointDist >= 0.00175f)
                return 2;
            else if (pointDist < 0.00175f && pointDist >= 0.00153f)
                return 3;
            else if (pointDist < 0.00153f && pointDist >= 0.00131f)
                return 4;
            else if (pointDist < 0.00131f && pointDist >= 0.00109f)
                return 5;
            else if (pointDist < 0.00109f && pointDist >= 0.00087f)
                return 6;
            else if (pointDist < 0.00087f && pointDist >= 0.00065f)
                return 7;
            else if (pointDist < 0.00065f && pointDist >= 0.00043f)
                return 8;
            else if (pointDist < 0.00043f && pointDist >= 0.00021f)
                return 9;
            else
                return 10;
        }
    }
}
