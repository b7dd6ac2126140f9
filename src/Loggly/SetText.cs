/*
 * Writes a number into the TextMeshPro UGUI text on the same object, formatting floats with the
 * Format string.
 */
using UnityEngine;
using TMPro;

namespace Loggly {
    [RequireComponent(typeof(TextMeshProUGUI))]
    public class SetText : MonoBehaviour {
        public string Format = "F0"; // https://docs.microsoft.com/en-us/dotnet/standard/base-types/standard-numeric-format-strings
    
        /// <summary>
        /// With the default "F0", 3.7f is shown as "4".
        /// </summary>
        public void SetTMPText(float f) {
            GetComponent<TextMeshProUGUI>().text = f.ToString(Format);
        }

        /// <summary>
        /// Integers ignore Format and use their default ToString.
        /// </summary>
        public void SetTMPText(int i) {
            GetComponent<TextMeshProUGUI>().text = i.ToString();
        }
    }
}
