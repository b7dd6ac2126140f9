/*
 * Holds an inspector-assigned text label and image, with no behaviour of its own.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UserInterface
{
    public class RecordUI : MonoBehaviour
    {
        public TextMeshProUGUI TempFullText;
        public Image ClientSentimentImage;
    }
}
