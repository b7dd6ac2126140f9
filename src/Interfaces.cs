using UnityEngine;

public interface IChecklistable
{
    string ToChecklistString();
}

public interface IPartBoss
{
    bool PartClicked(Part p, bool isActive);
    bool PartScanned(Part p);
    bool AcceptPress(Part p);
    void PartPressed(Part p, float progress);
    void PartGrabbed(Part p);
}

public interface IInvClient
{
    void OpenInventoryForMe();
}

public interface IClickable
{
    /**
     * OnScan: Do the things that need to be done if the mouse, vr controller and laser 
     * are pointing at it.
     * Also if only the object is passed in, it assumes 
     * that the mouse is pointing at it.
     **/
    bool OnScan(bool cursorPointing = true);

    /**
     * OnClick: Do the things that happen to the object if 
     * the user clicks on its reticle.  If the object can 
     * respond to a click, return true.  Otherwise, return 
     * false, which means something else will need to respond 
     * to the click instead.
     **/
    bool OnClick();

    /// <summary>
    /// Shares the rule of OnClick and OnGrab: false lets another handler respond.
    /// </summary>
    bool OnPress(int id);

    /**
     * OnGrab: Do the things that happen to the object if 
     * the user presses Grab when the object is highlighted.  
     * If the object can receive a grab, return true.  
     * If the object can't receive a grab, return false; something 
     * else needs to handle it.  
     **/
    bool OnGrab();

}

public interface IScannable
{
    void OnScan();
}

public interface IGrabPartTarget
{
    void OnGrabEnded(Part partHeld);
}

/// <summary>
/// Two overloads: a default highlight and one with a given color.
/// </summary>
public interface IHighlightable
{
    void Highlight();
    void Highlight(Color c);
}
