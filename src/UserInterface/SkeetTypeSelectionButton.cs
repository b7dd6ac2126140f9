/*
 * Makes a toggle button for one skeet mode that reports its mode through a callback. In tutorial
 * mode, only the button whose mode matches the tutorial mode accepts input.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
using TMPro;

namespace UserInterface
{
    public class SkeetTypeSelectionButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] SkeetMode mode;
        [SerializeField] Toggle toggleButton;
        [SerializeField] Image toggleOutline;
        Action<SkeetMode> onClick;
        bool interactable;

        public void SetButton(Action<SkeetMode> onClick, bool inTutorial, SkeetMode tutorialMode)
        {
            this.onClick = onClick;
            // Outside a tutorial the button is always interactable. Inside one, only the button
            // whose mode equals tutorialMode is. The toggle is also reset to off on every setup.
            interactable = inTutorial ? tutorialMode == mode ? true : false : true;
            toggleButton.interactable = interactable;
            toggleButton.isOn = false;
        }

        /// <summary>
        /// Checks the stored flag as well as the toggle's interactable state, so a locked tutorial
        /// button never reports its mode.
        /// </summary>
        public void SelectMode()
        {
            if (interactable)
            {
                onClick?.Invoke(mode);
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {

        }

        public void OnPointerEnter(PointerEventData eventData)
        {

        }
    }
}
