/*
 * Moves its RectTransform's anchored position back to zero each time the object is enabled, using
 * the transform cached in Awake.
 */
using UnityEngine;

namespace UserInterface
{
    public class ScrollContentReset : MonoBehaviour
    {
        private RectTransform rectTrans;

        private void Awake()
        {
            rectTrans = GetComponent<RectTransform>();
        }

        private void OnEnable()
        {
            rectTrans.anchoredPosition = Vector2.zero;
        }
    }
}
