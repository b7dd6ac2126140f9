/*
 * Shows one task text in a scroll list item and starts the base class's Resize coroutine on the
 * text's RectTransform.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UserInterface
{
    public class TextDisplay : ScrollContentItem
    {
        public TextMeshProUGUI questTask;

        private RectTransform rectTransform;

        public void SetDisplay(string taskName)
        {
            questTask.text = taskName;
            StartCoroutine(Resize(questTask.rectTransform));
        }
    }
}
