/*
 * Shows a header and a message and remembers a callback. CloseWindow runs that callback, if one
 * was given, before hiding the window.
 */
using System;
using UnityEngine;
using TMPro;

namespace UserInterface
{
    public class SkeetInformationWindow : InteractiveWindow
    {
        [SerializeField] TextMeshProUGUI windowHeader;
        [SerializeField] TextMeshProUGUI windowMessage;
        Action onDisable;

        public void ShowWindow(string header, string message, Action onDisable)
        {
            windowHeader.text = header;
            windowMessage.text = message;
            this.onDisable = onDisable;
            gameObject.SetActive(true);
        }

        public void CloseWindow()
        {
            // The callback runs while the window is still active, before it is hidden.
            if(onDisable != null)
                onDisable();
            gameObject.SetActive(false);
        }
    }
}
