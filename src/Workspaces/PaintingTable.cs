/*
 * Runs the painting workspace, where the worked-on gun is lifted, the player paints, patterns,
 * skins or stickers its parts, and the gun is then handed on. Entering the table
 * (OnNothingPresented, OnGunPresented or PartClicked) leads to BeginPainting, which hides
 * attachments, moves the gun and opens the task window. PartClicked then sends each click to
 * PaintPart, ClearPart, PutSticker or RemoveSticker, according to CurrentMode as set by Setup.
 * Quest tasks are rebuilt from the gun's parts each time the window refreshes, and progress is
 * pushed through UpdatePaintTask. Finish sets the mode to Finished so that OnLeaveAction passes
 * the gun on rather than putting it down.
 */
using System;
using System.Collections.Generic;
using Cinemachine;
using FMODUnity;
using UnityEngine;
using Object = UnityEngine.Object;
using UserInterface;

namespace Workspaces
{
    public class PaintingTable : GunworkWorkspace, IPartBoss
    {
        /// <summary>
        /// Scene-wide handle set in Awake and cleared in OnDestroy, only while it still points at
        /// this table.
        /// </summary>
        public static PaintingTable INSTANCE;

        /// <summary>
        /// Duration of each of the two legs of a pick-up or put-down move, so the default 0.3 gives
        /// a full move of 0.6 seconds.
        /// </summary>
        [SerializeField]
        private float MovingTransitionTime = 0.3f;
        /// <summary>
        /// Point the gun passes through halfway when it moves between its table spot and the
        /// interaction spot.
        /// </summary>
        [SerializeField]
        private Transform GunMidpointLocator;

        /// <summary>
        /// Open painting tasks by type, rebuilt by PaintingTasks and read by UpdatePaintTask to
        /// update the matching task line.
        /// </summary>
        private Dictionary<PaintingType, TaskDisplayData> currentTasks = new Dictionary<PaintingType, TaskDisplayData>();
        /// <summary>
        /// Callbacks passed to the task window to run when painting completes; they are built up by
        /// OnGunPresented and ShowPaintingWindow.
        /// </summary>
        private Action onPaintingCompleted;

        public PaintingType CurrentMode { get; private set; }
        public int CurrentMatID { get; private set; }
        public PaintData CurrentPaint { get; private set; }
        public float CurrentWeathering { get; private set; }
        public Sticker CurrentSticker { get; private set; }

        /// <summary>
        /// A second table still registers its listener and runs setup; it only logs an error and
        /// does not take the static handle.
        /// </summary>
        protected override void Awake()
        {
            if (INSTANCE == null)
            {
                INSTANCE = this;
            }
            else
            {
                Debug.LogError(string.Format("Already an instance of {0} in the scene!", this));
            }
            PlayerEnteredEvent.AddListener(OnTableEnter);
            base.Awake();
            CurrentMode = PaintingType.None;
            // The camera group starts on the whole table until BeginPainting narrows it to the
            // gun.
            SetFocusOnWholeTable();
        }

        private void OnDestroy()
        {
            if (INSTANCE == this)
            {
                INSTANCE = null;
            }
        }

        private void SetFocusOnWholeTable()
        {
            // Clearing the targets first leaves the table locator as the only member, even if gun
            // parts were added before.
            CTargetGroup.m_Targets = new CinemachineTargetGroup.Target[0];
            CTargetGroup.AddMember(InteractionLocator, 1f, 0.5f);
        }

        /// <summary>
        /// Every part mesh of the gun becomes a camera target with equal weight, so the view frames
        /// the whole assembled gun.
        /// </summary>
        private void SetFocusOnGun()
        {
            CTargetGroup.m_Targets = new CinemachineTargetGroup.Target[0];
            foreach (Part part in CurrentlyWorkedOnGun.Configuration)
            {
                CTargetGroup.AddMember(part.mMesh.transform, 1f, 0.1f);
            }
        }

        public override bool InteractiveWithNothing()
        {
            // With a gun on the table an empty-handed click is accepted, and OnNothingPresented
            // then starts painting.
            if (CurrentlyWorkedOnGun)
            {
                return true;
            }

            return base.InteractiveWithNothing();
        }

        public override bool OnNothingPresented()
        {
            if (!CurrentlyWorkedOnGun)
            {
                Debug.LogWarning("You need to first bring a gun here.");
            }
            else if (Enter())
            {
                BeginPainting();
                // A contract gun that is already fully painted has its task line replaced at once
                // with the instruction to take the gun.
                if (!CurrentlyWorkedOnGun.mQuest.IsOwnedGun && CurrentlyWorkedOnGun.IsGunPainted())
                {
                    ManageEvents.OverrideQuestTask.Invoke(new QuestTaskDisplayData(new LocalizeConfig("GAME_UI/L_TASK_FINISH_JOB_TAKE_GUN"), null));
                }
                return true;
            }
            return false;
        }

        public override bool OnGunPresented(Gun g)
        {
            // Returns true even when the base class rejects the gun, but painting and the
            // notification chain are set up only on acceptance.
            if (base.OnGunPresented(g))
            {
                List<TaskDisplayData> paintingTasks = PaintingTasks(g.mQuest);
                if (paintingTasks != null && paintingTasks.Count > 0) {
                    // When open tasks exist, completion shows a phase notification; once that
                    // notification closes, the task line changes to taking the gun and the
                    // completion chain is cleared to null.
                    Action onNotificationCompleted = () => {
                        ManageEvents.OverrideQuestTask.Invoke(new QuestTaskDisplayData(new LocalizeConfig("GAME_UI/L_TASK_FINISH_JOB_TAKE_GUN"), null));
                    };
                    onNotificationCompleted += () => onPaintingCompleted = null;
                    onPaintingCompleted += () => ManageEvents.ShowQuestNotification.Invoke(onNotificationCompleted, "PhaseData/PHASE_COMPLETED_PAINTING", false);
                }
                BeginPainting();
            }
            return true;
        }

        private void OnTableEnter()
        {
            GunManager.INSTANCE.UpdateWorkspace(this);
            // The finish button starts enabled for owned guns or for guns already painted.
            ManageEvents.SetWorkspaceButtons.Invoke(Quest.CURRENT_QUEST.IsOwnedGun || Quest.CURRENT_GUN.IsGunPainted(), LeaveTable, FinishPainting);
        }

        private void FinishPainting()
        {
            // Owned guns need no confirmation; contract guns must count as painted and then need a
            // confirmation before Finish runs.
            if (Quest.CURRENT_QUEST.IsOwnedGun) 
            {
                Finish();
                return;
            }
            if (!Quest.CURRENT_GUN.IsGunPainted())
            {
                ManageEvents.ShowInformationWindowEvent.Invoke(new LocalizeConfig("GAME_UI/L_PAINTING_NOT_FINISHED"), null);
                return;
            }

            ManageEvents.ShowConfirmWindowEvent.Invoke(new LocalizeConfig("GAME_UI/L_PAINTING_FINISH_CONFIRMATION"), Finish, null);
        }

        private void LeaveTable()
        {
            Leave(null);
        }

        protected override void PickUp()
        {
            // Two chained moves: first to the midpoint while in transit, then on completion to the
            // interaction spot, where the part is marked as in interaction.
            CurrentlyWorkedOnGun.mRootPart.Move(GunMidpointLocator, MovingTransitionTime, transitionEase, StatusOfPart.InTransit, () => CurrentlyWorkedOnGun.mRootPart.Move(InteractionLocator, MovingTransitionTime, transitionEase, StatusOfPart.InInteraction, null));
        }

        protected override void PutDown()
        {
            // Mirrors PickUp, but the second leg ends at the table placement spot with the part
            // marked as on the table.
            CurrentlyWorkedOnGun.mRootPart.Move(GunMidpointLocator, MovingTransitionTime, transitionEase, StatusOfPart.InTransit, () => CurrentlyWorkedOnGun.mRootPart.Move(GunPlacementLocator, MovingTransitionTime, transitionEase, StatusOfPart.OnTable, null));
        }

        private void BeginPainting()
        {
            // The calls run in this order: hide attachments, lift the gun, show painting UI and
            // tasks, focus the camera, frame the gun parts, then reload the weathering value from
            // the gun's materials.
            if (CurrentlyWorkedOnGun)
            {
                ShowAttachments(CurrentlyWorkedOnGun, false);
                PickUp();
                ManageEvents.ShowPainting.Invoke();
                ShowPaintingWindow();
                Focus();
                SetFocusOnGun();
                RestoreWeathering(CurrentlyWorkedOnGun);
            }
        }

        private void ShowPaintingWindow()
        {
            Quest quest = Quest.CURRENT_QUEST;
            if (quest != null)
            {
                // This runs again on every ClearPart, so the quest is told painting started and
                // the task list is rebuilt from current part counts each time.
                quest.GunPaintingStarted();
                // The first entry of the quest's task data is the phase heading shown above the
                // painting sub-tasks.
                QuestTaskDisplayData phase = quest.QuestTaskData()[0];
                List<TaskDisplayData> tasks = PaintingTasks(quest);
                if (tasks != null && tasks.Count > 0) {
                    // The completion callbacks are added only when open tasks exist. Because
                    // ClearPart calls this method on every clear, each call removes them first so
                    // they are held only once.
                    onPaintingCompleted -= CurrentlyWorkedOnGun.mQuest.GunPainted;
                    onPaintingCompleted += CurrentlyWorkedOnGun.mQuest.GunPainted;
                    onPaintingCompleted -= EnableFinishButton;
                    onPaintingCompleted += EnableFinishButton;
                }
                ManageEvents.EnableFinishWorkButton.Invoke(Quest.CURRENT_QUEST.IsOwnedGun || Quest.CURRENT_GUN.IsGunPainted());
                ManageEvents.ShowQuestTaskWithSubTasksInWorkspaceWindow.Invoke(this, phase, tasks, onPaintingCompleted);
            }
        }

        private void EnableFinishButton()
        {
            ManageEvents.EnableFinishWorkButton.Invoke(true);
        }

        /// <summary>
        /// Clears and refills currentTasks, leaving out requirements that are already met; owned
        /// guns give null and an empty map. A painting type listed twice would make Dictionary.Add
        /// throw.
        /// </summary>
        private List<TaskDisplayData> PaintingTasks(Quest quest)
        {
            currentTasks.Clear();
            if (quest.IsOwnedGun) {
                return null;
            }
            List<TaskDisplayData> tasks = new List<TaskDisplayData>();
            for (int i = 0; i < quest.RequiredPainting.requiredPaintingData.Count; i++) {
                RequiredPaintingData data = quest.RequiredPainting.requiredPaintingData[i];
                if (IsTaskCompleted(data)) {
                    continue;
                }
                TaskDisplayData task = new TaskDisplayData(RequiredPaintingTaskKey(data.RequiredPainting), PartsToPaint(data));
                tasks.Add(task);
                currentTasks.Add(data.RequiredPainting, task);
            }

            return tasks;
        }

        /// <summary>
        /// Returns the first requirement of the given type in the current quest, or null if none is
        /// listed.
        /// </summary>
        private RequiredPaintingData PaintingData(PaintingType type) {
            for (int i = 0; i < Quest.CURRENT_QUEST.RequiredPainting.requiredPaintingData.Count; i++) {
                if (Quest.CURRENT_QUEST.RequiredPainting.requiredPaintingData[i].RequiredPainting == type) {
                    return Quest.CURRENT_QUEST.RequiredPainting.requiredPaintingData[i];
                }
            }
            return null;
        }

        private bool IsTaskCompleted(RequiredPaintingData data) {
            // For example, with 2 color-painted parts and partsToPaint 3, the Color task stays
            // open; at 3 or more it counts as done.
            return PaintedParts(data.RequiredPainting) >= data.partsToPaint;
        }

        private string PartsToPaint(RequiredPaintingData data) {
            return String.Format("{0}/{1}", PaintedParts(data.RequiredPainting), data.partsToPaint);
        }

        /// <summary>
        /// Counts the current gun's parts for a type: Color counts parts whose paint IsColor,
        /// Pattern counts painted parts that are not color, and Sticker counts parts whose sticker
        /// value is above 0, whether or not they are painted. Every other type gives 0.
        /// </summary>
        private int PaintedParts(PaintingType type) {
            int count = 0;
            List<Part> parts = Quest.CURRENT_GUN.Configuration;
            for (int i = 0; i < parts.Count; i++) {
                if (parts[i].mInfo.Paint != null) {
                    if (type == PaintingType.Pattern) {
                        if (!parts[i].mInfo.Paint.IsColor) {
                            count++;
                        }
                    } else if (type == PaintingType.Color) {
                        if (parts[i].mInfo.Paint.IsColor) {
                            count++;
                        }
                    }
                }
                if (type == PaintingType.Sticker && parts[i].mInfo.GetExtraProp(ExtraProperty.Sticker) > 0) {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Unlisted types give an empty key.
        /// </summary>
        private string RequiredPaintingTaskKey(PaintingType type) {
            switch (type) {
                case PaintingType.Color:
                    return "GAME_UI/L_QUEST_PAINT_COLOR";
                case PaintingType.Pattern:
                    return "GAME_UI/L_QUEST_PAINT_PATTERN";
                case PaintingType.Sticker:
                    return "GAME_UI/L_QUEST_PAINT_STICKER";
            }
            return "";
        }

        public override void SetupGun(Gun gun)
        {
            base.SetupGun(gun);
            // Paused quests, or no current quest, leave the mode, attachments and weathering
            // untouched.
            if (!gun.mQuest.IsPaused && Quest.CURRENT_QUEST != null)
            {
                if (Quest.CURRENT_PHASE == Phase.CustomPainting)
                {
                    CurrentMode = PaintingType.None;
                    ShowAttachments(gun, false);
                }
                else if (Quest.CURRENT_PHASE == Phase.CustomPaintingComplete)
                {
                    CurrentMode = PaintingType.Finished;
                    ShowAttachments(gun, true);
                }
                RestoreWeathering(gun);
            }
        }

        /// <summary>
        /// Takes the weathering of the first part material that has any (above 0); if no part has
        /// weathering, CurrentWeathering keeps its last value.
        /// </summary>
        private void RestoreWeathering(Gun gun) {
            if (gun != null) {
                for (int i = 0; i < gun.Configuration.Count; i++) {
                    float weathering = BlendTools.CreateBlendMaterial.GET_WEATHERING(gun.Configuration[i].mMesh.mRenderer.material);
                    if (weathering > 0) {
                        CurrentWeathering = weathering;
                        return;
                    }
                }
            }
        }

        private void ShowAttachments(Gun g, bool show)
        {
            foreach (Attachment attachment in g.GetAttachments)
            {
                attachment.gameObject.SetActive(show);
            }
        }

        /// <summary>
        /// The sticker is always replaced, even with null. Sticker placement markers are shown on
        /// entering Sticker mode and hidden when leaving it, and they are shown again if Sticker is
        /// chosen twice in a row.
        /// </summary>
        public void Setup(PaintingType mode, int matID, PaintData paint = null, Sticker sticker = null)
        {
            CurrentSticker = sticker;
            if (CurrentMode == PaintingType.Sticker && mode != PaintingType.Sticker)
            {
                ShowStickerPossiblePlacements(false);
            }
            else if (mode == PaintingType.Sticker)
            {
                ShowStickerPossiblePlacements(true);
            }
            CurrentMode = mode;
            CurrentMatID = matID;
            CurrentPaint = paint;
            // Finds the first part whose paint equals the chosen paint and copies that paint's
            // user list into CurrentPaint, replacing the list's contents. If no part matches, the
            // list is left as it is.
            if (CurrentPaint != null) {
                List<Part> parts = new List<Part>();
                for (int i = 0; i < CurrentlyWorkedOnGun.Configuration.Count; i++) {
                    if (CurrentlyWorkedOnGun.Configuration[i].mInfo.Paint == CurrentPaint) {
                        parts.AddRange(CurrentlyWorkedOnGun.Configuration[i].mInfo.Paint.partsUsing);
                        break;
                    }
                }
                if (parts.Count > 0) {
                    CurrentPaint.partsUsing.Clear();
                    CurrentPaint.partsUsing.AddRange(parts);
                }
            }
            Debug.Log(String.Format("<b>Painting now set to: {0}, {1}.</b>", mode, matID));
        }

        /// <summary>
        /// Marks or unmarks every sticker-capable part that has no sticker (value below 1). Marking
        /// writes -1000, which stays below 1, so PaintedParts does not count it and the next hide
        /// pass removes it. Parts that already carry a sticker are not touched.
        /// </summary>
        private void ShowStickerPossiblePlacements(bool show)
        {
            Debug.Log(String.Format("Show sticker possible placements: {0}", show));
            if (!CurrentlyWorkedOnGun)
            {
                Debug.LogError("Calling show sticker possible placements without a gun!");
                return;
            }
            foreach (Part part in CurrentlyWorkedOnGun.Configuration)
            {
                if (part.mTemplate.CanReceiveSticker)
                {
                    int sticker = part.mInfo.GetExtraProp(ExtraProperty.Sticker);
                    if (sticker < 1) {
                        if (show)
                        {
                            part.mInfo.SetExtraProp(ExtraProperty.Sticker, -1000);
                        }
                        else
                        {
                            part.mInfo.RemoveExtraProp(ExtraProperty.Sticker);
                        }
                        // The material is refreshed only for changed parts so that the marker
                        // appears or disappears.
                        part.SetMaterialToInfo();
                    }
                    Debug.Log(String.Format("{0}, sticker: {1}", part.name, sticker));
                }
            }
        }

        public void SetWeathering(float weatheringValue)
        {
            CurrentWeathering = weatheringValue;
        }

        /// <summary>
        /// Cancel is never handled here; leaving goes through the workspace buttons instead.
        /// </summary>
        public override bool OnUserCancel()
        {
            return false;
        }

        private void Finish()
        {
            // Finished mode makes OnLeaveAction hand the gun onward instead of setting it back on
            // the table.
            if (CurrentlyWorkedOnGun)
            {
                CurrentMode = PaintingType.Finished;
                // With the Focus override below only the zero time takes effect, so the camera
                // moves at once and the zoom value is not used.
                Focus(CurrentlyWorkedOnGun.mTemplate.GunAnimationData.PutDownZoom, 0);
                ShowAttachments(CurrentlyWorkedOnGun, true);
                Leave(null);
                return;
            }
            Focus(50, 0);
        }

        protected override void OnLeaveAction()
        {
            // Sticker markers are removed first so that no -1000 placeholders remain on the parts.
            if (CurrentlyWorkedOnGun)
            {
                ShowStickerPossiblePlacements(false);
                if (CurrentMode == PaintingType.Finished) 
                {
                    // Owned guns go back to the player; contract guns move on to the next
                    // workspace.
                    if (Quest.CURRENT_QUEST.IsOwnedGun) 
                    {
                        GunManager.INSTANCE.TakeOwnedGunFromTable(CurrentlyWorkedOnGun);
                        return;
                    }
                    GunManager.INSTANCE.SetNextWorkspace(CurrentlyWorkedOnGun);
                    return;
                }
                PutDown();
            }
        }

        /// <summary>
        /// Attachments are shown again and the paint texture is rebuilt before the mode and
        /// material id are reset and the base tears down.
        /// </summary>
        public override void Deinit()
        {
            if (CurrentlyWorkedOnGun)
            {
                ShowAttachments(CurrentlyWorkedOnGun, true);
            }
            if (CurrentPaint != null)
            {
                CurrentPaint.RegenerateTexture();
            }
            CurrentMode = PaintingType.None;
            CurrentMatID = 0;
            base.Deinit();
        }

        /// <summary>
        /// Both parameters are ignored except time; the camera always targets the interaction
        /// locator with -1.
        /// </summary>
        public override void Focus(float minZoom = -1000f, float time = 0.1f)
        {
            ManageEvents.CameraFocusEvent.Invoke(InteractionLocator, -1, time);
        }

        private void PaintPart(Part part)
        {
            Debug.Log(String.Format("Paiting: {0}, mode: {1}, id: {2}, paint: {3}", part, CurrentMode, CurrentMatID, CurrentPaint));
            // Old paint, properties and sticker are removed without a material refresh, because
            // the refresh happens once at the end.
            ClearPart(part, false);
            part.mInfo.mMainPaint = MainPaint.Painted;
            // Ids are stored with an offset of 10, so material 3 is stored as 13; Color mode
            // writes under PaintedPattern, the same property PartPaintMatchesCurrentMode reads for
            // Color.
            if (CurrentMode == PaintingType.Color) {
                part.mInfo.SetExtraProp(ExtraProperty.PaintedPattern, CurrentMatID + 10);
            } else {
                part.mInfo.SetExtraProp(GetProperty(CurrentMode), CurrentMatID + 10);
            }
            // Registering the part, updating the task and playing the sound happen only when a
            // paint object was chosen; weathering and the material refresh run either way.
            if (CurrentPaint != null)
            {
                part.SetMaterialPaint(CurrentPaint);
                CurrentPaint.AddPart(part);
                UpdatePaintTask();
                RuntimeManager.PlayOneShot("event:/workshop SFX/Painting/Paint");
            }
            part.PaintWeathering = CurrentWeathering;
            part.SetMaterialToInfo();
        }

        /// <summary>
        /// Only modes with an open task in currentTasks are updated: the count text is refreshed,
        /// and the task is crossed out once it reaches the required number.
        /// </summary>
        private void UpdatePaintTask() {
            if (currentTasks.ContainsKey(CurrentMode)) {
                TaskDisplayData task = currentTasks[CurrentMode];
                RequiredPaintingData requiredData = PaintingData(CurrentMode);
                ManageEvents.UpdateTaskAdditionalValue.Invoke(task, PartsToPaint(requiredData));
                if (IsTaskCompleted(requiredData)) {
                    ManageEvents.CrossOutTask.Invoke(task, null);
                }
            }
        }

        private void PutSticker(Part p)
        {
            Debug.Log(String.Format("Adding sticker on: {0}", p));
            // The sticker is stored with the same offset of 10, so its value is above 0 and it
            // counts in PaintedParts.
            if (p.mTemplate.CanReceiveSticker)
            {
                BlendTools.CreateBlendMaterial.ADD_STICKER(p.mMesh.mRenderer, CurrentSticker.mAlbedoTex, CurrentSticker.mSmMetTex);
                p.mInfo.SetExtraProp(ExtraProperty.Sticker, CurrentMatID + 10);
                UpdatePaintTask();
                return;
            }
            Debug.LogWarning(p.mTemplate.PartName + " can't receive stickers");
        }

        private void RemoveSticker(Part p)
        {
            Debug.Log(String.Format("Removing sticker from: {0}", p));
            // Passing null textures clears the sticker from the renderer. Task counts are not
            // refreshed here.
            BlendTools.CreateBlendMaterial.ADD_STICKER(p.mMesh.mRenderer, null, null);
            p.mInfo.RemoveExtraProp(ExtraProperty.Sticker);
        }

        /// <summary>
        /// Removes all painted properties and the sticker, marks the part Treated and detaches it
        /// from its paint. The task window is then rebuilt so its counts drop.
        /// </summary>
        private void ClearPart(Part p, bool setMat)
        {
            Debug.Log(String.Format("Clearing paint from: {0}, set: {1}", p, setMat));
            p.mInfo.RemoveExtraProp(ExtraProperty.PaintedColor);
            p.mInfo.RemoveExtraProp(ExtraProperty.PaintedPattern);
            p.mInfo.RemoveExtraProp(ExtraProperty.PaintedSkin);
            p.mInfo.RemoveExtraProp(ExtraProperty.Sticker);
            p.mInfo.mMainPaint = MainPaint.Treated;
            if (p.mInfo.Paint != null)
            {
                p.mInfo.Paint.RemovePart(p);
            }
            p.mInfo.Paint = null;
            if (setMat)
            {
                p.SetMaterialToInfo();
            }
            ShowPaintingWindow();
        }

        /// <summary>
        /// Only Pattern, Skin and Color have a property; other modes give NONE.
        /// </summary>
        private ExtraProperty GetProperty(PaintingType mode)
        {
            switch (mode)
            {
                case PaintingType.Pattern:
                    return ExtraProperty.PaintedPattern;
                case PaintingType.Skin:
                    return ExtraProperty.PaintedSkin;
                case PaintingType.Color:
                    return ExtraProperty.PaintedColor;
            }
            return ExtraProperty.NONE;
        }

        /// <summary>
        /// Inactive clicks are rejected. Outside this workspace an empty-handed click acts like
        /// presenting nothing, which enters and starts painting. Inside it, the click is sent on by
        /// mode, and modes with no action, such as None or Finished, still count as handled.
        /// </summary>
        public bool PartClicked(Part p, bool isActive)
        {
            if (!isActive)
            {
                return false;
            }
            if (Player.CURRENT_WORKSPACE == this)
            {
                switch (CurrentMode)
                {
                    case PaintingType.Removal:
                        ClearPart(p, true);
                        return true;
                    case PaintingType.Pattern:
                        PaintPart(p);
                        return true;
                    case PaintingType.Skin:
                        PaintPart(p);
                        return true;
                    case PaintingType.Color:
                        PaintPart(p);
                        return true;
                    case PaintingType.StickerRemoval:
                        RemoveSticker(p);
                        return true;
                    case PaintingType.Sticker:
                        PutSticker(p);
                        return true;
                }
                return true;
            }
            if (Player.INSTANCE.CarriedItem == null)
            {
                OnNothingPresented();
            }
            return true;
        }

        public bool PartScanned(Part p)
        {
            if (Player.CURRENT_WORKSPACE == this)
            {
                int skin = p.mInfo.GetExtraProp(ExtraProperty.PaintedSkin);
                int pattern = p.mInfo.GetExtraProp(ExtraProperty.PaintedPattern);
                int color = p.mInfo.GetExtraProp(ExtraProperty.PaintedColor);
                ManageEvents.SetCursorActive.Invoke();
                // Skin mode keeps this empty hint.
                string hint = "";
                switch (CurrentMode)
                {
                    case PaintingType.Pattern:
                        hint = "GAME_UI/L_CURSOR_HINT_PAINT_PATTERN";
                        break;
                    case PaintingType.Skin:
                        break;
                    case PaintingType.Color:
                        hint = "GAME_UI/L_CURSOR_HINT_PAINT_COLOR";
                        break;
                    case PaintingType.Sticker:
                        hint = "GAME_UI/L_CURSOR_HINT_PUT_STICKER";
                        break;
                    case PaintingType.Removal:
                        hint = "GAME_UI/L_CURSOR_HINT_REMOVE_PAINT";
                        break;
                    case PaintingType.StickerRemoval:
                        hint = "GAME_UI/L_CURSOR_HINT_REMOVE_STICKER";
                        break;
                }
                if (CurrentMode != 0)
                {
                    ManageEvents.ShowCursorHints.Invoke(new List<KeyDisplayData>() {new KeyDisplayData(RedefinableID.Use, new LocalizeConfig(hint))});
                }
                // True means a click would change the part, because its state does not already
                // match the current mode.
                return !PartPaintMatchesCurrentMode(p);
            }
            if (DEBUG)
            {
                Debug.Log("Painting in progress\n<sprite index=1> LMB to enter");
            }
            return true;
        }

        /// <summary>
        /// Parts that cannot be painted always count as matching, so scanning them returns false.
        /// Removal matches unpainted parts, StickerRemoval matches parts with sticker value 0, and
        /// modes without a check give false.
        /// </summary>
        public bool PartPaintMatchesCurrentMode(Part p, bool debug = false)
        {
            if (!p.mTemplate.CanBePainted)
            {
                return true;
            }
            if (CurrentMode == PaintingType.Pattern) 
            {
                return p.mInfo.GetExtraProp(ExtraProperty.PaintedPattern) == CurrentMatID + 10;
            }
            if (CurrentMode == PaintingType.Color) 
            {
                return p.mInfo.GetExtraProp(ExtraProperty.PaintedPattern) == CurrentMatID + 10;
            }
            if (CurrentMode == PaintingType.Removal)
            {
                return !(p.mMainPaint == MainPaint.Painted);
            }
            if (CurrentMode == PaintingType.Sticker)
            {
                return p.mInfo.GetExtraProp(ExtraProperty.Sticker) == CurrentSticker.ID + 10;
            }
            if (CurrentMode == PaintingType.StickerRemoval)
            {
                return p.mInfo.GetExtraProp(ExtraProperty.Sticker) == 0;
            }
            return false;
        }

        public bool AcceptPress(Part p)
        {
            return false;
        }

        public void PartPressed(Part p, float progress)
        {
        }

        public void PartGrabbed(Part p)
        {
            // Passing false makes grabbing a no-op that always returns false.
            PartClicked(p, false);
        }

        protected override NavigationRequest NavigationOnPlayerEntered()
        {
            NavigationRequest navigationRequest = base.NavigationOnPlayerEntered();
            // Interact and manipulate hints are added while the painting phase is shown or the gun
            // still needs paint.
            if (Quest.CURRENT_QUEST.PhaseToDisplay == Phase.CustomPainting || (CurrentlyWorkedOnGun && !CurrentlyWorkedOnGun.IsGunPainted()))
            {
                navigationRequest.KeyDescriptions.Add(new KeyDisplayData[]
                {
                    KeyDisplayData.INTERACT,
                    KeyDisplayData.MANIPULATE_HOR
                });
            }
            return navigationRequest;
        }
    }
}
