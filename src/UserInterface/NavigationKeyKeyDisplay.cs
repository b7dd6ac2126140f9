/*
 * Shows one input's UI text on a label and activates it; the help overload also sets the font
 * size, 28 for help hints and 22 otherwise.
 */
using I2.Loc;
using TMPro;
using UnityEngine;

namespace UserInterface
{
    public class NavigationKeyKeyDisplay : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI keyDisplay = null;

        private int defaultKeyValueSize = 22;
        private int helpKeyValueSize = 28;

        public void SetKey(InputAxis.InputMethod input, bool help)
        {
            SetKey(input);
            keyDisplay.fontSize = help ? helpKeyValueSize : defaultKeyValueSize;
        }

        /// <summary>
        /// This overload leaves the font size as it was last set.
        /// </summary>
        public void SetKey(InputAxis.InputMethod input)
        {
            keyDisplay.text = input.GetUIString();
            gameObject.SetActive(true);
        }
    }
}
