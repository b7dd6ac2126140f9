/*
 * An in-game web browser that moves between Tab objects and keeps back and forward history. GoTo,
 * Back and Forward each close the current tab, open the target and update the address text. Each
 * also pushes the tab it leaves onto a history list, unless that tab is in the ignore list. While
 * lockedContent has entries, only tabs in it can be reached, and their marker images turn green
 * for the current tab and white for the one left. Blockers added with SetBackBlocker each replace
 * one Back step. Enabling the browser reserves the player's cancel action for Back and returns to
 * the home tab. Awake hooks the confirm and budget windows to global events, and OnDestroy unhooks
 * them.
 */
using System;
using System.Collections.Generic;
using Cinemachine;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Workspaces;

namespace UserInterface
{
    public class Browser : MonoBehaviour
    {
        #region fields+property
        public Workspace PCWorkspace;
        public Tab HomeTab;

        public TextMeshProUGUI TxtAddress;
        public Button BtBack;
        public Button BtFwd;
        public GameObject shoppingList;
        public QuestBudgetItemsSelection questbudgetItemsSelection;
        public ConfirmWindow confirmWindow;
        public Tab CurrentTab { get; private set; }

        /// <summary>
        /// Both history lists work as stacks: the last element is the next tab for Back or Forward.
        /// </summary>
        private List<Tab> back = new List<Tab>();
        private List<Tab> forward = new List<Tab>();
        /// <summary>
        /// Tabs listed here are never recorded in history, so Back and Forward pass over them.
        /// </summary>
        private List<Tab> ignore = new List<Tab>();
        /// <summary>
        /// Actions that Back runs instead of navigating; index 0 is the most recently added.
        /// </summary>
        private List<Action> backBlockers = new List<Action>();

        /// <summary>
        /// Maps each tab that can be reached under a lock to the image marking it; an empty map
        /// means no lock.
        /// </summary>
        public Dictionary<Tab, Image> lockedContent = new Dictionary<Tab, Image>();
        #endregion

        private void Awake()
        {
            CurrentTab = HomeTab;
            BtBack.interactable = false;
            BtFwd.interactable = false;
            // Closes every active Tab found in the scene before opening the home tab, so only that
            // tab starts visible.
            Tab[] tabs = FindObjectsOfType<Tab>();
            for (int i = 0; i < tabs.Length; i++)
            {
                tabs[i].Close();
            }
            HomeTab.Open();
            
            ManageEvents.ShowPCConfirmWindow.AddListener(confirmWindow.ShowConfirmMessage);
            ManageEvents.ShowPCInformationWindow.AddListener(confirmWindow.ShowInformationMessage);
            ManageEvents.ShowPartsBudgetWindow.AddListener(questbudgetItemsSelection.SetPartsWindow);
            ManageEvents.ShowAttachmentsBudgetWindow.AddListener(questbudgetItemsSelection.SetAttachmentsWindow);
        }

        private void OnDestroy()
        {
            ManageEvents.ShowPCConfirmWindow.RemoveListener(confirmWindow.ShowConfirmMessage);
            ManageEvents.ShowPCInformationWindow.RemoveListener(confirmWindow.ShowInformationMessage);
            ManageEvents.ShowPartsBudgetWindow.RemoveListener(questbudgetItemsSelection.SetPartsWindow);
            ManageEvents.ShowAttachmentsBudgetWindow.RemoveListener(questbudgetItemsSelection.SetAttachmentsWindow);
        }

        private void OnEnable()
        {
            Player.RESERVE_CANCEL(BackOnCancel);
            List<AtTemplate> attachmentsToBuy = new List<AtTemplate>();
            // Because && binds tighter than ||, the list shows when there is a current quest and
            // either its gun has parts to buy in the Procurement phase or the quest needs
            // attachments. The list filled by NeedToBuyAttachments is not used afterwards.
            shoppingList.SetActive(Quest.CURRENT_QUEST &&
                                   (GunManager.INSTANCE.ArePartsToBuy(Quest.CURRENT_GUN) && Quest.CURRENT_PHASE == Phase.Procurement || Quest.CURRENT_QUEST.NeedToBuyAttachments(ref attachmentsToBuy)));
            confirmWindow.gameObject.SetActive(false);
            // GoTo returns at once if the browser is already on HomeTab, so reopening on home
            // leaves history as it was.
            GoTo(HomeTab);
        }

        private void OnDisable()
        {
            Player.REMOVE_RESERVATION_FOR_CANCEL(BackOnCancel);
        }

        private void Update()
        {
            ManageEvents.UIFeatureUpdatesEvent.Invoke();
        }

        private void BackOnCancel()
        {
            // Re-reserving keeps BackOnCancel registered for the next cancel press.
            Player.RESERVE_CANCEL(BackOnCancel); // RESERVE with the same function again
            Back();
        }

        private void CloseOnESC()
        {
            PCWorkspace.TryLeave();
        }

        public void GoTo(Tab t)
        {
            Debug.Log(String.Format("Browser going to: {0} from: {1}", t, CurrentTab.name));
            // Going to the tab already shown does nothing, which also keeps the same tab from
            // being pushed onto history twice in a row.
            if (CurrentTab == t) { return; }
            if (lockedContent.Count > 0)
            {
                // Under a lock, any tab not in lockedContent is refused and nothing changes.
                if (!lockedContent.ContainsKey(t))
                {
                    Debug.Log(String.Format("Browser tab: {0} locked out!",t));
                    return;
                }
                Debug.Log(String.Format("Browser going to locked tab: {0}", t));
                if (lockedContent.ContainsKey(CurrentTab))
                {
                    lockedContent[CurrentTab].color = Color.white;
                }

                lockedContent[t].color = Color.green;
            }
            if (!ignore.Contains(CurrentTab))
            {
                back.Add(CurrentTab);
            }
            CurrentTab.Close();
            t.Open();
            CurrentTab = t;
            TxtAddress.text = t.GetAddress();
            // Any new navigation drops forward history, as in a web browser.
            forward.Clear();
            BtFwd.interactable = false;
            BtBack.interactable = true;
        }

        public void RefreshAddress()
        {
            TxtAddress.text = CurrentTab.GetAddress();
        }

        public void Back()
        {
            // While a blocker is registered, Back only runs the newest blocker and removes it;
            // navigation resumes once none remain.
            if (backBlockers.Count > 0)
            {
                var topBlocker = backBlockers[0];
                topBlocker();
                // Remove deletes the first matching entry, which is index 0 here, so other copies
                // of the same action stay queued.
                backBlockers.Remove(topBlocker);
                return;
            }

            if (back.Count < 1) { return; }
            // Under a lock, Back stops if the previous tab is not in lockedContent and leaves
            // history untouched.
            if (lockedContent.Count > 0 && !lockedContent.ContainsKey(back[back.Count - 1])) { return; }
            // Disables the button when this step will empty the back list.
            if (back.Count == 1) { BtBack.interactable = false; }
            Tab nextTab = back[back.Count - 1];
            back.RemoveAt(back.Count - 1);
            CurrentTab.Close();
            if (!ignore.Contains(CurrentTab))
            {
                forward.Add(CurrentTab);
            }
            if (forward.Count > 0)
            {
                BtFwd.interactable = true;
            }
            // This must run before CurrentTab is reassigned, because MarkLockedTab whitens the tab
            // still held in CurrentTab.
            MarkLockedTab(nextTab);
            nextTab.Open();
            CurrentTab = nextTab;
            TxtAddress.text = nextTab.GetAddress();
        }

        public void Forward()
        {
            if (forward.Count < 1) { return; }
            // Mirrors Back: under a lock the step is refused unless the next forward tab is in
            // lockedContent.
            if (lockedContent.Count > 0 && !lockedContent.ContainsKey(forward[forward.Count - 1])) { return; }
            if (forward.Count == 1) { BtFwd.interactable = false; }
            Tab nextTab = forward[forward.Count - 1];
            forward.RemoveAt(forward.Count - 1);
            CurrentTab.Close();
            if (!ignore.Contains(CurrentTab))
            {
                back.Add(CurrentTab);
            }
            if (back.Count > 0)
            {
                BtBack.interactable = true;
            }
            MarkLockedTab(nextTab);
            nextTab.Open();
            CurrentTab = nextTab;
            TxtAddress.text = nextTab.GetAddress();
        }

        private bool IsTabIgnored(Tab tab)
        {
            return ignore.Contains(tab);
        }

        private void MarkLockedTab(Tab nextTab)
        {
            // With no lock this does nothing. Otherwise nextTab must be a key, which Back and
            // Forward check before calling.
            if (lockedContent.Count == 0) { return; }
            if (lockedContent.ContainsKey(CurrentTab)) { lockedContent[CurrentTab].color = Color.white; }
            lockedContent[nextTab].color = Color.green;
        }

        public void HomeAndClear()
        {
            // If the browser was elsewhere, GoTo pushes the current tab and clears forward
            // history; back is then emptied so home starts a fresh history.
            GoTo(HomeTab);
            BtBack.interactable = false;
            back.Clear();
        }

        public void UpdateIgnoreTabs(List<Tab> tabs)
        {
            // Adds each tab to the ignore list only once.
            for (int i = 0; i < tabs.Count; i++)
            {
                if (!ignore.Contains(tabs[i]))
                {
                    ignore.Add(tabs[i]);
                }
            }
        }

        public void LockContent(List<Tab.TabToImage> locks)
        {
            Debug.Log(String.Format("Locking content for: {0}, locks count: {1}", this, locks.Count));
            // Replaces any earlier lock; Dictionary.Add throws if two entries name the same tab.
            lockedContent.Clear();

            foreach (var item in locks)
            {
                lockedContent.Add(item.mTab, item.mImage);
            }

        }

        public void ClearLockFromContent()
        {
            lockedContent.Clear();
        }

        public void SetBackBlocker(Action blocker)
        {
            backBlockers.Insert(0, blocker); //insert on first position so the most recent blocker is activated
        }

        public void RemoveBackBlocker(Action blocker)
        {
            while (backBlockers.Contains(blocker))
            {
                backBlockers.Remove(blocker); //take into acount that we may have more than one of the same method as a blocker
            }
        }
    }
}
