/*
 * Shows a quest task's localized name and optional description, then resizes the name area and the
 * whole item to their layout groups' preferred heights at the end of the frame. Both setters go
 * through the same resize coroutine, so changing only the description also refits the item.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace UserInterface
{
    public class QuestTaskDisplay : ScrollContentItem
    {
        [SerializeField] private LayoutGroup taskDisplayLayout;
        [SerializeField] private LayoutGroup nameDisplayLayout;
        [SerializeField] private RectTransform nameRect;
        [SerializeField] private QuestTaskLocalizedTextDisplay taskName;
        [SerializeField] private QuestTaskLocalizedTextDisplay taskDescription;
        public void SetQuestTaskDisplay(LocalizeConfig nameConfig, LocalizeConfig descriptionConfig)
        {
            taskName.SetLocalizedText(nameConfig);
            // A null description config hides the description object, but that config is still
            // passed to SetLocalizedText.
            taskDescription.gameObject.SetActive(descriptionConfig != null);
            taskDescription.SetLocalizedText(descriptionConfig);
            StartCoroutine(ResizeDisplay());
        }

        public void SetQuestTaskDisplayDescription(LocalizeConfig descriptionConfig)
        {
            taskDescription.gameObject.SetActive(descriptionConfig != null);
            taskDescription.SetLocalizedText(descriptionConfig);
            StartCoroutine(ResizeDisplay());
        }

        private System.Collections.IEnumerator ResizeDisplay()
        {
            if (taskDisplayLayout != null && nameDisplayLayout != null)
            {
                // Waiting for the end of the frame lets the layout groups finish their pass before
                // their preferred heights are read; without both layouts assigned, nothing is
                // resized.
                yield return new WaitForEndOfFrame();
                SetRectSizeY(nameRect, nameDisplayLayout);
                SetRectSizeY(DisplayRect, taskDisplayLayout);
            }
        }
    }
}
