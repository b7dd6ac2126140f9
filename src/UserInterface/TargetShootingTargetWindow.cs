/*
 * Provides the score panel for target shooting. Each DrawTargetHits call adds the game target's
 * newest hit to hitsData and redraws every stored hit: pooled decals for older hits and the green
 * decal for the newest. The newest hit's points go to the total and HitEvent is raised.
 * UpdateTarget also shows the number of stored hits. ResetTarget runs on every enable, clears hits
 * and score, and raises OnUserLeftTable with the current quest.
 */
using Shooting;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

namespace UserInterface
{
    public class TargetShootingTargetWindow : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI lastScore;
        [SerializeField] private TextMeshProUGUI totalScore;
        [SerializeField] private TextMeshProUGUI TotalHits;

        [SerializeField] private RectTransform target;

        [SerializeField] private GameObject standardHitDecal;
        [SerializeField] private RectTransform greenHitDecal;

        private ComponentPool<RectTransform> hitDecalsPool;
        private Vector2 targetSize;
        private int scores;
        private List<FoldableTarget.HitData> hitsData = new List<FoldableTarget.HitData>();

        private void Awake()
        {
            hitDecalsPool = new ComponentPool<RectTransform>(standardHitDecal);
            targetSize = target.sizeDelta;
        }

        private void OnEnable()
        {
            ResetTarget();
        }

        public void DrawTargetHits(GameTarget gameTarget)
        {
            hitDecalsPool.SetPooledActive(false);

            // Last() needs at least one registered hit, and each call adds exactly one entry.
            hitsData.Add(gameTarget.Target.RegisteredHits.Last());

            for (int i = 0; i < hitsData.Count; i++)
            {
                if (i < hitsData.Count - 1)
                {
                    // Scaled by half the target size: a LocalPosition of (0.5, 0.5) on a 300×300
                    // target gives (75, 75).
                    hitDecalsPool.GetObj(this.target).localPosition = hitsData[i].LocalPosition * targetSize / 2;
                }
                else
                {
                    greenHitDecal.localPosition = hitsData[i].LocalPosition * targetSize / 2;
                    greenHitDecal.SetAsLastSibling();
                    greenHitDecal.gameObject.SetActive(true);
                    UpdateTarget(hitsData[i].PointValue);
                    ManageEvents.HitEvent?.Invoke(hitsData[i].GunShotFrom, hitsData[i].PointValue);
                }
            }
        }

        private void UpdateTarget(int lastHit)
        {
            scores += lastHit;
            lastScore.text = lastHit.ToString();
            totalScore.text = scores.ToString();
            // Equals the number of DrawTargetHits calls since the last reset; 0 right after a
            // reset.
            TotalHits.text = hitsData.Count.ToString();
        }

        public void ResetTarget()
        {
            hitsData.Clear();
            // Relies on Awake having created the pool; Unity runs Awake before OnEnable on the
            // same object.
            hitDecalsPool.SetPooledActive(false);
            greenHitDecal.gameObject.SetActive(false);
            scores = 0;
            UpdateTarget(0);
            // Raised on every reset, including the one from each enable.
            ManageEvents.OnUserLeftTable.Invoke(Quest.CURRENT_QUEST);
        }

        public void EnableShootingTarget(bool enable)
        {
            gameObject.SetActive(enable);
        }
    }
}
