/*
 * A Button that plays interface sounds from the audio controller on click, submit, hover and
 * navigation. On submit or click it reports itself through an optional onSelected callback, so a
 * parent panel can remember the last button used. Hovering with the pointer also selects the
 * button, which keeps mouse and keyboard focus in step.
 */
using System;
using Controllers;
using FMODUnity;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UserInterface
{
    public class ButtonNavigation : Button
    {
        public bool ignoreLastSelected;
        Action<Selectable> onSelected;

        public void SetButtonNavigation(Action<Selectable> onSelected)
        {
            // Buttons with ignoreLastSelected set never store the callback, so they are never
            // reported as the last selected one.
            if (ignoreLastSelected == false) this.onSelected = onSelected;
        }

        public override void OnSubmit(BaseEventData eventData)
        {
            base.OnSubmit(eventData);
            // The callback runs after base.OnSubmit, so onClick handlers have already run when the
            // parent is notified.
            onSelected?.Invoke(this);
            RuntimeManager.PlayOneShot(AudioController.UISoundsDictionary[UISounds.onClick]);
        }

        public override void OnPointerClick(PointerEventData eventData)
        {
            base.OnPointerClick(eventData);
            onSelected?.Invoke(this);

            // Right and middle clicks still invoke the callback but play no sound.
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                RuntimeManager.PlayOneShot(AudioController.UISoundsDictionary[UISounds.onClick]);
            }
        }

        public override void OnPointerEnter(PointerEventData eventData)
        {
            base.OnPointerEnter(eventData);
            // Select moves the EventSystem focus to this button. The direct OnSelect call applies
            // its selected state even when the EventSystem already had it selected.
            Select();
            OnSelect(null);
            RuntimeManager.PlayOneShot(AudioController.UISoundsDictionary[UISounds.onEnter]);
        }

        public override void OnMove(AxisEventData eventData)
        {
            base.OnMove(eventData);

            // The enter sound plays only when an explicit neighbour exists in the move direction.
            // A move toward an empty side, or MoveDirection.None, stays silent.
            switch (eventData.moveDir)
            {
                case MoveDirection.Left:
                    if (navigation.selectOnLeft == null) return;
                    break;
                case MoveDirection.Up:
                    if (navigation.selectOnUp == null) return;
                    break;
                case MoveDirection.Right:
                    if (navigation.selectOnRight == null) return;
                    break;
                case MoveDirection.Down:
                    if (navigation.selectOnDown == null) return;
                    break;
                default: return;
            }

            RuntimeManager.PlayOneShot(AudioController.UISoundsDictionary[UISounds.onEnter]);
        }
    }
}
