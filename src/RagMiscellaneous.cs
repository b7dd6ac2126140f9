/*
 * A clickable that forwards each click to whichever of its two assigned tools are present and
 * reports the click as handled. Grabbing, pressing and scanning all return false.
 */
using UnityEngine;

/// <summary>
/// component for controlling RAG hood (only golock?)
/// </summary>
public class RagMiscellaneous : MonoBehaviour, IClickable
{
    [SerializeField] private BlendTools.Tool blendTool = null;
    [SerializeField] private CyriLin.Tool gstTool = null;

    public bool OnClick()
    {
        if (blendTool != null)
            blendTool.OnClick();
        if (gstTool != null)
            gstTool.OnClick();
        return true;
    }

    #region IClickable Implementation needs
    public bool OnGrab() { return false; }

    public bool OnPress(int id) { return false; }

    public bool OnScan(bool cursorPointing = true) { return false; }
    #endregion
}
