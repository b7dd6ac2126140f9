/*
 * Sets the text of a single hint label in the part state window's hint list.
 */
using TMPro;
using UnityEngine;

namespace UserInterface
{
    public class PartStateHintDisplay : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI hintText;

        public void SetHint(string hint)
        {
            hintText.text = hint;
        }
    }
}
