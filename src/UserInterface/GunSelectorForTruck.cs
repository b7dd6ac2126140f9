/*
 * Drives one truck slot. SetGunSelector stores the gun and four caller callbacks, shows the info
 * area only when a gun is present, hides add and remove in the prologue, and fills the name and
 * mounted-config sprite. The button handlers forward to those callbacks. Details are raised
 * through the global ShowGunDetails event with the close callback, followed by the caller's own
 * show callback.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UserInterface
{
    public class GunSelectorForTruck : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI gunName = null;

        [SerializeField]
        private Image gunImage = null;

        [SerializeField]
        private GameObject gunInfoWindow = null;

        [SerializeField]
        private GameObject btnRemove = null;
        [SerializeField]
        private GameObject btnAdd = null;

        private Gun currentGun = null;

        private System.Action<Gun> removeGun = null;
        private System.Action addGun = null;
        private System.Action showGunDetails = null;
        private System.Action closeGunDetails = null;

        public void SetGunSelector(Gun gun, System.Action<Gun> remove, System.Action add, System.Action showDetails, System.Action closeDetails)
        {
            currentGun = null;
            currentGun = gun;

            removeGun = remove;
            addGun = add;
            showGunDetails = showDetails;
            closeGunDetails = closeDetails;

            gunInfoWindow.SetActive(currentGun != null);
            // In the prologue both buttons are hidden; otherwise this method leaves their active
            // state unchanged.
            if (Player.IS_PROLOGUE)
            {
                btnRemove.SetActive(false);
                btnAdd.SetActive(false);
            }
            // An empty slot keeps whatever name and sprite were shown before, behind the hidden
            // info area.
            if (currentGun != null)
            {
                gunName.text = gun.GunName;
                gunImage.sprite = gun.mTemplate.Configurations[gun.CurrentConfig].UISprite;
            }
        }

        public void ShowGunDetails()
        {
            // Details are raised only for a filled slot, so neither the event nor showGunDetails
            // fires when empty.
            if (currentGun != null)
            {
                ManageEvents.ShowGunDetails.Invoke(currentGun, closeGunDetails);
                showGunDetails?.Invoke();
            }
        }

        public void RemoveGun()
        {
            // currentGun is passed as is, so an empty slot reports null to the callback.
            removeGun?.Invoke(currentGun);
        }

        public void AddGun()
        {
            addGun?.Invoke();
        }
    }
}
