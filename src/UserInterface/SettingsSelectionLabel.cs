/*
 * Writes given text into a settings entry's TextMeshPro label.
 */
using TMPro;
using UnityEngine;

namespace UserInterface {
    public class SettingsSelectionLabel : MonoBehaviour {
        public TextMeshProUGUI label;

        public void SetLabel (string text) {
            label.text = text;
        }
    }
}
