/*
 * A pooled row in the budget popup that shows one part or one attachment with a toggle. Each setup
 * removes the toggle's old listeners before adding a new one, so a reused row reports only to its
 * latest caller. The listener passes the item and the toggle's state to the callback.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Workspaces;

namespace UserInterface
{
    public class QuestItemForBudgetDisplay : MonoBehaviour
    {
        [SerializeField] private Image displayBG;
        [SerializeField] private Image partImage;
        [SerializeField] private TextMeshProUGUI partName;
        [SerializeField] private Toggle partToggle;

        public void SetPart(BudgetPartData partData, int index, Action<Template, bool> onSelect)
        {
            // Odd indices get a background, so rows alternate: index 0 plain, index 1 shaded.
            displayBG.enabled = index % 2 != 0;
            partImage.sprite = partData.partTemplate.UISprite;
            partName.text = partData.partTemplate.PartName;
            // Set without notify, so the starting state does not call onSelect; the popup
            // preselects required parts itself.
            partToggle.SetIsOnWithoutNotify(partData.isRequired);
            partToggle.onValueChanged.RemoveAllListeners();
            partToggle.onValueChanged.AddListener((bool isOn) => { onSelect(partData.partTemplate, partToggle.isOn); });
        }
    

        public void SetAttachment(Attachment attachment, Action<Attachment,bool> onSelect, Quest quest)
        {
            displayBG.enabled = true;
            partImage.sprite = attachment.mUISprite;
            partName.text = attachment.attachmentName;
            partToggle.onValueChanged.RemoveAllListeners();
            partToggle.onValueChanged.AddListener((bool isOn) => { onSelect(attachment, partToggle.isOn); });
            // The toggle is on only when the attachment is not in storage, not installed on the
            // quest gun and not in a shipping box. Because the listener is already attached, a
            // change from the row's previous state calls onSelect.
            partToggle.isOn = !Inventory.IS_ATTACHMENT_IN_STORAGE(attachment.PortTemplate)
                              && !quest.mGun.IsAttachmentInstalled(attachment.PortTemplate)
                              && !ShippingTable.INSTANCE.IsAttachmentInBox(attachment.PortTemplate);
        }
    }
}
