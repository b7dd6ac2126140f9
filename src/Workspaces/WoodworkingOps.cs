/*
 * Runs a woodworking job for the current gun as a sequence of steps held in
 * Player.INSTANCE.woodworkingState: marking the block, removing the parts template, turning on the
 * saw, cutting, filing each part, sanding each part and collecting the finished parts. TryEnter
 * shows an operation window or resumes a job in progress, StartCreatingParts picks the matching
 * MakeWoodenPart and enters the workspace, and the workspace's enter event leads to
 * SetPrepareTask. SetPrepareTask reads the current step and unblocks the needed tool or machine,
 * sets the cameras and shows the task. Tool pick-up and put-down events and block callbacks move
 * the step forward and call SetPrepareTask again. Filing, sanding and collecting share
 * currentParts, currentlyWorkingOnPart and currentFinishedPartStatus, which each stage resets
 * before it starts.
 */
using UserInterface;
using Controllers;
using FMODUnity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Cinemachine;
using CyriLin;
using static CyriLin.WoodBlock;
using System;
using EPOOutline;
using I2.Loc;

namespace Workspaces
{
    public class WoodworkingOps : MachineOperations
    {
        /// <summary>
        /// Singleton reference. Awake keeps the first instance, and any later instance logs an
        /// error and disables itself.
        /// </summary>
        public static WoodworkingOps INSTANCE;

        /// <summary>
        /// SetFocusOnWholeTable empties this group and refills it.
        /// </summary>
        private CinemachineTargetGroup CTargetGroup => mWorkspace.CTargetGroup;

        /// <summary>
        /// Time given to the block when it enables template removal and cutting.
        /// </summary>
        public float MoveToCutTime = 0.5f;
        public float CutTime = 5f;
        /// <summary>
        /// Passed to EnableBlockCutting as the cutting speed.
        /// </summary>
        public float CuttingSpeed = 0.1f;
        /// <summary>
        /// Used for every part move in MovePart and for the parts collection step.
        /// </summary>
        public float MovingSpeed = 1f;
        public float RotatingSpeed = 100f;
        public float PlayerMoveSpeed = 0.5f;

        public Workspace mWorkspace;
        public MachineControl SawBladeCtrl;
        public Marker mMarker;
        public FileForWoodShaping mFile;
        public SandPaperVC mSandPaper;
        public Transform ViseLocator;
        public Outlinable DrillOutline;
        [SerializeField] private CinemachineVirtualCamera CVTopCam;
        [SerializeField] private CinemachineVirtualCamera CVBandsawLeverCam;
        [SerializeField] private CinemachineVirtualCamera CVBandsawCam;
        [SerializeField] private CinemachineVirtualCamera CVCollectingCam;
        [SerializeField] private Transform bandsaw;
        [SerializeField] private float MinSizeForFocus = 0.05f;
        /// <summary>
        /// One operation per gun template. CurrentWoodOperation returns the first entry whose
        /// gunTemplate matches, and Awake flattens the part templates of all entries into
        /// canMakeParts.
        /// </summary>
        public List<MakeWoodenPart> woodenPartsOperations = new List<MakeWoodenPart>();

        public ParticleCtrl[] CuttingParticles;

        /// <summary>
        /// Operation for the gun in progress. StartCreatingParts and RestoreBlockState set it, and
        /// it is set back to null once the last part is collected. Most table methods use it
        /// without a null check, so they depend on it being set while the player works here.
        /// </summary>
        private MakeWoodenPart currentOperation;
        /// <summary>
        /// Tool held after a click pick. Cancel and LeaveTable put it down, and PutDownTool and
        /// ResetTools clear it.
        /// </summary>
        private Tool clickPickedTool;
        /// <summary>
        /// Sub-task shown under the main task. CrossOutTask receives it together with the callback
        /// that runs once it is crossed out.
        /// </summary>
        private TaskDisplayData prepareTask;
        /// <summary>
        /// Holds the completion check of the current tool stage.
        /// </summary>
        private Func<bool> workOnPartsFinished;
        /// <summary>
        /// Index into currentParts. It goes up after each part is finished or collected, and when
        /// it equals currentParts.Count the stage is complete.
        /// </summary>
        private int currentlyWorkingOnPart;
        private List<Part> currentParts = new List<Part>();
        private List<Template> canMakeParts = new List<Template>();
        /// <summary>
        /// Created on first use as a separate object that copies a tool's pose, so the camera stays
        /// on a fixed point and does not follow the tool.
        /// </summary>
        private GameObject focusTarget;
        /// <summary>
        /// Callback handed to the tool during Cancel. PutDownTool removes it from the tool's
        /// OnPutDownEvent and clears it.
        /// </summary>
        private UnityAction currentCancelFinish;
        /// <summary>
        /// Chosen by Cancel and read by FinishCancel when the camera is moved back.
        /// </summary>
        private Transform cameraTarget;
        private FMOD.Studio.EventInstance sawSound;
        /// <summary>
        /// Status written to each part when its work ends: shaped when filing, sanded when sanding
        /// and collected when collecting.
        /// </summary>
        private CreatedPartStatus currentFinishedPartStatus;
        /// <summary>
        /// Gun whose parts are placed on the block after cutting or when the block is restored.
        /// </summary>
        private Gun partsGun;
        /// <summary>
        /// Latest part-move coroutine. Cancel and LeaveTable stop it so a part does not keep moving
        /// after the table is reset.
        /// </summary>
        private Coroutine movingRoutine;

        /// <summary>
        /// Checks that dependencies are assigned and only logs if some are missing. Then it
        /// registers the singleton, subscribes to the pick-up, click-pick and put-down events of
        /// the marker, file and sandpaper, and hooks the workspace enter event.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            if (SawBladeCtrl == null || mMarker == null || mFile == null || mSandPaper == null || ViseLocator == null
                || DrillOutline == null || CuttingParticles.Length == 0 || CVTopCam == null || mWorkspace.CVCCam == null)
            {
                Debug.LogError($"{this} doesn't have dependencies!");
            }

            if (INSTANCE == null)
            {
                INSTANCE = this;
            }
            else
            {
                Debug.LogError($"{this} has duplicate!");
                enabled = false;
            }

            if (mMarker != null)
            {
                mMarker.OnPickUpEvent.AddListener(MarkerPicked);
                mMarker.OnClickPickEvent.AddListener(MarkerClickPicked);
                mMarker.OnPutDownEvent.AddListener(PutDownMarker);
            }

            if (mFile != null)
            {
                mFile.OnPickUpEvent.AddListener(FilePicked);
                mFile.OnClickPickEvent.AddListener(FileClickedPicked);
                mFile.OnPutDownEvent.AddListener(PutDownFile);
            }

            if (mSandPaper != null)
            {
                mSandPaper.OnPickUpEvent.AddListener(SandPaperPicked);
                mSandPaper.OnClickPickEvent.AddListener(SandPaperClickedPicked);
                mSandPaper.OnPutDownEvent.AddListener(PutDownSandPaper);
            }

            // Entering the workspace calls OnMachineEnter, which starts the step sequence.
            mWorkspace.PlayerEnteredEvent.AddListener(OnMachineEnter);


            // Collects every part template the operations can make. For example, two operations
            // with 3 and 2 part elements give 5 entries, and duplicates are kept.
            for (int i = 0; i < woodenPartsOperations.Count; i++)
            {
                for (int j = 0; j < woodenPartsOperations[i].Block.PartElements.Count; j++)
                {
                    canMakeParts.Add(woodenPartsOperations[i].Block.PartElements[j].mIOP.mTemplate);
                }
            }
        }

        protected override void Update()
        {
            base.Update();
        }

        /// <summary>
        /// Returns true only when four things hold: a current gun exists, an operation matches its
        /// template, GunManager reports destroyed wooden parts or parts to custom make, and the
        /// operation can perform at least one configuration entry of the gun.
        /// </summary>
        public override bool CanWorkIn()
        {
            Gun g = Quest.CURRENT_GUN;
            if (g == null)
            {
                return false;
            }

            MakeWoodenPart part = CurrentWoodOperation(g.mTemplate);
            if (part == null)
            {
                return false;
            }

            if (!GunManager.INSTANCE.AreDestroyedWoodenParts(g) && !GunManager.INSTANCE.ArePartsToWoodCustomMake(g))
            {
                return false;
            }

            for (int a = 0; a < g.Configuration.Count; a++)
            {
                if (part.CanBePerformed(g.Configuration[a]))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Replaces all group targets with the interaction locator, using weight 1 and radius 0.5.
        /// </summary>
        private void SetFocusOnWholeTable()
        {
            CTargetGroup.m_Targets = new CinemachineTargetGroup.Target[0];
            CTargetGroup.AddMember(mWorkspace.InteractionLocator, 1f, 0.5f);
        }

        /// <summary>
        /// Linear search where the first match wins. It returns null when no operation matches.
        /// </summary>
        private MakeWoodenPart CurrentWoodOperation(TemplGun template)
        {
            for (int a = 0; a < woodenPartsOperations.Count; a++)
            {
                if (woodenPartsOperations[a].gunTemplate == template)
                {
                    return woodenPartsOperations[a];
                }
            }
            return null;
        }

        public bool CanMakePart(Template partTemplate)
        {
            return canMakeParts.Contains(partTemplate);
        }

        /// <summary>
        /// Every path returns false, including the one that opens the window. The workspace is
        /// entered later through StartCreatingParts.
        /// </summary>
        public override bool TryEnter()
        {
            if (RunningOp != null)
            {
                Debug.LogError($"Op already running!");
                return false;
            }

            if (!Quest.CURRENT_GUN)
            {
                Debug.LogError($"No gun!");
                return false;
            }

            ShowPartsCreationWindow();
            return false;
        }

        /// <summary>
        /// When a job is already under way (the step is not NONE), it resumes at once with the
        /// substance stored on the player. Otherwise it builds the operation list for the machine
        /// window.
        /// </summary>
        private void ShowPartsCreationWindow()
        {
            if (Player.INSTANCE.woodworkingState != WoodworkingState.NONE)
            {
                StartCreatingParts(Quest.CURRENT_GUN, Player.INSTANCE.selectedSpecificSubstance);
            }
            else
            {
                List<MachineOperationData> operationDatas = new List<MachineOperationData>();
                // Position of the last available entry. Available entries are inserted at the
                // front in order, and the others are appended. For example, with A unavailable, B
                // and C available and D unavailable, the list grows [A], [B,A], [B,C,A],
                // [B,C,A,D].
                int currentQuestGunIdx = -1;

                for (int i = 0; i < woodenPartsOperations.Count; i++)
                {
                    MachineOperationData data = new MachineOperationData
                    {
                        operationName = woodenPartsOperations[i].gunTemplate.GunName,
                        operationDescription = LocalizationManager.GetTranslation("Workspace/L_WOODWORKING_PROCESS") + " " + woodenPartsOperations[i].gunTemplate.GunName,
                        partName = "",
                        workMode = MachineWorkMode.create,
                        operationImage = woodenPartsOperations[i].gunTemplate.UISprite,
                        isOperationAvailable = woodenPartsOperations[i].gunTemplate == Quest.CURRENT_GUN.mTemplate,
                        operationAction = () => { StartCreatingPart(Quest.CURRENT_GUN); }
                    };
                    if (!data.isOperationAvailable)
                    {
                        operationDatas.Add(data);
                    }
                    else
                    {
                        currentQuestGunIdx++;
                        operationDatas.Insert(currentQuestGunIdx, data);
                    }
                }

                ManageEvents.ShowMachineWindow.Invoke(this, operationDatas, false);
            }
        }

        /// <summary>
        /// Uses the first required substance of the current quest, or woodRemade when the quest
        /// lists none.
        /// </summary>
        private void StartCreatingPart(Gun gun)
        {
            SpecificSubstance substance = SpecificSubstance.undefined;

            if (Quest.CURRENT_QUEST.RequiredSubstances.Count > 0)
            {
                substance = Quest.CURRENT_QUEST.RequiredSubstances[0].RequiredSubstance;
            }
            else
            {
                substance = SpecificSubstance.woodRemade;
            }
            StartCreatingParts(gun, substance);
        }

        /// <summary>
        /// Picks the operation and stores the substance on the player before entering, because
        /// entering triggers OnMachineEnter. If no operation matched, OnMachineEnter logs an error
        /// and leaves the workspace.
        /// </summary>
        public void StartCreatingParts(TemplGun t, SpecificSubstance partsSubstance)
        {
            currentOperation = null;
            currentOperation = CurrentWoodOperation(t);
            Player.INSTANCE.selectedSpecificSubstance = partsSubstance;
            mWorkspace.Enter();
        }

        public void StartCreatingParts(Gun gun, SpecificSubstance partsSubstance = SpecificSubstance.undefined)
        {
            partsGun = null;
            partsGun = gun;
            StartCreatingParts(gun.mTemplate, partsSubstance);
        }

        /// <summary>
        /// Blocks all tools and stops the saw first. SetPrepareTask then unblocks only what the
        /// current step needs, and TryLeaveTable becomes the leave handler for the workspace
        /// buttons.
        /// </summary>
        private void OnMachineEnter()
        {
            if (currentOperation != null)
            {
                mMarker.BlockTool(true);
                SawBladeCtrl.SetControl(0, 0, 0, false);
                mFile.BlockTool(true);
                mSandPaper.BlockTool(true);
                SetPrepareTask(true);
                ManageEvents.SetWorkspaceButtons.Invoke(false, TryLeaveTable, null);
            }
            else
            {
                Debug.LogError($"no operation for current gun");
                mWorkspace.Leave();
            }
        }

        /// <summary>
        /// Maps the step to the status that existing parts already have. For example, during
        /// partsShapeing the parts are rough, and during partsSanding they are shaped. Steps before
        /// cutting give none.
        /// </summary>
        private CreatedPartStatus PartsStatus()
        {
            switch (Player.INSTANCE.woodworkingState)
            {
                case WoodworkingState.partsShapeing:
                    return CreatedPartStatus.rough;
                case WoodworkingState.partsSanding:
                    return CreatedPartStatus.shaped;
                case WoodworkingState.partsCreated:
                    return CreatedPartStatus.sanded;
                default:
                    return CreatedPartStatus.none;
            }
        }

        /// <summary>
        /// Rebuilds the block from the saved step. partsCut is moved back to templateRemoved, so a
        /// restored job starts again from turning on the saw.
        /// </summary>
        public void RestoreBlockState(Gun gun)
        {
            if (Player.INSTANCE.woodworkingState == WoodworkingState.partsCut)
            {
                Player.INSTANCE.woodworkingState = WoodworkingState.templateRemoved;
            }

            ResetTools();
            partsGun = null;
            partsGun = gun;

            currentOperation = null;
            currentOperation = CurrentWoodOperation(gun.mTemplate);

            // Parts are set before Init so the block starts with parts that match the saved step.
            currentOperation.Block.SetParts(gun, PartsStatus());
            currentOperation.Block.Init(this, Player.INSTANCE.woodworkingState, true);
        }

        /// <summary>
        /// Stops any part move and resets the block for the current step. If a tool is held from a
        /// click pick, the camera refocus waits for the put-down through FinishCancel. Otherwise it
        /// refocuses at once and refreshes the task without reinitialising the block. Returns false
        /// when there is no operation.
        /// </summary>
        public override bool Cancel()
        {
            if (currentOperation != null)
            {
                if (movingRoutine != null)
                {
                    StopCoroutine(movingRoutine);
                    movingRoutine = null;
                }
                StartCoroutine(currentOperation.Block.ResetBlock(Player.INSTANCE.woodworkingState, this, false));

                // Default target is the wood object. When a tool is held, the focus object placed
                // at the tool is used instead.
                cameraTarget = currentOperation.Block.WoodObj.transform;
                if (clickPickedTool != null)
                {
                    cameraTarget = focusTarget.transform;
                    currentCancelFinish = FinishCancel;
                    clickPickedTool.PutDownTool(currentCancelFinish);
                }
                else
                {
                    FinishCancel();
                    SetPrepareTask(false);
                }
                return true;
            }
            return false;
        }

        private void FinishCancel()
        {
            ManageEvents.CameraFocusEvent.Invoke(cameraTarget, -1f, 0.5f);
        }

        private void TryLeaveTable()
        {
            StartCoroutine(LeaveTable());
        }

        /// <summary>
        /// Resets the block with its leave flag set, moves partsCut back to templateRemoved, puts
        /// down any held tool and resets all tools. It then waits frame by frame while
        /// Player.TRANSITIONS_BLOCKED is true before leaving.
        /// </summary>
        private IEnumerator LeaveTable()
        {
            if (movingRoutine != null)
            {
                StopCoroutine(movingRoutine);
                movingRoutine = null;
            }

            if (currentOperation != null)
            {
                WoodworkingState state = Player.INSTANCE.woodworkingState;
                StartCoroutine(currentOperation.Block.ResetBlock(state, this, true));
            }

            if (Player.INSTANCE.woodworkingState == WoodworkingState.partsCut)
            {
                Player.INSTANCE.woodworkingState = WoodworkingState.templateRemoved;
            }

            if (clickPickedTool != null)
            {
                clickPickedTool.PutDownTool(null);
            }

            ResetTools();

            while (Player.TRANSITIONS_BLOCKED)
            {
                yield return null;
            }
            mWorkspace.Leave();
        }

        /// <summary>
        /// Returns the marker, saw, file and sandpaper to their reset state and stops the saw
        /// sound. It also sets all four virtual camera priorities to 0 so none of them overrides
        /// the main camera.
        /// </summary>
        private void ResetTools()
        {
            mMarker.ResetTool();

            SawBladeCtrl.SetControl(0, 0, 0, false);
            SawBladeCtrl.Reset();
            StopSawSound();

            mFile.ResetTool();

            mSandPaper.ResetTool();

            clickPickedTool = null;

            CVTopCam.Priority = 0;
            CVBandsawLeverCam.Priority = 0;
            CVBandsawCam.Priority = 0;
            CVCollectingCam.Priority = 0;
        }

        /// <summary>
        /// Central step dispatcher. It returns at once unless the player is at this workspace. Each
        /// case sets the sub-task, title, an optional tool with its setup action or a machine, and
        /// the camera. partsCreated goes straight to collecting, and the progress calls report 1 to
        /// 4 of 4 stages.
        /// </summary>
        private void SetPrepareTask(bool refreshBlock = true)
        {
            if (Player.CURRENT_WORKSPACE != mWorkspace)
            {
                return;
            }

            LocalizeConfig title = null;
            LocalizeConfig description = null;
            CyriLin.HandTool tool = null;
            Action setupTool = null;
            MachineControl machine = null;

            prepareTask = null;

            // The block is reinitialised only when it is active and refreshBlock is true. Callers
            // that have just reset or changed the block pass false.
            if (currentOperation.Block.gameObject.activeSelf && refreshBlock)
            {
                currentOperation.Block.Init(this, Player.INSTANCE.woodworkingState, false);
            }

            switch (Player.INSTANCE.woodworkingState)
            {
                case WoodworkingState.NONE:
                    prepareTask = new TaskDisplayData("GAME_UI/L_QUEST_TASK_PICKUP_MARKER");
                    title = new LocalizeConfig("Workspace/L_QUEST_PREPARE_DRAW_PARTS_ON_WOOD");
                    tool = mMarker;
                    setupTool = () =>
                    {
                        mMarker.Setup(currentOperation.Block, WoodBlockMarked);
                    };
                    SetFocusOnWholeTable();
                    break;
                case WoodworkingState.marker:
                    // While the marker is in hand, only the title and description are shown and
                    // the top camera takes over with priority 200. If the marker is not in hand,
                    // this step acts like NONE and asks the player to pick it up.
                    if (Tool.IN_HAND_TOOL != null && Tool.IN_HAND_TOOL == mMarker)
                    {
                        title = new LocalizeConfig("GAME_UI/L_QUEST_TASK_MARK_OUTLINE");
                        description = new LocalizeConfig("GAME_UI/L_QUEST_TASK_MARK_OUTLINE_DESCRIPTION");
                        SetFocusOnWholeTable();
                        CVTopCam.Priority = 200;
                    }
                    else
                    {
                        prepareTask = new TaskDisplayData("GAME_UI/L_QUEST_TASK_PICKUP_MARKER");
                        title = new LocalizeConfig("Workspace/L_QUEST_PREPARE_DRAW_PARTS_ON_WOOD");
                        tool = mMarker;
                        setupTool = () =>
                        {
                            mMarker.Setup(currentOperation.Block, WoodBlockMarked);
                        };
                        SetFocusOnWholeTable();
                    }
                    break;
                case WoodworkingState.markerReady:
                    prepareTask = new TaskDisplayData("GAME_UI/L_QUEST_TASK_REMOVE_PARTS_TEMPLATE");
                    title = new LocalizeConfig("Workspace/L_QUEST_REMOVE_PARTS_TEMPLATE");
                    // Enables template removal. When it is done, the sub-task is crossed out and
                    // PartsTemplateRemoved moves on to templateRemoved.
                    StartCoroutine(currentOperation.Block.EnablePartsTemplateToRemove(MoveToCutTime, () =>
                    {
                        ManageEvents.CrossOutTask.Invoke(prepareTask, PartsTemplateRemoved);
                    }));
                    SetFocusOnWholeTable();
                    break;
                case WoodworkingState.templateRemoved:
                    prepareTask = new TaskDisplayData("GAME_UI/L_QUEST_TASK_TURN_ON_SAW");
                    title = new LocalizeConfig("Workspace/L_QUEST_PREPARE_SAW");
                    machine = SawBladeCtrl;
                    // Turning the saw on calls SawTurnedOn, which moves on to partsCut.
                    machine.SetOnTarget(SawTurnedOn);
                    // The listener is removed before it is added, so repeated visits keep a single
                    // saw sound listener.
                    machine.AdditionalOnClickEvent.RemoveListener(StartSawSound);
                    machine.AdditionalOnClickEvent.AddListener(StartSawSound);

                    CVTopCam.Priority = 0;
                    CVBandsawLeverCam.Priority = 200;

                    mWorkspace.NotifyPlayerPartsProgress(1, 4);
                    break;
                case WoodworkingState.partsCut:
                    prepareTask = new TaskDisplayData("GAME_UI/L_QUEST_TASK_CUT_OUT_PARTS");
                    title = new LocalizeConfig("Workspace/L_QUEST_CUT_WOODEN_PARTS");
                    // The block calls BeginCutting when the player starts the cut. refreshBlock is
                    // passed on to the block.
                    currentOperation.Block.EnableBlockCutting(MoveToCutTime, CuttingSpeed, BeginCutting, refreshBlock);
                    break;
                case WoodworkingState.partsShapeing:
                    prepareTask = new TaskDisplayData("GAME_UI/L_QUEST_TASK_PICKUP_FILE");
                    title = new LocalizeConfig("Workspace/L_QUEST_PREPARE_SHAPE_PART");
                    tool = mFile;
                    setupTool = () =>
                    {
                        // The file first targets the first part element. ShapePart later points it
                        // at each part in turn.
                        mFile.SetTarget(currentOperation.Block.PartElements[0].mShapeable);
                    };
                    SetFocusOnWholeTable();
                    mWorkspace.NotifyPlayerPartsProgress(2, 4);
                    break;
                case WoodworkingState.partsSanding:
                    prepareTask = new TaskDisplayData("GAME_UI/L_QUEST_TASK_PICKUP_SANDPAPER");
                    title = new LocalizeConfig("Workspace/L_QUEST_PREPARE_SAND_PART");
                    tool = mSandPaper;
                    setupTool = () =>
                    {
                        mSandPaper.SetTarget(currentOperation.Block.PartElements[0].mShapeable);
                    };
                    SetFocusOnWholeTable();
                    mWorkspace.NotifyPlayerPartsProgress(3, 4);
                    break;
                case WoodworkingState.partsCreated:
                    // Collecting replaces the normal task display, so it returns before
                    // ShowPrepareTask.
                    BeginCollectingParts();
                    mWorkspace.NotifyPlayerPartsProgress(4, 4);
                    return;
                default:
                    break;
            }
            ShowPrepareTask(title, description, tool, setupTool, machine);
        }

        /// <summary>
        /// Shows the task, then unblocks the tool and runs its setup before choosing a camera
        /// target. A machine overrides the tool's focus point, and the wood object is the fallback
        /// when neither is given.
        /// </summary>
        private void ShowPrepareTask(LocalizeConfig prepareConfig, LocalizeConfig prepareDescription, CyriLin.HandTool tool = null, Action setupTool = null, MachineControl machine = null)
        {
            ShowPrepareTask(new QuestTaskDisplayData(prepareConfig, prepareDescription));
            Transform cameraFocusTarget = null;
            if (tool)
            {
                tool.BlockTool(false);
                setupTool?.Invoke();
                cameraFocusTarget = FocusTarget(tool.transform);
            }
            if (machine)
            {
                machine.SetControl(1, 0, 1, true);
                cameraFocusTarget = machine.transform;
            }
            if (cameraFocusTarget == null && currentOperation != null)
            {
                cameraFocusTarget = currentOperation.Block.WoodObj.transform;
            }
            if (cameraFocusTarget)
            {
                ManageEvents.CameraFocusEvent.Invoke(cameraFocusTarget, -1f, 0.5f);
            }
        }

        /// <summary>
        /// Moves the shared focus object to the given pose and parents it to this object's parent.
        /// It copies the pose only once and does not follow the target afterwards.
        /// </summary>
        private Transform FocusTarget(Transform primaryTarget)
        {
            if (focusTarget == null)
            {
                focusTarget = new GameObject("FocusTarget");
                focusTarget.transform.SetParent(transform.parent);
            }
            focusTarget.transform.position = primaryTarget.position;
            focusTarget.transform.rotation = primaryTarget.rotation;
            return focusTarget.transform;
        }

        /// <summary>
        /// The sub-task is uncrossed so that a task crossed out earlier shows as open again.
        /// </summary>
        private void ShowPrepareTask(QuestTaskDisplayData taskData)
        {
            List<TaskDisplayData> additionalTasks = null;
            if (prepareTask != null)
            {
                additionalTasks = new List<TaskDisplayData>() { prepareTask };
                prepareTask.Task.Uncross();
            }
            ManageEvents.ShowQuestTaskWithSubTasksInWorkspaceWindow.Invoke(mWorkspace, taskData, additionalTasks, null);
        }

        private void MarkerPicked()
        {
            ToolPicked(BeginMarkingPartsOnWood);
        }

        private void FilePicked()
        {
            ToolPicked(BeginShapeingParts);
        }

        private void SandPaperPicked()
        {
            ToolPicked(BeginSandingParts);
        }

        /// <summary>
        /// The onPick action runs as the callback of crossing out the pick-up sub-task, so each
        /// tool stage starts after that task is crossed out.
        /// </summary>
        private void ToolPicked(Action onPick)
        {
            ManageEvents.CrossOutTask.Invoke(prepareTask, onPick);
            SetFocusOnWholeTable();
        }

        private void ToolClickedPicked(Tool tool)
        {
            clickPickedTool = tool;
        }

        /// <summary>
        /// Click-picking the marker sets the marker step and activates the block if it is hidden.
        /// </summary>
        private void MarkerClickPicked(Tool tool)
        {
            ToolClickedPicked(tool);

            Player.INSTANCE.woodworkingState = WoodworkingState.marker;
            if (!currentOperation.Block.gameObject.activeSelf)
            {
                currentOperation.Block.Init(this, Player.INSTANCE.woodworkingState, true);
            }
        }

        /// <summary>
        /// Sets up the filing stage: it uses the shaping check, targets shaped status, lists the
        /// parts that are still rough and starts at index 0.
        /// </summary>
        private void FileClickedPicked(Tool tool)
        {
            ToolClickedPicked(tool);
            workOnPartsFinished = IsShapeingCompleted;
            currentFinishedPartStatus = CreatedPartStatus.shaped;
            currentParts = currentOperation.Block.RelatedParts(CreatedPartStatus.rough);
            currentlyWorkingOnPart = 0;
        }

        /// <summary>
        /// Same setup as filing, but it lists shaped parts and finishes them as sanded.
        /// </summary>
        private void SandPaperClickedPicked(Tool tool)
        {
            ToolClickedPicked(tool);
            workOnPartsFinished = IsSandingCompleted;
            currentFinishedPartStatus = CreatedPartStatus.sanded;
            currentParts = currentOperation.Block.RelatedParts(CreatedPartStatus.shaped);
            currentlyWorkingOnPart = 0;
        }

        /// <summary>
        /// Activates the block if needed, highlights it, focuses the camera on the wood and
        /// refreshes the task. It then uses the marker's own completion check as
        /// workOnPartsFinished.
        /// </summary>
        private void BeginMarkingPartsOnWood()
        {
            WoodBlock block = currentOperation.Block;
            if (!block.gameObject.activeSelf)
            {
                block.Init(this, Player.INSTANCE.woodworkingState, true);
            }
            block.HighlightContinuous(true);
            ManageEvents.CameraFocusEvent.Invoke(block.WoodObj.transform, -1f, 0.5f);
            SetPrepareTask();
            workOnPartsFinished = mMarker.ToolWorkFinished;
        }

        /// <summary>
        /// Called by the marker once marking is done. It puts the marker down, removes the
        /// highlight and records that the block is marked.
        /// </summary>
        private void WoodBlockMarked()
        {
            mMarker.PutDown();
            currentOperation.Block.HighlightContinuous(false);
            currentOperation.Block.SetMarkCompleted();
        }

        private void PartsTemplateRemoved()
        {
            Player.INSTANCE.woodworkingState = WoodworkingState.templateRemoved;
            SetPrepareTask();
        }

        private void SawTurnedOn()
        {
            Player.INSTANCE.woodworkingState = WoodworkingState.partsCut;
            SetPrepareTask();
        }

        /// <summary>
        /// Subscribes to the block's cutting progress and finish events and turns off the block
        /// collider. It then clears the marker modifier's level and finished flag, starts the cut
        /// at 0 and switches from the lever camera to the bandsaw camera.
        /// </summary>
        private void BeginCutting()
        {
            WoodBlock block = currentOperation.Block;
            block.UpdateCutting.AddListener(UpdateCutting);
            block.CuttingFinished.AddListener(CuttingFinished);

            block.EnableBlockCollider(false);

            mMarker.mMarkerModifier.TargetLevel = 0;
            mMarker.mMarkerModifier.SetFinished(false);

            block.Cut(0f);

            CVBandsawLeverCam.Priority = 0;
            CVBandsawCam.Priority = 200;
        }

        /// <summary>
        /// Each progress update emits every cutting particle system and clears marker marks near
        /// the saw edge of the block.
        /// </summary>
        private void UpdateCutting(WoodBlock block)
        {
            for (int i = 0; i < CuttingParticles.Length; i++)
            {
                CuttingParticles[i].RequestEmit();
            }
            mMarker.ClearNearSaw(block.LocatorSawEdge.position, block);
        }

        /// <summary>
        /// Moves on to partsShapeing before SetParts, so PartsStatus gives rough for the new parts.
        /// After the sub-task is crossed out, SetPrepareTask shows the file stage. The uncut wood
        /// is hidden, and the saw, its camera and its sound are stopped.
        /// </summary>
        private void CuttingFinished(WoodBlock block)
        {
            Player.INSTANCE.woodworkingState = WoodworkingState.partsShapeing;
            block.SetParts(partsGun, PartsStatus());

            ManageEvents.CrossOutTask.Invoke(prepareTask, () => { SetPrepareTask(); });
            block.WoodObj.SetActive(false);

            SawBladeCtrl.SetControl(0, 0, 0, false);
            CVBandsawCam.Priority = 0;
            StopSawSound();
        }

        /// <summary>
        /// Creates a new instance on each lever click, attaches it to the bandsaw transform and
        /// starts it.
        /// </summary>
        private void StartSawSound()
        {
            sawSound = RuntimeManager.CreateInstance(AudioController.workshopSoundsDictionary[WorkshopSounds.woodworkingSaw]);
            sawSound.AttachInstanceToGameObject(bandsaw);
            sawSound.start();
        }

        /// <summary>
        /// Stops the sound with fade-out and releases it only while it is playing.
        /// </summary>
        private void StopSawSound()
        {
            if (sawSound.IsPlaying() == true)
            {
                sawSound.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                sawSound.release();
            }
        }

        /// <summary>
        /// Lists the parts to shape in the table quest view, overrides the default task display and
        /// starts the per-part loop.
        /// </summary>
        private void BeginShapeingParts()
        {
            ManageEvents.ShowTableQuests.Invoke(mWorkspace,
                new QuestTaskDisplayData("GAME_UI/L_QUEST_CREATE_WOODEN_PARTS", "GAME_UI/L_QUEST_CREATE_WOODEN_PARTS_SHAPE_DESCRIPTION"), currentParts, null);
            ManageEvents.OverrideIgnoreDefaultTask.Invoke(true);
            StartShapeingParts();
        }

        /// <summary>
        /// Loop driven by callbacks. Each part moves to the interaction locator, and ShapePart runs
        /// when it arrives. When the file work is done, PartWorkFinished returns the part, raises
        /// the index and calls this method again. For example, with 3 rough parts it runs 3 rounds,
        /// and on the fourth call it puts the file down.
        /// </summary>
        private void StartShapeingParts()
        {
            SetFocusOnWholeTable();
            if (currentlyWorkingOnPart < currentParts.Count)
            {
                WoodBlock.PartComponents part = currentOperation.Block.GetPart(currentParts[currentlyWorkingOnPart]);

                MovePart(mWorkspace.InteractionLocator, part, () => { ShapePart(part); }, true);
            }
            else
            {
                mFile.PutDown();
            }
        }

        /// <summary>
        /// The completion callback captures the part, so PartWorkFinished gets the right part even
        /// though the index changes.
        /// </summary>
        private void ShapePart(WoodBlock.PartComponents part)
        {
            mFile.Init(() => { PartWorkFinished(StartShapeingParts, part.RelatedPart); }, part.mShapeable);
        }

        private void BeginSandingParts()
        {
            ManageEvents.ShowTableQuests.Invoke(mWorkspace,
                new QuestTaskDisplayData("GAME_UI/L_QUEST_CREATE_WOODEN_PARTS", "GAME_UI/L_QUEST_CREATE_WOODEN_PARTS_SAND_DESCRIPTION"), currentParts, null);
            ManageEvents.OverrideIgnoreDefaultTask.Invoke(true);
            StartSandingParts();
        }

        /// <summary>
        /// Same loop as StartShapeingParts, using the sandpaper and SandPart.
        /// </summary>
        private void StartSandingParts()
        {
            SetFocusOnWholeTable();
            if (currentlyWorkingOnPart < currentParts.Count)
            {
                WoodBlock.PartComponents part = currentOperation.Block.GetPart(currentParts[currentlyWorkingOnPart]);

                MovePart(mWorkspace.InteractionLocator, part, () => { SandPart(part); }, true);
            }
            else
            {
                mSandPaper.PutDown();
            }
        }

        private void SandPart(WoodBlock.PartComponents part)
        {
            mSandPaper.Init(() => { PartWorkFinished(StartSandingParts, part.RelatedPart); }, part.mShapeable);
        }

        /// <summary>
        /// Does nothing unless the player is at this table. Otherwise it lists the sanded parts,
        /// sets collected as the target status, restarts the index and lets the block handle
        /// collection, calling FinishCollectingParts once per collected part.
        /// </summary>
        private void BeginCollectingParts()
        {
            if (Player.CURRENT_WORKSPACE != mWorkspace)
            {
                return;
            }

            currentFinishedPartStatus = CreatedPartStatus.collected;
            currentParts = currentOperation.Block.RelatedParts(CreatedPartStatus.sanded);
            currentOperation.Block.DisableParts(CreatedPartStatus.collected);
            currentlyWorkingOnPart = 0;
            ManageEvents.ShowTableQuests.Invoke(mWorkspace,
                new QuestTaskDisplayData("GAME_UI/L_QUEST_CREATE_WOODEN_PARTS", "GAME_UI/L_QUEST_CREATE_WOODEN_PARTS_TAKE_CREATED_PARTS"), currentParts, null);
            currentOperation.Block.EnableCollectingParts(MovingSpeed, RotatingSpeed, FinishCollectingParts);

            CVCollectingCam.Priority = 200;
        }

        /// <summary>
        /// Marks each collected part and counts it. When the count reaches currentParts.Count, for
        /// example on the second call with 2 parts, the operation produces its output with the
        /// selected substance. The block is then released, the step and substance are cleared and
        /// jobFinished is raised.
        /// </summary>
        private void FinishCollectingParts(Part part)
        {
            ManageEvents.PartActionFinished.Invoke(part);

            currentOperation.Block.SetPartStatus(part, currentFinishedPartStatus);
            currentlyWorkingOnPart++;
            if (currentlyWorkingOnPart == currentParts.Count)
            {
                //success
                currentOperation.Produce(Player.INSTANCE.selectedSpecificSubstance);
                currentOperation.Block.Deinit();
                currentOperation = null;
                mMarker.ResetMarker();
                Player.INSTANCE.woodworkingState = WoodworkingState.NONE;
                Player.INSTANCE.selectedSpecificSubstance = SpecificSubstance.undefined;
                jobFinished.Invoke();

                CVCollectingCam.Priority = 0;
                // The left-table event fires here only when the player has already left this
                // workspace.
                if (Player.CURRENT_WORKSPACE == null || Player.CURRENT_WORKSPACE != mWorkspace)
                {
                    ManageEvents.OnUserLeftTable.Invoke(Quest.CURRENT_QUEST);
                }
            }
        }

        /// <summary>
        /// Builds the step that runs after the part is back at its own table locator: it resets the
        /// cursor progress, reports the part, writes its new status, raises the index and continues
        /// the loop.
        /// </summary>
        private void PartWorkFinished(Action onFinished, Part partFinished)
        {
            Action moveFinished = () =>
            {
                ManageEvents.ResetCursorProgress.Invoke();
                ManageEvents.PartActionFinished.Invoke(partFinished);
                currentOperation.Block.SetPartStatus(partFinished, currentFinishedPartStatus);
                currentlyWorkingOnPart++;
                onFinished?.Invoke();
            };
            MovePart(currentOperation.Block.GetPart(partFinished).locatorOnTable, currentOperation.Block.GetPart(partFinished), moveFinished);
        }

        /// <summary>
        /// Moves on to markerReady only when marking is complete. SetPrepareTask(false) then shows
        /// the template removal task without reinitialising the block.
        /// </summary>
        private void PutDownMarker()
        {
            if (mMarker.ToolWorkFinished())
            {
                Player.INSTANCE.woodworkingState = WoodworkingState.markerReady;
            }

            PutDownTool(mMarker, mMarker.ToolWorkFinished);
            SetPrepareTask(false);
        }

        /// <summary>
        /// PutDownTool blocks the file once every part is shaped, and the step then moves on to
        /// sanding.
        /// </summary>
        private void PutDownFile()
        {
            PutDownTool(mFile, IsShapeingCompleted);
            if (IsShapeingCompleted())
            {
                Player.INSTANCE.woodworkingState = WoodworkingState.partsSanding;
            }
            SetPrepareTask(false);
        }

        /// <summary>
        /// True only in the shaping step with every listed part done. An empty list counts as done,
        /// because 0 equals 0.
        /// </summary>
        private bool IsShapeingCompleted()
        {
            return Player.INSTANCE.woodworkingState == WoodworkingState.partsShapeing && currentlyWorkingOnPart == currentParts.Count;
        }

        /// <summary>
        /// Unlike the other put-downs, there is no task refresh here. Finishing all parts goes
        /// straight to partsCreated and collecting.
        /// </summary>
        private void PutDownSandPaper()
        {
            PutDownTool(mSandPaper, IsSandingCompleted);
            if (IsSandingCompleted())
            {
                Player.INSTANCE.woodworkingState = WoodworkingState.partsCreated;
                BeginCollectingParts();
            }
        }

        private bool IsSandingCompleted()
        {
            return Player.INSTANCE.woodworkingState == WoodworkingState.partsSanding && currentlyWorkingOnPart == currentParts.Count;
        }

        /// <summary>
        /// Removes the cancel callback from the tool, forgets the held tool and blocks the tool
        /// when its stage is complete.
        /// </summary>
        private void PutDownTool(CyriLin.HandTool tool, Func<bool> isToolNotNeeded)
        {
            if (currentCancelFinish != null)
            {
                tool.OnPutDownEvent.RemoveListener(currentCancelFinish);
                currentCancelFinish = null;
            }

            clickPickedTool = null;

            if (isToolNotNeeded())
            {
                tool.BlockTool(true);
            }
        }

        /// <summary>
        /// With focusOnTarget set, the camera follows the target and the part's collider is turned
        /// on when it arrives. Otherwise the collider is turned off during the move. Each call
        /// replaces movingRoutine with the new coroutine.
        /// </summary>
        private void MovePart(Transform target, WoodBlock.PartComponents part, Action onFinished = null, bool focusOnTarget = false)
        {
            if (focusOnTarget)
            {
                ManageEvents.CameraFocusEvent.Invoke(target, -1f, -1f);
                onFinished += () => { part.mShapeable.EnableCollider(true); };
            }
            else
            {
                part.mShapeable.EnableCollider(false);
            }
            movingRoutine = StartCoroutine(part.Move(target, MovingSpeed, RotatingSpeed, onFinished));
        }

        /// <summary>
        /// Starts a job for the given template with the woodRemade substance. It skips the
        /// operation window and CanWorkIn, but still refuses to run while another operation is
        /// running.
        /// </summary>
        public void Test(TemplGun t)
        {
            if (RunningOp != null)
            {
                Debug.LogError($"Op already running!");
                return;
            }
            Debug.Log($"Test making wooden part template: {t}.");
            StartCreatingParts(t, SpecificSubstance.woodRemade);
        }

        public override void ResetOnLeave()
        {
            base.ResetOnLeave();
        }
    }
}
