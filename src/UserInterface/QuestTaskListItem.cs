/*
 * Renders one row of a task checklist, either for a Part or for a localized task held in
 * TaskDisplayData, and runs crossing it out when it is done. Each SetTaskItemDisplay overload
 * clears the other mode's content, fills the row text, moves the row last among its siblings and
 * refits it at the end of the frame. Update rewrites the label every frame from whichever
 * CheckItem is held. CrossOut hands EndCrossing to that item, so the row clears itself before
 * calling the caller's callback. LocalizedChecklistable translates a term once when it is built
 * and can reapply parameters to it later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FMODUnity;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Workspaces;
using AssemblyTable = Workspaces.AssemblyTable;

namespace UserInterface
{
    public class QuestTaskListItem : ScrollContentItem, IPointerClickHandler
    {
        [SerializeField] private TextMeshProUGUI itemName;
        [SerializeField] private TextMeshProUGUI itemValue;
        [SerializeField] private LayoutGroup taskDisplayLayout;
        [SerializeField] private LayoutGroup nameDisplayLayout;
        [SerializeField] private RectTransform nameRect;
        [SerializeField] private ActionOnPointerHover hoover;

        /// <summary>
        /// Set again by each display call; while null, clicks do nothing.
        /// </summary>
        private System.Action OnClick;

        /// <summary>
        /// At most one of these two is non-null, because each setter clears the other one and
        /// EndCrossing clears both; Update and CrossOut check both.
        /// </summary>
        private CheckItem<InfoOnPart> partDisplayContent;
        private CheckItem<LocalizedChecklistable> taskDisplayContent;
        private Part itemPart;
        private System.Action onEndCross;
        private TaskDisplayData currentTask;
        public void SetTaskItemDisplay(Part part)
        {
            itemPart = null;
            itemPart = part;
            currentTask = null;
            partDisplayContent = null;
            taskDisplayContent = null;
            partDisplayContent = new CheckItem<InfoOnPart>(itemPart.mInfo, "", "");
            itemName.text = itemPart.mTemplate.PartName;
            itemValue.gameObject.SetActive(false);
            transform.SetAsLastSibling();
            StartCoroutine(ResizeDisplay());
            OnClick = null;
            hoover.ResetActions();
            // Click and hover actions are only wired while the assembly table is the current
            // workspace. A click focuses the part there, and the third hover action flashes the
            // part.
            if (Player.CURRENT_WORKSPACE == AssemblyTable.INSTANCE)
            {
                OnClick = () =>
                {
                    AssemblyTable.INSTANCE.SetFocusTargets(itemPart, true);
                };
                hoover.SetActions(null, null, () =>
                {
                    itemPart.Flash(1f);
                });
            }
        }


        public void SetTaskItemDisplay(TaskDisplayData taskData)
        {
            currentTask = null;
            currentTask = taskData;
            // The data is stored first, so IsTask and UpdateTaskAdditionalValue can find this row
            // by the data object's reference.
            SetTaskItemDisplay(taskData.Task, taskData.AdditionalText);
        }

        public void SetTaskItemDisplay(CheckItem<LocalizedChecklistable> checklistable, string additionalValue)
        {
            partDisplayContent = null;
            taskDisplayContent = null;
            taskDisplayContent = checklistable;
            itemName.text = checklistable.GetContent;
            Debug.Log("Set task item display: " + checklistable.GetContent);
            // The value label is shown only when the additional value is not the empty string.
            itemValue.gameObject.SetActive(additionalValue!="");
            itemValue.text = additionalValue;
            StartCoroutine(ResizeDisplay());
            OnClick = null;
            hoover.ResetActions();
            transform.SetAsLastSibling();
        }



        private IEnumerator ResizeDisplay()
        {
            if (taskDisplayLayout != null && nameDisplayLayout != null)
            {
                yield return new WaitForEndOfFrame();
                SetRectSizeY(nameRect, nameDisplayLayout);
                SetRectSizeY(DisplayRect, taskDisplayLayout);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            OnClick?.Invoke();
        }

        public bool IsTask(Part part)
        {
            // This is a reference comparison; after EndCrossing clears itemPart, no part matches.
            return part == itemPart;
        }

        public bool IsTask(TaskDisplayData task)
        {
            // This is reference equality on the TaskDisplayData object, not a comparison of its
            // contents.
            return currentTask == task;
        }

        public void UpdateTaskAdditionalValue(string value)
        {
            // This requires a row shown from TaskDisplayData, because for a Part row currentTask
            // is null and this line throws. The value is also written into the data object, so
            // showing the same data again keeps it.
            currentTask.UpdateAdditionalData(value);
            itemValue.gameObject.SetActive(true);
            itemValue.text = currentTask.AdditionalText;
        }

        public void CrossOut(System.Action onEnd)
        {
            onEndCross = onEnd;
            // The global LastTaskCrossed event fires on every call, before any content is checked.
            ManageEvents.LastTaskCrossed?.Invoke();
            // An item that is already crossed ends at once; otherwise the item runs its own
            // cross-out and calls EndCrossing when it finishes. If neither content is set, onEnd
            // is never invoked.
            if (partDisplayContent != null)
            {
                if (partDisplayContent.Crossed)
                {
                    EndCrossing();
                }
                else
                {
                    partDisplayContent.CrossOut(EndCrossing);
                }
            }

            if (taskDisplayContent != null)
            {
                if (taskDisplayContent.Crossed)
                {
                    EndCrossing();
                }
                else
                {
                    taskDisplayContent.CrossOut(EndCrossing);
                }
            }
        }
        private void EndCrossing()
        {
            // Clearing the content stops Update from overwriting the emptied label, and
            // IsTask(Part) no longer matches this row.
            itemPart = null;
            partDisplayContent = null;
            taskDisplayContent = null;
            itemName.text = "";
            onEndCross?.Invoke();
        }
        private void Update()
        {
            // The label is polled every frame, so changes in GetContent appear without an explicit
            // refresh.
            if (partDisplayContent != null)
            {
                itemName.text = partDisplayContent.GetContent;
            }
            if (taskDisplayContent != null)
            {
                itemName.text = taskDisplayContent.GetContent;
            }
        }
    }

    /// <summary>
    /// Pairs a checklist item with the extra text shown in the row's value label. The constructors
    /// that take a term create and translate the LocalizedChecklistable immediately.
    /// </summary>
    public class TaskDisplayData
    {
        public CheckItem<LocalizedChecklistable> Task;
        public string AdditionalText = "";

        public TaskDisplayData(string locTermMainText)
        {
            Task = new CheckItem<LocalizedChecklistable>(new LocalizedChecklistable(locTermMainText), "","");
        }
        public TaskDisplayData(string locTermMainText, Dictionary<string, object> locParams)
        {
            Task = new CheckItem<LocalizedChecklistable>(new LocalizedChecklistable(locTermMainText, locParams), "","");
        }
        public TaskDisplayData(string locTermMainText, string additonal)
        {
            Task = new CheckItem<LocalizedChecklistable>(new LocalizedChecklistable(locTermMainText),"","");
            AdditionalText = additonal;
        }
        public TaskDisplayData(CheckItem<LocalizedChecklistable> task)
        {
            Task = task;
        }
        public TaskDisplayData(CheckItem<LocalizedChecklistable> task, string additionalText)
        {
            Task = task;
            AdditionalText = additionalText;
        }

        public void UpdateAdditionalData(string additional)
        {
            AdditionalText = additional;
        }
    }

    public class LocalizedChecklistable : IChecklistable
    {
        private string textTranslated = "Empty LocalizedCheclistable";
        /// <summary>
        /// Stays empty until parameters are applied, and ToChecklistString uses that emptiness to
        /// choose the plain translation.
        /// </summary>
        private string textAfterParams = "";
        public LocalizedChecklistable(string locKey, Dictionary<string, object> locParams)
        {
            textTranslated = LocalizationManager.GetTranslation(locKey);
            textAfterParams = textTranslated;
            LocalizationManager.ApplyLocalizationParams(ref textAfterParams, locParams);
        }
        public LocalizedChecklistable(string locKey)
        {
            textTranslated = LocalizationManager.GetTranslation(locKey);
        }

        public void ApplyNewParams(Dictionary<string, object> locParams)
        {
            // Parameters are reapplied to the untouched translation, so repeated calls replace
            // earlier values instead of substituting into text that is already filled.
            textAfterParams = textTranslated;
            LocalizationManager.ApplyLocalizationParams(ref textAfterParams, locParams);
        }

        public string ToChecklistString()
        {
            // Falls back to the plain translation when no parameters were applied, or when
            // applying them produced an empty string.
            if (textAfterParams == "")
            {
                return textTranslated;
            }
            else
            {
                return textAfterParams;
            }
        }

        public override string ToString()
        {
            return "LocalizedChecklistable: " + ToChecklistString();
        }
    }
}
