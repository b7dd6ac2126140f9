/*
 * Builds a row for an active quest with send, pause, restore and cancel buttons. Setup binds each
 * button to the caller's action for this quest and shows only the buttons the quest's state
 * allows. It then passes the reward, prefixed with "$", to the shared display setup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace UserInterface
{
    internal class QuestCurrentUI : QuestListingDisplay
    {
        public Button btnSend;
        public Button btnPause;
        public Button btnRestore;
        public Button btnCancel;

        public void Setup
            (Quest quest, Action<Quest> sendQuest, Action<Quest> pauseQuest, Action<Quest> restoreQuest, Action<Quest> cancelQuest)
        {
            SetQuestButton(btnSend, quest, sendQuest);
            SetQuestButton(btnPause, quest, pauseQuest);
            SetQuestButton(btnRestore, quest, restoreQuest);
            SetQuestButton(btnCancel, quest, cancelQuest);

            UpdateQuestButtons(quest);
            Setup(quest, $"${quest.Reward}", false);
        }

        private void SetQuestButton(Button btn, Quest quest, Action<Quest> questAction)
        {
            // Pooled rows are set up again for other quests, so the old listeners are cleared to
            // keep one action per click.
            btn.onClick.RemoveAllListeners();
            btn.onClick.AddListener(() => questAction(quest));
        }

        /// <summary>
        /// Send appears only in the Ending phase. Pause, restore and cancel appear only for Normal
        /// quests before Ending: pause and restore split on IsPaused, and cancel is hidden for
        /// owned-gun quests.
        /// </summary>
        private void UpdateQuestButtons(Quest quest)
        {
            btnSend.gameObject.SetActive(quest.CurrentPhase == Phase.Ending);
            btnPause.gameObject.SetActive(quest.mQuestID == Quests.QuestID.Normal && !quest.IsPaused && quest.CurrentPhase != Phase.Ending);
            btnRestore.gameObject.SetActive(quest.mQuestID == Quests.QuestID.Normal && quest.IsPaused && quest.CurrentPhase != Phase.Ending);
            btnCancel.gameObject.SetActive(quest.mQuestID == Quests.QuestID.Normal && (!quest.IsOwnedGun) && quest.CurrentPhase != Phase.Ending);
        }
    }
}
