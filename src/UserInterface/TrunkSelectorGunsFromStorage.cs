/*
 * Lists every gun held in Storage.INSTANCE as a pooled selector entry and opens itself, passing
 * the caller's callback to each entry; while open, the window is registered with Player as a
 * cancel target, and it is unregistered when it closes or is disabled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Workspaces;

namespace UserInterface
{
    public class TrunkSelectorGunsFromStorage : MonoBehaviour
    {
        [SerializeField] private GameObject gunSelectorPrefab = null;
        [SerializeField] private Transform gunSelectorsParent = null;

        private ComponentPool<TrunkStorageGunSelector> selectorsPool;

        public void ShowGunsFromStorage(Action<Gun> onGunSelected)
        {
            // The pool is created lazily on the first show and reused by later calls.
            if (selectorsPool == null)
            {
                selectorsPool = new ComponentPool<TrunkStorageGunSelector>(gunSelectorPrefab);
            }
            // Hides the entries from the previous show before fetching one entry per gun.
            selectorsPool.SetPooledActive(false);
            List<Gun> allGuns = Storage.INSTANCE.Guns;
            for (int i = 0; i < allGuns.Count; i++)
            {
                selectorsPool.GetObj(gunSelectorsParent).SetGun(allGuns[i], onGunSelected);
            }
            Player.RESERVE_CANCEL(CloseWindow);
            gameObject.SetActive(true);
        }

        private void CloseWindow()
        {
            Player.REMOVE_RESERVATION_FOR_CANCEL(CloseWindow);
            gameObject.SetActive(false);
        }

        private void OnDisable()
        {
            Player.REMOVE_RESERVATION_FOR_CANCEL(CloseWindow);
        }
    }
}
