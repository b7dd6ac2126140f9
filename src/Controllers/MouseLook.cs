/*
 * Turns the first-person view by writing pitch to one pivot and yaw to another in every
 * LateUpdate. It blends mouse-driven free look with a pull toward a focus object. Listeners added
 * in Awake set one-frame flags (UI update, object manipulation, gun aimed) and the scope field of
 * view; LateUpdate and AdjustedLookSpeed read and then clear them, so each event affects only the
 * next rotation pass. A focus request moves the focus object and tweens focusFactor up, holds it,
 * then lowers it; that factor weights the blend between FreeLook and Focus.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Controllers {
    class MouseLook : MonoBehaviour {

        public Camera mCamera;
        public Transform xRotationPivot;
        public Transform yRotationPivot;
        public bool DEBUG;
        public float LookSpeed = 3;
        public float LookSlowByScopeFovFactor = 1;
        
        public PlayerFocus mFocus;
        public float PanSpeed = 2;
        public float PanSnap = 2;

        public float MinX = -90; // up
        public float MaxX = 90; // down

        [Tooltip("Area in the center where snapping occurs, about 0.1 for large circle taking up half of the screen.")]
        public float SnapSize = 0.2f;

        public float FocusSnappingTime = 0.2f;
        public float FocusMaxFactor = 0.2f;
        public float DEVFOCUS = 0.5f;
        
        public float ClampMouseInputMagninitude = 100f;
        public float KickMultiplierX = 1;
        public float KickMultiplierY = 1;

        /// <summary>
        /// yRot is yaw in degrees, wrapped to [0, 360) by each LateUpdate pass; xRot is pitch,
        /// clamped to MinX..MaxX there.
        /// </summary>
        [ReadOnly]
        public float yRot = -1;
        [ReadOnly]
        public float xRot;

        /// <summary>
        /// A value of -1 means no scope field of view has arrived since AdjustedLookSpeed last read
        /// it.
        /// </summary>
        private float scopeFov = -1;

        [SerializeField]
        private bool IsPanLate = false;
        private bool uiFeatureJustUpdated = false;
        private bool manipulatingAnObject = false;
        private bool isGunAimed = false;
        [SerializeField]
        private bool IsLimited = false;
        [SerializeField]
        private float focusFactor = 0;

        private LeanTweenType tweenEase = LeanTweenType.easeInOutSine;
        [SerializeField]
        private float maxAnglePerFrame = 10;

        private bool limited => !Player.FPP_CONTROL_ENABLED && (Player.CURRENT_WORKSPACE || Player.CURRENT_POST);

        private void Awake() {
            // Disabling the component stops Update and LateUpdate, so they never run with a
            // missing pivot, camera or focus.
            if(xRotationPivot == null || yRotationPivot == null || mCamera == null || mFocus == null) {
                Debug.LogError($"{this} doesn't have dependencies!");
                enabled = false;
                return;
            }
            
            // Each listener added here is removed in OnDestroy.
            ManageEvents.UIFeatureUpdatesEvent.AddListener(OnUIFeatureUpdates);
            ManageEvents.CameraFocusEvent.AddListener(OnFocusRequest);
            ManageEvents.ManipulatingAnObjectEvent.AddListener(OnManipulatingAnObject);
            ManageEvents.ScopeFoV.AddListener(OnScopeFoV);
            ManageEvents.GunIsAimed.AddListener(OnGunAimed);
        }

        private void Start() {
        }

        /// <summary>
        /// Rotate Y-axis to make the player look in a (player) coordinate system, not always the world one
        /// </summary>
        /// <param name="y">New Y rotation</param>
        public void SetYRotation(float y) {
            Debug.Log($"Player y rotation set to: {y}");
            // C# % keeps the sign, so -30 becomes -30 and then 330, while 750 becomes 30.
            y %= 360;
            if (y < 0) {
                y += 360;
            }
            yRot = y;
        }

        public void GunKick(Vector2 kick) {
            // Kick changes the stored angles directly; the next LateUpdate clamps the pitch and
            // wraps the yaw.
            xRot -= kick.y * KickMultiplierX;
            yRot += kick.x * KickMultiplierY;
        }

        void OnDestroy() {
            ManageEvents.UIFeatureUpdatesEvent.RemoveListener(OnUIFeatureUpdates);
            ManageEvents.CameraFocusEvent.RemoveListener(OnFocusRequest);
            ManageEvents.ManipulatingAnObjectEvent.RemoveListener(OnManipulatingAnObject);
            ManageEvents.ScopeFoV.RemoveListener(OnScopeFoV);
            ManageEvents.GunIsAimed.RemoveListener(OnGunAimed);
        }

        private void OnUIFeatureUpdates() {
            uiFeatureJustUpdated = true;
        }

        private void OnManipulatingAnObject() {
            manipulatingAnObject = true;
        }

        private void OnScopeFoV(float fov) {
            scopeFov = fov;
        }

        private void OnGunAimed() {
            isGunAimed = true;
        }

        private void OnEnable() {
        }

        private void Update() {
            if (!IsPanLate) {
                // Moving the focus here, before LateUpdate, means Focus reads its position for
                // this frame.
                mFocus.Move(limited, focusFactor);
            }
        }

        private void LateUpdate() {
            if (IsPanLate) {
                mFocus.Move(limited, focusFactor);
            }

            IsLimited = limited;
            // While either one-frame flag is set, FreeLook ignores the mouse but the focus blend
            // still runs.
            bool inputLocked = uiFeatureJustUpdated || manipulatingAnObject;
            
            if(!IsLimited ){
                //Focus
                Vector2 lerped = new Vector2(xRot, yRot);

                Vector2 focus = Focus();
                if (limited) {//using workspace
                    lerped = focus;
                } else {
                    Vector2 free = FreeLook(inputLocked);
                    // Rewrites the focus yaw to the equivalent angle nearest the free yaw, so the
                    // lerp takes the short way. Free 350 with focus 10 gives DeltaAngle 20 and a
                    // focus of 370; at factor 0.5 the result is 360, which the wrap below turns
                    // into 0.
                    focus.y = free.y + Mathf.DeltaAngle(free.y, focus.y);
                    lerped = Vector2.Lerp(free, focus, focusFactor);

                }

                // The clamped and wrapped angles are stored, so the next FreeLook and Focus start
                // from them.
                xRot = Mathf.Clamp(lerped.x, MinX, MaxX);
                yRot = lerped.y % 360;
                if (yRot < 0) {
                    yRot += 360;
                }

                Vector2 deviation = Vector2.zero;
                // Deviation goes only into the pivot rotations and is never stored in xRot or
                // yRot, so it does not build up from frame to frame.
                if (!PersistingSceneSwitcher.IS_WORKSHOP_LOADED && !Player.CURRENT_POST) {
                    deviation = ShootingDirection.DEVIATION;
                }

                //rotating pivot
                xRotationPivot.localRotation = Quaternion.Euler(xRot + deviation.x, 0f, 0f);
                yRotationPivot.localRotation = Quaternion.Euler(0f, yRot + deviation.y, 0f);
            }

            // Clearing the flags here limits each UI or manipulation event to a single frame of
            // locked input.
            uiFeatureJustUpdated = false;
            manipulatingAnObject = false;
        }

        /// <summary>
        /// Two coponented direction-like vector for X and Y rotations.
        /// </summary>
        private Vector2 FreeLook(bool inputLocked) {
            /*
             * No input usage to prevent input.
             * Focusing is still active.
             */
            if (inputLocked) {
                // Returning the stored angles keeps the view still apart from the focus pull.
                return new Vector2(xRot, yRot);
            }


            float mouseYMove = Mathf.Clamp(Input.GetAxis("Mouse Y"), -maxAnglePerFrame, maxAnglePerFrame);
            float mouseXmove = Mathf.Clamp(Input.GetAxis("Mouse X"), -maxAnglePerFrame, maxAnglePerFrame);

            float adjustedLookSpeed = AdjustedLookSpeed();
            // Scaling by the camera field of view slows turning when zoomed. At 30 degrees, the
            // same mouse move turns half as far as at 60. The invert factor flips the sign.
            mouseYMove *= adjustedLookSpeed * mCamera.fieldOfView * Settings.MOUSE_SENSITIVITY * InvertMouseYValue;
            mouseXmove *= adjustedLookSpeed * mCamera.fieldOfView * Settings.MOUSE_SENSITIVITY * InvertMouseXValue;

            // Mouse X adds to yaw, which is wrapped to [0, 360) with the same negative fix as
            // SetYRotation.
            mouseXmove = (yRot + mouseXmove) % 360;
            if(mouseXmove < 0) {
                mouseXmove += 360;
            }

            // Mouse Y is subtracted from pitch, so moving up lowers xRot toward MinX, which is the
            // up limit.
            return new Vector2(Mathf.Clamp(xRot - mouseYMove, MinX, MaxX), mouseXmove);
        }

        private float AdjustedLookSpeed() {
            float adjustedLookSpeed = LookSpeed;
            // Scales by the scope field of view over the base setting. Scope 15, base 60, factor 1
            // and LookSpeed 3 give 0.75.
            if (isGunAimed && scopeFov > 0) {
                adjustedLookSpeed *= scopeFov / Settings.FIELD_OF_VIEW * LookSlowByScopeFovFactor;
                Debug.Log($"Normal speed: {LookSpeed}, adjusted to: {adjustedLookSpeed}");
            }
            // Both values are reset on every call, so the slowdown applies again only if
            // OnGunAimed and OnScopeFoV fire before the next call.
            isGunAimed = false;
            scopeFov = -1;
            return adjustedLookSpeed;
        }

        /// <summary>
        /// Returns -1 for any nonzero invert setting and 1 for zero. InvertMouseYValue below
        /// follows the same rule.
        /// </summary>
        private int InvertMouseXValue {
            get {
                if (Settings.INVERT_MOUSE_X == 0) {
                    return 1;
                } else {
                    return -1;
                }

            }
        }

        private int InvertMouseYValue {
            get {
                if (Settings.INVERT_MOUSE_Y == 0) {
                    return 1;
                } else {
                    return -1;
                }

            }
        }

        private Vector2 Focus() {
            // Get rotation of pivot to look at focus
            Quaternion q1 = Quaternion.LookRotation(xRotationPivot.position - mFocus.transform.position, transform.up);
            //keeps y values to 0-360 range
            float rotY = (q1.eulerAngles.y + 180) % 360;
            float rotX = q1.eulerAngles.x;
            if (rotY < 0) {
                rotY += 360;
            }

            //rotate around longest line
            if (Mathf.Abs(yRot - rotY) > 180) {
                if (rotY < yRot) {
                    rotY += 360;
                }else {
                    rotY -= 360;
                }
            }

            //keep rotations in -180 to 180
            if (rotX > 180) {
                rotX = 360 - rotX;
            } else {
                rotX = -rotX;
            }

            return new Vector2(rotX, rotY);
        }

        /// <summary>
        /// Lerp factor is PanSnap times the field of view, for example 2 times 60 gives 120.
        /// Mathf.Lerp clamps that to 1, so the result equals the focus angles.
        /// </summary>
        private Vector2 LimitedLook(Vector2 focus, bool inputLocked) {
            
            return new Vector2(
                Mathf.Lerp(xRot, focus.x, PanSnap * mCamera.fieldOfView),
                Mathf.Lerp(yRot, focus.y, PanSnap * mCamera.fieldOfView));
        }

        /// <summary>
        /// Focus on interactable object for time (-1 = untill OnFocusLost).
        /// </summary>
        private void OnFocusRequest(Transform tr, float zoom, float time) {
            if(time > 5) {
                Debug.LogWarning($"Focusing time is longer than usual. Focus time: {time}, requested on:{tr}");
            }
            if (DEBUG) {
                Debug.Log($"<color=#6e4a35>MouseLook: Focus requested on: {tr}, zoom: {zoom}, time: {time}, while in limited: {limited}</color>");
            }

            // Only a positive time runs the tween chain; any other value just sets the focus
            // target below and leaves focusFactor as it is.
            if(time > 0) {
                mFocus.Teleport(tr);
                // Starts at the same small nonzero value the first tween begins from.
                focusFactor = 0.0001f;

                var ease = LeanTweenType.linear;
                if (Settings.CAMERA_EASING_ALLOWED) {
                    ease = tweenEase;
                }
                // Three chained tweens raise the factor over FocusSnappingTime, hold it at
                // FocusMaxFactor for time seconds, then lower it to 0. With a snap of 0.2 and time
                // 2, the pull lasts about 2.4 seconds.
                LeanTween.value(0.0001f, FocusMaxFactor, FocusSnappingTime)
                    .setEase(ease)
                    .setOnUpdate(TweenFocus)
                    .setOnComplete(() => {
                        LeanTween.value(FocusMaxFactor, FocusMaxFactor, time)
                        .setOnUpdate(TweenFocus)
                        .setOnComplete(() => {
                            LeanTween.value(FocusMaxFactor, 0, FocusSnappingTime)
                            .setEase(ease)
                            .setOnUpdate(TweenFocus);
                        });
                    });
            }

            mFocus.SetFocus(tr);
        }

        private void TweenFocus(float f) {
            focusFactor = f;
        }

    }
}
