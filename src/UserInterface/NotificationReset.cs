/*
 * When enabled, clears its notification type on the player after a 0.01 second delay, but only if
 * the object is still active in the hierarchy at that point.
 */
using UnityEngine;

namespace UserInterface
{
    public class NotificationReset : MonoBehaviour
    {
        [SerializeField]
        private PcNotificationType notification;

        private void OnEnable()
        {
            LeanTween.delayedCall(0.01f, TryResetNotification);
        }

        private void TryResetNotification()
        {  
            if (gameObject.activeInHierarchy)
            {
                Player.INSTANCE.ResetNotification(notification);
            }
        }
    }
}
