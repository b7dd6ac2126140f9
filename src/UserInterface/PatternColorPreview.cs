/*
 * One colour swatch in a picker: it shows a colour, remembers its index, and reports itself to a
 * callback when clicked. Its background colour marks whether it is the selected swatch.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UserInterface
{
    public class PatternColorPreview : MonoBehaviour
    {
        [SerializeField]
        private Image previewBG;
        [SerializeField]
        private Image preview;
        public Color PatternColor { get { return preview.color; } }

        [SerializeField]
        private Button button;

        public int ColorIndex { get; private set; }

        [SerializeField]
        private Color colorSelected;
        [SerializeField]
        private Color colorNotSelected;

        public void SetColorPreview(Color color, Action<PatternColorPreview> onSelectColor, int index)
        {
            SetColor(color);
            ColorIndex = index;

            // Replaces earlier listeners so that a reused swatch reports only to the latest
            // callback.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() => { onSelectColor(this); });
            // Every swatch starts unselected; the caller highlights the chosen one.
            SetSelected(false);
            gameObject.SetActive(true);
        }

        public void SetColor(Color color)
        {
            preview.color = color;
        }

        public void SetSelected(bool selected)
        {
            previewBG.color = selected ? colorSelected : colorNotSelected;
        }
    }
}
