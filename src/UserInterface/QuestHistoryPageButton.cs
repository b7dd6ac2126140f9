/*
 * A numbered history page button. It stores a zero-based page index, labels itself one-based, and
 * reports its stored index through the select callback when clicked.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UserInterface
{
    public class QuestHistoryPageButton : MonoBehaviour
    {
        [SerializeField] private Button pageButton = null;
        [SerializeField] private TextMeshProUGUI btnText = null;

        private int buttonIndex = 0;
        
        public void SetButton(int index, Action<int> selectPage)
        {
            buttonIndex = index;
            btnText.text = (index + 1).ToString();
            
            pageButton.onClick.RemoveAllListeners();
            pageButton.onClick.AddListener(()=> selectPage(buttonIndex));
        }

        public void ShowButton(int minIndex, int maxIndex, int currentIndex)
        {
            // The button is visible only inside the half-open window [minIndex, maxIndex). For
            // example, 5 and 15 show indexes 5 to 14, labelled 6 to 15.
            gameObject.SetActive(buttonIndex >= minIndex && buttonIndex < maxIndex);
            
            btnText.fontStyle = (buttonIndex == currentIndex) ? FontStyles.Bold : FontStyles.Normal;
        }
    }
}
