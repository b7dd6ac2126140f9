/*
 * Shows one row of the auction alert list: a gun's name and a toggle. Toggle changes go to the
 * owner's callback, and SelectGunAlert writes the toggle state to Internetz as that gun's alert.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace UserInterface
{
    public class AuctionAlertGun : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI gunName;
        [SerializeField] private Toggle toggle;

        private TemplGun gun;

        public void SetGunAlert(TemplGun gun, Action<TemplGun, bool> setAlert)
        {
            this.gun = null;

            this.gun = gun;
            gunName.text = gun.GunName;
            // Rows are reused by a pool, so earlier listeners are cleared before adding the one
            // bound to this gun.
            toggle.onValueChanged.RemoveAllListeners();
            toggle.onValueChanged.AddListener((value) => 
            {
                setAlert?.Invoke(gun, value);
            });

            // Setting the state without notifying keeps the stored alert state from reaching
            // setAlert as if the user had changed it.
            toggle.SetIsOnWithoutNotify(Internetz.INSTANCE.IsAlertOnGun(gun));
        }

        public void SelectGunAlert()
        {
            Internetz.INSTANCE.SetAuctionGunAlert(gun, toggle.isOn);
        }
    }
}
