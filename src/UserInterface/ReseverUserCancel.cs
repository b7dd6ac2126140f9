/*
 * Holds a cancel reservation with the player while enabled. On cancel, it hides its object and
 * raises UserCancelEvent.
 */
using Helpers;
using UnityEngine;
using UnityEngine.Events;

namespace UserInterface
{
    internal class ReseverUserCancel : MonoBehaviour
    {
        public UnityEvent UserCancelEvent;

        private void OnEnable()
        {
            Player.RESERVE_CANCEL(OnUserCancel);
        }

        private void OnDisable()
        {
            Player.REMOVE_RESERVATION_FOR_CANCEL(OnUserCancel);
        }

        public void OnUserCancel()
        {
            // Deactivating first runs OnDisable, which drops the reservation before
            // UserCancelEvent's listeners run.
            gameObject.SetActive(false);
            UserCancelEvent?.Invoke();
        }
    }
}
