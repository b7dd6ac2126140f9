/*
 * Turns clicks and scans on an object into UnityEvents. Clicks are gated by an optional workspace,
 * and scans count only when the cursor points at the object and UIInfo is not empty. With
 * HideWhenNotScanned, the renderer and outline show only in frames in which a scan arrived: OnScan
 * sets a flag and Update applies it and then clears it. The component also gives the goal UI a
 * sprite and its own transform.
 */
using UnityEngine;
using UnityEngine.Events;

public class EventOnClick : MonoBehaviour, IClickable, UserInterface.IGoalSprite {
    public Workspaces.Workspace LimitToWorkspace;

    [TextArea]
    public string UIInfo = "<sprite index=1> LMB to interact";

    public bool HideWhenNotScanned = false;

    public Sprite GoalSprite;

    public UnityEvent OnClickEvent = new UnityEvent();
    public UnityEvent OnScanEvent = new UnityEvent();

    private Renderer mRenderer;
    private EPOOutline.Outlinable mOutline;

    bool beingScanned;

    void Awake() {
        mRenderer = GetComponent<Renderer>();
        mOutline = GetComponent<EPOOutline.Outlinable>();
    }

    void Update() {
        if (HideWhenNotScanned) {
            if (mRenderer)
                mRenderer.enabled = beingScanned;
            if (mOutline)
                mOutline.enabled = beingScanned;

            beingScanned = false;
        }
    }

    public bool OnClick() {
        // A null LimitToWorkspace allows clicks from any workspace, including none.
        if (LimitToWorkspace != null && LimitToWorkspace != Player.INSTANCE.CurrentWorkspace)
            return false;

        OnClickEvent.Invoke();
        return true;
    }

    public bool OnPress(int id) {
        return false;
    }

    public bool OnScan(bool cursorPointing = true) {
        if (cursorPointing && UIInfo.Length > 0) {
            OnScanEvent.Invoke();
            
            beingScanned = true;
        }

        // OnScan returns false whether or not the scan counted.
        return false;
    }

    public bool OnGrab() {
        return false;
    }

    public Sprite GetGoalSprite() {
        return GoalSprite;
    }

    public Transform GetGoalTransformOverride() {
        return transform;
    }
}
