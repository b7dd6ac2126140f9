/*
 * Runs a workspace where the player wipes chosen dirty gun parts with a rag, one part at a time.
 * Interacting with nothing while the current gun has a dirty, unbroken part in the procurement
 * phase opens a parts-selection window; the chosen map goes into selection and the workspace is
 * entered. Entering offers a pick-up-rag task or a tutorial, and picking up the rag crosses that
 * task out and starts a coroutine chain that focuses each selected part, waits until it is clean
 * and moves on. Putting the rag down re-offers the task, or blocks the rag when nothing dirty is
 * left.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BlendTools;
using Cinemachine;
using Controllers;
using FMODUnity;
using Helpers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UserInterface;

namespace Workspaces
{
	public class Cleaning : Workspace
	{
		/// <summary>
		/// When false, the leave button's callback returns at once, so cleaning keeps running and
		/// the player stays.
		/// </summary>
		public bool AllowAbort = true;
		/// <summary>
		/// Invoked with each part's info after that part is cleaned and its clone deinitialised,
		/// just before the progress notice.
		/// </summary>
		public System.Action<InfoOnPart> CleaningFinishedAction { get; set; }

		// camera
		[Header("Camera")]
		[SerializeField] private float FoVScrollSpeed = -150;
		/// <summary>
		/// Eased toward TargetFov every frame by Update and written to the Cinemachine lens.
		/// </summary>
		[SerializeField] private float CurrentFov = 48;
		[SerializeField] private float TargetFov = 48;
		[SerializeField] private float FoVChangeSpeed = 10;

		/// <summary>
		/// Bounds for TargetFov, used both by scroll zoom and by the size-to-FoV mapping in
		/// SetFocusOnPart.
		/// </summary>
		[SerializeField] private float MinFov = 10;
		[SerializeField] private float BaseFov = 48;
		[SerializeField] private float MaxFov = 70;
		/// <summary>
		/// Scales a part's bounds extent into a field of view in SetFocusOnPart.
		/// </summary>
		[SerializeField] private float SizeToFoVMultiplayer = 1;

		/// <summary>
		/// Set by the first instance to wake; later instances leave it unchanged.
		/// </summary>
		public static Cleaning INSTANCE;
		public BlendTools.CleaningRagBlend mRag;
		public InteractivePartClone mIPC;

		/// <summary>
		/// Parts chosen in the selection window, keyed by their info; filled by PartsSelected and
		/// walked by index in enumeration order by StartCleaningPart.
		/// </summary>
		private Dictionary<InfoOnPart, Part> selection;
		/// <summary>
		/// Position in selection of the part being cleaned; reset to zero when the selection window
		/// opens and after the last part.
		/// </summary>
		private int currentCleanedPartIndex;
		/// <summary>
		/// Running CleanPart coroutine, held so TryLeaveCleaning can stop it.
		/// </summary>
		private Coroutine cleaningCoroutine;

		/// <summary>
		/// True while any selected part's info still reports dirt; false for a null or empty
		/// selection.
		/// </summary>
		public bool ArePartsToClear
		{
			get
			{
				if (selection == null || selection.Count == 0)
				{
					return false;
				}

				foreach (KeyValuePair<InfoOnPart, Part> infoOnPartPartPair in selection)
				{
					if (infoOnPartPartPair.Key.IsDirty)
					{
						return true;
					}
				}

				return false;
			}
		}

		/// <summary>
		/// Created by SetPrepareTask and crossed out when the rag is picked up.
		/// </summary>
		private TaskDisplayData pickupRagTask;
		/// <summary>
		/// Read by the navigation request's KeepAlive, so its key hints last until PutDownRag
		/// clears this.
		/// </summary>
		private bool isRagPicked;

		/// <summary>
		/// Wires rag pick-up and put-down events plus the enter and leave events; without a rag
		/// only an error is logged and the rag events stay unwired.
		/// </summary>
		protected override void Awake()
		{
			if (INSTANCE == null)
			{
				INSTANCE = this;
			}

			base.Awake();

			if (mRag == null)
			{
				Debug.LogError("Cleaning rag not assigned!");
			}

			else
			{
				mRag.OnPickUpEvent.AddListener(RagPicked);
				mRag.OnPutDownEvent.AddListener(DisableAfterPutDown);
			}

			PlayerEnteredEvent.AddListener(OnPlayerEnter);
			PlayerLeftEvent.AddListener(PlayerFocusReset);
		}

		private void OnPlayerEnter()
		{
			// Routes the leave button to TryLeaveCleaning; no finish callback is given.
			ManageEvents.SetWorkspaceButtons.Invoke(false, TryLeaveCleaning, null);
			SetFocusOnWholeTable();

			// The rag stays blocked until SetPrepareTask unblocks it, so it cannot be picked up
			// before the task is shown.
			mRag.BlockTool(true);

			if (Quest.CURRENT_QUEST)
			{
				// With a tutorial listener registered, the tutorial runs instead of the prepare
				// task.
				if (ManageEvents.InvokeTutorial.ListenerCount > 0)
				{
					ManageEvents.InvokeTutorial.Invoke();
				}
				else
				{
					SetPrepareTask();
				}
			}
			else
			{
				Debug.LogError(string.Format("Player entered {0} without a quest!", this));
			}

			// Resets zoom so a previous visit's scroll does not carry over.
			CurrentFov = BaseFov;
			TargetFov = CurrentFov;
		}

		protected override void Update()
		{
			base.Update();

			// While zoom is blocked neither scroll nor easing runs, so the lens keeps its last
			// field of view.
			if (InGameCameraZoomBlock.IS_ZOOM_BLOCKED)
			{
				return;
			}

			float scrollDelta = InputAxis.GET(RedefinableID.Range).SmoothValue;

			if (scrollDelta != 0)
			{
				// FoVScrollSpeed is negative by default, so positive scroll lowers the target:
				// delta 1 at 0.02 s per frame gives 1 × -150 × 0.02 = -3 degrees, then clamped to
				// 10–70.
				TargetFov = Mathf.Clamp(TargetFov + scrollDelta * FoVScrollSpeed * Time.deltaTime, MinFov, MaxFov);
			}

			// Moves at most FoVChangeSpeed degrees per second, e.g. 10 × 0.02 = 0.2 degrees per
			// frame, so the lens lags behind the scroll target.
			CurrentFov = Mathf.MoveTowards(CurrentFov, TargetFov, FoVChangeSpeed * Time.deltaTime);
			CVCCam.m_Lens.FieldOfView = CurrentFov;
		}

		private void SetFocusOnWholeTable()
		{
			// Empties the target group so only the clone is framed.
			CTargetGroup.m_Targets = new CinemachineTargetGroup.Target[0];
			CTargetGroup.AddMember(mIPC.transform, 1f, 0.5f);

			if (Settings.CAMERA_AUTOZOOM)
			{
				TargetFov = BaseFov;
			}
		}

		private void SetFocusOnPart()
		{
			CTargetGroup.m_Targets = new CinemachineTargetGroup.Target[0];
			// The group radius grows with the part's bounds, so larger parts are framed wider.
			CTargetGroup.AddMember(mIPC.transform, 1f, mIPC.InteractMRenderer.bounds.extents.magnitude *
			                                                AssemblyTable.INSTANCE.DEV_NewZoomFactor);

			if (Settings.CAMERA_AUTOZOOM)
			{
				// With the default values an extent magnitude of 0.3 gives 0.3 × 1 = 0.3, clamped
				// up to MinFov 10.
				TargetFov = Mathf.Clamp(mIPC.InteractMRenderer.bounds.extents.magnitude * SizeToFoVMultiplayer,
					MinFov, MaxFov);
			}
		}

		private void SetPrepareTask()
		{
			// Does nothing unless the player is at this workspace, since DisableAfterPutDown can
			// call it.
			if (Player.CURRENT_WORKSPACE != this)
			{
				return;
			}

			mRag.BlockTool(false);
			pickupRagTask = new TaskDisplayData("GAME_UI/L_QUEST_TASK_PICK_UP_CLEANING_RAG");

			ManageEvents.ShowQuestTaskWithSubTasksInWorkspaceWindow.Invoke(this,
				new QuestTaskDisplayData(new LocalizeConfig("Workspace/L_QUEST_PREPARE_CLEANING")),
				new List<TaskDisplayData> { pickupRagTask }, null);
		}

		private void BeginCleaning()
		{
			Action onNotificationCompleted = () =>
			{
				ManageEvents.OverrideQuestTask.Invoke(new QuestTaskDisplayData(new LocalizeConfig("GAME_UI/L_LEAVE_TABLE")));
			};

			// The quest window lists the dirty selected parts; its completion callback shows the
			// phase notice, which then replaces the task with a leave-table hint.
			ManageEvents.ShowTableQuests.Invoke(this, Quest.CURRENT_QUEST.CleaningTableTaskData, SelectedParts(),
				() =>
				{
					ManageEvents.ShowQuestNotification.Invoke(onNotificationCompleted, "PhaseData/PHASE_COMPLETED_CLEANING", true);
				});
			StartCleaningPart();
		}

		/// <summary>
		/// On completion the UI is disabled first and then the phase notice is shown, with
		/// onDisable passed on as the notice's callback.
		/// </summary>
		public void ShowTutorialPartsWindow(QuestTaskDisplayData taskData, Action onDisable)
		{
			Action onDone = () => { ManageEvents.DisableUI.Invoke(); };
			onDone += () => { ManageEvents.ShowQuestNotification.Invoke(onDisable, "PhaseData/PHASE_COMPLETED_CLEANING", true); };
			ManageEvents.ShowTableQuests.Invoke(this, taskData, SelectedParts(), onDone);
		}

		/// <summary>
		/// Returns the selected parts whose Part reports dirt, in selection order; selection must
		/// already be set.
		/// </summary>
		private List<Part> SelectedParts()
		{
			List<Part> dirtyParts = new List<Part>();
			foreach (KeyValuePair<InfoOnPart, Part> infoOnPartPartPair in selection)
			{
				if (infoOnPartPartPair.Value.IsDirty)
				{
					dirtyParts.Add(infoOnPartPartPair.Value);
				}
			}

			return dirtyParts;
		}

		private void TryLeaveCleaning()
		{
			if (!AllowAbort)
			{
				return;
			}

			// Stopping the coroutine first keeps it from starting the next part after the player
			// has left.
			if (cleaningCoroutine != null)
			{
				StopCoroutine(cleaningCoroutine);
				cleaningCoroutine = null;
			}

			// The rag is put down only if it is the tool currently in hand.
			if (BlendTools.Tool.IN_HAND_TOOL == mRag)
			{
				PutDownRag();
			}

			Leave();
		}

		public override bool InteractiveWithNothing()
		{
			return CanCleaningBePerformed();
		}

		public override bool OnNothingPresented()
		{
			// Returns true only when the selection window was opened; otherwise asks for help and
			// returns false.
			if (CanCleaningBePerformed())
			{
				ShowPartsSelection();
				return true;
			}

			HelpRequest();
			return false;
		}

		private bool CanCleaningBePerformed()
		{
			// All four conditions must hold: player at no workspace, an active quest, procurement
			// phase and transitions not blocked; then any dirty, unbroken part qualifies.
			if (Player.INSTANCE.CurrentWorkspace == null && Quest.CURRENT_QUEST && (Quest.CURRENT_PHASE == Phase.Procurement) &&
			    !Player.TRANSITIONS_BLOCKED)
			{
				List<Part> parts = Quest.CURRENT_GUN.Configuration;
				foreach (Part part in parts)
				{
					if (part.IsDirty && part.IsBroken == false)
					{
						return true;
					}
				}
			}

			return false;
		}

		private void ShowPartsSelection()
		{
			currentCleanedPartIndex = 0;
			List<Part> parts = GunManager.INSTANCE.PartsDirty(Quest.CURRENT_GUN);
			// A null or empty dirty list opens nothing.
			if (parts != null && parts.Count > 0)
			{
				// During a tutorial other UI is disabled before the window shows.
				if (ManageEvents.InvokeTutorial.ListenerCount > 0)
				{
					ManageEvents.DisableUI.Invoke();
				}
				var data = new SelectionData(
					I2.Loc.LocalizationManager.GetTranslation("GAME_UI/L_DIRTY_PARTS_SELECTION_HEADER"),
					I2.Loc.LocalizationManager.GetTranslation(
						"GAME_UI/L_DIRTY_PARTS_SELECTION_DESCRIPTION"), parts, PartsSelected, null);
				ManageEvents.ShowPartsSelection.Invoke(data);
			}
		}

		private void PartsSelected(Dictionary<InfoOnPart, Part> selected)
		{
			Debug.Log(string.Format("{0} has selected {1} parts for cleaning.", this, selected.Count));
			// Replaces any earlier selection; Enter then fires the entered event that leads to
			// OnPlayerEnter.
			selection = selected;
			Enter();
		}

		private void RagPicked()
		{
			isRagPicked = true;

			// BeginCleaning runs as the cross-out callback, so cleaning starts only after the task
			// is crossed out.
			ManageEvents.CrossOutTask.Invoke(pickupRagTask, BeginCleaning);

			NavigationRequest request = NavigationOnPlayerEntered();
			request.KeepAlive = () => isRagPicked;
			request.Priority = 2100;
			request.KeyDescriptions.Add(KeyDisplayData.HINT, KeyDisplayData.MANIPULATE_HOR, KeyDisplayData.MANIPULATE_VERT, KeyDisplayData.WORK);
			ManageEvents.RequestNavigation.Invoke(request);
		}

		private void StartCleaningPart()
		{
			// Once the index passes the last selected part the chain ends: the rag is put down and
			// the whole table is framed again.
			if (currentCleanedPartIndex < selection.Count)
			{
				KeyValuePair<InfoOnPart, Part> part = selection.ElementAt(currentCleanedPartIndex);
				InitCleanedPart(part.Key);
				// The rag is set up on the same clone, renderer and filter that were just
				// initialised, so it wipes the part on show.
				mRag.Setup(mIPC, mIPC.InteractMRenderer, mIPC.InteractMFilter, part.Key);

				originRecenter.Set(InteractionLocator, mIPC.InteractMRenderer);

				ManageEvents.ShowPartDetails.Invoke(part.Value, true);
				cleaningCoroutine = StartCoroutine(CleanPart(part));
			}
			else
			{
				currentCleanedPartIndex = 0;
				PutDownRag();
				SetFocusOnWholeTable();
			}
		}

		[SerializeField]
		private Helpers.OriginToBounds originRecenter;

		private IEnumerator CleanPart(KeyValuePair<InfoOnPart, Part> part)
		{
			// Polls once per frame until the part's info is clean; nothing here times out.
			while (part.Key.IsDirty)
			{
				yield return null;
			}

			if (part.Value != null)
			{
				part.Value.SetMaterialToInfo();
				part.Value.SetNotOiled();
				ManageEvents.PartActionFinished.Invoke(part.Value);
			}

			// Incremented before the notices so progress counts the part just finished: after the
			// first of three parts it reports 1 of 3.
			currentCleanedPartIndex++;
			yield return new WaitForSeconds(1);

			ManageEvents.ResetCursorProgress.Invoke();
			DeinitCleanedPart();
			ManageEvents.HidePartDetails.Invoke();

			CleaningFinishedAction?.Invoke(part.Key);
			NotifyPlayerPartsProgress(currentCleanedPartIndex, selection.Count);
			yield return new WaitForSeconds(1.5f);

			// Cleared before the next StartCleaningPart, which stores its own coroutine or ends
			// the chain.
			cleaningCoroutine = null;
			StartCleaningPart();
		}

		private void InitCleanedPart(InfoOnPart partInfo)
		{
			mIPC.Init(partInfo, true);
			SetFocusOnPart();
		}

		private void DeinitCleanedPart()
		{
			mIPC.Deinit();
		}

		private void PutDownRag()
		{
			// Clearing the flag ends the navigation request kept alive in RagPicked.
			isRagPicked = false;
			mRag.PutDown();

			ManageEvents.CameraFocusEvent.Invoke(InitialFocus, InitialZoom, 0);
			Player.INSTANCE.ResetCameraInWorkspace();
			ManageEvents.HidePartDetails.Invoke();
			DeinitCleanedPart();
		}

		private void DisableAfterPutDown()
		{
			// Re-offers the rag task while selected parts remain dirty; otherwise the rag is
			// blocked.
			if (ArePartsToClear)
			{
				SetPrepareTask();
			}
			else
			{
				mRag.BlockTool(true);
			}
		}

		public override bool OnUserCancel()
		{
			return false;
		}

		public override bool WorkFinished()
		{
			// Done once the gun manager reports no dirty parts on the current gun, regardless of
			// the selection.
			return !GunManager.INSTANCE.AreDirtyParts(Quest.CURRENT_GUN);
		}

		protected override NavigationRequest NavigationOnPlayerEntered()
		{
			NavigationRequest request = base.NavigationOnPlayerEntered();
			request.KeyDescriptions.Add(KeyDisplayData.INTERACT);
			return request;
		}

		public override List<KeyDisplayData> CursorPrompt
		{
			get
			{
				// The base prompt appears only when cleaning can start; otherwise a single
				// no-parts prompt replaces it.
				if (CanCleaningBePerformed())
				{
					return base.CursorPrompt;
				}

				return new List<KeyDisplayData>()
				{
					new KeyDisplayData(new LocalizeConfig("Workspace/L_CLEANING_PROMPT_NO_PARTS"), true, false)
				};
			}
		}

		protected override List<WorkspaceSettings> GetWorkspaceSettings()
		{
			List<WorkspaceSettings> settings = new List<WorkspaceSettings>();
			// Exposes one toggle, the auto-zoom setting read by SetFocusOnWholeTable and
			// SetFocusOnPart.
			settings.Add(WorkspaceSettings.GET_TOGGLE(Settings.CAMERA_AUTOZOOM_, "Workspace/OPTION_CAM_AUTOZOOM"));

			return settings;
		}
	}
}
