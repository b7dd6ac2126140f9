/*
 * Drives a quest instruction panel with two parts: headline tasks, each a name and an optional
 * description, and below them a checklist of parts and sub-tasks. Display objects for both come
 * from two component pools. Callers either pass explicit task data through the Show and Override
 * methods, or pass none and let SetDefaultTask build tasks from global game state (workshop or
 * shooting range, prologue, current workspace, shipping case, truck, safe); that path also pushes
 * map pins through ManageEvents.UpdatePins. Checklist items are crossed out by index, by data or
 * by part. Once both parts and sub-task data are empty, the stored completion callback runs, but
 * at a workspace only when its work is finished. Most changes end by starting the layout
 * recalculation coroutine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using Shooting;
using Quests;
using UnityEngine;
using UnityEngine.UI;
using Workspaces;

namespace UserInterface
{
    /// <summary>
    /// Keeps source data (parts, sub-task data) apart from the pooled display items built from it;
    /// every rebuild derives the displays again from that data.
    /// </summary>
    public class QuestInstructionsWindow : WindowWithAutomaticLayout
    {
        [SerializeField] private GameObject windowHeader;
        [SerializeField] private TMPro.TextMeshProUGUI windowName;
        [SerializeField] private Image windowIcon;
        [SerializeField] private GameObject questTaskDisplay;
        [SerializeField] private RectTransform questTaskDisplaysContainer;
        [SerializeField] private GameObject questTaskListItemDisplay;
        [SerializeField] private RectTransform questTaskListContainer;
        [SerializeField] private TMPro.TextMeshProUGUI partsCounter;
        [SerializeField] private GameObject partsCounterContainer;
        /// <summary>
        /// Gates only the Debug.Log calls in UpdateQuestTask, SetWindowHeader and
        /// DisplayQuestTaskList; ShowQuestTasks logs whatever this is set to.
        /// </summary>
        [SerializeField] private bool DEBUG = true;

        /// <summary>
        /// Created in Awake; ShowQuestTasks also creates it if it is still null, for example when
        /// called before Awake. The list-item pool has no such fallback.
        /// </summary>
        private ComponentPool<QuestTaskDisplay> questTasksPool = null;
        private ComponentPool<QuestTaskListItem> questTasksItemsPool = null;

        /// <summary>
        /// Replaced by each Show...Window call and invoked from RefreshTasksWindow. It is not
        /// cleared after running, so a later refresh that meets the same condition calls it again.
        /// </summary>
        private System.Action onTaskComplete;

        /// <summary>
        /// Copied from the caller's list, so crossing out parts changes only this copy.
        /// </summary>
        private List<Part> partsToShow = new List<Part>();
        private List<TaskDisplayData> taskListItemsData = new List<TaskDisplayData>();
        /// <summary>
        /// Active checklist items in build order: all part items first, then sub-task items. Index
        /// 0 is therefore the first part whenever any parts exist.
        /// </summary>
        private List<QuestTaskListItem> taskListDisplays = new List<QuestTaskListItem>();
        /// <summary>
        /// Headline displays in the order of the list last passed to ShowQuestTasks;
        /// OverrideSpecificQuestTask indexes into this list.
        /// </summary>
        private List<QuestTaskDisplay> questTasksDisplays = new List<QuestTaskDisplay>();
        /// <summary>
        /// Set by whichever CrossOutTask overload ran last and read only when a cross-out animation
        /// calls back, so an overlapping cross-out of the other kind changes what that callback
        /// sees.
        /// </summary>
        private bool isPartList = false;
        /// <summary>
        /// One-shot flag: consumed and reset the next time the part list empties in
        /// RemoveTaskFromList.
        /// </summary>
        private bool ignoreDefaultTask = false;

        private void Awake()
        {
            questTasksPool = new ComponentPool<QuestTaskDisplay>(questTaskDisplay);
            questTasksItemsPool = new ComponentPool<QuestTaskListItem>(questTaskListItemDisplay);
        }

        /// <summary>
        /// Shows the active quest's tasks in the workshop, and the default tasks everywhere else or
        /// when there is no quest. It then hides every checklist item and the parts counter without
        /// clearing the stored parts or sub-task data, and it never runs the completion check.
        /// </summary>
        public void ShowCurrentQuestTasksWindow(Quest quest)
        {
            OpenWindow(false);
            if (quest != null && PersistingSceneSwitcher.IS_WORKSHOP_LOADED)
            {
                SetWindowHeader(true, quest.GunName);
                // Goes straight to ShowQuestTasks, bypassing the fallback in UpdateTasks, so an
                // empty list leaves the headline area empty.
                ShowQuestTasks(quest.QuestTaskData());
            }
            else
            {
                SetDefaultTask();
            }

            questTasksItemsPool.SetPooledActive(false);
            partsCounterContainer.SetActive(false);

            StartCoroutine(RecalculateWindowSize());
        }

        /// <summary>
        /// Builds headline tasks and map pins from global state when no explicit task is given. In
        /// the workshop the chosen branch depends on current workspace, prologue and quests; in the
        /// shooting range there is one task per gun that still needs points. Some branches return
        /// early after showing their tasks.
        /// </summary>
        private void SetDefaultTask()
        {
            List<QuestTaskDisplayData> allTasks = new List<QuestTaskDisplayData>();
            List<IClickable> allPinsToShow = new List<IClickable>();

            if (PersistingSceneSwitcher.IS_WORKSHOP_LOADED)
            {
                List<IClickable> pins = new List<IClickable>();
                // At a workbench outside the prologue, the table's own tasks replace everything
                // else. The method returns before the header is set and before UpdatePins runs, so
                // the header and pins keep their previous values.
                if (Player.CURRENT_WORKSPACE && Player.IS_PROLOGUE == false)
                {
                    if (Player.CURRENT_WORKSPACE != PickupStorage.INSTANCE)
                    {
                        allTasks.Add(new QuestTaskDisplayData(new LocalizeConfig("GAME_UI/L_LEAVE_TABLE")));
                    }
                    else
                    {
                        // RefreshTasks returns the storage tasks and also appends its pins to
                        // allPinsToShow through the ref parameter.
                        allTasks.AddRange(PickupStorage.INSTANCE.RefreshTasks(ref allPinsToShow));
                    }
                    ShowQuestTasks(allTasks);
                    return;
                }
                
                SetWindowHeader(true, LocalizationManager.GetTranslation("GAME_UI/L_WORKSHOP_NAME"));
                // In the prologue only the first matching case adds a task, in this order: leave
                // table, drive off, unpack case, look for jobs.
                if (Player.IS_PROLOGUE)
                {
                    if(Player.CURRENT_WORKSPACE && Player.CURRENT_WORKSPACE != PickupStorage.INSTANCE)
                    {
                        allTasks.Add(new QuestTaskDisplayData(new LocalizeConfig("GAME_UI/L_LEAVE_TABLE")));
                    }
                    else if (PickupStorage.INSTANCE.GunsInTruck().Count == 3)
                    {
                        // Requires exactly three guns in the truck; any other count falls through
                        // to the case check.
                        allTasks.Add(new QuestTaskDisplayData("Tutorials/GO_AND_DRIVE_TASK", "Tutorials/GO_AND_DRIVE_DSC"));
                        allPinsToShow.Add(PickupSteeringWheel.INSTANCE);
                    }
                    else if (CaseShipping.INSTANCE.IsCaseReadyWithQuest(ref pins))
                    {
                        // IsCaseReadyWithQuest fills pins through ref; only those pins are added.
                        allTasks.Add(new QuestTaskDisplayData(new LocalizeConfig("GAME_UI/L_QUEST_TASK_UNPACK_CASE")));
                        allPinsToShow.AddRange(pins);
                    }
                    else
                    {
                        allTasks.Add(new QuestTaskDisplayData(new LocalizeConfig("GAME_UI/L_QUEST_TASK_LOOK_FOR_JOBS"), new LocalizeConfig("GAME_UI/L_QUEST_TASK_LOOK_FOR_JOBS_DESCRIPTION")));
                        allPinsToShow.Add(PCTable.INSTANCE);
                    }

                    // Pins are pushed here because the return skips the shared push at the end of
                    // the method.
                    ManageEvents.UpdatePins.Invoke(allPinsToShow);
                    ShowQuestTasks(allTasks);
                    return;
                }
                else
                {
                    // An active CNC quest without the CNC unlocked shows only the control-panel
                    // task and suppresses all other workshop tasks.
                    if (Player.INSTANCE.IsCNCUnlocked == false && Quest.ACTIVE_QUESTS.Any(quest => quest.mQuestID == QuestID.CNC))
                    {
                        allTasks.Add(new QuestTaskDisplayData(new LocalizeConfig("Workspace/L_CNC_REPLACE_CONTROL_PANEL")));
                        allPinsToShow.Add(ReplaceableControlPanel.INSTANCE.newControlPanel);
                    }
                    else if (Player.IS_PROLOGUE == false)
                    {
                        // Set by case and truck tasks only; if none of them applies, "look for
                        // jobs" is added. Safe and gas-tank tasks do not count as active work.
                        bool workActive = false;

                        if (CaseShipping.INSTANCE.IsCaseReadyWithQuest(ref pins))
                        {
                            workActive = true;
                            allTasks.Add(new QuestTaskDisplayData(new LocalizeConfig("GAME_UI/L_QUEST_TASK_UNPACK_CASE")));
                            allPinsToShow.AddRange(pins);
                        }

                        // Checked independently of the unpack case, so both case tasks can appear
                        // together.
                        if(CaseShipping.INSTANCE.IsCaseReadyToSend())
                        {
                            workActive = true;
                            allTasks.Add(new QuestTaskDisplayData(new LocalizeConfig("GAME_UI/L_QUEST_TASK_SEND_CASE"), new LocalizeConfig("GAME_UI/L_QUEST_TASK_SEND_CASE_DESCRIPTION")));
                            allPinsToShow.Add(PCTable.INSTANCE);
                        }

                        // A gun in the pickup sets workActive before its four state flags are
                        // checked. If none of the flags is true, no pickup task is added and the
                        // "look for jobs" fallback is also skipped.
                        if (PickupStorage.INSTANCE.IsGunInPickup)
                        {
                            workActive = true;
                            if (PickupStorage.INSTANCE.IsGunNotTested)
                            {
                                allTasks.Add(new QuestTaskDisplayData(new LocalizeConfig("GAME_UI/L_QUEST_TASK_TEST_IN_SR"), new LocalizeConfig("GAME_UI/L_QUEST_TASK_TEST_IN_SR_DESCRIPTION")));
                                allPinsToShow.Add(PickupSteeringWheel.INSTANCE);
                            }

                            if (PickupStorage.INSTANCE.IsGunTested)
                            {
                                allTasks.Add(new QuestTaskDisplayData(new LocalizeConfig("PhaseData/PHASE_QUEST_TAKE_FROM_TRUCK"), new LocalizeConfig("PhaseData/PHASE_QUEST_TAKE_FROM_TRUCK_DESCRIPTION")));
                                allPinsToShow.Add(PickupStorage.INSTANCE);
                            }

                            if (PickupStorage.INSTANCE.IsGunOwned)
                            {
                                // Offers both choices, so pins go to the storage and to the
                                // steering wheel.
                                allTasks.Add(new QuestTaskDisplayData(new LocalizeConfig("GAME_UI/L_QUEST_TASK_TAKE_OR_TEST_IN_SR"), new LocalizeConfig("GAME_UI/L_QUEST_TASK_TAKE_OR_TEST_IN_SR_DESCRIPTION")));
                                allPinsToShow.Add(PickupStorage.INSTANCE);
                                allPinsToShow.Add(PickupSteeringWheel.INSTANCE);
                            }

                            if (PickupStorage.INSTANCE.IsGunForOptionalTesting)
                            {
                                allTasks.Add(new QuestTaskDisplayData(new LocalizeConfig("GAME_UI/L_QUEST_TASK_SEND_OR_TEST_IN_SR"), new LocalizeConfig("GAME_UI/L_QUEST_TASK_SEND_OR_TEST_IN_SR_DESCRIPTION")));
                                allPinsToShow.Add(PickupStorage.INSTANCE);
                                allPinsToShow.Add(PickupSteeringWheel.INSTANCE);
                            }
                        }

                        if (workActive == false)
                        {
                            allTasks.Add(new QuestTaskDisplayData(new LocalizeConfig("GAME_UI/L_QUEST_TASK_LOOK_FOR_JOBS"), new LocalizeConfig("GAME_UI/L_QUEST_TASK_LOOK_FOR_JOBS_DESCRIPTION")));
                            allPinsToShow.Add(PCTable.INSTANCE);
                        }

                        // Exactly one gun uses the singular key; any other count uses the plural
                        // key. Both share one description.
                        if (Storage.INSTANCE.IsGunToSendToBuyer(out var guns))
                        {
                            LocalizeConfig taskLoc = null;
                            if (guns.Count == 1)
                            {
                                taskLoc = new LocalizeConfig("GAME_UI/L_QUEST_TAKE_GUN_FROM_SAFE");
                            }
                            else
                            {
                                taskLoc = new LocalizeConfig("GAME_UI/L_QUEST_TAKE_GUNS_FROM_SAFE");
                            }
                            allTasks.Add(new QuestTaskDisplayData(taskLoc, new LocalizeConfig("GAME_UI/L_QUEST_TAKE_GUN_FROM_SAFE_DESCRIPTION")));
                            allPinsToShow.Add(Storage.INSTANCE);
                        }

                        if(ReplaceableTank.INSTANCE.isDelivered)
                        {
                            allTasks.Add(new QuestTaskDisplayData(new LocalizeConfig("Workspace/L_OXIDATION_PREPARE_REPLACE_GAS_TANK")));
                            allPinsToShow.Add(ReplaceableTank.INSTANCE.CarryTank);

                            // Called each time the default tasks are rebuilt while the tank is
                            // delivered, not only once.
                            ReplaceableTank.INSTANCE.SetTankPick();
                        }
                    }
                }
            }
            else
            {
                // Pins start from a copy of the shared points-of-interest list, so the Add calls
                // never change that list.
                allPinsToShow = new List<IClickable>(ManageEvents.POINTS_OF_INTERESTS);
                SetWindowHeader(true, LocalizationManager.GetTranslation("GAME_UI/L_SHOOTING_RANGE_NAME"));

                bool hasAnyGunForTesting = false;
                for(int i = 0; i < ShootingRange.INSTANCE.AvailableGuns.Count; i++)
                {
                    Gun g = ShootingRange.INSTANCE.AvailableGuns[i];
                    // A gun needs testing while its required points exceed its shooting points.
                    // For example, RequirePoints 100 and PointsFromShooting 60 gives a task
                    // showing 60 and 100, and reaching 100 removes the task. Null guns and guns
                    // without a quest are skipped.
                    if(g != null && g.mQuest != null && g.mQuest.RequirePoints > g.mQuest.PointsFromShooting)
                    {
                        hasAnyGunForTesting = true;
                        LocalizeConfig taskLoc = new LocalizeConfig("GAME_UI/L_QUEST_TEST_GUN_ON");
                        // Shotguns point to the skeet range and all other guns to the target
                        // range; this is translated now and passed in as a plain parameter.
                        string gunPlaceTestFor = LocalizationManager.GetTranslation(g.IsShotgun ? "GAME_UI/L_SHOOTING_RANGE_TEST_SKEET" : "GAME_UI/L_SHOOTING_RANGE_TEST_TARGET");
                        taskLoc.localizationParams.Add(new I2.Loc.LocalizationParamsManager.ParamValue(){Name = "GUN_NAME", Value = g.GunName});
                        taskLoc.localizationParams.Add(new I2.Loc.LocalizationParamsManager.ParamValue(){Name = "PLACE", Value = gunPlaceTestFor});

                        LocalizeConfig taskDsc = new LocalizeConfig("GAME_UI/L_REQUIRED_POINTS_FOR_TESTING");
                        taskDsc.localizationParams.Add(new I2.Loc.LocalizationParamsManager.ParamValue(){Name = "POINTS_GAINED", Value = g.mQuest.PointsFromShooting.ToString()});
                        taskDsc.localizationParams.Add(new I2.Loc.LocalizationParamsManager.ParamValue(){Name = "POINTS_REQUIRED", Value = g.mQuest.RequirePoints.ToString()});

                        allTasks.Add(new QuestTaskDisplayData(taskLoc, taskDsc));
                    }
                }

                // Ensures the shooting range always shows a task, even when every gun is done.
                if(hasAnyGunForTesting == false)
                {
                    allTasks.Add(new QuestTaskDisplayData(new LocalizeConfig("GAME_UI/L_NO_MORE_TEST_REQUIRED")));
                }
            }

            // An empty list is possible, for example a pickup gun with no flag set. In that case
            // pins and headline displays keep their previous state and an error is logged.
            if (allTasks.Count > 0)
            {
                ManageEvents.UpdatePins.Invoke(allPinsToShow);
                ShowQuestTasks(allTasks);
            }
            else
            {
                Debug.LogError("SetDefaultTask for quest instruction failed to produce any task!");
            }
        }

        /// <summary>
        /// Lets a caller stop the default tasks from loading when the part list next runs empty.
        /// </summary>
        public void OverrideIgnoreDefaultTask(bool ignore)
        {
            ignoreDefaultTask = ignore;
        }

        /// <summary>
        /// Keeps the current header and callback and clears parts and sub-task data.
        /// UpdateQuestTask then runs the completion check only if the list is null or empty.
        /// </summary>
        public void OverrideQuestTasks(List<QuestTaskDisplayData> tasks)
        {
            OpenWindow(false);
            partsToShow.Clear();
            taskListItemsData.Clear();
            UpdateQuestTask(tasks);
        }

        public void OverrideQuestTask(QuestTaskDisplayData task)
        {
            OpenWindow(false);
            partsToShow.Clear();
            taskListItemsData.Clear();
            List<QuestTaskDisplayData> tasks = new List<QuestTaskDisplayData>();
            if(task != null)
            {
                tasks.Add(task);
            }
            UpdateQuestTask(tasks);
        }

        /// <summary>
        /// The index must fall within questTasksDisplays; the task must not be null. Only that one
        /// headline display changes.
        /// </summary>
        public void OverrideSpecificQuestTask(QuestTaskDisplayData task, int index)
        {
            OpenWindow(false);

            questTasksDisplays[index].SetQuestTaskDisplay(task.questTaskNameConfig, task.questTaskDescriptionConfig);

            StartCoroutine(RecalculateWindowSize());
        }

        /// <summary>
        /// Changes only the description of an existing headline display; its name stays the same.
        /// </summary>
        public void OverrideSpecificQuestTaskDescription(QuestTaskDisplayData task, int index)
        {
            OpenWindow(false);

            questTasksDisplays[index].SetQuestTaskDisplayDescription(task.questTaskDescriptionConfig);

            StartCoroutine(RecalculateWindowSize());
        }

        public void ShowQuestTasksInWorkspaceWindow(Workspace workspace, List<QuestTaskDisplayData> taskDatas, System.Action onComplete)
        {
            OpenWindow(true);

            onTaskComplete = onComplete;
            SetWindowHeader(true, workspace.WorkspaceName, workspace.workspaceIcon);
            partsToShow.Clear();
            taskListItemsData.Clear();
            UpdateQuestTask(taskDatas);
        }

        /// <summary>
        /// A null task is not stored. While the window is inactive, the whole checklist is rebuilt;
        /// while it is active, one item is appended and the completion check runs.
        /// </summary>
        public void AddQuestTask(TaskDisplayData task)
        {
            if(task != null)
            {
                taskListItemsData.Add(task);
            }
            
            if(gameObject.activeSelf == false)
            {
                DisplayQuestTaskList();
            }
            else
            {
                AddTask(task);
                RefreshTasksWindow(true);
            }
        }

        /// <summary>
        /// Parts shown as checklist items ahead of any sub-tasks; crossing them all out can trigger
        /// completion.
        /// </summary>
        public void ShowQuestTasksInWorkspaceWindow(Workspace workspace, List<QuestTaskDisplayData> taskDatas, List<Part> parts, System.Action onComplete)
        {
            OpenWindow(true);

            onTaskComplete = onComplete;
            SetWindowHeader(true, workspace.WorkspaceName, workspace.workspaceIcon);
            partsToShow.Clear();
            if (parts != null)
            {
                partsToShow.AddRange(parts);
            }
            taskListItemsData.Clear();
            UpdateQuestTask(taskDatas);
        }

        public void ShowQuestTaskInWorkspaceWindow(Workspaces.Workspace workspace, QuestTaskDisplayData taskData, System.Action onComplete)
        {
            OpenWindow(true);

            onTaskComplete = onComplete;
            SetWindowHeader(true, workspace.WorkspaceName, workspace.workspaceIcon);
            partsToShow.Clear();
            taskListItemsData.Clear();
            List<QuestTaskDisplayData> tasks = new List<QuestTaskDisplayData>();
            if (taskData != null)
            {
                tasks.Add(taskData);
            }
            UpdateQuestTask(tasks);
        }

        /// <summary>
        /// Sub-task data is cleared after the parts are copied and before the list is built, so
        /// only part items appear.
        /// </summary>
        public void ShowQuestTaskInWorkspaceWindow(Workspaces.Workspace workspace, QuestTaskDisplayData taskData, List<Part> parts, System.Action onComplete)
        {
            OpenWindow(false);

            onTaskComplete = onComplete;
            SetWindowHeader(true, workspace.WorkspaceName, workspace.workspaceIcon);
            partsToShow.Clear();
            if (parts != null)
            {
                partsToShow.AddRange(parts);
            }
            List<QuestTaskDisplayData> tasks = new List<QuestTaskDisplayData>();
            if (taskData != null)
            {
                tasks.Add(taskData);
            }
            taskListItemsData.Clear();
            UpdateQuestTask(tasks);
        }

        /// <summary>
        /// Sub-task data is stored before UpdateQuestTask, so the checklist is built with parts
        /// (always none here) and then these sub-tasks.
        /// </summary>
        public void ShowQuestTaskWithSubTasksInWorkspaceWindow(Workspaces.Workspace workspace, QuestTaskDisplayData taskData, List<TaskDisplayData> tasks, System.Action onComplete)
        {
            OpenWindow(false);

            onTaskComplete = onComplete;
            SetWindowHeader(true, workspace.WorkspaceName, workspace.workspaceIcon);
            partsToShow.Clear();
            List<QuestTaskDisplayData> parentTaskList = new List<QuestTaskDisplayData>();
            if (taskData != null)
            {
                parentTaskList.Add(taskData);
            }
            taskListItemsData.Clear();
            if (tasks != null)
            {
                taskListItemsData.AddRange(tasks);
            }
            UpdateQuestTask(parentTaskList);
        }

        /// <summary>
        /// Same as the workspace variant but headed by a machine's name and icon.
        /// </summary>
        public void ShowQuestTaskWithSubTasksInMachineWindow(Workspaces.MachineOperations machine, QuestTaskDisplayData taskData, List<TaskDisplayData> tasks, System.Action onComplete)
        {
            OpenWindow(false);

            onTaskComplete = onComplete;
            SetWindowHeader(true, machine.MachineName, machine.machineIcon);
            partsToShow.Clear();
            List<QuestTaskDisplayData> parentTaskList = new List<QuestTaskDisplayData>();
            if (taskData != null)
            {
                parentTaskList.Add(taskData);
            }
            taskListItemsData.Clear();
            if (tasks != null)
            {
                taskListItemsData.AddRange(tasks);
            }
            UpdateQuestTask(parentTaskList);
        }

        /// <summary>
        /// Unlike UpdateQuestTask, DisplayQuestTaskList runs with its default, so the completion
        /// check runs even with a task given. With no parts and no sub-tasks, onComplete fires at
        /// once, provided there is no current workspace or its work is finished.
        /// </summary>
        public void ShowQuestTaskInPostWindow(ShootingRangePost post, QuestTaskDisplayData taskData, System.Action onComplete = null)
        {
            OpenWindow(false);

            onTaskComplete = onComplete;
            SetWindowHeader(true, post.ShootingRangePostName, post.shootingRangePostIcon);
            partsToShow.Clear();
            List<QuestTaskDisplayData> tasks = new List<QuestTaskDisplayData>();
            if (taskData != null)
            {
                tasks.Add(taskData);
            }
            UpdateTasks(tasks);
            taskListItemsData.Clear();
            DisplayQuestTaskList();
        }

        public void ShowQuestTaskInPostWindow(ShootingRangePost post, QuestTaskDisplayData taskData, List<TaskDisplayData> tasks, System.Action onComplete)
        {
            OpenWindow(false);

            onTaskComplete = onComplete;
            SetWindowHeader(true, post.ShootingRangePostName, post.shootingRangePostIcon);
            partsToShow.Clear();
            List<QuestTaskDisplayData> parentTaskList = new List<QuestTaskDisplayData>();
            if (taskData != null)
            {
                parentTaskList.Add(taskData);
            }
            UpdateTasks(parentTaskList);
            taskListItemsData.Clear();
            if (tasks != null)
            {
                taskListItemsData.AddRange(tasks);
            }
            DisplayQuestTaskList();
        }

        /// <summary>
        /// UpdateQuestTask already builds the checklist once from the previous sub-task data; it is
        /// built again below once the new data is in place.
        /// </summary>
        public void ShowQuestTasksInPostWindow(ShootingRangePost post, List<QuestTaskDisplayData> taskDatas, List<TaskDisplayData> tasks, System.Action onComplete)
        {
            OpenWindow(true);

            onTaskComplete = onComplete;
            SetWindowHeader(true, post.ShootingRangePostName, post.shootingRangePostIcon);
            partsToShow.Clear();
            
            UpdateQuestTask(taskDatas);

            taskListItemsData.Clear();
            if (tasks != null)
            {
                taskListItemsData.AddRange(tasks);
            }
            DisplayQuestTaskList();
        }

        /// <summary>
        /// Keeps header, parts and callback, replaces only the headline task and sub-tasks, and
        /// allows the completion check.
        /// </summary>
        public void OverrideQuestTasksWindow(QuestTaskDisplayData taskData, List<TaskDisplayData> tasks)
        {
            OpenWindow(false);

            List<QuestTaskDisplayData> taskDisplayData = new List<QuestTaskDisplayData>();
            if(taskData != null)
            {
                taskDisplayData.Add(taskData);
            }

            UpdateTasks(taskDisplayData);
            taskListItemsData.Clear();
            if (tasks != null)
            {
                taskListItemsData.AddRange(tasks);
            }
            DisplayQuestTaskList();
        }

        /// <summary>
        /// displayIndex counts over taskListDisplays, with parts first. With 2 parts, index 2 is
        /// the first sub-task. Only the display changes; taskListItemsData keeps its old entry.
        /// </summary>
        public void OverrideQuestTaskListItem(int displayIndex, TaskDisplayData displayData)
        {
            taskListDisplays[displayIndex].SetTaskItemDisplay(displayData);

            StartCoroutine(RecalculateWindowSize());
        }

        /// <summary>
        /// Explicit tasks suppress the completion check. A null or empty list loads the default
        /// tasks and lets the check run, so a stored callback may fire.
        /// </summary>
        public void UpdateQuestTask(List<QuestTaskDisplayData> taskDatas)
        {
            if(DEBUG)
            {
                if(taskDatas != null && taskDatas.Count > 0)
                {
                    Debug.Log($"Quest instruction window update quest task for: {taskDatas.Count} tasks. Task 0 = {taskDatas[0].questTaskNameConfig}");
                }
                else
                {
                    Debug.Log($"Quest instruction window update quest task for: {(taskDatas != null ? taskDatas.Count : 0)} tasks!");
                }
            }

            UpdateTasks(taskDatas);
            DisplayQuestTaskList(taskDatas == null || taskDatas.Count == 0);
        }

        /// <summary>
        /// Only a non-empty list is shown as given; null or empty falls back to SetDefaultTask.
        /// </summary>
        private void UpdateTasks(List<QuestTaskDisplayData> taskDatas)
        {
            if (taskDatas != null && taskDatas.Count > 0)
            {
                List<QuestTaskDisplayData> newTaskList = new List<QuestTaskDisplayData>();
                newTaskList.AddRange(taskDatas);
                ShowQuestTasks(newTaskList);
            }
            else
            {
                SetDefaultTask();
            }
        }

        /// <summary>
        /// Hides every pooled headline display, then requests one per task in list order and
        /// rebuilds questTasksDisplays to match.
        /// </summary>
        private void ShowQuestTasks(List<QuestTaskDisplayData> tasks)
        {
            Debug.Log("Show quest tasks: " + tasks.ToStringElements() + ".");

            if (questTasksPool == null)
            {
                questTasksPool = new ComponentPool<QuestTaskDisplay>(questTaskDisplay);
            }
            questTasksPool.SetPooledActive(false);
            questTasksDisplays.Clear();
            for (int i = 0; i < tasks.Count; i++)
            {
                QuestTaskDisplay task = questTasksPool.GetObj(questTaskDisplaysContainer);
                questTasksDisplays.Add(task);
                task.SetQuestTaskDisplay(tasks[i].questTaskNameConfig, tasks[i].questTaskDescriptionConfig);
            }
        }

        /// <summary>
        /// When visible is false, the name and icon are left as they were. A null icon hides the
        /// icon object.
        /// </summary>
        public void SetWindowHeader(bool visible, string name = "", Sprite icon = null)
        {
            if (DEBUG)
            {
                Debug.Log($"Quest instruction window set header: {name}");
            }
            windowHeader.SetActive(visible);
            if(visible)
            {
                windowName.text = name;
                windowIcon.gameObject.SetActive(icon != null);
                windowIcon.sprite = icon;
            }
        }

        /// <summary>
        /// Hides every pooled item and rebuilds the checklist: parts first, then sub-tasks. With 2
        /// parts and 3 sub-tasks, displays 0–1 are parts and 2–4 are sub-tasks.
        /// </summary>
        private void DisplayQuestTaskList(bool finishQuestWhenNoParts = true)
        {
            if (DEBUG)
            {
                UnityEngine.Debug.Log("Quest instruction window display task list");
            }

            taskListDisplays.Clear();
            questTasksItemsPool.SetPooledActive(false);

            for(int i = 0; i < partsToShow.Count; i++)
            {
                QuestTaskListItem item = questTasksItemsPool.GetObj(questTaskListContainer);
                taskListDisplays.Add(item);
                item.SetTaskItemDisplay(partsToShow[i]);
            }

            for(int i = 0; i < taskListItemsData.Count; i++)
            {
                AddTask(taskListItemsData[i]);
            }
            RefreshTasksWindow(finishQuestWhenNoParts);
        }

        /// <summary>
        /// Passes false so that emptying the lists here never fires the completion callback.
        /// </summary>
        public void ResetAllPartsInTask()
        {
            partsToShow.Clear();
            taskListItemsData.Clear();
            DisplayQuestTaskList(false);
        }

        /// <summary>
        /// Updates the parts counter and, when both lists are empty and finishing is allowed, runs
        /// the callback. At a workspace it runs only if WorkFinished returns true; with no
        /// workspace it always runs.
        /// </summary>
        private void RefreshTasksWindow(bool finishQuestWhenNoParts = false)
        {
            partsCounter.text = partsToShow.Count.ToString();
            partsCounterContainer.SetActive(partsToShow.Count > 0);

            StartCoroutine(RecalculateWindowSize());

            if (partsToShow.Count <= 0 && taskListItemsData.Count <= 0 && finishQuestWhenNoParts)
            {
                if (Player.CURRENT_WORKSPACE)
                {
                    if (Player.CURRENT_WORKSPACE.WorkFinished())
                    {
                        onTaskComplete?.Invoke();
                    }
                }
                else
                {
                    onTaskComplete?.Invoke();
                }
            }
        }

        /// <summary>
        /// Adds a display item only; callers keep taskListItemsData in step themselves.
        /// </summary>
        private void AddTask(TaskDisplayData task)
        {
            QuestTaskListItem newItem = questTasksItemsPool.GetObj(questTaskListContainer);
            taskListDisplays.Add(newItem);
            newItem.SetTaskItemDisplay(task);
        }

        /// <summary>
        /// Index is into taskListItemsData, not into the displays. An out-of-range index logs an
        /// error and does nothing. The entry is removed only when the cross-out animation calls
        /// back, and later indices then drop by one.
        /// </summary>
        public void CrossOutTask(int taskIndex)
        {
            isPartList = false;
            TaskDisplayData taskToCross = null;
            if (taskIndex > -1 && taskIndex < taskListItemsData.Count)
            {
                taskToCross = taskListItemsData[taskIndex];
            }
            else
            {
                Debug.LogError($"Cross out task failed, wrong index: {taskIndex}, current task count: {taskListItemsData.Count}");
            }

            if(taskToCross != null)
            {
                QuestTaskListItem task = GetTask(taskToCross);

                if(task != null)
                {
                    task.CrossOut(() =>
                    {
                        RemoveTaskFromList(task, taskToCross, taskListItemsData);
                    });
                }
            }
        }

        /// <summary>
        /// Does nothing, and never calls onCross, if no shown item matches the data.
        /// </summary>
        public void CrossOutTask(TaskDisplayData taskToCross, System.Action onCross)
        {
            isPartList = false;
            QuestTaskListItem task = GetTask(taskToCross);
            if (task != null)
            {
                task.CrossOut(() =>
                {
                    RemoveTaskFromList(task, taskToCross, taskListItemsData);
                    onCross?.Invoke();
                });
            }
        }

        /// <summary>
        /// Marks the cross-out as a part so that RemoveTaskFromList checks whether the part list is
        /// now empty.
        /// </summary>
        public void CrossOutTask(Part part)
        {
            isPartList = true;

            QuestTaskListItem task = GetTask(part);
            if (task != null)
            {
                task.CrossOut(() =>
                {
                    RemoveTaskFromList(task, part, partsToShow);
                });
            }
        }

        /// <summary>
        /// Silently skipped when no shown item matches.
        /// </summary>
        public void UpdateTaskAdditionalValue(TaskDisplayData taskToUpdate, string additionalValue)
        {
            QuestTaskListItem task = GetTask(taskToUpdate);
            if (task != null)
            {
                task.UpdateTaskAdditionalValue(additionalValue);
            }
        }

        private void RemoveTaskFromList(QuestTaskListItem taskToDisable, TaskDisplayData taskToRemove, List<TaskDisplayData> tasksList)
        {
            tasksList.Remove(taskToRemove);
            RemoveTaskFromList(taskToDisable);
        }

        private void RemoveTaskFromList(QuestTaskListItem taskToDisable, Part partToRemove, List<Part> partsList)
        {
            partsList.Remove(partToRemove);
            RemoveTaskFromList(taskToDisable);
        }

        /// <summary>
        /// When the last part is gone, the default headline tasks reload unless ignoreDefaultTask
        /// is set, and the flag is reset either way. The item is hidden but stays in
        /// taskListDisplays until the next rebuild.
        /// </summary>
        private void RemoveTaskFromList(QuestTaskListItem taskToDisable)
        {
            if (isPartList)
            {
                if (partsToShow.Count <= 0)
                {
                    if (!ignoreDefaultTask)
                    {
                        UpdateTasks(null);
                    }
                    ignoreDefaultTask = false;
                }
            }

            taskToDisable.gameObject.SetActive(false);
            RefreshTasksWindow(true);
        }

        /// <summary>
        /// Linear search returning the first display whose IsTask matches, or null.
        /// </summary>
        private QuestTaskListItem GetTask(TaskDisplayData task)
        {
            for (int i = 0; i < taskListDisplays.Count; i++)
            {
                if (taskListDisplays[i].IsTask(task))
                {
                    return taskListDisplays[i];
                }
            }

            return null;
        }

        private QuestTaskListItem GetTask(Part part)
        {
            for (int i = 0; i < taskListDisplays.Count; i++)
            {
                if (taskListDisplays[i].IsTask(part))
                {
                    return taskListDisplays[i];
                }
            }

            return null;
        }
    }

    /// <summary>
    /// Serializable, so headline tasks can also be set up in the inspector.
    /// </summary>
    [System.Serializable]
    public class QuestTaskDisplayData
    {
        public LocalizeConfig questTaskNameConfig;
        public LocalizeConfig questTaskDescriptionConfig;

        public QuestTaskDisplayData(LocalizeConfig nameConfig, LocalizeConfig descriptionConfig = null)
        {
            questTaskNameConfig = nameConfig;
            questTaskDescriptionConfig = descriptionConfig;
        }

        /// <summary>
        /// Only an exactly empty description key gives a null description, which is why "" is the
        /// default.
        /// </summary>
        public QuestTaskDisplayData(string locKeyName, string locKeyDescription = "")
        {
            questTaskNameConfig = new LocalizeConfig(locKeyName);
            if(locKeyDescription == "")
            {
                questTaskDescriptionConfig = null;
            }
            else
            {
                questTaskDescriptionConfig = new LocalizeConfig(locKeyDescription);
            }
        }

        /// <summary>
        /// Used by the debug logs that print the task list.
        /// </summary>
        public override string ToString()
        {
            return $"Quest task display data, name: {questTaskNameConfig}, descr: {questTaskDescriptionConfig}";
        }
    }
}
