/*
 * Shows one part as a clickable clone: Init loads the part's template mesh into the filter and
 * collider, sets a given or computed material and can ask the camera to focus on it, and Deinit
 * clears all of that. Click, scan and press each run one stored callback and report whether one
 * was set, and EnableClone switches the outline and collider.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(MeshCollider), typeof(MeshRenderer), typeof(MeshFilter))]
public class InteractivePartClone : MonoBehaviour, IClickable {

    public MeshCollider InteractMCollider;
    public EPOOutline.Outlinable InteractMOutline;
    public MeshRenderer InteractMRenderer;
    public MeshFilter InteractMFilter;

    public InfoOnPart mInfo { get; set; }

    /// <summary>
    /// Disables the component when the collider, renderer or filter is unassigned; the outline is
    /// optional and checked where it is used.
    /// </summary>
    void Awake() {
        if (!InteractMCollider || !InteractMRenderer || !InteractMFilter) {
            Debug.LogError($"{this} doesn't have dependancies!");
            enabled = false;
            return;
        }
    }

    #region Initialisation
    public void DEV_Init(Template t) {
        Init(new InfoOnPart(t), true);
    }

    /// <summary>
    /// mInfo is cleared first and set only after mesh and material are assigned, so ToString
    /// reports an inactive clone during setup. The collider shares the filter's mesh, so it matches
    /// the drawn shape.
    /// </summary>
    public void Init(InfoOnPart i, bool focus = true, Material m = null) {
        Debug.Log($"Init Interactive Part Clone for {i}.");
        mInfo = null;
        InteractMFilter.mesh = i.mTemplate.mMesh;
        InteractMCollider.sharedMesh = InteractMFilter.mesh;
        if (m) {
            InteractMRenderer.material = m;
        } else {
            InteractMRenderer.material = InfoOnPart.MATERIAL_CORRECT_FOR_INFO(i, null);
        }
        mInfo = i;
        if (focus) {
            Focus(0.5f);
        }
    }

    public void Deinit() {
        mInfo = null;
        InteractMCollider.sharedMesh = null;
        InteractMFilter.mesh = null;
        InteractMRenderer.material = null;
    }
    #endregion

    #region Events
    Action onClick;
    Action onScan;
    Action onPress;
    /// <summary>
    /// Each setter replaces the previous callback instead of adding to it.
    /// </summary>
    public void SetOnScan(Action a) {
        onScan = a;
    }
    /// <summary>
    /// The cursor is activated whenever cursorPointing is true, even when no scan callback is set
    /// and false is returned.
    /// </summary>
    public bool OnScan(bool cursorPointing = true) {
        if (cursorPointing) {
            ManageEvents.SetCursorActive.Invoke();
        }
        if (onScan == null) {
            return false;
        }
        onScan.Invoke();
        return true;
    }
    public void SetOnClick(Action a) {
        onClick = a;
    }
    public bool OnClick() {
        if (onClick != null) {
            onClick.Invoke();
            return true;
        } else {
            return false;
        }
    }
    /// <summary>
    /// A clone never handles grabbing.
    /// </summary>
    public bool OnGrab() {
        return false;
    }

    public void SetOnPress(Action a) {
        onPress = a;
    }
    public bool OnPress(int id) {
        if (onPress != null) {
            onPress.Invoke();
            return true;
        }
        return false;
    }

    void OnInspect() {
        Debug.LogWarning($"Not implemented! {this}");
    }

    public override string ToString() {
        if (mInfo == null) {
            return "Inactive Cloner";
        }
        return $"Clone of: {mInfo.mTemplate}";
    }
    #endregion

    /// <summary>
    /// Camera distance scales with rendered size: with PART_ZOOM 2 and bounds extents of magnitude
    /// 0.3, the distance is 0.6. time is passed on to the focus event; Init uses 0.5.
    /// </summary>
    public void Focus(float time = 0f) {
        var distance = Settings.PART_ZOOM;
        var bounds = InteractMRenderer.bounds;

        distance *= bounds.extents.magnitude;
        ManageEvents.CameraFocusEvent.Invoke(transform, distance, time);
    }

    /// <summary>
    /// Only outline and collider are switched, so a disabled clone stays visible but is neither
    /// outlined nor collidable.
    /// </summary>
    public virtual void EnableClone(bool enable) {
        if (InteractMOutline) {
            InteractMOutline.enabled = enable;
        }
        if (InteractMCollider) {
            InteractMCollider.enabled = enable;
        }
    }
}
