/*
 * Bolds the text while the hover component's third callback reports the pointer, or while
 * openedTab is active, using copies of the text captured in Awake.
 */
using TMPro;
using UnityEngine;

namespace UserInterface
{
    [RequireComponent(typeof(TextMeshProUGUI))]
    internal class TMPBold : MonoBehaviour
    {
        public ActionOnPointerHover mHover;
        public bool StayBold;
        public GameObject openedTab;

        private bool pointerOnMe;

        private TextMeshProUGUI mText;

        private string normal;
        private string bold;

        private void Awake()
        {
            mText = GetComponent<TextMeshProUGUI>();
            normal = mText.text;
            bold = "<b>" + normal + "</b>";

            // Only the third callback is supplied; it sets a flag that Update consumes.
            mHover.SetActions(null, null, () => pointerOnMe = true);
        }

        private void Update()
        {
            bool parentUIOpen = false;

            if (openedTab)
            {
                parentUIOpen = openedTab.activeSelf;
            }

            if (pointerOnMe || parentUIOpen)
            {
                mText.text = bold;
                // Clearing the flag means bold lasts only while the callback fires again each
                // frame.
                pointerOnMe = false;
            }
            else
            {
                mText.text = normal;
            }
        }

        public void SetStayBold(bool bold)
        {
            StayBold = bold;
        }
    }
}
