/*
 * Lets the user pick an inventory part to replace a given part. ShowParts stores the target part
 * and the callback, fills pooled displays from the inventory and preselects the first entry. It
 * shows either the list or a no-parts section. Displays report the user's choice through
 * SelectPartInfo, and ConfirmSelectedParts passes the chosen info and the target part to the
 * callback before closing.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Workspaces;

namespace UserInterface
{
    public class PartReplaceWindow : MonoBehaviour
    {
        [SerializeField] private GameObject partPresentSection = null;
        [SerializeField] private GameObject noPartSection = null;
        [SerializeField] private GameObject partDisplayPrefab = null;
        [SerializeField] private RectTransform partsContainer = null;

        private ComponentPool<SelectionWindowPartDisplay> partsDisplays = null;

        private InfoOnPart selectedPartInfo = null;
        private Part selectedPart = null;

        private Action<InfoOnPart, Part> onPartsSelected = null;

        public void ShowParts(AvailableParts parts, Part part, Action<InfoOnPart, Part> partsSelected)
        {
            if (partsDisplays == null)
            {
                partsDisplays = new ComponentPool<SelectionWindowPartDisplay>(partDisplayPrefab);
            }

            partsDisplays.SetPooledActive(false);

            onPartsSelected = null;
            onPartsSelected = partsSelected;

            selectedPart = null;
            selectedPart = part;

            // Cleared so that a previous selection can't be confirmed; the first display's
            // SelectPart below may set it again.
            selectedPartInfo = null;

            // Exactly one of the two sections is shown, depending on whether the inventory holds
            // any parts.
            partPresentSection.SetActive(parts.PartsInInventory.Count > 0);
            noPartSection.SetActive(parts.PartsInInventory.Count == 0);

            for (int i = 0; i < parts.PartsInInventory.Count; i++)
            {
                var d = partsDisplays.GetObj(partsContainer);
                d.SetPart(parts.PartsInInventory[i], SelectPartInfo);

                if (i == 0)
                {
                    // Preselects the first entry in the list.
                    d.SelectPart();
                }
            }

            gameObject.SetActive(true);
        }

        private void SelectPartInfo(InfoOnPart partInfo)
        {
            selectedPartInfo = null;
            selectedPartInfo = partInfo;

            // Every display in the pool is told to deselect.
            for(int i = 0; i < partsDisplays.Pooled.Count; ++i)
            {
                partsDisplays.Pooled[i].SetPartDeselected();
            }
        }

        public void ConfirmSelectedParts()
        {
            Debug.Log(string.Format("Replace part confirmed for info: {0}, with action: {1}.", selectedPartInfo, onPartsSelected != null));

            // Without a selection, nothing is passed on, but the window still closes.
            if (selectedPartInfo != null)
            {
                onPartsSelected?.Invoke(selectedPartInfo, selectedPart);
            }

            gameObject.SetActive(false);
        }
    }
}
