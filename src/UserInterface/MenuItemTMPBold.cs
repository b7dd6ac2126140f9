/*
 * Bolds the menu text while hovered and tints it while pressed. Both flags are consumed each
 * frame, so each must be set anew for the effect to persist.
 */
using TMPro;
using UnityEngine;

namespace UserInterface
{
    internal class MenuItemTMPBold : MenuItem
    {
        public Color ColorWhilePress = Color.yellow;
        public Color ColorWhileIdle = Color.white;

        public TextMeshProUGUI TextTMP;
        
        private string normalText;
        private string boldText;

        private void Awake()
        {
            // The text is captured once, so any later edit to TextTMP is overwritten by these
            // copies every frame.
            normalText = TextTMP.text;
            boldText = "<b>" + TextTMP.text + "</b>";
        }

        private void Update()
        {
            if (PointerHover)
            {
                PointerHover = false;
                TextTMP.text = boldText;
            }
            else
            {
                TextTMP.text = normalText;
            }

            if (PointerPress)
            {
                PointerPress = false;
                TextTMP.color = ColorWhilePress;
            }
            else
            {
                TextTMP.color = ColorWhileIdle;
            }
        }    
        
    }
}
