/*
 * Base for a machine workspace that fixes damaged parts, modifies parts to another template, or
 * makes new ones. Each StartOperation overload shows a visual clone of the part on the machine and
 * hands a completion callback to an Operation delegate; that callback updates the real part by
 * fixing its damage, swapping its template, or applying a newly made part and charging money. The
 * eligibility checks read the current quest gun's damaged parts and its replacement list.
 * EnterMachine tracks player proximity and toggles pins, instruction tasks and interactable
 * elements, while Cancel and Finish reset the clone through ResetOnLeave.
 */
using EPOOutline;
using I2.Loc;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Workspaces {
    public class MachineOperations : Interactive, UserInterface.IGoalSprite {
        #region Prefab Data
        #region MachineInternals
        [Serializable]
        public class OpDescription {
            [SerializeField, LocalizedString] private string LocKeyName;
            [SerializeField, LocalizedString] private string LocKeyDescription;

            public string OperationName => LocalizationManager.GetTranslation(LocKeyName);

            public string OperationDescription => LocalizationManager.GetTranslation(LocKeyDescription);

            public Sprite mSprite;

            public virtual bool CanBePerformed(Part p) {
                return false;
            }

            /// <summary>
            /// Commits a finished new part: the part takes the new info, returns to the table with
            /// its mesh shown and clickable again, and prodCost is taken from the player's money
            /// (with the default ProductionCost of 1, money drops by 1).
            /// </summary>
            public void ApplyPart(Part p, InfoOnPart i, int prodCost) {
                p.SetToInfo(i);
                p.PutOnTableImmediate();
                p.mMesh.mRenderer.enabled = true;
                p.mMesh.mCollider.enabled = true;
                Player.INSTANCE.Money -= prodCost;
            }
        }

        [Serializable]
        public class OpDetails : OpDescription {
            public Vector3 PiecePosition;
            public Vector3 PieceRotation;
            public Template PartTemplate;

            /// <summary>
            /// Not serialized, so it must be assigned before CanBePerformed or StartOperation reads
            /// it.
            /// </summary>
            [NonSerialized] public FixPartSet mBoss;

            /// <summary>
            /// True when the part's gun lists damage on this exact part whose property is the
            /// damage type the owning FixPartSet repairs.
            /// </summary>
            public override bool CanBePerformed(Part p) {
                foreach (Damage d in p.mGun.DamagedParts)
                    if (d.mPart == p && d.mProperty == mBoss.FixesSpecialDamage)
                        return true;
                return false;
            }
        }

        [Serializable]
        public class FixPartSet {
            [SerializeField] private string fixName;
            [SerializeField, LocalizedString] private string LocKeyName;
            [SerializeField, LocalizedString] private string LocKeyDescription;
            public ExtraProperty FixesSpecialDamage;
            public LatheKnifeType requiredKnife;
            public LatheKnifeType requiredDrill;
            public List<OpDetails> Details;
            public List<LatheOperationStepDetails> fixProcedureLoop;

            public string OperationName => LocalizationManager.GetTranslation(LocKeyName);

            public string OperationDescription => LocalizationManager.GetTranslation(LocKeyDescription);

            /// <summary>
            /// Receives a completion callback. StartOperation passes in the steps that mark the
            /// damage fixed.
            /// </summary>
            [NonSerialized] public Action<Action> Operation;
        }

        [Serializable]
        public class ModifyPart : OpDescription {
            public Template OriginalTemplate;

            public Template SwapForTemplate;

            public GameObject WorkPiece;

            [NonSerialized] public Action<Action> Operation;

            public override bool CanBePerformed(Part p) {
                // The part must be waiting for replacement, but the following loop accepts a
                // matching entry anywhere in the gun's list, not only the entry for this part.
                if (!p.mGun.NeedToReplaceParts.ContainsValue(p))
                    return false;
                foreach (KeyValuePair<TemplGun.ReplacePartMesh, Part> st in p.mGun.NeedToReplaceParts)
                    if (st.Key.ModifyOnMachine && st.Key.originalTemplate.Contains(OriginalTemplate) && st.Key.swapForTemplate == SwapForTemplate)
                        return true;
                return false;
            }

            public override string ToString() {
                return $"{OriginalTemplate} -> {SwapForTemplate}";
            }
        }

        [Serializable]
        public class MakePart : OpDescription {
            public Substance mSubstance;
            public int ProductionCost = 1;

            public virtual void Test(SpecificSubstance s) {
                Debug.LogWarning($"{this} not implemented!");
            }

            public Action<InfoOnPart, Action> Operation;

            public string LocKeyTextIfNothingCanBeMade;

            /// <summary>
            /// The substance must match the part's basic substance, and the part must be either
            /// removed or broken. An intact part on the gun is rejected.
            /// </summary>
            public override bool CanBePerformed(Part p) {
                if (mSubstance != p.mInfo.mBasicSubstance)
                    return false;
                if (p.mStatus == StatusOfPart.Removed)
                    return true;
                if (p.IsBroken)
                    return true;
                return false;
            }
        }

        [Serializable]
        public class MakeWoodenPart : MakePart {
            public TemplGun gunTemplate;
            public CyriLin.WoodBlock Block;
            public bool DEV_SkipWorkAndProduceImmediately;

            [Obsolete]
            public override void Test(SpecificSubstance s) {
                if (DEV_SkipWorkAndProduceImmediately) {
                    Produce(s);
                    Player.CURRENT_WORKSPACE.Leave();
                } else {
                    Operation(Block.PartElements[0].mIOP, () => {
                        Produce(s);
                    });
                }
            }

            /// <summary>
            /// Each block element becomes a bare part charged ProductionCost, is stored in the
            /// inventory, and is offered to the assembly table as a replacement.
            /// </summary>
            public void Produce(SpecificSubstance s) {
                Debug.Log($"Production finished for: {this}");
                foreach (CyriLin.WoodBlock.PartComponents pc in Block.PartElements) {
                    InfoOnPart product = new InfoOnPart(pc.mIOP.mTemplate, ProductionCost);
                    product.mSpecificSubstance = s;
                    product.mMainPaint = MainPaint.Bare;
                    Inventory.STORE(product);
                    AssemblyTable.INSTANCE.TryReplacePart(product);
                }
            }

            /// <summary>
            /// True if any block element has the same template as the part. A null part, a null
            /// block or an element with no info gives false.
            /// </summary>
            public override bool CanBePerformed(Part p) {
                if (p == null)
                    return false;
                if (Block == null)
                    return false;
                foreach (CyriLin.WoodBlock.PartComponents pc in Block.PartElements) {
                    if (pc.mIOP != null && pc.mIOP.mTemplate == p.mTemplate)
                        return true;
                }
                return false;
            }
        }

        [Serializable]
        public class LatheOperationStepDetails {
            public string stepLocKey;
            public LatheProcedureType stepType;
            public LatheElement element;
            public LatheTool tool;
            public LatheKnifeType knife;
            public float target;
            public float min;
            public float max;
            public LatheKnifeType drill = LatheKnifeType.grip;
            public float speed = -1;

            public override string ToString() {
                return $"LatheOSD: {stepType}, {element}, {tool}, {knife}, {target.ToString("f2")}";
            }
        }

        [Serializable]
        public class LathePartModification {
            public ModifyPart modifyPart;
            public List<LatheOperationStepDetails> procedureSteps;
            public OpDetails opDetails;
            public LatheKnifeType knife;
            public LatheKnifeType drill;

            public override string ToString() {
                return $"LathePM: {modifyPart.OperationName}.";
            }
        }
        #endregion

        #region Properties
        public string UIInfo = "Machine\nYou can make new parts here.";
        [LocalizedString]
        public string machineDescriptionLocalizationKey;
        public Sprite machineIcon;
        public Sprite machineImage;
        public Transform goalSpritePosition;

        public string MachineName => LocalizationManager.GetTranslation(NameKey);
        public string MachineDescription => LocalizationManager.GetTranslation(machineDescriptionLocalizationKey);

        public InteractivePartClone mIPC;
        public Outlinable mPieceOutline;
        public Collider machineInteractiveCollider;

        /// <summary>
        /// By default the machine is allowed only during the Procurement phase.
        /// </summary>
        public List<Phase> AllowedDuringPhases = new List<Phase> { Phase.Procurement };

        public UserInterface.HelpSet mHelpSet;

        public List<Substance> supportedSubstances;

        public UnityEvent jobFinished;
        #endregion
        #endregion

        /// <summary>
        /// Holds the running operation's coroutine. IsOpRunningNow, Cancel and OnNothingPresented
        /// all depend on it being non-null.
        /// </summary>
        public Coroutine RunningOp { get; protected set; }

        public bool IsOpRunningNow => RunningOp != null;

        protected List<FixPartSet> fixPartsOps;

        public List<FixPartSet> FixPartsOps {
            get { return fixPartsOps; }
        }

        protected List<ModifyPart> modifyPartsOps;

        public List<ModifyPart> ModifyPartsOps {
            get { return modifyPartsOps; }
        }

        protected List<MakePart> makePartsOps;

        public List<MakePart> MakePartsOps {
            get { return makePartsOps; }
        }

        /// <summary>
        /// The operation lists start empty, so GetOperation and GetMakeOperation return null until
        /// entries are added.
        /// </summary>
        public MachineOperations() {
            jobFinished = new UnityEvent();
            fixPartsOps = new List<FixPartSet>();
            modifyPartsOps = new List<ModifyPart>();
            makePartsOps = new List<MakePart>();
        }

        /// <summary>
        /// Returns false here, so CanBeUsed is false unless this is overridden.
        /// </summary>
        public virtual bool CanWorkIn() {
            return false;
        }

        public virtual bool TryEnter() {
            return false;
        }

        public bool inProces { get; protected set; }

        protected bool isPartReady;
        protected bool isNearMachine;
        protected bool isPartActive; //different machines (WorkModes) can be partReady, but part active is specific for each machine

        protected MachineWorkMode workMode;
        protected UserInterface.QuestTaskDisplayData currentTask;

        protected UserInterface.TaskDisplayData instructionTask;

        protected MachineInteractableElement currentInteractableElement;
        protected InteractivePartClone currentPartClone;

        protected Action procedureFinished;

        protected Part currentPart;
        protected Gun currentGun;

        public void StartOperation(Part p, OpDetails op) {
            Debug.Log($"Start Operation in: {name} on part: {p.name}, op: {op}.");

            mIPC.Init(p.mInfo); //create copy, NOTE: this is just visual!
            mIPC.SetOnScan(PieceScanned);

            if (op != null) {
                mIPC.transform.localPosition = op.PiecePosition;
                mIPC.transform.localRotation = Quaternion.Euler(op.PieceRotation);

                // The repair runs only when the part has damage. Otherwise just the clone is
                // placed.
                if (p.mDamage)
                    op.mBoss.Operation(() => {
                        // Completion step: the damage is marked fixed and the real part goes back
                        // on the table, visible and clickable.
                        p.mDamage.Fixed();
                        p.PutOnTableImmediate();
                        p.mMesh.mRenderer.enabled = true;
                        p.mMesh.mCollider.enabled = true;
                    });
            }
        }

        public void StartOperation(Part p, LathePartModification op) {
            TemplGun.ReplacePartMesh replace = null;
            // The loop has no break, so if several entries map to this part the last one wins.
            // With no match, replace stays null.
            foreach (KeyValuePair<TemplGun.ReplacePartMesh, Part> st in Quest.CURRENT_GUN.NeedToReplaceParts)
                if (st.Value == p)
                    replace = st.Key;
            Debug.Log($"Start Operation in: {name} on part: {p.name}, op: {op}, replace: {replace}.");

            mIPC.Init(p.mInfo);
            mIPC.transform.localPosition = op.opDetails.PiecePosition;
            mIPC.SetOnScan(PieceScanned);

            // The real part is hidden while the clone stands in for it on the machine, and the
            // completion callback shows it again.
            p.mMesh.mRenderer.enabled = false;
            p.mMesh.mCollider.enabled = false;

            op.modifyPart.Operation(() => {
                Debug.Log($"Finished Operation in: {name} to modify part: {p}");

                Quest.CURRENT_GUN.ReplacePartTemplate(replace); //swap part template
                p.mMesh.mRenderer.enabled = true;
                p.mMesh.mCollider.enabled = true;
                // After the template swap, the part's modification fault is cleared and it is
                // marked not oiled.
                p.mInfo.SetFaultFixed(ExtraProperty.NeedsModification);
                p.SetNotOiled();
            });
        }

        public void StartOperation(ModifyPart operation, Part part, TemplGun.ReplacePartMesh replace) {
            Debug.Log($"Start Operation in: {name} {replace}");
            operation.WorkPiece.SetActive(true);

            mIPC.Init(part.mInfo, true);

            // When the job completes, the part's info is discarded from the inventory, its fault
            // is cleared, its template is swapped and it returns to the table.
            operation.Operation(() => {
                Debug.Log($"Finished Operation in: {name} to modify part: {part}");
                Inventory.INSTANCE.DiscardPart(part.mInfo);
                part.mInfo.SetFaultFixed(ExtraProperty.NeedsModification);

                part.mGun.ReplacePartTemplate(replace); //swap part template
                part.PutOnTableImmediate();

                part.mMesh.mRenderer.enabled = true;
                part.mMesh.mCollider.enabled = true;
            });
        }

        public void StartOperation(Part p, MakePart m) {
            Debug.Log($"Start Operation in: {name} to make a new part for: {p.mTemplate.PartName}.");

            // The new part starts rough, clean-made and bare, and its cost comes from the
            // MakePart.
            InfoOnPart i = new InfoOnPart(p.mTemplate, m.ProductionCost);
            i.mSurface = Surface.Rough;
            i.mCoating = Coating.CleanMade;
            i.mMainPaint = MainPaint.Bare;

            // The prepared info goes to the Operation delegate, and ApplyPart commits it and
            // charges the cost on completion.
            m.Operation(i, () => {
                m.ApplyPart(p, i, m.ProductionCost);
            });
        }

        [System.Obsolete]
        public void TestOperation(OpDetails op) {
            mIPC.transform.localPosition = op.PiecePosition;
            mIPC.transform.localRotation = Quaternion.Euler(op.PieceRotation);
            mIPC.Init(new InfoOnPart(op.PartTemplate, 0));
            mIPC.SetOnScan(PieceScanned);
        }

        /// <summary>
        /// Checks eligibility against the current quest gun rather than against a single part.
        /// </summary>
        public bool CanBePerformed(OpDescription o) {
            if (o == null)
                return false;

            if (o is MakePart) //MakeParts can be applied to every part...
                return true;

            Gun g = Quest.CURRENT_GUN;

            if (g == null)
                return false;

            // A fix qualifies when any damaged part of the gun uses the operation's template.
            if (o is OpDetails op)
                foreach (Damage d in g.DamagedParts)
                    if (d.mPart.mTemplate == op.PartTemplate)
                        return true;

            // A modification qualifies when any replacement entry can be done on a machine and
            // starts from OriginalTemplate. Unlike ModifyPart.CanBePerformed, the swap target is
            // not compared.
            if (o is ModifyPart m)
                foreach (KeyValuePair<TemplGun.ReplacePartMesh, Part> pr in g.NeedToReplaceParts)
                    if (pr.Key.ModifyOnMachine && pr.Key.originalTemplate.Contains(m.OriginalTemplate))
                        return true;
            return false;
        }

        public void PieceScanned() {
            if (mIPC.mInfo != null)
                ManageEvents.RequestPartInfoWindowEvent.Invoke(mIPC.mInfo);
        }

        /// <summary>
        /// Turns off the piece outline and then performs the same reset as leaving.
        /// </summary>
        protected void Finish() {
            if (mPieceOutline)
                mPieceOutline.enabled = false;
            ResetOnLeave();
        }

        /// <summary>
        /// Stops the running coroutine and resets the clone. If nothing is running, it warns and
        /// returns false.
        /// </summary>
        public virtual bool Cancel() {
            if (IsOpRunningNow) {
                StopCoroutine(RunningOp);
                ResetOnLeave();
                return true;
            }
            Debug.LogWarning("No operation to cancel!");
            return false;
        }

        /// <summary>
        /// Removes the clone and its click callback.
        /// </summary>
        public virtual void ResetOnLeave() {
            Debug.Log($"Reset for {this}");
            mIPC.Deinit();
            mIPC.SetOnClick(null);
        }

        /// <summary>
        /// Returns the first fix whose damage property is exactly 1 on this info and whose details
        /// include the info's template. For example, a value of 2 does not match. Returns null if
        /// nothing matches.
        /// </summary>
        public OpDetails GetOperation(InfoOnPart i) {
            foreach (FixPartSet f in fixPartsOps)
                if (i.GetExtraProp(f.FixesSpecialDamage) == 1)
                    foreach (OpDetails d in f.Details)
                        if (d.PartTemplate == i.mTemplate)
                            return d;
            return null;
        }

        /// <summary>
        /// Returns the first make operation for the substance, or null.
        /// </summary>
        public MakePart GetMakeOperation(Substance substance) {
            for (int i = 0; i < makePartsOps.Count; i++)
                if (makePartsOps[i].mSubstance == substance)
                    return makePartsOps[i];
            return null;
        }

        protected override void Update() {
            base.Update();
        }

        /// <summary>
        /// While an operation runs, the machine does not respond to an empty interaction.
        /// </summary>
        public override bool OnNothingPresented() {
            if (IsOpRunningNow)
                return false;
            return true;
        }

        #region TutorialIncludedMethods
        public override void ClickWhenNotInteractive() {
            HelpRequest();
        }
        #endregion

        /// <summary>
        /// Entering disables pins and makes this the player's machine, and leaving clears it and
        /// raises OnUserLeftTable for the current quest.
        /// </summary>
        public virtual void EnterMachine(bool enter) {
            ManageEvents.EnablePins.Invoke(!enter);
            Player.INSTANCE.WorkOnMachine(enter ? this : null);
            isNearMachine = enter;

            // Instructions reappear only when the player returns during a process.
            if (isNearMachine && inProces)
                ShowInstructionTask();

            if (currentInteractableElement)
                currentInteractableElement.EnableElement(enter);

            // The part clone is shown only while the player is near and the part is active for
            // this machine.
            if (currentPartClone)
                currentPartClone.EnableClone(enter && isPartActive);

            if (!enter)
                ManageEvents.OnUserLeftTable.Invoke(Quest.CURRENT_QUEST);
        }

        /// <summary>
        /// An empty task keeps the previous instruction, and it is displayed at once only when the
        /// player is near.
        /// </summary>
        protected void SetInstructionTask(string task) {
            if (task != "")
                instructionTask = new UserInterface.TaskDisplayData(task);
            if (isNearMachine)
                ShowInstructionTask();
        }

        /// <summary>
        /// Shows the current task with the instruction as its single subtask, uncrossed. With no
        /// instruction, the subtask list is null.
        /// </summary>
        protected void ShowInstructionTask() {
            List<UserInterface.TaskDisplayData> taskLines = null;
            if (instructionTask != null) {
                taskLines = new List<UserInterface.TaskDisplayData> { instructionTask };
                instructionTask.Task.Uncross();
            }
            ManageEvents.ShowQuestTaskWithSubTasksInMachineWindow.Invoke(this, currentTask, taskLines, null);
        }

        /// <summary>
        /// True only while a process is running and the player is at the machine.
        /// </summary>
        public virtual bool WorkingOnMachine() {
            return inProces && isNearMachine;
        }

        /// <summary>
        /// The ready flag counts only for the work mode that set it.
        /// </summary>
        public bool IsPartReady(MachineWorkMode mode) {
            return isPartReady && workMode == mode;
        }

        public void ResetInteractableElement() {
            if (currentInteractableElement)
                currentInteractableElement.EnableElement(false);
            currentInteractableElement = null;
        }

        #region OutlineHandling
        /// <summary>
        /// The description appears only when no operation is running, and the highlight appears
        /// whenever the cursor points at the machine.
        /// </summary>
        public override bool OnScan(bool cursorPointing = true) {
            if (cursorPointing && !IsOpRunningNow)
                ManageEvents.ShowMachineDescription?.Invoke(this);
            if (cursorPointing)
                Highlight();
            return base.OnScan(cursorPointing);
        }
        #endregion

        #region HelpProvider
        /// <summary>
        /// Returns false, logging a warning, when no help set is assigned, and returns false,
        /// logging an error, when the set is not ready. Otherwise it opens the help at index 0.
        /// </summary>
        public bool HelpRequest() {
            if (mHelpSet == null) {
                Debug.LogWarning($"{this} doesn't have help window assigned!");
                return false;
            }
            if (!mHelpSet.IsHelpReady) {
                Debug.LogError($"{this} help is empty");
                return false;
            }

            ManageEvents.HelpRequest.Invoke(mHelpSet, 0, true);
            return true;
        }
        #endregion

        public Sprite GetGoalSprite() {
            return machineIcon;
        }

        public Transform GetGoalTransformOverride() {
            return goalSpritePosition;
        }

        public override bool CanBeUsed() {
            return CanWorkIn();
        }
    }
}
