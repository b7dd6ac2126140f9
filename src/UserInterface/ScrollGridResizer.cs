/*
 * Sizes the scroll area to fit a grid of ScrollContentItem children. It caps the number of grid
 * lines at maxPartsToDisplay and derives both width and height from cell size, spacing and
 * padding.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UserInterface
{
    public class ScrollGridResizer : ScrollResizer
    {
        [SerializeField] private GridLayoutGroup itemsContainerLayout;

        public override Vector2 UpdateScrollView()
        {
            var parts = GetComponentsInChildren<ScrollContentItem>();

            // Counts lines along the unconstrained axis: rows for a fixed column count, columns
            // for a fixed row count. A Flexible grid stays at zero and yields a zero size.
            // Example: 7 items with 3 fixed columns give ceil(7/3) = 3 rows.
            int rows = 0;
            if (itemsContainerLayout.constraint != GridLayoutGroup.Constraint.Flexible)
            {
                rows = Mathf.CeilToInt((float)parts.Length / (float)itemsContainerLayout.constraintCount);
            }
            rows = Mathf.Min(rows, maxPartsToDisplay);

            float height = 0;
            float width = 0;
            if (rows > 0)
            {
                if (itemsContainerLayout.constraint == GridLayoutGroup.Constraint.FixedColumnCount)
                {
                    // Example: with 3 columns, cells of 100 by 50, spacing of 10 and padding of 5
                    // on each side, 3 rows give a width of 300 + 20 + 10 = 330 and a height of 150
                    // + 20 + 10 = 180.
                    width = (itemsContainerLayout.cellSize.x * itemsContainerLayout.constraintCount)
                        + (itemsContainerLayout.spacing.x * (itemsContainerLayout.constraintCount - 1))
                        + itemsContainerLayout.padding.left + itemsContainerLayout.padding.right;
                    height = (itemsContainerLayout.cellSize.y * rows)
                        + (itemsContainerLayout.spacing.y * (rows - 1))
                        + itemsContainerLayout.padding.top + itemsContainerLayout.padding.bottom;
                }
                else if (itemsContainerLayout.constraint == GridLayoutGroup.Constraint.FixedRowCount)
                {
                    width = (itemsContainerLayout.cellSize.x * rows)
                        + (itemsContainerLayout.spacing.x * (rows - 1))
                        + itemsContainerLayout.padding.left + itemsContainerLayout.padding.right;
                    height = (itemsContainerLayout.cellSize.y * itemsContainerLayout.constraintCount)
                        + (itemsContainerLayout.spacing.y * (itemsContainerLayout.constraintCount - 1))
                        + itemsContainerLayout.padding.top + itemsContainerLayout.padding.bottom;
                }
            }
            Vector2 rectSize = new Vector2(width, height);

            // Both width and height are overwritten, whereas ScrollResizer keeps the width.
            scrollRect.sizeDelta = rectSize;
            return rectSize;
        }
    }
}
