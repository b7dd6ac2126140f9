/*
 * A painting-mode button. Hovering plays a sound and shows a highlight object, and leaving hides
 * it again. Clicking plays a sound and runs the serialized onClick event. SetButtonColor applies
 * the selected tint only when the button's own selector type matches the given one, and the
 * not-selected tint otherwise.
 */
using Controllers;
using FMODUnity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UserInterface
{
    public class PaintingTypeButton : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private GameObject hoover = null;
        [SerializeField] private Image buttonImage = null;
        [SerializeField] private PaintingSelectorType selectorType;
        [SerializeField] private UnityEvent onClick = null;
        [SerializeField] private Color colorNotSelected;
        [SerializeField] private Color colorSelected;

        public void OnPointerClick(PointerEventData eventData)
        {
            RuntimeManager.PlayOneShot(AudioController.UISoundsDictionary[UISounds.gameOnClick]);

            onClick?.Invoke();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            RuntimeManager.PlayOneShot(AudioController.UISoundsDictionary[UISounds.gameOnEnter]);

            hoover.SetActive(true);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            hoover.SetActive(false);
        }

        public void SetButtonColor(PaintingSelectorType selectedType)
        {
            buttonImage.color = selectorType == selectedType ? colorSelected : colorNotSelected;
        }
    }
}
