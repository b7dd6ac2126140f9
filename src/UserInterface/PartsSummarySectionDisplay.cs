/*
 * Fills one section of the parts summary: a coloured, localized header, an optional description,
 * and a grid of pooled part tiles. One SetDisplay overload shows a SummarySection's parts in the
 * section colour and passes its hover and click callbacks on to each tile. The other overload
 * shows attachments under a white header with no description, one tile per unit. Both overloads
 * hide every pooled tile first, so repeated calls reuse tiles instead of stacking them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using I2.Loc;
using UnityEngine.UI;

namespace UserInterface
{
    public class PartsSummarySectionDisplay : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI sectionName;
        [SerializeField]
        private TextMeshProUGUI sectionDescription;

        [SerializeField]
        private RectTransform partsGrid;
        [SerializeField]
        private GameObject partDisplayPrefab;

        private ComponentPool<SummaryWindowPartDisplay> partsDisplays;

        public void SetDisplay(SummarySection section, Action<SummaryWindowPartDisplay> onPartHoovered, Action<InfoOnPart, bool> onPartClicked)
        {
            if (partsDisplays == null)
                partsDisplays = new ComponentPool<SummaryWindowPartDisplay>(partDisplayPrefab);

            // Hides tiles from the previous fill; GetObj then reactivates only as many as this
            // section needs.
            partsDisplays.SetPooledActive(false);

            sectionName.text = LocalizationManager.GetTranslation(section.sectionNameKey);
            sectionName.color = section.sectionColor;
            // Hidden when the key is empty, as for the good-parts section built by
            // PartsSummaryWindow.
            sectionDescription.enabled = section.sectionDescriptionKey != "";
            sectionDescription.text = LocalizationManager.GetTranslation(section.sectionDescriptionKey);

            for (int i = 0; i < section.sectionParts.Count; i++)
            {
                SetPart(section.sectionParts[i], section.sectionColor, onPartHoovered, onPartClicked);
            }
        }

        private void SetPart(InfoOnPart iop, Color color, Action<SummaryWindowPartDisplay> onPartHoovered, Action<InfoOnPart, bool> onPartClicked)
        {
            partsDisplays.GetObj(partsGrid).SetPart(iop, color, onPartHoovered, onPartClicked);
        }

        public void SetDisplay(string displayNameLocKey, Dictionary<AtTemplate, int> attachments,
            Action<SummaryWindowPartDisplay> onAttachmentHoovered, Action<AtTemplate, bool> onAttachmentClicked)
        {
            if (partsDisplays == null)
                partsDisplays = new ComponentPool<SummaryWindowPartDisplay>(partDisplayPrefab);

            partsDisplays.SetPooledActive(false);

            sectionName.text = LocalizationManager.GetTranslation(displayNameLocKey);
            sectionName.color = Color.white;
            sectionDescription.enabled = false;

            // Each count expands into that many tiles: an entry with value 3 adds three identical
            // tiles, while a value of zero or less adds none.
            foreach (var item in attachments)
            {
                for (int i = 0; i < item.Value; i++)
                {
                    SetAttachment(item.Key, onAttachmentHoovered, onAttachmentClicked);
                }
            }
        }

        private void SetAttachment(AtTemplate attachment, Action<SummaryWindowPartDisplay> onPartHoovered, Action<AtTemplate, bool> onPartClicked)
        {
            partsDisplays.GetObj(partsGrid).SetAttachment(attachment, onPartHoovered, onPartClicked);
        }
    }
}
