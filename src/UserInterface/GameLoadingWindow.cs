/*
 * Lists the saved games of the current save profile as pooled slots, with a profile dropdown above
 * them and a back button below, and links keyboard and gamepad navigation between them. Opening
 * the window reserves escape for returning to the main menu, rebuilds the slots and hooks up the
 * dropdown. Closing it releases escape. Changing profile or deleting a save goes through
 * SaveLoadManager and then rebuilds the whole slot list, so selectables, slots and firstSelected
 * match the manager's list after each change.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UserInterface
{
    /// <summary>Loading window in menu divided into two parts for main menu use and in game use.</summary>
    public class GameLoadingWindow : UIInteractiveEmentsNavigationPanel
    {
        [SerializeField]
        private MoveScroll scroll = null;
        /// <summary>Parent for saved games slots.</summary>
        [SerializeField]
        private Transform slotsParent = null;
        /// <summary>Slot prefab with saved game info to instantiate in parent.</summary>
        [SerializeField]
        private GameObject savedGameSlotPrefab = null;
        /// <summary>Dropdown with list of profiles to load saved game from.</summary>
        [SerializeField]
        private GameLoadProfileDropdown profilesDropdown = null;
        [SerializeField]
        private Selectable btnBack = null;
        /// <summary>
        /// Slots are reused between rebuilds; every rebuild first deactivates all pooled ones.
        /// </summary>
        private ComponentPool<SavedGameSlot> slotsPool;
        private MainMenu menu;

        /// <summary> Get menu reference and instantiate slots pool.</summary>
        public override void Awake()
        {
            slotsPool = new ComponentPool<SavedGameSlot>(savedGameSlotPrefab);
            menu = GetComponentInParent<MainMenu>();
        }

        /// <summary> Reserve escape for this window and set dropdown functionality.</summary>
        protected override void OnEnable()
        {
            // While this window is enabled, escape calls BackToMenu; OnDisable removes the same
            // delegate.
            Player.RESERVE_ESCAPE(BackToMenu);
            ShowSavedGamesSlots();
            profilesDropdown.SetDropdown(ChangeProfile, OnDropdownSelected);

            // Runs only after the slots, selectables and firstSelected have been rebuilt above.
            base.OnEnable();
        }
        /// <summary>
        /// Holds the same slots as selectables, typed so MoveScroll can find a slot's neighbours.
        /// </summary>
        private readonly List<SavedGameSlot> slots = new List<SavedGameSlot>();
        private void ShowSavedGamesSlots()
        {
            slotsPool.SetPooledActive(false);
            selectables.Clear();
            slots.Clear();
            List<SaveData> savedGames = SaveLoadManager.INSTANCE.SavedGames;
            for (int i = 0; i < savedGames.Count; ++i)
            {
                // Null entries get no slot, so a slot's position can differ from its index in
                // SavedGames.
                if (savedGames[i] == null)
                    continue;
                SavedGameSlot s = slotsPool.GetObj(slotsParent);
                // The last argument is true only when the menu is the main menu, not the in-game
                // menu.
                s.SetSlot(this, savedGames[i], RemoveSave, menu.CurrentType == MenuType.mainMenu);
                selectables.Add(s);
                slots.Add(s);
            }
            SetNavigation(btnBack);
            profilesDropdown.UpdateProfilesDropdown();
            // Builds a vertical chain: dropdown, then the slots from top to bottom, then the back
            // button. The first slot also becomes the initial selection.
            if (selectables.Count > 0)
            {
                SetNavigation(profilesDropdown, selectables[0], MoveDirection.Down);
                SetNavigation(selectables[0], profilesDropdown, MoveDirection.Up);
                SetNavigation(btnBack, selectables[selectables.Count - 1], MoveDirection.Up);

                firstSelected = selectables[0];
            }
            else
            {
                // With no saves, the dropdown and the back button link straight to each other, and
                // the dropdown gets initial focus.
                SetNavigation(profilesDropdown, btnBack, MoveDirection.Down);
                SetNavigation(btnBack, profilesDropdown, MoveDirection.Up);

                firstSelected = profilesDropdown;
            }
        }
        /// <summary>
        /// Moves focus from the dropdown down to the first slot and drops the dropdown's highlight;
        /// with no slots, the dropdown is selected again instead.
        /// </summary>
        private void OnDropdownSelected()
        {
            if (selectables.Count > 0)
            {
                selectables[0].Select();
                selectables[0].OnSelect(null);
                profilesDropdown.ChangeColor(false);
            }
            else
                profilesDropdown.OnSelect(null);
        }
        private void ChangeProfile(int profileIndex)
        {
            SaveLoadManager.INSTANCE.SetProfile(profileIndex);
            // Rebuilds the list so it shows the newly chosen profile's saves.
            ShowSavedGamesSlots();
        }
        private void RemoveSave(SaveData save)
        {
            SaveLoadManager.INSTANCE.RemoveSave(save);
            ShowSavedGamesSlots();
        }
        public void MoveScroll(SavedGameSlot slot, bool moveDown)
        {
            // A slot that is not in the list gives -1, so moving down then targets the first slot
            // and moving up targets nothing.
            int index = slots.IndexOf(slot);
            SavedGameSlot currentSlot = null;
            if (moveDown && index < slots.Count - 1)
                currentSlot = slots[index + 1];
            else if (!moveDown && index > 0)
                currentSlot = slots[index - 1];
            // At either end of the list there is no neighbour, so no scroll happens.
            if (currentSlot != null)
                scroll.MoveScrollVerically(currentSlot.SelectionRect, moveDown);
        }
        /// <summary>Go back to menu</summary>
        public void BackToMenu()
        {
           menu.OpenMainWindow();
        }
        protected override void OnDisable()
        {
            base.OnDisable();
            Player.REMOVE_RESERVATION_FOR_ESCAPE(BackToMenu);
        }
    }
}
