/*
 * Builds the auction alert list with one pooled row per gun from DeliveryService. It tracks which
 * toggles differ from the alerts Internetz already holds and applies them on confirm. Row toggles
 * report through SetGunAlert, which keeps selectedGuns, deselectedGuns and the confirm button in
 * step. SetGunsAlerts then writes every row to Internetz, announces newly set guns and clears both
 * lists. Both lists are cleared on each OnEnable, so pending changes do not outlive the window.
 */
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

namespace UserInterface
{
    public class AuctionAlerts : MonoBehaviour
    {
        [SerializeField] private GameObject alertGunPrefab;
        [SerializeField] private RectTransform gunAlertsContainer;
        [SerializeField] private RectTransform alertsWindow;
        [SerializeField] private RectTransform alertsBG;
        [SerializeField] private Button confirmButton;

        private ComponentPool<AuctionAlertGun> gunAlertsPool;
        private AuctionAlertGun[] gunAlerts;
        /// <summary>
        /// Guns toggled on that had no alert at the time; only these are named in the confirmation
        /// message.
        /// </summary>
        private List<TemplGun> selectedGuns = new List<TemplGun>();
        /// <summary>
        /// Guns toggled off that had an alert; they only serve to enable the confirm button.
        /// </summary>
        private List<TemplGun> deselectedGuns = new List<TemplGun>();

        private void Awake()
        {
            // Without the prefab no pool can be built, so the component switches itself off.
            if (alertGunPrefab == null)
            {
                Debug.LogError($"{this} doesn't have dependencies!");
                enabled = false;
                return;
            }

            gunAlertsPool = new ComponentPool<AuctionAlertGun>(alertGunPrefab);
        }

        private void OnEnable()
        {
            RefreshAlerts();
        }

        private void RefreshAlerts()
        {
            gunAlertsContainer.gameObject.SetActive(false);

            gunAlertsPool.SetPooledActive(false);
            List<TemplGun> guns = DeliveryService.INSTANCE.AllGuns;
            // Rows are matched to guns by position, so GetObj must return no more rows than
            // guns.Count.
            gunAlerts = gunAlertsPool.GetObj(guns.Count, gunAlertsContainer);
            for (int i = 0; i < gunAlerts.Length; i++)
            {
                gunAlerts[i].SetGunAlert(guns[i], SetGunAlert);
            }

            selectedGuns.Clear();
            deselectedGuns.Clear();

            UpdateAlertButton();

            gunAlertsContainer.gameObject.SetActive(true);

            // Forces a layout pass so the container's sizeDelta includes the new rows before
            // RefreshWindowSize reads it.
            Canvas.ForceUpdateCanvases();

            RefreshWindowSize();
        }

        public void SetGunsAlerts()
        {
            for (int i = 0; i < gunAlerts.Length; i++)
            {
                gunAlerts[i].SelectGunAlert();
            }

            if (selectedGuns.Count > 0)
            {
                // Builds "A, B, C" for three guns: the first name seeds the builder, and index 0
                // is skipped in the loop.
                StringBuilder sb = new StringBuilder(selectedGuns[0].GunName);
                for (int i = 0; i < selectedGuns.Count; i++)
                {
                    if (i > 0)
                    {
                        sb.Append(", ");
                        sb.Append(selectedGuns[i].GunName);
                    }
                }

                LocalizeConfig loc = new LocalizeConfig("UI_PC/L_ALERTS_SET_FOR_GUNS");
                loc.localizationParams.Add(new LocalizationParamsManager.ParamValue() { Name = "GUNS", Value = sb.ToString() });
                ManageEvents.ShowPCInformationWindow.Invoke(loc, null);
            }

            selectedGuns.Clear();
            deselectedGuns.Clear();
            UpdateAlertButton();
        }

        private void SetGunAlert(TemplGun gun, bool set)
        {
            if (gun)
            {

                // Example: a gun with an alert that is switched off and then on again ends up in
                // neither list, so the confirm button can return to disabled.
                if (set && !selectedGuns.Contains(gun))
                {
                    if (!Internetz.INSTANCE.IsAlertOnGun(gun))
                    {
                        selectedGuns.Add(gun);
                    }

                    deselectedGuns.Remove(gun);
                }
                else if (!set)
                {
                    selectedGuns.Remove(gun);
                    if (!deselectedGuns.Contains(gun) && Internetz.INSTANCE.IsAlertOnGun(gun))
                    {
                        deselectedGuns.Add(gun);
                    }
                }
            }
            UpdateAlertButton();
        }

        private void UpdateAlertButton()
        {
            // Enabled whenever any pending change exists, whether an alert added or removed.
            confirmButton.interactable = selectedGuns.Count > 0 || (selectedGuns.Count == 0 && deselectedGuns.Count > 0);
        }

        private void RefreshWindowSize()
        {
            Vector2 window = alertsWindow.sizeDelta;
            Vector2 box = alertsBG.sizeDelta;

            // Example: a container 400 high gives a background 1260 high and a window 1450 high.
            box.y = gunAlertsContainer.sizeDelta.y + 860;
            window.y = box.y + 190;

            alertsBG.sizeDelta = box;
            alertsWindow.sizeDelta = window;
        }
    }
}
