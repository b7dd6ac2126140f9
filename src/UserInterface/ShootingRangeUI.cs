/*
 * Routes the shooting range's global ManageEvents events to the scene's UI windows and decides
 * which windows are visible. Awake hides the listed windows and subscribes handlers, many of them
 * direct methods on child windows. OnDestroy removes the same handlers. Post selectors, quest
 * views and location selection first reset visibility through DisableAllWindows and then ask the
 * target window to show itself. A help toggle flag is shared between ShowHelp and
 * EnableUiVisibility. Together they let the help window stay on screen while the rest of the UI is
 * faded out.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Controllers;
using Shooting;

namespace UserInterface
{
    /// <summary>
    /// Class that manages all UI components in shooting range scene.
    /// </summary>
    public class ShootingRangeUI : MonoBehaviour
    {
        /// <summary>
        /// This window displays current users quest and tasks related to shooting range.
        /// </summary>
        [SerializeField] QuestInstructionsWindow questInstructionsWindow;
        /// <summary>
        /// Show general descriptions, information, for user of various types from global service classes.
        /// </summary>
        [SerializeField] WorkspaceDescriptionWindow workspaceDescription;
        /// <summary>
        /// Shows gun, ADS, muzzle and grip stats.
        /// For ADS, muzzle and magazine attachments allows user to test shoot the effect on gun.
        /// </summary>
        [SerializeField] GunStatisticsWindow gunStatisticsWindow;
        /// <summary>
        /// Show details about active attachment: applicable guns, which part it scopes, what type
        /// of attachment it is.
        /// </summary>
        [SerializeField] AttachmentDetailsWindow attachmentDetailsWindow;
        [SerializeField] HintWindow hintWindow;


        [SerializeField] GameNavigationWindow gameNavigation;
        [SerializeField] ConfirmWindow confirmWindow;
        [SerializeField] SkeetTypeSelectionWindow skeetTypeSelectionWindow;
        [SerializeField] SkeetInformationWindow informationWindow;
        [SerializeField] SportShootingTargetWindow sportShootingTarget;
        [SerializeField] DistanceRangeDisplay distanceRangeDisplay;
        [SerializeField] AmmunitionTray ammunitionTray;
        [SerializeField] ShowAvailableGuns availableGunsDisplay;
        [SerializeField] SkeetResultWindow skeetResultWindow;
        [SerializeField] SkeetTimer skeetTimer;
        [SerializeField] SkeetPositionInfo skeetPositionInfo;
        [SerializeField] HelpWindow helpWindow;
        [SerializeField] InGameNotifications notifications;
        [SerializeField] CanvasGroup visibility;
        [SerializeField] TargetShootingTypeSelectionWindow targetShootingTypeSelectionWindow;
        [SerializeField] KillhouseTypeSelectionWindow killhouseTypeSelectionWindow;
        [SerializeField] IndoorShootingTypeSelectionWindow indoorShootingTypeSelectionWindow;
        [SerializeField] CursorHintsDisplay cursorHintsDisplay;
        [SerializeField] LocationSelectionWindow locationSelectionWindow;

        [SerializeField] TutorialWindow tutorialWindow;

        /// <summary>
        /// CanvasGroup of the help window, read in Awake. EnableUiVisibility sets its
        /// ignoreParentGroups so the help window can stay visible while the parent `visibility`
        /// group has alpha 0.
        /// </summary>
        CanvasGroup helpIgnoreVisibility;
        /// <summary>
        /// Help open/closed state. ShowHelp flips it on each request. EnableUiVisibility clears it
        /// once the help window's GameObject is found inactive.
        /// </summary>
        bool helpVisible = false;
        /// <summary>
        /// Every subscription made here has a matching RemoveListener in OnDestroy. ManageEvents
        /// members are reached through the type name and outlive this object, so a new event must
        /// be added in both places.
        /// </summary>
        private void Awake()
        {
            Player.INSTANCE.SetEscMenuType(MenuType.shootingESC);
            // Runs before any subscription, so the scene starts with every window in
            // DisableAllWindows' list hidden, the quest window included.
            DisableAllWindows();
            ManageEvents.OnUserLeftTable.AddListener(UserLeftPost);
            ManageEvents.ShowSkeetSelector.AddListener(ShowSkeetSelector);
            ManageEvents.ShowKillhouseSelector.AddListener(ShowKillhouseSelector);
            ManageEvents.ShowIndoorShootingSelector.AddListener(ShowIndoorShootingSelector);
            ManageEvents.ShowPostQuestsWindow.AddListener(ShowPostQuestWindow);
            ManageEvents.ShowAttachmentWindow.AddListener(ShowAttachmentWindow);
            // Several quest, target, ammo and timer events go straight to child window methods, so
            // those windows receive the event arguments without passing through this class.
            ManageEvents.OverrideQuestTasksWindow.AddListener(questInstructionsWindow.OverrideQuestTasksWindow);
            ManageEvents.OverrideQuestTaskListItem.AddListener(questInstructionsWindow.OverrideQuestTaskListItem);
            ManageEvents.OverrideResetQuestParts.AddListener(questInstructionsWindow.ResetAllPartsInTask);
            ManageEvents.OnChangeDistanceRange.AddListener(distanceRangeDisplay.UpdateDistance);
            ManageEvents.ShowShootingRangePostDescription.AddListener(workspaceDescription.ShowShootingRangePostDescription);
            ManageEvents.ShowWindowDescription.AddListener(workspaceDescription.ShowWindowDescription);
            ManageEvents.OnChangeAmmoAmount.AddListener(ammunitionTray.UpdateAmmoAmount);
            ManageEvents.OnChangeFireMode.AddListener(ammunitionTray.UpdateFireSelectorState);
            ManageEvents.ShowShootingRangeGuns.AddListener(availableGunsDisplay.ShowAvailableGunsDisplays);
            ManageEvents.SelectGunDisplay.AddListener(availableGunsDisplay.SelectGunDisplay);
            ManageEvents.ShowInfoWindow.AddListener(ShowInfoWindow);
            ManageEvents.FoldableTargetHitEvent.AddListener(sportShootingTarget.DrawTargetHits);
            ManageEvents.EnableSportShootingTarget.AddListener(sportShootingTarget.EnableShootingTarget);
            // Quest restoration is handled exactly like leaving a post: the UI goes back to the
            // current quest's task list.
            ManageEvents.QuestRestored.AddListener(UserLeftPost);
            ManageEvents.OverrideQuestTask.AddListener(questInstructionsWindow.OverrideQuestTask);
            ManageEvents.OverrideSpecificQuestTask.AddListener(questInstructionsWindow.OverrideSpecificQuestTask);
            ManageEvents.OverrideSpecificQuestTaskDescription.AddListener(questInstructionsWindow.OverrideSpecificQuestTaskDescription);
            // Finishing a task and crossing one out both end in
            // questInstructionsWindow.CrossOutTask.
            ManageEvents.FinishQuestTask.AddListener(questInstructionsWindow.CrossOutTask);
            ManageEvents.CrossOutTask.AddListener(questInstructionsWindow.CrossOutTask);
            ManageEvents.ShowConfirmWindowEvent.AddListener(confirmWindow.ShowConfirmMessage);
            ManageEvents.ShowInformationWindowEvent.AddListener(confirmWindow.ShowInformationMessage);
            ManageEvents.ResetShootingTarget.AddListener(sportShootingTarget.ResetTarget);
            ManageEvents.StartSkeetTimer.AddListener(skeetTimer.StartTimer);
            ManageEvents.ShowSkeetResult.AddListener(skeetResultWindow.ShowResultWindow);
            ManageEvents.UpdateSkeetInfo.AddListener(skeetPositionInfo.UpdateInfo);
            ManageEvents.UpdateSkeetPosition.AddListener(skeetPositionInfo.UpdatePosition);
            ManageEvents.UpdateSkeetHits.AddListener(skeetPositionInfo.UpdateHits);
            ManageEvents.DisableSkeetInfo.AddListener(DisableSkeetInfo);
            ManageEvents.ShowHint.AddListener(hintWindow.ShowHint);

            ManageEvents.HelpRequest.AddListener(ShowHelp);
            ManageEvents.ShowNotification.AddListener(notifications.ShowNotification);
            ManageEvents.DisableNotification.AddListener(notifications.DisableNotification);
            ManageEvents.EnableUiVisibility.AddListener(EnableUiVisibility);
            ManageEvents.RequestNavigation.AddListener(gameNavigation.RequestNavigation);
            ManageEvents.GameTargetHitEvent.AddListener(sportShootingTarget.DrawTargetHits);
            ManageEvents.ShowTargetShootingSelector.AddListener(ShowTargetShooting);
            ManageEvents.StartStopwatch.AddListener(skeetTimer.StartStopwatch);
            ManageEvents.StopStopwatch.AddListener(skeetTimer.StopStopwatch);

            ManageEvents.ShowCursorHints.AddListener(cursorHintsDisplay.ShowCursorHints);

            ManageEvents.ShowLocationsSelection.AddListener(ShowLocationsSelection);
            ManageEvents.ShowTutorial.AddListener(tutorialWindow.ShowTutorial);
            ManageEvents.PauseTimer.AddListener(skeetTimer.PauseTimer);
            // Must be assigned before EnableUiVisibility runs, because that method writes to this
            // CanvasGroup without a check.
            helpIgnoreVisibility = helpWindow.GetComponent<CanvasGroup>();
        }

        /// <summary>
        /// Only deactivates the panel. SkeetPositionInfo reactivates itself on its next position or
        /// hits update.
        /// </summary>
        void DisableSkeetInfo()
        {
            skeetPositionInfo.gameObject.SetActive(false);
        }

        /// <summary>
        /// Mirrors Awake listener for listener. RemoveListener must receive the same target and
        /// method as the matching AddListener, or the handler stays attached.
        /// </summary>
        private void OnDestroy()
        {
            ManageEvents.OnUserLeftTable.RemoveListener(UserLeftPost);
            ManageEvents.ShowSkeetSelector.RemoveListener(ShowSkeetSelector);
            ManageEvents.ShowKillhouseSelector.RemoveListener(ShowKillhouseSelector);
            ManageEvents.ShowIndoorShootingSelector.RemoveListener(ShowIndoorShootingSelector);
            ManageEvents.ShowPostQuestsWindow.RemoveListener(ShowPostQuestWindow);
            ManageEvents.ShowAttachmentWindow.RemoveListener(ShowAttachmentWindow);
            ManageEvents.OverrideQuestTasksWindow.RemoveListener(questInstructionsWindow.OverrideQuestTasksWindow);
            ManageEvents.OverrideQuestTaskListItem.RemoveListener(questInstructionsWindow.OverrideQuestTaskListItem);
            ManageEvents.OverrideResetQuestParts.RemoveListener(questInstructionsWindow.ResetAllPartsInTask);
            ManageEvents.OnChangeDistanceRange.RemoveListener(distanceRangeDisplay.UpdateDistance);
            ManageEvents.ShowShootingRangePostDescription.RemoveListener(workspaceDescription.ShowShootingRangePostDescription);
            ManageEvents.ShowWindowDescription.RemoveListener(workspaceDescription.ShowWindowDescription);
            ManageEvents.OnChangeAmmoAmount.RemoveListener(ammunitionTray.UpdateAmmoAmount);
            ManageEvents.OnChangeFireMode.RemoveListener(ammunitionTray.UpdateFireSelectorState);
            ManageEvents.ShowShootingRangeGuns.RemoveListener(availableGunsDisplay.ShowAvailableGunsDisplays);
            ManageEvents.SelectGunDisplay.RemoveListener(availableGunsDisplay.SelectGunDisplay);
            ManageEvents.ShowInfoWindow.RemoveListener(ShowInfoWindow);
            ManageEvents.FoldableTargetHitEvent.RemoveListener(sportShootingTarget.DrawTargetHits);
            ManageEvents.EnableSportShootingTarget.RemoveListener(sportShootingTarget.EnableShootingTarget);
            ManageEvents.QuestRestored.RemoveListener(UserLeftPost);
            ManageEvents.OverrideQuestTask.RemoveListener(questInstructionsWindow.OverrideQuestTask);
            ManageEvents.OverrideSpecificQuestTask.RemoveListener(questInstructionsWindow.OverrideSpecificQuestTask);
            ManageEvents.OverrideSpecificQuestTaskDescription.RemoveListener(questInstructionsWindow.OverrideSpecificQuestTaskDescription);
            ManageEvents.FinishQuestTask.RemoveListener(questInstructionsWindow.CrossOutTask);
            ManageEvents.CrossOutTask.RemoveListener(questInstructionsWindow.CrossOutTask);
            ManageEvents.ShowConfirmWindowEvent.RemoveListener(confirmWindow.ShowConfirmMessage);
            ManageEvents.ShowInformationWindowEvent.RemoveListener(confirmWindow.ShowInformationMessage);
            ManageEvents.ResetShootingTarget.RemoveListener(sportShootingTarget.ResetTarget);
            ManageEvents.StartSkeetTimer.RemoveListener(skeetTimer.StartTimer);
            ManageEvents.ShowSkeetResult.RemoveListener(skeetResultWindow.ShowResultWindow);
            ManageEvents.UpdateSkeetInfo.RemoveListener(skeetPositionInfo.UpdateInfo);
            ManageEvents.UpdateSkeetPosition.RemoveListener(skeetPositionInfo.UpdatePosition);
            ManageEvents.UpdateSkeetHits.RemoveListener(skeetPositionInfo.UpdateHits);
            ManageEvents.DisableSkeetInfo.RemoveListener(DisableSkeetInfo);
            ManageEvents.ShowHint.RemoveListener(hintWindow.ShowHint);
            ManageEvents.HelpRequest.RemoveListener(ShowHelp);
            ManageEvents.ShowNotification.RemoveListener(notifications.ShowNotification);
            ManageEvents.DisableNotification.RemoveListener(notifications.DisableNotification);
            ManageEvents.EnableUiVisibility.RemoveListener(EnableUiVisibility);
            ManageEvents.RequestNavigation.RemoveListener(gameNavigation.RequestNavigation);
            ManageEvents.GameTargetHitEvent.RemoveListener(sportShootingTarget.DrawTargetHits);
            ManageEvents.ShowTargetShootingSelector.RemoveListener(ShowTargetShooting);
            ManageEvents.StartStopwatch.RemoveListener(skeetTimer.StartStopwatch);
            ManageEvents.StopStopwatch.RemoveListener(skeetTimer.StopStopwatch);
            ManageEvents.ShowCursorHints.RemoveListener(cursorHintsDisplay.ShowCursorHints);
            ManageEvents.ShowLocationsSelection.RemoveListener(ShowLocationsSelection);
            ManageEvents.ShowTutorial.RemoveListener(tutorialWindow.ShowTutorial);
            ManageEvents.PauseTimer.RemoveListener(skeetTimer.PauseTimer);
        }

        /// <summary>
        /// Sets each listed window active only when its GameObject equals windowToStay. With the
        /// default null, every listed window is hidden. Windows not listed, such as gun statistics,
        /// attachment details, workspace description and help, keep their state. Example: passing
        /// questInstructionsWindow.gameObject leaves only the quest window on.
        /// </summary>
        void DisableAllWindows(GameObject windowToStay = null)
        {
            questInstructionsWindow.gameObject.SetActive(questInstructionsWindow.gameObject == windowToStay);
            hintWindow.gameObject.SetActive(hintWindow.gameObject == windowToStay);
            confirmWindow.gameObject.SetActive(confirmWindow.gameObject == windowToStay);
            skeetTypeSelectionWindow.gameObject.SetActive(skeetTypeSelectionWindow.gameObject == windowToStay);
            informationWindow.gameObject.SetActive(informationWindow.gameObject == windowToStay);
            skeetResultWindow.gameObject.SetActive(skeetResultWindow.gameObject == windowToStay);
            skeetTimer.gameObject.SetActive(skeetTimer.gameObject == windowToStay);
            skeetPositionInfo.gameObject.SetActive(skeetPositionInfo.gameObject == windowToStay);
            targetShootingTypeSelectionWindow.gameObject.SetActive(targetShootingTypeSelectionWindow.gameObject == windowToStay);
            killhouseTypeSelectionWindow.gameObject.SetActive(killhouseTypeSelectionWindow.gameObject == windowToStay);
            indoorShootingTypeSelectionWindow.gameObject.SetActive(indoorShootingTypeSelectionWindow.gameObject == windowToStay);
            locationSelectionWindow.gameObject.SetActive(locationSelectionWindow.gameObject == windowToStay);
            tutorialWindow.gameObject.SetActive(tutorialWindow.gameObject == windowToStay);
        }

        /// <summary>
        /// Forwards to the information window without calling DisableAllWindows, so windows already
        /// shown stay up.
        /// </summary>
        void ShowInfoWindow(string windowName, string windowDescription, Action onDisableWindow)
        {
            informationWindow.ShowWindow(windowName, windowDescription, onDisableWindow);
        }

        /// <summary>
        /// Keeps only the quest window, then fills it with the post's task data and the completion
        /// callback.
        /// </summary>
        void ShowPostQuestWindow(ShootingRangePost post, QuestTaskDisplayData taskData, List<TaskDisplayData> tasks, Action onComplete)
        {
            DisableAllWindows(questInstructionsWindow.gameObject);
            questInstructionsWindow.ShowQuestTaskInPostWindow(post, taskData, tasks, onComplete);
        }

        /// <summary>
        /// The sweep runs first and the selector is asked to show afterwards, so the sweep cannot
        /// hide the selector. The quest window is kept alongside to show the post's task.
        /// </summary>
        void ShowSkeetSelector(ShootingRangePost post, QuestTaskDisplayData questTaskData, bool inTutorial)
        {
            DisableAllWindows(questInstructionsWindow.gameObject);
            skeetTypeSelectionWindow.ShowSkeetSelector(post, inTutorial);
            questInstructionsWindow.ShowQuestTaskInPostWindow(post, questTaskData);

        }

        void ShowKillhouseSelector(ShootingRangePost post, QuestTaskDisplayData questTaskData, bool inTutorial)
        {
            DisableAllWindows(questInstructionsWindow.gameObject);
            killhouseTypeSelectionWindow.ShowKillhousetSelector(post, inTutorial);
            questInstructionsWindow.ShowQuestTaskInPostWindow(post, questTaskData);
        }

        void ShowIndoorShootingSelector(ShootingRangePost post, QuestTaskDisplayData questTaskData, bool inTutorial)
        {
            DisableAllWindows(questInstructionsWindow.gameObject);
            indoorShootingTypeSelectionWindow.ShowIndoorShootingSelector(post, inTutorial);
            questInstructionsWindow.ShowQuestTaskInPostWindow(post, questTaskData);
        }

        void ShowTargetShooting(ShootingRangePost post, QuestTaskDisplayData questTaskData, bool inTutorial)
        {
            DisableAllWindows(questInstructionsWindow.gameObject);
            targetShootingTypeSelectionWindow.ShowTargetShootingtSelector(post, inTutorial);
            questInstructionsWindow.ShowQuestTaskInPostWindow(post, questTaskData);
        }

        /// <summary>
        /// Base statistics for the player's current gun are shown first and then adjusted by the
        /// attachment, so the attachment's changes appear as differences against the gun.
        /// </summary>
        void ShowAttachmentWindow(Attachment attachment, bool stayVisible)
        {
            gunStatisticsWindow.ShowGunStatistics(CombatPlayer.INSTANCE.CurrentGun, false, stayVisible);
            gunStatisticsWindow.UpdateStatistics(attachment);
            attachmentDetailsWindow.ShowAttachmentData(attachment, stayVisible);
        }

        /// <summary>
        /// Handles both leaving a post and quest restoration. It leaves only the quest window on,
        /// refreshes map pins for points of interest and lists the given quest's tasks.
        /// </summary>
        void UserLeftPost(Quest quest)
        {
            DisableAllWindows(questInstructionsWindow.gameObject);
            // Fires another global event from inside an event handler, so any UpdatePins listeners
            // run synchronously before the task list is rebuilt.
            ManageEvents.UpdatePins.Invoke(ManageEvents.POINTS_OF_INTERESTS);
            questInstructionsWindow.ShowCurrentQuestTasksWindow(quest);
        }

        /// <summary>
        /// enable fades the whole UI group in or out and toggles raycast blocking. includeIgnore,
        /// when true, also hides the help window by letting it follow the parent group.
        /// </summary>
        void EnableUiVisibility(bool enable, bool includeIgnore)
        {
            Debug.Log($"Shooting range UI visible: {enable}");
            // While help is open and its window is still active, any request is forced to hide the
            // UI. If the window has been closed elsewhere, the flag is cleared and the request
            // goes through unchanged.
            if (helpVisible)
            {
                if (helpWindow.gameObject.activeSelf) { enable = false; }
                else { helpVisible = false; }            
            }

            // Alpha and raycast blocking are switched together, so a hidden UI also stops catching
            // clicks.
            visibility.alpha = enable ? 1 : 0;
            visibility.blocksRaycasts = enable;
            visibility.blocksRaycasts = enable;
            // Example: help open and includeIgnore false gives true, so the help window ignores
            // the faded parent group and stays usable. Help closed gives false, and the help
            // window follows the parent again.
            helpIgnoreVisibility.ignoreParentGroups = (helpVisible && !includeIgnore);
        }

        /// <summary>
        /// Calls DisableAllWindows with no argument, so the quest window is hidden too before the
        /// location list is shown.
        /// </summary>
        void ShowLocationsSelection(List<LocationLoadingData> locationsData, Action<LocationScene> loadLocation)
        {
            DisableAllWindows();
            locationSelectionWindow.ShowLocalizationSelection(locationsData, loadLocation);
        }

        /// <summary>
        /// Each help request toggles the flag. The first call hides the rest of the UI while help
        /// shows, and the next call restores it. EnableUiVisibility may still override the
        /// requested visibility based on the help window's actual state.
        /// </summary>
        void ShowHelp(HelpSet data, int pageToStart, bool displayImmediately)
        {
            helpVisible = !helpVisible;
            helpWindow.Request(data, pageToStart, displayImmediately);
            EnableUiVisibility(!helpVisible, false);
        }
    }
}
