/*
 * Draws the key badge of one cursor hint. Mouse buttons and scroll get a square mouse background
 * with a glyph. Other inputs get a stretchable key cap with text. With no input, the badge shows a
 * cross, a padlock or nothing. SetCursorHintKey sets sprites and text at once, then
 * RecalculateDisplay waits for the end of the frame so the text's laid-out width can be read
 * before the key cap is resized. Callers yield on the coroutine to know when sizing is done.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using I2.Loc;

namespace UserInterface
{
    public class CursorHintKeyBackgroundDisplay : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI keyValue;
        [SerializeField] private TextMeshProUGUI mouseIcon;
        [SerializeField] private Image keyImageBG;

        [SerializeField] private Sprite keyBG;
        [SerializeField] private Sprite mouseBG;

        [SerializeField] private Sprite crossSprite;
        [SerializeField] private Sprite padlockSprite;

        /// <summary>
        /// These are sizes in UI units: key caps are at least 60 wide and 52 high, and 40 is added
        /// to the text width as padding.
        /// </summary>
        private int minKeyImageWidth = 60;
        private int maxKeyImageHeight = 52;
        private int keyValueBgOffset = 40;

        public IEnumerator SetCursorHintKey(InputAxis.InputMethod input, bool hasCross, bool hasPadlock)
        {
            bool recalculateKeyValueBG = false;

            // A null input means the hint has no bound key. The cross takes precedence over the
            // padlock, and the badge is reset to a 60 by 60 square.
            if (input == null)
            {
                mouseIcon.enabled = false;
                keyValue.enabled = false;
                if (hasCross)
                {
                    keyImageBG.sprite = crossSprite;
                    keyImageBG.enabled = true;
                }
                else if (hasPadlock)
                {
                    keyImageBG.sprite = padlockSprite;
                    keyImageBG.enabled = true;
                }
                else
                {
                    keyImageBG.sprite = null;
                    keyImageBG.enabled = false;
                }

                keyImageBG.rectTransform.sizeDelta = new Vector2(minKeyImageWidth, minKeyImageWidth);
            }
            else
            {
                keyImageBG.enabled = true;
                // Mouse buttons 0 to 2 and scroll use a fixed square background with the glyph in
                // mouseIcon. keyValue is hidden, and no resize is requested.
                if ((input.IsKey && (input.Key == KeyCode.Mouse0 || input.Key == KeyCode.Mouse1 || input.Key == KeyCode.Mouse2)) || 
                    input.IsMouseScroll)
                {
                    recalculateKeyValueBG = false;

                    keyImageBG.sprite = mouseBG;
                    keyImageBG.type = Image.Type.Simple;
                    keyImageBG.rectTransform.sizeDelta = new Vector2(minKeyImageWidth, minKeyImageWidth);
                    mouseIcon.enabled = true;
                    mouseIcon.text = input.GetUIString();
                    keyValue.enabled = false;
                }
                else
                {
                    // Any other input uses a sliced background, which RecalculateDisplay widens to
                    // fit the text.
                    recalculateKeyValueBG = true;

                    keyImageBG.sprite = keyBG;
                    keyImageBG.type = Image.Type.Sliced;
                    mouseIcon.enabled = false;
                    keyValue.enabled = true;
                    keyValue.text = input.GetUIString();
                }
            }

            yield return StartCoroutine(RecalculateDisplay(recalculateKeyValueBG));
        }

        private IEnumerator RecalculateDisplay(bool updateKeyValueBg)
        {
            // Waiting for the end of the frame lets layout size the text before its sizeDelta is
            // read.
            yield return new WaitForEndOfFrame();

            if (updateKeyValueBg)
            {
                Vector2 keyImgSize = keyImageBG.rectTransform.sizeDelta;
                float keyValueSizeX = keyValue.rectTransform.sizeDelta.x + keyValueBgOffset;
                // The clamp only raises the width to the minimum. For example, text 15 wide gives
                // 55, which is raised to 60, while text 80 wide gives 120.
                keyImgSize.x = Mathf.Clamp(keyValueSizeX, minKeyImageWidth, keyValueSizeX);
                keyImgSize.y = maxKeyImageHeight;

                keyImageBG.rectTransform.sizeDelta = keyImgSize;
            }
        }
    }
}
