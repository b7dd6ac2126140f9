/*
 * Places a notification dot beside a text. It moves the dot by half the text's rendered width and
 * height, plus five units on each axis.
 */
using System.Collections;
using TMPro;
using UnityEngine;

namespace UserInterface
{
    public class PCNotificationPositioning : MonoBehaviour
    {
        [SerializeField]
        private RectTransform notificationDot;
        
        [SerializeField]
        private TextMeshProUGUI textToAlignNotification;

        private float positionOffset = 5f;
        private void OnEnable()
        {
            StartCoroutine(SetPosition());
        }

        private IEnumerator SetPosition()
        {
            // Waits one frame so the text has been laid out before its rendered size is read.
            // Example: a text rendered 80 by 20 puts the dot at (45, 15).
            yield return null;
            var textExtents = textToAlignNotification.GetRenderedValues()/2;
            notificationDot.anchoredPosition = new Vector2(textExtents.x + positionOffset, textExtents.y + positionOffset);
        }
    }
}
