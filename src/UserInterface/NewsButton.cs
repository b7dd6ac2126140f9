/*
 * A button that toggles a news window on pointer click or submit, and hides the notification icon
 * on every toggle. Its text and image take colorHighlighted on hover or selection and white
 * otherwise. While the news window is open, pointer-exit handling is skipped, so the button keeps
 * its highlight after the pointer leaves.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace UserInterface
{
    /// <summary>
    /// Black magic to fix problems with standard cursor navigation using keyboard and mouse in UI. 
    /// The buttons and UI elements would not highlight and select correctly
    /// </summary>
    public class NewsButton : Button
    {
        public GameObject notificationIcon;
        public GameObject newsWindow;
        public TextMeshProUGUI notificationsValue;
        public TextMeshProUGUI btnText;
        public Image buttonImage;

        public Color colorHighlighted;
        private Color colorNormal = Color.white;

        /// <summary>
        /// Mirrors whether the news window is shown. Each click or submit flips it.
        /// </summary>
        private bool newsVisible = false;

        public void SetNotifications()
        {
            newsWindow.SetActive(false);
        }

        private void OpenNewsWindow()
        {
            newsVisible = !newsVisible;
            newsWindow.SetActive(newsVisible);
            // The icon is hidden on every toggle, including when the window is being closed.
            notificationIcon.SetActive(false);
        }

        public override void OnPointerClick(PointerEventData eventData)
        {
            base.OnPointerClick(eventData);
            OpenNewsWindow();
        }

        public override void OnPointerEnter(PointerEventData eventData)
        {
            base.OnPointerEnter(eventData);
            SetColor(true);
        }

        public override void OnPointerExit(PointerEventData eventData)
        {
            // While the window is open, both the base exit handling and the color reset are
            // skipped, so the highlight stays on.
            if (!newsVisible)
            {
                base.OnPointerExit(eventData);
                SetColor(false);
            }
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            SetColor(true);
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            base.OnDeselect(eventData);
            SetColor(false);
        }

        public override void OnSubmit(BaseEventData eventData)
        {
            base.OnSubmit(eventData);
            OpenNewsWindow();
        }

        private void SetColor(bool isHoover)
        {
            // The same color is applied to the text and to the image so they always match.
            Color colorToSet = isHoover ? colorHighlighted : colorNormal;

            btnText.color = colorToSet;
            buttonImage.color = colorToSet;
        }
    }
}
