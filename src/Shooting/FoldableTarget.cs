using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

namespace Shooting
{
    /// <summary>
    /// Sports shooting targets
    /// </summary>
    public class FoldableTarget : HitAbsorb
    {
        /// <summary>
        /// Data class to register each shot in target
        /// </summary>
        [Serializable]
        public class HitData
        {
            public Vector2 LocalPosition;
            public int PointValue;
            public Gun GunShotFrom;
            public bool FreshlyShot;

            public HitData(Vector2 pos, int point, Gun g, bool fresh)
            {
                LocalPosition = pos;
                PointValue = point;
                GunShotFrom = g;
                FreshlyShot = fresh;
            }
        }

        public GameObject Target;
        public GameObject Stand;
        public Transform Bullseye;

        public Texture2D BulletTex; //bullet decal that will be projected on hit target

        GameObject[] elements; //target and stand
        bool isShown; //target is showing

        bool posComplete; //animation is completed
        Vector3 hidePos; //local position when target is hiden
        Vector3 shownPos; //local position when target is shown

        /// <summary>
        /// These forward to the GameTarget made in Awake, so they fail if read before Awake.
        /// </summary>
        public bool IsShotDown { get => gameTarget.IsShotDown; }
        public bool IsShown { get => gameTarget.IsShown; }

        bool waitForShotgunHits; //time to register all shooting targets without faling behind fast shotguns for mooving targets
        GameTarget gameTarget;
        public GameTarget GameTarget { get => gameTarget; }

        private void Awake()
        {
            //if any dependencies are not assigned, input to console
            if (!Target || !Stand || !Bullseye)
                Debug.LogError(string.Format("{0} doesn't have dependencies!", this));

            elements = new GameObject[] { Target, Stand };

            //from start shown, get out from hiden state, just to play "hiding sounds"
            shownPos = transform.position;
            // The hidden height is a fixed world Y of 5.35, with z taken from the Target child.
            hidePos = new Vector3(transform.position.x, 5.35f, Target.transform.position.z);
            // Targets start shown and tween to hidden on load, so that the hiding sound plays.
            transform.LeanMove(hidePos, 1).setEaseInOutSine().setOnComplete(() => posComplete = true);

            gameTarget = new GameTarget(this);
        }

        //Hide shooting marks
        public void Refresh()
        {
            //refresh hit textures
            foreach (var c in elements)
                foreach (Transform t in c.transform)
                    t.gameObject.SetActive(false);

            RegisteredHits.Clear();
        }

        //smooth transition from visible to hidden
        public void Hide(float time = 1.25f, Action onComplete = null)
        {
            // Hide does not reset posComplete itself, but only Toggle reads that flag.
            FMODUnity.RuntimeManager.PlayOneShot("event:/ShootingRange/Targets/HidingShootingTargets", transform.position);

            transform.LeanMove(hidePos, time).setEaseInOutSine().setOnComplete(() => 
            {
                posComplete = true;
                // Hits are cleared only once the target is hidden, so they can still be read while
                // it folds away.
                RegisteredHits.Clear();
                onComplete?.Invoke();
            });
        }

        //smooth transition from hidden to visible
        public void Show(float time = 1.25f, Action onComplete = null)
        {
            Refresh(); //remove state of previous hits

            FMODUnity.RuntimeManager.PlayOneShot("event:/ShootingRange/Targets/ShowingShootingTargets", transform.position);

            transform.LeanMove(shownPos, time).setEaseInOutSine().setOnComplete(() => 
            {
                posComplete = true;
                onComplete?.Invoke();
            });
        }

        //smooth transition from visible to kazure ili obrnuto - sa latencijom
        public void Toggle()
        {
            // Toggle is ignored while a move is still running, and becomes usable again when the
            // tween sets posComplete.
            if (posComplete)
            {
                posComplete = false;
                isShown = !isShown;

                //add 100 ms latency on react time after clicking around
                LeanTween.delayedCall(0.1f, () =>
                {
                    if (isShown)
                        Show();
                    else
                        Hide();
                });
            }
        }

        public float ScoreDecreaseDistance = 0.001f;
        public int MaxScore = 10;
        public int ShootingDistance = 25;
        public List<HitData> RegisteredHits = new List<HitData>(); //list of hits sorted by time invoked
        /// <summary>
        /// Holds the pellets of a single shotgun shot until they are merged into RegisteredHits.
        /// </summary>
        public List<HitData> registeredHitsShotgun = new List<HitData>(); //list of hits temporary sorted by points for each shotgun pellet

        public void ResetGameTarget()
        {
            gameTarget.Reset();
        }

        /// <summary>
        /// This function is hit when a shot hits the target
        /// </summary>
        /// <param name="hit"></param>
        public override void AbsorbAHit(RaycastHit hit, Gun shotFrom)
        {
            Debug.Log(string.Format("Target distance: {0} hit at: {1} using: {2}.", ShootingDistance, hit.point, shotFrom.GunName));

            //register chosen point when decal is instantiated
            int point = 1;

            //new hit is invoked, meaning old hits are no longer invoked
            foreach (HitData r in RegisteredHits)
                r.FreshlyShot = false;

            //add to registered hits
            var point3D = Bullseye.InverseTransformPoint(hit.point);
            //transform -x to x because later it was calculated evrything based on (x)
            point3D = new Vector2(-point3D.x, point3D.y);

            point = CalculateScore(point3D.magnitude);

            //check for shotgun tag
            if (shotFrom.mTemplate.Tags.Contains(TagOfGun.Shotgun))
            {
                registeredHitsShotgun.Add(new HitData(point3D, point, shotFrom, true));

                //time for all pellets to regster if hit register only one hit
                if (!waitForShotgunHits)
                {
                    waitForShotgunHits = true;
                    LeanTween.delayedCall(0.1f, () =>
                    {
                        //sort by points
                        List<HitData> sortedList = registeredHitsShotgun.OrderBy(regHit => regHit.PointValue).ToList();

                        //add to splatter list
                        RegisteredHits.AddRange(sortedList);

                        //Invoke event
                        ManageEvents.FoldableTargetHitEvent.Invoke(this);

                        //Clear shotgun points
                        registeredHitsShotgun.Clear();

                        waitForShotgunHits = false;
                    });
                }
            }
            else
            {
                //If it's not shotgun continue without delay
                RegisteredHits.Add(new HitData(point3D, point, shotFrom, true));

                //Invoke event
                ManageEvents.FoldableTargetHitEvent.Invoke(this);
            }
            // Reported once per pellet, without waiting for the shotgun batching.
            shotFrom.HitASportsTarget(point);
        }

        /// <summary>
        /// Calculate points based on local hit distance
        /// </summary>
        /// <param name="pointDist"></param>
        /// <returns></returns>
        private int CalculateScore(float pointDist)
        {
            //DONT MANUALLY CONFIGURED THIS! MAGIC NUMBERS AHEAD!

            if (pointDist >= 0.88f)
                return 0;
            else if (pointDist < 0.88f && pointDist >= 0.81f)
                return 1;
            else if (pointDist < 0.81f && pointDist >= 0.72f)
                return 2;
            else if (pointDist < 0.72f && pointDist >= 0.64f)
                return 3;
            else if (pointDist < 0.64f && pointDist >= 0.55f)
                return 4;
            else if (pointDist < 0.55f && pointDist >= 0.45f)
                return 5;
            else if (pointDist < 0.45f && pointDist >= 0.375f)
                return 6;
            else if (pointDist < 0.375f && pointDist >= 0.29f)
                return 7;
            else if (pointDist < 0.29f && pointDist >= 0.2f)
                return 8;
            else if (pointDist < 0.2f && pointDist >= 0.12f)
                return 9;
            else
                return 10;
        }
    }
}
