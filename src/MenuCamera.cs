/*
 * Moves the main-menu camera between preset views and blends post-processing along with it. Each
 * preset gives a target transform plus exposure, depth-of-field and vignette values. MoveCamera
 * either snaps at once, or records the start values so that Update can interpolate over the move
 * time and then run a one-shot callback. Awake snaps to the entry view; Start then moves to the
 * main view and enables the main menu on arrival. While this component is enabled, the player's
 * camera pivot parent is switched off.
 */
using System;
using Cinemachine;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

public class MenuCamera : MonoBehaviour {
    public MenuCamera() { }

    public float InitialMoveTime = 2.0f;
    public float MoveTime = 0.4f;
    /// <summary>
    /// Duration of the move in progress; the public MoveTime and InitialMoveTime only choose the
    /// value that MoveCamera copies here.
    /// </summary>
    private float moveTime = 0.4f;

    [Header("Post Process Values")]
    public CameraPostProcessValues entryCameraPostProcessValues;
    public CameraPostProcessValues mainCameraPostProcessValues;
    public CameraPostProcessValues newLoadCameraPostProcessValues;
    public CameraPostProcessValues settingsCameraPostProcessValues;

    [Header("Components")]
    public Transform cameraTrans;
    public PostProcessVolume postProcessVolume;
    public Controllers.PostProcessing postProcessing;

    public static MenuCamera INSTANCE = null;

    private CameraPostProcessValues currentPostProcessValues;
    private AutoExposure exposure;
    private DepthOfField depthOfField;
    private Vignette vignette;

    private float moveRate = 0.0f;
    private bool isMoving = false;

    private Vector3 startPosition;
    private Quaternion startRotation;
    private float startExposureCompensation;
    private float startDofFocusDistance;
    private float startDofAperture;
    private float startDofFocalLength;
    private float currentDof;
    private Vector2 startVignetteCenter;

    private Action onCameraMoved;

    private void Awake () {
        if (INSTANCE == null) {
            INSTANCE = this;
        }
        ManageEvents.MenuCameraDoFRequest.AddListener(EnableDof);
        // TryGetSettings leaves a field null when the profile lacks that effect, and every later
        // read of that field then throws.
        postProcessVolume.profile.TryGetSettings(out exposure);
        postProcessVolume.profile.TryGetSettings(out depthOfField);
        postProcessVolume.profile.TryGetSettings(out vignette);

        Debug.Log(string.Format("Menu Camera awake. Exposure: {0}, DoF: {1}, Vignette: {2}", exposure, depthOfField, vignette));

        // Zero time snaps straight to the entry preset, so the move that Start begins toward the
        // main view starts from there.
        MoveCamera(entryCameraPostProcessValues, 0);
    }

    private void OnDestroy () {
        ManageEvents.MenuCameraDoFRequest.RemoveListener(EnableDof);
    }


    private void Start () {

        Player.INSTANCE.SetEscMenuType(MenuType.mainMenu);
        ManageEvents.OpenMenu.Invoke(MenuType.mainMenu);

        // true selects InitialMoveTime (2 by default) instead of MoveTime for this first move.
        MoveToMain(() => UserInterface.MainMenu.INSTANCE.EnableMenu(true), true);
        postProcessing.SetPPProfile(postProcessVolume.profile);
    }


    private void OnEnable () {
        if (Player.INSTANCE != null) {
            Player.INSTANCE.mCamPivotParent.gameObject.SetActive(false);
        }
    }


    private void OnDisable () {
        if (Player.INSTANCE != null) {
            Player.INSTANCE.mCamPivotParent.gameObject.SetActive(true);
        }
    }

    public void MoveToMain (Action onMoved, bool overrideTime = true) {
        onCameraMoved = onMoved;

        // This local shadows the field; MoveCamera stores the chosen value into this.moveTime.
        float moveTime = MoveTime;
        if (overrideTime) {
            moveTime = InitialMoveTime;
        }
        MoveCamera(mainCameraPostProcessValues, moveTime);
    }


    /// <summary>
    /// Leaves onCameraMoved unchanged, so a callback from an earlier unfinished move fires when
    /// this move ends.
    /// </summary>
    public void MoveToNewLoad () {        
        MoveCamera(newLoadCameraPostProcessValues, MoveTime);
    }


    public void MoveToNewGame (Action onMove) {
        onCameraMoved = onMove;
        MoveCamera(entryCameraPostProcessValues, InitialMoveTime);
    }


    public void MoveToSettings () {
        MoveCamera(settingsCameraPostProcessValues, MoveTime);        
    }

    private void EnableDof (bool enable) {
        if (enable) {
            // Saves the current focus distance (the parameter converts implicitly to float) so
            // disabling restores it; a disable with no earlier enable restores 0.
            currentDof = depthOfField.focusDistance;
            depthOfField.focusDistance.value = 0.5f;
        } else {
            depthOfField.focusDistance.value = currentDof;
        }
    }

    private void MoveCamera (CameraPostProcessValues postProcessValues, float time) {
        Debug.Log(string.Format("Menu Cam move: {0}, time: {1}", postProcessValues, time));
        // Zero or negative time snaps to the preset, which also keeps Update from dividing by a
        // zero moveTime.
        if (time <= 0) {
            cameraTrans.position = postProcessValues.cameraTransform.position;
            cameraTrans.rotation = postProcessValues.cameraTransform.rotation;

            exposure.keyValue.value = postProcessValues.exposureCompensation;
            depthOfField.focusDistance.value = postProcessValues.dofFocusDistance;
            depthOfField.aperture.value = postProcessValues.dofAperture;
            depthOfField.focalLength.value = postProcessValues.dofFocalLength;
            vignette.center.value = postProcessValues.vignetteCenter;
        } else {
            // Starting values come from the current state, so a move begun mid-move continues from
            // wherever the camera is.
            currentPostProcessValues = postProcessValues;
            startPosition = cameraTrans.position;
            startRotation = cameraTrans.rotation;
            startExposureCompensation = exposure.keyValue;
            startDofFocusDistance = depthOfField.focusDistance.value;
            startDofAperture = depthOfField.aperture.value;
            startDofFocalLength = depthOfField.focalLength.value;
            startVignetteCenter = vignette.center.value;
            this.moveTime = time;
            moveRate = 0.0f;
            isMoving = true;
        }
    }


    private void Update () {
        if (isMoving) {
            // Frame time is capped at 0.1 s, so a stall cannot skip the blend. For example, with
            // moveTime 0.4 a 0.5 s frame adds 0.25, not 1.25. moveRate may pass 1 on the last
            // frame; all the Slerp and Lerp calls below clamp t to 1.
            moveRate += Mathf.Clamp(Time.deltaTime, 0.0f, 0.1f) / moveTime;

            // Vector3.Slerp treats positions as vectors from the world origin, so the camera
            // follows an arc rather than a straight line.
            cameraTrans.position = Vector3.Slerp(startPosition, currentPostProcessValues.cameraTransform.position, moveRate);
            cameraTrans.rotation = Quaternion.Slerp(startRotation, currentPostProcessValues.cameraTransform.rotation, moveRate);

            exposure.keyValue.value = Mathf.Lerp(startExposureCompensation, currentPostProcessValues.exposureCompensation, moveRate);

            depthOfField.focusDistance.value = Mathf.Lerp(startDofFocusDistance, currentPostProcessValues.dofFocusDistance, moveRate);
            depthOfField.aperture.value = Mathf.Lerp(startDofAperture, currentPostProcessValues.dofAperture, moveRate);
            depthOfField.focalLength.value = Mathf.Lerp(startDofFocalLength, currentPostProcessValues.dofFocalLength,  moveRate);
            vignette.center.value = Vector2.Lerp(startVignetteCenter, currentPostProcessValues.vignetteCenter, moveRate);

            if (moveRate >= 1.0f) {
                isMoving = false;
                // Cleared after invoking so the callback runs once.
                onCameraMoved?.Invoke();
                onCameraMoved = null;
            }
        }
    }
}
