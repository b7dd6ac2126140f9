/*
 * Base class for scroll list rows. It caches the row's RectTransform and offers two ways to set
 * the row's height: from a text rect plus padding at the end of the frame, or from a layout
 * group's preferred height.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UserInterface
{
    public class ScrollContentItem : MonoBehaviour
    {
        private RectTransform rectTrans;
        [SerializeField] private HorizontalLayoutGroup layout;
        public RectTransform DisplayRect
        {
            get
            {
                // Looked up on first access and cached.
                if (rectTrans == null)
                {
                    rectTrans = GetComponent<RectTransform>();
                }
                return rectTrans;
            }
        }

        /// <summary>
        /// Adjusts the height of the display rect to the given text rect texture size + layout padding
        /// </summary>
        public IEnumerator Resize(RectTransform textRect)
        {
            if (layout != null)
            {
                // Without a layout assigned, nothing is resized; the wait lets the text rect reach
                // its final size first. Example: a text height of 40 with padding 8 and 8 gives
                // 56.
                yield return new WaitForEndOfFrame();
                var itemSize = DisplayRect.sizeDelta;
                itemSize.y = textRect.sizeDelta.y + layout.padding.top + layout.padding.bottom;
                DisplayRect.sizeDelta = itemSize;
            }
        }

        public void SetRectSizeY(RectTransform rect, LayoutGroup layout)
        {
            // Only the height changes; the width in sizeDelta is kept.
            Vector2 size = rect.sizeDelta;
            size.y = layout.preferredHeight;
            rect.sizeDelta = size;
        }
    }
}
