/*
 * Registers named handlers that mail can trigger with an integer argument. The handlers open
 * browser tabs or quest lists, refresh mail, take money, progress a quest or unlock CNC.
 * Registration happens in Awake and the same names are unregistered in OnDestroy. Each handler
 * returns true.
 */
using System.Collections.Generic;
using UnityEngine;
using UserInterface;

namespace Quests
{
    class WorkshopMailCommands : MonoBehaviour
    {
        [Header("Commands: JumpToTab, JumpToQuest, PayRent, PayShakedown, MafiaQuest, ProgressQuest")]
        [SerializeField] Browser mBrowser;
        [SerializeField] QuestUI mQuestUI;
        [SerializeField] Tab CurrentQuests;
        [SerializeField] MailWindow mMailWindow;

        [System.Serializable]
        public class JumpToTabContainer
        {
            public int ArgumentValue;
            public Tab mTab;
        }
        [SerializeField] List<JumpToTabContainer> BrowserTabs = new List<JumpToTabContainer>();

        void Awake()
        {
            // Missing references are only logged, and registration still goes ahead.
            if (CurrentQuests == null || mBrowser == null || mQuestUI == null || mMailWindow == null)
            {
                Debug.LogError($"{this} doesn't have dependencies!");
            }
            Mail.REGISTER_COMMAND("JumpToTab", JumpToTab);
            Mail.REGISTER_COMMAND("JumpToQuest", JumpToQuest);
            Mail.REGISTER_COMMAND("JumpToAvailableQuest", JumpToAvailableQuest);
            Mail.REGISTER_COMMAND("PayRent", PayRent);
            // These two handlers are bound to the Internetz and Player instances that exist at
            // Awake.
            Mail.REGISTER_COMMAND("ProgressQuest", Internetz.INSTANCE.MailRequestProgressQuest);
            Mail.REGISTER_COMMAND("RefreshMail", RefreshMail);
            Mail.REGISTER_COMMAND("UnlockCNC", Player.INSTANCE.UnlockCNC);
        }

        void OnDestroy()
        {
            Mail.UNREGISTER_COMMAND("JumpToTab");
            Mail.UNREGISTER_COMMAND("JumpToQuest");
            Mail.UNREGISTER_COMMAND("JumpToAvailableQuest");
            Mail.UNREGISTER_COMMAND("PayRent");
            Mail.UNREGISTER_COMMAND("ProgressQuest");
            Mail.UNREGISTER_COMMAND("RefreshMail");
            Mail.UNREGISTER_COMMAND("UnlockCNC");
        }

        bool RefreshMail(int i)
        {
            Debug.Log($"Refresh mail {i}.");
            mMailWindow.RefreshMail();

            return true;
        }

        /// <summary>
        /// The first entry with a matching ArgumentValue wins. The method returns true even when no
        /// tab matches.
        /// </summary>
        bool JumpToTab(int i)
        {
            foreach(JumpToTabContainer c in BrowserTabs)
            {
                if (c.ArgumentValue == i)
                {
                    Debug.Log($"Jump to tab {c}.");
                    mBrowser.GoTo(c.mTab);
                    return true;
                }
            }
            Debug.LogError($"Can't jump to tab id: {i}. Set it up in WorkshopMailCommands!");
            return true;
        }

        bool JumpToQuest(int i)
        {
            // The argument is only logged, and the current jobs list always opens.
            Debug.Log($"Jump to quest {i}. Always jumps to current, history not implemented.");
            mQuestUI.OpenCurrentJobs();
            return true;
        }

        bool JumpToAvailableQuest(int i)
        {
            Debug.Log($"Jump to available quests");
            mQuestUI.OpenAvailableJobs();
            return true;
        }

        bool PayRent(int i)
        {
            Debug.Log($"Paying for utilities and taxes ${i}.");
            // The argument is taken away from Money as given, with no check against the current
            // balance.
            Player.INSTANCE.Money -= i;
            return true;
        }

        bool PayShakedown(int i)
        {
            Debug.Log($"Paying off mafia ${i}.");
            Player.INSTANCE.Money -= i;

            return true;
        }
    }
}
