/*
 * Moves a cut point along the local positions of the Path transforms. Setup resets the point to
 * the first path point and restores this object's position, and must run before Cut. Cut advances
 * the point by a distance that may span several segments. On reaching the last point, Cut either
 * tweens this object away along FallAwayDir and deactivates it, or calls OnCutFinished and
 * deactivates at once. A helper child object follows CutPosition every frame.
 */
using System;
using System.Collections.Generic;
using Misc;
using UnityEngine;

namespace Workspaces
{
    [RequireComponent(typeof(Renderer))]
    public class SawCut : MonoBehaviour
    {
        [SerializeField] private List<Transform> Path;
        [SerializeField] private Vector3 CutLookDirection;

        [SerializeField] private bool DEBUG;
        [SerializeField] private bool DEV_TESTLookDir;

        private Vector3 originalLocalPos;

        private int index;

        [SerializeField] private Vector3 FallAwayDir = new Vector3(0, 1, 0);
        [SerializeField] private float FallAwayTime = 0.5f;

        private static int ADJUST_POS_ID = Shader.PropertyToID("_AdjustPos");

        /// <summary>
        /// Reads cutLocalPos in this object's local space, although it is copied from the path
        /// transforms' own local positions.
        /// </summary>
        public Vector3 CutPosition => transform.TransformPoint(cutLocalPos);

        private Renderer mRenderer;
        
        [field:SerializeReference]
        public Quaternion CutLookAt { get; private set; }
        
        private Transform DEV_CutPosition;
        
        private Vector3 cutLocalPos;
        
        [field:NonSerialized]
        public Action OnCutFinished { get; set; }

        private void Awake()
        {
            originalLocalPos = transform.localPosition;
            mRenderer = GetComponent<Renderer>();
            CutLookAt = Quaternion.Euler(CutLookDirection);

            // The shader receives the starting local position once, at Awake.
            mRenderer.material.SetVector(ADJUST_POS_ID, transform.localPosition);

            DEV_CutPosition = new GameObject("CutPos", typeof(GizmoTransform)).transform;
            DEV_CutPosition.SetParent(transform);
        }

        private void Update()
        {
            // When the test flag is on, the inspector look direction is re-read and applied to the
            // parent's rotation every frame.
            if (DEV_TESTLookDir)
            {
                CutLookAt = Quaternion.Euler(CutLookDirection);
                transform.parent.rotation = CutLookAt;
            }

            DEV_CutPosition.position = CutPosition;
        }

        /// <summary>
        /// Restores the start position, puts the cut at Path[0] and makes the object visible and
        /// active. Path needs at least one entry here, and Cut needs at least two.
        /// </summary>
        public void Setup()
        {
            transform.localPosition = originalLocalPos;
            index = 0;
            cutLocalPos = Path[0].localPosition;
            if(mRenderer == null)
                mRenderer = GetComponent<Renderer>();
            mRenderer.enabled = true;
            gameObject.SetActive(true);
        }

        /// <returns>True if cut finished</returns>
        public bool Cut(float distance)
        {
            // Consumes the distance one segment at a time. With path x = 0, 1, 3, cut at 0.5 and
            // distance 2: the first segment takes 0.5, leaving 1.5 at point 1; the next segment is
            // 2 long, so the cut moves to 2.5 and false is returned. A non-positive distance
            // returns false without moving.
            int j = 0;
            while (distance > 0)
            {
                float d = Vector3.Distance(cutLocalPos, Path[index + 1].localPosition);
                if (DEBUG) Debug.Log($"Cut. index = {index}, d = {d}, distance = {distance}, i: {j}");
                j++;
                if (distance < d)
                {
                    cutLocalPos = Vector3.MoveTowards(cutLocalPos, Path[index + 1].localPosition, distance);
                    return false;
                }

                // An exact segment length snaps to the point and ends the loop with distance 0,
                // returning false unless that point is the last.
                distance -= d;
                index++;
                cutLocalPos = Path[index].localPosition;
                // The last path point ends the cut.
                if (index == Path.Count - 1)
                {
                    if (OnCutFinished == null)
                    {
                        // Without a handler, the object falls from its original position by
                        // FallAwayDir over FallAwayTime and deactivates when the tween completes.
                        transform.LeanMoveLocal(originalLocalPos + FallAwayDir, FallAwayTime)
                            .setOnComplete(() => { gameObject.SetActive(false); });
                    }
                    else
                    {
                        OnCutFinished();
                        gameObject.SetActive(false);
                    }

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Finishes the cut from outside regardless of progress: notifies the handler if one is set
        /// and deactivates.
        /// </summary>
        public void CutFinished()
        {
            OnCutFinished?.Invoke();
            gameObject.SetActive(false);
        }

        private void OnDisable()
        {
            // Cancels any running fall-away tween when the object is disabled.
            LeanTween.cancel(gameObject);
        }
    }
}
