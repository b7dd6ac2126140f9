/*
 * Responds to clicks by invoking the inspector-set onClickAction and returning true; it declines
 * grab, press and scan by returning false.
 */
using UnityEngine;
using UnityEngine.Events;

public class OnClickAction : MonoBehaviour, IClickable
{
    public UnityEvent onClickAction;
    public bool OnClick()
    {
        onClickAction.Invoke();
        return true;
    }

    public bool OnGrab()
    {
        return false;
    }

    public bool OnPress(int id)
    {
        return false;
    }

    public bool OnScan(bool cursorPointing = true)
    {
        return false;
    }
}
