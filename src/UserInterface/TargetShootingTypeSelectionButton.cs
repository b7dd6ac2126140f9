/*
 * Provides a toggle for one target shooting mode. SetButton stores the click callback and turns
 * the toggle off. In a tutorial it leaves the toggle interactable only when its serialized mode
 * equals tutorialMode. SelectMode forwards the mode only when the toggle is interactable.
 */
using Shooting;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UserInterface
{
    public class TargetShootingTypeSelectionButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [Header("Toogle")]
        [SerializeField]
        private TargetShootingMode mode;
        private Action<TargetShootingMode> onClick;

        [SerializeField] private Toggle toggleButton;
        [SerializeField] private Image toggleOutline;
        private bool interactable;

        public void SetButton(Action<TargetShootingMode> onClick, bool inTutorial, TargetShootingMode tutorialMode)
        {
            this.onClick = onClick;
            // Outside a tutorial this is always true. In a tutorial with tutorialMode different
            // from mode it is false.
            interactable = inTutorial ? tutorialMode == mode ? true : false : true;
            toggleButton.interactable = interactable;
            toggleButton.isOn = false;
        }

        public void SelectMode()
        {
            // The stored flag also blocks calls that do not come through the toggle itself.
            if(interactable)
                onClick?.Invoke(mode);
        }

        /***** PURE VISUALS *****/

        public void OnPointerEnter(PointerEventData eventData)
        {
        }

        public void OnPointerExit(PointerEventData eventData)
        {
        }
    }
}
