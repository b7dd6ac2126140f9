/*
 * Runs a three-stage refinishing flow on the wooden parts the player selects: rusted parts get
 * finish remover, parts coated with remover are scraped, and bare parts get new finish.
 * Click-picking a tool records the matching parts in currentParts. Picking the tool up crosses out
 * the prepare task, and that task's callback begins the stage. Each part is then loaded into
 * partClone in turn. The tool's completion callback updates the real part, and a coroutine
 * advances currentFinishingPartIndex before the next part is set up. When the list runs out, the
 * tool is put down and SetPrepareTask picks the next stage, unblocking only that stage's tool.
 */
using BlendTools;
using Cinemachine;
using static Extensions;
using CyriLin;
using I2.Loc;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UserInterface;

namespace Workspaces
{
    public class WoodFinishTable : Workspace
    {
        /// <summary>
        /// Awake sets this only while it is still null, so the first table to wake keeps the
        /// reference.
        /// </summary>
        public static WoodFinishTable INSTANCE;

        [SerializeField]
        private InteractivePartClone partClone;
        [SerializeField]
        private float MinSizeForFocus = 0.05f;

        [SerializeField]
        private FinishRemover finishRemover;
        [SerializeField]
        private Scraper scraper;
        [SerializeField]
        private WoodFinish woodFinish;

        /// <summary>
        /// Receives the vertex colour array each time SetVertexColors resets the clone's mesh.
        /// </summary>
        public ModifyVertexColors modificator;

        /// <summary>
        /// Null until PartsSelected stores the player's choice; the Are... checks below treat null
        /// the same as an empty selection.
        /// </summary>
        private Dictionary<InfoOnPart, Part> selection = null;

        /// <summary>
        /// Position in currentParts of the part being worked on. It is reset to 0 on selection,
        /// click-pick and put-down, and incremented in ActionOnPart.
        /// </summary>
        private int currentFinishingPartIndex;

        /// <summary>
        /// Parts for the active stage, rebuilt from the selection each time a tool is click-picked.
        /// </summary>
        private List<Part> currentParts = new List<Part>();

        /// <summary>
        /// The one task SetPrepareTask shows; it stays null when no stage has parts left.
        /// </summary>
        private TaskDisplayData prepareTask;
        /// <summary>
        /// Non-null while a tool is click-picked; PutDownTool(UnityAction) uses it to tell whether
        /// there is a tool to put down.
        /// </summary>
        private BlendTools.Tool clickPickedTool;

        private Func<bool> workOnPartsFinished;

        /// <summary>
        /// Handle to the running ActionOnPart coroutine, so StopWorkingOnPart can stop it between
        /// parts.
        /// </summary>
        private Coroutine workingOnPartRoutine;

        /// <summary>
        /// Set on user cancel. PutDownTool(BlendTool, ...) removes it from that tool's put-down
        /// event and clears it, so it runs for one put-down only.
        /// </summary>
        private UnityAction currentCancelFinish;

        /// <summary>
        /// True if any selected entry is wooden, rusted and not yet coated with remover. This reads
        /// the dictionary key, and it is the put-down check that decides whether the remover stays
        /// unblocked.
        /// </summary>
        public bool ArePartsToPutFinishRemover()
        {
            if (selection == null || selection.Count == 0)
            {
                return false;
            }
            foreach (KeyValuePair<InfoOnPart, Part> keyValue in selection)
            {
                if (keyValue.Key.mBasicSubstance == Substance.wood && keyValue.Key.IsRusted && keyValue.Key.mCoating != Coating.WithRemover)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same test as above but for rusted wooden entries already coated with remover, which is
        /// the scraper stage.
        /// </summary>
        public bool ArePartsToRemoveFinish()
        {
            if (selection == null || selection.Count == 0)
            {
                return false;
            }
            foreach (KeyValuePair<InfoOnPart, Part> keyValue in selection)
            {
                if (keyValue.Key.mBasicSubstance == Substance.wood && keyValue.Key.IsRusted && keyValue.Key.mCoating == Coating.WithRemover)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True if any selected wooden entry is bare, which is the finish stage. Unlike the rusted
        /// checks, the coating is not tested.
        /// </summary>
        public bool ArePartsToPutFinish()
        {
            if (selection == null || selection.Count == 0)
            {
                return false;
            }
            foreach (KeyValuePair<InfoOnPart, Part> keyValue in selection)
            {
                if (keyValue.Key.mBasicSubstance == Substance.wood && keyValue.Key.IsBare)
                {
                    return true;
                }
            }
            return false;
        }

        protected override void Awake()
        {
            if (INSTANCE == null)
            {
                INSTANCE = this;
            }
            
            base.Awake();

            // Each tool is optional. Pick-up begins its stage, click-pick records its parts, and
            // put-down resets the table and blocks the tool once its own check finds nothing left.
            if (finishRemover != null)
            {
                finishRemover.OnPickUpEvent.AddListener(delegate { PaintRemoverPicked(); });
                finishRemover.OnClickPickEvent.AddListener(RemoverClickedPicked);
                finishRemover.OnPutDownEvent.AddListener(delegate { PutDownTool(finishRemover, ArePartsToPutFinishRemover); });
            }

            if (scraper != null)
            {
                scraper.OnPickUpEvent.AddListener(delegate { ScraperPicked(); });
                scraper.OnClickPickEvent.AddListener(ScraperClickedPicked);
                scraper.OnPutDownEvent.AddListener(delegate { PutDownTool(scraper, ArePartsToRemoveFinish); });
            }

            if (woodFinish != null)
            {
                woodFinish.OnPickUpEvent.AddListener(delegate { WoodFinishPicked(); });
                woodFinish.OnClickPickEvent.AddListener(FinishClickedPicked);
                woodFinish.OnPutDownEvent.AddListener(delegate { PutDownTool(woodFinish, ArePartsToPutFinish); });
            }

            PlayerEnteredEvent.AddListener(OnPlayerEnter);
        }

        private void OnPlayerEnter()
        {
            // All tools are blocked first, then SetPrepareTask unblocks only the one for the next
            // stage; the workspace buttons route leaving through TryLeaveTable.
            if (Quest.CURRENT_QUEST)
            {
                ResetTools();
                SetPrepareTask();
                ManageEvents.SetWorkspaceButtons.Invoke(false, TryLeaveTable, null);
            }
            else
            {
                Debug.LogError($"Player entered {this} without a quest!");
            }
            // The camera is returned to the table's initial framing even when no quest is active.
            ManageEvents.CameraFocusEvent.Invoke(InitialFocus, InitialZoom, 0f);
        }

        private void SetFocusOnWholeTable()
        {
            // Clearing the targets first leaves partClone as the only member, with a fixed radius
            // of 0.5.
            CTargetGroup.m_Targets = new CinemachineTargetGroup.Target[0];
            CTargetGroup.AddMember(partClone.transform, 1.0f, 0.5f);
        }

        private void SetFocusOnPart()
        {
            CTargetGroup.m_Targets = new CinemachineTargetGroup.Target[0];
            // Radius is the clone's bounding extents magnitude times the zoom factor, clamped to
            // [MinSizeForFocus, 1]. E.g. magnitude 0.2 and factor 2 give 0.4; magnitude 0.01 and
            // factor 2 give 0.02, clamped up to 0.05.
            CTargetGroup.AddMember(partClone.transform, 1.0f, Mathf.Clamp(partClone.InteractMRenderer.bounds.extents.magnitude * AssemblyTable.INSTANCE.DEV_NewZoomFactor, MinSizeForFocus, 1.0f));
        }

        private void SetPrepareTask()
        {
            // It is also reached from the put-down paths, which may run when the player is not at
            // this table; then nothing is shown.
            if (Player.CURRENT_WORKSPACE != this)
            {
                return;
            }
            LocalizeConfig prepareConfig = null;
            prepareTask = null;
            SetFocusOnWholeTable();
            // Stages are tried in a fixed order and only the first with parts is shown, so bare
            // parts are offered only when neither rusted stage has parts. With no matches,
            // prepareTask stays null and every tool stays blocked.
            if (WoodenRustedParts().Count > 0)
            {
                prepareTask = new TaskDisplayData("GAME_UI/L_QUEST_TASK_PICKUP_PAINT_REMOVER");
                prepareConfig = new LocalizeConfig("Workspace/L_QUEST_PREPARE_FINISH_REMOVER");

                ShowPrepareTask(prepareConfig, finishRemover);
            }
            else if (WoodenRustedPartsWithRemover().Count > 0)
            {
                prepareTask = new TaskDisplayData("GAME_UI/L_QUEST_TASK_PICKUP_SCRAPER");
                prepareConfig = new LocalizeConfig("Workspace/L_QUEST_PREPARE_REMOVING_FINISH");

                ShowPrepareTask(prepareConfig, scraper);
            }
            else if (WoodenBareParts().Count > 0)
            {
                prepareTask = new TaskDisplayData("GAME_UI/L_QUEST_TASK_PICKUP_FINISH");
                prepareConfig = new LocalizeConfig("Workspace/L_QUEST_PREPARE_NEW_FINISH");

                ShowPrepareTask(prepareConfig, woodFinish);
            }
        }

        private void ShowPrepareTask(LocalizeConfig prepareConfig, BlendTool tool)
        {
            // Requires prepareTask to be set by the caller. The task is shown uncrossed, and only
            // the given tool is unblocked.
            prepareTask.Task.Uncross();
            ManageEvents.ShowQuestTaskWithSubTasksInWorkspaceWindow.Invoke(this, new QuestTaskDisplayData(prepareConfig, null), new List<TaskDisplayData>() { prepareTask }, null);
            tool.BlockTool(false);
        }

        private void TryLeaveTable()
        {
            StartCoroutine(LeaveTable());
        }

        /// <summary>
        /// Stops any part in progress, puts down a click-picked tool with no callback, and blocks
        /// all tools. It then waits a frame at a time until transitions are unblocked before
        /// leaving.
        /// </summary>
        private IEnumerator LeaveTable()
        {
            StopWorkingOnPart();
            PutDownTool(null as UnityAction);
            ResetTools();
            while (Player.TRANSITIONS_BLOCKED)
            {
                yield return null;
            }
            Leave(null);
        }

        /// <summary>
        /// Always reports the cancel as handled. Put-down runs SetPrepareTask as its callback; if
        /// no tool was click-picked, the prepare task is refreshed right away instead.
        /// </summary>
        public override bool OnUserCancel()
        {
            StopWorkingOnPart();
            currentCancelFinish = SetPrepareTask;
            if (!PutDownTool(currentCancelFinish))
            {
                SetPrepareTask();
            }
            return true;
        }

        private void StopWorkingOnPart()
        {
            if (workingOnPartRoutine != null)
            {
                StopCoroutine(workingOnPartRoutine);
                workingOnPartRoutine = null;
            }
            // Hiding happens even when no coroutine was running, so a part that is set up but
            // waiting on the tool is cleared too.
            HidePart();
        }

        private bool PutDownTool(UnityAction onPutDown)
        {
            if (clickPickedTool != null)
            {
                clickPickedTool.PutDownTool(onPutDown);
                return true;
            }
            return false;
        }

        private void ResetTools()
        {
            // Blocks all three tools and forgets the click-picked one; callers then unblock at
            // most one via SetPrepareTask.
            finishRemover.BlockTool(true);
            scraper.BlockTool(true);
            woodFinish.BlockTool(true);
            clickPickedTool = null;
        }

        public override bool InteractiveWithNothing()
        {
            return CanWoodFinishingBePerformed();
        }

        public override bool OnNothingPresented()
        {
            // With finishable parts the selection dialog opens; otherwise the help request is
            // raised and false is returned.
            if (CanWoodFinishingBePerformed())
            {
                ShowPartsSelection();
                return true;
            }
            HelpRequest();
            return false;
        }

        private bool CanWoodFinishingBePerformed()
        {
            // Requires that the player is in no workspace, a quest is active in the Procurement
            // phase, and transitions are not blocked. The current gun must also have at least one
            // unbroken wooden part that is rusty or bare.
            if (Player.INSTANCE.CurrentWorkspace == null && Quest.CURRENT_QUEST && Quest.CURRENT_PHASE == Phase.Procurement && !Player.TRANSITIONS_BLOCKED)
            {
                foreach (Part part in Quest.CURRENT_GUN.Configuration)
                {
                    if (part.mInfo.mBasicSubstance == Substance.wood &&
                        (part.IsRusty || part.IsBare) &&
                        !part.IsBroken)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private void ShowPartsSelection()
        {
            // Index is reset before the dialog; the dialog is skipped entirely when the part list
            // is null or empty, and the chosen dictionary comes back through PartsSelected.
            currentFinishingPartIndex = 0;
            List<Part> parts = GunManager.INSTANCE.PartsToWorkInWoodFinish(Quest.CURRENT_GUN);
            if (parts != null && parts.Count > 0)
            {
                ManageEvents.ShowPartsSelection.Invoke(new SelectionData(
                    LocalizationManager.GetTranslation("GAME_UI/L_WOODEN_FINISH_PARTS_SELECTION_HEADER"),
                    LocalizationManager.GetTranslation("GAME_UI/L_WOODEN_FINISH_PARTS_SELECTION_DESCRIPTION"),
                    parts,
                    PartsSelected,
                    null));
            }
        }

        private void PartsSelected(Dictionary<InfoOnPart, Part> selected)
        {
            Debug.Log($"{this} has selected {selected.Count} parts for wood finishing.");
            // The previous selection is replaced outright, not merged.
            selection = selected;
            Enter();
        }

        private void ToolClickedPicked(BlendTools.Tool tool)
        {
            clickPickedTool = tool;
            // A new click-pick always restarts from the first part of the new list.
            currentFinishingPartIndex = 0;
        }

        private void RemoverClickedPicked(BlendTools.Tool tool)
        {
            ToolClickedPicked(tool);
            // The list is a snapshot taken now; parts that change state later are not re-filtered
            // until the next click-pick.
            currentParts = WoodenRustedParts();
            workOnPartsFinished = ArePartsToPutFinishRemover;
        }
        private void ScraperClickedPicked(BlendTools.Tool tool)
        {
            ToolClickedPicked(tool);
            currentParts = WoodenRustedPartsWithRemover();
            workOnPartsFinished = ArePartsToRemoveFinish;
        }

        private void FinishClickedPicked(BlendTools.Tool tool)
        {
            ToolClickedPicked(tool);
            currentParts = WoodenBareParts();
            workOnPartsFinished = ArePartsToPutFinish;
        }

        private void PaintRemoverPicked()
        {
            // Each pick-up passes its stage's Begin method, which runs as the callback when the
            // prepare task is crossed out.
            ToolPicked(BeginApplayingRemover, finishRemover);
        }

        private void ScraperPicked()
        {
            ToolPicked(BeginRemovigFinish, scraper);
        }

        private void WoodFinishPicked()
        {
            ToolPicked(BeginApplayingFinish, woodFinish);
        }

        private void ToolPicked(Action onPick, BlendTool tool)
        {
            ManageEvents.CrossOutTask.Invoke(prepareTask, onPick);
            NavigationRequest navigationRequest = NavigationOnPlayerEntered();
            // Starts from this table's entry navigation and drops its first key description before
            // adding the tool keys.
            navigationRequest.KeyDescriptions.RemoveAt(0);
            // The request stays alive only while this exact tool is the one in hand.
            navigationRequest.KeepAlive = () => BlendTools.Tool.IN_HAND_TOOL == tool;
            navigationRequest.Priority = 2100;
            navigationRequest.KeyDescriptions.Add(
                KeyDisplayData.PUT_DOWN,
                KeyDisplayData.HINT,
                KeyDisplayData.MANIPULATE_HOR,
                KeyDisplayData.MANIPULATE_VERT,
                KeyDisplayData.WORK
                );
            ManageEvents.RequestNavigation.Invoke(navigationRequest);
        }

        private void BeginApplayingRemover()
        {
            ManageEvents.ShowTableQuests.Invoke(this, Quest.CURRENT_QUEST.PutPaintRemoverOnRustedWoodTaskData, currentParts, null);
            // The remover and scraping stages override the default task display; the finish stage
            // does not.
            ManageEvents.OverrideIgnoreDefaultTask.Invoke(true);
            StartApplayingRemoverOnParts();
        }

        private void BeginRemovigFinish()
        {
            ManageEvents.ShowTableQuests.Invoke(this, Quest.CURRENT_QUEST.CleanRustedWoodTaskData, currentParts, null);
            ManageEvents.OverrideIgnoreDefaultTask.Invoke(true);
            StartRemovingFinishFromParts();
        }

        private void BeginApplayingFinish()
        {
            ManageEvents.ShowTableQuests.Invoke(this, Quest.CURRENT_QUEST.WoodFinishTaskData, currentParts, null);
            StartApplayingFinishOnParts();
        }

        private void SetVertexColors(Color32 color, Mesh mesh)
        {
            // Every vertex gets the same colour, and the same array is assigned to the mesh and
            // flushed to modificator.
            Color32[] colors = new Color32[mesh.vertexCount];
            for (int i = 0; i < colors.Length; i++)
            {
                colors[i] = color;
            }
            mesh.colors32 = colors;
            modificator.Flush(colors);
            if (DEBUG)
            {
                Debug.Log($"<color=blue>Set vertex color to: {color} for: {colors.Length} verts.</color>");
            }
        }

        /// <summary>
        /// These three lists read the dictionary value (the Part), whereas the Are... checks read
        /// the key. They feed currentParts and SetPrepareTask.
        /// </summary>
        private List<Part> WoodenRustedParts()
        {
            List<Part> parts = new List<Part>();
            foreach (KeyValuePair<InfoOnPart, Part> keyValue in selection)
            {
                if (keyValue.Value.IsRusty && keyValue.Value.mInfo.mCoating != Coating.WithRemover && keyValue.Value.mInfo.mBasicSubstance == Substance.wood)
                {
                    parts.Add(keyValue.Value);
                }
            }
            return parts;
        }

        private List<Part> WoodenRustedPartsWithRemover()
        {
            List<Part> parts = new List<Part>();
            foreach (KeyValuePair<InfoOnPart, Part> keyValue in selection)
            {
                if (keyValue.Value.IsRusty && keyValue.Value.mInfo.mCoating == Coating.WithRemover && keyValue.Value.mInfo.mBasicSubstance == Substance.wood)
                {
                    parts.Add(keyValue.Value);
                }
            }
            return parts;
        }

        private List<Part> WoodenBareParts()
        {
            List<Part> parts = new List<Part>();
            foreach (KeyValuePair<InfoOnPart, Part> keyValue in selection)
            {
                if (keyValue.Value.IsBare && keyValue.Value.mInfo.mBasicSubstance == Substance.wood)
                {
                    parts.Add(keyValue.Value);
                }
            }
            return parts;
        }

        /// <summary>
        /// One step of a loop: Start sets up part N, the tool calls ApplyRemover when done, and
        /// ActionOnPart increments N and calls Start again. With 2 parts, indexes 0 and 1 are
        /// worked, and at 2 the remover is put down.
        /// </summary>
        private void StartApplayingRemoverOnParts()
        {
            if (currentFinishingPartIndex < currentParts.Count)
            {
                Part rustedPart = currentParts[currentFinishingPartIndex];
                // The clone starts from the part's info-correct material, and the remover blends
                // it toward the remover look.
                SetupPart(rustedPart, InfoOnPart.MATERIAL_CORRECT_FOR_INFO(rustedPart.mInfo, null));
                MaterialSet midSet = partClone.mInfo.mTemplate.mMatSet;
                finishRemover.Setup(partClone, midSet.MatRusted, CreateBlendMaterial.GET_BARE_MATERIAL(partClone.mInfo), CreateBlendMaterial.BLEND_RUST_TO_REMOVER(partClone.mInfo), delegate { ApplyRemover(rustedPart); });
            }
            else
            {
                PutDownFinishRemover();
            }
        }

        private void StartRemovingFinishFromParts()
        {
            if (currentFinishingPartIndex < currentParts.Count)
            {
                Part withRemoverPart = currentParts[currentFinishingPartIndex];
                // The scraper starts from the finish-remover material and blends toward bare wood.
                SetupPart(withRemoverPart, CreateBlendMaterial.FINISH_REMOVER_MATERIAL());
                MaterialSet midSet = partClone.mInfo.mTemplate.mMatSet;
                scraper.Setup(partClone, midSet.MatRusted, CreateBlendMaterial.GET_BARE_MATERIAL(partClone.mInfo), CreateBlendMaterial.BLEND_REMOVER_TO_BARE(partClone.mInfo), delegate { RemoveFinish(withRemoverPart); });
            }
            else
            {
                PutDownScraper();
            }
        }

        private void StartApplayingFinishOnParts()
        {
            if (currentFinishingPartIndex < currentParts.Count)
            {
                Part barePart = currentParts[currentFinishingPartIndex];
                SetupPart(barePart, CreateBlendMaterial.GET_BARE_MATERIAL(barePart.mInfo));
                // The finish tool is set up from the part info, with the bare material already on
                // the clone.
                woodFinish.Setup(partClone, barePart.mInfo, delegate { ApplayFinish(barePart); });
            }
            else
            {
                PutDownWoodFinish();
            }
        }

        private void SetupPart(Part part, Material material)
        {
            // The clone is initialized from the part's info; the real part is only updated in the
            // completion callbacks.
            partClone.Init(part.mInfo, true, material);
            SetFocusOnPart();
            // Resets the clone mesh's vertex colours before the tool starts blending.
            SetVertexColors(new Color32(0, 0, 0, 0), partClone.InteractMFilter.mesh);
            ManageEvents.ShowPartDetails.Invoke(part, true);
        }

        private void ApplyRemover(Part part)
        {
            // A null part skips the part update and event, but the loop still advances.
            if (part != null)
            {
                part.SetMaterialToInfo();
                ManageEvents.PartActionFinished.Invoke(part);
            }
            workingOnPartRoutine = StartCoroutine(ActionOnPart(StartApplayingRemoverOnParts));
        }

        private void RemoveFinish(Part part)
        {
            if (part != null)
            {
                part.SetMaterialToInfo();
                ManageEvents.PartActionFinished.Invoke(part);
            }
            workingOnPartRoutine = StartCoroutine(ActionOnPart(StartRemovingFinishFromParts));
        }

        private void ApplayFinish(Part part)
        {
            Debug.Log($"Apply finish to: {part}.");
            if (part != null)
            {
                part.SetMaterialToInfo();
                // Only the finish stage also calls SetNotOiled on the part.
                part.SetNotOiled();
                ManageEvents.PartActionFinished.Invoke(part);
            }
            workingOnPartRoutine = StartCoroutine(ActionOnPart(StartApplayingFinishOnParts));
        }

        private IEnumerator ActionOnPart(Action onFinish)
        {
            // The increment happens before the waits, so the next Start call picks the next part.
            // Progress is reported against the whole selection's count.
            currentFinishingPartIndex++;
            NotifyPlayerPartsProgress(currentFinishingPartIndex, selection.Count);
            // One second with the part shown, then it is hidden and the cursor progress reset,
            // then 1.5 more seconds before the next part: 2.5 s between parts.
            yield return new WaitForSeconds(1f);
            HidePart();
            ManageEvents.ResetCursorProgress.Invoke();
            yield return new WaitForSeconds(1.5f);
            if (onFinish != null)
            {
                onFinish();
            }
            workingOnPartRoutine = null;
        }

        private void PutDownFinishRemover()
        {
            // After put-down, SetPrepareTask moves on to whichever stage now has parts.
            finishRemover.PutDown();
            SetPrepareTask();
        }

        private void PutDownScraper()
        {
            scraper.PutDown();
            SetPrepareTask();
        }

        private void PutDownWoodFinish()
        {
            woodFinish.PutDown();
            SetPrepareTask();
        }

        private void PutDownTool(BlendTool tool, Func<bool> arePartsToWorkWith)
        {
            // Resets the camera and hides the part, then clears the one-shot cancel callback from
            // this tool.
            ManageEvents.CameraFocusEvent.Invoke(InitialFocus, InitialZoom, 0f);
            Player.INSTANCE.ResetCameraInWorkspace();
            HidePart();
            if (currentCancelFinish != null)
            {
                tool.OnPutDownEvent.RemoveListener(currentCancelFinish);
                currentCancelFinish = null;
            }
            // Index and click-picked tool are cleared so a later pick restarts the list.
            currentFinishingPartIndex = 0;
            clickPickedTool = null;
            // The tool stays unblocked if its stage still has parts, so putting it down early
            // leaves it available.
            if (!arePartsToWorkWith())
            {
                tool.BlockTool(true);
            }
        }

        private void HidePart()
        {
            ManageEvents.HidePartDetails.Invoke();
            partClone.Deinit();
        }

        protected override NavigationRequest NavigationOnPlayerEntered()
        {
            // Adds the interact key to the base workspace's navigation keys.
            NavigationRequest request = base.NavigationOnPlayerEntered();
            request.KeyDescriptions.Add(KeyDisplayData.INTERACT);
            return request;
        }
    }
}
