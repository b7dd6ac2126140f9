/*
 * Keeps the enabled navigation panels in the order they registered. When a panel is removed, the
 * most recently added remaining panel is asked to reselect its last choice.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

namespace UserInterface
{
public class UIPanelsWithInteractiveElements : MonoBehaviour
{
    public static UIPanelsWithInteractiveElements INSTANCE;
    private PointerEventData pointerEventData;

    private List<UIInteractiveEmentsNavigationPanel> navigationPanels = new List<UIInteractiveEmentsNavigationPanel>();

    private void Awake()
    {
        // Only the first instance to wake becomes INSTANCE, and panels register only with
        // INSTANCE.
        if (INSTANCE == null)
        {
            INSTANCE = this;
        }
        pointerEventData = new PointerEventData(EventSystem.current);
    }

    public void AddPanel(UIInteractiveEmentsNavigationPanel panel)
    {
        if (!navigationPanels.Contains(panel))
        {
            navigationPanels.Add(panel);
        }
    }
    public void RemovePanel(UIInteractiveEmentsNavigationPanel panel)
    {
        navigationPanels.Remove(panel);
        SelectLastSelected();
    }
    public void SelectLastSelected()
    {
        if (navigationPanels.Count > 0)
        {
            navigationPanels[navigationPanels.Count - 1].SelectLastSelected();
        }
    }
}
}
