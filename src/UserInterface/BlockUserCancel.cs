/*
 * While enabled, keeps a cancel reservation with Player. When the reserved callback runs, it logs
 * and reserves again, so a reservation stays in place until OnDisable removes it.
 */
using UnityEngine;

namespace UserInterface {
    class BlockUserCancel : MonoBehaviour {

        private void OnEnable() {
            Player.RESERVE_CANCEL(OnUserCancel);
        }

        private void OnDisable() {
            Player.REMOVE_RESERVATION_FOR_CANCEL(OnUserCancel);
        }

        public void OnUserCancel() {
            Debug.Log(string.Format("{0} blocks user cancel", this));
            Player.RESERVE_CANCEL(OnUserCancel);
        }
    }
}
