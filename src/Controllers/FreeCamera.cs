/*
 * Drives a Cinemachine virtual camera that the player moves freely around the assembly table while
 * it is in exploded mode. Each frame, Update decides whether the camera should be live and raises
 * its priority. While live, ProcessInputs applies axis movement, mouse orbit and middle-button
 * pan, all kept inside a position box. Focus requests from entering the table, entering exploded
 * mode or the camera-focus event start one coroutine that turns the POV axes toward a target and
 * may auto-zoom toward it. Event-set flags suppress input for a frame.
 */
using Cinemachine;
using UnityEngine;
using AssemblyTable = Workspaces.AssemblyTable;
using System.Collections;

namespace Controllers
{
    internal class FreeCamera : MonoBehaviour
    {
        [SerializeField]
        CinemachineVirtualCamera CVCam;
        [SerializeField]
        bool stripZRot;
        [SerializeField]
        private float MoveSpeed = .5f;
        [SerializeField]
        private float RotateSpeed = 50;
        [SerializeField]
        private float OrbitSpeed = 50;
        [SerializeField]
        private float ZoomSpeed = 4;
        [SerializeField]
        private float FocusRotationSpeed = 100;
        [SerializeField]
        private float HighAboveTableSpeedUp = 3;

        /// <summary>
        /// MinX..MaxZ bound the camera's world position, and the position is clamped to this box
        /// after axis movement and after panning. MinY and MaxY also give the height range used for
        /// the high-above-table speed-up.
        /// </summary>
        [SerializeField]
        private float MinY = .06f;
        [SerializeField]
        private float MaxY = 1f;
        [SerializeField]
        private float MinX = -1f;
        [SerializeField]
        private float MaxX = 1f;
        [SerializeField]
        private float MinZ = -.5f;
        [SerializeField]
        private float MaxZ = .5f;

        /// <summary>
        /// Closest distance the camera may get to a gun part found by its forward ray;
        /// ClampFwdToCollision subtracts it from the hit distance.
        /// </summary>
        [SerializeField]
        private float MaxCloseUp = 0.1f;

        [SerializeField]
        private Vector3 restPosition = new Vector3(0, 0.8f, -.4f);
        [SerializeField]
        private float mousePanSpeed = 1;

        /// <summary>
        /// Seconds the camera stays pinned to restPosition after the player enters the table,
        /// refocusing every frame.
        /// </summary>
        [SerializeField]
        private float stayAtRestPositionAfterEnteringAT = 0.5f;

        /// <summary>
        /// Multiplies the zoom argument of a focus request to get the distance at which auto-zoom
        /// stops; with factor 1, zoom 0.3 stops 0.3 units from the target.
        /// </summary>
        [SerializeField]
        private float autoZoomFoVToDFactor = 1;

        [SerializeField]
        private float autoZoomSpeed = 10;


        /// <summary>
        /// Recorded at the end of every Update, so the delta in ProcessInputs is the mouse movement
        /// since the previous frame.
        /// </summary>
        private Vector3 mouseLastPos;
        private CinemachinePOV cinemachinePOV;
        /// <summary>
        /// The running focus coroutine or null; Focus stops it before starting another, so only one
        /// coroutine steers the POV axes.
        /// </summary>
        private Coroutine focusRoutine;
        /// <summary>
        /// Set by the UI-feature event and cleared by the next ProcessInputs, which then skips all
        /// input for that frame.
        /// </summary>
        private bool uiFeatureIsUpdating;
        /// <summary>
        /// Cleared at the end of every Update, so it blocks input only in the frame it is raised
        /// in.
        /// </summary>
        private bool blockCameraMove;
        private int layerMaskGunPart;
        /// <summary>
        /// Lets Update call FocusAT once, on the first frame the exploded view is in use.
        /// </summary>
        private bool wasUsedLastFrame;

        /// <summary>
        /// Last target passed to Focus; orbiting pivots around it, or around WhatToFocusOnAT when
        /// it is null.
        /// </summary>
        [SerializeField]
        private Transform focusTarget;

        /// <summary>
        /// When assigned, it is moved to the orbit pivot on each orbit step.
        /// </summary>
        [SerializeField]
        private Transform DEV_Checker;
        private float? desiredFwdMovement;

        void Awake()
        {
            Settings.FIELD_OF_VIEW_.Subscribe(OnFieldOfView, true);
            Settings.IS_EXPLOADED_MODE_ENABLED_.Subscribe(OnExploadedModeEnabled, false);
            cinemachinePOV = CVCam.GetCinemachineComponent<CinemachinePOV>();
            // Limits the forward raycasts to colliders on the GunPart layer.
            layerMaskGunPart = LayerMask.GetMask("GunPart");
            // The virtual camera stays off until the player enters the assembly table.
            CVCam.enabled = false;
        }

        void Start()
        {
            ManageEvents.CameraFocusEvent.AddListener(OnCameraFocus);
            ManageEvents.UIFeatureUpdatesEvent.AddListener(OnUIFeatureUpdates);
            ManageEvents.BlockCameraMove.AddListener(OnBlockCameraMove);

            AssemblyTable.INSTANCE.PlayerEnteredEvent.AddListener(OnPlayerEnterAT);
            AssemblyTable.INSTANCE.PlayerLeftEvent.AddListener(OnPlayerLeftAT);
        }

        private void OnUIFeatureUpdates()
        {
            uiFeatureIsUpdating = true;
        }

        private void OnBlockCameraMove()
        {
            blockCameraMove = true;
        }

        private void OnDestroy()
        {
            Settings.FIELD_OF_VIEW_.OnValueChanged.RemoveListener(OnFieldOfView);
            Settings.IS_EXPLOADED_MODE_ENABLED_.OnValueChanged.RemoveListener(OnExploadedModeEnabled);
            ManageEvents.CameraFocusEvent.RemoveListener(OnCameraFocus);
            ManageEvents.UIFeatureUpdatesEvent.RemoveListener(OnUIFeatureUpdates);
            ManageEvents.BlockCameraMove.RemoveListener(OnBlockCameraMove);
        }

        /// <summary>
        /// Resets the camera to the rest position and sets the POV to yaw 0 and pitch 15 degrees.
        /// </summary>
        private void OnPlayerEnterAT()
        {
            transform.position = restPosition;
            StartCoroutine(StayAtStartPosition());
            CVCam.enabled = true;
            cinemachinePOV.m_HorizontalAxis.Value = 0;
            cinemachinePOV.m_VerticalAxis.Value = 15;
        }

        /// <summary>
        /// Counts the delay down by frame time, e.g. 0.5 s at 60 fps is about 30 frames. Each frame
        /// it rewrites the position, overriding other movement, and calls FocusAT, which restarts
        /// the focus coroutine.
        /// </summary>
        private IEnumerator StayAtStartPosition()
        {
            float t = stayAtRestPositionAfterEnteringAT;
            while (t > 0)
            {
                t -= Time.deltaTime;
                transform.position = restPosition;
                FocusAT();
                yield return null;
            }
        }

        private void OnPlayerLeftAT()
        {
            CVCam.enabled = false;
        }

        private void FocusAT()
        {
            Focus(WhatToFocusOnAT());
        }

        /// <summary>
        /// Aims at the mesh of the current gun's root part when a gun is on the table, otherwise at
        /// the placement locator.
        /// </summary>
        private Transform WhatToFocusOnAT()
        {
            if(AssemblyTable.INSTANCE.CurrentlyWorkedOnGun)
            {
                return AssemblyTable.INSTANCE.CurrentlyWorkedOnGun.mRootPart.mMesh.transform;
            }
            else
            {
                return AssemblyTable.INSTANCE.GunPlacementLocator;
            }
        }


        /// <summary>
        /// Focus requests are honoured only while the player is at the assembly table in exploded
        /// mode.
        /// </summary>
        private void OnCameraFocus(Transform target, float zoom, float arg2)
        {
            if (Player.CURRENT_WORKSPACE == AssemblyTable.INSTANCE && AssemblyTable.EXPLOADED)
            {
                Focus(target, zoom);
            }
        }

        /// <summary>
        /// A zoom of -1 rotates only, because ZoomOneFrame treats negative zoom as finished. A null
        /// target just cancels the running focus.
        /// </summary>
        void Focus(Transform target, float zoom = -1)
        {
            Debug.Log($"Free cam focus on: {target}, zoom: {zoom}");
            focusTarget = null;
            focusTarget = target;
            if (focusRoutine != null) StopCoroutine(focusRoutine);
            if (target == null) return;
            focusRoutine = StartCoroutine(FocusRoutine(target, zoom));
        }

        /// <summary>
        /// Each frame it rotates toward the target and then zooms, ending when both report done;
        /// ESC or Cancel input stops it at once.
        /// </summary>
        IEnumerator FocusRoutine(Transform target, float zoom)
        {
            while (true)
            {
                //interrupt rotation if some input to prevent unwanted camera movements
                if (InputAxis.GET(RedefinableID.ESC).Value > 0 || InputAxis.GET(RedefinableID.Cancel).Value > 0)
                {
                    yield break;
                }

                // The && short-circuits, so zooming starts only once rotation has reached the
                // target angles.
                if(FocusOneFrame(target.position) && ZoomOneFrame(target.position, zoom))
                {
                    break;
                }
                yield return null;
            }
            focusRoutine = null;
        }

        Vector3 CenterOfBoundsOrPivot(Transform target)
        {
            Renderer r = target.GetComponent<Renderer>();
            if (r)
            {
                return target.TransformPoint(r.bounds.center);
            }
            else
            {
                return target.position;
            }
        }

        /// <summary>
        /// Computes the yaw and pitch from the camera to the target, wrapped to ±180, and moves
        /// each POV axis by at most Time.deltaTime * FocusRotationSpeed * speedUp degrees. With dt
        /// 0.02 and speed 100, that is 2 degrees per frame, or 20 when orbiting with speedUp 10.
        /// Returns true only when both axes equal the target angles.
        /// </summary>
        bool FocusOneFrame(Vector3 target, float speedUp = 1)
        {
            Vector3 angles = Extensions.WrapTo180(Quaternion.LookRotation(target - transform.position, Vector3.up).eulerAngles);
            float rotatesmall = Time.deltaTime * FocusRotationSpeed * speedUp;
            Debug.Log($"Free cam focus one frame: {angles}, speed: {rotatesmall * speedUp}.");
            cinemachinePOV.m_HorizontalAxis.Value = Extensions.MoveTowardsWithWrap180(cinemachinePOV.m_HorizontalAxis.Value, angles.y, rotatesmall);
            cinemachinePOV.m_VerticalAxis.Value = Extensions.MoveTowardsWithWrap180(cinemachinePOV.m_VerticalAxis.Value, angles.x, rotatesmall);
            return cinemachinePOV.m_HorizontalAxis.Value == angles.y && cinemachinePOV.m_VerticalAxis.Value == angles.x;
        }

        bool ZoomOneFrame(Vector3 target, float zoom)
        {
            Debug.Log($"Zoom one frame, trg: {target}, zoom: {zoom}, auto: {Settings.CAMERA_AUTOZOOM}.");
            // Negative zoom, or auto-zoom turned off in settings, counts as finished.
            if (zoom < 0) return true;

            if (!Settings.CAMERA_AUTOZOOM) return true;

            float d = zoom * autoZoomFoVToDFactor;
            float d2 = Vector3.Distance(transform.position, target);

            Debug.Log($"Zoom one frame, d: {d}, d2: {d2}.");

            // Auto-zoom only moves closer and never backs away, with each step capped at
            // autoZoomSpeed * deltaTime. With d 0.3, d2 0.8, speed 10 and dt 0.02, it steps 0.2,
            // then 0.2, then 0.1, and the last step ends the zoom.
            if (d < d2)
            {
                float fwd = Mathf.Clamp(d2 - d, 0, Time.deltaTime * autoZoomSpeed);
                // check if does not hit any collider
                const float rayLenght = 1f;

                // Does the ray hit any gun part
                if (Physics.Raycast(transform.position, transform.forward, out RaycastHit hit, rayLenght,layerMaskGunPart))
                {
                    float clamped = ClampFwdToCollision(fwd, hit.point);
                    transform.localPosition += transform.forward * clamped;
                    // Reports done when a gun part in front cut the step by more than 0.01, so a
                    // blocked zoom stops instead of retrying.
                    return clamped + 0.01f < fwd;
                }
                else
                {
                    transform.localPosition += transform.forward * (fwd);
                    // Done once the step covered the whole remaining gap.
                    return d2 - d == fwd;
                }
            }
            return true;
        }


        /// <summary>
        /// Entering exploded mode resets the camera to the rest position and aims it at the table.
        /// </summary>
        void OnExploadedModeEnabled(bool arg0)
        {
            transform.position = restPosition;
            FocusAT();
        }

        void OnFieldOfView(float fov)
        {
            CVCam.m_Lens.FieldOfView = fov;
        }


        void Update()
        {
            bool shouldBeActive = Player.CURRENT_WORKSPACE == AssemblyTable.INSTANCE && AssemblyTable.EXPLOADED;
            // Priority 500 while active, so this camera outranks lower-priority virtual cameras; 0
            // while inactive.
            CVCam.Priority =  (shouldBeActive) ? 500 : 0;
            CVCam.enabled = shouldBeActive;

            if(Player.CURRENT_WORKSPACE == AssemblyTable.INSTANCE)
            {

                if (AssemblyTable.EXPLOADED)
                {
                    // Aims at the table on the first exploded frame only, after which the player
                    // steers.
                    if (!wasUsedLastFrame) FocusAT();
                    ProcessInputs();
                    wasUsedLastFrame = true;
                }
                else
                {
                    // Outside exploded mode it mirrors the player camera, so exploded mode starts
                    // from the player's view.
                    transform.position = Player.PLAYER_CAMERA.transform.position;
                    transform.rotation = Player.PLAYER_CAMERA.transform.rotation;
                    wasUsedLastFrame = false;
                }
            }
            else
            {
                wasUsedLastFrame = false;
                transform.position = restPosition;
            }

            mouseLastPos = Input.mousePosition;

            // Reset after input has been processed, so a block raised later in the frame is seen
            // in the next one.
            blockCameraMove = false;
        }

        private void ProcessInputs()
        {
            // Zeroing the POV max speeds stops the mouse from rotating the camera while input is
            // blocked.
            if (uiFeatureIsUpdating || blockCameraMove)
            {
                uiFeatureIsUpdating = false;
                cinemachinePOV.m_HorizontalAxis.m_MaxSpeed = 0;
                cinemachinePOV.m_VerticalAxis.m_MaxSpeed = 0;
                return;
            }

            // Height above MinY, normalised over the Y range, lerps the speed factor from 1 to
            // HighAboveTableSpeedUp, and Mathf.Lerp clamps the fraction. With MinY 0.06, MaxY 1
            // and y 0.53, the factor is 2 for the default 3.
            var highAboveTableSpeedUp = transform.position.y - MinY;
            highAboveTableSpeedUp = Mathf.Lerp(1, HighAboveTableSpeedUp, highAboveTableSpeedUp / (MaxY - MinY));

            float hAxis = InputAxis.GET(RedefinableID.Horizontal).SmoothValue * MoveSpeed * Time.deltaTime * highAboveTableSpeedUp;
            float vAxis = InputAxis.GET(RedefinableID.Vertical).SmoothValue * MoveSpeed * Time.deltaTime * highAboveTableSpeedUp;
            float fAxis = InputAxis.GET(RedefinableID.Range).SmoothValue * ZoomSpeed * Time.deltaTime * highAboveTableSpeedUp;

            const float rayLenght = 1f;

            // Does the ray hit any gun part
            if (Physics.Raycast(transform.position, transform.forward, out RaycastHit hit, rayLenght, layerMaskGunPart))
            {
                fAxis = ClampFwdToCollision(fAxis, hit.point);
            }

            transform.localPosition += transform.right * hAxis
                + transform.forward * fAxis
                + transform.up * vAxis;

            transform.position = transform.position.Clamp(MinX, MinY, MinZ, MaxX, MaxY, MaxZ);
            transform.rotation = Player.PLAYER_CAMERA.transform.rotation;
            Vector3 delta = Input.mousePosition - mouseLastPos;

            // Mouse-look works only while Use is held, at RotateSpeed; otherwise the POV axes are
            // frozen.
            if (InputAxis.GET(RedefinableID.Use))
            {
                ManageEvents.ShowCursorRotate.Invoke();
                cinemachinePOV.m_HorizontalAxis.m_MaxSpeed = RotateSpeed;
                cinemachinePOV.m_VerticalAxis.m_MaxSpeed = RotateSpeed;
            }
            else
            {
                cinemachinePOV.m_HorizontalAxis.m_MaxSpeed = 0;
                cinemachinePOV.m_VerticalAxis.m_MaxSpeed = 0;
            }

            if (InputAxis.GET(RedefinableID.OrbitCamera))
            {
                ManageEvents.ShowCursorRotate.Invoke();
                // The mouse delta in pixels, scaled by OrbitSpeed and frame time, is used as
                // degrees to rotate around the pivot, first about the camera's up axis and then
                // about its right axis.
                var x = delta.x * OrbitSpeed * Time.deltaTime;
                var y = delta.y * OrbitSpeed * Time.deltaTime;
                if (x != 0 || y != 0) {

                    Vector3 centerClamped;
                    if(focusTarget)
                        centerClamped = focusTarget.transform.position;
                    else
                        centerClamped = WhatToFocusOnAT().position;
                    if(DEV_Checker)
                        DEV_Checker.position = centerClamped;

                    transform.RotateAround(centerClamped, transform.up, x);
                    transform.RotateAround(centerClamped, transform.right, y);
                    // Re-aims at the pivot with tenfold speed, then strips roll so orbiting cannot
                    // tilt the horizon.
                    FocusOneFrame(centerClamped, 10);
                    transform.localRotation = transform.localRotation.StripZRotation();
                }
            }

            // The middle mouse button pans in the camera plane, and the result is re-clamped to
            // the box.
            if (Input.GetMouseButton(2))
            {
                ManageEvents.ShowCursorPan.Invoke();
                transform.localPosition += transform.right * delta.x * Time.deltaTime * mousePanSpeed +
                    transform.up * delta.y * Time.deltaTime * mousePanSpeed;

                transform.position = transform.position.Clamp(MinX, MinY, MinZ, MaxX, MaxY, MaxZ);
            }
        }

        /// <summary>
        /// The upper bound is the hit distance minus MaxCloseUp: a hit 0.4 away with MaxCloseUp 0.1
        /// allows at most 0.3 forward. If the camera is already closer than MaxCloseUp, the bound
        /// is negative and pushes it back. The lower bound of -1 caps backward movement.
        /// </summary>
        private float ClampFwdToCollision(float fwd, Vector3 hit)
        {
            return Mathf.Clamp(fwd, -1, Vector3.Distance(hit, transform.position) - MaxCloseUp);
        }
    }
}
