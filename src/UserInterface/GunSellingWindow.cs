/*
 * Lists the guns the player can sell each time the panel is enabled: guns of owned quests that are
 * owned, in Storage, functional and unsold. It shows the gun frame or the empty frame, and
 * ShowGunSelection passes this same list to the selection window.
 */
using System.Collections.Generic;
using Quests;
using UnityEngine;
using Workspaces;

namespace UserInterface
{
    public class GunSellingWindow : MonoBehaviour
    {
        [SerializeField] private PlayerGunsSelection gunsSelectionWindow;
        [SerializeField] private GameObject frameGuns;
        [SerializeField] private GameObject frameNoGuns;

        private List<Gun> guns = new List<Gun>();
        
        private void OnEnable()
        {
            guns.Clear();

            for (int i = 0; i < Quest.OWNED_QUESTS.Count; i++)
            {
                if (Quest.OWNED_QUESTS[i].IsOwnedGun && Storage.INSTANCE.IsGunInStorage(Quest.OWNED_QUESTS[i].mGun)
                                                     && Quest.OWNED_QUESTS[i].mGun.IsFunctional && !Quest.OWNED_QUESTS[i].IsGunSold)
                {
                    guns.Add(Quest.OWNED_QUESTS[i].mGun);
                }
            }
            gunsSelectionWindow.gameObject.SetActive(false);
            frameGuns.SetActive(guns.Count > 0);
            frameNoGuns.SetActive(guns.Count <= 0);
        }

        public void ShowGunSelection()
        {
            gunsSelectionWindow.ShowGunsSelection(guns);
        }
    }
}
