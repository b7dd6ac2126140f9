/*
 * Runs a CNC milling workspace as a chain of callbacks: ShowCNCUI builds a menu of create and
 * modify operations, and the chosen one starts a sequence in which each step sets a door or vise
 * target and passes the next step as the callback fired when that target is reached. The create
 * path loads a metal block, clamps it, closes the door, mills, reopens, turns the half-milled
 * block over, mills again and offers the new part for collection. The modify path places the gun's
 * original part in the vise, mills it and offers the swapped part. Steps share state on CNCOps
 * (blockSize, mIPC, newPartInfo, currentModification, procedureFinished), and FinishProcedure
 * clears it. CNCControlPanel blinks its outline while armed and fires its click handler once,
 * MillBlock groups the objects for one block size, and CNCPartModification swaps which part
 * template is shown in the vise.
 */
using UnityEngine;
using I2.Loc;
using System.Collections.Generic;

namespace Workspaces
{
    public class CNCControlPanel : MachineInteractableElement
    {
        /// <summary>
        /// Half of the blink cycle. PingPong(t, 0.2) rises 0 to 0.2 and falls back, and it is below
        /// 0.1 for t in [0,0.1) and (0.3,0.4], so the outline is on for 0.2 s, then off for 0.2 s.
        /// </summary>
        private float blinkDelay = 0.1f;

        public MachineControl doorsButton;
        [SerializeField]
        private MachineInteractableElement doorsInteractable;
        private bool blink;
        private bool isEnabled;

        /// <summary>
        /// Toggles the outline only while the panel is enabled and armed. When blink goes false the
        /// outline keeps whatever state the last frame left it in.
        /// </summary>
        private void Update()
        {
            if (!isEnabled)
            {
                return;
            }
            if (blink)
            {
                elementOutline.enabled = Mathf.PingPong(Time.timeSinceLevelLoad, blinkDelay * 2f) < blinkDelay;
            }
        }

        /// <summary>
        /// isEnabled mirrors the base enable state, so Update stops toggling the outline as soon as
        /// the panel is disabled.
        /// </summary>
        public override void EnableElement(bool enable)
        {
            base.EnableElement(enable);
            isEnabled = enable;
        }

        /// <summary>
        /// Arms the panel for exactly one press. Existing listeners are removed before adding, so
        /// re-arming never stacks handlers.
        /// </summary>
        public void EnablePanel(System.Action onClick, bool enable)
        {
            blink = true;
            EnableElement(enable);
            ClickEvent.RemoveAllListeners();
            ClickEvent.AddListener(delegate
            {
                // Listeners are cleared before onClick runs, so a second press, or a re-arm from
                // inside onClick, cannot fire this same handler again.
                ClickEvent.RemoveAllListeners();
                onClick?.Invoke();
                blink = false;
                DisablePanel();
            });
        }

        /// <summary>
        /// Disables both the panel and the doors button. forceClose also drives the doors shut
        /// without the player.
        /// </summary>
        public void DisablePanel(bool forceClose = false)
        {
            EnableElement(false);
            doorsInteractable.EnableElement(false);
            if (forceClose)
            {
                CloseDoorsOnEnd();
            }
        }

        // ----- DOORS ----- // 
        public void EnableDoorsButton(bool open, bool enable, UnityEngine.Events.UnityAction onClick, UnityEngine.Events.UnityAction onTargetReached)
        {
            // Door target 1 means open and 0 means closed. The same value chooses the tooltip key
            // below.
            float target = open ? 1f : 0f;
            doorsButton.UIInfo = open ? "Workspace/L_CLICK_TO_OPEN_CNC_DOOR" : "Workspace/L_CLICK_TO_CLOSE_CNC_DOOR";
            // The click listener is added on every call and is never removed here.
            doorsButton.AdditionalOnClickEvent.AddListener(onClick);
            doorsButton.SetOnTarget(onTargetReached);
            doorsButton.SetControl(target, 0f, 1f);
            // The button becomes clickable only when allowed and when the door is not already at
            // the requested target.
            doorsInteractable.EnableElement(enable && !doorsButton.OnTarget);
        }

        /// <summary>
        /// Closes the doors programmatically by setting target 0 and calling OnClick directly. Once
        /// closed, the on-target callback reconfigures the control with the arguments shown.
        /// </summary>
        public void CloseDoorsOnEnd()
        {
            doorsButton.SetOnTarget(() =>
            {
                doorsButton.SetControl(-1f, 0f, 1f, false);
            });
            doorsButton.SetControl(0f, 0f, 1f);
            doorsButton.OnClick();
        }
    }

    class CNCOps : MachineOperations
    {
        /// <summary>
        /// Singleton set in Awake. A second instance logs an error and disables itself instead of
        /// replacing the first.
        /// </summary>
        public static CNCOps INSTANCE;

        /// <summary>
        /// Appended to the base class's makePartsOps in Awake.
        /// </summary>
        [SerializeField]
        private List<MakePart> makePartData = new List<MakePart>();
        /// <summary>
        /// Each entry's modifyPart is registered in modifyPartsOps. Its index in this list is sent
        /// to the animator as ModifiedPartID, so the order here must match the animator's.
        /// </summary>
        [SerializeField]
        private List<CNCPartModification> partModifications = new List<CNCPartModification>();

        public AnimateWorkspace mAnimatorCtrl;

        public ParticleCtrl MillingParticles;
        public ParticleCtrl DustParticles;

        public MachineControl DoorsCtrl;
        public MachineControl ViseCtrl;

        public MeshCollider mIPCCollider;

        public FreeSlide viseMovingBack;
        public FreeSlide viseMovingFront;
        public MachineLocators PartsViseLocators;

        public GameObject partsCreator;
        public GameObject reactionArea;

        public Material MatTransparent;
        public Material MatAluBlock;
        public Material MatSteelBlock;

        [Header("Metal Blocks")]
        public List<MillBlock> millBlocks;

        /// <summary>
        /// Animator parameter hashes are computed once per instance rather than on every SetTrigger
        /// or SetAnimatorInt call.
        /// </summary>
        private int millCreateHash = Animator.StringToHash("MillCreate");
        private int millModifyHash = Animator.StringToHash("MillModify");
        private int blockSizeHash = Animator.StringToHash("BlockSize");
        private int modifiedPartIdHash = Animator.StringToHash("ModifiedPartID");
        /// <summary>
        /// Index into millBlocks and also the animator BlockSize value, so it must be a valid index
        /// into millBlocks.
        /// </summary>
        public int blockSize;

        [Header("Parts collector")]
        public CNCPartsCollector PartsCollector;

        [Header("Control Panel")]
        public CNCControlPanel controlPanel;
        public Collider controlPanelCollider;
        public GameObject brokenControlPanel;
        public Collider brokenControlPanelCollider;
        public ReplaceableControlPanel replaceableControlPanel;

        /// <summary>
        /// Polled every frame in Update. While either flag is true, its particle system gets an
        /// emit request each frame.
        /// </summary>
        public bool EmitMillingParticles;
        public bool EmitDustParticles;

        /// <summary>
        /// Filled by SetCurrentMakePartOp. It is used later to initialise mIPC and is stored in the
        /// inventory on collection.
        /// </summary>
        InfoOnPart newPartInfo;

        MakePart currentMakePart;
        CNCPartModification currentModification;

        protected override void Awake()
        {
            // Base Awake runs first, before this class adds entries to makePartsOps and
            // modifyPartsOps.
            base.Awake();
            if (INSTANCE == null)
            {
                INSTANCE = this;
            }
            else
            {
                Debug.LogError($"{this} has duplicate!");
                enabled = false;
            }
            makePartsOps.AddRange(makePartData);

            for (int i = 0; i < partModifications.Count; i++)
            {
                modifyPartsOps.Add(partModifications[i].modifyPart);
            }
        }

        /// <summary>
        /// Starts with the reaction area, the parts creator and every modification object hidden.
        /// It shows the working or the broken panel according to the unlock state and leaves the
        /// panel unarmed.
        /// </summary>
        private void Start()
        {
            reactionArea.SetActive(false);
            partsCreator.SetActive(false);
            UnlockCNC();
            for (int i = 0; i < partModifications.Count; i++)
            {
                partModifications[i].gameObject.SetActive(false);
            }
            controlPanel.DisablePanel();
        }

        #region MACHINE_EVENTS

        /// <summary>
        /// False without a current gun or while the CNC is locked. Otherwise it asks GunManager
        /// whether the gun has parts to create or modify here.
        /// </summary>
        public override bool InteractiveWithNothing()
        {
            Gun gun = Quest.CURRENT_GUN;
            if (gun == null)
            {
                return false;
            }
            if (!Player.INSTANCE.IsCNCUnlocked)
            {
                return false;
            }
            return GunManager.INSTANCE.ArePartsToCreateOrModifyInCNC(gun);
        }

        /// <summary>
        /// Opens the menu only when no process is running, but always reports the event as handled.
        /// </summary>
        public override bool OnNothingPresented()
        {
            if (!inProces)
            {
                ShowCNCUI();
            }
            return true;
        }

        /// <summary>
        /// Relies on Gun's implicit bool conversion for the null test before querying GunManager.
        /// </summary>
        public override bool CanWorkIn()
        {
            return Quest.CURRENT_GUN && GunManager.INSTANCE.ArePartsToCreateOrModifyInCNC(Quest.CURRENT_GUN);
        }
        #endregion //MACHINE_EVENTS

        #region INTERACT AREA
        /// <summary>
        /// Linear search comparing each modification's OriginalTemplate with the given template.
        /// </summary>
        public bool CanPartBeModified(Template partTemplate)
        {
            for (int i = 0; i < partModifications.Count; i++)
            {
                if (partModifications[i].modifyPart.OriginalTemplate == partTemplate)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Sorts the menu so that available entries come first, in order, and unavailable
        /// modifications go to the end. makeVisOpsCount starts at -1 and is pre-incremented, so
        /// each front insertion index is the count so far. Example: mods A (available), B (not
        /// available), C (available) and parts P1, P2 give [A], [A,B], [A,C,B], [A,C,P1,B],
        /// [A,C,P1,P2,B].
        /// </summary>
        void ShowCNCUI()
        {
            currentGun = Quest.CURRENT_GUN;

            List<CNCPartModification> availableModifications = AvailableModificationsForGun(currentGun);
            List<UserInterface.MachineOperationData> ops = new List<UserInterface.MachineOperationData>();
            int makeVisOpsCount = -1;

            for (int i = 0; i < availableModifications.Count; i++)
            {
                // A per-iteration copy of the index, so each lambda captures its own entry rather
                // than the shared loop variable.
                int modId = i;
                UserInterface.MachineOperationData newData = new UserInterface.MachineOperationData
                {
                    operationName = availableModifications[modId].modifyPart.OperationName,
                    operationDescription = availableModifications[modId].modifyPart.OperationDescription,
                    partName = availableModifications[modId].modifyPart.SwapForTemplate.PartName,
                    workMode = MachineWorkMode.modify,
                    operationImage = availableModifications[modId].modifyPart.SwapForTemplate.UISprite,
                    isOperationAvailable = currentGun.PartsRequiredForConfig().Contains(availableModifications[modId].modifyPart.SwapForTemplate),
                    operationAction = () => BeginPartsModificationProcess(availableModifications[modId])
                };

                // A modification counts as available only when the gun's current config requires
                // the template it produces.
                if (!newData.isOperationAvailable)
                {
                    ops.Add(newData);
                    continue;
                }
                makeVisOpsCount++;
                ops.Insert(makeVisOpsCount, newData);
            }

            List<Part> partsToCreate = currentGun.GetPartsCanBeCreatedOnMachine(MachineToCreatePart.cnc, supportedSubstances);
            for (int i = 0; i < partsToCreate.Count; i++)
            {
                int partId = i;
                UserInterface.MachineOperationData newData = new UserInterface.MachineOperationData
                {
                    operationName = LocalizationManager.GetTranslation("Workspace/L_MACHINE_OPERATION_CREATE_PART"),
                    operationDescription = partsToCreate[partId].mTemplate.Description,
                    partName = partsToCreate[partId].mTemplate.PartName,
                    workMode = MachineWorkMode.create,
                    operationImage = partsToCreate[partId].mTemplate.UISprite,
                    isOperationAvailable = Quest.CURRENT_PHASE == Phase.Procurement,
                    operationAction = () => BeginPartsCreationProcess(partsToCreate[partId])
                };
                // Create entries always go into the front block, even when isOperationAvailable is
                // false outside the Procurement phase.
                makeVisOpsCount++;
                ops.Insert(makeVisOpsCount, newData);
            }
            // Passed to the window together with the operations list.
            bool noParts = currentGun.ArePartsNotAvailableToCreateOnMachine(MachineToCreatePart.cnc, supportedSubstances);

            ManageEvents.ShowMachineWindow.Invoke(this, ops, noParts);
        }

        /// <summary>
        /// Keeps only the modifications whose original template belongs to the given gun's
        /// template.
        /// </summary>
        List<CNCPartModification> AvailableModificationsForGun(Gun gun)
        {
            List<CNCPartModification> availableMods = new List<CNCPartModification>();
            for (int i = 0; i < partModifications.Count; i++)
            {
                if (partModifications[i].modifyPart.OriginalTemplate.GunTemplate == gun.mTemplate)
                {
                    availableMods.Add(partModifications[i]);
                }
            }
            return availableMods;
        }

        #region CRATE_PART
        /// <summary>
        /// Resets every block, then marks the process as running and picks the make operation for
        /// the part's substance. Its Operation is redirected to SetCurrentMakePartOp before
        /// StartOperation, so when the operation invokes Operation, the part info and finish
        /// callback are stored here.
        /// </summary>
        void BeginPartsCreationProcess(Part part)
        {
            currentTask = new UserInterface.QuestTaskDisplayData(new LocalizeConfig("Workspace/L_QUEST_CREATE_PART_CNC"), new LocalizeConfig("Workspace/L_QUEST_CREATE_PART_CNC_DESCRIPTION"));
            ResetMetalBlocks();

            BeginProcess(MachineWorkMode.create);

            currentPart = null;
            currentPart = part;

            Substance partSubstance = part.mInfo.mBasicSubstance;
            MakePart makeOperation = GetMakeOperation(partSubstance);
            makeOperation.Operation = SetCurrentMakePartOp;
            StartOperation(part, makeOperation);

            partsCreator.SetActive(true);
            // Everything below is taken from the block at blockSize: the animator size, the clone
            // that becomes the part, and the vise limits. The vise locators must be swapped before
            // ViseCtrl.Reset.
            mAnimatorCtrl.SetAnimatorInt(blockSizeHash, blockSize);
            mIPC = millBlocks[blockSize].mIPC;
            millBlocks[blockSize].metalBlock.SetupBlock(partSubstance, true);
            millBlocks[blockSize].halfMetalBlock.SetupBlock(partSubstance, false);
            millBlocks[blockSize].halfMetalBlockSlide.SetupBlock(partSubstance, false);

            viseMovingBack.MinLocator = millBlocks[blockSize].ViseBackMin;
            viseMovingBack.MaxLocator = millBlocks[blockSize].ViseBackMax;
            viseMovingFront.MinLocator = millBlocks[blockSize].ViseFrontMin;
            viseMovingFront.MaxLocator = millBlocks[blockSize].ViseFrontMax;
            ViseCtrl.Reset();

            // The collector stays off until SetNewPieceAsReady enables collecting.
            PartsCollector.EnableElement(false);

            // First step of the create chain: the door opens, then the vise loosens, then the
            // block can be inserted.
            ManipulateDoor(true, () => {
                ManipulateVise(1, true, InsertMetalBlock);
            });
        }

        void SetCurrentMakePartOp(InfoOnPart info, System.Action onFinished)
        {
            newPartInfo = null;
            newPartInfo = info;
            procedureFinished = null;
            procedureFinished = onFinished;
        }
        #endregion //CREATE_PART

        /// <summary>
        /// inProces stops OnNothingPresented from reopening the menu until FinishProcedure clears
        /// it. isPartReady is cleared here for the new run.
        /// </summary>
        void BeginProcess(MachineWorkMode mode)
        {
            workMode = mode;
            inProces = true;
            isPartReady = false;
            machineInteractiveCollider.enabled = false;
            reactionArea.SetActive(true);

            ShowInstructionTask();
        }

        /// <summary>
        /// The block is clickable only if the player is near the machine. Clicking clamps the vise
        /// (target 0), and the door is then closed.
        /// </summary>
        void InsertMetalBlock()
        {
            SetInstructionTask("Workspace/L_QUEST_CNC_INSERT_METAL_BLOCK");

            currentInteractableElement = millBlocks[blockSize].metalBlock;
            millBlocks[blockSize].metalBlock.EnableElement(isNearMachine);
            millBlocks[blockSize].metalBlock.SetBlockMetalOnClick(() => {
                ResetInteractableElement();
                ManipulateVise(0, false, CloseDoorOnViseLocked);
            });
        }

        void CloseDoorOnViseLocked()
        {
            ManipulateDoor(false, () => {
                EnablePanelOnDoorClosed(SwapBlockToHalfBlock);
            });
        }

        /// <summary>
        /// Shared by both modes and both milling passes. The panel press fires the create or modify
        /// trigger according to workMode, and the animator calls OnMillingComplete when it ends.
        /// </summary>
        void EnablePanelOnDoorClosed(System.Action OnMillingComplete)
        {
            SetInstructionTask("Workspace/L_QUEST_CNC_START_CNC");
            currentInteractableElement = controlPanel;
            controlPanel.EnablePanel(() => {
                ResetInteractableElement();
                SetInstructionTask("Workspace/L_QUEST_CNC_WAIT_FOR_MILLING_END");
                mAnimatorCtrl.SetTrigger(workMode == MachineWorkMode.create ? millCreateHash : millModifyHash, OnMillingComplete);
            }, isNearMachine);
        }

        /// <summary>
        /// After the first pass the full block turns transparent and the half block is shown as
        /// metal. mIPC is initialised from the stored newPartInfo and re-origined to its bounds
        /// before the door and vise reopen.
        /// </summary>
        void SwapBlockToHalfBlock()
        {
            millBlocks[blockSize].metalBlock.SetBlockTransparent();
            millBlocks[blockSize].halfMetalBlock.SetBlockMetal();

            mIPC.Init(newPartInfo, false, null);
            millBlocks[blockSize].SetOriginToBounds();

            ManipulateDoor(true, () => {
                ManipulateVise(1, true, OnOpenViseToRotate);
            });
        }

        /// <summary>
        /// The turnover is three chained moves: the slide goes to 1 (pick up), the half block goes
        /// to 1 (rotate), and the slide returns to 0 (put down). Only the first click clears the
        /// current interactable.
        /// </summary>
        void OnOpenViseToRotate()
        {
            SetInstructionTask("Workspace/L_QUEST_CNC_ROTATE_BLOCK");
            currentInteractableElement = millBlocks[blockSize].halfMetalBlockSlide;
            millBlocks[blockSize].halfMetalBlockSlide.SetBlockControlOnClick(() => ResetInteractableElement());
            millBlocks[blockSize].halfMetalBlockSlide.SetBlockControl(1, false, OnPickupHalfBlock);
        }

        void OnPickupHalfBlock()
        {
            millBlocks[blockSize].halfMetalBlock.SetBlockControl(1, true, OnRotateHalfBlock);
        }

        void OnRotateHalfBlock()
        {
            millBlocks[blockSize].halfMetalBlockSlide.SetBlockControl(0, true, OnPutDownHalfBlock);
        }

        /// <summary>
        /// Half-block interaction is switched off, then the vise clamps, the door closes and the
        /// second milling pass ends in OnPartCreated.
        /// </summary>
        void OnPutDownHalfBlock()
        {
            millBlocks[blockSize].halfMetalBlock.EnableElement(false);
            ManipulateVise(0, false, () => {
                ManipulateDoor(false, () => {
                    EnablePanelOnDoorClosed(OnPartCreated);
                });
            });
        }

        /// <summary>
        /// Marks the part ready before reopening the door. The half block turns transparent because
        /// the finished clone takes its place.
        /// </summary>
        void OnPartCreated()
        {
            SetPartReadyToCollect();
            millBlocks[blockSize].halfMetalBlock.SetBlockTransparent();
            ManipulateDoor(true, SetNewPieceAsReady);
        }

        /// <summary>
        /// The milled clone becomes the collectable piece, is clickable only when the player is
        /// near, and gets the camera focus for 0.5. The collector then waits for the pickup.
        /// </summary>
        void SetNewPieceAsReady()
        {
            SetInstructionTask("Workspace/L_QUEST_CNC_COLLECT_CREATED_PART");
            currentPartClone = mIPC;
            currentPartClone.EnableClone(isNearMachine);
            isPartActive = true;
            mIPC.Focus(0.5f);
            PartsCollector.EnableCollectingParts(CollectCreatedPart);
        }

        /// <summary>
        /// Stores the part info in the inventory, hides the clone and the creator, resets the
        /// collector, then finishes.
        /// </summary>
        void CollectCreatedPart()
        {
            Inventory.STORE(newPartInfo);
            currentPartClone.EnableClone(false);
            partsCreator.SetActive(false);
            PartsCollector.ResetCollector();
            FinishProcedure();
        }

        #region MODIFY_PART

        /// <summary>
        /// The modification's list index drives the animator; IndexOf gives -1 if it is not in
        /// partModifications. The gun's part with the original template becomes currentPart, and
        /// the vise limits come from the modification before the door opens.
        /// </summary>
        void BeginPartsModificationProcess(CNCPartModification modification)
        {
            currentTask = new UserInterface.QuestTaskDisplayData(new LocalizeConfig("Workspace/L_QUEST_MODIFY_PART_CNC"), new LocalizeConfig("Workspace/L_QUEST_MODIFY_PART_CNC_DESCRIPTION"));

            int modificationId = partModifications.IndexOf(modification);
            mAnimatorCtrl.SetAnimatorInt(modifiedPartIdHash, modificationId);

            BeginProcess(MachineWorkMode.modify);
            partsCreator.SetActive(false);

            currentPart = null;
            currentPart = currentGun.GetPartByTemplate(modification.modifyPart.OriginalTemplate);

            currentModification = null;
            currentModification = modification;
            // StartModification activates the modification object and de-initialises its origin
            // part, so it can be set again for this run.
            currentModification.StartModification();
            currentPartClone = currentModification.originPart;

            MachineOperations.ModifyPart modificationOperation = modification.modifyPart;
            // The Operation is redirected so that only the finish callback is stored, in
            // procedureFinished.
            modificationOperation.Operation = SetCurrentModifyPartOp;
            mIPC = currentModification.mIPC;

            StartOperation(modificationOperation, currentPart, currentGun.ReplacePart(currentPart.mTemplate));

            viseMovingBack.MinLocator = currentModification.minLocator;
            viseMovingBack.MaxLocator = currentModification.maxLocator;
            viseMovingFront.MinLocator = currentModification.frontViseMin;
            viseMovingFront.MaxLocator = currentModification.frontViseMax;

            ManipulateDoor(true, () => {
                ManipulateVise(1, true, PutPartToModify);
            });
        }

        /// <summary>
        /// Stores the finish callback that FinishProcedure invokes once.
        /// </summary>
        void SetCurrentModifyPartOp(System.Action onFinished)
        {
            procedureFinished = null;
            procedureFinished = onFinished;
        }

        /// <summary>
        /// The original part is shown with the transparent material, and clicking it triggers
        /// ShowOriginalPart.
        /// </summary>
        void PutPartToModify()
        {
            SetInstructionTask("Workspace/L_QUEST_CNC_PUT_PART_TO_MODIFY");
            currentModification.SetOriginalPart(ShowOriginalPart, MatTransparent);
            isPartActive = true;
            currentPartClone.EnableClone(isNearMachine);
        }

        /// <summary>
        /// Hides the gun's own mesh renderer and collider, then shows the original part in the
        /// vise. The vise clamps, the door closes and milling ends in OnPartModified.
        /// </summary>
        void ShowOriginalPart()
        {
            currentModification.ShowOriginalPart(currentPart.mMesh);
            currentPartClone.EnableClone(false);
            isPartActive = false;

            ManipulateVise(0, false, () => {
                ManipulateDoor(false, () => {
                    EnablePanelOnDoorClosed(OnPartModified);
                });
            });
        }

        /// <summary>
        /// Marks the part ready, then swaps the vise part to the modified template.
        /// </summary>
        void OnPartModified()
        {
            SetPartReadyToCollect();
            currentModification.ShowModifiedPart();
            //! Cannot be inside ShowModifiedPart because Part init only once
            currentPartClone.EnableClone(false);

            isPartActive = false;

            // The door reopens and the vise loosens before the modified part can be picked up.
            ManipulateDoor(true, () => {
                ManipulateVise(1, true, SetModifiedPart);
            });
        }

        /// <summary>
        /// Clicking the modified part deactivates the modification object and finishes the
        /// procedure.
        /// </summary>
        void SetModifiedPart()
        {
            SetInstructionTask("Workspace/L_QUEST_CNC_COLLECT_MODIFIED_PART");
            currentPartClone.EnableClone(isNearMachine);
            isPartActive = true;
            currentModification.SetModifiedPart(() =>
            {
                currentModification.gameObject.SetActive(false);
                FinishProcedure();
            });
        }
        #endregion //MODIFY_PART

        /// <summary>
        /// If the part is ready while the player is away from the machine and in no workspace,
        /// OnUserLeftTable is raised for the current quest.
        /// </summary>
        void SetPartReadyToCollect()
        {
            isPartReady = true;
            if (!isNearMachine && Player.INSTANCE.CurrentWorkspace == null)
            {
                ManageEvents.OnUserLeftTable.Invoke(Quest.CURRENT_QUEST);
            }
        }

        /// <summary>
        /// The stored finish callback runs once and is cleared before the base Finish. Flags and
        /// references are then reset, the instruction task is crossed out (raising OnUserLeftTable
        /// when that completes), and jobFinished fires last.
        /// </summary>
        void FinishProcedure()
        {
            Player.INSTANCE.FocusRelax(time: 0f);
            procedureFinished?.Invoke();
            procedureFinished = null;
            Finish();
            inProces = false;
            isPartReady = false;
            isPartActive = false;
            currentInteractableElement = null;
            currentPartClone = null;
            reactionArea.SetActive(false);
            ManageEvents.CrossOutTask.Invoke(instructionTask, () =>
            {
                ManageEvents.OnUserLeftTable.Invoke(Quest.CURRENT_QUEST);
            });
            jobFinished.Invoke();
        }
        #endregion //INTERACT_AREA

        #region MACHINE_CONTROLS
        /// <summary>
        /// The door button becomes the current interactable. ResetInteractableElement is added as
        /// its click listener, so the reference is cleared when the player presses it.
        /// </summary>
        void ManipulateDoor(bool open, System.Action onTargetReached)
        {
            currentInteractableElement = controlPanel.doorsButton.GetComponent<MachineInteractableElement>();
            SetInstructionTask(open ? "Workspace/L_QUEST_CNC_OPEN_DOOR" : "Workspace/L_QUEST_CNC_CLOSE_DOOR");
            controlPanel.EnableDoorsButton(open, isNearMachine, ResetInteractableElement, () => {
                onTargetReached?.Invoke();
            });
        }

        /// <summary>
        /// viseTarget 1 loosens and 0 clamps. The instruction text follows open while the tooltip
        /// follows viseTarget, and callers pass matching pairs (1,true) or (0,false). The click
        /// listener is added again on every call.
        /// </summary>
        void ManipulateVise(float viseTarget, bool open, System.Action onTargetReached)
        {
            currentInteractableElement = ViseCtrl.GetComponent<MachineInteractableElement>();
            SetInstructionTask(open ? "Workspace/L_QUEST_CNC_LOOSE_VISE" : "Workspace/L_QUEST_CNC_CLAMP_VISE");
            ViseCtrl.SetOnTarget(() => {
                onTargetReached?.Invoke();
            });
            ViseCtrl.AdditionalOnClickEvent.AddListener(ResetInteractableElement);
            ViseCtrl.SetControl(viseTarget, 0f, 1f);
            // Clickable only when the player is near and the vise is not already at the requested
            // target.
            currentInteractableElement.EnableElement(isNearMachine && !ViseCtrl.OnTarget);
            ViseCtrl.UIInfo = viseTarget == 1f ? "Workspace/L_LOOSE_CNC_VISE" : "Workspace/L_TIGHTEN_CNC_VISE";
        }
        #endregion

        /// <summary>
        /// Shows either the working panel or the broken one, with each collider matching its
        /// object, according to Player.IsCNCUnlocked.
        /// </summary>
        public void UnlockCNC()
        {
            bool isCNCUnlocked = Player.INSTANCE.IsCNCUnlocked;
            controlPanel.gameObject.SetActive(isCNCUnlocked);
            controlPanelCollider.enabled = isCNCUnlocked;
            brokenControlPanel.SetActive(!isCNCUnlocked);
            brokenControlPanelCollider.enabled = !isCNCUnlocked;
        }

        /// <summary>
        /// Disables and hides all three blocks for every size, so that only the size chosen later
        /// gets set up.
        /// </summary>
        public void ResetMetalBlocks()
        {
            foreach (MillBlock block in millBlocks)
            {
                block.metalBlock.EnableElement(false);
                block.halfMetalBlock.EnableElement(false);
                block.halfMetalBlockSlide.EnableElement(false);

                block.metalBlock.SetBlockTransparent();
                block.halfMetalBlock.SetBlockTransparent();
                block.halfMetalBlockSlide.SetBlockTransparent();
            }
        }

        /// <summary>
        /// Reconfigures the vise control, disarms the panel with the doors forced shut, and
        /// re-enables the machine collider that BeginProcess disabled.
        /// </summary>
        public override void ResetOnLeave()
        {
            base.ResetOnLeave();
            ViseCtrl.SetControl(-1, 0f, 1f, false);
            controlPanel.DisablePanel(true);
            machineInteractiveCollider.enabled = true;
            ResetInteractableElement();
        }

        protected override void Update()
        {
            base.Update();
            if (EmitMillingParticles)
            {
                MillingParticles.RequestEmit();
            }
            if (EmitDustParticles)
            {
                DustParticles.RequestEmit();
            }
        }
    }

    /// <summary>
    /// Inspector-serialized set of objects for one block size. millBlocks[blockSize] picks the set
    /// that is used.
    /// </summary>
    [System.Serializable]
    public class MillBlock
    {
        public MetalBlock metalBlock;
        public MetalBlock halfMetalBlock;
        public MetalBlock halfMetalBlockSlide;

        public InteractivePartClone mIPC;

        public UnityEngine.Transform ViseFrontMin;
        public UnityEngine.Transform ViseFrontMax;
        public UnityEngine.Transform ViseBackMin;
        public UnityEngine.Transform ViseBackMax;

        [SerializeField]
        Helpers.OriginToBounds originToBounds;

        /// <summary>
        /// Re-origins the clone's transform to the bounds of its interact renderer.
        /// </summary>
        public void SetOriginToBounds()
        {
            originToBounds.Set(mIPC.transform, mIPC.InteractMRenderer);
        }
    }

    /// <summary>
    /// One modification setup for the vise: its vise limits, the clone of the produced part, and
    /// the origin part whose displayed template is swapped during milling.
    /// </summary>
    public class CNCPartModification : MachineLocators
    {
        public Transform frontViseMin;
        public Transform frontViseMax;
        public InteractivePartClone mIPC;
        public MachineOperations.ModifyPart modifyPart;
        public CNCOriginPart originPart;

        public void StartModification()
        {
            gameObject.SetActive(true);
            originPart.DeinitPart();
        }

        /// <summary>
        /// Overloads taking onClick make the vise part clickable. The display-only calls below pass
        /// no handler.
        /// </summary>
        public void SetOriginalPart(System.Action onClick, Material material)
        {
            originPart.SetPart(onClick, new InfoOnPart(modifyPart.OriginalTemplate, 0), material);
        }

        /// <summary>
        /// Hides the gun part's renderer and collider so that only the vise copy is visible.
        /// </summary>
        public void ShowOriginalPart(MeshOfPart partMesh)
        {
            partMesh.mRenderer.enabled = false;
            partMesh.mCollider.enabled = false;
            originPart.SetPart(new InfoOnPart(modifyPart.OriginalTemplate, 0), null);
        }

        public void ShowModifiedPart()
        {
            originPart.SetPart(new InfoOnPart(modifyPart.SwapForTemplate, 0), null);
        }

        public void SetModifiedPart(System.Action onClick)
        {
            originPart.SetPart(onClick, new InfoOnPart(modifyPart.SwapForTemplate, 0), null);
        }
    }

    /// <summary>
    /// Init activates every listed object, and Deactivate turns off one of them by index.
    /// </summary>
    public class DeactivateObjects : MonoBehaviour
    {
        public List<GameObject> Objects;

        public void Init()
        {
            foreach (GameObject item in Objects)
            {
                item.SetActive(true);
            }
        }

        public void Deactivate(int i)
        {
            // Indices outside 0..Count-1 are logged as errors instead of throwing.
            if (i > -1 && i < Objects.Count)
            {
                Objects[i].SetActive(false);
            }
            else
            {
                Debug.LogError($"Index out of range, deactivate {i} with {Objects.Count} elements!");
            }
        }
    }
}
