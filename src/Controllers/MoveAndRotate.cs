/*
 * Moves an object to an active point at a workspace, then lets the player tilt it with mouse Y,
 * push it toward the point by holding Use, and slide it sideways with mouse X. Init tweens it to a
 * standoff position MaxPush behind the point and only then sets activePt, which enables the
 * interactive path in Update. Deinit clears activePt and tweens back to the start pose saved in
 * Awake. While there is no active point and no tween is running, Update holds the object at that
 * start position.
 */
using UnityEngine;

namespace Controllers {
    public class MoveAndRotate : MonoBehaviour {
        /*
         * Mouse Y move - Rotate
         * Mouse X move - Move
         * E - Use
         * 
         */

        public Camera mCamera;
        public Workspaces.Workspace mWorkspace;
        public float MouseGrabRotationSpeed = 500;
        public float KeyboardMoveSpeed = 3;
        public float MaxPush = 1;
        public float PushForce = 3;
        public float TimeToRelaxForce = 1;
        public float MaxMove = 0.5f;

        /// <summary>
        /// 0 keeps the object at the standoff position and 1 puts it at the active point.
        /// </summary>
        private float pushFactor;
        /// <summary>
        /// Sideways offset along the point's right axis, kept within plus or minus MaxMove. Reset
        /// restores only the transform, so this offset carries over between Init calls.
        /// </summary>
        private float moveFactor;
        private float tweenTime = 1;
        private LeanTweenType tweenEase = LeanTweenType.easeInOutSine;
        private float timeToFreezeOtherInteractions;
        private float delayToFreezeOtherInteractions = 0.1f;

        private Quaternion startRotation;
        private Vector3 startPosition;

        private Transform activePt;

        private void Awake() {
            if (mCamera == null || mWorkspace == null) {
                Debug.LogError($"{this} doesn't have dependencies!");
                enabled = false;
                return;
            }

            // The start pose is saved once; Reset, Deinit and the idle branch of Update all return
            // to it.
            startRotation = transform.rotation;
            startPosition = transform.position;
        }

        public void Init(Transform newActivePt) {
            Reset();
            // Cancels any running tween, such as a Deinit return, so only the new approach tween
            // moves the object.
            LeanTween.cancel(gameObject);
            // activePt is set only when the approach tween completes. Until then, Update leaves
            // the position to the tween.
            LeanTween.move(gameObject, newActivePt.position - newActivePt.forward * MaxPush, tweenTime).setEase(tweenEase).setOnComplete(() => {
                activePt = newActivePt;
            });
        }

        public void Deinit() {
            // Cleared before the return tween so that Update stops steering the object at once.
            activePt = null;
            LeanTween.cancel(gameObject);
            LeanTween.move(gameObject, startPosition, tweenTime).setEase(tweenEase);
        }

        private void Update() {
            if (activePt) {
                float mouseMove = Input.GetAxis("Mouse Y") * Time.deltaTime * MouseGrabRotationSpeed;
                transform.RotateAround(transform.position, transform.right, mouseMove);

                // Relaxing lowers the factor by 1/TimeToRelaxForce per second, and holding Use
                // raises it by PushForce per second. With the defaults the net rise is 2 per
                // second: full push takes 0.5 s and full relax takes 1 s.
                pushFactor = Mathf.MoveTowards(pushFactor, 0, Time.deltaTime / TimeToRelaxForce);
                if (InputAxis.GET(RedefinableID.Use)) {
                    pushFactor = Mathf.MoveTowards(pushFactor, 1, Time.deltaTime * PushForce);
                }

                // The position is rebuilt from the standoff and the point every frame, then the
                // sideways offset is added.
                transform.position = Vector3.Lerp(activePt.transform.position - activePt.forward * MaxPush, activePt.position, pushFactor);

                float hor = Input.GetAxis("Mouse X") * Time.deltaTime * KeyboardMoveSpeed;
                moveFactor = Mathf.Clamp(moveFactor + hor, -MaxMove, MaxMove);
                transform.position += activePt.right * moveFactor;
            } else if (!LeanTween.isTweening(gameObject)) {
                transform.position = startPosition;
            }
        }

        private void Reset() {
            transform.rotation = startRotation;
            transform.position = startPosition;
        }
    }
}
