/*
 * One cursor hint entry: a localized description beside a key badge drawn by
 * CursorHintKeyBackgroundDisplay. SetCursorHintKey sets the label, picks which input of the bound
 * InputAxis to show, and starts a coroutine. That coroutine waits for the badge to finish sizing
 * and for one more end of frame, then moves the description to sit by the badge container's width.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using I2.Loc;

namespace UserInterface
{
    public class CursorHintKeyDisplay : MonoBehaviour
    {
        [SerializeField] private Localize displayLabel;
        [SerializeField] private LocalizationParamsManager displayParams;

        [SerializeField] private HorizontalLayoutGroup keyDescriptionLayout;
        [SerializeField] private RectTransform keyDescriptionBG;

        [SerializeField] private CursorHintKeyBackgroundDisplay keyBackgroundDisplay;
        [SerializeField] private RectTransform keyBackgroundsContainer;

        private int keyBackgroundOffset = 30;

        public void SetCursorHintKey(KeyDisplayData data)
        {
            SetKeyDescription(data.keyConfig);
            // Hints without a key pass a null input, so the badge shows a cross, a padlock or
            // nothing.
            if (!data.hasKey)
            {
                StartCoroutine(SetCursorHintKey(null, data.hasCross, data.hasPadlock));
                return;
            }

            InputAxis axis = InputAxis.GET(data.key);
            // The code falls back through Positive1, Positive2, Negative1 and Negative2, stopping
            // at the first input that is not a KeyCode.None key. A non-key input such as scroll is
            // taken at once, and if all four are unbound, Negative2 is used as is.
            InputAxis.InputMethod input = axis.Positive1;
            if (input.IsKey && input.Key == KeyCode.None)
                input = axis.Positive2;
            if (input.IsKey && input.Key == KeyCode.None)
                input = axis.Negative1;
            if (input.IsKey && input.Key == KeyCode.None)
                input = axis.Negative2;

            StartCoroutine(SetCursorHintKey(input, false, false));
        }

        private void SetKeyDescription(LocalizeConfig config)
        {
            // A null config leaves the previous label and parameters in place.
            if (config != null)
            {
                displayLabel.SetTerm(config.messageLocalizationKey);
                for (int i = 0; i < config.localizationParams.Count; i++)
                {
                    displayParams.SetParameterValue(config.localizationParams[i].Name, config.localizationParams[i].Value, true);
                }
            }
        }

        private IEnumerator SetCursorHintKey(InputAxis.InputMethod input, bool hasCross = false, bool hasPadlock = false)
        { 
            yield return StartCoroutine(keyBackgroundDisplay.SetCursorHintKey(input, hasCross, hasPadlock));

            yield return new WaitForEndOfFrame();

            // For example, a container 130 wide puts the description at x = 100, overlapping the
            // badge by 30 units.
            Vector2 descPos = keyDescriptionBG.anchoredPosition;
            descPos.x = keyBackgroundsContainer.sizeDelta.x - keyBackgroundOffset;
            keyDescriptionBG.anchoredPosition = descPos;
        }
    }
}
