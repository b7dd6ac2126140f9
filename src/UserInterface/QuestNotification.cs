/*
 * Shows a translated notification for three seconds, with an optional interactivity blocker, and
 * runs the caller's callback once when the object is disabled, whether by timeout or otherwise.
 */
using UnityEngine;
using UnityEngine.Events;
using TMPro;
using System;

namespace UserInterface
{
    public class QuestNotification : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI mText;
        private float notificationTime = 3f;
        [SerializeField] private ManualUI interactivityBlocker;

        private Action onNotificationDisabled;
        private float currentTime = 0f;

        public void ShowNotification(Action actionOnDisable, string translationKey, bool block)
        {
            // A null callback together with an empty key means "hide". OnDisable then runs any
            // callback still pending.
            if(actionOnDisable == null && translationKey == "")
            {
                if (gameObject.activeSelf)
                {
                    gameObject.SetActive(false);
                }
            }
            else
            {
                // Replaces any earlier pending callback without running it.
                onNotificationDisabled = null;
                onNotificationDisabled += actionOnDisable;

                currentTime = notificationTime;
                mText.text = I2.Loc.LocalizationManager.GetTranslation(translationKey);
                interactivityBlocker.enabled = block;
                gameObject.SetActive(true);
            }
        }

        private void Update()
        {
            // Runs only while active, so the countdown restarts from each ShowNotification call.
            currentTime -= Time.deltaTime;
            if(currentTime <= 0)
            {
                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Cleared after running so that a later disable does not repeat the callback.
        /// </summary>
        private void OnDisable()
        {
            onNotificationDisabled?.Invoke();
            onNotificationDisabled = null;
        }
    }
}
