/*
 * Queues item notifications and shows them one at a time. Notifications are appended to a list,
 * and ShowNotifications activates the window and, after a 0.5 second wait, marks it active. Only
 * then does ShowNextNotification take the oldest entry, fill the labels, trigger the Show
 * animation and start a 5 second timer. Update counts the timer down and triggers Hide when it
 * runs out. When ShowNextNotification finds the list empty, the window is deactivated.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace UserInterface
{
    public class NewItemNotificationWindow : MonoBehaviour
    {
        [SerializeField] private I2.Loc.Localize notificationType = null;
        [SerializeField] private TextMeshProUGUI notificationInfo = null;
        [SerializeField] private Animator notificationsAnim = null;

        private List<ItemNotificationData> notifications = new List<ItemNotificationData>();

        /// <summary>
        /// Seconds each notification stays up before the Hide trigger fires.
        /// </summary>
        private float displayTime = 5f;
        private float currentTime = 0f;
        private bool active = false;

        private WaitForSeconds waitToShowNotifications = new WaitForSeconds(0.5f);

        private int showHashParam = Animator.StringToHash("Show");
        private int hideHashParam = Animator.StringToHash("Hide");

        public void AddNewItemNotification(ItemNotificationData notificationData)
        {
            notifications.Add(notificationData);
        }

        public void ShowNotifications()
        {
            gameObject.SetActive(true);

            StartCoroutine(ShowNotificationsWithDelay());
        }

        /// <summary>
        /// The window opens only when asked to and something is queued; otherwise it is marked
        /// inactive and deactivated.
        /// </summary>
        public void ShowNotifications(bool show)
        {
            if (show && notifications.Count > 0)
            {
                ShowNotifications();
            }
            else
                DisableWindow();
        }

        private IEnumerator ShowNotificationsWithDelay()
        {
            yield return waitToShowNotifications;

            // Until this point, ShowNextNotification does nothing.
            active = true;
        }

        public void ShowNextNotification()
        {
            if (active)
            {
                if (notifications.Count > 0)
                {
                    // First in, first out: index 0 holds the oldest added entry.
                    ItemNotificationData notification = notifications[0];
                    notifications.Remove(notification);

                    notificationType.SetTerm(notification.notificationTypeConfig.messageLocalizationKey);
                    notificationInfo.text = notification.notificationInfo;
                    // Restarts the countdown that Update watches.
                    currentTime = displayTime;

                    notificationsAnim.SetTrigger(showHashParam);
                }
                else
                    DisableWindow();
            }
        }

        private void DisableWindow()
        {
            active = false;
            gameObject.SetActive(false);
        }

        private void Update()
        {
            // Hide fires once per shown notification: after 5 seconds of frames, currentTime drops
            // to zero or below, and the timer stays spent until the next notification resets it.
            if (active && currentTime > 0f)
            {
                currentTime -= Time.deltaTime;

                if (currentTime <= 0f)
                {
                    notificationsAnim.SetTrigger(hideHashParam);
                }
            }
        }
    }

    /// <summary>
    /// Data for one notification: a localization config whose message key becomes the title term,
    /// and info text shown as it is.
    /// </summary>
    [System.Serializable]
    public class ItemNotificationData
    {
        public LocalizeConfig notificationTypeConfig;
        public string notificationInfo;

        public ItemNotificationData (LocalizeConfig typeConfig, string info)
        {
            notificationTypeConfig = typeConfig;
            notificationInfo = info;
        }
    }
}
