/*
 * Keeps guns out of play by holding them in a list. Each stored gun is reparented under a hidden
 * transform that Awake deactivates, and its quest is marked inactive. Presenting an owned gun asks
 * for confirmation, and Shelve then drops the gun from the player's hands, stores it, shelves its
 * quest and refreshes the task window. Presenting nothing while no quest is current raises an
 * event with the stored list and, if any stored gun's quest is sold, shows a task prompt. TakeGun
 * and RemoveGunFromStorage take guns back out, and TryTakeNextGun offers them one by one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EPOOutline;
using FMODUnity;
using Helpers;
using I2.Loc;
using UnityEngine;
using UnityEngine.Events;

namespace Workspaces
{
    public class Storage : Workspace
    {
        /// <summary>
        /// Set by the first Storage whose Awake finds both transforms assigned. OnDestroy clears it
        /// only when that same instance is destroyed, so a second Storage never replaces or nulls
        /// it.
        /// </summary>
        public static Storage INSTANCE;

        /// <summary>
        /// Awake deactivates this object, so guns parented under it are inactive in the hierarchy
        /// while they are stored.
        /// </summary>
        public Transform HiddenParentForStoredItems;
        /// <summary>
        /// The position a gun is moved to when it is taken out through TryTakeNextGun.
        /// </summary>
        public Transform LocatorAppear;

        /// <summary>
        /// Stored guns in the order they were added. TryTakeNextGun indexes into this list.
        /// </summary>
        public List<Gun> Guns = new List<Gun>();

        protected override void Awake()
        {
            base.Awake();
            // Without both transforms the component disables itself and returns before it hides
            // the parent or registers INSTANCE.
            if (HiddenParentForStoredItems == null || LocatorAppear == null)
            {
                Debug.LogError(this + " doesn't have dependencies!");
                enabled = false;
                return;
            }

            HiddenParentForStoredItems.gameObject.SetActive(false);

            if (INSTANCE == null)
            {
                INSTANCE = this;
            }
        }

        void OnDestroy()
        {
            if (INSTANCE == this)
            {
                INSTANCE = null;
            }
        }

        /// <summary>
        /// The outline is active when the player carries a gun whose quest is owned and that is
        /// functional, or when the player's hands are empty and at least one gun is stored. For
        /// example, carrying a non-functional owned gun gives a neutral outline even with three
        /// guns stored, because the else branch is not reached. While transitions are blocked, it
        /// returns without calling base.Highlight.
        /// </summary>
        public override void Highlight()
        {
            var outline = false;

            if (Player.TRANSITIONS_BLOCKED)
                return;

            if (Player.INSTANCE.CarriedGun)
            {
                if (Player.INSTANCE.CarriedGun.mQuest.IsOwnedGun && Player.INSTANCE.CarriedGun.IsFunctional)
                    outline = true;
            }
            else if (Guns.Count > 0)
                outline = true;

            if (outline)
                mOutline.SetOutlineType(Outlinable.OutlineType.outlineActive);
            else
                mOutline.SetOutlineType(Outlinable.OutlineType.outlineNeutral);
            base.Highlight();
        }

        /// <summary>
        /// Always returns true, with no condition on the stored guns.
        /// </summary>
        public override bool InteractiveWithNothing()
        {
            return true;
        }

        public override bool OnNothingPresented()
        {
            Debug.Log($"Attempt to take out from: {this}, stored: {Guns.Count}. Current quest: {Quest.CURRENT_QUEST}");
            // The stored contents are shown only when no quest is current, and then the call
            // returns true. With a quest in progress, it invokes the lock event with null and
            // returns false.
            if (Quest.CURRENT_QUEST == null)
            {
                ManageEvents.ShowGunsInSafe.Invoke(Guns);
                List<Gun> guns;
                // The count check short-circuits, so IsGunToSendToBuyer is not called on an empty
                // safe. The prompt appears only if at least one stored gun's quest is sold.
                if (Guns.Count > 0 && IsGunToSendToBuyer(out guns))
                {
                    var data = new UserInterface.QuestTaskDisplayData(new LocalizeConfig("GAME_UI/L_QUEST_TAKE_GUN_FROM_SAFE"), new LocalizeConfig("GAME_UI/L_QUEST_TAKE_GUN_FROM_SAFE_TO_SEND_DESCRIPTION"));
                    ManageEvents.ShowQuestTaskWithSubTasksInWorkspaceWindow.Invoke(this, data, null, null);
                }
                return true;
            }

            ManageEvents.InteractionLockEvent.Invoke(null);
            return false;
        }

        public override bool OnGunPresented(Gun gun)
        {
            // Only guns from owned-gun quests can be stored. Any other gun gets an information
            // window and returns false.
            if (gun.mQuest.IsOwnedGun)
            {
                TryShelve(gun.mQuest);
                return true;
            }
            else
            {
                ManageEvents.ShowInformationWindowEvent.Invoke(new LocalizeConfig("GAME_UI/L_CANT_STORE_QUEST"), null);
                return false;
            }
        }
      
        /// <summary>
        /// Fills QUEST_NAME with the gun's name. Shelve runs only from the confirm callback, and
        /// cancelling does nothing.
        /// </summary>
        private void TryShelve(Quest quest)
        {
            var text = new LocalizeConfig("GAME_UI/L_STORE_QUEST");
            text.localizationParams.Add(new I2.Loc.LocalizationParamsManager.ParamValue { Name = "QUEST_NAME", Value = quest.mGun.GunName });

            ManageEvents.ShowConfirmWindowEvent.Invoke(text,
                () => Shelve(quest), null);
        }

        /// <summary>
        /// The gun is dropped from the player before StoreGunInStorage reparents it. The quest is
        /// shelved before the task window is refreshed, so the window shows whatever quest is
        /// current afterwards. Owned-gun quests also get their phase reset.
        /// </summary>
        public void Shelve(Quest q)
        {
            Player.INSTANCE.DropGun();
            StoreGunInStorage(q.mGun);
            Quest.SHELVE_QUEST(q);
            ManageEvents.ShowCurrentQuestTasksWindow.Invoke(Quest.CURRENT_QUEST);
            if (q.IsOwnedGun)
            {
                q.ResetPhase();
            }
        }

        /// <summary>
        /// Offers stored guns one at a time, starting at index i. Declining calls this method again
        /// with i + 1, and the chain ends without a prompt once i reaches Count. For example, with
        /// three guns, declining twice and then confirming removes Guns[2]. The confirm lambda
        /// reads Guns[i] when it runs, not when the window opens.
        /// </summary>
        private void TryTakeNextGun(int i)
        {
            Debug.Log($"{gameObject}, user tries to take gun: {i}");
            if (Guns.Count > i)
            {
                var text = new LocalizeConfig("GAME_UI/L_REMOVE_QUEST_FROM_SAFE");
                text.localizationParams.Add(new I2.Loc.LocalizationParamsManager.ParamValue { Name = "QUEST_NAME", Value = Guns[i].mQuest.ToString() });

                ManageEvents.ShowConfirmWindowEvent.Invoke(text,
                                                           () =>
                                                           {
                                                               Quest.ACTIVATE_QUEST(Guns[i].mQuest);
                                                               Guns[i].transform.position = LocatorAppear.position;
                                                               Guns[i].mQuest.GunTakenFromStorage();
                                                               Guns.RemoveAt(i);
                                                           },
                                                           () => TryTakeNextGun(i + 1));
            }
        }

        /// <summary>
        /// A non-functional gun gets its next workspace set before its quest is activated. The
        /// gun's case is then restored on the shipping table.
        /// </summary>
        public void TakeGun(Gun gun)
        {
            if (!gun.IsFunctional)
            {
                GunManager.INSTANCE.SetNextWorkspace(gun);
            }
            Quest.ACTIVATE_QUEST(gun.mQuest);
            Quest.SET_ACTIVE(gun.mQuest, true);
            gun.mQuest.GunTakenFromStorage();
            Guns.Remove(gun);
            ShippingTable.INSTANCE.RestoreGunCase(gun);
        }

        /// <summary>
        /// Unfreezes the gun and marks its quest active. Unlike TakeGun, it does not call
        /// ACTIVATE_QUEST or restore the gun case.
        /// </summary>
        public void RemoveGunFromStorage(Gun gun)
        {
            gun.UnFreeze();
            Guns.Remove(gun);
            Quest.SET_ACTIVE(gun.mQuest, true);
        }

        /// <summary>
        /// Guns.Add does not check for an existing entry, and List.Remove later removes only the
        /// first match. The gun is moved to the hidden parent's position and its quest is set
        /// inactive.
        /// </summary>
        public void StoreGunInStorage(Gun gun)
        {
            Debug.Log($"{this} stores: {gun}");
            Guns.Add(gun);
            gun.transform.SetParent(HiddenParentForStoredItems);
            gun.transform.position = HiddenParentForStoredItems.position;
            ShippingTable.INSTANCE.ResetGuncase(gun, true);
            Quest.SET_ACTIVE(gun.mQuest, false);
        }

        public bool IsGunInStorage(Gun gun)
        {
            return Guns.Contains(gun);
        }

        /// <summary>
        /// The out list is always a new, non-null list. It holds the stored guns whose quest is
        /// sold, in storage order, and the return value is true when it is non-empty.
        /// </summary>
        public bool IsGunToSendToBuyer(out List<Gun> guns)
        {
            guns = new List<Gun>();
            for (var i = 0; i < Guns.Count; i++)
            {
                if (Guns[i].mQuest.IsGunSold)
                    guns.Add(Guns[i]);
            }
            return guns.Count > 0;
        }
    }
}
