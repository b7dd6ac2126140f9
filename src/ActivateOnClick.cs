/*
 * Makes an object that switches on another GameObject when clicked, as long as the player is not
 * busy at a different workspace, and that shows an outline while it is being scanned. OnScan marks
 * the object highlighted and Update uses up that flag, lighting the outline and then clearing the
 * flag. The outline therefore stays lit only while scans keep arriving each frame. Update also
 * resets the click latch, so at most one click is handled between two Update calls.
 */
using UnityEngine;

internal class ActivateOnClick : MonoBehaviour, IClickable {
    public GameObject SetActiveOnClick;

    [TextArea]
    public string OverrideCursorTip = "";

    public Workspaces.Workspace LimitToWorkspace;

    public EPOOutline.Outlinable mOutline;
    bool highlighted;
    bool blinking;
    public float blinkTime = 0.1f;
    bool blinkPhase;
    bool isClick;


    /// <summary>
    /// A missing target disables the component, so Update stops running instead of failing later.
    /// </summary>
    void Awake() {
        if (SetActiveOnClick == null) {
            Debug.LogError($"{this} doesn't have dependencies!");
            enabled = false;
            return;
        }
    }

    void Update() {
        // PingPong over twice blinkTime climbs to 2×blinkTime and back down. With blinkTime 0.1
        // the phase is true for t in [0, 0.1), false in [0.1, 0.3), true in [0.3, 0.5) and so on,
        // giving 0.2 s on and 0.2 s off after the first 0.1 s.
        blinkPhase = Mathf.PingPong(Time.timeSinceLevelLoad, blinkTime * 2f) < blinkTime;

        if (mOutline) {
            if (highlighted) {
                if (blinking) {
                    if (blinkPhase) {
                        mOutline.enabled = true;
                    }
                    else {
                        mOutline.enabled = false;
                    }
                    blinking = false;
                }
                else {
                    mOutline.enabled = true;
                }

                highlighted = false;
            }
            else {
                mOutline.enabled = false;
            }
        }

        isClick = false;
    }

    public bool OnClick() {
        if (isClick)
            return false;

        // The latch is set before the workspace check, so a blocked click also uses up this
        // frame's click.
        isClick = true;

        // A null current workspace lets the click through anywhere; otherwise it must equal
        // LimitToWorkspace.
        if (Player.INSTANCE.CurrentWorkspace != null && Player.INSTANCE.CurrentWorkspace != LimitToWorkspace) {
            Debug.Log("Working somewhere else, blocked.");
            return false;
        }

        SetActiveOnClick.SetActive(true);
        return true;
    }

    public bool OnPress(int id) {
        return false;
    }

    public bool OnScan(bool cursorPointing = true) {
        // The highlight is set even when the cursor is not pointing, so the outline still shows
        // for that frame.
        highlighted = true;

        if (cursorPointing) {
            ManageEvents.SetCursorActive.Invoke();
            return true;
        }
        else {
            return false;
        }
    }

    public bool OnGrab() {
        return false;
    }
}
