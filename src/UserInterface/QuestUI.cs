/*
 * Drives the in-game browser's job pages: the available-jobs list with skill and gun filters, the
 * current jobs list with per-quest actions, and the paged history of finished quests. Available
 * jobs are read from Internetz. They are rebuilt on enable, on filter changes, and when Internetz
 * raises its new-quest or quest-taken events. The current and finished lists are built the same
 * way: the vertical layout sizes child heights while the list is hidden and the canvas is
 * force-updated. Height control is then switched off and each row finishes its own display.
 * History pages are picked through the QuestsHistoryPagging components, which call back into
 * SelectPage.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Helpers;
using I2.Loc;
using Shooting;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Workspaces;

namespace UserInterface
{
    public class QuestUI : MonoBehaviour
    {
        private Internetz mInternet;

        public Browser mBrowser;
        public Tab servicesTab;
        public Color ColSkillIHave = Color.green;
        public Color ColSkillIDontHave = Color.red;
        public GameObject QuestListingPrefab;
        public GameObject SkillPrefab;
        public RectTransform QuestListingParent;
        public RectTransform currentQuestsParent;
        public RectTransform finishedQuestsParent;
        public RectTransform ContentParent;
        public float ContentMinH = 1200f, ContentBaseH = 100.0f, ContentPerQuestH = 525f;
        private ComponentPool<QuestListing> poolListings;
        private ComponentPool<SkillContainer> poolSkills;
        private ComponentPool<QuestCurrentUI> poolCurrentQuests;
        private ComponentPool<QuestFinishedUI> poolFinishedQuests;

        public Tab CurrentJobs;
        public Tab browseJobs;
        public Tab history;
        public SkillDescriptionWindow skillDescriptionWindow;
        
        public GameObject NoCurrentJobs;
        public GameObject noAvailableJobs;
        public GameObject noJobsFound;
        
        /// <summary>
        /// Prefab for current-quest rows. Its pool is created on the first OpenCurrentJobs.
        /// </summary>
        public GameObject DEV_CurrentQuestPlaceholder;
        public GameObject finishedQuestPrefab;
        
        /// <summary>
        /// Canvas groups whose alpha is set to zero while rows are laid out and restored
        /// afterwards.
        /// </summary>
        public CanvasGroup currentQuestsVisibility;
        public CanvasGroup finishedQuestsVisibility;
        /// <summary>
        /// Every pager in this list is configured with the same counts and the same page callback.
        /// </summary>
        public List<QuestsHistoryPagging> historyPagging;
        
        /// <summary>
        /// Layout of whichever list is being built. It is set by OpenCurrentJobs or
        /// OpenFinishedJobs and read by DisableLayout, so one of those must run first.
        /// </summary>
        private VerticalLayoutGroup contentVerticalLayout;
        /// <summary>
        /// Finished quests per history page. It is also passed to the pagers so their page count
        /// matches.
        /// </summary>
        private int maxDisplaysInHistoryPage = 20;
        private int currentHistoryPage;
        /// <summary>
        /// Rows built in the latest current or finished render, in display order, for use by
        /// DisableLayout.
        /// </summary>
        private List<QuestListingDisplay> questDisplays = new List<QuestListingDisplay>();
        /// <summary>
        /// Skills the available list is filtered by. While this list is non-empty, each quest must
        /// pass quest.HasSelectedSkill for it.
        /// </summary>
        private List<Quest.Skill> skillsToFilter = new List<Quest.Skill>();
        /// <summary>
        /// Gun template matched by GunID. Null means no gun filter.
        /// </summary>
        private TemplGun filterByGunName = null;

        private void Awake()
        {
            // Missing references are logged rather than thrown, and Awake still goes on to build
            // the pools.
            if (QuestListingPrefab == null ||
                QuestListingParent == null ||
                ContentParent == null ||
                CurrentJobs == null ||
                NoCurrentJobs == null ||
                mBrowser == null)
            {
                Debug.LogError(this + " doesn't have dependencies!");
            }
            
            this.poolListings = new ComponentPool<QuestListing>(this.QuestListingPrefab);
            this.poolSkills = new ComponentPool<SkillContainer>(this.SkillPrefab);
            this.poolFinishedQuests = new ComponentPool<QuestFinishedUI>(this.finishedQuestPrefab);
            // The singleton is read once here. Start and every refresh use this cached reference.
            this.mInternet = Internetz.INSTANCE;
        }
        
        private void Start()
        {
            // A new quest or a taken quest sends the browser to the available jobs tab and
            // rebuilds the list.
            this.mInternet.OnNewQuestAvailable.AddListener(q => OpenAvailableJobs());
            this.mInternet.OnQuestTaken.AddListener(q => OpenAvailableJobs());
        }

        private void OnEnable()
        {
            // Rebuilds on each enable so the list reflects quests that changed while it was
            // hidden.
            RefreshAvailableJobs();
        }

        /// <summary>
        /// Called by each skill toggle. It adds the skill if absent or removes it if present, then
        /// rebuilds, so a repeated call undoes the previous one.
        /// </summary>
        public void UserSetFilterBySkill(Quest.Skill skill)
        {
            Debug.Log($"Sort quests by skill: {skill}.");

            if (skillsToFilter.Contains(skill))
            {
                skillsToFilter.Remove(skill);
            }
            else
            {
                skillsToFilter.Add(skill);
            }

            RefreshAvailableJobs();
        }

        public void UserClearFilterBySkill()
        {
            Debug.Log("Quests clear filter by group.");

            skillsToFilter.Clear();
            RefreshAvailableJobs();
        }

        public void UserSetFilterByGunName(TemplGun templ)
        {
            Debug.Log("Quests sort by gun name: " + templ.GunName + ".");
            
            // Replaces any previous gun filter and keeps the skill filter.
            filterByGunName = templ;
            RefreshAvailableJobs();
        }

        public void UserClearFilterByGunName()
        {
            Debug.Log("Quests clear filter by gun name.");

            filterByGunName = null;
            RefreshAvailableJobs();
        }

        public void OpenAvailableJobs()
        {
            this.mBrowser.GoTo(browseJobs);

            // Navigation happens first. An inactive object returns here with its filters
            // untouched; otherwise the skill filter is cleared, the gun filter is kept, and the
            // list is rebuilt.
            if (!gameObject.activeInHierarchy)
            {
                return;
            }

            skillsToFilter.Clear();

            RefreshAvailableJobs();
        }

        private void RefreshAvailableJobs()
        {
            // Sets the pooled listings inactive before the list is rebuilt from scratch.
            this.poolListings.SetPooledActive(false);

            bool hasSkills = true;

            List<QuestListing> allTheListings = new List<QuestListing>();

            for (int i = 0; i < this.mInternet.AvailableQuests.Count; i++)
            {
                Quest quest = this.mInternet.AvailableQuests[i];

                // Null entries are skipped, but they still count in AvailableQuests.Count, which
                // is used for the empty-state messages below.
                if (quest == null)
                {
                    continue;
                }
                
                if (filterByGunName != null && quest.GunID != filterByGunName.GunID)
                {
                    continue;
                }
                
                List<SkillData> resultSkillsData = new List<SkillData>();
                
                // While any skill is selected, quests that HasSelectedSkill rejects are dropped
                // before a listing is taken from the pool.
                if (skillsToFilter.Count > 0 && !quest.HasSelectedSkill(skillsToFilter))
                {
                    continue;
                }

                // Reset for each quest. It becomes false if any required skill is missing from the
                // player's skills, which disables that quest's accept button.
                hasSkills = true;
                
                for (int ii = 0; ii < quest.RequiredSkills.Count; ii++)
                {
                    if (!Player.INSTANCE.Skills.Contains(quest.RequiredSkills[ii]))
                    {
                        hasSkills = false;
                    }
                    
                    // A skill with no entry in SkillsData is still checked for ownership but gets
                    // no icon.
                    if (SkillsData.GET_SKILL_DATA(quest.RequiredSkills[ii], out SkillData skillData))
                    {
                        resultSkillsData.Add(skillData);
                    }
                }
             
                QuestListing newQuestListing = this.poolListings.GetObj(this.QuestListingParent);
                
                allTheListings.Add(newQuestListing);

                // The lambda captures this iteration's quest, so each accept button takes its own
                // quest.
                newQuestListing.Setup(quest, resultSkillsData, () =>
                {
                    UserTriesTakingQuest(quest);
                }, ShowSkillDescription, HideSkillDescription, hasSkills, (i + 1 < allTheListings.Count));
            }

            // "No jobs found" means quests exist but the filters removed all of them, while "no
            // available jobs" means the list itself is empty. For example, 3 quests with filters
            // matching none show only the first message.
            noJobsFound.SetActive(mInternet.AvailableQuests.Count > 0 && allTheListings.Count == 0);
            noAvailableJobs.SetActive(mInternet.AvailableQuests.Count == 0);

            // Forces the canvas layout to rebuild now, before the address and tooltip are
            // refreshed.
            Canvas.ForceUpdateCanvases();
            
            RefreshAddress();
            // Hides any tooltip left over from a listing that was just rebuilt.
            HideSkillDescription();
        }

        private void RefreshAddress()
        {
            // The search suffix is built only while a filter is active. With no filter,
            // servicesTab.Extra and the address are left as they were.
            if (filterByGunName != null || skillsToFilter.Count > 0)
            {
                // With gun filter G and skills X and Y, this produces /search&name='G'&s='X'&'Y'.
                StringBuilder sb = new StringBuilder("/search");

                if (filterByGunName != null)
                {
                    sb.Append("&name='" + filterByGunName.GunID + "'");
                }

                if (skillsToFilter.Count > 0)
                {
                    sb.Append("&s=");
                    for (int i = 0; i < skillsToFilter.Count; i++)
                    {
                        sb.Append($"'{skillsToFilter[i]}'");
                        // The & separator goes only between skills, not after the last one.
                        if (i < skillsToFilter.Count - 1)
                        {
                            sb.Append("&");
                        }
                    }
                }

                servicesTab.Extra = sb.ToString();
                mBrowser.RefreshAddress();
            }
        }

        private void ShowSkillDescription(string description, Vector3 position)
        {
            skillDescriptionWindow.SetDescription(description, position);
        }

        private void HideSkillDescription()
        {
            skillDescriptionWindow.gameObject.SetActive(false);
        }
        
        public void UserTriesTakingQuest(Quest q)
        {
            // Confirmation is asked only when CaseShipping reports room for another quest;
            // otherwise the too-many-quests message is shown.
            if (CaseShipping.INSTANCE.IsPlaceFreeForAnotherQuest)
            {
                LocalizeConfig localize = new LocalizeConfig("UI_PC/L_PC_GUNSMITH_CONFIRM_QUEST");
                // The QUEST parameter fills the localized prompt with the quest title.
                localize.localizationParams.Add(new LocalizationParamsManager.ParamValue()
                {
                    Name = "QUEST", Value = q.Title
                });
                
                // Accepting hands the quest to Internetz and switches to current jobs. Declining
                // only logs.
                ManageEvents.ShowPCConfirmWindow.Invoke(localize, () =>
                    {
                        Debug.Log("User took quest " + q);
                        mInternet.PlayerTookQuest(q);
                        OpenCurrentJobs();
                    },
                    () => { Debug.Log("User denies quest " + q); });
            }
            else
            {
                ManageEvents.ShowPCInformationWindow.Invoke(new LocalizeConfig("UI_PC/L_PC_GUNSMITH_CONFIRM_TO_MUCH_QUESTS"), null);
            }
        }

        public void OpenCurrentJobs()
        {
            this.mBrowser.GoTo(CurrentJobs);

            // Shows active quests except those for owned guns.
            List<Quest> questsToShow = new List<Quest>();
            for (int i = 0; i < Quest.ACTIVE_QUESTS.Count; i++)
            {
                if (!Quest.ACTIVE_QUESTS[i].IsOwnedGun)
                {
                    questsToShow.Add(Quest.ACTIVE_QUESTS[i]);
                }
            }

            NoCurrentJobs.SetActive(questsToShow.Count == 0);

            if (poolCurrentQuests == null)
            {
                poolCurrentQuests = new ComponentPool<QuestCurrentUI>(DEV_CurrentQuestPlaceholder);
            }
                
            poolCurrentQuests.SetPooledActive(false);

            // The layout is set to control child heights so the rows get sized in
            // ShowQuestListings' forced update. DisableLayout then turns this off.
            contentVerticalLayout = currentQuestsParent.GetComponent<VerticalLayoutGroup>();
            contentVerticalLayout.childControlHeight = true;

            ShowQuestListings(questsToShow, currentQuestsVisibility);
        }

        /// <summary>
        /// Takes rows from poolCurrentQuests under currentQuestsParent whatever list is passed, so
        /// it serves the current jobs view. Only the alpha target comes from the argument.
        /// </summary>
        private void ShowQuestListings(List<Quest> quests, CanvasGroup visibility)
        {
            visibility.alpha = 0f;
            questDisplays.Clear();
            
            for (int i = 0; i < quests.Count; i++)
            {
                var activeQuestObj = this.poolCurrentQuests.GetObj(this.currentQuestsParent);
                
                questDisplays.Add(activeQuestObj);
                
                // The index Count-1-i walks the list backwards. With three quests, the rows show
                // the last, then the middle, then the first.
                activeQuestObj.Setup(
                    quests[quests.Count - 1 - i],
                    this.UserTriesSendingQuest,
                    this.UserTriesPauseQuest,
                    this.UserTriesRestoreQuest,
                    this.UserTriesCancelQuest);
            }

            // The layout must be computed before DisableLayout freezes it. Alpha stays 0 meanwhile
            // so the reflow is not seen.
            Canvas.ForceUpdateCanvases();
            DisableLayout();

            visibility.alpha = 1f;
        }

        public void OpenFinishedJobs()
        {
            this.mBrowser.GoTo(history);

            contentVerticalLayout = finishedQuestsParent.GetComponent<VerticalLayoutGroup>();
            
            // Resets to the first page and configures every pager with the finished-quest count.
            currentHistoryPage = 0;
            for (int i = 0; i < historyPagging.Count; i++)
            {
                historyPagging[i].SetPagging(Quest.FINISHED_QUESTS.Count, maxDisplaysInHistoryPage, SelectPage);
            }

            // Pagers call back only when paging is shown, which means more than 20 finished
            // quests. This call renders page 0 in every case.
            SelectPage(0);
        }

        /// <summary>
        /// Receives page selections from the pagers as zero-based indexes.
        /// </summary>
        private void SelectPage(int buttonIndex)
        {
            currentHistoryPage = buttonIndex;

            ShowFinishedListings(Quest.FINISHED_QUESTS, finishedQuestsVisibility);
        }

        private void ShowFinishedListings(List<Quest> quests, CanvasGroup visibility)
        {
            visibility.alpha = 0f;
            contentVerticalLayout.childControlHeight = true;
            
            poolFinishedQuests.SetPooledActive(false);
            questDisplays.Clear();

            // For example, with 45 finished quests on page 2, first is 40; 45-40=5 is not over 20,
            // so last is 45 and rows 40 to 44 show. Page 0 shows rows 0 to 19.
            int firstQuestToShow = currentHistoryPage * maxDisplaysInHistoryPage;
            int lastQuestToShow = ((quests.Count - firstQuestToShow) > maxDisplaysInHistoryPage) ? firstQuestToShow + maxDisplaysInHistoryPage : quests.Count;
                
            for (int i = firstQuestToShow; i < lastQuestToShow; i++)
            {
                var activeQuestObj = this.poolFinishedQuests.GetObj(this.finishedQuestsParent);
                
                questDisplays.Add(activeQuestObj);
                
                activeQuestObj.Setup(quests[i]);
            }

            Canvas.ForceUpdateCanvases();

            DisableLayout();
            
            visibility.alpha = 1f;
        }

        /// <summary>
        /// Hands height control back to the rows and lets each one finish its display. Only the
        /// first row gets true.
        /// </summary>
        private void DisableLayout()
        {
            contentVerticalLayout.childControlHeight = false;
            for (int i = 0; i < questDisplays.Count; i++)
            {
                questDisplays[i].FinishSettingDisplay(i == 0);
            }
        }

        private void UserTriesSendingQuest(Quest quest)
        {
            // Finishing is allowed only in the Ending phase, after which the browser goes home and
            // clears.
            if (quest.CurrentPhase == Phase.Ending)
            {
                Quest.FINISH_QUEST(quest);
                Player.INSTANCE.UpdateProgressionLetterNotification();
                mBrowser.HomeAndClear();
            }
            else
            {
                ManageEvents.ShowPCInformationWindow.Invoke(new LocalizeConfig("UI_PC/L_QUEST_NOT_FINISHED"), null);
            }
        }

        /// <summary>
        /// Used after a cancel: it shows current jobs if any active quest remains, and the
        /// available list otherwise.
        /// </summary>
        private void UpdateAfterQuestRemoved()
        {
            if (Quest.ACTIVE_QUESTS.Count > 0)
            {
                OpenCurrentJobs();
            }
            else
            {
                OpenAvailableJobs();
            }
        }

        /// <summary>
        /// The information window takes no callback, so the pause is applied at once and the list
        /// is rebuilt.
        /// </summary>
        private void UserTriesPauseQuest(Quest quest)
        {
            ManageEvents.ShowPCInformationWindow.Invoke(new LocalizeConfig("UI_PC/L_PC_CONFIRM_PAUSE"), null);
            
            Quest.PAUSE_QUEST(quest);
            
            OpenCurrentJobs();
        }

        private void UserTriesRestoreQuest(Quest quest)
        {
            // Refuses while another quest is current, and refuses a CarryField quest when the
            // pickup storage has no place for a gun. Otherwise it restores the quest and rebuilds
            // the list.
            if (Quest.CURRENT_QUEST != null)
            {
                ManageEvents.ShowPCInformationWindow.Invoke(new LocalizeConfig("UI_PC/L_PC_WARNING_RESTORE"), null);
            }
            else if (quest.CurrentPhase == Phase.CarryField && !PickupStorage.INSTANCE.IsPlaceForGun)
            {
                ManageEvents.ShowPCInformationWindow.Invoke(new LocalizeConfig("UI_PC/L_PC_WARNING_NO_PLACE_IN_TRUCK"), null);
            }
            else
            {
                Quest.RESTORE_QUEST(quest);
                OpenCurrentJobs();
            }
        }

        private void UserTriesCancelQuest(Quest quest)
        {
            // Cancelling happens only through the confirm callback. Declining does nothing.
            ManageEvents.ShowPCConfirmWindow.Invoke(new LocalizeConfig("UI_PC/L_PC_CONFIRM_CANCEL"), () => CancelQuest(quest), null);
        }

        private void CancelQuest(Quest quest)
        {
            Quest.CANCEL_QUEST(quest);
            
            UpdateAfterQuestRemoved();
        }
    }
}
