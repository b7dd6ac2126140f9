/*
 * Keeps a static list of GraphicRaycasters that other code adds and removes through the static
 * UpdateGraphicRaycasters event. It tests the mouse position against all of them to tell whether
 * the cursor is over UI.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
public class UiScan : MonoBehaviour
{
    public static UnityEvent<GraphicRaycaster,bool> 
        UpdateGraphicRaycasters = new UnityEvent<GraphicRaycaster, bool> ();
    static List<GraphicRaycaster> raycasters = new List<GraphicRaycaster>();
    private void Awake()
    {
        // Each UiScan instance subscribes, so with several in the scene every event is handled
        // once per instance.
        UpdateGraphicRaycasters.AddListener(UpdateRaycasters);
    }

    void UpdateRaycasters(GraphicRaycaster r, bool add)
    {
        if (add)
        {
            // Adding a raycaster that is already listed is ignored, so the list holds each
            // raycaster at most once.
            if (!raycasters.Contains(r))
                raycasters.Add(r);
        }
        else
        {
            if (raycasters.Contains(r))
                raycasters.Remove(r);
            else
                Debug.LogWarning($"Trying to remove a raycaster that was not added to: {this}!");
        }
    }

    public static bool IsCursorOnUI()
    {
        PointerEventData pointer = new PointerEventData(EventSystem.current);
        pointer.position = Input.mousePosition;
        List<RaycastResult> raysastResults = new List<RaycastResult>();
        for (int i = 0; i < raycasters.Count; i++)
        {
            raycasters[i].Raycast(pointer, raysastResults);
        }
        // Hits from every registered raycaster are gathered into one list; any hit counts, and it
        // also raises UIFeatureUpdatesEvent before returning true.
        bool wasCursorOnUI = raysastResults.Count > 0;

        if (wasCursorOnUI == true)
            ManageEvents.UIFeatureUpdatesEvent.Invoke();

        return wasCursorOnUI;
    }
}
