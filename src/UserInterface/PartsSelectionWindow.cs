/*
 * Shows a list of parts the player can tick, keeps the ticked ones keyed by their InfoOnPart, and
 * hands that dictionary to a caller-supplied callback on confirm. ShowPartsSelection resets state
 * from a SelectionData and fills a pooled list of part displays, each wired back to SelectPart.
 * SelectPart adds or removes entries and refreshes the "selected/total" counter. The confirm and
 * nothing-selected actions only forward to the callbacks stored by the last ShowPartsSelection
 * call, so that call must come first.
 */
using I2.Loc;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UserInterface;

namespace UserInterface
{
    public class PartsSelectionWindow : InteractiveWindow
    {
        [SerializeField]
        private TextMeshProUGUI windowName;
        [SerializeField]
        private TextMeshProUGUI windowDescription;
        [SerializeField]
        private LocalizationParamsManager selectionCounter;

        [SerializeField]
        private GameObject partDisplayPrefab;
        [SerializeField]
        private RectTransform partsContainer;

        [SerializeField]
        private UnityEngine.UI.Button btnConfirm;

        private ComponentPool<SelectionWindowPartDisplay> partsDisplays;

        /// <summary>
        /// Keyed by the part's InfoOnPart, so the same info must not be reported as selected twice
        /// without a deselect in between: Dictionary.Add throws on a key already present.
        /// </summary>
        private Dictionary<InfoOnPart, Part> selectedParts = new Dictionary<InfoOnPart, Part>();
        /// <summary>
        /// Total count of offered parts, used as the denominator of the counter text.
        /// </summary>
        private int allParts;
        private Action<Dictionary<InfoOnPart, Part>> onPartsSelected;
        private Action onNothingSelected;


        public void ShowPartsSelection(SelectionData selectionData)
        {
            // A null or empty part list leaves the window closed and all earlier state untouched.
            if (selectionData.availableParts == null || selectionData.availableParts.Count == 0)
                return;

            if (partsDisplays == null)
                partsDisplays = new ComponentPool<SelectionWindowPartDisplay>(partDisplayPrefab);

            // Hides every display left over from an earlier call; GetObj below hands out only as
            // many as this list needs.
            partsDisplays.SetPooledActive(false);

            OpenWindow(true);

            windowName.text = selectionData.selectionName;
            windowDescription.text = selectionData.selectionDescription;

            // Cleared rather than replaced, so a dictionary passed to an earlier onPartsSelected
            // callback is emptied as well.
            selectedParts.Clear();
            onPartsSelected = selectionData.onPartsSelected;
            allParts = selectionData.availableParts.Count;
            onNothingSelected = selectionData.onNothingSelected;

            for (int i = 0; i < selectionData.availableParts.Count; i++)
            {
                partsDisplays.GetObj(partsContainer).SetPart(selectionData.availableParts[i], SelectPart);
            }

            RefreshCounter();
            StartCoroutine(ReloadWindow());
        }

        private void SelectPart(Part part, bool selected)
        {
            if (selected)
                selectedParts.Add(part.mInfo, part);
            else
                selectedParts.Remove(part.mInfo);

            RefreshCounter();
        }

        private void RefreshCounter()
        {
            // For example, 2 of 5 parts ticked gives "2/5" for the PARTS_AMOUNT parameter.
            selectionCounter.SetParameterValue("PARTS_AMOUNT", selectedParts.Count.ToString() + "/" + allParts.ToString());
            // Confirm can only be clicked while at least one part is selected.
            btnConfirm.interactable = selectedParts.Count > 0;
        }

        public void ConfirmSelectedParts()
        {
            Debug.Log("Confirm selection of parts: " + selectedParts.Values.ToStringElements());
            // Passes the live dictionary, not a copy, so its contents are cleared by the next
            // ShowPartsSelection.
            onPartsSelected?.Invoke(selectedParts);
            gameObject.SetActive(false);
        }

        public void OnNothingSelected()
        {
            onNothingSelected?.Invoke();
        }
    }

    [Serializable]
    public class SelectionData
    {
        public string selectionName;
        public string selectionDescription;
        public List<Part> availableParts;

        public Action<Dictionary<InfoOnPart, Part>> onPartsSelected;
        public Action onNothingSelected;

        public SelectionData(string name, string description, List<Part> parts, 
            Action<Dictionary<InfoOnPart, Part>> onSelected, Action onNoSelected)
        {
            selectionName = name;
            selectionDescription = description;
            availableParts = parts;
            onPartsSelected = onSelected;
            onNothingSelected = onNoSelected;
        }

        
    }
}
