/*
 * Shows ObjToShow only in frames where the hover flag was set, and clears the flag so it must be
 * set again in the next frame.
 */
using UnityEngine;

namespace UserInterface
{
    internal class MenuItemShowObj : MenuItem
    {
        public GameObject ObjToShow;
        
        private void Update()
        {
            if (PointerHover)
            {
                PointerHover = false;
                ObjToShow.SetActive(true);
            }
            else
            {
                ObjToShow.SetActive(false);
            }
        }
    }
}
