/*
 * Drives a camera's field of view toward a target value, setFoV, which scroll input, focus tweens,
 * event requests and the settings value all write to. Update clamps setFoV between MinFov and
 * MaxFoV and then moves the real FoV toward it at ZoomReactionSpeed degrees per second. While a
 * workspace is active and zoom is not blocked, scrolling changes both the target and the FoV
 * directly. Min and max can be changed by events, and a value below 5 restores the starting bound.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(Camera))]
internal class FoVZoom : MonoBehaviour {
    private Camera mCamera;

    float originalMaxFoV;
    float originalMinFoV;

    public float MaxFoV = 70;
    public float MinFov = 30;
    public float ZoomScrollSpeed = -10;
    public float ZoomReactionSpeed = 1;

    public bool DEBUG = true;
    public string DEBUG_STR = "";

    public static ManageEvents.FloatEvent UNZOOM = new ManageEvents.FloatEvent();
    public static ManageEvents.FloatEvent ZOOMIN = new ManageEvents.FloatEvent();

    float tweenTime = 0.5f;
    LeanTweenType tweenEase = LeanTweenType.easeInOutSine;
    int zoomTweenID = -1;
    private float setFoV;


    void Awake() {
        mCamera = GetComponent<Camera>();

        // MaxFoV is taken from settings and replaces the inspector value. The originals are
        // captured after this, so a max reset returns to the settings value.
        MaxFoV = Settings.FIELD_OF_VIEW;
        originalMaxFoV = MaxFoV;
        originalMinFoV = MinFov;

        Settings.FIELD_OF_VIEW_.OnValueChanged.AddListener((float f) => {
            originalMaxFoV = f;
            MaxFoV = f;
            SetZoom(f);
        });

        setFoV = mCamera.fieldOfView;

        ManageEvents.CameraFocusEvent.AddListener(OnFocusRequest);
        ManageEvents.SetMinFov.AddListener(OnSetMinFov);
        ManageEvents.SetMaxFov.AddListener(OnSetMaxFov);
        Settings.FIELD_OF_VIEW_.OnValueChanged.AddListener(SetZoom);
        UNZOOM.AddListener(Unzoom);
        ZOOMIN.AddListener(ZoomIn);
    }

    private void Update() {
        if (!InGameCameraZoomBlock.IS_ZOOM_BLOCKED && Player.CURRENT_WORKSPACE) {
            // The axis Value is 1, −1 or 0, so with ZoomScrollSpeed −10 a positive input gives −10
            // and narrows the FoV by 10 degrees in that frame.
            float mousePosition = InputAxis.GET(RedefinableID.Range).Value * ZoomScrollSpeed;

            // When the scroll direction reverses the target's current pull, the target first snaps
            // to the current FoV and any running tween is cancelled. For example, with the target
            // at 40 and the FoV at 50, widening starts from 50 instead of 40.
            if (mousePosition > 0f && setFoV < mCamera.fieldOfView) {
                setFoV = mCamera.fieldOfView;
                if (LeanTween.isTweening(zoomTweenID))
                    LeanTween.cancel(zoomTweenID);
            }
            else if (mousePosition < 0f && setFoV > mCamera.fieldOfView) {
                setFoV = mCamera.fieldOfView;
                if (LeanTween.isTweening(zoomTweenID))
                    LeanTween.cancel(zoomTweenID);
            }

            setFoV += mousePosition;
            mCamera.fieldOfView = Mathf.Clamp(mCamera.fieldOfView + mousePosition, MinFov, MaxFoV);
        }

        setFoV = Mathf.Clamp(setFoV, MinFov, MaxFoV);

        // MoveTowards limits the change to Time.deltaTime × ZoomReactionSpeed, which is 1 degree
        // per second at the default.
        mCamera.fieldOfView = Mathf.MoveTowards(mCamera.fieldOfView, setFoV, Time.deltaTime * ZoomReactionSpeed);
    }

    void OnFocusRequest(Transform tr, float zoom, float time) {
        // Requests with zero or negative zoom leave the FoV alone.
        if (zoom > 0.0f) {
            if (LeanTween.isTweening(zoomTweenID))
                LeanTween.cancel(zoomTweenID);


            // Tweens the target from its current value to the clamped requested FoV over 0.5 s,
            // writing each step through SetZoom.
            zoomTweenID = LeanTween.value(setFoV, Mathf.Clamp(zoom, MinFov, MaxFoV), tweenTime)
                .setEase(tweenEase)
                .setOnUpdate(SetZoom)
                .id;
        }
    }

    void Unzoom(float f) {
        if (DEBUG) Debug.Log(string.Format("<color=#6e4a35>MouseLook: Unzoom requested to: {0}</color>", f));
        // Unzoom only ever widens the target; a smaller value is ignored.
        if (setFoV < f)
            setFoV = f;
    }

    void ZoomIn(float f) {
        if (DEBUG) Debug.Log(string.Format("<color=#6e4a35>MouseLook: Zoom in requested to: {0}</color>", f));
        // ZoomIn only ever narrows the target.
        if (setFoV > f)
            setFoV = f;
    }

    void SetZoom(float f) {
        setFoV = f;
    }

    void OnSetMinFov(float min) {
        // For example, a request of 0 restores the starting minimum and a request of 20 sets the
        // minimum to 20.
        if (min < 5f)
            MinFov = originalMinFoV;
        else
            MinFov = min;
    }

    void OnSetMaxFov(float max) {
        if (max < 5f)
            MaxFoV = originalMaxFoV;
        else
            MaxFoV = max;
    }

}
