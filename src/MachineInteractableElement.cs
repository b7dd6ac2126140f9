using UnityEngine;
using EPOOutline;
using Controllers;
using Workspaces;
using UnityEngine.Events;

/// <summary>
/// element to be interacted with on the machine
/// </summary>
public class MachineInteractableElement : MonoBehaviour, IClickable
{
    /// <summary>
    /// element outline to enable
    /// </summary>
    [SerializeField] protected Outlinable elementOutline = default;

    /// <summary>
    /// element collider to enable
    /// </summary>
    [SerializeField] protected Collider elementCollider = default;

    /// <summary>
    /// call event when on click
    /// </summary>
    protected UnityEvent ClickEvent = new UnityEvent();

    #region IClickable implementation note
    [SerializeField]
    private string hooverUIInfoKey = "";

    public bool OnClick() { ClickEvent?.Invoke(); return true; }

    public void SetInfo(string info) { hooverUIInfoKey = info; }

    public bool OnGrab() { return false; }

    public bool OnPress(int id) { return false; }

    /// <summary>
    /// Reports hover only while the cursor is pointing at the element.
    /// </summary>
    public bool OnScan(bool cursorPointing = true) { return cursorPointing; }
    #endregion

    /// <summary>
    /// when enabling element, needs to skip few frames to be properly disabled
    /// </summary>
    private int isJustEnabled = -1;

    /// <summary>
    /// use this component to override machine control
    /// </summary>
    private void Awake()
    {
        // If a MachineControl sits on the same object, this element takes over its control as soon
        // as it wakes.
        MachineControl control = GetComponent<MachineControl>();
        if (control)
        {
            control.OverrideControl(true);
        }
    }

    private void Update()
    {
        // Counts down once per frame and stops at zero, so the guard in EnableElement lasts about
        // five frames after an enable.
        if (isJustEnabled > 0)
            isJustEnabled--;
    }

    /// <summary>
    /// enable or disable element
    /// </summary>
    /// <param name="enable"></param>
    public virtual void EnableElement(bool enable)
    {
        // fix for quickly disabling when opening window, because for some reason click is passed down to the object behind
        if (!enable && isJustEnabled > 0)
        {
            Debug.Log(string.Format("{0} can't disable, too fast after enabling!", this));
            return;
        }

        Debug.Log(string.Format("{0} enabled: {1}", this, enable));

        if (enable)
            isJustEnabled = 5; // skipp 5 frames

        // Outline and collider are each optional; a missing one is skipped, so an element can be
        // only clickable or only highlighted.
        if (elementOutline)
        {
            elementOutline.enabled = enable;
        }

        if (elementCollider)
        {
            elementCollider.enabled = enable;
        }
    }
}
