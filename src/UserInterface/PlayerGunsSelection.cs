/*
 * Shows a pooled list of guns to choose from and passes the choice to the parent AuctionUI.
 * ShowGunsSelection creates the pool on first use, hides old entries, adds one entry per gun and
 * preselects the first. Clicking an entry updates the selected name, and Open hands that gun on.
 * With an empty list nothing is preselected, so the earlier selection remains.
 */
using System.Collections.Generic;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UserInterface
{
    public class PlayerGunsSelection : MonoBehaviour
    {
        [SerializeField] private GameObject gunDisplayPrefab;
        [SerializeField] private Transform gunsContainer;
        [SerializeField] private TextMeshProUGUI selectedGunName;

        private ComponentPool<PlayerGunDisplay> gunsPool;
        private Gun selectedGun;
        private AuctionUI auctionWindow;

        private void Awake()
        {
            auctionWindow = GetComponentInParent<AuctionUI>();
        }

        public void ShowGunsSelection(List<Gun> guns)
        {
            if (gunsPool == null)
            {
                gunsPool = new ComponentPool<PlayerGunDisplay>(gunDisplayPrefab);
            }
            gunsPool.SetPooledActive(false);

            if (guns.Count > 0)
            {
                for (int i = 0; i < guns.Count; i++)
                {
                    gunsPool.GetObj(gunsContainer).SetGunDisplay(guns[i], SelectGun);
                }
                SelectGun(guns[0]);
            }

            gameObject.SetActive(true);
        }

        private void SelectGun(Gun gun)
        {
            selectedGun = null;
            selectedGun = gun;
            selectedGunName.text = selectedGun.GunName;
        }
        
        public void Open()
        {
            auctionWindow.ShowPlayerAcution(selectedGun);
        }
    }
}
