/*
 * Routes game events to the in-game windows. Awake subscribes handlers and window methods to the
 * ManageEvents events, and OnDestroy removes the same set. Most show handlers first call
 * DisableAllWindows, sometimes keeping the quest instructions window, and then fill one or two
 * windows with the event's data. Some events skip this class and go straight to a window's own
 * method. The fields visibility, helpIgnoreVisibility and helpVisible are state shared by
 * ShowHelp, EnableUiVisibility and ShowSavingIndicator, which together decide whether the whole
 * interface or only the help window is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using Workspaces;

namespace UserInterface
{
    /// <summary>
    /// Class containing all in game windows. Handles messages from ManageEvents
    /// </summary>
    public class GameUI : MonoBehaviour
    {
        //begin of the quest
        [SerializeField] private GunStatisticsWindow gunStatisticsWindow;
        [SerializeField] private GunQuestDetailsWindow gunQuestsDetailsWindow;

        //quest notifications
        [SerializeField] private QuestInstructionsWindow questInstructionsWindow;

        //shows object details in workplaces
        [SerializeField] private PartsSummaryWindow partsSummaryWindow;
        [SerializeField] private PartDetailsStateWindow partDetailsStateWindow;
        [SerializeField] private ConfirmWindow confirmWindow;
        [SerializeField] private WorkspaceDescriptionWindow workspaceDescription;
        [SerializeField] private PartsSelectionWindow partsSelectionWindow;
        [SerializeField] private QuestNotification questNotification;
        [SerializeField] private HintWindow hintWindow;

        //customize window
        [SerializeField] private PartReplaceWindow partReplaceWindow;
        [SerializeField] private GunConfigurationWindow gunConfigurationWindow;
        [SerializeField] private AttachmentDetailsWindow attachmentDetailsWindow;

        //test window
        [SerializeField] private GunTestingConditionsWindow gunTestingConditionsWindow;
        [SerializeField] private PaintingWindow paintingWindow;
        [SerializeField] private EndQuestWindow endQuestWindow;
        [SerializeField] private GameNavigationWindow gameNavigation;
        [SerializeField] private HelpWindow helpWindow;
        [SerializeField] private CursorHintsDisplay cursorHintsDisplay;
        [SerializeField] private NewItemNotificationWindow newItemNotificationWindow;
        [SerializeField] private GunInfoWindow gunInfoWindow;
        [SerializeField] private TrunkGunSelectorWindow trunkGunSelectorWindow;
        [SerializeField] private SafeGunSelectorWindow safeGunSelectorWindow;
        [SerializeField] private LocationSelectionWindow locationSelectionWindow;
        [SerializeField] private MachineWindow machineWindow;
        [SerializeField] private WorkspaceFinishingButtons workspaceButtons;
        /// <summary>
        /// CanvasGroup whose alpha and raycast blocking EnableUiVisibility switches to show or hide
        /// the whole interface at once.
        /// </summary>
        [SerializeField] private CanvasGroup visibility;
        [SerializeField] private SavingIndicator savingIndicator;
        [SerializeField] private WorkspaceSettingsWindow workspaceSettings;
        [SerializeField] private NewSkillWindow newSkillWindow;
        [SerializeField] private TutorialWindow tutorialWindow;
        [SerializeField] private RadioWindow radioWindow;

        /// <summary>
        /// The help window's own CanvasGroup, cached in Awake. EnableUiVisibility sets its
        /// ignoreParentGroups so help can stay visible while visibility hides everything else.
        /// </summary>
        private CanvasGroup helpIgnoreVisibility;
        /// <summary>
        /// Toggled by every ShowHelp call that is not blocked by the tutorial. EnableUiVisibility
        /// clears it once the help window is found inactive.
        /// </summary>
        private bool helpVisible;

        /// <summary>
        /// Subscribes here and unsubscribes in OnDestroy, so listeners live exactly as long as this
        /// component. Player.INSTANCE must already exist when this runs.
        /// </summary>
        private void Awake()
        {
            Player.INSTANCE.SetEscMenuType(MenuType.workshopESC);
            // Closes every window before any event can arrive, so the scene starts with no window
            // left open from the editor.
            DisableAllWindows();
            ManageEvents.QuestAcceptedEvent.AddListener(ShowStartQuestWindow);
            ManageEvents.ShowTableQuests.AddListener(ShowTableQuestsWindow);
            // Window methods are subscribed directly, so these events reach the window without any
            // DisableAllWindows call from this class.
            ManageEvents.ShowConfirmWindowEvent.AddListener(confirmWindow.ShowConfirmMessage);
            ManageEvents.ShowInformationWindowEvent.AddListener(confirmWindow.ShowInformationMessage);
            ManageEvents.OnUserLeftTable.AddListener(UserLeftTable);
            ManageEvents.ShowTableDescription.AddListener(workspaceDescription.ShowWorkspaceDescription);
            ManageEvents.ShowMachineDescription.AddListener(workspaceDescription.ShowMachineDescription);
            ManageEvents.PartActionFinished.AddListener(questInstructionsWindow.CrossOutTask);
            // Three different events all end in CrossOutTask, so finishing a part action,
            // finishing a quest task or an explicit cross-out request look the same to the
            // instructions window.
            ManageEvents.FinishQuestTask.AddListener(questInstructionsWindow.CrossOutTask);
            ManageEvents.CrossOutTask.AddListener(questInstructionsWindow.CrossOutTask);
            ManageEvents.ShowPartsSummary.AddListener(partsSummaryWindow.ShowPartsSummary);
            ManageEvents.ShowSellParts.AddListener(ShowSellPartsWindow);
            ManageEvents.ShowPartDetails.AddListener(partDetailsStateWindow.ShowPartWindow);
            ManageEvents.HidePartDetails.AddListener(OnHidePartDetails);
            ManageEvents.ShowPartsSelection.AddListener(partsSelectionWindow.ShowPartsSelection);
            ManageEvents.ShowQuestNotification.AddListener(ShowQuestNotification);
            ManageEvents.ShowPartReplaceWindow.AddListener(partReplaceWindow.ShowParts);
            ManageEvents.ShowGunConfigurationManager.AddListener(ShowConfigurationManager);
            ManageEvents.ShowCustomizationWindows.AddListener(ShowCustomizationWindows);
            ManageEvents.ShowAttachmentWindow.AddListener(ShowAttachmentWindow);
            ManageEvents.ShowTestingWindow.AddListener(ShowGunTesting);
            ManageEvents.UpdateTestingWindow.AddListener(UpdateGunTesting);
            ManageEvents.GameReadyEvent.AddListener(SetTaskForCurrentQuest);
            ManageEvents.ShowCurrentQuestTasksWindow.AddListener(questInstructionsWindow.ShowCurrentQuestTasksWindow);
            ManageEvents.ShowQuestTaskInWorkspace.AddListener(ShowTaskQuest);
            ManageEvents.ShowQuestTasksInWorkspace.AddListener(ShowTasksQuest);
            ManageEvents.ShowQuestTaskWithSubTasksInWorkspaceWindow.AddListener(
                questInstructionsWindow.ShowQuestTaskWithSubTasksInWorkspaceWindow);
            ManageEvents.ShowQuestTaskWithSubTasksInMachineWindow.AddListener(
                questInstructionsWindow.ShowQuestTaskWithSubTasksInMachineWindow);
            ManageEvents.OverrideQuestTasks.AddListener(questInstructionsWindow.OverrideQuestTasks);
            ManageEvents.OverrideQuestTask.AddListener(questInstructionsWindow.OverrideQuestTask);
            ManageEvents.OverrideSpecificQuestTask.AddListener(questInstructionsWindow.OverrideSpecificQuestTask);
            ManageEvents.OverrideSpecificQuestTaskDescription.AddListener(
                questInstructionsWindow.OverrideSpecificQuestTaskDescription);
            ManageEvents.ShowPainting.AddListener(paintingWindow.ShowPaintingWindow);
            ManageEvents.ShowQuestEndWindow.AddListener(ShowEndingQuestWindow);
            // A restored quest is handled like leaving a table: everything closes except the
            // instructions window, which then shows that quest.
            ManageEvents.QuestRestored.AddListener(UserLeftTable);
            ManageEvents.RequestNavigation.AddListener(gameNavigation.RequestNavigation);
            ManageEvents.UpdateGunStats.AddListener(UpdateGunStats);
            ManageEvents.ShowHint.AddListener(hintWindow.ShowHint);
            ManageEvents.HelpRequest.AddListener(ShowHelp);
            ManageEvents.OverrideQuestWindowHeader.AddListener(questInstructionsWindow.SetWindowHeader);
            // OnDisableUI calls the method with no window to keep, so every window closes.
            ManageEvents.DisableUI.AddListener(OnDisableUI);
            ManageEvents.EnableUiVisibility.AddListener(EnableUiVisibility);
            // EnableUiVisibility has two listeners. The second passes only the first flag on, so
            // item notifications follow the interface visibility but ignore the includeIgnore
            // flag.
            ManageEvents.EnableUiVisibility.AddListener(OnEnableUiVisibilityNotifications);
            ManageEvents.OverrideQuestTasksWindow.AddListener(questInstructionsWindow.OverrideQuestTasksWindow);
            ManageEvents.OverrideIgnoreDefaultTask.AddListener(questInstructionsWindow.OverrideIgnoreDefaultTask);
            ManageEvents.AddQuestTask.AddListener(questInstructionsWindow.AddQuestTask);
            ManageEvents.UpdateTaskAdditionalValue.AddListener(questInstructionsWindow.UpdateTaskAdditionalValue);
            ManageEvents.ShowCursorHints.AddListener(cursorHintsDisplay.ShowCursorHints);
            ManageEvents.AddNewItemNotification.AddListener(newItemNotificationWindow.AddNewItemNotification);
            ManageEvents.ShowItemsNotifications.AddListener(newItemNotificationWindow.ShowNotifications);
            ManageEvents.ShowGunDetails.AddListener(ShowGunDetails);
            ManageEvents.ShowGunsInTruck.AddListener(ShowGunsInTruck);
            ManageEvents.ShowGunsInSafe.AddListener(ShowGunsInSafe);
            ManageEvents.ShowLocationsSelection.AddListener(ShowLocationsSelection);
            ManageEvents.SetWorkspaceButtons.AddListener(workspaceButtons.SetButtons);
            ManageEvents.ShowMachineWindow.AddListener(ShowMachineWindow);
            ManageEvents.ShowSavingIndicator.AddListener(ShowSavingIndicator);
            // Setting and showing workspace settings both call the same ShowSettings method.
            ManageEvents.SetWorkspaceSettings.AddListener(workspaceSettings.ShowSettings);
            ManageEvents.ShowWorkspaceSettings.AddListener(workspaceSettings.ShowSettings);
            ManageEvents.ShowNewSkillWindow.AddListener(newSkillWindow.ShowNewSkill);
            ManageEvents.ShowTutorial.AddListener(tutorialWindow.ShowTutorial);
            // EnableUiVisibility writes to this reference without a null check, so the help window
            // object must carry a CanvasGroup.
            helpIgnoreVisibility = helpWindow.GetComponent<CanvasGroup>();
        }

        /// <summary>
        /// Hides only the part details window and leaves every other window as it is.
        /// </summary>
        private void OnHidePartDetails()
        {
            partDetailsStateWindow.gameObject.SetActive(false);
        }

        private void OnDisableUI()
        {
            DisableAllWindows();
        }

        /// <summary>
        /// The second argument is discarded on purpose so that the method matches the two-bool
        /// signature of EnableUiVisibility.
        /// </summary>
        private void OnEnableUiVisibilityNotifications(bool show, bool _)
        {
            newItemNotificationWindow.ShowNotifications(show);
        }

        /// <summary>
        /// Each removal mirrors one subscription in Awake. A handler added there but left out here
        /// would stay on the event after this object is destroyed.
        /// </summary>
        private void OnDestroy()
        {
            ManageEvents.QuestAcceptedEvent.RemoveListener(ShowStartQuestWindow);
            ManageEvents.ShowTableQuests.RemoveListener(ShowTableQuestsWindow);
            ManageEvents.ShowConfirmWindowEvent.RemoveListener(confirmWindow.ShowConfirmMessage);
            ManageEvents.ShowInformationWindowEvent.RemoveListener(confirmWindow.ShowInformationMessage);
            ManageEvents.OnUserLeftTable.RemoveListener(UserLeftTable);
            ManageEvents.ShowTableDescription.RemoveListener(workspaceDescription.ShowWorkspaceDescription);
            ManageEvents.ShowMachineDescription.RemoveListener(workspaceDescription.ShowMachineDescription);
            ManageEvents.PartActionFinished.RemoveListener(questInstructionsWindow.CrossOutTask);
            ManageEvents.FinishQuestTask.RemoveListener(questInstructionsWindow.CrossOutTask);
            ManageEvents.CrossOutTask.RemoveListener(questInstructionsWindow.CrossOutTask);
            ManageEvents.ShowPartsSummary.RemoveListener(partsSummaryWindow.ShowPartsSummary);
            ManageEvents.ShowSellParts.RemoveListener(ShowSellPartsWindow);
            ManageEvents.ShowPartDetails.RemoveListener(partDetailsStateWindow.ShowPartWindow);
            ManageEvents.HidePartDetails.RemoveListener(OnHidePartDetails);
            ManageEvents.ShowPartsSelection.RemoveListener(partsSelectionWindow.ShowPartsSelection);
            ManageEvents.ShowQuestNotification.RemoveListener(ShowQuestNotification);
            ManageEvents.ShowPartReplaceWindow.RemoveListener(partReplaceWindow.ShowParts);
            ManageEvents.ShowGunConfigurationManager.RemoveListener(ShowConfigurationManager);
            ManageEvents.ShowCustomizationWindows.RemoveListener(ShowCustomizationWindows);
            ManageEvents.ShowAttachmentWindow.RemoveListener(ShowAttachmentWindow);
            ManageEvents.ShowTestingWindow.RemoveListener(ShowGunTesting);
            ManageEvents.UpdateTestingWindow.RemoveListener(UpdateGunTesting);
            ManageEvents.GameReadyEvent.RemoveListener(SetTaskForCurrentQuest);
            ManageEvents.ShowCurrentQuestTasksWindow.RemoveListener(questInstructionsWindow.ShowCurrentQuestTasksWindow);
            ManageEvents.ShowQuestTaskInWorkspace.RemoveListener(ShowTaskQuest);
            ManageEvents.ShowQuestTasksInWorkspace.RemoveListener(ShowTasksQuest);
            ManageEvents.ShowQuestTaskWithSubTasksInWorkspaceWindow.RemoveListener(
                questInstructionsWindow.ShowQuestTaskWithSubTasksInWorkspaceWindow);
            ManageEvents.ShowQuestTaskWithSubTasksInMachineWindow.RemoveListener(
                questInstructionsWindow.ShowQuestTaskWithSubTasksInMachineWindow);
            ManageEvents.OverrideQuestTasks.RemoveListener(questInstructionsWindow.OverrideQuestTasks);
            ManageEvents.OverrideQuestTask.RemoveListener(questInstructionsWindow.OverrideQuestTask);
            ManageEvents.OverrideSpecificQuestTask.RemoveListener(questInstructionsWindow.OverrideSpecificQuestTask);
            ManageEvents.OverrideSpecificQuestTaskDescription.RemoveListener(
                questInstructionsWindow.OverrideSpecificQuestTaskDescription);
            ManageEvents.ShowPainting.RemoveListener(paintingWindow.ShowPaintingWindow);
            ManageEvents.ShowQuestEndWindow.RemoveListener(ShowEndingQuestWindow);
            ManageEvents.QuestRestored.RemoveListener(UserLeftTable);
            ManageEvents.RequestNavigation.RemoveListener(gameNavigation.RequestNavigation);
            ManageEvents.UpdateGunStats.RemoveListener(UpdateGunStats);
            ManageEvents.ShowHint.RemoveListener(hintWindow.ShowHint);
            ManageEvents.HelpRequest.RemoveListener(ShowHelp);
            ManageEvents.OverrideQuestWindowHeader.RemoveListener(questInstructionsWindow.SetWindowHeader);
            ManageEvents.DisableUI.RemoveListener(OnDisableUI);
            ManageEvents.EnableUiVisibility.RemoveListener(EnableUiVisibility);
            ManageEvents.EnableUiVisibility.RemoveListener(OnEnableUiVisibilityNotifications);
            ManageEvents.OverrideQuestTasksWindow.RemoveListener(questInstructionsWindow.OverrideQuestTasksWindow);
            ManageEvents.OverrideIgnoreDefaultTask.RemoveListener(questInstructionsWindow.OverrideIgnoreDefaultTask);
            ManageEvents.AddQuestTask.RemoveListener(questInstructionsWindow.AddQuestTask);
            ManageEvents.UpdateTaskAdditionalValue.RemoveListener(questInstructionsWindow.UpdateTaskAdditionalValue);
            ManageEvents.ShowCursorHints.RemoveListener(cursorHintsDisplay.ShowCursorHints);
            ManageEvents.AddNewItemNotification.RemoveListener(newItemNotificationWindow.AddNewItemNotification);
            ManageEvents.ShowItemsNotifications.RemoveListener(newItemNotificationWindow.ShowNotifications);
            ManageEvents.ShowGunDetails.RemoveListener(ShowGunDetails);
            ManageEvents.ShowGunsInTruck.RemoveListener(ShowGunsInTruck);
            ManageEvents.ShowGunsInSafe.RemoveListener(ShowGunsInSafe);
            ManageEvents.ShowLocationsSelection.RemoveListener(ShowLocationsSelection);
            ManageEvents.SetWorkspaceButtons.RemoveListener(workspaceButtons.SetButtons);
            ManageEvents.ShowMachineWindow.RemoveListener(ShowMachineWindow);
            ManageEvents.ShowSavingIndicator.RemoveListener(ShowSavingIndicator);
            ManageEvents.SetWorkspaceSettings.RemoveListener(workspaceSettings.ShowSettings);
            ManageEvents.ShowWorkspaceSettings.RemoveListener(workspaceSettings.ShowSettings);
            ManageEvents.ShowNewSkillWindow.RemoveListener(newSkillWindow.ShowNewSkill);
            ManageEvents.ShowTutorial.RemoveListener(tutorialWindow.ShowTutorial);
        }

        /// <summary>
        /// Runs after Awake. The saving indicator starts hidden, and the instructions window is
        /// first filled with a null quest. SetTaskForCurrentQuest later passes the real quest when
        /// GameReadyEvent fires.
        /// </summary>
        private void Start()
        {
            savingIndicator.gameObject.SetActive(false);
            questInstructionsWindow.ShowCurrentQuestTasksWindow(null);
        }

        /// <summary>
        /// Listener for GameReadyEvent. It reads Quest.CURRENT_QUEST at the moment the event fires.
        /// </summary>
        private void SetTaskForCurrentQuest()
        {
            questInstructionsWindow.ShowCurrentQuestTasksWindow(Quest.CURRENT_QUEST);
        }

        /// <summary>
        /// With windowToStay null every window here closes. With a window's GameObject passed in,
        /// that one window may stay open. Windows that use SetActive stay open only when their
        /// GameObject equals windowToStay. Windows that use DisableIfNeeded get the same object and
        /// decide for themselves. The help, notification, hint display, navigation, saving
        /// indicator, workspace settings and workspace button objects are not touched here, so they
        /// keep their state.
        /// </summary>
        private void DisableAllWindows(GameObject windowToStay = null)
        {
            gunStatisticsWindow.DisableIfNeeded(windowToStay);
            gunQuestsDetailsWindow.DisableIfNeeded(windowToStay);
            questInstructionsWindow.DisableIfNeeded(windowToStay);
            partsSummaryWindow.DisableIfNeeded(windowToStay);
            partDetailsStateWindow.DisableIfNeeded(windowToStay);
            // Comparing the GameObject with windowToStay gives false for null, so these SetActive
            // windows close whenever no window is kept.
            confirmWindow.gameObject.SetActive(confirmWindow.gameObject == windowToStay);
            workspaceDescription.DisableIfNeeded(windowToStay);
            partsSelectionWindow.DisableIfNeeded(windowToStay);
            hintWindow.DisableIfNeeded(windowToStay);
            partReplaceWindow.gameObject.SetActive(partReplaceWindow.gameObject == windowToStay);
            gunConfigurationWindow.DisableIfNeeded(windowToStay);
            attachmentDetailsWindow.DisableIfNeeded(windowToStay);
            gunTestingConditionsWindow.DisableIfNeeded(windowToStay);
            paintingWindow.gameObject.SetActive(paintingWindow.gameObject == windowToStay);
            endQuestWindow.gameObject.SetActive(endQuestWindow.gameObject == windowToStay);
            gunInfoWindow.gameObject.SetActive(gunInfoWindow.gameObject == windowToStay);
            trunkGunSelectorWindow.gameObject.SetActive(trunkGunSelectorWindow.gameObject == windowToStay);
            safeGunSelectorWindow.gameObject.SetActive(safeGunSelectorWindow.gameObject == windowToStay);
            locationSelectionWindow.gameObject.SetActive(locationSelectionWindow.gameObject == windowToStay);
            machineWindow.gameObject.SetActive(machineWindow.gameObject == windowToStay);
            newSkillWindow.gameObject.SetActive(newSkillWindow.gameObject == windowToStay);
            tutorialWindow.gameObject.SetActive(tutorialWindow.gameObject == windowToStay);
            radioWindow.gameObject.SetActive(radioWindow.gameObject == windowToStay);
        }

        /// <summary>
        /// A newly accepted quest starts from a clean screen showing the gun's statistics and its
        /// quest details. The two windows are filled in that order.
        /// </summary>
        private void ShowStartQuestWindow(Gun gun)
        {
            DisableAllWindows();
            gunStatisticsWindow.ShowGunStatistics(gun, true, true);
            gunQuestsDetailsWindow.ShowGunQuests(gun);
        }

        /// <summary>
        /// Keeps only the instructions window open when the player leaves a table or a quest is
        /// restored.
        /// </summary>
        private void UserLeftTable(Quest quest)
        {
            DisableAllWindows(questInstructionsWindow.gameObject);
            // The truth test on quest decides whether the tasks are refreshed. When it fails, the
            // kept window is left with whatever it showed before.
            if (quest) questInstructionsWindow.ShowCurrentQuestTasksWindow(quest);
        }

        /// <summary>
        /// Keeps the instructions window open while the others close, then shows the workspace task
        /// together with its parts list and completion callback.
        /// </summary>
        private void ShowTableQuestsWindow(Workspace workspace, QuestTaskDisplayData taskdata, List<Part> parts,
            Action onComplete)
        {
            DisableAllWindows(questInstructionsWindow.gameObject);
            questInstructionsWindow.ShowQuestTaskInWorkspaceWindow(workspace, taskdata, parts, onComplete);
        }

        /// <summary>
        /// Closes nothing, so the notification appears over whatever is open. The instructions
        /// window is then refreshed with Quest.CURRENT_QUEST.
        /// </summary>
        private void ShowQuestNotification(Action actionOnDisable, string translationKey, bool block)
        {
            questNotification.ShowNotification(actionOnDisable, translationKey, block);
            questInstructionsWindow.ShowCurrentQuestTasksWindow(Quest.CURRENT_QUEST);
        }

        /// <summary>
        /// Keeps the instructions window next to the configuration window and closes the rest.
        /// </summary>
        private void ShowConfigurationManager()
        {
            DisableAllWindows(questInstructionsWindow.gameObject);
            gunConfigurationWindow.ShowConfigurationWindow();
        }

        /// <summary>
        /// Closes every window, including instructions, and then reopens the instructions window
        /// with the subtask list. This puts gun statistics and workspace subtasks on screen
        /// together.
        /// </summary>
        private void ShowCustomizationWindows(Workspace workspace, QuestTaskDisplayData task,
            List<TaskDisplayData> tasks, Action onComplete)
        {
            DisableAllWindows();
            // Uses Quest.CURRENT_GUN, not a gun passed by the event, so the statistics always
            // belong to the current quest's gun.
            gunStatisticsWindow.ShowGunStatistics(Quest.CURRENT_GUN, false, true);
            questInstructionsWindow.ShowQuestTaskWithSubTasksInWorkspaceWindow(workspace, task, tasks,
                onComplete);
        }

        /// <summary>
        /// Closes all windows, then lists several workspace tasks in the instructions window.
        /// </summary>
        private void ShowWorkspaceWindow(Workspace workspace, Gun gun,
            List<QuestTaskDisplayData> tasks, Action onComplete)
        {
            DisableAllWindows();
            questInstructionsWindow.ShowQuestTasksInWorkspaceWindow(workspace, tasks, onComplete);
        }

        /// <summary>
        /// Adds to the open windows rather than replacing them. The statistics are updated with the
        /// attachment before its details are shown.
        /// </summary>
        private void ShowAttachmentWindow(Attachment attachment, bool stayVisible)
        {
            gunStatisticsWindow.UpdateStatistics(attachment);
            attachmentDetailsWindow.ShowAttachmentData(attachment, stayVisible);
        }

        /// <summary>
        /// After closing everything, the testing conditions window receives the gun, and the
        /// instructions window receives the workspace task and its callback.
        /// </summary>
        private void ShowGunTesting(Workspace workspace, Gun gun, QuestTaskDisplayData taskData, Action onComplete)
        {
            DisableAllWindows();
            gunTestingConditionsWindow.ShowGunTestingConditionsWindow(gun);
            questInstructionsWindow.ShowQuestTaskInWorkspaceWindow(workspace, taskData, onComplete);
        }

        /// <summary>
        /// Only refreshes the open testing window for the given condition type and opens nothing
        /// new.
        /// </summary>
        private void UpdateGunTesting(TestingConditionType type)
        {
            gunTestingConditionsWindow.UpdateTestingConditionsWindow(type);
        }

        /// <summary>
        /// Shows a single workspace task from a clean screen. ShowTasksQuest below does the same
        /// for a list of tasks with parts.
        /// </summary>
        private void ShowTaskQuest(Workspace workspace, QuestTaskDisplayData taskData, Action onComplete)
        {
            DisableAllWindows();
            questInstructionsWindow.ShowQuestTaskInWorkspaceWindow(workspace, taskData, onComplete);
        }

        private void ShowTasksQuest(Workspace workspace, List<QuestTaskDisplayData> taskDatas, List<Part> parts,
            Action onComplete)
        {
            DisableAllWindows();
            questInstructionsWindow.ShowQuestTasksInWorkspaceWindow(workspace, taskDatas, parts, onComplete);
        }

        /// <summary>
        /// The onDisable callback goes to the end-quest window, which alone decides when to call
        /// it.
        /// </summary>
        private void ShowEndingQuestWindow(Quest quest, Action onDisable)
        {
            DisableAllWindows();
            endQuestWindow.ShowQuestEndWindow(quest, onDisable);
        }

        /// <summary>
        /// Update gun statistics after applying condition in testing zone.
        /// </summary>
        private void UpdateGunStats(List<QuestTaskDisplayData> tasks)
        {
            // The task list is replaced before the statistics are recomputed, so both windows show
            // the state after the condition.
            questInstructionsWindow.OverrideQuestTasks(tasks);
            gunStatisticsWindow.UpdateStatistics();
        }

        /// <summary>
        /// Sets the whole interface's visibility, taking an open help window into account. Example:
        /// ShowHelp sets helpVisible to true and calls this with (false, false). With help active,
        /// alpha becomes 0 and ignoreParentGroups becomes true, so only help shows. The next
        /// ShowHelp sets helpVisible to false and calls (true, false). The saving indicator is
        /// hidden, alpha becomes 1 and ignoreParentGroups becomes false.
        /// </summary>
        private void EnableUiVisibility(bool enable, bool includeIgnore)
        {
            // While help is marked visible, a request to show the interface is turned into a hide
            // as long as the help window is still active. If help has already closed, the flag is
            // cleared so the request goes through.
            if (helpVisible)
            {
                if (helpWindow.gameObject.activeSelf)
                {
                    enable = false;
                }
                else
                {
                    helpVisible = false;   
                }
            }
            else
            {
                //disable saving indicator when help is closed
                savingIndicator.ShowIndicator(false, true);
            }
            
            // Alpha and raycast blocking change together, so a hidden interface also stops
            // catching clicks.
            visibility.alpha = enable ? 1 : 0;
            visibility.blocksRaycasts = enable;

            // Help escapes the hidden parent group only while helpVisible is true and
            // includeIgnore is false. Passing includeIgnore as true hides help along with
            // everything else.
            helpIgnoreVisibility.ignoreParentGroups = helpVisible && !includeIgnore;
        }
        
        /// <summary>
        /// Keeps the instructions window open beside the truck gun selector. The other selectors
        /// below close everything first.
        /// </summary>
        private void ShowGunsInTruck(List<Gun> guns, Action onDisable)
        {
            DisableAllWindows(questInstructionsWindow.gameObject);
            trunkGunSelectorWindow.ShowTruckGunSelector(guns, onDisable);
        }
        
        private void ShowGunsInSafe(List<Gun> guns)
        {
            DisableAllWindows();
            safeGunSelectorWindow.ShowGunsSelectionWindow(guns);
        }
        
        /// <summary>
        /// The onClose callback is handed to the gun info window, which decides when it runs.
        /// </summary>
        private void ShowGunDetails(Gun gun, Action onClose)
        {
            DisableAllWindows();
            gunInfoWindow.ShowGunInfo(gun, onClose);
        }

        /// <summary>
        /// The loadLocation callback receives the chosen LocationScene from the selection window.
        /// This class never loads a location itself.
        /// </summary>
        private void ShowLocationsSelection(List<LocationLoadingData> locationsData, Action<LocationScene> loadLocation)
        {
            DisableAllWindows();
            locationSelectionWindow.ShowLocalizationSelection(locationsData, loadLocation);
        }

        /// <summary>
        /// Shows the machine window from a clean screen. showWarning is passed on unchanged.
        /// </summary>
        private void ShowMachineWindow(MachineOperations machineData, List<MachineOperationData> operationsData, 
            bool showWarning)
        {
            DisableAllWindows();
            machineWindow.ShowMachineWindow(machineData, operationsData, showWarning);
        }

        /// <summary>
        /// Toggles the help window. Each call flips helpVisible and hides or restores the rest of
        /// the interface to match.
        /// </summary>
        private void ShowHelp(HelpSet data, int pageToStart, bool displayImmediately)
        {
            // While the tutorial window is open, help requests are ignored completely, and
            // helpVisible does not change.
            if (tutorialWindow.gameObject.activeSelf)
            {
                return;
            }
            
            helpVisible = !helpVisible;
            helpWindow.Request(data, pageToStart, displayImmediately);
            // Hides the interface when help opens and shows it again when help closes.
            // EnableUiVisibility then decides whether the help window escapes the hidden group.
            EnableUiVisibility(!helpVisible, false);
        }

        private void ShowSavingIndicator()
        {
            // The second argument is false while help is marked visible and true otherwise.
            savingIndicator.ShowIndicator(true, !helpVisible);
        }

        /// <summary>
        /// The disable callback goes to the parts summary window, which also shows the sell list.
        /// </summary>
        private void ShowSellPartsWindow(Action disable)
        {
            DisableAllWindows();
            partsSummaryWindow.ShowSellParts(disable);
        }
        
    }
}
