/*
 * Shows a button's outline while the pointer hovers over it, but only while the button is
 * interactable. Subclasses set the interactable flag and the button state.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UserInterface
{
    public class MiniGameTypeSelectionButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] protected Button button = null;
        [SerializeField] protected Image buttonOutline = null;

        /// <summary>
        /// False until a subclass sets it, so hovering does nothing before that.
        /// </summary>
        protected bool interactable;

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (interactable)
            {
                buttonOutline.enabled = true;
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (interactable)
            {
                // Leaving the button hides the outline even when SetButton turned it on for a
                // tutorial.
                buttonOutline.enabled = false;
            }
        }
    }
}
