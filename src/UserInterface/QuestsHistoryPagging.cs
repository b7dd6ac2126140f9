/*
 * A page selector for the quest history. It builds one numbered button per page and shows a
 * sliding window of at most maxButtons of them around the selected page. It also toggles the
 * first, previous, next and last controls. Every selection, from a page button or a navigation
 * method, goes through SelectPage. SelectPage moves the window, clamps the index, updates the
 * controls and reports the page through the select callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UserInterface
{
    public class QuestsHistoryPagging : MonoBehaviour
    {
        [SerializeField] private RectTransform buttonsParent = null;
        [SerializeField] private GameObject button = null;
        [SerializeField] private GameObject btnFirst = null;
        [SerializeField] private GameObject btnPrev = null;
        [SerializeField] private GameObject btnNext = null;
        [SerializeField] private GameObject btnLast = null;

        private ComponentPool<QuestHistoryPageButton> buttonsPool;

        private List<QuestHistoryPageButton> currentButtons = new List<QuestHistoryPageButton>();
        private int allButtonsCount = 0;
        /// <summary>
        /// The most page buttons visible at once. maxButtons / 2, which is 5, is the margin used
        /// when the window moves.
        /// </summary>
        private int maxButtons = 10;
        private int currentSelectedButton = 0;
        /// <summary>
        /// The visible button window is [minIndexToShow, maxIndexToShow). Both being zero marks the
        /// window as unset after SetPagging.
        /// </summary>
        private int minIndexToShow;
        private int maxIndexToShow;
        private Action<int> select;

        public void SetPagging(int questsToShow, int maxQuestInPage, Action<int> selectPage)
        {
            // Paging appears only when quests overflow one page: 20 quests at 20 per page hide it,
            // and 21 show it.
            var showPagging = questsToShow > maxQuestInPage;
            gameObject.SetActive(showPagging);
            
            select = selectPage;
            
            if (showPagging)
            {
                if (buttonsPool == null)
                {
                    buttonsPool = new ComponentPool<QuestHistoryPageButton>(button);
                }
                
                buttonsPool.SetPooledActive(false);
                currentButtons.Clear();
                
                currentSelectedButton = 0;
                minIndexToShow = 0;
                maxIndexToShow = 0;
                // For example, 45 quests at 20 per page give 45 / 20 = 2.25, rounded up to 3
                // pages.
                allButtonsCount = Mathf.CeilToInt(questsToShow / (float)maxQuestInPage);

                for (int i = 0; i < allButtonsCount; i++)
                {
                    QuestHistoryPageButton newQuestListing = buttonsPool.GetObj(buttonsParent);
                    currentButtons.Add(newQuestListing);
                    newQuestListing.SetButton(i, SelectPage);
                }

                SelectPage(0);
            }
        }

        private void SelectPage(int buttonIndex)
        {
            if (allButtonsCount > maxButtons)
            {
                // Moving back, or the first selection after SetPagging, centres the window on the
                // index. For example, 25 pages and index 3 give min clamp(-2,0,15)=0 and max 10.
                if (buttonIndex < currentSelectedButton || (minIndexToShow == 0 && maxIndexToShow == 0))
                {
                    minIndexToShow = Mathf.Clamp(buttonIndex - maxButtons / 2, 0, allButtonsCount - maxButtons);
                    maxIndexToShow = Mathf.Clamp(minIndexToShow + maxButtons, maxButtons, allButtonsCount);
                }
                else if (buttonIndex > currentSelectedButton)
                {
                    maxIndexToShow = Mathf.Clamp(buttonIndex + maxButtons / 2, maxButtons, allButtonsCount);
                    minIndexToShow = Mathf.Clamp(maxIndexToShow - maxButtons, 0, allButtonsCount - maxButtons);
                }
            }
            else
            {
                // Ten pages or fewer all fit, so the window covers every button.
                minIndexToShow = 0;
                maxIndexToShow = allButtonsCount;
            }
            
            // Clamped to 0..count-1, so SelectLastPage and out-of-range indexes land on a real
            // page.
            currentSelectedButton = Mathf.Clamp(buttonIndex, 0, allButtonsCount - 1);
            UpdateButtons();
        }

        public void SelectFirstPage()
        {
            
            SelectPage(0);
        }
        
        public void SelectPreviousPage()
        {
            if (currentSelectedButton > 0)
            {
                SelectPage(currentSelectedButton - 1);
            }
        }
        
        public void SelectNextPage()
        {
            if (currentSelectedButton < allButtonsCount - 1)
            {
                SelectPage(currentSelectedButton + 1);
            }
        }
        
        public void SelectLastPage()
        {
            SelectPage(allButtonsCount - 1);
        }

        private void UpdateButtons()
        {
            // First and Last appear only when the window can slide. With 25 pages, First shows
            // past index 5 and Last shows below index 20.
            btnFirst.SetActive(allButtonsCount > maxButtons && currentSelectedButton > maxButtons / 2);
            btnPrev.SetActive(currentSelectedButton > 0);
            btnNext.SetActive(currentSelectedButton < allButtonsCount - 1);
            btnLast.SetActive(allButtonsCount > maxButtons && currentSelectedButton < allButtonsCount - maxButtons / 2);
            
            // Reports the page before the buttons are redrawn. QuestUI rebuilds the history rows
            // from this call.
            select?.Invoke(currentSelectedButton);
            
            ShowButtons();
        }

        private void ShowButtons()
        {
            for (int i = 0; i < currentButtons.Count; i++)
            {
                currentButtons[i].ShowButton(minIndexToShow, maxIndexToShow, currentSelectedButton);
            }
        }
    }
}
