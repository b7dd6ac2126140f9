/*
 * Hit-tests its menu items against the mouse each frame and flags the first hovered item and its
 * press state. On Use release it invokes that item's picked event and makes the item active. With
 * nothing hovered, the active item is flagged as hovered instead, which keeps it highlighted.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UserInterface
{
    internal class MenuGroup : MonoBehaviour
    {
        public List<MenuItem> Items;
        public MenuItem ActiveItem;

        private void Update()
        {
            MenuItem hoverItem = null;

            foreach (var item in Items)
            {
                // The mouse is taken relative to the group's position and tested against each
                // item's local rect.
                if (item.mRect.rect.Contains(Input.mousePosition - transform.position))
                {
                    hoverItem = item;
                    hoverItem.PointerHover = true;
                    break;
                }
            }

            if (hoverItem)
            {
                if (InputAxis.GET(RedefinableID.Use))
                {
                    hoverItem.PointerPress = true;
                }
                else if (InputAxis.GET(RedefinableID.Use).Up)
                {
                    hoverItem.ItemPickedEvent.Invoke();
                    ActiveItem = null;

                    ActiveItem = hoverItem;
                }
            }
            else
            {
                ActiveItem.PointerHover = true;
            }
        }
    }
}
