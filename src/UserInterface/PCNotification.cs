/*
 * Shows a notification marker while the player has any of the listed notification types pending.
 * The check runs on every UpdatePcNotifications event, which is subscribed from Awake until
 * OnDestroy, and again on each enable.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UserInterface
{
    public class PCNotification : MonoBehaviour
    {
        [SerializeField]
        private GameObject notificationContainer;

        [SerializeField]
        private List<PcNotificationType> notificationTypes;

        private void Awake()
        {
            ManageEvents.UpdatePcNotifications.AddListener(UpdateNotification);
        }

        private void OnDestroy()
        {
            ManageEvents.UpdatePcNotifications.RemoveListener(UpdateNotification);
        }

        private void OnEnable()
        {
            UpdateNotification();
        }

        private void UpdateNotification()
        {
            bool isNotificationActive = false;

            // The loop does not stop at a match; the result is true if any listed type is pending.
            for (int i = 0; i < notificationTypes.Count; i++)
            {
                if (Player.INSTANCE.pcNotifications.Contains(notificationTypes[i]))
                {
                    isNotificationActive = true;
                }
            }

            notificationContainer.SetActive(isNotificationActive);
        }

    }
}
