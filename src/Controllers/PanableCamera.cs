/*
 * Drives two Cinemachine virtual cameras for one workspace: a framing-transposer pan camera that
 * runs while the player is in that workspace, and an orbital-transposer camera that takes over for
 * each frame in which SetFlagOrbit was called. Workspace enter and leave events switch the cameras
 * on and off and restore the orbit offsets, while settings and global events feed speeds, follow
 * mode and one-frame block flags. Each frame Pan runs, in Update or LateUpdate depending on
 * IsLate, and reads the mouse drag; ApplyPan turns drag and keyboard axes into zoom, orbit angle,
 * orbit height and a clamped pan offset, and writes them to the transposers. The Focus and Orbit
 * flags and the block flags are then reset, so callers must raise them again every frame. An empty
 * target group is refilled with a default locator chosen from the assembly table state.
 */
using Cinemachine;
using System;
using UnityEngine;
using UnityEngine.Events;
using Workspaces;

namespace Controllers
{
    /// <summary>
    /// 'Pan' is the zoomed-in camera used when we're working with anything but the gun.
    /// This script handles both the zoom level and camera movement when we're zoomed in.
    /// 
    /// This is basically the only camera controller we use in the game.
    /// It manages both 'Priority' cameras (which always render) and conditionally-rendering cameras.
    /// It's more modular than most.
    /// </summary>
    public class PanableCamera : WorkCamera
    {
        [Header("Component references")]
        [Tooltip("The workspace associated with this object")] 
        public Workspace mWorkspace;

        /// <summary>
        /// These bounds clamp panDelta per axis after every mouse or keyboard pan step, so they
        /// limit the tracked-object offset of the pan camera.
        /// </summary>
        [Tooltip("Used for visualizing the max/min of the X axis")]
        public float MinDeltaX, MaxDeltaX;
        [Tooltip("Used for visualizing the max/min of the Y axis")]
        public float MinDeltaY, MaxDeltaY;
        [Tooltip("Used for visualizing the max/min of the Z axis")]
        public float MinDeltaZ, MaxDeltaZ;
        [SerializeField]
        private float RemovePanWhileFocusedSpeed = 1;
        /// <summary>
        /// Plane that mouse drags are projected onto; when unassigned, Awake falls back to the
        /// workspace transform and switches to screen-delta panning.
        /// </summary>
        public Transform SurfaceOfWorkspace;

        [SerializeField]
        private Vector3 panDelta, orbitDelta;
        /// <summary>
        /// Surface hit point that anchors a mouse drag; it is set on the first hit and cleared when
        /// the ray misses or panning stops.
        /// </summary>
        private Vector3? lastPoint;
        /// <summary>
        /// While this is non-null, mouse panning and keyboard orbiting are skipped.
        /// </summary>
        private LTDescr zoomTween;
        private Vector3 move;
        [Tooltip("The lowest point the camera is allowed to 'sink' to")]
        public float MinOrbitY = 0;
        public float PanSpeedVert = 1f;
        public float PanSpeedHor = 1f;
        public float MoveSpeed = 1f;
        public float FocusRatio = 1f;
        public float KeyboardSpeed = 10;
        public float OrbitSpeedH = 100, OrbitSpeedV = 100;
        public float KeyboardSnap = 1;
        [SerializeField]
        private bool isUsingSurface = true;
        [Tooltip("Used as a parameter to LeanTween, not sure how this value is set."), SerializeField]
        private float zoomTime = 0.2f;
        [SerializeField]
        private bool IsAllowingPan;
        [SerializeField]
        private bool IsAllowingOrbit;
        /// <summary>
        /// Chooses whether Pan runs in Update or LateUpdate; the one-frame flags are cleared in
        /// LateUpdate in both cases.
        /// </summary>
        [SerializeField]
        private bool IsLate = true;
        [SerializeField]
        private float OrbitXZero = 180;
        [SerializeField]
        private float OrbitYZero = 70;
        [Tooltip("Set to rotate to this orbit IN SETTINGS")]
        public float OrbitX = 180, OrbitY = -50;
        [Tooltip("The highest point the camera is allowed to 'sink' to")]
        public float MaxOrbitY = 70;
        [Tooltip("Denominator to determine how fast the camera lerps on the X and Y axes while focusing"), SerializeField]
        public float SnapLerp = 1;
        public float OrbitDist = 1;
        public float MovePanableRailSpeed = 1;
        public float Hor = 1;
        public float Ver = 1;
        [Tooltip("The Zoom affects the FOV of this cam. 1.0f means zoomed out, 0.1f means AEON scope FoV, which we've never used. This is a legacy value.")]
        public float MinZoom = 0.1f, BaseZoom = 0.8f, BreakZoom = 0.6f, MaxZoom = 2f, Zoom = 0.8f, ZoomSpeed = 1f, PanZoomFactor = 1, ZoomTarget = 0.8f, ZoomAcceleration = 1, FocusSnapSpeed = 0.1f, FocusSnapFactorX = 1f, FocusSnapFactorZ = 1f;
        /// <summary>
        /// SetZoomFromFoV divides this by the field of view: 10 / 25 gives 0.4, which SetZoom
        /// multiplies by MaxZoom 2 to get a target of 0.8.
        /// </summary>
        public float ZoomFromFoVFactor = 10;
        public float FocusPanSpeed = 1;

        [Header("Priority Cams")]
        [Tooltip("The primary cam for using the orbit state, conditionally rendered"), SerializeField]
        public CinemachineVirtualCamera CVCOrbit;
        [Tooltip("Always renders"), SerializeField]
        public CinemachineVirtualCamera CVCPan;


        /// <summary>
        /// Cached in Awake; Pan, ApplyPan, SetZoom and OnTargetSet write to these directly.
        /// </summary>
        CinemachineOrbitalTransposer mOrbitalTransposer;
        CinemachineFramingTransposer mPanTransposer;

        [Tooltip("Target group as per Cinemachine")]
        public CinemachineTargetGroup mTargetGroup;

        [Tooltip("Whether the camera currently can go into Orbit State.')"), SerializeField]
        private bool IsOldFocusEnable = true;

        /// <summary>
        /// The last known point the mouse was in
        /// </summary>
        private Vector3? mouseLastPosition;
      
        [SerializeField]
        private bool Focus;

        [SerializeField]
        private bool Orbit;

        /// <summary>
        /// Holds the Orbit value of the previous Pan; Clear refuses to run while it is true.
        /// </summary>
        private bool lastFrameOrbit;

        /// <summary>
        /// DO NOT MODIFY VALUES ASSIGNED IN INSPECTOR (COMPONENT AND PREFAB)
        /// c/p these values and set and modify them - otherwise the change
        /// will be overwritten and cause confusion
        /// 
        /// y means up
        /// z is the offset we use to use the camera from the screen forwards/backwards
        /// </summary>
        [Header("Camera offsets"), SerializeField]
        private float orbitOffsetY = 0.63f;
        /// <summary>
        /// Values that orbitOffsetY and orbitOffsetZ are restored to when the player leaves or the
        /// exploded-mode setting changes.
        /// </summary>
        [SerializeField]
        private float orbitOffsetYBase = 0.63f;
        [SerializeField]
        private float orbitOffsetZ = -1;
        [SerializeField]
        private float orbitOffsetZBase = -1;
        /// <summary>
        /// Range that orbitOffsetY, the orbit height multiplier, is clamped to in every orbiting
        /// frame.
        /// </summary>
        [SerializeField]
        private float orbitOffsetYMin = -0.3f;
        [SerializeField]
        private float orbitOffsetYMax = 1;
        /// <summary>
        /// Range for the zoom-derived Z offset; with MaxZoom 2, Zoom 0.8 and orbitZoomFactor -1,
        /// the offset is -1.2, which lies inside [-1.5, -0.2].
        /// </summary>
        [SerializeField]
        private float orbitOffsetZMin = -1.5f;
        [SerializeField]
        private float orbitOffsetZMax = -0.2f;
        [SerializeField]
        private float orbitKeyboardSpeedV = 1;
        /// <summary>
        /// Added to orbitRotation per second of full horizontal input, so 90 turns the orbit axis a
        /// quarter turn per second.
        /// </summary>
        [SerializeField]
        private float orbitKeyboardSpeedH = 90;
        [SerializeField]
        private float orbitZoomFactor = -1;
        [SerializeField]
        private float panKeyboardSpeed = 1;


        [SerializeField]
        private Transform CheckPt, AssemblyInteractionLocator;

        [Header("Debug")]
        [SerializeField]
        private bool DEBUG = false;

        [SerializeField]
        private bool forceFoV = false;

        [SerializeField]
        private float orbitRotation = 0f;

        /// <summary>
        ///  Camera pan without focus
        /// </summary>
        private Transform panMoveWithoutFollow, orbitTargetWithoutFollow;

        [SerializeField]
        private bool uiUpdating;

        private bool blockCameraMove, manipulatingAnObject;

        /// <summary>
        /// Returns before base.Awake and before any subscription when the workspace is missing;
        /// OnDestroy mirrors this with its own early return.
        /// </summary>
        protected override void Awake()
        {
            if (mWorkspace == null)
            {
                Debug.LogError($"{this} doesn't have dependencies!");
                enabled = false;
                return;
            }

            base.Awake();

  

            ManageEvents.CameraFocusEvent.AddListener(OnCameraFocus);

            ManageEvents.UIFeatureUpdatesEvent.AddListener(OnUIFeatureUpdates);

            mWorkspace.PlayerEnteredEvent.AddListener(OnPlayerEntered);
            mWorkspace.PlayerLeftEvent.AddListener(OnPlayerLeft);

            // Without a surface, panning uses screen deltas, and the workspace transform stands in
            // for the surface.
            if (SurfaceOfWorkspace == null)
            {
                isUsingSurface = false;
                SurfaceOfWorkspace = mWorkspace.transform;
            }

            Settings.FOCUS_MOVE_SPEED_.Subscribe(OnFocusMoveSpeed, true);
            Settings.IS_EXPLOADED_MODE_ENABLED_.Subscribe(this.OnExploadedModeEnabled, false);

            mOrbitalTransposer = CVCOrbit.GetCinemachineComponent<CinemachineOrbitalTransposer>(); 
            mPanTransposer = CVCPan.GetCinemachineComponent<CinemachineFramingTransposer>();

            // Zoom then eases from its serialized value toward BaseZoom during the first frames.
            ZoomTarget = BaseZoom;

            // Helper transforms are parented to this object, so they are destroyed with it; they
            // serve as Follow and LookAt targets when the camera must not track the target group.
            panMoveWithoutFollow = new GameObject("PanMoveWithoutFollow").transform;
            panMoveWithoutFollow.SetParent(this.transform);

            orbitTargetWithoutFollow = new GameObject("OrbitTargetWithoutFollow").transform;
            orbitTargetWithoutFollow.SetParent(this.transform);

            // Subscribed only after panMoveWithoutFollow exists, because OnCameraFollow writes its
            // position.
            Settings.CAMERA_FOLLOW_.Subscribe(OnCameraFollow, true);

            ManageEvents.BlockCameraMove.AddListener(OnBlockCameraMove);
            ManageEvents.ManipulatingAnObjectEvent.AddListener(OnManipulatingAnObject);

            // Disable camera on awake, as PlayerEntered will enable it. We don't want both cameras running at the same time.
            CVCOrbit.enabled = false;
            CVCPan.enabled = false;
            CVCOrbit.enabled = false;
        }

        /// <summary>
        /// Both cameras are turned off and their priorities zeroed, and the offsets are restored
        /// even when Clear rejects the call because the camera was orbiting.
        /// </summary>
        private void OnPlayerLeft()
        {
            CVCOrbit.enabled = false;
            CVCPan.enabled = false;

            Clear();

            // When leaving the scene (LESS Workspace)
            CVCOrbit.Priority = 0;
            CVCPan.Priority = 0;
            orbitOffsetY = orbitOffsetYBase;
            orbitOffsetZ = orbitOffsetZBase;
        }

        /// <summary>
        /// Only the pan camera is enabled here; Pan enables the orbit camera later, in frames where
        /// Orbit is flagged.
        /// </summary>
        private void OnPlayerEntered()
        {
            CVCPan.enabled = true;

            ClearDelta();
                     
            CVCOrbit.Priority = 0;
            CVCPan.Priority = 100;

            CVCOrbit.LookAt = mTargetGroup.transform;

        }

        /// <summary>
        /// When follow is off, the pan camera follows a static helper placed at the group's current
        /// position, so the view stays where it was instead of tracking later target changes.
        /// </summary>
        private void OnCameraFollow(bool follow)
        {
            CVCPan.Follow = follow ? mTargetGroup.transform : panMoveWithoutFollow;
            panMoveWithoutFollow.position = mTargetGroup.transform.position;
        }

        private void OnExploadedModeEnabled(bool arg0)
        {
            this.Clear();

            orbitOffsetY = orbitOffsetYBase;
            orbitOffsetZ = orbitOffsetZBase;
        }
        private void OnFocusMoveSpeed(float f)
        {
            this.SnapLerp = f;
        }

        private void OnUIFeatureUpdates()
        {
            this.uiUpdating = true;
        }

        private void OnBlockCameraMove()
        {
            this.blockCameraMove = true;
        }

        private void OnManipulatingAnObject()
        {
            this.manipulatingAnObject = true;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            ManageEvents.CameraFocusEvent.RemoveListener(OnCameraFocus);

            // Awake returned before subscribing anything else when there was no workspace.
            if (mWorkspace == null)
            {
                return;
            }

            ManageEvents.UIFeatureUpdatesEvent.RemoveListener(OnUIFeatureUpdates);
            ManageEvents.BlockCameraMove.RemoveListener(OnBlockCameraMove);
            ManageEvents.ManipulatingAnObjectEvent.RemoveListener(OnManipulatingAnObject);
            mWorkspace.PlayerEnteredEvent.RemoveListener(OnPlayerEntered);
            mWorkspace.PlayerLeftEvent.RemoveListener(OnPlayerLeft);
            Settings.FOCUS_MOVE_SPEED_.OnValueChanged.RemoveListener(OnFocusMoveSpeed);
            Settings.IS_EXPLOADED_MODE_ENABLED_.OnValueChanged.RemoveListener(OnExploadedModeEnabled);
            Settings.CAMERA_FOLLOW_.OnValueChanged.RemoveListener(OnCameraFollow);
        }

        public override void Init()
        {
            base.Init();
        }

        /// <summary>
        /// The target group is refilled before panning, so Pan never frames an empty group.
        /// </summary>
        private void Update()
        {
            if ( mTargetGroup.m_Targets.Length == 0)
            {
                SetDefaultTarget();
            }

            if (!this.IsLate)
            {
                this.Pan();
            }
        }

        /// <summary>
        /// Flags raised by events during this frame are cleared only after Pan has used them, so
        /// each one affects a single frame.
        /// </summary>
        private void LateUpdate()
        {
            if (this.IsLate)
            {
                this.Pan();
            }

            this.uiUpdating = false;
            this.blockCameraMove = false;
            this.manipulatingAnObject = false;
        }

        /// <summary>
        /// Picks the default target in priority order: the interaction locator while a part is
        /// worked on, then the gun root mesh in exploded mode, then the gun placement locator. The
        /// member is added with weight 1 and radius 0.5. Index 0 is returned on the assumption that
        /// the group was empty beforehand.
        /// </summary>
        private Vector3 SetDefaultTarget()
        {

            if (AssemblyTable.INSTANCE.CurrentlyWorkedOnPart)
            {
                mTargetGroup.AddMember(AssemblyTable.INSTANCE.InteractionLocator, 1f, 0.5f);
            }
            else if (AssemblyTable.EXPLOADED)
            {
                mTargetGroup.AddMember(Quest.CURRENT_GUN.mRootPart.mMesh.transform, 1f, 0.5f);
            }
            else
            {
                mTargetGroup.AddMember(AssemblyTable.INSTANCE.GunPlacementLocator, 1f, 0.5f);

            }
            return mTargetGroup.m_Targets[0].target.position;

        }

        /// <summary>
        /// Camera switching and mouse input run only while this workspace is the current one; the
        /// Focus and Orbit flags are reset in every case.
        /// </summary>
        void Pan()
        {
            if (Player.CURRENT_WORKSPACE == this.mWorkspace)
            {
                CVCOrbit.Priority = Orbit ? 200 : 0;
                CVCOrbit.enabled = Orbit;

                CVCPan.enabled = !Orbit;

                mOrbitalTransposer.enabled = Orbit;


                pan = Vector2.zero;

                // Dragging uses the Use axis or the middle mouse button. mouseLastPosition is
                // refreshed every frame in this workspace, pressed or not, so pan is the one-frame
                // mouse delta in pixels. It is null only on the first frame after returning to the
                // workspace.
                if (InputAxis.GET(RedefinableID.Use).Value > 0 || Input.GetMouseButton(2))
                {
                    if(mouseLastPosition.HasValue)
                    {
                        pan = Input.mousePosition - mouseLastPosition.Value;
                    }
                    // Switching off group framing stops the framing transposer from re-framing the
                    // group while the user drags.
                    mPanTransposer.m_GroupFramingMode = CinemachineFramingTransposer.FramingMode.None;
                }

                mouseLastPosition = Input.mousePosition;

                this.ApplyPan();
            }
            else
            {
                mouseLastPosition = null;
            }

            this.Focus = false;

            this.lastFrameOrbit = Orbit;
            this.Orbit = false;          
        }

        /// <summary>
        /// Reads the input, then applies zoom, orbit angle and height, the Cancel reset, mouse and
        /// keyboard panning, and keyboard orbit angles, in that order, and finally writes panDelta
        /// to the pan transposer.
        /// </summary>
        private void ApplyPan()
        {
            if (DEBUG)
            {
                Debug.Log($"Apply pan. Tween: {zoomTween != null}, pan: {pan}, current: {AssemblyTable.INSTANCE.CurrentlyWorkedOnPart}. Orbit: {Orbit}, block cam move: {blockCameraMove}.");
            }

            float keyboardVertical = 0f, keyboardHorizontal = 0f, keyboardScroll = 0f;
            bool keep = false;
            if (!uiUpdating && !blockCameraMove)
            {
                keyboardVertical = InputAxis.GET(RedefinableID.Vertical).Value;
                keyboardHorizontal = InputAxis.GET(RedefinableID.Horizontal).Value;
                keyboardScroll = InputAxis.GET(RedefinableID.Range).Value;

                // keep is true while Cancel is held; it resets focus and rotation further down.
                keep = InputAxis.GET(RedefinableID.Cancel);
            }

            // A positive Range value lowers Zoom: with Range 1, deltaTime 0.02 and ZoomSpeed 1,
            // Zoom drops by 0.02. Copying the result into ZoomTarget stops the easing step below
            // from pulling Zoom back.
            if (keyboardScroll != 0 && !InGameCameraZoomBlock.IS_ZOOM_BLOCKED)
            {
                Zoom = Mathf.Clamp(Zoom - (InputAxis.GET(RedefinableID.Range).Value * Time.deltaTime * this.ZoomSpeed), this.MinZoom, this.MaxZoom);
                this.ZoomTarget = this.Zoom;
            }

            // Zoom moves toward ZoomTarget by at most ZoomAcceleration * deltaTime * ZOOM_SPEED
            // per frame.
            Zoom = Mathf.MoveTowards(Zoom, ZoomTarget, this.ZoomAcceleration * Time.deltaTime * Settings.ZOOM_SPEED);

            // Orbit mode: horizontal input turns the orbital X axis, and vertical input and mouse
            // drag raise or lower the height multiplier.
            if (!blockCameraMove && Orbit)
            {
                orbitRotation += keyboardHorizontal * Time.deltaTime * orbitKeyboardSpeedH;
                if(orbitRotation < -180)
                {
                    orbitRotation += 360;
                }
                else if( orbitRotation > 180)
                {
                    orbitRotation -= 360;
                }
                mOrbitalTransposer.m_XAxis.Value = orbitRotation;
                orbitOffsetY += keyboardVertical * Time.deltaTime * orbitKeyboardSpeedV;

                // Mouse drag orbits unless an object is being manipulated; the rotate cursor is
                // shown for a nonzero drag outside exploded mode.
                if (!manipulatingAnObject)
                {
                    if (pan.magnitude > 0 && !AssemblyTable.EXPLOADED)
                    {
                        ManageEvents.ShowCursorRotate.Invoke();
                    }
                    orbitRotation += pan.x * OrbitSpeedH * Time.deltaTime;
                    orbitOffsetY += pan.y * OrbitSpeedV * Time.deltaTime;
                }

                orbitOffsetY = Mathf.Clamp(orbitOffsetY, orbitOffsetYMin, orbitOffsetYMax);

          

                orbitOffsetZ = Mathf.Clamp((MaxZoom - Zoom) * orbitZoomFactor, orbitOffsetZMin, orbitOffsetZMax);

                // Height is (MaxZoom - Zoom) * orbitOffsetY: with MaxZoom 2, Zoom 0.8 and offset
                // 0.63 this gives 0.756, and it reaches 0 when Zoom equals MaxZoom.
                mOrbitalTransposer.m_FollowOffset = new Vector3(
                    0,
                    (MaxZoom - Zoom) * this.orbitOffsetY,
                    orbitOffsetZ
                );
            }

            mPanTransposer.m_GroupFramingSize = Zoom;

            if( forceFoV )
            {
                // Maps Zoom 0 to 60 degrees and Zoom equal to MaxZoom to 5 degrees; with Zoom 1
                // and MaxZoom 2 the result is 32.5.
                CVCPan.m_Lens.FieldOfView = Mathf.Lerp(60, 5, Zoom / MaxZoom);
            }

            OrbitX %= 360;

            // With MaxZoom 2, the call asks for a target of 1, which SetZoom discards when the
            // current Zoom is below 1 because allowZoomIn is false.
            if (keep)
            {
                AssemblyTable.INSTANCE.ClearManualFocus(true);
                SetZoom(.5f, false, true);
                this.orbitRotation = 0; 
            }
            else if (zoomTween == null)
            {
                // Mouse panning needs a nonzero drag, no part being worked on, panning allowed and
                // no block.
                if( pan != Vector2.zero &&
                    !AssemblyTable.INSTANCE.CurrentlyWorkedOnPart &&
                    IsAllowingPan && !blockCameraMove
                )
                {

                    ManageEvents.ShowCursorPan.Invoke();

                    if ( isUsingSurface)
                    {
                        // Casts from the player camera through the mouse onto the plane through
                        // SurfaceOfWorkspace whose normal is its forward axis.
                        Ray r = Player.PLAYER_CAMERA.ScreenPointToRay(Input.mousePosition);
                        Transform target = SurfaceOfWorkspace;
                        Plane a = new Plane(target.forward, target.position);

                        if (a.Raycast(r, out float distanceHit))
                        {
                            Vector3 point = r.GetPoint(distanceHit);
                            if (CheckPt)
                            {
                                CheckPt.transform.position = point;
                            }

                            if (this.lastPoint != null)
                            {
                                // The anchor stays at the first hit during a drag, so each frame
                                // adds the full displacement from that anchor, not just the change
                                // since the last frame.
                                move = this.lastPoint.Value - point;

                                this.panDelta += move * this.MoveSpeed * Settings.MOUSE_SENSITIVITY;

                                this.panDelta = panDelta.Clamp(
                                    MinDeltaX, MinDeltaY, MinDeltaZ,
                                    MaxDeltaX, MaxDeltaY, MaxDeltaZ
                                );
                            }
                            else
                            {
                                this.lastPoint = point;
                                move = Vector3.zero;
                            }
                        }
                        else
                        {
                            // A ray that does not hit the plane resets the anchor, so the next hit
                            // starts a new drag.
                            this.lastPoint = null;
                        }
                    }
                    else
                    {
                        // The pixel delta is scaled by deltaTime; pan.y drives the workspace's
                        // local X axis and pan.x its local Z axis, both turned into world
                        // directions.
                        pan *= Time.deltaTime; 

                        Vector3 temp = mWorkspace.transform.TransformDirection(new Vector3(pan.y, 0, pan.x));

                        panDelta += temp * this.MoveSpeed * Settings.MOUSE_SENSITIVITY;

                        panDelta = panDelta.Clamp(
                            MinDeltaX, MinDeltaY, MinDeltaZ,
                            MaxDeltaX, MaxDeltaY, MaxDeltaZ
                        );
                    }

                    orbitDelta = Vector3.MoveTowards(orbitDelta, Vector3.zero, Time.deltaTime * KeyboardSnap);
                }
                else
                {
                    this.lastPoint = null;
                }
            }

            // While orbiting, the pan offset drifts back to zero; otherwise keyboard axes move it
            // on X and Z within the same clamp as the mouse.
            if (Orbit)
            {
                panDelta = Vector3.MoveTowards(panDelta, Vector3.zero, RemovePanWhileFocusedSpeed);
            }
            else if (IsAllowingPan && !blockCameraMove)
            {
                panDelta += new Vector3(keyboardHorizontal, 0, keyboardVertical) * Time.deltaTime * panKeyboardSpeed;
                panDelta = panDelta.Clamp(
                    MinDeltaX, MinDeltaY, MinDeltaZ,
                    MaxDeltaX, MaxDeltaY, MaxDeltaZ
                );
            }


      

            if ( IsAllowingOrbit)
            {

                if( zoomTween == null)
                {

                    OrbitX -= keyboardHorizontal * Time.deltaTime * orbitKeyboardSpeedH;
                    OrbitY = Mathf.Clamp(OrbitY - (keyboardVertical * Time.deltaTime * orbitKeyboardSpeedV), MinOrbitY, MaxOrbitY);

                }

            }

            pan = Vector2.zero;
            // Rotates the workspace forward by pitch OrbitY and yaw OrbitX and scales it to
            // OrbitDist.
            orbitDelta =  ( Quaternion.Euler(OrbitY, OrbitX, 0)) * mWorkspace.transform.forward * OrbitDist;

            // Written every frame, so panDelta is the only source of the pan camera's
            // tracked-object offset.
            mPanTransposer.m_TrackedObjectOffset = panDelta;

        }

        public void SetZoomFromFoV(float fov)
        {
            this.SetZoom(this.ZoomFromFoVFactor / fov);
        }

        /// <summary>
        /// Has no effect unless CAMERA_AUTOZOOM is on. normalizedZoom is scaled by MaxZoom, and an
        /// accepted target also resets the pan offset.
        /// </summary>
        public void SetZoom(float normalizedZoom, bool allowZoomIn = true, bool allowZoomOut = false)
        {
            if (Settings.CAMERA_AUTOZOOM)
            {
                float zoomValue = this.MaxZoom * normalizedZoom;

                if ( zoomValue > this.Zoom && !allowZoomIn)
                {
                    Debug.Log("Discarding set zoom, zoom in not allowed.");
                    return;
                }

                if (zoomValue < this.Zoom && !allowZoomOut)
                {
                    Debug.Log("Discarding set zoom, zoom out not allowed");
                    return;
                }

                this.ZoomTarget = Mathf.Clamp(zoomValue, this.MinZoom, this.MaxZoom);

                mPanTransposer.m_TrackedObjectOffset = Vector3.zero;
                panDelta = Vector3.zero;
            }
        }

        public void SetFlagFocus()
        {
            this.Focus = true;
        }

        /// <summary>
        /// Also sets lastFrameOrbit, so a Clear later in the same frame is rejected.
        /// </summary>
        public void SetFlagOrbit()
        {
            this.lastFrameOrbit = true;
            this.Orbit = true;
        }

        private void OnCameraFocus(Transform t, float orbitX, float orbitY)
        {
        }

        /// <summary>
        /// Rejected while the camera orbited in the last Pan, so the orbit target is not swapped in
        /// the middle of an orbit.
        /// </summary>
        public void Clear()
        {
            if(lastFrameOrbit)
            {
                Debug.Log("Rejecting clear on panable camera, it's in orbit right now.");

                return;
            }

            Debug.Log("Clearing panable camera.");


            ClearTarget();
        }

        /// <summary>
        /// Only the transposer axis is zeroed; orbitRotation keeps its value and is written back to
        /// the axis on the next orbiting frame.
        /// </summary>
        public void ClearOrbitValue()
        {
            mOrbitalTransposer.m_XAxis.Value = 0;


        }

        /// <summary>
        /// Re-enables group framing and places the non-follow helper at the average pivot of the
        /// targets; an empty array leaves the helper where it is.
        /// </summary>
        public void OnTargetSet(params Transform[] targets)
        {
            CVCOrbit.LookAt = mTargetGroup.transform;
            this.mPanTransposer.m_GroupFramingMode = CinemachineFramingTransposer.FramingMode.HorizontalAndVertical;

            if (targets.Length != 0)
            {


                panMoveWithoutFollow.position = targets.AverageOfPivots();
            }

            ClearDelta();
        }

        public void ClearDelta()
        {
            panDelta = Vector3.zero;
        }

        /// <summary>
        /// In orbit, LookAt is frozen on a helper at the group's current position; otherwise the
        /// group is emptied and refilled with the default target.
        /// </summary>
        public void ClearTarget()
        {
            Debug.Log("$$$ Clear target");

            // Orbit goes towards Gun Locator (DO NOT SET THIS LOCATION AS TARGET LOCATION !)
            if (Orbit)
            {
                orbitTargetWithoutFollow.transform.position = mTargetGroup.transform.position;
                CVCOrbit.LookAt = orbitTargetWithoutFollow;
            }
            else
            {
                Vector3 oldTarget = mTargetGroup.transform.position;
                this.mPanTransposer.m_GroupFramingMode = CinemachineFramingTransposer.FramingMode.None;
                mTargetGroup.m_Targets = new CinemachineTargetGroup.Target[] { };
                Vector3 newTarget = SetDefaultTarget();
                Debug.Log($"{oldTarget}\n{newTarget}");
            }
        }
    }
}
