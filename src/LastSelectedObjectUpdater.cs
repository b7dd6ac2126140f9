using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// tool to select last navigated object automatically
/// </summary>
public class LastSelectedObjectUpdater : MonoBehaviour
{
    
    private GameObject lastSelected;

    void Update()
    {
        //for non touch users add last selected for navigation - no check for platform in this implementation anyway
        if (EventSystem.current.currentSelectedGameObject != null)
        {
            if (lastSelected != EventSystem.current.currentSelectedGameObject)
                lastSelected = EventSystem.current.currentSelectedGameObject;
        }

        // When the selection drops to null it is restored at once, so nothing stays deselected
        // while a remembered object exists.
        if (EventSystem.current.currentSelectedGameObject == null)
        {
            if (lastSelected != null)
                EventSystem.current.SetSelectedGameObject(lastSelected.gameObject);
        }
    }
}
