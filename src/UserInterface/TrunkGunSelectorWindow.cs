/*
 * Manages the guns in a truck through a fixed list of slot selectors. Each slot gets a gun from
 * gunsInTruck, or null when there are fewer guns than slots, plus callbacks to remove a gun, open
 * the storage picker, hide the window and show the list again. Removing a gun hands it to the
 * player and closes the window. Adding one from storage moves it from storage into the car and
 * raises ShowGunsInTruck with the updated list. A cancel reservation is made on show and removed
 * on close or disable.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Workspaces;

namespace UserInterface
{
    public class TrunkGunSelectorWindow : MonoBehaviour
    {
        [SerializeField] private TrunkSelectorGunsFromStorage storageGunsSelector;
        [SerializeField] private List<GunSelectorForTruck> selectors;
        private Action onDisableWindow;
        /// <summary>
        /// Never cleared, so guns from earlier ShowTruckGunSelector calls stay in the list.
        /// </summary>
        private List<Gun> gunsInTruck = new List<Gun>();

        public void ShowTruckGunSelector(List<Gun> guns, Action onDisable)
        {
            storageGunsSelector.gameObject.SetActive(false);
            onDisableWindow = onDisable;

            // Merges the given guns without duplicates: a gun already in the list is skipped.
            GetGuns(guns);

            for (int i = 0; i < selectors.Count; i++)
            {
                // Guns beyond the number of selectors get no slot.
                Gun gun = i < gunsInTruck.Count ? gunsInTruck[i] : null;
                // The last callback raises ShowGunsInTruck with the current list and the onDisable
                // of this call.
                selectors[i].SetGunSelector(gun, RemoveGunTromTruck, ShowGunsFromStorage, () => { gameObject.SetActive(false); }, () => { ManageEvents.ShowGunsInTruck.Invoke(gunsInTruck, onDisable); });
            }
            // CloseWindow is registered as the cancel action; CloseWindow and OnDisable both
            // remove it.
            Player.RESERVE_CANCEL(CloseWindow);
            gameObject.SetActive(true);
        }

        private void GetGuns(List<Gun> guns)
        {
            for (int i = 0; i < guns.Count; i++)
            {
                if (!gunsInTruck.Contains(guns[i]))
                    gunsInTruck.Add(guns[i]);
            }
        }

        private void RemoveGunTromTruck(Gun gun)
        {
            gunsInTruck.Remove(gun);
            // The removed gun goes from the pickup into the player's hand before the window
            // closes.
            Shooting.PickupStorage.INSTANCE.TakeGunFromPickupInHand(gun);
            onDisableWindow?.Invoke();
            CloseWindow();
        }

        private void ShowGunsFromStorage()
        {
            storageGunsSelector.ShowGunsFromStorage(AddGunFromStorage);
        }

        private void AddGunFromStorage(Gun gun)
        {
            storageGunsSelector.gameObject.SetActive(false);
            gunsInTruck.Add(gun);
            // Raised before the storage and pickup updates below, with the list that already holds
            // the new gun.
            ManageEvents.ShowGunsInTruck.Invoke(gunsInTruck, onDisableWindow);
            Storage.INSTANCE.RemoveGunFromStorage(gun);
            Shooting.PickupStorage.INSTANCE.StoreGunInCar(gun, true);
        }

        public void CloseWindow()
        {
            Player.REMOVE_RESERVATION_FOR_CANCEL(CloseWindow);
            ManageEvents.OnUserLeftTable.Invoke(Quest.CURRENT_QUEST);
            gameObject.SetActive(false);
        }

        private void OnDisable()
        {
            Player.REMOVE_RESERVATION_FOR_CANCEL(CloseWindow);
        }
    }
}
