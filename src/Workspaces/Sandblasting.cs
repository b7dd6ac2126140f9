/*
 * Runs a sandblasting station that strips rust from chosen steel or aluminium parts of the current
 * gun. Selection starts in OnNothingPresented, whose UI callback PartsSelected stores the chosen
 * parts and enters the workspace. Entering runs OnEnterSandblaster, which waits for the power,
 * light and dust-collector switches before calling BeginSandblastingProcedure. Parts are then
 * cleaned one at a time: CleanPart waits on the finished flag, which Blast sets from Update while
 * Use is held, then FinishSandblastingPart marks the part and StartSandblastingPart moves to the
 * next index. Leaving stops any running coroutine, and CloseSandblaster switches everything off,
 * so every visit begins with the switches off.
 */
using BlendTools;
using Cinemachine;
using Controllers;
using FMOD.Studio;
using FMODUnity;
using CyriLin;
using I2.Loc;
using Save;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UserInterface;

namespace Workspaces
{
    public class Sandblasting : WorkWithPart
    {
        public static Sandblasting INSTANCE;
        public Animator mAnimator;

        public Transform PartAppearPos;
        public Transform PartCenterPos;
        public Transform PartLocator;
        public Transform BlasterTr;

        public Transform DustCollector;

        public List<Renderer> HideWhenWorkingIn = new List<Renderer>();
        public ParticleCtrl blasterParticleCtrl;
        public ParticleCtrl dustCollectorParticleCtrl;
        public ParticleCtrl sandOnPartCtrl;

        public Light sandblastLightLeft;
        public Light sandblastLightRight;

        public ModifyVertexColors mModificator = new ModifyVertexColors();

        /// <summary>
        /// Radius that CheckDist divides the distance from the last ray hit by; it sets how far
        /// from the hit point blasting has an effect.
        /// </summary>
        public float MaxBlastingDist = 0.2f;


        public string InventoryWindowDescription = "Sandblasting quickly removes rust. It can only be used for parts with some tolerance as it is shearing a tiny layer of metal.\n";

        [SerializeField] BlendTools.BeadblasterBlend blaster;
        [SerializeField] float blasterRotSpeed = 7.5f;
        [SerializeField] float MinSizeForFocus = 0.05f;
        [SerializeField] MachineButton btnPower;
        [SerializeField] MachineButton btnLight;
        [SerializeField] MachineButton btnDustCollector;

        /// <summary>
        /// sandblastingSound is created in Blast whenever it is not playing, and released in Update
        /// when Use is let go or in CloseSandblaster.
        /// </summary>
        EventInstance dustCollectorSound, sandblastingSound;
        Substance[] worksForSubstances = new Substance[]
        {
            Substance.aluminium,
            Substance.steel
        };
        protected RaycastHit lastHit;
        /// <summary>
        /// aborted is set when the player leaves mid-part and lets Update restart that part on a
        /// Use press; finished ends CleanPart's wait for the current part; procedureFinished stops
        /// Update from blasting or aiming once every selected part is done.
        /// </summary>
        bool aborted = false;
        bool finished = false;
        bool procedureFinished = false;

        /// <summary>
        /// CanBlast needs all three to be true, and ResetButtons clears them on every close.
        /// </summary>
        bool isLightOn = false, isPowerOn = false, isDustCollectorOn = false;

        /// <summary>
        /// Chosen parts keyed by their info. The Part value may be null, which CleanPart and
        /// FinishSandblastingPart check. It is walked by position through
        /// currentSandblastedPartIndex, so it must not change during a procedure.
        /// </summary>
        Dictionary<InfoOnPart, Part> selection;
        /// <summary>
        /// These two hold layer indices and are compared with gameObject.layer in Update.
        /// layerMaskInteractive below is a bit mask for the raycast, so the two kinds are not
        /// interchangeable.
        /// </summary>
        int layerMaskGunPart, layerMaskBackground;
        LayerMask layerMaskInteractive;

        int currentSandblastedPartIndex = 0;
        UnityEngine.Coroutine sandblastingCoroutine, prepareCoroutine;
        /// <summary>
        /// One cached 1.25 second wait, reused wherever the Open animation or a pause between parts
        /// is awaited.
        /// </summary>
        WaitForSeconds waitOnOpen = new WaitForSeconds(1.25f);

        UserInterface.TaskDisplayData taskPower, taskLight, taskDustCollector;

        #region WorkSpace
        protected override void Awake()
        {
            // The first instance to wake becomes INSTANCE, and later ones leave it unchanged.
            if (INSTANCE == null)
            {
                INSTANCE = this;
            }
            // Leaving always switches the machine off. Entering starts the preparation coroutine,
            // which is stored so TryLeaveSandblaster can stop it.
            PlayerLeftEvent.AddListener(CloseSandblaster);
            PlayerEnteredEvent.AddListener(() =>
            {
                prepareCoroutine = StartCoroutine(OnEnterSandblaster());
            });
            layerMaskGunPart = LayerMask.NameToLayer("GunPart");
            layerMaskBackground = LayerMask.NameToLayer("Priority");
            layerMaskInteractive = LayerMask.GetMask("Priority", "GunPart");
            base.Awake();
        }

        void Start()
        {
            taskPower = new UserInterface.TaskDisplayData("Workspace/L_SANDBLASTING_PREPARE_TURN_POWER_ON");
            taskLight = new UserInterface.TaskDisplayData("Workspace/L_SANDBLASTING_PREPARE_TURN_LIGHTS_ON");
            taskDustCollector = new UserInterface.TaskDisplayData("Workspace/L_SANDBLASTING_PREPARE_TURN_DUST_COLLECTOR_ON");
            SetFocusOnWholeTable();
        }

        void SetFocusOnWholeTable()
        {
            // Replacing the targets with an empty array drops any earlier member, so only the part
            // holder remains, with radius 0.5, framing the whole table.
            CTargetGroup.m_Targets = new CinemachineTargetGroup.Target[0];
            CTargetGroup.AddMember(mIPC.transform, 1, 0.5f);
        }

        void SetFocusOnPart()
        {
            CTargetGroup.m_Targets = new CinemachineTargetGroup.Target[0];
            // The framing radius scales with the part's bounds, clamped to the range
            // MinSizeForFocus to 1. For example, if the extents magnitude times the zoom factor
            // gives 0.02, it is raised to 0.05, and a result of 3 becomes 1.
            CTargetGroup.AddMember(mIPC.transform, 1, Mathf.Clamp(mIPC.InteractMRenderer.bounds.extents.magnitude * AssemblyTable.INSTANCE.DEV_NewZoomFactor, MinSizeForFocus, 1f));
        }

        public void TurnOnSandblaster()
        {
            // Power must be turned on first. Only this method makes the light and dust-collector
            // buttons interactable, and OnEnterSandblaster unlocks only the power button.
            btnPower.SetTo(true);
            btnLight.SetInteractable(true);
            btnDustCollector.SetInteractable(true);
            isPowerOn = true;
            ManageEvents.CrossOutTask.Invoke(taskPower, null);
        }

        public void TurnOnLights()
        {
            btnLight.SetTo(true);
            sandblastLightRight.enabled = true;
            sandblastLightLeft.enabled = true;
            isLightOn = true;
            ManageEvents.CrossOutTask.Invoke(taskLight, null);
        }

        public void TurnOnDustCollerctor()
        {
            dustCollectorParticleCtrl.RequestContinuousEmit(true);
            btnDustCollector.SetTo(true);
            // Started with IsEnding at 0. CloseSandblaster sets the ending parameter, fades the
            // sound out and releases the instance.
            dustCollectorSound = RuntimeManager.CreateInstance(AudioController.workshopSoundsDictionary[WorkshopSounds.dustCollector]);
            dustCollectorSound.setParameterByName("IsEnding", 0);
            dustCollectorSound.AttachInstanceToGameObject(DustCollector);
            dustCollectorSound.start();
            isDustCollectorOn = true;
            ManageEvents.CrossOutTask.Invoke(taskDustCollector, null);
        }

        public override bool InteractiveWithNothing() => CanSandblastingBePerformed();

        public override bool OnNothingPresented()
        {
            // Returning true tells the caller the interaction was handled, even when
            // ShowPartsSelection finds no selectable parts and shows nothing.
            if (CanSandblastingBePerformed())
            {
                ShowPartsSelection();
                return true;
            }
            Debug.Log("You don't have rusted parts to sandblast");
            return false;
        }

        bool CanSandblastingBePerformed()
        {
            // Only true outside any workspace, during procurement, when some rusty, unbroken part
            // of the current gun has basic substance steel or aluminium.
            if (Player.INSTANCE.CurrentWorkspace == null && Quest.CURRENT_QUEST && Quest.CURRENT_PHASE == Phase.Procurement)
            {
                // A single qualifying part is enough here. Which parts are actually offered is
                // decided separately by GunManager.PartsForSandblaster.
                foreach (Part part in Quest.CURRENT_GUN.Configuration)
                {
                    if (part.IsRusty && !part.IsBroken)
                    {
                        if (part.mInfo.mBasicSubstance == Substance.steel || part.mInfo.mBasicSubstance == Substance.aluminium)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        void ShowPartsSelection()
        {
            // Reset so a new selection starts from the first part and Update resumes handling
            // input.
            procedureFinished = false;
            currentSandblastedPartIndex = 0;
            List<Part> selectableParts = GunManager.INSTANCE.PartsForSandblaster(Quest.CURRENT_GUN);
            if (selectableParts != null && selectableParts.Count > 0)
            {
                // While tutorial listeners exist, the rest of the UI is disabled during the
                // selection.
                if (ManageEvents.InvokeTutorial.ListenerCount > 0)
                {
                    ManageEvents.DisableUI.Invoke();
                }
                ManageEvents.ShowPartsSelection.Invoke(new SelectionData(
                    LocalizationManager.GetTranslation("GAME_UI/L_RUSTED_PARTS_SELECTION_HEADER"),
                    LocalizationManager.GetTranslation("GAME_UI/L_RUSTED_PARTS_SELECTION_DESCRIPTION"),
                    selectableParts, PartsSelected, null));

            }

        }

        void PartsSelected(Dictionary<InfoOnPart, Part> selected)
        {
            Debug.Log($"{this} has selected {selected.Count} parts for sandblasting.");
            selection = selected;
            Enter();
        }

        IEnumerator OnEnterSandblaster()
        {
            // The workspace buttons route leaving through TryLeaveSandblaster, so running
            // coroutines are stopped before Leave.
            ManageEvents.SetWorkspaceButtons.Invoke(false, TryLeaveSandblaster, null);
            if (!CanBlast)
            {
                // Only switches that are still off become tasks, and AddPrepareTask uncrosses each
                // one so a crossing-out from an earlier visit is cleared.
                // BeginSandblastingProcedure is passed as the window's completion callback.
                List<TaskDisplayData> tasks = new List<TaskDisplayData>();
                if (!isPowerOn)
                {
                    AddPrepareTask(taskPower, tasks);
                }
                if (!isLightOn)
                {
                    AddPrepareTask(taskLight, tasks);
                }
                if (!isDustCollectorOn)
                {
                    AddPrepareTask(taskDustCollector, tasks);
                }
                ManageEvents.ShowQuestTaskWithSubTasksInWorkspaceWindow.Invoke(this, new QuestTaskDisplayData(new LocalizeConfig("Workspace/L_QUEST_PREPARE_SANDBLASTING"), null), tasks, BeginSandblastingProcedure);
                // After the window has opened, the camera turns to the light button and only the
                // power button becomes usable. The other buttons unlock in TurnOnSandblaster.
                yield return waitOnOpen;
                ManageEvents.CameraFocusEvent.Invoke(btnLight.transform, -1f, -1f);
                btnPower.SetInteractable(true);
            }
            else
            {
                BeginSandblastingProcedure();
            }
            // Cleared so that TryLeaveSandblaster takes the sandblasting branch from now on.
            prepareCoroutine = null;
        }

        void AddPrepareTask(TaskDisplayData task, List<TaskDisplayData> tasks)
        {
            task.Task.Uncross();
            tasks.Add(task);
        }

        void BeginSandblastingProcedure()
        {
            // Checked again because this also runs as the preparation window's callback.
            if (CanBlast)
            {
                // Setting Open to true makes the first CleanPart wait for waitOnOpen before
                // showing its part. CleanPart then sets Open back to false.
                mAnimator.SetBool("Open", true);
                System.Action onNotificationCompleted = () => ManageEvents.OverrideQuestTask.Invoke(new QuestTaskDisplayData(new LocalizeConfig("GAME_UI/L_LEAVE_TABLE"), null));
                // When the table tasks complete, a phase notification is shown, and once it
                // finishes it replaces the quest task with a leave-table task.
                ManageEvents.ShowTableQuests.Invoke(this, Quest.CURRENT_QUEST.SandblastingTaskData, SelectedParts(), () => ManageEvents.ShowQuestNotification.Invoke(onNotificationCompleted, "PhaseData/PHASE_COMPLETED_SANDBLASTING", true));
                PartLocator.position = PartAppearPos.position;
                // Hides the listed renderers while working; CloseSandblaster shows them again.
                ShowRenderers(false);
                mIPC.Focus(0f);
                BlendTools.Tool.TAKE_TOOL(blaster);
                StartSandblastingPart();
                SetFocusOnPart();
            }
        }

        bool CanBlast
        {
            get
            {
                if (!isLightOn || !isPowerOn || !isDustCollectorOn)
                {
                    return false;
                }
                return true;
            }
        }

        void StartSandblastingPart()
        {
            // An index past the end finishes the procedure: the tool is put away, the camera
            // frames the table again and Update stops handling input. For example, with 3 parts,
            // indices 0, 1 and 2 are cleaned and index 3 takes the else branch.
            if (currentSandblastedPartIndex < selection.Count)
            {
                finished = false;
                KeyValuePair<InfoOnPart, Part> part = selection.ElementAt(currentSandblastedPartIndex);
                CurrentIOP = part.Key;
                sandblastingCoroutine = StartCoroutine(CleanPart(part));
            }
            else
            {
                currentSandblastedPartIndex = 0;
                procedureFinished = true;
                finished = true;
                BlendTools.Tool.TAKE_TOOL(null);
                SetFocusOnWholeTable();
            }
        }

        IEnumerator CleanPart(KeyValuePair<InfoOnPart, Part> part)
        {
            aborted = false;
            // Only the first part of a procedure waits here, because Open is set to false below
            // and stays false afterwards.
            if (mAnimator.GetBool("Open")) yield return waitOnOpen;
            InitSandblastedPart(CurrentIOP, false, CreateBlendMaterial.SANBLASTER_BLEND(CurrentIOP));
            // Sets every vertex of the newly initialised mesh to one colour and gives mModificator
            // the same array before the part moves in.
            SetVertexColors(new Color32(0, 0, 0, 0), mIPC.InteractMFilter.mesh);
            ManageEvents.ShowPartDetails.Invoke(part.Value, true);
            PartLocator.position = PartAppearPos.position;
            PartLocator.LeanMove(PartCenterPos.position, 1.2f).setEaseInOutSine();
            if (DEBUG)
                Debug.Log("<color=blue>Setup sandblasting for:</color> " + CurrentIOP.mTemplate.PartName);

            mAnimator.SetBool("Open", false);

            // Polls every frame until Blast reports full progress. If the player leaves,
            // TryLeaveSandblaster stops the coroutine here, so the index is not advanced and the
            // same part is restarted later.
            while (!finished)
            {
                yield return null;
            }

            FinishSandblastingPart(part);
            // The index advances only after a part is fully finished.
            currentSandblastedPartIndex += 1;
            if (part.Value != null)
            {
                ManageEvents.PartActionFinished.Invoke(part.Value);
            }
            // Pauses before removing the part. Calling StartSandblastingPart then loads the next
            // part or ends the procedure.
            yield return waitOnOpen;
            ManageEvents.ResetCursorProgress.Invoke();
            ManageEvents.HidePartDetails.Invoke();
            DeinitSandblastedPart();
            sandblastingCoroutine = null;
            StartSandblastingPart();
        }


        void InitSandblastedPart(InfoOnPart partInfo, bool focus, Material material)
        {
            mIPC.Init(partInfo, focus, material);
            blaster.SetToolCursor();
        }

        void DeinitSandblastedPart()
        {
            mIPC.Deinit();
        }

        void FinishSandblastingPart(KeyValuePair<InfoOnPart, Part> part)
        {
            // Result of sandblasting: bare matt metal, with ExtraProperty.Rusty cleared and Bare
            // added. The scene Part, if present, is updated to match and placed back on the table.
            part.Key.mMainPaint = MainPaint.Bare;
            part.Key.mCoating = Coating.CleanMade;
            part.Key.mSurface = Surface.Matt;
            part.Key.SetFaultFixed(ExtraProperty.Rusty);
            part.Key.AddFault(ExtraProperty.Bare);
            if (part.Value != null)
            {
                part.Value.SetMaterialToInfo();
                part.Value.PutOnTableImmediate();
            }
        }

        void TryLeaveSandblaster()
        {
            // Still preparing: nothing is loaded yet, so only the preparation is stopped before
            // leaving.
            if (prepareCoroutine != null)
            {
                Debug.Log("User cancel preparation, aborting");
                StopCoroutine(prepareCoroutine);
                prepareCoroutine = null;
                Leave();
            }
            else
            {
                // Mid-part: cleaning stops and the part is unloaded. The aborted flag lets Update
                // restart the same part on the next Use press.
                if(sandblastingCoroutine != null)
                {
                    StopCoroutine(sandblastingCoroutine);
                    sandblastingCoroutine = null;
                    AbortSandblasting();
                }
                BlendTools.Tool.TAKE_TOOL(null);
                Leave();
            }
        }

        public override bool OnUserCancel()
        {
            return false;
        }
        #endregion
        #region sandblast
        void AbortSandblasting()
        {
            ManageEvents.HidePartDetails.Invoke();
            DeinitSandblastedPart();
            aborted = true;
        }
        void CloseSandblaster()
        {
            // Calls ResetButtons, so every visit requires turning on power, lights and the dust
            // collector again.
            dustCollectorParticleCtrl.RequestContinuousEmit(false);
            mAnimator.SetBool("Open", false);
            ShowRenderers(true);
            ResetButtons();
            sandblastLightRight.enabled = false;
            sandblastLightLeft.enabled = false;
            dustCollectorSound.setParameterByName("isEnding", 1f);
            dustCollectorSound.stop(STOP_MODE.ALLOWFADEOUT);
            dustCollectorSound.release();
            sandblastingSound.stop(STOP_MODE.ALLOWFADEOUT);
            sandblastingSound.release();
        }

        List<Part> SelectedParts()
        {
            List<Part> parts = new List<Part>();
            foreach (KeyValuePair<InfoOnPart, Part> entry in selection)
            {
                parts.Add(entry.Value);
            }
            return parts;
        }

        protected virtual void SetVertexColors(Color32 c, Mesh m)
        {
            // Builds one array with every vertex set to c; for example, a 500-vertex mesh gets 500
            // copies.
            Color32[] v = new Color32[m.vertexCount];

            for (int i = 0; i < v.Length; i++)
            {
                v[i] = c;
            }

            m.colors32 = v;
            mModificator.Flush(v);
            if (DEBUG)
                Debug.Log(string.Format("<color=blue>Set vertex color to: {0} for: {1} verts.</color>", c, v.Length));
        }

        protected override void Update()
        {
            base.Update();
            // Input is handled only while this is the current workspace and parts remain to be
            // cleaned.
            if (Player.CURRENT_WORKSPACE == this && !procedureFinished)
            {
                if (aborted)
                {
                    // Restarting after an abort needs a fresh press (Down), no cleaning coroutine
                    // running, the cursor off the UI and all switches on.
                    if (InputAxis.GET(RedefinableID.Use).Down && sandblastingCoroutine == null && !UiScan.IsCursorOnUI() && CanBlast)
                    {
                        StartSandblastingPart();
                        return;
                    }
                }
                else
                {

                    // Holding Use blasts on every frame. Letting go, or finishing the part, fades
                    // out and releases the blast sound.
                    if (InputAxis.GET(RedefinableID.Use) && !finished && CanBlast)
                    {
                        Blast();
                    }
                    else if (sandblastingSound.IsPlaying())
                    {
                        sandblastingSound.stop(STOP_MODE.ALLOWFADEOUT);
                        sandblastingSound.release();
                    }
                    // Casts a ray from the mouse, up to 5 units, against the background and
                    // gun-part layers. With exactly two hits, the background hit aims the blaster
                    // and the gun-part hit becomes lastHit and the sand impact point. A single hit
                    // serves for both. No hits, or more than two, aims the blaster at the part
                    // centre.
                    RaycastHit[] hitsArr = Physics.RaycastAll(Player.PLAYER_CAMERA.ScreenPointToRay(Input.mousePosition), 5f, layerMaskInteractive);
                    if (hitsArr.Count() == 2)
                    {
                        foreach (var hit in hitsArr)
                        {
                            if (hit.collider.gameObject.layer == layerMaskBackground)
                            {
                                BlasterTr.LookAt(hit.point);
                            }
                            else if (CanBlast && hit.collider.gameObject.layer == layerMaskGunPart)
                            {
                                lastHit = hit;
                                if (InputAxis.GET(RedefinableID.Use))
                                {
                                    sandOnPartCtrl.transform.position = lastHit.point;
                                    sandOnPartCtrl.transform.LookAt(BlasterTr);
                                    sandOnPartCtrl.RequestEmit();
                                }
                            }
                        }
                    }
                    else if (hitsArr.Count() == 1)
                    {
                        // A single hit becomes lastHit whatever its layer.
                        lastHit = hitsArr[0];
                        BlasterTr.LookAt(hitsArr[0].point);
                    }
                    else
                    {
                        BlasterTr.LookAt(PartCenterPos, Vector3.up);
                    }
                }
            }

        }

        private void Blast()
        {
            blasterParticleCtrl.RequestEmit();
            if (!sandblastingSound.IsPlaying())
            {
                sandblastingSound = RuntimeManager.CreateInstance(AudioController.workshopSoundsDictionary[WorkshopSounds.sandblast]);
                sandblastingSound.AttachInstanceToGameObject(BlasterTr);
                sandblastingSound.start();
            }

            // Modify receives CheckDist as its falloff and returns a progress value shown on the
            // cursor. The part counts as finished only when this value is exactly 1.
            float p = mModificator.Modify(mIPC.InteractMFilter.mesh, mIPC.transform, CheckDist);
            ManageEvents.ShowProgressIcon.Invoke(p, "blasting");

            if (DEBUG)
                Debug.Log($"Blasting progress: {p}, Target: {CurrentIOP}");

            if (p == 1)
                finished = true;
        }

        float CheckDist(Vector3 point, Vector3 normal)
        {
            // Normalize distance from ray to obj [0-1]
            float tempDist = Vector3.Distance(lastHit.point, point);
            float radius = MaxBlastingDist;
            // Falloff is sqrt(1 - d / radius). For example, distance 0.05 with radius 0.2 gives
            // sqrt(0.75), about 0.87; distance 0 gives 1; distance equal to the radius gives 0.
            return Mathf.Sqrt(1f - tempDist / radius);
        }
        void ShowRenderers(bool visible)
        {
            foreach (Renderer item in HideWhenWorkingIn)
            {
                item.enabled = visible;
            }
        }

        void ResetButtons()
        {
            // Clears only the state and button visuals; lights and sounds are switched off in
            // CloseSandblaster.
            isDustCollectorOn = false;
            isPowerOn = false;
            isLightOn = false;
            btnPower.SetTo(false);
            btnLight.SetTo(false);
            btnDustCollector.SetTo(false);
        }
        #endregion

        protected override NavigationRequest NavigationOnPlayerEntered()
        {
            NavigationRequest request = base.NavigationOnPlayerEntered();
            // Adds the hint, manipulate and work key prompts to the base navigation.
            request.KeyDescriptions.Add(KeyDisplayData.HINT);
            request.KeyDescriptions.Add(KeyDisplayData.MANIPULATE_HOR);
            request.KeyDescriptions.Add(KeyDisplayData.MANIPULATE_VERT);
            request.KeyDescriptions.Add(KeyDisplayData.WORK);
            return request;
        }

        public override bool CanBeUsed()
        {
            // Uses the same gate as an empty-handed interaction.
            return CanSandblastingBePerformed();
        }
    }
}
