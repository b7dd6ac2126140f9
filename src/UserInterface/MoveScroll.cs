/*
 * Keeps the element that is about to be highlighted inside the viewport of a vertical scroll list.
 * It does this by shifting the content's anchored y position by one row for each navigation step.
 * SetScrollPosition places the content directly and clamps it so it cannot scroll past the end.
 * MoveScrollVerically is called with the element that will gain focus and handles both
 * top-anchored and bottom-anchored elements. A row counts as the element's own height plus the
 * layout group spacing, which is read each time the component is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UserInterface
{
    /// <summary>
    /// Scrolls content of the scroll rect placed in this object when the UI needs to highlight item that is outside of viewport
    /// </summary>
    public class MoveScroll : MonoBehaviour
    {
        public ScrollRect scroll;
        public HorizontalOrVerticalLayoutGroup layoutGroup;

        /// <summary>
        /// Cached in OnEnable. It is zero when no layout group is assigned, so rows are then
        /// treated as touching.
        /// </summary>
        private float spacing;

        private void OnEnable()
        {
            spacing = layoutGroup != null ? layoutGroup.spacing : 0;
        }

        public void SetScrollPosition(float contentPosY = 0)
        {
            Vector2 contentVector = scroll.content.anchoredPosition;
            // The allowed range runs from 0 to the content height minus the viewport height. For
            // example, content 800 high and a viewport 300 high allow 0 to 500, so a request of
            // 650 lands at 500.
            contentVector.y = Mathf.Clamp(contentPosY, 0, scroll.content.rect.height - scroll.viewport.rect.height);
            scroll.content.anchoredPosition = contentVector;
        }

        public void MoveScrollVerically(RectTransform selection, bool moveDown)
        {
            // When the content fits inside the viewport there is nothing to scroll, and the
            // position is left untouched.
            if (scroll.content.rect.height > scroll.viewport.rect.height)
            {

                Vector2 contentVector = scroll.content.anchoredPosition;

                // Top-anchored elements sit at zero or negative y going down, so Abs gives their
                // distance from the content top.
                if (selection.anchorMin.y == 1 && selection.anchorMax.y == 1 && selection.pivot.y == 1)
                {
                    // Example: viewport 300, content offset 0, element 50 high at y -260. Since
                    // 260 >= 300 + 0 - 50 = 250, the element would cross the viewport bottom, so
                    // the content moves up by one row.
                    if (moveDown && Mathf.Abs(selection.anchoredPosition.y) >= scroll.viewport.rect.height + contentVector.y - selection.sizeDelta.y)
                    {
                        contentVector.y += selection.sizeDelta.y + spacing;
                    }
                    else if (!moveDown && Mathf.Abs(selection.anchoredPosition.y) < contentVector.y)
                    {
                        contentVector.y -= selection.sizeDelta.y + spacing;

                        // When scrolling up, a previous sibling without a SettingsSelection, such
                        // as a generated label, gets an extra row of scroll so it comes into view
                        // too.
                        int siblingIndex = selection.GetSiblingIndex();
                        if (siblingIndex > 0 && selection.parent.GetChild(siblingIndex - 1).GetComponent<SettingsSelection>() == null)
                        {
                            contentVector.y -= selection.sizeDelta.y + spacing;
                        }
                    }
                }
                else if (selection.anchorMin.y == 0 && selection.anchorMax.y == 0 && selection.pivot.y == 0)
                {
                    // Converts a bottom-anchored position into a distance from the content top.
                    // The y position is truncated to an int before use.
                    float selectionPos = scroll.content.rect.height - (int)selection.anchoredPosition.y - selection.rect.height;

                    // Scrolls down only while the content is below its maximum offset and the
                    // element's bottom edge would reach or pass the viewport bottom.
                    if (moveDown && contentVector.y < scroll.content.rect.height - scroll.viewport.rect.height && selectionPos - (int)contentVector.y + selection.rect.height >= scroll.viewport.rect.height)
                    {
                        contentVector.y += selection.sizeDelta.y + spacing;
                    }
                    else if (!moveDown && contentVector.y > 0 && selectionPos <= (int)contentVector.y)
                    {
                        contentVector.y -= selection.sizeDelta.y + spacing;
                    }
                }

                scroll.content.anchoredPosition = contentVector;
            }
        }
    }
}
