/*
 * Runs the assembly table workspace, where the player disassembles, dumps, replaces, oils and
 * reassembles the current quest gun's parts. Entering the table sets the leave and finish buttons,
 * then either hands control to a tutorial or calls ShowPartsList for the quest's phase.
 * ShowPartsList takes that phase's parts from GunManager and passes them, with a chain of
 * completion callbacks, to the UI through ManageEvents.ShowTableQuests. Part input arrives through
 * PartScanned (hints and highlights), PartClicked (camera focus) and PartPressed (hold actions),
 * which lead to pick-up, disassemble, assemble, remove or replace steps that animate the part and
 * then fire ManageEvents. CurrentlyWorkedOnPart, the click timer, undoParts and the focus fields
 * are shared between these paths and Update, and EXPLOADED makes every pick-up step run its
 * callback at once instead of moving the part.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

using UnityEngine;
using UnityEngine.Events;

using Cinemachine;
using FMODUnity;

using Controllers;

namespace Workspaces {
	using System;
	using UserInterface;

	/// <summary>
	/// Each part of the worked-on gun gets this table as its mBoss on entry, and so do removed
	/// parts laid out in Init, which pairs them with the IPartBoss members below.
	/// </summary>
	public class AssemblyTable : GunworkWorkspace, IPartBoss {

		#region Singleton
		/// <summary>
		/// Set by the first table whose Awake finds it null; a later table leaves it as it is.
		/// </summary>
		public static AssemblyTable INSTANCE = null;
		/// <summary>
		/// True whenever DEV_ForceExploaded is set on INSTANCE; otherwise true only when the
		/// exploded-mode setting is on and the quest phase is Assembly or Disassembly. It is
		/// recomputed on each read, so it follows phase changes without any event.
		/// </summary>
		public static bool EXPLOADED { get => (INSTANCE && INSTANCE.DEV_ForceExploaded)? true : Settings.IS_EXPLOADED_MODE_ENABLED && (Quest.CURRENT_PHASE == Phase.Assembly || Quest.CURRENT_PHASE == Phase.Disassembly) ; }
		#endregion
		#region Assigns in Inspector
		public ShowPartAssembly mShowPartAssembly;

		public Controllers.PanableCamera mPanableCamera;

		/// <summary>
		/// Degrees. TryInspect counts inspection time only while the angle between the camera's
		/// forward and the damage marker's forward is above this, so with 170 the marker must face
		/// back at the camera within 10 degrees.
		/// </summary>
		public float AngleToInspectDamage = 170;
		/// <summary>
		/// Material put on the renderer of a part marked Removed, both by RemovePartImmediate and
		/// by SetPartAsRemovedOnTable.
		/// </summary>
		public Material MatRemoved;

		/// <summary>
		/// Seconds for each half of the shrink-then-regrow tween used by RemovePart, ReplacePart
		/// and PutPart, so the whole effect lasts twice this (0.2 s with the default).
		/// </summary>
		public float TimeRemove = 0.1f;
		public LeanTweenType RemoveTween;
		public LeanTweenType PopBackTween;

		/// <summary>
		/// Scales each part's renderer bounds extent to give the radius that part gets in the
		/// Cinemachine target group.
		/// </summary>
		public float DEV_NewZoomFactor = 1.0f;
		/// <summary>
		/// Moved to the gun locator on entry, and each Update to the mesh of the part that is
		/// focused, while a focus is active.
		/// </summary>
		public Transform PanTarget;
		/// <summary>
		/// Spot where ProcessAssembly parks the held part while the module it must go into is
		/// picked up instead.
		/// </summary>
		public Transform locatorForTempHold;
		#endregion
		#region Serialized Data
		[SerializeField] CyriLin.OilRag mRag;

		/// <summary>
		/// Added on top of the click timestamp after each disassembly; with 1.0 and
		/// delayBetweenClicks 0.3, clicks are ignored for 1.3 s afterwards.
		/// </summary>
		[SerializeField] float extraClickDelayOnMinors = 1.0f;
		/// <summary>
		/// Zoom given to the pan camera when a click focuses a single part.
		/// </summary>
		[SerializeField] float basePartZoom = 0.7f;
		/// <summary>
		/// Ticked from Update; supplies the grab cursor requests and the PickingRoutine coroutine
		/// that TryPick runs before picking a part up.
		/// </summary>
		[SerializeField] Controllers.Picker picker = new Controllers.Picker();
		#endregion

		/// <summary>
		/// Part held at InteractionLocator, or null. At most one part is held, because PickUpAction
		/// puts the previous part down before taking the next.
		/// </summary>
		public Part CurrentlyWorkedOnPart { get; protected set; } = null;

		/// <summary>
		/// Triggers the part info widget through update. On player scan.
		/// </summary>
		Part scannedPart { get; set; } = null;
		/// <summary>
		/// Seconds of inspection gathered so far; with delayInspecting at 0.2, Inspect finishes
		/// after 0.2 s of unbroken inspection and then resets this.
		/// </summary>
		float timeInspecting = 0;
		float delayInspecting = 0.2f;
		/// <summary>
		/// Stops clicking through UI.
		/// </summary>
		public bool IsUIReady { get; private set; } = false;

		/// <summary>
		/// Shared debounce stamp for PartClicked, PartPressed and undo: anything within
		/// delayBetweenClicks after it is dropped. DisassemblePart may set it into the future.
		/// </summary>
		float timeLastClick = 0;
		float delayBetweenClicks = 0.3f;

		/// <summary>
		/// On what clicks part gets focused (pan cam and manual zoom).
		/// </summary>
		Part minorsFocusedForPart { get; set; } = null;
		/// <summary>
		/// Part the camera follows after a click; Update drops it once that part goes InTransit.
		/// </summary>
		Part manualFocusOnPart { get; set; } = null;

		/// <summary>
		/// To block click after disassemble.
		/// </summary>
		bool blockOneClick = false;

		/// <summary>
		/// Zoom PutDownZoom returns when no gun is on the table.
		/// </summary>
		float PutDownMinZoom = 25;
		[SerializeField]
		Transform HoldFocus;

		/// <summary>
		/// Last progress value passed to PartPressed, from 0 up to 1.
		/// </summary>
		float pressProgress = 0;

		/// <summary>
		/// Phases in which Update steers the camera toward the focused part and PickUpAction
		/// retargets the camera on the picked part.
		/// </summary>
		List<Phase> focusWhileInPhases = new List<Phase> {
			Phase.Disassembly, Phase.Assembly, Phase.Procurement
		};

		[SerializeField]
		bool DEV_ForceExploaded = false;

		/// <summary>
		/// Should focus for the current part/gun be performed.
		/// </summary>
		bool isFocusOnPart = false;
		/// <summary>
		/// Displaying part list widget.
		/// </summary>
		bool showPartAssembly = false;

		[SerializeField]
		bool DEV_DEBUG = false;

		/// <summary>
		/// Created by SetPrepareOilingTask; RagPicked crosses out this same object, so it has to
		/// exist before the rag is picked up.
		/// </summary>
		UserInterface.TaskDisplayData pickupRagTask = null;

		/// <summary>
		/// Set just before Leave when the gun is functional, so OnLeaveAction sends the gun onward
		/// instead of running the default leave; LeaveTable resets it.
		/// </summary>
		bool gunFinished = false;

		/// <summary>
		/// Phase last shown by ShowPartsList or by the disassembly tutorial; WorkFinished answers
		/// from this value, not from Quest.CURRENT_PHASE.
		/// </summary>
		Phase currentPhase;

		#region Awake
		/// <summary>
		/// Disables the component and returns before any listener is added if a locator, the target
		/// group or the pan camera is missing; otherwise wires the workspace, global and rag events
		/// and marks the UI ready.
		/// </summary>
		protected override void Awake() {
			base.Awake();

			if (InteractionLocator == null || GunPlacementLocator == null || CTargetGroup == null || mPanableCamera == null) {
				Debug.LogError(this + " doesn't have dependencies!");
				enabled = false;
				return;
			}

			// Leaving hides the assembly preview and resets player focus; entering runs
			// OnPlayerEnterAT.
			PlayerLeftEvent.AddListener(mShowPartAssembly.Deinit);
			PlayerLeftEvent.AddListener(PlayerFocusReset);
			PlayerEnteredEvent.AddListener(OnPlayerEnterAT);

			if (INSTANCE == null) {
				INSTANCE = this;
			}

			// These two global listeners and the settings listener below are the ones OnDestroy
			// removes.
			ManageEvents.MinorElementActiveEvent.AddListener(FocusMinors);

			ManageEvents.AssemblyPhaseEvent.AddListener(OnAssemblyPhase);

			if (mRag == null) {
				Debug.LogError("Oiling rag not assigned!");
			} else {
				// Picking the rag crosses out the oiling task; putting it down decides whether
				// that task has to be shown again.
				mRag.OnPickUpEvent.AddListener(RagPicked);
				mRag.OnPutDownEvent.AddListener(DisableAfterPutDown);
			}

			IsUIReady = true;

			PanTarget.position = GunPlacementLocator.position;

			// Keeps the parts on the table in line with the exploded-mode setting while this table
			// exists.
			Settings.IS_EXPLOADED_MODE_ENABLED_.Subscribe(OnExploadedEnabled, true);
		}
		#endregion

		/// <summary>
		/// Unhooks the global events and the settings listener so they no longer reach a destroyed
		/// table.
		/// </summary>
		void OnDestroy() {
			ManageEvents.MinorElementActiveEvent.RemoveListener(FocusMinors);
			ManageEvents.AssemblyPhaseEvent.RemoveListener(OnAssemblyPhase);
			Settings.IS_EXPLOADED_MODE_ENABLED_.OnValueChanged.RemoveListener(OnExploadedEnabled);
		}

		/// <summary>
		/// Locks the rag, then sets the leave and finish buttons, with the finish state taken from
		/// whether the current gun is functional; without a quest the finish state is false.
		/// </summary>
		void OnPlayerEnterAT() {
			mRag.BlockRag(true);

			if (Quest.CURRENT_QUEST) {
				ManageEvents.SetWorkspaceButtons.Invoke(Quest.CURRENT_GUN.IsFunctional, LeaveTable, TryFinishWork);
			} else {
				Debug.LogError("Player enter AT without CURRENT_GUN!");
				ManageEvents.SetWorkspaceButtons.Invoke(false, LeaveTable, TryFinishWork);
			}

			//invoke tutorial
			if (ManageEvents.InvokeTutorial.ListenerCount > 0) {
				ManageEvents.InvokeTutorial.Invoke();
			}
			// if not - show default parts list depending on quest
			else if (Quest.CURRENT_QUEST) {
				// An owned gun with no phase yet starts reconfiguration and opens the
				// configuration manager and the quest tasks window; otherwise the quest's display
				// phase picks either the configuration manager or the parts list.
				if (Quest.CURRENT_QUEST.IsOwnedGun && Quest.CURRENT_PHASE == Phase.NONE) {
					// checks this flag for the player beggining reconfiguration for the first time and activates all stuff to make it posible
					Quest.CURRENT_QUEST.StartReconfiguration();
					ManageEvents.ShowGunConfigurationManager.Invoke();
					ManageEvents.ShowCurrentQuestTasksWindow.Invoke(Quest.CURRENT_QUEST);
				} else {
					if (Quest.CURRENT_QUEST.PhaseToDisplay == Phase.Configuration) {
						ManageEvents.ShowGunConfigurationManager.Invoke();
					} else ShowPartsList(Quest.CURRENT_QUEST.PhaseToDisplay);
				}

				// The starting zoom comes from the gun's animation data.
				mPanableCamera.SetZoomFromFoV(Quest.CURRENT_GUN.mTemplate.GunAnimationData.PutDownZoom);
			}

			manualFocusOnPart = null;

			// GunManager is told that this table is the active workspace before the gun's parts
			// are wired to it.
			GunManager.INSTANCE.UpdateWorkspace(this);

			if (CurrentlyWorkedOnGun) {
				if (CurrentlyWorkedOnGun.mQuest) {
					// IsUIReady is lowered before the quest restores its state for this table.
					IsUIReady = false;
					CurrentlyWorkedOnGun.mQuest.PlayerReenteredAT(this);
				}

				// Every configured part reports back to this table, including parts that were laid
				// out while another table was active.
				foreach (Part p in CurrentlyWorkedOnGun.Configuration) {
					p.mBoss = this;
				}
			}

			// The pan target starts over the gun each time the player enters.
			PanTarget.position = GunPlacementLocator.position;
		}

		/// <summary>
		/// Leave button handler. A minors focus first cancels its part operation and leaves from
		/// that callback; a held part gets its collider back and flies to the table, and the leave
		/// happens when that move completes, with an early return so the direct Leave call is
		/// skipped.
		/// </summary>
		void LeaveTable() {
			gunFinished = false;

			if (minorsFocusedForPart != null) {
				minorsFocusedForPart.CancelPartOperation(() => {
					Leave();
				});

				minorsFocusedForPart = null;
				isFocusOnPart = false;
			}
			if (CurrentlyWorkedOnPart != null) {
				// The collider is switched back on so the part can be hovered and clicked again
				// once it rests on the table.
				CurrentlyWorkedOnPart.mMesh.mCollider.enabled = true;
				PutPartBackOnTable(() => {
					Leave();
				}, false);
				return;
			}
			// A rag still in hand is put down before leaving.
			if (CyriLin.Tool.IN_HAND_TOOL == mRag) {
				PutDownRag();
			}
			Leave();
		}

		/// <summary>
		/// Finish button handler: leaves with gunFinished set only when the gun is functional;
		/// otherwise shows the work-not-finished window and stays.
		/// </summary>
		void TryFinishWork() {
			if (Quest.CURRENT_GUN.IsFunctional) {
				gunFinished = true;
				Leave();
			} else {
				ManageEvents.ShowInformationWindowEvent.Invoke(new LocalizeConfig("GAME_UI/L_WORK_NOT_FINISHED"), null);
			}
		}

		/// <summary>
		/// Toggles optional full disassembly. Does nothing without a quest, or when the quest
		/// already requires complete disassembly, and acts only in the Disassembly or NONE phase
		/// and while a gun is on the table, then rebuilds the parts list.
		/// </summary>
		public void EnableFullDisassembly(bool enable) {
			var q = Quest.CURRENT_QUEST;
			if (q == null || q.requiresCompleteDisassembly) return;

			if (Quest.CURRENT_PHASE == Phase.Disassembly || Quest.CURRENT_PHASE == Phase.NONE) {
				if (CurrentlyWorkedOnGun) {
					INSTANCE.CurrentlyWorkedOnGun.SetOptionalCompleteDisassembly(enable);
					INSTANCE.ShowPartsList(Quest.CURRENT_PHASE);
				}
			}
		}

		/// <summary>
		/// Shows the parts that need to be in concrete phase. Invokes show table quest task/part list.
		/// </summary>
		/// <param name="phase"> Which phase have to be handled. </param>
		public void ShowPartsList(Phase phase, bool clearParts = false) {
			// Navigation hints are layered at priority 2100 for the phase, 2200 while a part is
			// held and 2300 in exploded mode.
			RequestNavigationForPhase();
			if (CurrentlyWorkedOnPart) RequestNavigationPartPicked();
			if (EXPLOADED) RequestNavigationExploaded();

			List<Part> parts = new List<Part>();
			System.Action onComplete = null;
			System.Action onNotificationCompleted = null;
			// Fallback notification key for phases whose case sets no other key.
			string completeMessageKey = "Phase Complete";
			currentPhase = phase;

			// Each case picks the parts to show, what onComplete adds when the UI list completes,
			// and what onNotificationCompleted does after the phase notification closes.
			switch (phase) {
				case Phase.Disassembly: {
					parts = GunManager.INSTANCE.PartsToDisassembly(Quest.CURRENT_GUN);
					if (parts.Count > 0) {
						// Workspace buttons are hidden once a non-empty disassembly list
						// completes.
						onComplete += () => ManageEvents.SetWorkspacesButtonsVisibility.Invoke(false);
					}
					// After the disassembly notification the parts summary opens, and closing it
					// rebuilds the list for whatever phase the quest is in by then.
					onNotificationCompleted += () => {

						ManageEvents.ShowPartsSummary.Invoke(() => {
							ShowPartsList(Quest.CURRENT_PHASE);
						});
					};
					completeMessageKey = "PhaseData/PHASE_COMPLETED_DISASSEMBLY";

					// An empty disassembly list means nothing is left to remove: if the gun
					// reports progress exactly 1 the quest is told it is disassembled, then the
					// buttons hide and the notification shows at once, and no list is sent to the
					// UI.
					if (parts.Count == 0) {
						if (CurrentlyWorkedOnGun != null && CurrentlyWorkedOnGun.DisassemblyProgress() == 1) {
							Quest.CURRENT_QUEST.GunDisassembled();
						}

						ManageEvents.SetWorkspacesButtonsVisibility.Invoke(false);

						ManageEvents.ShowQuestNotification.Invoke(onNotificationCompleted, completeMessageKey, true);
						return;
					}
				}
				break;
				case Phase.Configuration: {
					completeMessageKey = "PhaseData/PHASE_COMPLETED_CONFIGURATION";
				}
				break;
				case Phase.DumpToConfig: {
					// Added to the new empty list; once these are dumped, the notification leads
					// to the Procurement list.
					parts.AddRange(Quest.CURRENT_GUN.NeedToDumpParts);

					onNotificationCompleted += () => ShowPartsList(Phase.Procurement);
					completeMessageKey = "PhaseData/PHASE_COMPLETED_REMOVAL";
				}
				break;
				case Phase.Procurement: {
					parts = GunManager.INSTANCE.PartsToReplace(Quest.CURRENT_GUN);

					onNotificationCompleted = () => ShowPartsList(Quest.CURRENT_PHASE);

					completeMessageKey = "PhaseData/PHASE_COMPLETED_PROCUREMENT";
				}
				break;
				// Maintenance sends no parts list here: the player is asked to pick up the rag
				// first, and BeginOiling shows the oiling list after that.
				case Phase.Maintenance: {
					this.SetPrepareOilingTask();
					this.SetFocusOilRag();
					return;
				}
				case Phase.Assembly: {
					parts = GunManager.INSTANCE.PartsToAssembly(Quest.CURRENT_GUN);

					onNotificationCompleted += () => ShowPartsList(Quest.CURRENT_PHASE);
					if (parts.Count > 0) {
						// The finish button is enabled once a non-empty assembly list completes.
						onComplete += () => ManageEvents.EnableFinishWorkButton?.Invoke(true);
					}

					completeMessageKey = "PhaseData/PHASE_COMPLETED_ASSEMBLY";
				}
				break;
				case Phase.TestOperation: {
				}
				break;
				case Phase.TestOperationCompleted: {

				}
				break;
				case Phase.Inspection: {

				}
				break;
				case Phase.AssemblyComplete: {

				}
				break;
			}

			QuestTaskDisplayData taskData = null;
			// Delegates run in the order added: case steps first, then UIReady, then the phase
			// notification. IsUIReady stays false until that chain runs; with an empty list it is
			// set true at once and no task data or notification is attached.
			if (parts.Count > 0) {
				IsUIReady = false;
				onComplete += UIReady;

				onComplete += () => ManageEvents.ShowQuestNotification.Invoke(onNotificationCompleted, completeMessageKey, true);

				taskData = Quest.CURRENT_QUEST.AssemblyTableTaskData;
			} else {
				IsUIReady = true;
			}

			// AssemblyComplete has no parts, but it still gets the take-the-gun task text.
			if (phase == Phase.AssemblyComplete) {
				taskData = new QuestTaskDisplayData(new LocalizeConfig("GAME_UI/L_TASK_FINISH_JOB_TAKE_GUN"));
			}
			// clearParts empties the list only after IsUIReady and the callback chain were set
			// from its count, so the UI receives no parts but keeps the completion chain.
			if (clearParts) parts.Clear();
			ManageEvents.ShowTableQuests.Invoke(this, taskData, parts, onComplete);
		}

		/// <summary>
		/// Only acts while the player is at this table: unlocks the rag and shows the
		/// prepare-oiling task with the pick-up-rag subtask.
		/// </summary>
		private void SetPrepareOilingTask() {
			if (Player.CURRENT_WORKSPACE != this) return;

			mRag.BlockRag( false );
			pickupRagTask = new UserInterface.TaskDisplayData("GAME_UI/L_QUEST_TASK_PICK_UP_OILING_RAG");
			ManageEvents.ShowQuestTaskWithSubTasksInWorkspaceWindow.Invoke(
				this, 
				new QuestTaskDisplayData(new LocalizeConfig("Workspace/L_QUEST_PREPARE_OILING")), 
				new List<TaskDisplayData> { 
					pickupRagTask
				},  
				null
			);
		}

		/// <summary>
		/// Crosses out the pick-up task and starts oiling when that is done.
		/// </summary>
		void RagPicked() {
			ManageEvents.CrossOutTask.Invoke(pickupRagTask, BeginOiling);
		}

		/// <summary>
		/// Shows the parts still needing oil; when the list completes, the maintenance notification
		/// shows, and after it closes the Assembly list is shown.
		/// </summary>
		void BeginOiling() {
			var onComplete = new System.Action(() => ShowPartsList(Phase.Assembly));
			ManageEvents.ShowTableQuests.Invoke(
				this,
				Quest.CURRENT_QUEST.AssemblyTableTaskData,
				GunManager.INSTANCE.PartsToOil(Quest.CURRENT_GUN),
				() => ManageEvents.ShowQuestNotification.Invoke(onComplete, "PhaseData/PHASE_COMPLETED_MAINTENANCE", true)
			);
		}

		/// <summary>
		/// Puts the rag down, refocuses and sends the camera back to its initial focus and zoom.
		/// </summary>
		void PutDownRag() {
			mRag.PutDown();
			Focus();

			ManageEvents.CameraFocusEvent.Invoke(InitialFocus, InitialZoom, 0f);
			Player.INSTANCE.ResetCameraInWorkspace();
		}

		/// <summary>
		/// If parts still need oil after the rag is put down, the task to pick it up is shown
		/// again; otherwise the rag is locked.
		/// </summary>
		void DisableAfterPutDown() {
			if ( GunManager.INSTANCE.PartsToOil( CurrentlyWorkedOnGun ).Count > 0 ) {
				SetPrepareOilingTask();
				
			} else {
				mRag.BlockRag( true );
			}
		}


		/// <summary>
		/// Added to ShowPartsList's completion chain to release IsUIReady.
		/// </summary>
		void UIReady() {
			IsUIReady = true;
		}

		/// <summary>
		/// Tutorial version of the disassembly list. When it completes, the quest is marked
		/// disassembled, the UI is disabled, the camera refocuses and the notification opens the
		/// parts summary, whose closing calls onDisable.
		/// </summary>
		public void ShowTutorialDisassemblyParts(UserInterface.QuestTaskDisplayData taskData, System.Action onDisable) {
			List<Part> parts = GunManager.INSTANCE.PartsToDisassembly(Quest.CURRENT_GUN);
			// The list's completion waits for WorkFinished, which reads the phase shown here.
			currentPhase = Phase.Disassembly;

			var onComplete = new Action(() => ManageEvents.ShowPartsSummary.Invoke(onDisable));
			var onPatialComplete = new Action(() => Quest.CURRENT_QUEST.GunDisassembled());
			onPatialComplete += () => ManageEvents.DisableUI.Invoke();
			onPatialComplete += () => Focus();
			onPatialComplete += () => ManageEvents.ShowQuestNotification.Invoke(onComplete, "PhaseData/PHASE_COMPLETED_DISASSEMBLY", true);

			ManageEvents.ShowTableQuests.Invoke(
				this,
				taskData,
				parts,
				onPatialComplete
			);
		}

		/// <summary>
		/// Tutorial version of the replace list; its completion only disables the UI.
		/// </summary>
		public void ShowTutorialReplaceParts(UserInterface.QuestTaskDisplayData taskData, System.Action onDisable) {
			List<Part> parts = GunManager.INSTANCE.PartsToReplace(Quest.CURRENT_GUN);

			var onComplete = new Action(() => ManageEvents.DisableUI.Invoke());
			ManageEvents.ShowTableQuests.Invoke(
				this,
				taskData,
				parts,
				onComplete
			);
		}

		/// <summary>
		/// Tutorial list of new parts to put on the table; completion shows the procurement
		/// notification, which calls onDisable when closed.
		/// </summary>
		public void ShowTutorialPutNewParts(UserInterface.QuestTaskDisplayData taskData, System.Action onDisable) {
			List<Part> parts = GunManager.INSTANCE.PartsToPutOnTable(Quest.CURRENT_GUN);
			var onComplete = new Action(() => ManageEvents.ShowQuestNotification.Invoke(onDisable, "PhaseData/PHASE_COMPLETED_PROCUREMENT", true));

			ManageEvents.ShowTableQuests.Invoke(
				this,
				taskData,
				parts,
				onComplete
			);
		}

		/// <summary>
		/// Tutorial oiling list: completion marks maintenance done on the quest, disables the UI
		/// and shows the notification that ends in onDisable.
		/// </summary>
		public void ShowTutorialOiledParts(UserInterface.QuestTaskDisplayData taskData, System.Action onDisable) {
			List<Part> parts = GunManager.INSTANCE.PartsToOil(Quest.CURRENT_GUN);

			var onComplete = new Action(() => Quest.CURRENT_QUEST.GunMaintenanceDone());
			onComplete += () => ManageEvents.DisableUI.Invoke();
			
			onComplete += () => ManageEvents.ShowQuestNotification.Invoke(onDisable, "PhaseData/PHASE_COMPLETED_MAINTENANCE", true);
			ManageEvents.ShowTableQuests.Invoke(
				this,
				taskData,
				parts,
				onComplete
			);
		}

		/// <summary>
		/// Tutorial assembly list: completion marks the gun assembled, disables the UI and shows
		/// the notification that ends in onDisable.
		/// </summary>
		public void ShowTutorialAssemblyParts(UserInterface.QuestTaskDisplayData taskData, System.Action onDisable) {
			List<Part> parts = GunManager.INSTANCE.PartsToAssembly(Quest.CURRENT_GUN);

			var onComplete = new Action(() => Quest.CURRENT_QUEST.GunAssembled());
			onComplete += () => ManageEvents.DisableUI.Invoke();
			onComplete += () => ManageEvents.ShowQuestNotification.Invoke(onDisable, "PhaseData/PHASE_COMPLETED_ASSEMBLY", true);

			ManageEvents.ShowTableQuests.Invoke(
				this,
				taskData,
				parts,
				onComplete
			);
		}

		/// <summary>
		/// With gunFinished set, a functional gun goes back to its owner when the quest is for an
		/// owned gun, or to the next workspace otherwise, and the base leave step is skipped;
		/// without it the base behaviour runs.
		/// </summary>
		protected override void OnLeaveAction() {
			if (gunFinished) {
				if (CurrentlyWorkedOnGun && CurrentlyWorkedOnGun.IsFunctional) {
					if (Quest.CURRENT_QUEST.IsOwnedGun) {
						GunManager.INSTANCE.TakeOwnedGunFromTable(CurrentlyWorkedOnGun);
					} else {
						GunManager.INSTANCE.SetNextWorkspace(CurrentlyWorkedOnGun);
					}
				}
				
				IsUIReady = true;
			} else {
				base.OnLeaveAction();
			}
			
		}

		/// <summary>
		/// A functional gun is finished and the table is left; any other gun starts disassembly and
		/// shows its list.
		/// </summary>
		public void QuitConfirationManager() {
			if (Quest.CURRENT_GUN.IsFunctional) {
				gunFinished = true;
				Leave();
			} else {
				Quest.CURRENT_QUEST.GunStartDisassembly();
				ShowPartsList(Phase.Disassembly);
			}
		}

        /// <summary>
        /// Called when a list completes. Disassembly, DumpToConfig, Assembly and AssemblyComplete
        /// always count as done; Procurement asks GunManager whether the gun is ready for
        /// maintenance; Maintenance is done when no parts need oil; any other phase returns false.
        /// </summary>
        public override bool WorkFinished() {
			switch (currentPhase) {
				case Phase.Assembly: {
					return true;
				}
				case Phase.AssemblyComplete: {
					return true;
				}
				case Phase.Disassembly: return true;
				case Phase.DumpToConfig: return true;
				case Phase.Procurement: {
					return GunManager.INSTANCE.IsGunReadyForMaintenance(Quest.CURRENT_GUN);
				}
				case Phase.Maintenance: {
					if (GunManager.INSTANCE.PartsToOil(Quest.CURRENT_GUN).Count == 0) {
						return true;
					}
					return false;
				}
			}
			return false;
		}

		/// <summary>
		/// Undo history, newest first: assembly and disassembly insert at index 0 and Update undoes
		/// index 0. It is emptied on each phase change, in SetupGun and in Clear.
		/// </summary>
		List<Part> undoParts = new List<Part>();

		/// <summary>
		/// On each quest phase change: drops undo history and manual focus, reapplies exploded mode
		/// for the new phase, puts the held part down, refocuses on the root part at zoom 0.4 and
		/// refreshes the settings panel only when the player is at this table.
		/// </summary>
		private void OnAssemblyPhase(Phase phase) {
			undoParts.Clear();
			manualFocusOnPart = null;

			SetExploadedMode(EXPLOADED);

			if (CurrentlyWorkedOnPart) PutDown(CurrentlyWorkedOnPart);

			if (CurrentlyWorkedOnGun) {
				SetFocusTargets(CurrentlyWorkedOnGun.mRootPart);
				mPanableCamera.SetZoom(0.4f, false, true);
			}

			if (Player.CURRENT_WORKSPACE == this) {
				ManageEvents.SetWorkspaceSettings.Invoke(GetWorkspaceSettings());
			}
		}

        /// <summary>
        /// Same configuration chosen: a functional gun that is not an owned gun moves straight to
        /// the next workspace, and any other gun starts disassembly. New configuration: the quest
        /// records the change, then either the tutorial takes over or the gun's parts are set up
        /// for disassembly and the list and buttons are refreshed.
        /// </summary>
        public void GunConfigChosen(TemplGun.ConfigForGun oldV, TemplGun.ConfigForGun newV) {
			if (oldV == newV) {
				if (CurrentlyWorkedOnGun.IsFunctional && !CurrentlyWorkedOnGun.mQuest.IsOwnedGun) {
					GunManager.INSTANCE.SetNextWorkspace(CurrentlyWorkedOnGun);
					return;
				} else {
					Quest.CURRENT_QUEST.GunStartDisassembly();
					ShowPartsList(Phase.Disassembly);
				}
			} else {
				Quest.CURRENT_QUEST.GunConfigurationChange(newV, oldV);

				if (ManageEvents.InvokeTutorial.ListenerCount > 0) {
					ManageEvents.InvokeTutorial.Invoke();
				} else {
					CurrentlyWorkedOnGun.SetPartsDisassembly(CurrentlyWorkedOnGun.mQuest.requiresCompleteDisassembly);
					ShowPartsList(Phase.Disassembly);
					ManageEvents.SetWorkspaceButtons.Invoke(Quest.CURRENT_GUN.IsFunctional, LeaveTable, TryFinishWork);
				}
			}
		}

		#region On Player User Cancel
		/// <summary>
		/// Checked in order: a held part is returned to the table, locked interactions refuse the
		/// cancel and log what locks them, a rag in hand is put down, and otherwise the table
		/// refocuses. Returns true only in the first and third cases.
		/// </summary>
		public override bool OnUserCancel() {
			if (CurrentlyWorkedOnPart != null) {
				CurrentlyWorkedOnPart.mMesh.mCollider.enabled = true;
				PutPartBackOnTable(null, true);
			} else if (ManageEvents.LOCK_INTERACTIONS.Count > 0) {
				StringBuilder str = new StringBuilder("Interactions locked " + name + " rejects user cancel! ");

				foreach (IClickable c in ManageEvents.LOCK_INTERACTIONS) {
					str.Append(c.ToString());
					str.Append(" ,");
				}
				Debug.Log(str.ToString());

				return false;
			} else if (CyriLin.Tool.IN_HAND_TOOL == mRag) {
				PutDownRag();
			} else {
				Focus();
				return false;
			}
			return true;
		}
		#endregion

		protected override void Update() {
			base.Update();

			// showPartAssembly works as a one-frame flag: PartScanned raises it, and it is passed
			// to the preview here and lowered, so the preview shows only after a frame in which a
			// scan raised it.
			mShowPartAssembly.Show(showPartAssembly);
			showPartAssembly = false;

			// A scanned part takes precedence over the held part for the info window; scannedPart
			// is cleared each frame so it has to be scanned again.
			if (scannedPart) {
				ManageEvents.RequestPartInfoWindowEvent.Invoke(scannedPart.mInfo);
				ManageEvents.ShowPartDetails.Invoke(scannedPart, false);
				scannedPart = null;
			} else if (CurrentlyWorkedOnPart) {
				ManageEvents.RequestPartInfoWindowEvent.Invoke(CurrentlyWorkedOnPart.mInfo);
				ManageEvents.ShowPartDetails.Invoke(CurrentlyWorkedOnPart, false);
			}

			if (focusWhileInPhases.Contains(Quest.CURRENT_PHASE)) {
				if (CurrentlyWorkedOnPart) {
					mPanableCamera.SetFlagOrbit();
				}
				// A minors focus moves the pan target onto its part. In Disassembly the focus ends
				// once the part starts moving; in Assembly it holds only while the part is moving.
				if (minorsFocusedForPart && isFocusOnPart) {
					PanTarget.position = minorsFocusedForPart.mMesh.transform.position;

					if (Quest.CURRENT_PHASE == Phase.Disassembly) {
						if (minorsFocusedForPart.mStatus == StatusOfPart.InTransit) {
							minorsFocusedForPart = null;
							isFocusOnPart = false;
                        } else {
							mPanableCamera.SetFlagFocus();
						}
					} else if (Quest.CURRENT_PHASE == Phase.Assembly) {
						if (minorsFocusedForPart.mStatus == StatusOfPart.InTransit) {
							mPanableCamera.SetFlagFocus();
						} else {
							minorsFocusedForPart = null;
							isFocusOnPart = false;
						}
					}
				} else if (manualFocusOnPart) {
					PanTarget.position = manualFocusOnPart.mMesh.transform.position;
					
					if (manualFocusOnPart.mStatus == StatusOfPart.InTransit) {
						manualFocusOnPart = null;
					} else {
						mPanableCamera.SetFlagFocus();
                    }
				}
			}

			// While the cancel input reads active, every focus is dropped.
			if ( InputAxis.GET(RedefinableID.Cancel) ) {
				minorsFocusedForPart = null;
				manualFocusOnPart = null;
				isFocusOnPart = false;
			}

			// Undo needs a gun and some history, is refused while any part is in transit and
			// shares the click debounce. In Assembly the newest part goes straight back to the
			// table; in Disassembly it is reattached at once.
			if ( InputAxis.GET(RedefinableID.Undo).Down ) {
				if ( CurrentlyWorkedOnGun && undoParts.Count > 0 ) {
					foreach (Part p in CurrentlyWorkedOnGun.Configuration) {
						if (p.mStatus == StatusOfPart.InTransit) {
							return;
						}
					}

					if (Time.timeSinceLevelLoad > delayBetweenClicks + timeLastClick) {
						timeLastClick = Time.timeSinceLevelLoad;
					} else {
						return;
					}

					if (Quest.CURRENT_PHASE == Phase.Assembly) {
						undoParts[0].PutOnTableImmediate();
						undoParts.RemoveAt(0);
					} else if (Quest.CURRENT_PHASE == Phase.Disassembly) {
						undoParts[0].AttachImmediate(null);
						undoParts.RemoveAt(0);
					} else Debug.Log("Can't undo unless dis/assembling.");
				}
			}

			picker.Update();
		}

		/// <summary>
		/// A new Use press clears blockOneClick at the end of that frame.
		/// </summary>
		void LateUpdate() {
			if ( InputAxis.GET(RedefinableID.Use).Down ) {
				blockOneClick = false;
			}
		}

		/// <summary>
		/// Only parts that need inspection are inspected. With a damage marker the camera must face
		/// it past AngleToInspectDamage, and turning away resets the progress; without one,
		/// inspection counts at once.
		/// </summary>
		void TryInspect(Part p) {
			if ( !p.IsInNeedOfInspection ) return;

			if ( p.mDamage ) {
				var angle = Vector3.Angle(Camera.main.transform.forward, p.mDamage.transform.forward);
				Debug.Log($"{angle}");
				if ( angle > AngleToInspectDamage ) {
					Inspect(p);
				} else {
					timeInspecting = 0;
				}
			} else Inspect(p);
		}


		/// <summary>
		/// Accumulates time and normalizes it to 0..1; with delayInspecting 0.2, 0.1 s gives 0.5,
		/// and the gun maps that value to the progress shown. The bar stays up while the phase is
		/// Inspection, and at 1 the part is marked inspected, the camera returns to
		/// InteractionLocator and the timer resets.
		/// </summary>
		void Inspect (Part p) {
			timeInspecting += Time.deltaTime;
			var timeNormalized = Mathf.Clamp01(timeInspecting / delayInspecting);
			var timeMultiplyed = p.mGun.InspectionProgress(timeNormalized);
			
			ManageEvents.ShowProgressBar.Invoke(timeMultiplyed, "Inspection", () => Quest.CURRENT_PHASE == Phase.Inspection);

			if ( timeNormalized == 1 ) {
				p.SetInspected();
				ManageEvents.CameraFocusEvent.Invoke(InteractionLocator, InitialZoom, 0f);
				ManageEvents.PartInspectedEvent.Invoke(p);
				timeInspecting = 0;
			}
		}

		/// <summary>
		/// After the base init the gun is placed on its locator with its root on the table, the
		/// interaction lock event is sent with null, parts already Removed are laid out as removed,
		/// and the camera frames the root module.
		/// </summary>
		public override void Init() {
			Debug.Log($"AT init for: {CurrentlyWorkedOnGun}.");
			
			base.Init();

			CurrentlyWorkedOnGun.transform.position = GunPlacementLocator.position;
			CurrentlyWorkedOnGun.transform.rotation = GunPlacementLocator.rotation;

			CurrentlyWorkedOnGun.mRootPart.PutOnTableImmediate();

			ManageEvents.InteractionLockEvent.Invoke(null);

			foreach (Part p in CurrentlyWorkedOnGun.Configuration) {
				if (p.mStatus == StatusOfPart.Removed) {
					Debug.Log($"Put part: {p} down on AT as removed.");
					SetPartAsRemovedOnTable(p);
				}
			}

			Focus();
			SetFocusTargets(CurrentlyWorkedOnGun.mRootPart.AssembledModuleParts());
		}

		/// <summary>
		/// The root part snaps to its table spot in zero time, undo history is dropped and the
		/// camera frames the root module.
		/// </summary>
		public override void SetupGun(Gun gun) {
			base.SetupGun(gun);

			gun.mRootPart.Move(gun.mRootPart.locatorDisassembled, 0, transitionEase, StatusOfPart.OnTable);

			undoParts.Clear();

			FocusOnModule(gun.mRootPart, -1, false);
		}

		public override void Clear() {
			base.Clear();

			CurrentlyWorkedOnPart = null;
			undoParts.Clear();
		}
		#region Actions on player hold
		/// <summary>
		/// Left empty; parts are picked up through PickUp(Part).
		/// </summary>
		protected override void PickUp() {}

		public void RequestPutDown() {
			PutDown((System.Action)null);
		}

		/// <summary>
		/// Acts only when there is a gun and a held part.
		/// </summary>
		protected void PutDown(System.Action onComplete = null) {
			// Only a held part is put down (the tutorial asks for it after oiling, when the part is already back).
			if ( CurrentlyWorkedOnGun && CurrentlyWorkedOnPart ) {
				PutDown(CurrentlyWorkedOnPart, onComplete);
			}
		}

		protected override void PutDown() {
			if ( CurrentlyWorkedOnPart ) {
				PutDown(CurrentlyWorkedOnPart);
			}
		}

		/// <summary>
		/// If p is the held part, the put-down event fires and the slot is cleared. Outside
		/// exploded mode a put-down sound sized to the part is added after the move; the part then
		/// moves to its table locator and becomes OnTable.
		/// </summary>
		void PutDown(Part p, System.Action onComplete = null) {
			if ( CurrentlyWorkedOnPart == p ) {
				PutDownPartEvent.Invoke(p.mMesh);
				CurrentlyWorkedOnPart = null;
			}

			if ( !EXPLOADED ) {
				onComplete += () => RuntimeManager.PlayOneShotAttached(AudioController.workshopSoundsDictionary[WorkshopSounds.putDownPart], "PartSize", p.GetPartSize, p.gameObject);
			}
			p.Move(p.locatorDisassembled, transitionTime, transitionEase, StatusOfPart.OnTable, onComplete);
		}

		/// <summary>
		/// Only the held part is returned. The camera refocuses on the gun at its put-down zoom, or
		/// InitialZoom without a gun, only when autozoom is on and focus is requested.
		/// </summary>
		public void PutPartBackOnTable(System.Action onComplete = null, bool focus = false) {
			if ( CurrentlyWorkedOnPart ) {
				var p = CurrentlyWorkedOnPart;
				PutDown(CurrentlyWorkedOnPart, onComplete);
				if ( Settings.CAMERA_AUTOZOOM && focus ) {
					float zoom = InitialZoom;
					if ( CurrentlyWorkedOnGun ) {
						zoom = CurrentlyWorkedOnGun.mTemplate.GunAnimationData.PutDownZoom;
					}

					ManageEvents.CameraFocusEvent.Invoke(GunPlacementLocator, zoom, 0f);
				}
			}
		}
		#endregion
		#region Interaction with part
		/// <summary>
		/// In exploded mode nothing moves and onComplete runs immediately.
		/// </summary>
		public void PickUp(Part p, System.Action onComplete = null, bool focus = true) {
			if ( EXPLOADED ) {
				if ( onComplete != null ) onComplete();
			} else {

				PickUpAction(p, onComplete, focus);
			}
		}

		/// <summary>
		/// Any held part goes down first. The target is widened to its topmost assembled part, so
		/// pressing a sub-part lifts the whole assembled module; once it reaches
		/// InteractionLocator, onComplete and then the held-part navigation run.
		/// </summary>
		public void PickUpAction(Part p, System.Action onComplete = null, bool focus = true) {

            Debug.Log($"Pickup: {p}, while current: {CurrentlyWorkedOnPart}");

			if (null != CurrentlyWorkedOnPart) {
				PutDown(CurrentlyWorkedOnPart);
				CurrentlyWorkedOnPart = null;
            }

			p = p.GetMyTopmostAssembledPart();

			CurrentlyWorkedOnPart = p;
			

			PickPartEvent.Invoke(p.mMesh);

			RuntimeManager.PlayOneShotAttached(AudioController.workshopSoundsDictionary[WorkshopSounds.pickUpPart], "PartSize", p.GetPartSize, p.gameObject);
			p.Move(InteractionLocator, transitionTime, transitionEase, StatusOfPart.InInteraction,
				onComplete+RequestNavigationPartPicked);

			if ( focusWhileInPhases.Contains( Quest.CURRENT_PHASE ) ) {
				SetFocusTargets(p);
			}
		}

		/// <summary>
		/// Hover handler. Off this table it only shows cursor hints and returns true. For the held
		/// part it shows put-down and rotate hints and returns false unless the phase is Assembly;
		/// otherwise the phase decides the hints, the highlights and the preview.
		/// </summary>
		public bool PartScanned(Part p) {
			if (Player.CURRENT_WORKSPACE != this) {
				ManageEvents.SetCursorActive.Invoke();
				ManageEvents.ShowCursorHints.Invoke(CursorPrompt);
				return true;
			}

			var phase = Quest.CURRENT_PHASE;
			bool highlight = false;
			Part TopPart;

			if (p == CurrentlyWorkedOnPart) {
				var templs = new List<KeyDisplayData>();

				templs.Add(new KeyDisplayData(RedefinableID.Cancel, new LocalizeConfig("GAME_UI/L_CURSOR_HINT_CLICK_TO_PUT_DOWN")));
				templs.Add(new KeyDisplayData(RedefinableID.Use, new LocalizeConfig("GAME_UI/L_CURSOR_HINT_GRAB_TO_ROTATE")));

				ManageEvents.ShowCursorHints.Invoke(templs);
				if (phase != Phase.Assembly) {
					return false;
				}
			}

			switch ( phase ) {
			case Phase.Disassembly: {
				scannedPart = p; 
				var validSubparts = new List<Part>();

				if (p.mStatus == StatusOfPart.Assembled) {

					// Group disassembly opens the preview and highlights the module. The hint says
					// hold to remove when the module is held, can be taken apart on the table or
					// access is not required; otherwise it says hold to pick up and notes the
					// access rule.
					if ( p.CanBeDisassembled || p.CanBeGroupDisssembled(out TopPart) || p.CanAssembledParentBeDisassembled() ) {
						if (p.CanBeGroupDisssembled(out TopPart)) {
							showPartAssembly = true;
							mShowPartAssembly.Init(TopPart.locatorDisassembled, TopPart, false);

							//Ensure part is isHightlighted
							var parts = TopPart.AssembledModuleParts();
							for (int i = 0; i < parts.Count; i++) parts[i].FlashHighlighted();

							if (p.GetMyTopmostAssembledPart().mStatus == StatusOfPart.InInteraction || TopPart.CanDisassembleOnTable || !Settings.REQUIRE_PART_ACCESS) {
								ManageEvents.ShowCursorHints.Invoke(new List<KeyDisplayData> {
									new KeyDisplayData(RedefinableID.Use, new LocalizeConfig("GAME_UI/L_CURSOR_HINT_HOLD_TO_REMOVE"))
								});

							} else {
								ManageEvents.ShowCursorHints.Invoke(new List<KeyDisplayData> {
									new KeyDisplayData(RedefinableID.Use, new LocalizeConfig("GAME_UI/L_CURSOR_HINT_HOLD_TO_PICKUP")),
									new KeyDisplayData(new LocalizeConfig("GAME_UI/L_CURSOR_HINT_REQUIRE_ACCESS"), false, false)
								});
							}
						} else {
							// Otherwise the still-assembled, visible parts in RemoveFirst block
							// this part; with none, the part is removable and gets the remove hint
							// and preview.
							foreach (Part sub in p.RemoveFirst) {
								if ( sub.mStatus == StatusOfPart.Assembled && sub.mMesh.gameObject.activeSelf ) {
									highlight = true;
									validSubparts.Add(sub);
								}
							}
							if ( !highlight ) {
								ManageEvents.ShowCursorHints.Invoke(new List<KeyDisplayData> {
									new KeyDisplayData(RedefinableID.Use, new LocalizeConfig("GAME_UI/L_CURSOR_HINT_HOLD_TO_REMOVE"))
								});
								showPartAssembly = true;
								mShowPartAssembly.Init(p.locatorDisassembled, p, false);
								p.FlashBadPart();
							}
						}
					} else {
						// A part that cannot be disassembled only gets the grab cursor, outside
						// exploded mode and when its module is not the one held.
						picker.RequestGrabCursor(!EXPLOADED && p.GetMyTopmostAssembledPart() != CurrentlyWorkedOnPart);
					}
				} else {
					picker.RequestGrabCursor(!EXPLOADED && p.GetMyTopmostAssembledPart() != CurrentlyWorkedOnPart);
				}


				// Blocking parts flash highlighted when active and blocked when not, along with
				// the parts blocking them; any other assembled, visible child flashes bad.
				if (highlight) {
					//parts that disassemble my first        vvv
					List<Part> parts = p.GetBlockingAssembledParts();
					for ( int i = 0; i < parts.Count; i++ ) {
						if ( parts[i].IsPartActive() ) {
							parts[i].FlashHighlighted();
							var blockingParts = parts[i].AssembledBlockingParts(parts[i]);
							for (int j = 0; j < blockingParts.Count; j++) {
								blockingParts[j].FlashHighlighted();
							}
						} else {
							parts[i].FlashBlocked();
						}
					}

					foreach ( Part sub in p.GetComponentsInChildren<Part>() ) {
						if ( !parts.Contains(sub) && sub.mStatus == StatusOfPart.Assembled && sub.mMesh.gameObject.activeSelf) {
							sub.FlashBadPart();
						}
					}
				}
				ManageEvents.SetCursorActive.Invoke();
				ScanRaycast.GrabAvailableEvent.Invoke(true);
			}
			return false;
			case Phase.Assembly: {
				scannedPart = p;

				// A group that can be assembled gets the insert hint, the preview at its parent's
				// mesh and highlighted module parts, and returns true.
				if ( p.CanBeGroupAssembled(out TopPart) ) {
					ManageEvents.ShowCursorHints.Invoke(new List<KeyDisplayData> {
						new KeyDisplayData(RedefinableID.Use, new LocalizeConfig("GAME_UI/L_CURSOR_HINT_HOLD_TO_INSERT"))
					});

					showPartAssembly = true;
					mShowPartAssembly.Init(TopPart.ParentPart.mMesh.transform, TopPart, true);
					
					var parts = TopPart.AssembledModuleParts();
					for ( int i = 0; i < parts.Count; i++ ) parts[i].FlashHighlighted();

					return true;
				} else {
					var validSubparts = new List<Part>();
					// Otherwise it works from the part's top unassembled part lying on the table:
					// unassembled, visible InsertFirst parts must go in first; with none, and when
					// it is not the root, it gets the insert hint and preview.
					Part TopNotAssembledPart = p.TopNotAssembledPart();
					if (TopNotAssembledPart != null && TopNotAssembledPart.mStatus == StatusOfPart.OnTable) {
						foreach ( Part sub in TopNotAssembledPart.InsertFirst ) {
							if ( sub.mStatus != StatusOfPart.Assembled && sub.mMesh.gameObject.activeSelf ) {
								highlight = true;
								validSubparts.Add(sub);
							}
						}
						if ( !highlight && !TopNotAssembledPart.IsRootPart) {
							ManageEvents.ShowCursorHints.Invoke(new List<KeyDisplayData> {
								new KeyDisplayData(RedefinableID.Use, new LocalizeConfig("GAME_UI/L_CURSOR_HINT_HOLD_TO_INSERT"))
							});
							showPartAssembly = true;
							mShowPartAssembly.Init(TopNotAssembledPart.ParentPart.mMesh.transform, TopNotAssembledPart, true);
							return true;
						}
						
						{
							// Blocking parts flash highlighted or blocked by activity, and the
							// module's bad parts flash bad.
							List<Part> parts = TopNotAssembledPart.GetBlockingNotAssembledParts();
							{
								var bad = TopNotAssembledPart.BadAssembledModuleParts (parts);
								for ( int i = 0; i < parts.Count; i++ ) {
									if ( parts[i].IsPartActive() ) {
										parts[i].FlashHighlighted();
									} else {
										parts[i].FlashBlocked();
									}
								}
								for ( int i = 0; i < bad.Count; i++ ) {
									bad[i].FlashBadPart();
								}
								ManageEvents.SetCursorActive.Invoke();
								ScanRaycast.GrabAvailableEvent.Invoke(true);
							}
						}
					}


					picker.RequestGrabCursor(!EXPLOADED && ( p.GetMyTopmostAssembledPart() != CurrentlyWorkedOnPart ) );
				}

				return false;
			}
			case Phase.Procurement: {
				scannedPart = p;

				ManageEvents.SetCursorActive.Invoke();
				ManageEvents.ShowCursorHints.Invoke(new List<KeyDisplayData> {
					new KeyDisplayData(RedefinableID.Use, new LocalizeConfig("GAME_UI/L_CURSOR_HINT_GRAB_TO_INTERACT"))
				});
				ScanRaycast.GrabAvailableEvent.Invoke(true);
				picker.RequestGrabCursor(!EXPLOADED && p != CurrentlyWorkedOnPart);

				return true;
			}
			// Parts to dump get the dump hint. A part whose template is an original of a
			// replacement that is not a receiver modification only activates the cursor; other
			// parts fall through to the shared ending.
			case Phase.DumpToConfig: {
				if ( CurrentlyWorkedOnGun.NeedToDumpParts.Contains(p) ) {
					ManageEvents.SetCursorActive.Invoke();
					ManageEvents.ShowCursorHints.Invoke(new List<KeyDisplayData> {
						new KeyDisplayData(RedefinableID.Use, new LocalizeConfig("GAME_UI/L_CURSOR_HINT_CLICK_TO_DUMP"))
					});

					scannedPart = p;
					ScanRaycast.GrabAvailableEvent.Invoke(true);
					return true;
				} else {
					foreach (var e in CurrentlyWorkedOnGun.NeedToReplaceParts) {
						if (e.Key.originalTemplate.Contains(p.mTemplate) && !e.Key.IsReceiverModification) {
							ManageEvents.SetCursorActive.Invoke();
							scannedPart = p;
							return true;
						}
					}
				}
				break;
			}
			// The early true return, which skips the shared cursor and grab events, is only for a
			// held, broken part with free sub-parts that needs no inspection.
			default: {
				scannedPart = p;
				picker.RequestGrabCursor( !EXPLOADED && p.GetMyTopmostAssembledPart() != CurrentlyWorkedOnPart);
				if (p == CurrentlyWorkedOnPart && p.IsBroken && p.IsSubpartsFree && !p.IsInNeedOfInspection) return true;
				break;
			}
			}
			ManageEvents.SetCursorActive.Invoke();
			ScanRaycast.GrabAvailableEvent.Invoke(true);
			return true;
		}

		/// <summary>
		/// Click handler. Off this table it enters the table when the player is in no workspace.
		/// Clicks inside the debounce, while any part is in transit, or the one swallowed after a
		/// disassembly are dropped, all returning true.
		/// </summary>
		public bool PartClicked(Part p, bool isActive) {
			if (Player.CURRENT_WORKSPACE != this) {
				if (Player.CURRENT_WORKSPACE == null) {
					Enter();
				}
				return true;
			}

            if (timeLastClick + delayBetweenClicks > Time.timeSinceLevelLoad) {
				Debug.Log($"Double click, discarding: {timeLastClick + delayBetweenClicks - Time.timeSinceLevelLoad}, on: {p}.");
				return true;
			}

            foreach (var part in CurrentlyWorkedOnGun.Configuration) {
				if (part.mStatus == StatusOfPart.InTransit) {
					Debug.Log($"Other part in transition discarding click on: {p}.");
					return true;
				}
			}

			if ( blockOneClick ) {
				if (DEV_DEBUG) Debug.Log($"Blocking one click on: {p}.");
				blockOneClick = false;
				return true;
			}

			Debug.Log($"Click on {p}, {CurrentlyWorkedOnPart}");

			timeLastClick = Time.timeSinceLevelLoad;

			Debug.Log($"Time last clicked set by: {p}.");

			// Clicking the held part frames its module, and clicking a part of the held module
			// focuses that part. Any other part while holding returns false, the only false
			// result; with nothing held, the clicked part is focused.
			if (CurrentlyWorkedOnPart != null) {
				if (CurrentlyWorkedOnPart == p) {
					FocusOnModule(p, 0);
					return true;
				} else if (CurrentlyWorkedOnPart.AssembledModuleParts().Contains(p)) {
					SetFocusTargets(p, true);
					return true;
				} else {
					return false;
                }
			} else {
				SetFocusTargets(p, true);
				return true;
			}
		}

		/// <summary>
		/// A press is accepted only at this table, with a gun present and no part in transit.
		/// </summary>
		public bool AcceptPress(Part p) {
			if (Player.CURRENT_WORKSPACE != this) {
				return false;
			}

			if (CurrentlyWorkedOnGun == null) return false;

            foreach (var part in CurrentlyWorkedOnGun.Configuration) {
				if (part.mStatus == StatusOfPart.InTransit) {
					Debug.LogWarning($"Reject press on: {p} as: {part} is in transit.");
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Hold handler. Below progress 1 it only refreshes the hover feedback; at 1 it is
		/// debounced, and while interactions are locked only a locked mesh may be pressed.
		/// </summary>
		public void PartPressed(Part p, float progress) {

			ManageEvents.SuppressCameraIndicators.Invoke();
			pressProgress = progress;

			if (progress < 1) {
				PartScanned(p);
				return;
			}

			if (timeLastClick + delayBetweenClicks > Time.timeSinceLevelLoad) {
				if (DEV_DEBUG) Debug.Log($"Double click, discarding");
				return;
			}	

			timeLastClick = Time.timeSinceLevelLoad;

			Debug.Log($"Time last clicked set by: {p}.");

			if ( ( ManageEvents.LOCK_INTERACTIONS.Count > 0 ) && !ManageEvents.LOCK_INTERACTIONS.Contains( p.mMesh ) ) {
				Debug.LogWarning($"Interactions locked while trying to press: {p} discarding!");
				return;
			}


			var phase = Quest.CURRENT_PHASE;
			Debug.Log($"Player at AT presses at: {p.name} status: {p.mStatus} context: {phase}");

			Part TopPart = p.GetMyTopmostAssembledPart();
			// Removed parts are ignored. A group disassembly happens directly when the module is
			// held, its part can come apart on the table, or access is off; otherwise it happens
			// directly when the template allows it on the table, and if not, the module is picked
			// up first.
			if (phase == Phase.Disassembly) {
				Part topPart;

				// is removed
				if (p.mStatus == StatusOfPart.Removed) {
					return;
				}

				//than check blockers
				bool interactionValid = TopPart.mStatus == StatusOfPart.InInteraction;
				if ( p.CanBeGroupDisssembled(out topPart) ) {
					if (interactionValid || topPart.CanDisassembleOnTable || !Settings.REQUIRE_PART_ACCESS) {
						DisassemblePart(topPart);
						return;
					}
					if (topPart.mTemplate.CanBeDisassembledOnTable || !Settings.REQUIRE_PART_ACCESS) {
						DisassemblePart(topPart);
					} else {
						TryPick(topPart, () => DisassemblePart(topPart));
					}
				}

			} else if (phase == Phase.Assembly && !p.IsRootPart) {
				//Assemble
				if ( TryAssemble(p) ) {
					ProcessAssembly(p);
					return;
				} else if (p.mStatus == StatusOfPart.Assembled) {
					Part top = p.GetMyTopmostAssembledPart();
					if (TryAssemble(top)) {
						ProcessAssembly(top);
						return;
                    }
				}
			} else if (phase == Phase.DumpToConfig) {
				if ( p.mStatus == StatusOfPart.Removed ) {
					return;
				}
				
				//Put to gun from configuration phase
				Debug.Log($"Press on: {p}, need to dump: {CurrentlyWorkedOnGun.NeedToDumpParts.Contains(p)}");

				if ( p.IsPartActive(Phase.DumpToConfig) ) {
					if ( ( TryRemovePart(p) ) ) return;
				}

			} else if (phase == Phase.Procurement ) {
				Debug.Log($"Press on: {p}, is broken: {p.IsBroken}, is removed: {p.mStatus == StatusOfPart.Removed}");
				
				// A removed or broken part opens the replace window listing inventory parts of the
				// same or an identical template; the chosen info takes p's template and fills the
				// empty slot or replaces the part.
				if ( p.mStatus == StatusOfPart.Removed ) {
					ManageEvents.ShowPartReplaceWindow.Invoke(Inventory.GET_AVAILABLE_PARTS(false, i => i.mTemplate == p.mTemplate || p.mTemplate.IdenticalTo.Contains(i.mTemplate), ""), p, (i, p2) => {
						i.mTemplate = p.mTemplate;
						PutPart(i);
					});
				} else
				if ( p.IsBroken ) {
					ManageEvents.ShowPartReplaceWindow.Invoke(Inventory.GET_AVAILABLE_PARTS(false, i => i.mTemplate == p.mTemplate || p.mTemplate.IdenticalTo.Contains(i.mTemplate), ""), p, (i, p2) => {
						i.mTemplate = p.mTemplate;
						ReplacePart(i);
					});
				}
			} //else pick

			// Presses that reach this point pick the part up, except on the held module or on a
			// removed part.
			if ( CurrentlyWorkedOnPart && TopPart == CurrentlyWorkedOnPart.GetMyTopmostAssembledPart() ) return;
			if (p.mStatus == StatusOfPart.Removed) {
				return;
			}
			TryPick(p, null);
		}

		/// <summary>
		/// In exploded mode this only runs onComplete; otherwise the picker coroutine runs on the
		/// part's transform and then picks the part up.
		/// </summary>
		void TryPick(Part p, System.Action onComplete) {
			if (EXPLOADED) {
				PickUp(p, onComplete);
				return;
            }
			StartCoroutine(picker.PickingRoutine(p.mMesh.transform, () => PickUp(p)));
		}

		/// <summary>
		/// A part can be assembled only when it lies on the table or is held, reports
		/// CanBeDisassembled, has all its InsertFirst parts inserted and is not the root.
		/// </summary>
		public bool TryAssemble(Part p) {
			if ( ( p.mStatus == StatusOfPart.OnTable || p.mStatus == StatusOfPart.InInteraction ) ) {
				if ( p.CanBeDisassembled && p.IsInsertFirstAllInserted ) {
					return !p.IsRootPart;
				} 
			}
			return false;
		}

		/// <summary>
		/// Works on the topmost assembled part above p's parent. It assembles at once when that
		/// module is held, p can be fitted on the table or access is off; otherwise a held p is
		/// parked at locatorForTempHold and the module is picked up, with assembly on arrival.
		/// </summary>
		void ProcessAssembly(Part p) {
			var top = p.ParentPart.GetMyTopmostAssembledPart();

			if (top.mStatus == StatusOfPart.InInteraction || p.CanDisassembleOnTable || !Settings.REQUIRE_PART_ACCESS) {
				AssemblePart(p);
				return;
			}
			if (CurrentlyWorkedOnPart == p && !p.CanDisassembleOnTable)
            {
				CurrentlyWorkedOnPart = null;
				p.Move(locatorForTempHold, transitionTime, transitionEase, StatusOfPart.InInteraction);
			}
			PickUp(top, () => AssemblePart(p));
		}

        public void PartGrabbed(Part p) {
        }
		#endregion
		#region Remove
		/// <summary>
		/// Always removes the part and returns true.
		/// </summary>
		public bool TryRemovePart(Part p) {
			Debug.Log($"Try remove part: {p}");
			
			RemovePart(p);
			return true;
		}

		/// <summary>
		/// The part shrinks to zero and grows back, and only then is it stored and the finished
		/// event fired.
		/// </summary>
		public void RemovePart(Part p) {
			LeanTweenExt.LeanScale(p.mMesh.transform, Vector3.zero, TimeRemove).setEase(RemoveTween).setOnComplete(() => {
				LeanTweenExt.LeanScale(p.mMesh.transform, Vector3.one, TimeRemove).setEase(PopBackTween).setOnComplete(() => { 
					RemovePartImmediate(p);
					ManageEvents.PartActionFinished?.Invoke(p);
				});
			});
		}

		/// <summary>
		/// Stores the part in the inventory, marks it Removed with a Removed fault, marks the
		/// not-needed fault as fixed, gives it the removed material and has the gun swap its
		/// template.
		/// </summary>
		public void RemovePartImmediate(Part p) {
			Inventory.STORE(p);
			p.mStatus = StatusOfPart.Removed;
			p.mInfo.AddFault(ExtraProperty.Removed);
			p.mInfo.SetFaultFixed(ExtraProperty.NotNeededInConfiguration);
			p.mMesh.mRenderer.material = MatRemoved;

			p.mGun.ReplacePartTemplate(p);
		}

		/// <summary>
		/// Lays out a part that is already removed when the gun arrives; unlike RemovePartImmediate
		/// it does not touch the inventory.
		/// </summary>
		public void SetPartAsRemovedOnTable(Part p) {
			p.PutOnTableImmediate();
			p.mStatus = StatusOfPart.Removed;
			p.mInfo.AddFault(ExtraProperty.Removed);
			p.mMesh.mRenderer.material = MatRemoved;

			p.mBoss = this;
		}
		#endregion
		#region Replacing
		/// <summary>
		/// Finds the gun's part with the same template. A broken part is stored and replaced; a
		/// removed part is refilled; any other part, or no match, leaves the gun unchanged.
		/// </summary>
		public void TryReplacePart(InfoOnPart i) {
			Debug.Log($"Trying to replace part: {i} on Assembly Table.");
			var oldPart = GetPartByTemplate(i.mTemplate);
			if ( oldPart ) {
				if ( oldPart.IsBroken ) {
					Inventory.STORE(oldPart);
					PutPartImmediate(oldPart, i);
				} else if ( oldPart.mStatus == StatusOfPart.Removed ) {
					PutPartImmediate(oldPart, i);
				}
			}
		}

		/// <summary>
		/// Logs an error and stops when the template belongs to no part of this gun. After the
		/// tween only a part that is not broken goes to the inventory, then the new info is applied
		/// and the part is set as not oiled.
		/// </summary>
		void ReplacePart(InfoOnPart i) {
			Debug.Log($"Replace part with: {i}");
			Part p = GetPartByTemplate(i.mTemplate);
			if ( p == null ) {
				Debug.LogError($"Trying to replace with part: {i} but its not from: {CurrentlyWorkedOnGun}");
				return;
			}
			
			LeanTweenExt.LeanScale(p.mMesh.transform, Vector3.zero, TimeRemove).setEase(RemoveTween).setOnComplete(() => {
				LeanTweenExt.LeanScale(p.mMesh.transform, Vector3.one, TimeRemove).setEase(PopBackTween).setOnComplete(() => {
					if ( !p.IsBroken ) {
						Inventory.STORE(p);
					}
					PutPartImmediate(p, i);
					p.SetNotOiled();
					ManageEvents.PartActionFinished?.Invoke(p);
				});
			});
		}

		/// <summary>
		/// Fills the empty slot of a removed part after the same tween, and sets it as not oiled.
		/// </summary>
		void PutPart(InfoOnPart i) {
			Debug.Log($"Put part: {i}");
			Part p = GetPartByTemplate(i.mTemplate);
			if ( p == null ) {
				Debug.LogError($"Trying to put part: {i} but its not from: {CurrentlyWorkedOnGun}");
				return;
			}

			LeanTweenExt.LeanScale(p.mMesh.transform, Vector3.zero, TimeRemove).setEase(RemoveTween).setOnComplete(() => {
				LeanTweenExt.LeanScale(p.mMesh.transform, Vector3.one, TimeRemove).setEase(PopBackTween).setOnComplete(() => {
					
					PutPartImmediate(p, i);
					p.SetNotOiled();
					ManageEvents.PartActionFinished?.Invoke(p);
				});
			});
		}

		/// <summary>
		/// Marks the part OnTable, applies the info, takes that info out of the inventory and
		/// returns any held part to the table.
		/// </summary>
		void PutPartImmediate(Part p, InfoOnPart i) {
			p.mStatus = StatusOfPart.OnTable;
			p.SetToInfo(i);
			Inventory.TAKE_PART_OUT(i);
			PutPartBackOnTable();
		}
		#endregion
		#region Assemble and Disassemble
		/// <summary>
		/// A held part dropped into a bucket stops being held.
		/// </summary>
		public void OnPutIntoBucket(Part p, BucketOfParts b) {
			if ( p == CurrentlyWorkedOnPart ) {
				CurrentlyWorkedOnPart = null;
			}
		}

		/// <summary>
		/// Releases the held part unless it is the gun's root.
		/// </summary>
		public void RemoveCurrentWorkedOnPart() {
			if ( CurrentlyWorkedOnPart != null && !CurrentlyWorkedOnPart.IsRootPart ) {
				CurrentlyWorkedOnPart = null;
			}
		}

		/// <summary>
		/// Releases p if held. When the assembly finishes, the events fire, every focus is dropped
		/// and p goes to the front of the undo list; the other callback returns any held part to
		/// the table.
		/// </summary>
		void AssemblePart(Part p) {
			if (CurrentlyWorkedOnPart && CurrentlyWorkedOnPart == p) CurrentlyWorkedOnPart = null;

			p.Assemble(transitionTime, transitionEase,
				() => {
					ManageEvents.PartAssembledEvent.Invoke(p);

					ManageEvents.PartActionFinished?.Invoke(p);

					minorsFocusedForPart = null;
					manualFocusOnPart = null;
					isFocusOnPart = false;
					Debug.Log($"$$$ Break manual focus");
					undoParts.Insert(0, p);
				},
				() => PutPartBackOnTable()
			);
		}
		 
		/// <summary>
		/// Focus and the camera target are cleared before the move; the appended completion drops
		/// focus again and records p for undo.
		/// </summary>
		void DisassemblePart(Part p, System.Action onComplete = null) {
			minorsFocusedForPart = null;
			manualFocusOnPart = null;

			//Reset focus
			mPanableCamera.ClearTarget();

			onComplete += () => {
				minorsFocusedForPart = null;
				manualFocusOnPart = null;
				isFocusOnPart = false;
				undoParts.Insert(0, p);
				ClearManualFocus(false);
			};

			p.Disassemble(transitionTime, transitionEase,
				() => {
					ManageEvents.PartDissassembledEvent.Invoke(p);

					// Pushes the click stamp extraClickDelayOnMinors past now and swallows the
					// next click, so the hold that caused this does not also act on the part
					// beneath.
					timeLastClick = Time.timeSinceLevelLoad + extraClickDelayOnMinors;
					blockOneClick = true;

					// When the last sub-part comes off the held part, or off p's top unassembled
					// part (p itself when there is none), the held part returns to the table.
					if (CurrentlyWorkedOnPart) {
						if (CurrentlyWorkedOnPart.IsLastSubPartRemoved(p)) {
							PutPartBackOnTable();
						}
					}
					else {
						Part top = p.TopNotAssembledPart();
						if (top == null) {
							top = p;
						}
						if (top != null && top.IsLastSubPartRemoved(p)) {
							PutPartBackOnTable();
						}
					}
					
					ClearManualFocus(false);
				},
				onComplete,
				() => PutPartBackOnTable()
			);
		}
		
		#endregion
		#region Focus
		/// <summary>
		/// Sends a camera focus at the part's own zoom and makes the part the only target-group
		/// member. With setCamera it also becomes the manual focus, replacing any minors focus, and
		/// the pan camera targets it at basePartZoom.
		/// </summary>
		public void SetFocusTargets(Part p, bool setCamera = false) {
			
			ManageEvents.CameraFocusEvent.Invoke(p.mMesh.transform, p.GetZoom, -1);
			Debug.Log($"Set focus: {p}. Set: {setCamera}.");
			CTargetGroup.m_Targets = new Cinemachine.CinemachineTargetGroup.Target[]
				{ };
			CTargetGroup.AddMember(p.mMesh.transform, 1, p.mMesh.mRenderer.bounds.extents.magnitude * DEV_NewZoomFactor);

			if (setCamera) {
				manualFocusOnPart = p;
				minorsFocusedForPart = null;
				isFocusOnPart = false;

				if (p) mPanableCamera.OnTargetSet(p.mMesh.transform);
				mPanableCamera.SetZoom(basePartZoom, true);
			}
		}

		/// <summary>
		/// Expects a non-empty list, since the first entry is read directly. Each part joins with
		/// weight 1, then the first one is raised to 2 so the framing leans toward it.
		/// </summary>
		public void SetFocusTargets(List<Part> parts) {
			ManageEvents.CameraFocusEvent.Invoke(parts[0].mMesh.transform, -1f, -1f);

			CTargetGroup.m_Targets = new CinemachineTargetGroup.Target[0];
			foreach (Part p in parts) {
                CTargetGroup.AddMember(p.mMesh.transform, 1, p.mMesh.mRenderer.bounds.extents.magnitude * DEV_NewZoomFactor);
			}
			CTargetGroup.m_Targets[0].weight = 2;
			Debug.Log($"Set focus: {parts.ToStringElements()}.");
			mPanableCamera.OnTargetSet();
		}

		/// <summary>
		/// Minor elements join with a fixed radius of 0.1 instead of a bounds-based one.
		/// </summary>
		public void SetFocusTargets(List<MinorElement> elements) {
			CTargetGroup.m_Targets = new CinemachineTargetGroup.Target[0];
			foreach (MinorElement p in elements) {
				CTargetGroup.AddMember(p.transform, 1, 0.1f);
			}
			Debug.Log($"Set focus: {elements.ToStringElements()}.");
			mPanableCamera.OnTargetSet();
		}

		/// <summary>
		/// Frames the rag and the gun's root together and sets the pan camera zoom to 0.
		/// </summary>
		public void SetFocusOilRag() {
			CTargetGroup.m_Targets = new CinemachineTargetGroup.Target[0];
			CTargetGroup.AddMember(mRag.transform, 1, 0.2f);
			CTargetGroup.AddMember(CurrentlyWorkedOnGun.mRootPart.mMesh.transform, 1, 0.5f);
			Debug.Log($"Set focus on oil rag.");
			mPanableCamera.SetZoom(0, true);
		}

		/// <summary>
		/// Empties the target group, reframes the held part if there is one and clears the pan
		/// camera, and its orbit value too unless told otherwise.
		/// </summary>
		public void ClearManualFocus(bool clearOrbitValue = true) {
			Debug.Log($"Clear manual focus, was: {manualFocusOnPart}.");
			if (manualFocusOnPart != null) {
				manualFocusOnPart = null;
			}

			CTargetGroup.m_Targets = new Cinemachine.CinemachineTargetGroup.Target[] { };
			if (CurrentlyWorkedOnPart) SetFocusTargets(CurrentlyWorkedOnPart);
			mPanableCamera.Clear();
			if (clearOrbitValue) mPanableCamera.ClearOrbitValue();
		}

		/// <summary>
		/// Frames every assembled part in the module.
		/// </summary>
		void FocusOnModule(Part topPart, float time, bool changeZoom = true) {
			Debug.Log($"_+_+_+_+_+Focus on mod: {topPart}.");
			SetFocusTargets(topPart.AssembledModuleParts());
		}

		/// <summary>
		/// Ignored when p is already the minors focus. Otherwise p becomes both the minors and the
		/// manual focus, HoldFocus moves to its focus point, its minor elements become the targets
		/// and the zoom comes from the part's minors FoV.
		/// </summary>
		public void FocusMinors(Part p) {
			if (minorsFocusedForPart == p) {
				return;
			}

			minorsFocusedForPart = p;
			manualFocusOnPart = p;
			HoldFocus.position = p.GetFocusPt;
			isFocusOnPart = true;
			var zoom = p.GetZoomForMinors;

			ManageEvents.CameraFocusEvent.Invoke(HoldFocus, zoom, 0);
			SetFocusTargets(p.mMinorElements);
			mPanableCamera.OnTargetSet(HoldFocus);
			mPanableCamera.SetZoomFromFoV(zoom);
		}
		#endregion

		/// <summary>
		/// Exploded-mode setting listener; turning it on also pushes the exploded navigation hints.
		/// </summary>
		void OnExploadedEnabled(bool b) {
			SetExploadedMode(b);

			if (b) RequestNavigationExploaded();
		}

		/// <summary>
		/// Every part not in a sequence that lies on the table or is moving has its tweens
		/// cancelled, its transitions unblocked and is sent back to its table spot in 0.1 s, or at
		/// once with immediate; a minors focus on such a part is dropped. Turning the mode on also
		/// puts the held part down.
		/// </summary>
		void SetExploadedMode(bool b, bool immediate = false) {
			Debug.Log($"Assembly Table: Set Exploaded Mode = {b}, phase = {Quest.CURRENT_PHASE}.");
			if ( CurrentlyWorkedOnGun ) {
				foreach ( var p in CurrentlyWorkedOnGun.Configuration ) {
					if ( !p.IsInSequence && ( p.mStatus == StatusOfPart.OnTable || p.mStatus == StatusOfPart.InTransit ) ) {
						if ( p == minorsFocusedForPart ) minorsFocusedForPart = null;
						LeanTween.cancel(p.mMesh.gameObject);
						Player.UNBLOCK_TRANSITIONS(p);
						if (immediate) {
							p.PutOnTableImmediate();
						} else {
							p.Move(p.locatorDisassembled, 0.1f, transitionEase, StatusOfPart.OnTable);
						}
					}
				}
				if ( b && CurrentlyWorkedOnPart ) {
					PutDown((System.Action)null);
				}
			}
		}

		/// <summary>
		/// Returns the first configured part with that template, or null when no gun is on the
		/// table or nothing matches.
		/// </summary>
		Part GetPartByTemplate(Template t) {
			if ( CurrentlyWorkedOnGun == null ) return null;
			foreach ( var p in CurrentlyWorkedOnGun.Configuration ) {
				if ( p.mTemplate == t ) return p;
			}
			return null;
		}

		/// <summary>
		/// Returns the gun's put-down zoom, or PutDownMinZoom (25) when no gun is on the table.
		/// </summary>
		float PutDownZoom() {
			if ( CurrentlyWorkedOnGun ) {
				return CurrentlyWorkedOnGun.mTemplate.GunAnimationData.PutDownZoom;
			}
			return PutDownMinZoom;
		}

		/// <summary>
		/// A negative minZoom, as in the default -1000, is replaced by 60 in Maintenance, by the
		/// gun's put-down zoom otherwise, or by InitialZoom without a gun.
		/// </summary>
		public override void Focus(float minZoom = -1000, float time = 0.1f) {
			if ( minZoom < 0 ) {
				if ( CurrentlyWorkedOnGun ) {
					if ( Quest.CURRENT_PHASE == Phase.Maintenance) {
						minZoom = 60;
					} else {
						minZoom = CurrentlyWorkedOnGun.mTemplate.GunAnimationData.PutDownZoom;
					}
				} else {
					minZoom = InitialZoom;
				}
			}
		}

		/// <summary>
		/// With no gun the list is empty. Autozoom is always offered; exploded mode in Assembly and
		/// Disassembly; optional complete disassembly plus its label in Disassembly when the quest
		/// does not require it; the part-access toggle only with exploded mode off, in those two
		/// phases.
		/// </summary>
		protected override List<WorkspaceSettings> GetWorkspaceSettings() {
			var settings = new List<WorkspaceSettings>();
			if (CurrentlyWorkedOnGun) {
				settings.Add(WorkspaceSettings.GET_TOGGLE(Settings.CAMERA_AUTOZOOM_, "Workspace/OPTION_CAM_AUTOZOOM"));
				if (Quest.CURRENT_PHASE == Phase.Disassembly || Quest.CURRENT_PHASE == Phase.Assembly) {
					settings.Add(WorkspaceSettings.GET_TOGGLE(Settings.IS_EXPLOADED_MODE_ENABLED_, "Workspace/OPTION_EXPLOADED_MODE"));
				}
				if (!CurrentlyWorkedOnGun.mQuest.requiresCompleteDisassembly && Quest.CURRENT_PHASE == Phase.Disassembly) {
					settings.Add(WorkspaceSettings.GET_TOGGLE(SetOptionalCompleteDisassembly, false, "Workspace/OPTION_COMPLETE_DISASSEMBLY"));
					settings.Add(WorkspaceSettings.GET_LABEL("Workspace/OPTION_COMPLETE_DIS_LABEL"));
				}
				if (!Settings.IS_EXPLOADED_MODE_ENABLED) {
					if (Quest.CURRENT_PHASE == Phase.Disassembly || Quest.CURRENT_PHASE == Phase.Assembly) {
						settings.Add(WorkspaceSettings.GET_TOGGLE(Settings.REQUIRE_PART_ACCESS_, "Workspace/OPTION_TABLE_BLOCKS"));
					}
				}
			}
			return settings;
		}

		/// <summary>
		/// Settings-toggle callback: applies the choice to the gun and rebuilds the list for the
		/// current phase.
		/// </summary>
		public void SetOptionalCompleteDisassembly(bool b) {
			if (CurrentlyWorkedOnGun) {
				CurrentlyWorkedOnGun.SetOptionalCompleteDisassembly(b);
				ShowPartsList(Quest.CURRENT_PHASE);
			}
		}


		//Navigation

		protected override NavigationRequest NavigationOnPlayerEntered() {
			// The entry hints stay alive while the player is at this table.
			var n = base.NavigationOnPlayerEntered();

			n.KeepAlive = () => Player.CURRENT_WORKSPACE == this;

			return n;
		}

		/// <summary>
		/// Pushes the phase hints at priority 2100.
		/// </summary>
		void RequestNavigationForPhase() {
			var n = PhaseNavigation();
			n.Priority = 2100;
			ManageEvents.RequestNavigation.Invoke(n);
		}

		/// <summary>
		/// The keep-alive holds the phase captured now, so a phase change ends this request. Phases
		/// without a case keep NONE, so, for example, during Inspection the request ends at once
		/// unless the phase turns NONE.
		/// </summary>
		NavigationRequest PhaseNavigation() {
			var n = NavigationOnPlayerEntered();
			Phase phase = Phase.NONE;
			switch (Quest.CURRENT_PHASE) {
				case Phase.Assembly: {
					phase = Phase.Assembly;
					n.KeyDescriptions.Add(KeyDisplayData.HINT, KeyDisplayData.ZOOM, KeyDisplayData.PAN, KeyDisplayData.INTERACT_HOLD);
				} break;
				case Phase.Disassembly: {
					phase = Phase.Disassembly;
					n.KeyDescriptions.Add(KeyDisplayData.HINT, KeyDisplayData.ZOOM, KeyDisplayData.PAN, KeyDisplayData.INTERACT_HOLD);
				} break;
				case Phase.Maintenance: {
					n.KeyDescriptions.Add(KeyDisplayData.ZOOM, KeyDisplayData.PAN, KeyDisplayData.INTERACT_HOLD);
					phase = Phase.Maintenance;
				} break;
				case Phase.Procurement: {
					phase = Phase.Procurement;
					n.KeyDescriptions.Add(KeyDisplayData.ZOOM, KeyDisplayData.PAN, KeyDisplayData.INTERACT_HOLD);
				} break;
				case Phase.DumpToConfig: {
					phase = Phase.DumpToConfig;
					n.KeyDescriptions.Add(KeyDisplayData.ZOOM, KeyDisplayData.PAN, KeyDisplayData.INTERACT_HOLD);
				} break;
				case Phase.AssemblyComplete: {
				} break;
			}
			n.KeepAlive = () => Player.CURRENT_WORKSPACE == this && Quest.CURRENT_PHASE == phase;

			n.Priority = 2100;
			return n;
		}

		/// <summary>
		/// Starts from the phase hints, swaps the first key (HINT in Assembly and Disassembly, ZOOM
		/// in other listed phases) for put-down, adds both manipulate keys and stays alive while a
		/// part is held.
		/// </summary>
		void RequestNavigationPartPicked() {
			var n = PhaseNavigation();
			n.KeepAlive = () => CurrentlyWorkedOnPart;
			n.Priority = 2200;
			if (n.KeyDescriptions.Count > 0) n.KeyDescriptions.RemoveAt(0);
			n.KeyDescriptions.Insert(0, KeyDisplayData.PUT_DOWN);
			n.KeyDescriptions.Add(KeyDisplayData.MANIPULATE_HOR);
			n.KeyDescriptions.Add(KeyDisplayData.MANIPULATE_VERT);

			ManageEvents.RequestNavigation.Invoke(n);
		}

		/// <summary>
		/// Stays alive while exploded mode holds and the player is at this table, and lists the
		/// keys for moving around the spread-out parts.
		/// </summary>
		void RequestNavigationExploaded() {
			var n = new NavigationRequest();
			n.KeepAlive = () => EXPLOADED && Player.CURRENT_WORKSPACE == this;
			n.Priority = 2300;
			n.KeyDescriptions.Add(KeyDisplayData.HINT);
			n.KeyDescriptions.Add(KeyDisplayData.ZOOM);
			n.KeyDescriptions.Add(KeyDisplayData.MANIPULATE_VERT);
			n.KeyDescriptions.Add(KeyDisplayData.MANIPULATE_HOR);
			n.KeyDescriptions.Add(KeyDisplayData.LOOK_AROUND);
			n.KeyDescriptions.Add(KeyDisplayData.ORBIT);
			n.KeyDescriptions.Add(KeyDisplayData.INTERACT_HOLD);

			ManageEvents.RequestNavigation.Invoke(n);
		}
	}
}
