/*
 * Lists every sticker from StickerCollection as pooled StickerSelector entries and selects the
 * first one right away. On each pick it deselects all entries and sets up the painting table for
 * that sticker. The pool is created on the first ShowStickers call.
 */
using System.Collections.Generic;
using UnityEngine;
using Workspaces;

namespace UserInterface
{
    public class StickersWindow : MonoBehaviour
    {
        [SerializeField] private GameObject stickerSelectorPrefab;
        [SerializeField] private RectTransform stickerSelectorsContainer;
        private List<StickerSelector> selectors = new List<StickerSelector>();
        private ComponentPool<StickerSelector> selectorsPool;

        public void ShowStickers()
        {
            if (selectorsPool == null)
                selectorsPool = new ComponentPool<StickerSelector>(stickerSelectorPrefab);

            // Earlier entries are hidden and forgotten, so a reopened window shows only the
            // current collection.
            selectorsPool.SetPooledActive(false);
            selectors.Clear();

            List<Sticker> stickers = StickerCollection.GET_STICKERS_AS_A_LIST();
            for (int i = 0; i < stickers.Count; i++)
            {
                StickerSelector selector = selectorsPool.GetObj(stickerSelectorsContainer);
                selector.SetStickerSelector(stickers[i], UserPickSticker);
                selectors.Add(selector);
            }
            // Needs at least one sticker. Selecting the first entry goes through UserPickSticker,
            // so the painting table is set up as soon as the window opens.
            selectors[0].SelectSticker();
            gameObject.SetActive(true);
        }

        private void UserPickSticker(Sticker sticker)
        {
            for (int i = 0; i < selectors.Count; i++)
            {
                // All entries are deselected here. SelectSticker then highlights the clicked one
                // after this returns.
                selectors[i].SetSelected(false);
            }

            PaintingTable.INSTANCE.Setup(PaintingType.Sticker, sticker.ID, sticker: sticker);
        }
    }
}
