/*
 * Shows the pattern collection as pooled selectors plus a separate color option, tracks which one
 * is chosen, and passes its ID to the given callback when the create button is pressed. A chosen
 * pattern gives its pattern ID and the color option gives -1.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UserInterface
{
    public class PatternsWindowCreation : MonoBehaviour
    {
        [SerializeField] GameObject patterSelectorPrefab;
        [SerializeField] Transform patternSelectorsParent;
        List<PatternSelector> selectors = new List<PatternSelector>();
        [SerializeField] PatternSelector colorSelector;
        [SerializeField] Button buttonCreate;
        ComponentPool<PatternSelector> patternSelectorsPool;
        int selectedPaintID;

        public void ShowCreationWindow(Action<int> onPaintCreate)
        {
            if (patternSelectorsPool == null)
                patternSelectorsPool = new ComponentPool<PatternSelector>(patterSelectorPrefab);

            patternSelectorsPool.SetPooledActive(false);
            selectors.Clear();

            List<Pattern> pat = PatternsCollection.GET_PATTERNS_AS_A_LIST();
            for (int i = 0; i < pat.Count; i++)
            {
                PatternSelector sel = patternSelectorsPool.GetObj(patternSelectorsParent);
                sel.SetPatternSelector(pat[i], SelectPattern, i);
                selectors.Add(sel);
            }
            // Old listeners are removed first so reopening the window doesn't stack callbacks from
            // earlier calls.
            buttonCreate.onClick.RemoveAllListeners();
            buttonCreate.onClick.AddListener(() => {
                // Reads selectedPaintID at click time, so the callback gets the latest choice.
                onPaintCreate?.Invoke(selectedPaintID);
            });
            
            gameObject.SetActive(true);
            // Each opening starts with the first pattern chosen.
            SelectPattern(0, 0);
        }

        /// <summary>
        /// The ID goes to the create callback, while the index decides which selector is
        /// highlighted.
        /// </summary>
        void SelectPattern(int patternID, int patternIndex)
        {
            selectedPaintID = patternID;
            for (int i = 0; i < selectors.Count; i++)
                selectors[i].SetSelected((i == patternIndex));
            colorSelector.SetSelected(false);
        }

        public void SelectColor()
        {
            // -1 tells the create callback to make a plain color paint instead of a pattern.
            selectedPaintID = -1;
            for (int i = 0; i < selectors.Count; i++)
                selectors[i].SetSelected(false);
            colorSelector.SetSelected(true);
        }
    }
}
