/*
 * One station button in the radio window. A click goes through RadioWindow.SelectRadioStation,
 * which calls SetSelected on every selector, so only the clicked one ends up selected. Hover
 * colors apply only to buttons that are not selected.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UserInterface
{
    public class RadioStationSelector : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private Image selectorBG;
        [SerializeField] private TextMeshProUGUI stationName;
        [SerializeField] private GameObject btnResetStation;
        [SerializeField] private Color colorSelected;
        [SerializeField] private Color colorDeselected;
        [SerializeField] private Color colorHighlighted;

        private RadioWindow radio;
        private bool isSelected;

        public void SetStation(RadioWindow radio)
        {
            // This must be called before SelectStation, which otherwise has no window to report
            // to.
            this.radio = radio;
        }

        public void SelectStation()
        {
            radio.SelectRadioStation(this);
        }

        public void SetSelected(bool selected)
        {
            isSelected = selected;
            // A selected button shows the reset button and gets a black label on the selected
            // background; otherwise the label is white.
            btnResetStation.SetActive(selected);
            selectorBG.color = isSelected ? colorSelected : colorDeselected;
            stationName.color = isSelected ? Color.black : Color.white;
        }

        public void ResetStation()
        {
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // A selected button keeps its selected color while hovered, and exiting restores the
            // same color.
            selectorBG.color = isSelected ? colorSelected : colorHighlighted;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            selectorBG.color = isSelected ? colorSelected : colorDeselected;
        }
    }
}
