/*
 * Sets the scroll area's height to fit the first maxPartsToDisplay ScrollContentItem rows of a
 * vertical list, and keeps its width.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UserInterface
{
    public class ScrollResizer : MonoBehaviour
    {
        [SerializeField] private protected int maxPartsToDisplay = 6;
        [SerializeField] private protected RectTransform scrollRect;
        [SerializeField] private VerticalLayoutGroup partsContainerLayout;

        public RectTransform ScrollRect { get => scrollRect; }

        public virtual Vector2 UpdateScrollView()
        {
            // This overload returns only active items, in hierarchy order, so hidden rows add no
            // height.
            var items = GetComponentsInChildren<ScrollContentItem>();

            int displayedParts = Mathf.Min(items.Length, maxPartsToDisplay);
            float height = 0;
            Vector2 rectSize;
            if (displayedParts > 0)
            {
                // Example: 3 rows of 40 with spacing of 5 and padding of 10 and 10 give 10 + 10 +
                // 120 = 140; with no rows, the height is 0.
                height = (partsContainerLayout.spacing * (displayedParts - 1))
                    + partsContainerLayout.padding.top + partsContainerLayout.padding.bottom;

                for (int i = 0; i < displayedParts; i++)
                {
                    height += items[i].DisplayRect.sizeDelta.y;
                }
            }

            rectSize = scrollRect.sizeDelta;
            rectSize.y = height;
            scrollRect.sizeDelta = rectSize;

            return rectSize;
        }
    }
}
