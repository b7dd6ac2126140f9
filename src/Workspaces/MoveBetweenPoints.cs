/*
 * Moves an object along a polyline of points, either by hand from an input axis or by tweening to
 * a single allowed point. It keeps a scalar position along the path, turns that into a world
 * position each frame, and reports which point the object sits on. The component starts disabled,
 * and only InitManual turns on per-frame manual movement.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using EPOOutline;

namespace Workspaces {
    public class MoveBetweenPoints : MonoBehaviour {
        public GameObject ObjToMove;
        public List<Transform> Points = new List<Transform>();
        public Outlinable ObjOutline;
        public string UIInfo = "Move Between Points";

        public RedefinableID inputAxis = RedefinableID.Horizontal;
        public float ManualSpeed = 0.1f;
        public float PositionTolerance = 0.01f;
        [Header("IsOnPoint = -1 not on any point, 0 edge, 1 ... n -1 cuts, n edge")]
        public int IsOnPoint = -1;

        public Func<bool> RequirementForManual { get; set; }

        private Action onMoveFinished { get; set; }

        private float targetOnPath = 0f;
        private int moveToIndex = -1;
        private float tweenTime = 1f;
        private LeanTweenType tweenEase = LeanTweenType.easeInOutSine;

        private Vector3 originalObjPos;
        private float pathLength = 1f;

        private List<float> toPointFromBeginning;
        private List<float> betweenPoints;

        public void InitManual(Func<bool> requirementForManual) {
            Debug.Log($"{this} Initiated manual mode");
            enabled = true;
            RequirementForManual = requirementForManual;
        }

        public void DeinitManual() {
            enabled = false;
            RequirementForManual = null;
        }

        /// <summary>
        /// Builds cumulative distances for the path. For points 2 and then 3 apart,
        /// toPointFromBeginning becomes [0, 2, 5], betweenPoints becomes [2, 3, 3] and pathLength
        /// is 5. At least two points are needed.
        /// </summary>
        private void Awake() {
            if (ObjToMove == null || ObjOutline == null)
                Debug.LogError($"{this} doesn't have dependencies");

            originalObjPos = ObjToMove.transform.position;

            pathLength = 0;
            toPointFromBeginning = new List<float>();
            betweenPoints = new List<float>();
            for (int i = 0; i < Points.Count - 1; i++) {
                toPointFromBeginning.Add(pathLength);

                float d = Vector3.Distance(Points[i].position, Points[i + 1].position);
                betweenPoints.Add(d);
                pathLength += d;
            }

            betweenPoints.Add(Vector3.Distance(Points[Points.Count - 2].transform.position, Points[Points.Count - 1].transform.position));
            toPointFromBeginning.Add(pathLength);

            enabled = false;
        }

        private void Update() {
            if (RequirementForManual != null && !RequirementForManual.Invoke())
                return;

            // Axis values within 0.05 of zero are ignored, and the target is clamped to the range
            // from 0 to pathLength.
            float f = InputAxis.GET(inputAxis).SmoothValue;
            if (Mathf.Abs(f) > 0.05f)
                targetOnPath = Mathf.Clamp(targetOnPath + f * Time.deltaTime * ManualSpeed, 0f, pathLength);

            // Exactly at the end, the object snaps to the last point. Otherwise it finds the
            // segment and interpolates, so a target of 3.5 gives segment 1, local 1.5 and fraction
            // 0.5. Within tolerance of a segment's end, it snaps to that end.
            if (targetOnPath == pathLength)
                ObjToMove.transform.position = Points[Points.Count - 1].position;
            else
                for (int i = 0; i < Points.Count - 1; i++)
                    if (targetOnPath >= toPointFromBeginning[i] && targetOnPath < toPointFromBeginning[i + 1]) {
                        float local = targetOnPath - toPointFromBeginning[i];

                        if (betweenPoints[i] - local < PositionTolerance)
                            ObjToMove.transform.position = Points[i + 1].position;
                        else
                            ObjToMove.transform.position = Vector3.Lerp(Points[i].position, Points[i + 1].position, local / betweenPoints[i]);
                    }

            // Reports the first point within tolerance, or -1 if there is none.
            IsOnPoint = -1;
            for (int i = 0; i < Points.Count; i++)
                if (Vector3.Distance(ObjToMove.transform.position, Points[i].position) < PositionTolerance) {
                    IsOnPoint = i;
                    break;
                }
        }

        public void AllowMove(int pointIndex, Action OnFinished) {
            Debug.Log($"{this} allow move to: {pointIndex}");
            ObjOutline.enabled = true;
            moveToIndex = pointIndex;
            onMoveFinished = OnFinished;
        }

        /// <summary>
        /// Works only after AllowMove, and it clears the index so each allowance moves the object
        /// once. The path target jumps at once so that manual mode continues from the destination.
        /// </summary>
        public void TryMove() {
            Debug.Log($"{this} tries to move...");
            if (moveToIndex < 0)
                return;

            if (moveToIndex >= Points.Count) { 
                Debug.LogError($"{this} has fewer points than: {moveToIndex}!");
                return;
            }

            ObjOutline.enabled = false;
            LeanTween.move(ObjToMove, Points[moveToIndex], tweenTime).setEase(tweenEase).setOnComplete(onMoveFinished);
            targetOnPath = toPointFromBeginning[moveToIndex];
            moveToIndex = -1;
        }

        /// <summary>
        /// Tweens back to the position recorded in Awake, with no finish callback.
        /// </summary>
        public void MoveBackToStart() {
            ObjOutline.enabled = false;
            LeanTween.move(ObjToMove, originalObjPos, tweenTime).setEase(tweenEase);
            targetOnPath = 0f;
        }
    }
}
