/*
 * Holds an escape reservation with the player while enabled. OnUserEscape hides the object, and
 * the OnDisable that this triggers releases the reservation.
 */
using UnityEngine;

namespace UserInterface
{
    internal class ReserveUserEscape : MonoBehaviour
    {
        private void OnEnable()
        {
            Player.RESERVE_ESCAPE(OnUserEscape);
        }

        private void OnDisable()
        {
            Player.REMOVE_RESERVATION_FOR_ESCAPE(OnUserEscape);
        }

        public void OnUserEscape()
        {
            this.gameObject.SetActive(false);
        }
    }
}
