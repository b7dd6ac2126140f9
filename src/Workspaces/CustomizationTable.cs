/*
 * Runs the table where attachments are mounted on or removed from a gun to meet the current quest.
 * Entering builds the quest's customization tasks, keyed by port template in currentTasks, and
 * shows them; each attachment-mounted event crosses out a matching task or adds a new one, and
 * when none remain the list is rebuilt from the quest. The gun is picked up on Init, on arrival
 * and on a full press while it lies on the table. FinishWork sets isFinished so OnLeaveAction
 * returns an owned gun or passes a finished one on; LeaveTable clears it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Controllers;
using BlendTools;
using FMODUnity;
using Helpers;
using UnityEngine;
using UnityEngine.Events;
using UserInterface;

namespace Workspaces
{
	public class CustomizationTable : GunworkWorkspace, IPartBoss
	{
		/// <summary>
		/// Set by the first instance whose Awake gets past the locator check.
		/// </summary>
		public static CustomizationTable INSTANCE;
		
		/// <summary>
		/// Gathered in Awake from every child of the parent, inactive ones included.
		/// </summary>
		public List<PresentOwnedAttachment> AttachemntsOnTableLocators;
		public ManipulateObject manipulateObj;
		/// <summary>
		/// While true, both the leave and finish buttons do nothing.
		/// </summary>
		public bool AttachmentIsMoving;

		/// <summary>
		/// Set only by FinishWork and read by OnLeaveAction; LeaveTable resets it.
		/// </summary>
		private bool isFinished = false;

		protected override void Awake()
		{
			base.Awake();
			
			// Without a locator the component disables itself and skips all subscriptions, which
			// OnDestroy mirrors.
			if (InteractionLocator == null)
			{
				Debug.LogError(this + " doesn't have dependencies!");
				enabled = false;
				return;
			}

			if (INSTANCE == null)
			{
				INSTANCE = this;
			}
			
			PlayerEnteredEvent.AddListener(ShowCustomizationWindow);
			ManageEvents.OnAttachmentMounted.AddListener(UpdateCustomization);
			ManageEvents.LastTaskCrossed.AddListener(LastTaskCrossed);
			AttachemntsOnTableLocators = transform.parent.GetComponentsInChildren<PresentOwnedAttachment>(true).ToList();
			manipulateObj = InteractionLocator.GetComponent<ManipulateObject>();
		}

		private void OnDestroy()
		{
			// Awake returned before subscribing when there was no interaction locator.
			if (InteractionLocator == null)
			{
				return;
			}

			ManageEvents.OnAttachmentMounted.RemoveListener(UpdateCustomization);
			ManageEvents.LastTaskCrossed.RemoveListener(LastTaskCrossed);
		}

		private void ShowCustomizationWindow()
		{
			GunManager.INSTANCE.UpdateWorkspace(this);

			Quest quest = Quest.CURRENT_QUEST;
			if (quest != null)
			{
				Action onAction = null;
				// Replaces the task with a take-gun hint once the phase notice is done.
				Action onNotificationCompleted = () =>
				{
					ManageEvents.OverrideQuestTask.Invoke(
						new QuestTaskDisplayData(new LocalizeConfig("GAME_UI/L_TASK_FINISH_JOB_TAKE_GUN")));
				};

				QuestTaskDisplayData questTaskData = CustomizationQuestTask(quest);
				List<TaskDisplayData> tasks = CustomizationTasks(quest);
				// Only a non-empty task list gets a completion action: the phase notice, followed
				// by enabling the finish button.
				if (tasks != null && tasks.Count > 0)
				{
					onAction += () =>
					{
						ManageEvents.ShowQuestNotification.Invoke(onNotificationCompleted,
							"PhaseData/PHASE_COMPLETED_CUSTOMIZATION", true);
					};
					onAction += () => { ManageEvents.EnableFinishWorkButton.Invoke(true); };
				}

				ManageEvents.ShowCustomizationWindows.Invoke(this, questTaskData, tasks, onAction);
				// The first argument is true for an owned gun or a gun already customized, since
				// && binds tighter than ||.
				ManageEvents.SetWorkspaceButtons.Invoke(Quest.CURRENT_QUEST.IsOwnedGun ||
				                                        CurrentlyWorkedOnGun && CurrentlyWorkedOnGun.mQuest.IsGunCustomized, LeaveTable, FinishWork);
			}
		}

		private void LeaveTable()
		{
			if (AttachmentIsMoving)
			{
				return;
			}

			// Leaving this way means OnLeaveAction never hands the gun on.
			isFinished = false;

			// A gun still held in interaction is first moved back onto the table, and Leave runs
			// from the move's completion.
			if (CurrentlyWorkedOnGun && CurrentlyWorkedOnGun.mRootPart.mStatus == StatusOfPart.InInteraction)
			{
				PutDown(() => Leave());
			}
			else
			{
				Leave();
			}
		}

		private void FinishWork()
		{
			if (AttachmentIsMoving)
			{
				return;
			}
			
			// An unowned gun must be customized before finishing; otherwise an information window
			// is shown and the player stays.
			if(!Quest.CURRENT_QUEST.IsOwnedGun && CurrentlyWorkedOnGun && !CurrentlyWorkedOnGun.mQuest.IsGunCustomized)
			{
				ManageEvents.ShowInformationWindowEvent.Invoke(new LocalizeConfig("GAME_UI/L_WORK_NOT_FINISHED"), null);
				return;
			}

			isFinished = true;
			Leave();
		}

		private void UpdateCustomization(Attachment attachment)
		{
			// Owned guns have no tracked tasks, so mount events are ignored.
			if (Quest.CURRENT_QUEST.IsOwnedGun)
			{
				return;
			}

			List<AtTemplate> neededAttachments = new List<AtTemplate>();
			// A null attachment changes nothing.
			if (attachment != null)
			{
				// A tracked template is crossed out and then removed; UpdateTasks runs as the
				// cross-out callback.
				if (currentTasks.ContainsKey(attachment.PortTemplate))
				{
					ManageEvents.CrossOutTask.Invoke(currentTasks[attachment.PortTemplate], UpdateTasks);
					currentTasks.Remove(attachment.PortTemplate);
				}
				else
				{
					// An untracked template adds a task only when nothing needs buying: mount if
					// the quest requires that port's attachment, otherwise unmount.
					if (!Quest.CURRENT_QUEST.NeedToBuyAttachments(ref neededAttachments))
					{
						TaskDisplayData taskData = new TaskDisplayData(
							Quest.CURRENT_QUEST.IsAttachmentRequired(attachment.PortTemplate)
								? "Workspace/L_CUSTOMIZATION_MOUNT_ATTACHMENT"
								: "Workspace/L_CUSTOMIZATION_UNMOUNT_ATTACHMENT",
							GetAttachmentParams(Attachment.GET_PREFAB(attachment.PortTemplate)));
						currentTasks.Add(attachment.PortTemplate, taskData);
						ManageEvents.AddQuestTask.Invoke(taskData);
					}
				}
			}
		}

		private void UpdateTasks()
		{
			// Once every tracked task is gone the window is rebuilt from the quest, which also
			// refills currentTasks.
			if (currentTasks.Count == 0)
			{
				ManageEvents.OverrideQuestTasksWindow.Invoke(CustomizationQuestTask(Quest.CURRENT_QUEST), CustomizationTasks(Quest.CURRENT_QUEST));
			}
		}

		private QuestTaskDisplayData CustomizationQuestTask(Quest quest)
		{
			// Returns null when an unowned gun needs nothing installed, removed or bought.
			if (quest.IsOwnedGun)
			{
				return new QuestTaskDisplayData(new LocalizeConfig("PhaseData/PHASE_QUEST_CUSTOMIZE"), new LocalizeConfig("PhaseData/PHASE_QUEST_CUSTOMIZE_DESCRIPTION"));
			}

			List<AtTemplate> neededAttachments = new List<AtTemplate>();
			// The || short-circuits, so removal is only checked when nothing needs installing.
			if (quest.AreAttachmentsToInstal(ref neededAttachments) || quest.AttachmentsNeedToBeRemoved(ref neededAttachments))
			{
				return new QuestTaskDisplayData(new LocalizeConfig("PhaseData/PHASE_QUEST_CUSTOMIZE"), new LocalizeConfig("PhaseData/PHASE_QUEST_CUSTOMIZE_DESCRIPTION"));
			}
			else if (quest.NeedToBuyAttachments(ref neededAttachments))
			{
				return new QuestTaskDisplayData(new LocalizeConfig("PhaseData/PHASE_QUEST_CUSTOMIZE_BUY_ATTACHMENT"), new LocalizeConfig("PhaseData/PHASE_QUEST_CUSTOMIZE_BUY_ATTACHMENT_DESCRIPTION"));
			}

			return null;
		}

		private List<TaskDisplayData> CustomizationTasks(Quest quest)
		{
			// Tracking is cleared before anything else, so an owned gun leaves it empty and gets
			// null.
			currentTasks.Clear();

			if (quest.IsOwnedGun)
			{
				return null;
			}

			List<TaskDisplayData> customizationTasks = new List<TaskDisplayData>();
			List<AtTemplate> neededAttachments = new List<AtTemplate>();

			// Removal tasks come first, then mount tasks; each template becomes a key, and
			// Dictionary.Add throws if the same template is added twice.
			if (quest.AttachmentsNeedToBeRemoved(ref neededAttachments))
			{
				for (int i = 0; i < neededAttachments.Count; i++)
				{
					TaskDisplayData taskData = new TaskDisplayData("Workspace/L_CUSTOMIZATION_UNMOUNT_ATTACHMENT", GetAttachmentParams(Attachment.GET_PREFAB(neededAttachments[i])));
					customizationTasks.Add(taskData);
					currentTasks.Add(neededAttachments[i], taskData);
				}
			}

			if (quest.AreAttachmentsToInstal(ref neededAttachments))
			{
				for (int i = 0; i < neededAttachments.Count; i++)
				{
					TaskDisplayData taskData = new TaskDisplayData("Workspace/L_CUSTOMIZATION_MOUNT_ATTACHMENT", GetAttachmentParams(Attachment.GET_PREFAB(neededAttachments[i])));
					customizationTasks.Add(taskData);
					currentTasks.Add(neededAttachments[i], taskData);
				}
			}

			// Purchase tasks appear only when nothing is to be mounted or removed, and use the
			// attachment's name key with no parameters.
			if (customizationTasks.Count == 0 && quest.NeedToBuyAttachments(ref neededAttachments))
			{
				for (int i = 0; i < neededAttachments.Count; i++)
				{
					TaskDisplayData taskData = new TaskDisplayData(Attachment.GET_PREFAB(neededAttachments[i]).attachmentNameLocKey);
					customizationTasks.Add(taskData);
					currentTasks.Add(neededAttachments[i], taskData);
				}
			}

			return customizationTasks;
		}
		
		/// <summary>
		/// Maps each port template to the task shown for it; refilled by CustomizationTasks and
		/// shrunk as tasks are crossed out.
		/// </summary>
		private Dictionary<AtTemplate, TaskDisplayData> currentTasks = new Dictionary<AtTemplate, TaskDisplayData>();

		/// <summary>
		/// Passes the attachment's name to the task text under the key ATTACHMENT.
		/// </summary>
		private Dictionary<string, object> GetAttachmentParams(Attachment attachment)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters.Add("ATTACHMENT", attachment.attachmentName);
			return parameters;
		}

		public override bool WorkFinished()
		{
			return Quest.CURRENT_QUEST.IsAttachmentComplete;
		}

		public override bool OnNothingPresented()
		{
			// Enters only with a gun on the table and picks it up only in the Customization phase;
			// returns false in every case.
			if (CurrentlyWorkedOnGun)
			{
				if (Enter())
				{
					if (CurrentlyWorkedOnGun.mQuest.CurrentPhase == Phase.Customization)
					{
						PickUp();
					}
				}
			}

			return false;
		}

		private void LastTaskCrossed()
		{
			// Marks the gun fully customized when exactly one task is still tracked and the quest
			// confirms customization is complete.
			if (currentTasks.Count == 1 && Quest.CURRENT_QUEST.IsCustomizationCompleted())
			{
				Quest.CURRENT_QUEST.GunFullyCustomized();
			}
		}

		/// <summary>
		/// Tells the quest customization has started and picks the gun up straight away.
		/// </summary>
		public override void Init(Gun g)
		{
			base.Init(g);
			g.mQuest.GunCustomizationStarted();
			
			PickUp();
		}

		public void OnArrival()
		{
			PickUp();
		}

		public override bool OnUserCancel()
		{
			return false;
		}

		protected override void OnLeaveAction()
		{
			// Acts only after FinishWork: an owned gun goes back through the gun manager, any
			// other gun moves on only in the CustomizationComplete phase.
			if (isFinished && CurrentlyWorkedOnGun)
			{
				if (Quest.CURRENT_QUEST.IsOwnedGun)
				{
					GunManager.INSTANCE.TakeOwnedGunFromTable(CurrentlyWorkedOnGun);
				}
				else
				{
					if (Quest.CURRENT_PHASE == Phase.CustomizationComplete)
					{
						GunManager.INSTANCE.SetNextWorkspace(CurrentlyWorkedOnGun);
					}
				}
			}
		}

		#region INTERACTION

		public bool PartClicked(Part p, bool isActive)
		{
			return false;
		}

		/// <summary>
		/// Shows a hold-to-pick-up hint while the gun lies on the table and a grab-to-rotate hint
		/// otherwise; returns false either way.
		/// </summary>
		public bool PartScanned(Part p)
		{
			if (CurrentlyWorkedOnGun && CurrentlyWorkedOnGun.mRootPart.mStatus == StatusOfPart.OnTable)
			{
				ManageEvents.ShowCursorHints.Invoke(new List<KeyDisplayData>(){
					new KeyDisplayData(RedefinableID.Use, new LocalizeConfig("GAME_UI/L_CURSOR_HINT_HOLD_TO_PICKUP"))
				});
				return false;
			}

			ManageEvents.ShowCursorHints.Invoke(new List<KeyDisplayData>(){
				new KeyDisplayData(RedefinableID.Use, new LocalizeConfig("GAME_UI/L_CURSOR_HINT_GRAB_TO_ROTATE"))
			});
			return false;
		}

		public bool AcceptPress(Part p)
		{
			// Presses count only while the player is at this table and the gun lies on it.
			return Player.CURRENT_WORKSPACE == this &&
			       CurrentlyWorkedOnGun &&
			       CurrentlyWorkedOnGun.mRootPart.mStatus == StatusOfPart.OnTable;
		}

		public void PartPressed(Part p, float progress)
		{
			// Partial holds do nothing; the pick-up happens once progress reaches 1.
			if (progress < 1)
			{
				return;
			}

			PickUp();
		}

		public void PartGrabbed(Part p)
		{
		}

		protected override void PickUp()
		{
			// Plays the pick-up sound on the gun's root part with a PartSize parameter of 2.
			RuntimeManager.PlayOneShotAttached(AudioController.workshopSoundsDictionary[WorkshopSounds.pickUpPart], "PartSize", 2,
				CurrentlyWorkedOnGun.mRootPart.gameObject);

			// Set new on table holder position with bounds size
			Helpers.OriginToBounds originToBoundsHelper = InteractionLocator.GetComponent<Helpers.OriginToBounds>();
			if (originToBoundsHelper)
			{
				originToBoundsHelper.Child.localPosition = CurrentlyWorkedOnGun.mTemplate.GunAnimationData.OnTableOrigin;
			}

			base.PickUp();
		}

		private void PutDown(Action onComplete)
		{
			// The sound is appended to onComplete, so it plays after the caller's callback once
			// the move ends.
			onComplete += () => RuntimeManager.PlayOneShotAttached(AudioController.workshopSoundsDictionary[WorkshopSounds.putDownPart], "PartSize", 2, CurrentlyWorkedOnGun.mRootPart.gameObject);
			
			// Moves the root part to the placement locator and marks it OnTable on arrival.
			CurrentlyWorkedOnGun.mRootPart.Move(GunPlacementLocator, transitionTime, transitionEase, StatusOfPart.OnTable,
				onComplete);
		}

		#endregion

		protected override NavigationRequest NavigationOnPlayerEntered()
		{
			NavigationRequest request = base.NavigationOnPlayerEntered();
			// Manipulation keys are added only when the displayed phase is Customization.
			if (Quest.CURRENT_QUEST.PhaseToDisplay == Phase.Customization)
			{
				request.KeyDescriptions.Add(
					KeyDisplayData.INTERACT, 
					KeyDisplayData.MANIPULATE_HOR,
					KeyDisplayData.MANIPULATE_VERT);
			}

			return request;
		}
	}
}
