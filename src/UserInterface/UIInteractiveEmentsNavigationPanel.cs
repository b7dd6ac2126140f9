/*
 * Handles UI selection for one panel. It remembers the last chosen Selectable and, when the panel
 * is enabled, reselects it or the first active one. It can also chain the active Selectables into
 * a vertical explicit navigation order. Enabled panels register with
 * UIPanelsWithInteractiveElements, which reselects the newest remaining panel when one closes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace UserInterface
{
public class UIInteractiveEmentsNavigationPanel : MonoBehaviour
{
    public bool selectAlwaysFirstSelected;
    public List<Selectable> selectables;
    public Selectable firstSelected;

    private Selectable lastSelected;

    /// <summary>
    /// Every entry in selectables needs a ButtonNavigation component, or GetComponent returns null
    /// and this call throws.
    /// </summary>
    public virtual void Awake()
    {
        for (int i = 0; i < selectables.Count; i++)
        {
            selectables[i].GetComponent<ButtonNavigation>().SetButtonNavigation(SetLastSelected);
        }
    }

    protected virtual void OnEnable()
    {
        // Clearing the previous choice makes each enable start from firstSelected, or from the
        // first active selectable.
        SetLastSelected(null);
        SelectLastSelected();

        UIPanelsWithInteractiveElements.INSTANCE.AddPanel(this);
    }

    protected virtual void OnDisable()
    {
        UIPanelsWithInteractiveElements.INSTANCE.RemovePanel(this);
    }

    public void SetLastSelected(Selectable selected)
    {
        lastSelected = selected;
    }

    public void SelectLastSelected()
    {
        StartCoroutine(WaitAndSelect());
    }

    private IEnumerator WaitAndSelect()
    {
        // Selection is put off until the end of the frame, after that frame's enables and disables
        // have run.
        yield return new WaitForEndOfFrame();

        if (lastSelected == null || selectAlwaysFirstSelected)
        {
            // A firstSelected that is unset or inactive is replaced by the first active entry in
            // list order, and that replacement is kept for later calls.
            if (firstSelected == null || !firstSelected.IsActive())
            {
                firstSelected = GetFirstEnabledSelectable;
            }
            lastSelected = null;
            lastSelected = firstSelected;
        }

        if (lastSelected == null)
        {
            yield break;
        }
        lastSelected.Select();
        lastSelected.OnSelect(null);
    }

    private Selectable GetFirstEnabledSelectable
    {
        get
        {
            for (int i = 0; i < selectables.Count; i++)
            {
                if (selectables[i].IsActive())
                {
                    return selectables[i];
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Links the active selectables in list order, with Down pointing to the next one and Up to the
    /// previous one. The first has no Up target, and the last points Down to next, which may be
    /// null. For example, active A, B, C gives A down to B, B up to A, B down to C, C up to B, and
    /// C down to next.
    /// </summary>
    public void SetNavigation(Selectable next)
    {
        List<Selectable> activeSelectables = GetActiveSelectables;
        if (activeSelectables.Count > 0)
        {
            for (int i = 0; i < activeSelectables.Count; i++)
            {
                if (i < activeSelectables.Count - 1)
                {
                    SetNavigation(activeSelectables[i], activeSelectables[i + 1], MoveDirection.Down);
                }
                if (i > 0)
                {
                    SetNavigation(activeSelectables[i], activeSelectables[i - 1], MoveDirection.Up);
                }
            }
            SetNavigation(activeSelectables[0], null, MoveDirection.Up);
            SetNavigation(activeSelectables[activeSelectables.Count - 1], next, MoveDirection.Down);
        }
    }

    /// <summary>
    /// Switches the source to explicit navigation and sets only the given direction, leaving the
    /// other three targets as they were. Navigation is a struct, so the edited copy must be
    /// assigned back.
    /// </summary>
    public static void SetNavigation(Selectable selectableFrom, Selectable selectableTo, MoveDirection direction)
    {
        Navigation nav = selectableFrom.navigation;
        nav.mode = Navigation.Mode.Explicit;
        switch (direction)
        {
            case MoveDirection.Right:
                nav.selectOnRight = selectableTo;
                break;
            case MoveDirection.Left:
                nav.selectOnLeft = selectableTo;
                break;
            case MoveDirection.Up:
                nav.selectOnUp = selectableTo;
                break;
            case MoveDirection.Down:
                nav.selectOnDown = selectableTo;
                break;
        }
        selectableFrom.navigation = nav;
    }

    /// <summary>
    /// Builds a new list on every access, keeping the order of selectables.
    /// </summary>
    private List<Selectable> GetActiveSelectables
    {
        get
        {
            List<Selectable> activeSelectables = new List<Selectable>();
            for (int i = 0; i < selectables.Count; i++)
            {
                if (selectables[i].IsActive())
                {
                    activeSelectables.Add(selectables[i]);
                }
            }
            return activeSelectables;
        }
    }
}
}
