/*
 * Shows one entry in a sticker list with the sticker's sprite and name. SelectSticker reports the
 * sticker to the stored callback and then highlights this entry by tinting its outline.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UserInterface
{
    public class StickerSelector : MonoBehaviour
    {
        [SerializeField] Image selectorOutline;
        [SerializeField] Image stickerImage;
        [SerializeField] TextMeshProUGUI stickerName;
        [SerializeField] Color colorSelected;
        [SerializeField] Color colorDeselected;

        private Action<Sticker> onSelect;
        private Sticker sticker;

        public void SetStickerSelector(Sticker sticker, Action<Sticker> onClick)
        {
            onSelect = onClick;
            this.sticker = sticker;
            stickerImage.sprite = sticker.mSprite;
            stickerName.text = sticker.StickerName;
        }

        public void SelectSticker()
        {
            onSelect?.Invoke(sticker);
            // Runs after the callback, so a callback that first deselects every entry still leaves
            // this one highlighted.
            SetSelected(true);
        }

        public void SetSelected(bool selected)
        {
            selectorOutline.color = selected ? colorSelected : colorDeselected;
        }
    }
}
