/*
 * A scrollable entry for choosing a pattern, filled either from existing paint data or from a bare
 * pattern. Each fill resets the preview, replaces the button listener and marks the entry
 * unselected. The paint-data path shows the paint's pattern sprite or, when there is no pattern
 * name, its colour. The pattern path shows the pattern's UI sprite and reports the pattern's
 * position in the collection list.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UserInterface
{
    public class PatternSelector : ScrollContentItem
    {
        [SerializeField]
        private Button button;
        [SerializeField]
        private Image selectionBG;
        [SerializeField]
        private Image patternPreview;

        [SerializeField]
        private Color colorNotSelected;
        [SerializeField]
        private Color colorSelected;

        int selectorIndex;
        Pattern selectorPattern;

        public void SetPatternSelector(PaintData paintData, UnityAction<PaintData, int> onClick, int index)
        {
            selectorIndex = index;
            // Resets tint and sprite so that nothing from an earlier fill remains when
            // ShowPatternPreview sets neither.
            patternPreview.color = Color.white;
            patternPreview.sprite = null;
            selectorPattern = null;

            selectorPattern = paintData.mPattern;
            ShowPatternPreview(paintData);
            button.onClick.RemoveAllListeners();
            // selectorIndex is read from the field at click time, so the click reports the index
            // from the latest fill.
            button.onClick.AddListener(() => { onClick?.Invoke(paintData, selectorIndex); });
            SetSelected(false);
        }

        public void SetPatternSelector(Pattern pattern, UnityAction<int, int> onClick, int index)
        {
            selectorIndex = index;
            patternPreview.color = Color.white;
            patternPreview.sprite = pattern.mUISprite;
            selectorPattern = null;
            selectorPattern = pattern;
            button.onClick.RemoveAllListeners();
            // The pattern's index in the collection list is looked up at click time, not when the
            // entry is filled.
            button.onClick.AddListener(() => { onClick?.Invoke(PatternsCollection.GET_PATTERNS_AS_A_LIST().IndexOf(pattern), selectorIndex); });
            SetSelected(false);
        }

        public void SetSelected(bool selected)
        {
            selectionBG.color = selected ? colorSelected : colorNotSelected;
        }

        
        public void ShowPatternPreview(PaintData data)
        {
            // With a non-empty pattern name, the sprite is shown only when a pattern is stored.
            // Otherwise the preview is tinted with the paint colour, but only when the paint has
            // colours.
            if(data.PatternName != "")
            {
                if (selectorPattern)
                {
                    patternPreview.sprite = data.PaintPatternSprite;
                }
            }
            else
            {
                if (data.PaintColors.Count > 0)
                    patternPreview.color = data.Color;
            }
        }
    }
}
