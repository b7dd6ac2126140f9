/*
 * Shows one notification at a time from a list where the newest goes in at the front. The shown
 * notification is replaced when its duration runs out, when its disable predicate returns true,
 * when it is disabled or when a newer one arrives. The background width is fitted to the text at
 * the end of the frame. The window hides when the list is empty. NotificationData carries the text
 * config, duration and predicate, plus a flag that says whether a displaced notification is
 * dropped or kept to show again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace UserInterface
{
    public class InGameNotifications : MonoBehaviour
    {
        [SerializeField] private Localize notificationLabel;
        [SerializeField] private LocalizationParamsManager notificationParams;
        [SerializeField] private RectTransform notificationTextRect;
        [SerializeField] private RectTransform notificationBG;

        private List<NotificationData> notifications = new List<NotificationData>();
        private NotificationData currentData;
        private float notificationDuration;
        private Func<bool> disableAction;
        /// <summary>
        /// Background width rules: text 800 wide gives 800 + 610 = 1410, while text 500 wide gives
        /// 1110 and is raised to the 1248 minimum.
        /// </summary>
        private int minWindowWidth = 1248;
        private int windowWidthOffset = 610;

        public void ShowNotification(NotificationData data)
        {
            // The same instance is not queued twice; NotificationData does not override Equals, so
            // only the same reference counts as a duplicate.
            if (!notifications.Contains(data))
            {
                notifications.Insert(0, data);
                gameObject.SetActive(true);
                // Passing false keeps the displaced notification in the list unless its
                // removeNotificationAfterShowingNewOne flag is set.
                SetCurrentNotification(false);
            }
        }

        public void DisableNotification(NotificationData data)
        {
            notifications.Remove(data);
            // Removing a notification that is not shown leaves the screen unchanged; removing the
            // shown one moves to the next in the list.
            if (currentData == data)
                SetCurrentNotification(false);
        }

        public void DisableAllNotifications()
        {
            notifications.Clear();
            currentData = null;
            disableAction = null;
            gameObject.SetActive(false);
        }

        void Update()
        {
            if (currentData != null)
            {
                // A duration of zero or less means the notification never times out.
                if (notificationDuration > 0)
                {
                    notificationDuration -= Time.deltaTime;
                    if (notificationDuration <= 0)
                        SetCurrentNotification(true);
                }

                // Polled every frame; returning true ends the current notification.
                if (disableAction != null && disableAction())
                    SetCurrentNotification(true);
            }
        }

        private void SetCurrentNotification(bool removePrevious = true)
        {
            // A kept notification stays behind the new one and shows again later with its full
            // duration. Example: A is shown, B arrives and A's flag is false, giving [B, A]; when
            // B times out, A returns.
            if (currentData != null && (removePrevious || currentData.removeNotificationAfterShowingNewOne))
                notifications.Remove(currentData);

            currentData = null;
            disableAction = null;

            if (notifications.Count > 0)
            {
                currentData = notifications[0];
                notificationDuration = currentData.notificationDuration;
                disableAction = currentData.notificationDisableAction;
                notificationLabel.SetTerm(currentData.notificationConfig.messageLocalizationKey);
                foreach (var param in currentData.notificationConfig.localizationParams)
                {
                    notificationParams.SetParameterValue(param.Name, param.Value);
                }
                // Waits for the end of the frame so the text rect already has its new size.
                StartCoroutine(ResizeWindow());
            }
            else
            {
                gameObject.SetActive(false);
            }            
        }

        IEnumerator ResizeWindow()
        {
            yield return new WaitForEndOfFrame();
            Vector2 newSize = notificationBG.sizeDelta;
            newSize.x = notificationTextRect.sizeDelta.x + windowWidthOffset;
            // The upper bound is the value itself, so only the minimum width is enforced.
            newSize.x = Mathf.Clamp(newSize.x, minWindowWidth, newSize.x);
            notificationBG.sizeDelta = newSize;
        }
    }


    [System.Serializable]
    public class NotificationData
    {
        public LocalizeConfig notificationConfig;
        public float notificationDuration;
        public Func<bool> notificationDisableAction;
        public bool removeNotificationAfterShowingNewOne;

        /// <summary>
        /// Leaves duration 0 (no timeout), no predicate and the flag false, so the notification is
        /// kept when displaced.
        /// </summary>
        public NotificationData()
        {
        }

        /// <summary>
        /// By default there is no timeout and no predicate, and the notification is dropped once a
        /// newer one replaces it.
        /// </summary>
        public NotificationData(LocalizeConfig config, Func<bool> disableAction = null, float duration = 0, bool removeNotification = true)
        {
            notificationConfig = config;
            notificationDuration = duration;
            notificationDisableAction = disableAction;
            removeNotificationAfterShowingNewOne = removeNotification;
        }
    }
}
