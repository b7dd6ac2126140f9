/*
 * Runs a lathe workstation where a gun part is fixed or modified by stepping through a configured
 * list of procedure steps. ShowLatheUI builds the operation entries for the current gun and sends
 * them to the machine window. Choosing an entry calls FixPart or ModifyPartOp, which pick the
 * part, start the process, load the step list and first ask the player to move the apron. Each
 * step configures a machine control, mounts the part clone, runs a timed cutting coroutine, swaps
 * knives or hands the player a tool, and each finished step calls PerformProcedure again. When the
 * list is used up the chuck is released, the part is collected and FinishProcedure runs the stored
 * finish callback and clears the shared process state.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace Workspaces
{
    public class LatheOps : MachineOperations
    {
        /// <summary>
        /// Set by the first instance to run Awake; any later instance logs an error and disables
        /// itself, leaving this reference unchanged.
        /// </summary>
        public static LatheOps INSTANCE;

        public MachineControl SideFeed;
        public MachineControl UpperFeed;
        public MachineControl Apron;
        public MachineControl Rear;
        public MachineControl RotControl;
        public MachineControl Chuck;
        public MachineControl ToolPost;
        public MachineControl ToolPostLock;
        public Switchable ShearCutter;
        public Switchable DivideCutter;
        public ParticleSystem ShavingParticles;
        public ParticleSystem DustParticles;

        /// <summary>
        /// Every knife here is switched to the same knife type in SetKnife; the drills list below
        /// is switched to the drill type instead.
        /// </summary>
        [SerializeField] private List<LatheKnife> latheKnifes = new List<LatheKnife>();
        [SerializeField] private List<LatheKnife> latheDrills = new List<LatheKnife>();
        /// <summary>
        /// Its game object is shown only while the current drill type is listed in its knives list.
        /// </summary>
        [SerializeField] private ExtraObjectForKnives extraObjectForSomeKnives;
        [Serializable] public class ExtraObjectForKnives
        {
            public GameObject gameObject;
            public List<LatheKnifeType> knives = new List<LatheKnifeType>();
        }

        public FileForLathe File;
        public SandPaper SandP;
        public LappingTool LappingT;

        public Transform toolsTouchPoint;
        [SerializeField] private LathePartClone partClone;

        [SerializeField] private Material transparentMaterial;
        [SerializeField] private GameObject reactionArea;

        public List<FixPartSet> fixingOperations = new List<FixPartSet>();
        public List<LathePartModification> modificationOperations = new List<LathePartModification>();
        /// <summary>
        /// Filled from the chosen fix set or modification; PerformProcedure reads the entry at
        /// currentProcedureIndex.
        /// </summary>
        public List<LatheOperationStepDetails> procedureSteps { get; private set; }
        /// <summary>
        /// Index of the next step to run, not the one now running: PerformProcedure increments it
        /// before executing a step, so while step 3 waits for the player the value is 4.
        /// </summary>
        public int currentProcedureIndex { get; private set; }
        /// <summary>
        /// Renderer material of the real part, taken before the clone work and handed back in
        /// PartIsSet.
        /// </summary>
        private Material partMaterial;

        /// <summary>
        /// currentTool is the tool the player has picked up, selectedTool the one offered by the
        /// last selectTool step, and toolReturnAction runs once on the next EnterMachine(true).
        /// </summary>
        private HandTool currentTool;
        private HandTool selectedTool;
        private Action toolReturnAction;      

        protected override void Awake()
        {
            base.Awake();

            if (INSTANCE == null)
            {
                INSTANCE = this;
            }
            else
            {
                Debug.LogError(string.Format("{0} has duplicate!", this));
                enabled = false;
            }

            // Links every OpDetails back to the set that owns it through mBoss, before any
            // operation can run.
            for (int i = 0; i < fixingOperations.Count; i++)
            {
                for (int k = 0; k < fixingOperations[i].Details.Count; k++)
                {
                    fixingOperations[i].Details[k].mBoss = fixingOperations[i];
                }
            }

            // The dependency check only logs; Awake carries on either way.
            if (SideFeed == null ||
                UpperFeed == null ||
                Apron == null ||
                Rear == null ||
                RotControl == null ||
                Chuck == null ||
                mIPC == null ||
                ToolPostLock == null ||
                ToolPost == null ||
                ShearCutter == null ||
                DivideCutter == null)
            {
                Debug.LogError(string.Format("{0} doesn't have dependencies!", this));
            }
        }
         
        void Start()
        {
            // The chuck starts at 1.0, the same target ReleaseChuck sets at the end of a
            // procedure.
            Chuck.Controllables.SlideTo(1.0f);

            reactionArea.SetActive(false);
        }
         
        /// <summary>
        /// Leaving puts down a held tool and clears both tools' ready state; entering runs the
        /// stored return action once and makes the selected tool ready again.
        /// </summary>
        public override void EnterMachine(bool enter)
        {
            base.EnterMachine(enter);

            if (!enter)
            {
                if (currentTool)
                {
                    currentTool.PutDown();
                }

                ResetTool();
            }
            else
            {
                // After PickupTool this action is SetPreviousProcedureStep, so coming back after
                // leaving with a tool steps the index back and reruns the tool selection step.
                toolReturnAction?.Invoke();
                toolReturnAction = null;

                if(selectedTool)
                    selectedTool.SetToolAsReady(true);
            }
        }
        #region Interactive checks
        /// <summary>
        /// True only when there is a current gun and the gun manager reports lathe work on it.
        /// </summary>
        public override bool InteractiveWithNothing()
        {
            Gun currentGun = Quest.CURRENT_GUN;
            if (currentGun == null)
            {
                return false;
            }

            return GunManager.INSTANCE.ArePartsToFixOrModifyInLathe(currentGun);
        }

        public override bool OnNothingPresented()
        {
            // Always returns true; the operation window is opened only while no process is
            // running.
            currentGun = Quest.CURRENT_GUN;

            if (!inProces)
            {
                ShowLatheUI();
            }

            return true;
        }

        public override bool CanWorkIn()
        {
            return Quest.CURRENT_GUN && GunManager.INSTANCE.ArePartsToFixOrModifyInLathe(Quest.CURRENT_GUN);
        }
        #endregion
        /// <summary>
        /// Entries are ordered with available operations first. avFixCount starts at -1 and is
        /// shared by fixes and modifications, so each available entry goes right after the previous
        /// available one and unavailable ones are appended. Example: fixes A unavailable, B and C
        /// available gives [A], then B inserted at 0 giving [B, A], then C at 1 giving [B, C, A].
        /// </summary>
        private void ShowLatheUI()
        {
            currentGun = Quest.CURRENT_GUN;

            List<FixPartSet> availableFixes = AvailableFixesForGun(currentGun);
            List<UserInterface.MachineOperationData> machineOperationData = new List<UserInterface.MachineOperationData>();

            int avFixCount = -1;

            for (int i = 0; i < availableFixes.Count; i++)
            {
                // Copies the loop index so each lambda captures its own value; the for variable
                // itself is one variable shared across iterations.
                int fixIndex = i;
                // Sets with no detail for this gun's template get no entry.
                OpDetails opDetails = GetOperationDetails(availableFixes[fixIndex].Details, currentGun.mTemplate);

                if (opDetails != null)
                {
                    // A fix is available only when the gun has a part carrying the set's special
                    // damage and that part's template is the one this set's detail names for the
                    // gun.
                    UserInterface.MachineOperationData ui = new UserInterface.MachineOperationData()
                    {
                        operationName = availableFixes[fixIndex].OperationName,
                        operationDescription = availableFixes[fixIndex].OperationDescription,
                        partName = opDetails.PartTemplate.PartName,
                        workMode = MachineWorkMode.fix,
                        operationImage = opDetails.PartTemplate.UISprite,
                        isOperationAvailable = currentGun.PartWithDamage(availableFixes[fixIndex].FixesSpecialDamage) != null && currentGun.PartWithDamage(availableFixes[fixIndex].FixesSpecialDamage).mTemplate == opDetails.PartTemplate,
                        operationAction = () => { FixPart(availableFixes[fixIndex]); }
                    };

                    if (!ui.isOperationAvailable)
                    {
                        machineOperationData.Add(ui);
                    }
                    else
                    {
                        avFixCount++;
                        machineOperationData.Insert(avFixCount, ui);
                    }
                }
            }

            // Modifications are matched by the gun template of their original part template.
            List<LathePartModification> modifies = AvailableModificationsForGun(currentGun);
            for (int k = 0; k < modifies.Count; k++)
            {
                // Local copy for the closure, as with fixIndex above.
                int modIndex = k;
                Debug.Log(string.Format("Lathe, Mod {0}: {1}.", modIndex, modifies[modIndex].modifyPart));
                UserInterface.MachineOperationData ui = new UserInterface.MachineOperationData()
                {
                    operationName = modifies[modIndex].modifyPart.OperationName,
                    operationDescription = modifies[modIndex].modifyPart.OperationDescription,
                    partName = modifies[modIndex].opDetails.PartTemplate.PartName,
                    workMode = MachineWorkMode.modify,
                    operationImage = modifies[modIndex].modifyPart.SwapForTemplate.UISprite,
                    operationAction = () => { ModifyPartOp(modifies[modIndex]); }
                };

                // Assumes the gun holds a part with the original template. If it does not,
                // the operation is shown as unavailable.
                Part modPart = currentGun.GetPartByTemplate(modifies[modIndex].modifyPart.OriginalTemplate);
                if (modPart != null && modPart.NeedsModification)
                {
                    ui.isOperationAvailable = true;
                }

                if (!ui.isOperationAvailable)
                {
                    machineOperationData.Add(ui);
                }
                else
                {
                    avFixCount++;
                    machineOperationData.Insert(avFixCount, ui);
                }
            }

            // The trailing false is passed unchanged to every listener of the machine window
            // event.
            ManageEvents.ShowMachineWindow.Invoke(this, machineOperationData, false);
        }

        /// <summary>
        /// Returns the first detail whose part template belongs to the given gun template, skipping
        /// null templates; null when none match.
        /// </summary>
        private OpDetails GetOperationDetails(List<OpDetails> details, TemplGun gunTemplate)
        {
            for (int i = 0; i < details.Count; i++)
            {
                if (details[i].PartTemplate != null && details[i].PartTemplate.GunTemplate == gunTemplate)
                {
                    return details[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Collects fixing sets that have at least one detail whose part template belongs to the
        /// gun's template.
        /// </summary>
        private List<FixPartSet> AvailableFixesForGun(Gun gun)
        {
            List<FixPartSet> avFixes = new List<FixPartSet>();

            for (int i = 0; i < fixingOperations.Count; i++)
            {
                if (fixingOperations[i].Details.Count > 0)
                {
                    for (int k = 0; k < fixingOperations[i].Details.Count; k++)
                    {
                        if (fixingOperations[i].Details[k].PartTemplate != null && fixingOperations[i].Details[k].PartTemplate.GunTemplate == gun.mTemplate)
                        {
                            avFixes.Add(fixingOperations[i]);
                        }
                    }
                }
            }

            return avFixes;
        }

        private List<LathePartModification> AvailableModificationsForGun(Gun gun)
        {
            List<LathePartModification> avMods = new List<LathePartModification>();

            foreach (LathePartModification item in modificationOperations)
            {
                if(item.modifyPart.OriginalTemplate.GunTemplate == gun.mTemplate)
                {
                    avMods.Add(item);
                }
                   
            }

            return avMods;
        }

        /// <summary>
        /// Checks only the part template against each modification's original template, without
        /// looking at the gun or the part's NeedsModification flag; logs each comparison.
        /// </summary>
        public bool CanPartBeModified(Template partTemplate)
        {
            foreach (LathePartModification item in modificationOperations)
            {
                Debug.Log(string.Format("Lathe, can: {0} be modified? {1}.", partTemplate.PartName, item.modifyPart.OriginalTemplate == partTemplate));

                if (item.modifyPart.OriginalTemplate == partTemplate)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A part can be fixed when some set's special damage has extra property value exactly 1 on
        /// the part and one of that set's details names the part's own template.
        /// </summary>
        public bool CanPartBeFixed(Part part)
        {

            for (int i = 0; i < fixingOperations.Count; i++)
            {
                if(part.mInfo.GetExtraProp(fixingOperations[i].FixesSpecialDamage) == 1 && fixingOperations[i].Details.Count > 0)
                {
                    for (int k = 0; k < fixingOperations[i].Details.Count; k++)
                    {
                        if(fixingOperations[i].Details[k].PartTemplate == part.mTemplate)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Checks for matching details before BeginProcess, so a set without details for this gun
        /// leaves the machine state untouched.
        /// </summary>
        private void FixPart(FixPartSet fixPartSet)
        {
            OpDetails details = GetOperationDetails(fixPartSet.Details, currentGun.mTemplate);

            if (details == null)
            {
                Debug.LogError("Fix part set has no details");
                return;
            }

            currentTask = new UserInterface.QuestTaskDisplayData(new LocalizeConfig("Workspace/L_QUEST_FIX_PART_LATHE"),
                 new LocalizeConfig("Workspace/L_QUEST_FIX_PART_LATHE_DESCRIPTION"));

            BeginProcess(MachineWorkMode.fix);

            currentPart = null;
            // The part is found on the gun by template and its material saved before the clone and
            // operation work start.
            currentPart = currentGun.GetPartByTemplate(details.PartTemplate);

            partMaterial = null;
            partMaterial = currentPart.mMesh.mRenderer.material;

            // Points the set's Operation delegate at SetCurrentFixesPartOp, which stores the
            // callback that FinishProcedure later runs.
            fixPartSet.Operation = SetCurrentFixesPartOp;

            StartOperation(currentPart, details);

            partClone.SetPart(null, transparentMaterial, false);
            // The tool touch point is moved only on the fix path.
            SetToolsTouchPoint();

            procedureSteps = fixPartSet.fixProcedureLoop;
            currentProcedureIndex = 0;

           // After the knives are set, MoveApronAway waits for the apron and then starts the
           // procedure at step 0.
           SetKnife(fixPartSet.requiredKnife, fixPartSet.requiredDrill);
           MoveApronAway();
        }

        /// <summary>
        /// Same sequence as FixPart without the details check or the touch point move, and with the
        /// drill type always set to drill.
        /// </summary>
        private void ModifyPartOp(LathePartModification operationDetails)
        {
            currentTask = new UserInterface.QuestTaskDisplayData(new LocalizeConfig("Workspace/L_QUEST_MODIFY_PART_LATHE"),
                 new LocalizeConfig("Workspace/L_QUEST_MODIFY_PART_LATHE_DESCRIPTION"));

            BeginProcess(MachineWorkMode.modify);

            currentPart = null;
            currentPart = currentGun.GetPartByTemplate(operationDetails.modifyPart.OriginalTemplate);

            partMaterial = null;
            partMaterial = currentPart.mMesh.mRenderer.material;

            operationDetails.modifyPart.Operation = SetCurrentFixesPartOp;

            StartOperation(currentPart, operationDetails);

            partClone.SetPart(null, transparentMaterial, false);

            procedureSteps = operationDetails.procedureSteps;
            currentProcedureIndex = 0;
           
            SetKnife(operationDetails.knife, LatheKnifeType.drill);
            MoveApronAway();
        }

        /// <summary>
        /// Keeps the touch point's x and y and moves its z to the far z edge of the clone's
        /// interactable renderer bounds.
        /// </summary>
        private void SetToolsTouchPoint()
        {
            Vector3 pos = toolsTouchPoint.position;
            pos.z = partClone.InteractMRenderer.bounds.max.z;
            toolsTouchPoint.position = pos;
        }

        /// <summary>
        /// Replaces any earlier finish callback with the given one and appends a log message to it.
        /// </summary>
        private void SetCurrentFixesPartOp(Action onFinished)
        {
            Debug.Log("Set procedure finished action on: " + name + "!");

            procedureFinished = null;
            procedureFinished = onFinished;
            procedureFinished += () => {

                Debug.Log("Finished procedure on: " + name + "!");
            };
        }

        /// <summary>
        /// Marks the machine busy, turns off its interactive collider and shows the reaction area
        /// until FinishProcedure hides it.
        /// </summary>
        private void BeginProcess(MachineWorkMode mode)
        {
            workMode = mode;
            inProces = true;
            isPartReady = false;
            machineInteractiveCollider.enabled = false;

            reactionArea.SetActive(true);

            ShowInstructionTask();
        }
         
        /// <summary>
        /// Does nothing when the element has no MachineInteractableElement. Otherwise it enables
        /// the element only if the player is near, applies speed and range, and registers onTarget.
        /// Press-slide controls also reset the current element when the target is reached, while
        /// click-slide controls reset it through an added click listener. A speed of -1 is passed
        /// on unchanged.
        /// </summary>
        private void SetMachineElement(MachineControl element, float target, float min, float max, UnityAction onTarget, float speed = -1f)
        {
            currentInteractableElement = element.GetComponent<MachineInteractableElement>();

            if (currentInteractableElement)
            {
                currentInteractableElement.EnableElement(isNearMachine);
                element.SetSpeed(speed);
                element.SetControl(target, min, max);

                // Starting from null is fine, since += on a null delegate yields just the added
                // handler.
                UnityAction onTargetEvent = null;

                if (!element.SlideToOnClick && element.SlideOnPress)
                {
                    onTargetEvent += ResetInteractableElement;
                }

                onTargetEvent += onTarget;

                element.SetOnTarget(onTargetEvent);

                if (element.SlideToOnClick && !element.SlideOnPress)
                {
                    element.AdditionalOnClickEvent.AddListener(ResetInteractableElement);
                }
            }
        }

        /// <summary>
        /// Without an explicit drill the drills switch to grip.
        /// </summary>
        private void SetKnife(LatheKnifeType knifeType, LatheKnifeType drillType = LatheKnifeType.grip)
        {
            for (int i = 0; i < latheKnifes.Count; i++)
            {
                latheKnifes[i].SetKnife(knifeType, ShavingParticles.transform);
            }
            for (int i = 0; i < latheDrills.Count; i++)
            {
                latheDrills[i].SetKnife(drillType, ShavingParticles.transform);
            }

            extraObjectForSomeKnives.gameObject.SetActive(extraObjectForSomeKnives.knives.Contains(drillType));
        }
        #region Tool keep

        /// <summary>
        /// Taking a tool clears the selection, so only one of currentTool and selectedTool is set
        /// after a pickup.
        /// </summary>
        private void SetTool(HandTool tool, Action toolAction)
        {
            currentTool = null;
            currentTool = tool;
            toolReturnAction = null;
            toolReturnAction = toolAction;
             
            SelectTool(null);
        }

        private void SelectTool(HandTool tool)
        {
            selectedTool = null;
            selectedTool = tool;
        }

        /// <summary>
        /// Clears the ready state of both tools but forgets only currentTool; selectedTool stays
        /// for EnterMachine to make ready again.
        /// </summary>
        private void ResetTool()
        {
            if (currentTool)
            {
                currentTool.SetToolAsReady(false);
            }

            if (selectedTool)
            {
                selectedTool.SetToolAsReady(false);
            }

            currentTool = null;
        }
        #endregion
        /// <summary>
        /// Moving the apron to 0.7 within its 0 to 1 range runs PerformProcedure, which starts the
        /// first step.
        /// </summary>
        private void MoveApronAway()
        {
            SetInstructionTask("Workspace/L_QUEST_LATHE_MOVE_AWAY_APRON");
            SetMachineElement(Apron, 0.7f, 0.0f, 1.0f, PerformProcedure);
        }

        public void JumpToNextProcedureStep()
        {
            Debug.LogWarning(string.Format("Jump to next procedure step forced on: {0}!", this));

            // Runs the step at the current index, so the step waiting for the player is left
            // unfinished.
            PerformProcedure();
        }

        public void JumpToPrevProcedureStep()
        {
            Debug.LogWarning(string.Format("Jump to prev procedure step forced on: {0}!", this));

            // Example: index 5 while step 4 waits, 5 - 3 gives 2, so step 2 reruns; the result is
            // clamped to 0..1000.
            currentProcedureIndex = Mathf.Clamp(currentProcedureIndex - 3, 0, 1000);
            PerformProcedure();
        }

        public void JumpToStep(int i)
        {
            Debug.LogWarning(string.Format("Jump to procedure step: {0} forced on: {1}!",i, this));

            // Indices past the end of procedureSteps go straight to ReleaseChuck in
            // PerformProcedure.
            currentProcedureIndex = Mathf.Clamp(i, 0, 1000);
            PerformProcedure();
        }

        public void SkipEntireProcedure()
        {
            Debug.LogWarning(string.Format("Skip entire procedure forced on: {0}!", this));

            ReleaseChuck();
        }

        /// <summary>
        /// Each step leads back here on completion, through a machine target, a coroutine, a part
        /// or tool callback, and the increment before the switch makes that call move on to the
        /// next step. When the index reaches Count the chuck release and collection phase starts.
        /// </summary>
        private void PerformProcedure()
        {
            if (procedureSteps.Count > currentProcedureIndex)
            {
                LatheOperationStepDetails step = procedureSteps[currentProcedureIndex];
                currentProcedureIndex++;

                // The shown step number is one based, since the index was already incremented.
                Debug.Log(string.Format("<b>Lathe perform proc. Step: {0}/{1}</b>, {2}.", currentProcedureIndex, procedureSteps.Count, step));
                SetInstructionTask(step.stepLocKey);

                switch (step.stepType)
                {
                    case LatheProcedureType.setPart:
                        PreparePartToSet();
                        break;

                    case LatheProcedureType.setMachineControl:
                        // The step's min, max, target and speed go straight to the chosen control,
                        // and reaching the target runs the next step.
                        SetMachineElement(GetLatheElement(step.element), step.target, step.min, step.max, PerformProcedure, step.speed);
                        break;

                    case LatheProcedureType.cutting:
                        StartCoroutine(CuttingProcedure());
                        break;

                    case LatheProcedureType.selectTool:
                        // This step waits for the player to pick up or reset the tool; there is no
                        // automatic continuation.
                        SelectProcedureTool(step.tool);
                        break;

                    case LatheProcedureType.rearCutOrReaming:
                        StartCoroutine(RearCuttingOrReamingProcedure(step.min, step.target));
                        break;

                    case LatheProcedureType.selectKnife:
                        SetKnife(step.knife, step.drill);
                        // A 0.3 second pause after swapping knives before the next step.
                        StartCoroutine(WaitAndPerformProcedure(.3f));
                        break;
                }
            }
            else
            {
                ReleaseChuck();
            }
        }

        private IEnumerator WaitAndPerformProcedure(float time)
        {
            yield return new WaitForSeconds(time);
            PerformProcedure();
        }

        /// <summary>
        /// Maps a step's element enum to the matching control field; returns null for values
        /// without a case.
        /// </summary>
        private MachineControl GetLatheElement(LatheElement element)
        {
            switch (element)
            {
                case LatheElement.apron:
                    return Apron;

                case LatheElement.sideFeed:
                    return SideFeed;

                case LatheElement.upperFeed:
                    return UpperFeed;

                case LatheElement.rear:
                    return Rear;

                case LatheElement.rotControl:
                    return RotControl;

                case LatheElement.chuck:
                    return Chuck;

                case LatheElement.toolPost:
                    return ToolPost;

                case LatheElement.toolPostLock:
                    return ToolPostLock;
            }

            return null;
        }

        #region Procedures methods
        /// <summary>
        /// The clone calls PartIsSet once the player has set the part; the part stays active until
        /// then.
        /// </summary>
        private void PreparePartToSet()
        {
            currentPartClone = partClone;
            partClone.SetPart(PartIsSet, transparentMaterial);
            isPartActive = true;
        }

        private void PartIsSet()
        {
            // Gives the saved material and mesh back to the clone, then continues the procedure.
            partClone.SetOriginPartNotInteractable(partMaterial, currentPart.mMesh);
            isPartActive = false;
            PerformProcedure();
        }

        /// <summary>
        /// Plays both particle systems for a fixed two seconds, then runs the next step.
        /// </summary>
        private IEnumerator CuttingProcedure()
        {
            ShavingParticles.Play();
            DustParticles.Play();
            yield return new WaitForSeconds(2.0f);
            ShavingParticles.Stop();
            DustParticles.Stop();
            PerformProcedure();
        }

        /// <summary>
        /// The step's min field is the duration in seconds and its target field is the speed
        /// modifier. Each frame slides the rear control forward, so at 60 frames per second a min
        /// of 1.5 gives about 90 slides.
        /// </summary>
        private IEnumerator RearCuttingOrReamingProcedure(float time, float speedMod)
        {
            ShavingParticles.Play();
            DustParticles.Play();

            float t = time;

            while (t > 0)
            {
                t -= Time.deltaTime;
                Rear.Slide(Controllable.Direction.Forward, speedMod);

                yield return null;
            }

            ShavingParticles.Stop();
            DustParticles.Stop();
            PerformProcedure();
        }

        /// <summary>
        /// The tool is initialised with the clone, a pickup callback, a reset callback and whether
        /// the player is near.
        /// </summary>
        private void SelectProcedureTool(LatheTool tool)
        {
            HandTool toolToSelect = GetTool(tool);
            SelectTool(toolToSelect);
            toolToSelect.InitTool(partClone, () => { PickupTool(toolToSelect); }, ResetCurrentTool, isNearMachine);
        }

        private void PickupTool(HandTool tool)
        {
            // Stores SetPreviousProcedureStep as the return action, so re-entering the machine
            // later reruns the tool selection step.
            SetTool(tool, SetPreviousProcedureStep);
            currentPartClone.EnableClone(isNearMachine);
            PerformProcedure();
        }

        /// <summary>
        /// Clears the held tool and return action, hides the clone and moves to the next step.
        /// </summary>
        private void ResetCurrentTool()
        {
            SetTool(null, null);
            currentPartClone.EnableClone(false);
            PerformProcedure();
        }

        private void SetPreviousProcedureStep()
        {
            // Going back two reruns the step before the waiting one. Example: selectTool at 3,
            // pickup runs step 4 and leaves the index at 5, and 5 - 2 gives 3 again.
            currentProcedureIndex -= 2;
            PerformProcedure();
        }

        /// <summary>
        /// Maps a step's tool enum to the hand tool fields; returns null for values without a case.
        /// </summary>
        private HandTool GetTool(LatheTool tool)
        {
            switch (tool)
            {
                case LatheTool.file:
                    return File;

                case LatheTool.sandPaper:
                    return SandP;

                case LatheTool.lappingTool:
                    return LappingT;
            }

            return null;
        }

        private void ReleaseChuck()
        {
            SetInstructionTask("Workspace/L_QUEST_LATHE_RELEASE_CHUCK");
            // Targets 1.0 with a range of 0 to 0; reaching it offers the part for collection.
            SetMachineElement(Chuck, 1.0f, 0, 0, SetPartReadyToCollect);
        }

        private void SetPartReadyToCollect()
        {
            SetInstructionTask("Workspace/L_QUEST_LATHE_COLLECT_PART");
            // The next click on the interactive collider collects the part.
            mIPC.SetOnClick(CollectPart);
            currentPartClone.EnableClone(isNearMachine);
            isPartActive = true;
        }

        private void CollectPart()
        {
            currentPartClone.EnableClone(false);
            isPartActive = false;
            FinishProcedure();
        }

        /// <summary>
        /// Runs the stored finish callback once and clears it before Finish and the state reset.
        /// </summary>
        private void FinishProcedure()
        {
            Player.INSTANCE.FocusRelax(0);

            if (procedureFinished != null)
            {
                procedureFinished();
            }
            procedureFinished = null;

            Finish();

            inProces = false;
            isPartReady = false;
            isPartActive = false;
            currentInteractableElement = null;
            currentPartClone = null;

            reactionArea.SetActive(false);

            // The table leave event is raised only after the instruction task has been crossed
            // out.
            ManageEvents.CrossOutTask.Invoke(instructionTask, () => {

                ManageEvents.OnUserLeftTable.Invoke(Quest.CURRENT_QUEST);
            });

            machineInteractiveCollider.enabled = false;
            jobFinished.Invoke();
        }
         
        /// <summary>
        /// Turns the rear control off with a 0 to 0 range and puts both feeds and the apron back to
        /// a 0 to 1 range.
        /// </summary>
        public override void ResetOnLeave()
        {
            base.ResetOnLeave();
             
            Rear.enabled = false;
            Rear.Controllables.SetMinMax(0f, 0f);
            SideFeed.Reset(0f, 1f);
            UpperFeed.Reset(0f, 1f);
            Apron.Reset(0f, 1f);
            RotControl.Reset();
            ToolPost.Reset();
            ToolPostLock.Reset();

        }
        #endregion
    }
}
