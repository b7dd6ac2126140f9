/*
 * A popup where the player chooses which quest parts, or whether an attachment, to buy against the
 * quest's parts budget. SetPartsWindow and SetAttachmentsWindow each reset state through SetData,
 * fill pooled rows, store a confirm callback and show the running total. Row toggles call back
 * here to add or remove items, and the total is then recomputed. The total is the budget already
 * used plus the price of every selected part and attachment, shown in the warning colour when over
 * budget. ConfirmParts passes the selections to the stored callback and hides the popup.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UserInterface
{
    public class QuestBudgetItemsSelection : MonoBehaviour
    {
        #region Editor Fields

        [SerializeField] private GameObject partDisplayPrefab;
        [SerializeField] private RectTransform partDisplaysContainer;
        [SerializeField] private TextMeshProUGUI budgetValue;
        [SerializeField] private Image budgetIcon;
        [SerializeField] private Color budgetOK;
        [SerializeField] private Color budgetWarning;
        #endregion

        List<Template> selectedParts = new List<Template>();
        List<Attachment> selectedAttachments = new List<Attachment>();
        private ComponentPool<QuestItemForBudgetDisplay> displaysPool;
        /// <summary>
        /// SetData clears both confirm callbacks, and each window sets only its own, so one at most
        /// is set after a window opens.
        /// </summary>
        private Action<List<Template>> confirmSelectedParts;
        private Action<List<Attachment>> confirmSelectedAttachments;
        private int questBudget;
        /// <summary>
        /// Recomputed from scratch on each refresh rather than adjusted.
        /// </summary>
        private int currentBudget;
        private int usedBudget;

        public void SetPartsWindow(List<BudgetPartData> parts, Action<List<Template>> confirmParts, Quest quest)
        {
            SetData(quest);
        
            for (int i = 0; i < parts.Count; i++)
            {   
                // Each row gets its index so that alternate rows can shade their background.
                displaysPool.GetObj(partDisplaysContainer).SetPart(parts[i], i, SetPartInBudget);
            }
        
            confirmSelectedParts = confirmParts;
            // Required parts start selected, matching the rows whose toggles start on.
            selectedParts = GetSelectedParts(parts);
            RefreshBudgetValue();
            gameObject.SetActive(true);
        }

        private void SetData(Quest quest)
        {
            if (displaysPool == null)
            {
                // The pool is built on the first window call rather than in Awake.
                displaysPool = new ComponentPool<QuestItemForBudgetDisplay>(partDisplayPrefab);
            }

            // Hides rows left from an earlier opening so only the new items show.
            displaysPool.SetPooledActive(false);
            questBudget = quest.PartsBudget;
            usedBudget = quest.PartsBudgetUsed;
            confirmSelectedParts = null;
            confirmSelectedAttachments = null;
            selectedParts.Clear();
            selectedAttachments.Clear();
        }
    
        private List<Template> GetSelectedParts(List<BudgetPartData> partsData)
        {
            List<Template> selected = new List<Template>();
        
            for (int i = 0; i < partsData.Count; i++)
            {
                if (partsData[i].isRequired)
                {
                    selected.Add(partsData[i].partTemplate);
                }
            }

            return selected;
        }

        private void SetPartInBudget(Template partToSet, bool set)
        {
            if (set)
            {
                selectedParts.Add(partToSet);
            }
            else
            {
                selectedParts.Remove(partToSet);
            }
            RefreshBudgetValue(set);
        }
    
        public void SetAttachmentsWindow(Attachment attachment, Action<List<Attachment>> confirmAttachments, Quest quest)
        {
            SetData(quest);
            QuestItemForBudgetDisplay display = displaysPool.GetObj(partDisplaysContainer);
            // The attachment starts in the selection. SetAttachment then sets the toggle with its
            // listener already attached, so a change in the toggle's state calls
            // SetAttachmentInBudget.
            selectedAttachments = new List<Attachment> { attachment };
            display.SetAttachment(attachment, SetAttachmentInBudget, quest);

            confirmSelectedAttachments = confirmAttachments;
            RefreshBudgetValue();
            gameObject.SetActive(true);
        }
        
        private void SetAttachmentInBudget(Attachment attachment, bool set)
        {
            if (set)
            {
                selectedAttachments.Add(attachment);
            }
            else
            {
                selectedAttachments.Remove(attachment);
            }
            RefreshBudgetValue(set);
        }
        
    
        private void RefreshBudgetValue(bool setWarning = false)
        {
            // Example: used 200, one part at 50 and one attachment at 30 give 280; against a
            // budget of 250 the text reads "280/250" in the warning colour.
            currentBudget = usedBudget;

            if (selectedParts != null)
            {
                for (int i = 0; i < selectedParts.Count; i++)
                {
                    currentBudget += selectedParts[i].Price;
                }
            }

            if (selectedAttachments != null)
            {
                for (int i = 0; i < selectedAttachments.Count; i++)
                {
                    currentBudget += selectedAttachments[i].Price;
                }
            }

            budgetValue.text = string.Format("{0}/{1}", currentBudget, questBudget);
            if (currentBudget > questBudget)
            {
                // The warning window appears only when a toggle was just turned on and the total
                // is over. It does not appear when a window opens already over budget or when an
                // item is removed.
                if (setWarning)
                {
                    ManageEvents.ShowPCInformationWindow.Invoke(new LocalizeConfig("UI_PC/L_PARTS_BUDGET_WARNING"), null);
                }
                SetBudgetColor(budgetWarning);
                return;
            }
            SetBudgetColor(budgetOK);
        }

        private void SetBudgetColor(Color color)
        {
            budgetValue.color = color;
            budgetIcon.color = color;
        }
    
        public void ConfirmParts()
        {
            // Null-conditional calls, so the callback of the window type that was not opened is
            // skipped.
            confirmSelectedParts?.Invoke(selectedParts);
            confirmSelectedAttachments?.Invoke(selectedAttachments);
            gameObject.SetActive(false);
        }
    }
}
