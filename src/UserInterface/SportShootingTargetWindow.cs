/*
 * Draws hits on a 2D target panel and keeps the last and total score. The FoldableTarget overload
 * of DrawTargetHits runs only outside a game and redraws that target's whole hit list. The
 * GameTarget overload runs only during a game and adds new hits to the stored hitsData. In both,
 * every hit but the last gets a pooled decal. The last hit moves the single green decal, adds its
 * points and raises HitEvent. EnableShootingTarget sets the flag that picks the overload, and each
 * enable resets the panel.
 */
using Shooting;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

namespace UserInterface
{
    public class SportShootingTargetWindow : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI lastScore;
        [SerializeField] private TextMeshProUGUI totalScore;

        [SerializeField] private RectTransform target;

        [SerializeField] private GameObject standardHitDecal;
        [SerializeField] private RectTransform greenHitDecal;

        private ComponentPool<RectTransform> hitDecalsPool;
        private Vector2 targetSize;
        private int scores;
        /// <summary>
        /// Filled only by the GameTarget overload and emptied by ResetTarget, so it holds every hit
        /// since the last reset.
        /// </summary>
        private List<FoldableTarget.HitData> hitsData = new List<FoldableTarget.HitData>();
        private bool isGamePlaying;

        private void Awake()
        {
            hitDecalsPool = new ComponentPool<RectTransform>(standardHitDecal);
            targetSize = target.sizeDelta;
        }

        private void OnEnable()
        {
            ResetTarget();
        }

        public void DrawTargetHits(FoldableTarget target)
        {
            if (isGamePlaying)
                return;

            // Hides all pooled decals before redrawing, so GetObj places only the hits drawn in
            // this call.
            hitDecalsPool.SetPooledActive(false);

            // This local list shadows the field, so the field's stored hits are not changed
            // outside a game.
            List<FoldableTarget.HitData> hitsData = target.RegisteredHits;
            for (int i = 0; i < hitsData.Count; i++)
            {
                if (i < hitsData.Count - 1)
                {
                    // Hit positions are scaled by half the target size: a LocalPosition of (1,
                    // -0.5) on a 200×100 target gives (100, -25).
                    hitDecalsPool.GetObj(this.target).localPosition = hitsData[i].LocalPosition * targetSize / 2;
                }
                else
                {
                    greenHitDecal.localPosition = hitsData[i].LocalPosition * targetSize / 2;
                    // Moving the green decal to last sibling draws it on top of the pooled decals.
                    greenHitDecal.SetAsLastSibling();
                    greenHitDecal.gameObject.SetActive(true);
                    UpdateTarget(hitsData[i].PointValue);
                    ManageEvents.HitEvent?.Invoke(hitsData[i].GunShotFrom, hitsData[i].PointValue);
                }
            }
        }

        public void DrawTargetHits(GameTarget gameTarget)
        {
            if (!isGamePlaying)
                return;

            hitDecalsPool.SetPooledActive(false);

            if (gameTarget.IsShotgun)
            {
                // Shotgun pellets are the last listLen entries of RegisteredHits. With 12
                // registered hits and 8 pellets, GetRange(4, 8) adds entries 4 to 11. The shotgun
                // list must not be longer than RegisteredHits.
                int listLen = gameTarget.Target.registeredHitsShotgun.Count;
                int startFrom = gameTarget.Target.RegisteredHits.Count - listLen;

                hitsData.AddRange(gameTarget.Target.RegisteredHits.GetRange(startFrom, listLen));
            }
            else
            {
                // Last() needs at least one registered hit on the target.
                hitsData.Add(gameTarget.Target.RegisteredHits.Last());
            }

            

            for (int i = 0; i < hitsData.Count; i++)
            {
                if (i < hitsData.Count - 1)
                {
                    hitDecalsPool.GetObj(target).localPosition = hitsData[i].LocalPosition * targetSize / 2;
                }
                else
                {
                    greenHitDecal.localPosition = hitsData[i].LocalPosition * targetSize / 2;
                    greenHitDecal.SetAsLastSibling();
                    greenHitDecal.gameObject.SetActive(true);
                    if (gameTarget.IsShotgun)
                    {
                        // For a shotgun the score comes from ShotgunResult(3), but HitEvent still
                        // reports the last pellet's PointValue.
                        UpdateTarget(gameTarget.ShotgunResult(3));
                    }
                    else
                    {
                        UpdateTarget(hitsData[i].PointValue);
                    }
                    ManageEvents.HitEvent?.Invoke(hitsData[i].GunShotFrom, hitsData[i].PointValue);
                }
            }
        }

        private void UpdateTarget(int lastHit)
        {
            scores += lastHit;
            lastScore.text = lastHit.ToString();
            totalScore.text = scores.ToString();
        }

        public void ResetTarget()
        {
            hitsData.Clear();
            // The null-conditional lets a public ResetTarget call run before Awake has created the
            // pool.
            hitDecalsPool?.SetPooledActive(false);
            greenHitDecal.gameObject.SetActive(false);
            scores = 0;
            // Adding 0 to the zeroed total sets both labels to "0".
            UpdateTarget(0);
        }

        public void EnableShootingTarget(bool enable, bool gamePlaying)
        {
            gameObject.SetActive(enable);
            // gamePlaying decides which DrawTargetHits overload accepts calls.
            isGamePlaying = gamePlaying;
        }
    }
}
