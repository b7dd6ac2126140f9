/*
 * A toggle for dropdown list items that adds interface sounds to hover, click and submit, and
 * scrolls the parent dropdown's list as navigation moves between items. The parent
 * TMPDropdownNavigation is looked up lazily on the first move and then reused.
 */
using FMODUnity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UserInterface
{
    public class ToggleNavigation : Toggle
    {
        private TMPDropdownNavigation dropdown;

        private RectTransform selectionRect;

        protected override void Awake()
        {
            base.Awake();
            selectionRect = GetComponent<RectTransform>();
        }

        public override void OnMove(AxisEventData eventData)
        {
            if (dropdown == null)
            {
                dropdown = GetComponentInParent<TMPDropdownNavigation>();
            }

            // The base moves the selection first. The list then scrolls relative to this item,
            // with true for Down and false for Up, and Left or Right do not scroll.
            base.OnMove(eventData);

            switch (eventData.moveDir)
            {
                case MoveDirection.Up:
                    dropdown.MoveScroll(selectionRect, false);
                    RuntimeManager.PlayOneShot(Controllers.AudioController.UISoundsDictionary[UISounds.onValueChanging]);
                    break;
                case MoveDirection.Down:
                    dropdown.MoveScroll(selectionRect, true);
                    RuntimeManager.PlayOneShot(Controllers.AudioController.UISoundsDictionary[UISounds.onValueChanging]);
                    break;
            }
            
        }

        public override void OnPointerClick(PointerEventData eventData)
        {
            // The base handles every button, but the value-changed sound plays only for the left
            // button.
            base.OnPointerClick(eventData);

            if (eventData.button == PointerEventData.InputButton.Left)
            {
                RuntimeManager.PlayOneShot(Controllers.AudioController.UISoundsDictionary[UISounds.onValueChanged]);
            }
        }

        public override void OnPointerEnter(PointerEventData eventData)
        {
            base.OnPointerEnter(eventData);
            RuntimeManager.PlayOneShot(Controllers.AudioController.UISoundsDictionary[UISounds.onValueChanging]);
        }

        public override void OnSubmit(BaseEventData eventData)
        {
            // The base toggles the item before the confirmation sound plays.
            base.OnSubmit(eventData);
            RuntimeManager.PlayOneShot(Controllers.AudioController.UISoundsDictionary[UISounds.onValueChanged]);
        }
    }
}
