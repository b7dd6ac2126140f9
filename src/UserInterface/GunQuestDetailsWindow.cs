/*
 * Shows a gun's quest: title, refreshed description, a list of phase entries from a TextDisplay
 * pool, and either the quest-gun or owned-gun buttons. ShowGunQuests picks the first-selected
 * button, opens the window and rebinds the three action buttons to this quest. It then lists the
 * phases, sizes the list view for at most six entries and starts the window-size coroutine. Each
 * button action hands off to the shipping table.
 */
using System.Collections.Generic;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Workspaces;

namespace UserInterface
{
    public class GunQuestDetailsWindow : WindowWithAutomaticLayout
    {
        [SerializeField]
        private TextMeshProUGUI questTitle = null;

        [SerializeField]
        private TextMeshProUGUI questDescription = null;

        [SerializeField]
        private GameObject gunQuestDisplay = null;

        [SerializeField]
        private GameObject buttonsQuestGun = null;

        [SerializeField]
        private GameObject buttonsOwnedGun = null;

        [SerializeField]
        private Button btnStartQuest = null;

        [SerializeField]
        private Button btnTakeGun = null;

        [SerializeField]
        private Button btnStoreGun = null;
        [SerializeField]
        private SetSelectableSelected setSelectable = null;

        [SerializeField]
        private RectTransform gunQuestDisplaysParent = null;

        [SerializeField]
        private RectTransform questsView = null;

        [SerializeField]
        private VerticalLayoutGroup questsContainerLayout = null;

        private ComponentPool<TextDisplay> gunQuestDisplayPool = null;
        private List<TextDisplay> displays = new List<TextDisplay>();
        /// <summary>
        /// Caps only the view height; entries beyond six are still created and listed.
        /// </summary>
        private int maxQuestsToDisplay = 6;

        public void ShowGunQuests(Gun gun)
        {
            if (gunQuestDisplayPool == null)
            {
                gunQuestDisplayPool = new ComponentPool<TextDisplay>(gunQuestDisplay);
            }
            Quest quest = gun.mQuest;
            // Owned guns start focus on the take button, quest guns on the start button.
            setSelectable.firstSelected = quest.IsOwnedGun ? btnTakeGun : btnStartQuest;
            OpenWindow(true);
            // Refreshes the description before it is read into questDescription below.
            quest.UpdateQuestDescription();

            gunQuestDisplayPool.SetPooledActive(false);

            questTitle.text = quest.Title;
            questDescription.text = quest.Description;

            SetButton(btnStartQuest, StartQuest, quest);
            SetButton(btnTakeGun, TakeGun, quest);
            SetButton(btnStoreGun, StoreGun, quest);

            ShowQuests(quest);

            StartCoroutine(RecalculateWindowSize());
        }

        private void SetButton(UnityEngine.UI.Button btn, System.Action<Quest> onClick, Quest quest)
        {
            // The window is reused for other guns, so old listeners are dropped; the lambda binds
            // this call's quest.
            btn.onClick.RemoveAllListeners();
            btn.onClick.AddListener(() => onClick(quest));
        }

        private void ShowQuests(Quest quest)
        {
            // Only entries created for this quest are measured; the pooled objects were already
            // turned off in ShowGunQuests.
            displays.Clear();
            // A working owned gun lists a fixed set of six phases; any other gun lists only the
            // phases whose status is Required, in the order GetProgress returns them.
            if (quest.IsOwnedGun && quest.mGun.IsFunctional)
            {
                SetDisplay(quest.PhaseButtonName(Phase.Configuration, true));
                SetDisplay(quest.PhaseButtonName(Phase.Customization, true));
                SetDisplay(quest.PhaseButtonName(Phase.CustomPainting, true));
                SetDisplay(quest.PhaseButtonName(Phase.TestOperation, true));
                SetDisplay(quest.PhaseButtonName(Phase.CarryField, true));
                SetDisplay(quest.PhaseButtonName(Phase.Carryback, true));
            }
            else
            {
                foreach (KeyValuePair<Phase, PhaseStatus> progression in quest.GetProgress())
                {
                    if (progression.Value == PhaseStatus.Required)
                    {
                        SetDisplay(quest.PhaseButtonName(progression.Key, quest.IsOwnedGun));
                    }
                }
            }

            // Exactly one button group is visible, chosen by ownership.
            buttonsQuestGun.SetActive(!quest.IsOwnedGun);
            buttonsOwnedGun.SetActive(quest.IsOwnedGun);

            UpdateTasksView(displays.Count);
        }

        private void SetDisplay(string displayText)
        {
            TextDisplay display = gunQuestDisplayPool.GetObj(gunQuestDisplaysParent);
            displays.Add(display);
            display.SetDisplay(displayText);
        }

        /// <summary>
        /// Height is spacing times (n - 1) plus top and bottom padding plus the first n entry
        /// heights, with n capped at six. Example: 8 entries, spacing 4, padding 10 and 10, each 40
        /// high, give n = 6 and 4*5 + 20 + 240 = 280. With no entries n is 0, so the result is the
        /// padding minus one spacing.
        /// </summary>
        private void UpdateTasksView(int questsToShow)
        {
            int questsToDisplay = Mathf.Min(questsToShow, maxQuestsToDisplay);

            float verticalSize = questsContainerLayout.spacing * (questsToDisplay - 1) + questsContainerLayout.padding.top + questsContainerLayout.padding.bottom;

            for (int i = 0; i < questsToDisplay; i++)
            {
                verticalSize += displays[i].DisplayRect.sizeDelta.y;
            }

            Vector2 viewSize = questsView.sizeDelta;
            viewSize.y = verticalSize;
            questsView.sizeDelta = viewSize;
        }

        private string PhaseQuestName(Phase phase, bool isGunOwned)
        {
            string phaseName = "";
            switch (phase)
            {
                case Phase.Configuration:
                    phaseName = "PhaseData/GUN_MANAGER_BUTTON_PHASE_CONFIGURATION_TITLE";
                    break;
                case Phase.TestOperation:
                    phaseName = "PhaseData/GUN_MANAGER_BUTTON_PHASE_TEST_TITLE";
                    break;
                case Phase.Disassembly:
                    phaseName = "PhaseData/GUN_MANAGER_BUTTON_PHASE_REPAIR_TITLE";
                    break;
                case Phase.Customization:
                    phaseName = "PhaseData/GUN_MANAGER_BUTTON_PHASE_CUSTOMIZE_TITLE";
                    break;
                case Phase.CustomPainting:
                    phaseName = "PhaseData/GUN_MANAGER_BUTTON_PHASE_PAINT_TITLE";
                    break;
                case Phase.CarryField:
                    phaseName = "PhaseData/GUN_MANAGER_BUTTON_PHASE_TAKE_TO_FIELD_TITLE";
                    break;
                case Phase.Carryback:
                    if (isGunOwned)
                    {
                        phaseName = "PhaseData/GUN_MANAGER_BUTTON_PHASE_SALE_TITLE";
                    }
                    else
                    {
                        phaseName = "PhaseData/GUN_MANAGER_BUTTON_PHASE_SEND_TO_CLIENT_TITLE";
                    }
                    break;
                default:
                    break;
            }

            return LocalizationManager.GetTranslation(phaseName);
        }

        /// <summary>
        /// Starting a quest and taking an owned gun make the same shipping-table call; the quest
        /// parameter only matches the Action&lt;Quest&gt; signature.
        /// </summary>
        void StartQuest(Quest quest)
        {
            ShippingTable.INSTANCE.GetGunFromTable();
        }

        /// <summary>
        /// Only storing passes the quest on to the shipping table.
        /// </summary>
        void StoreGun(Quest quest)
        {
            ShippingTable.INSTANCE.StoreGun(quest);
        }

        void TakeGun(Quest quest)
        {
            ShippingTable.INSTANCE.GetGunFromTable();
        }
    }
}
