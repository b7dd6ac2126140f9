/*
 * Guides the player through getting the bluing area ready: a gas tank with gas, heating on, and
 * gloves, apron and face shield worn. StartPreparation shows a task list and passes the needed
 * clickables to the interaction lock event; each completion callback crosses out its task, and
 * putting the tank in place rebuilds the list. OxidationBath reads InPreparation and IsReady
 * before starting, and calls ResetPreparationState when the player leaves.
 */
using System.Collections.Generic;
using Controllers;
using UnityEngine;
using UnityEngine.Events;

namespace Workspaces
{
	public class OxidationPrep : MonoBehaviour
	{
		public Wearable Gloves;
		public Wearable Apron;
		public Wearable Faceshield;

		public Collider Area;

		public ReplaceableTank GasTank;
		public Item CarryTank;
		public MonoHighlightable CarryHighlight;
		[SerializeField] TankHeating tankHeating;
		[SerializeField] BluingDoors bluingDoors;

		List<Wearable> requiredWearables;

		UserInterface.TaskDisplayData taskReplaceGasTank;
		UserInterface.TaskDisplayData taskTurnOnHeating;
		UserInterface.TaskDisplayData taskPutGloves;
		UserInterface.TaskDisplayData taskPutMask;
		UserInterface.TaskDisplayData taskPutApron;

		protected void Awake()
		{
			if (!Area ||
			    !bluingDoors ||
			    !GasTank ||
			    !CarryTank ||
			    !CarryHighlight ||
			    !tankHeating ||
			    !Gloves ||
			    !Apron ||
			    !Faceshield)
			{
				Debug.LogError(string.Format("{0} doesn't have dependancies!", this));

				enabled = false;

				return;
			}

			// Shared by IsReady, TakeOffWearables and the interactivity loop in
			// SetPrepatarionTasks.
			requiredWearables = new List<Wearable>
			                    {
				                    Gloves,
				                    Apron,
				                    Faceshield
			                    };


			tankHeating.SetControlOnTrue(HeatingIsOn);

			// These callbacks read the task fields when they fire, so they see the objects created
			// later in Start.
			Gloves.SetOnPutOnAction(() => { ManageEvents.CrossOutTask.Invoke(taskPutGloves, null); });

			Apron.SetOnPutOnAction(() => { ManageEvents.CrossOutTask.Invoke(taskPutApron, null); });

			Faceshield.SetOnPutOnAction(() => { ManageEvents.CrossOutTask.Invoke(taskPutMask, null); });

			GasTank.SetOnPutOnAction(GasTankInPlace);
		}

		private void Start()
		{
			taskReplaceGasTank = new UserInterface.TaskDisplayData("Workspace/L_OXIDATION_PREPARE_REPLACE_GAS_TANK");
			taskTurnOnHeating = new UserInterface.TaskDisplayData("Workspace/L_OXIDATION_PREPARE_TURN_ON_HEATING");
			taskPutGloves = new UserInterface.TaskDisplayData("Workspace/L_OXIDATION_PREPARE_PUT_ON_GLOVES");
			taskPutMask = new UserInterface.TaskDisplayData("Workspace/L_OXIDATION_PREPARE_PUT_ON_FACE_SHIELD");
			taskPutApron = new UserInterface.TaskDisplayData("Workspace/L_OXIDATION_PREPARE_PUT_ON_APRON");
		}

		void Update()
		{
			// Cancel during preparation asks before aborting; outside preparation it is ignored
			// here.
			if (InputAxis.GET(RedefinableID.Cancel).Down && InPreparation)
			{
				LocalizeConfig question = new LocalizeConfig("Workspace/L_OXIDATION_PREPARATION_ABORT");
				ManageEvents.ShowConfirmWindowEvent.Invoke(question, AbortPreparation, null);
			}
		}

		/// <summary>
		/// Interaction is unlocked first, then the table is left and all preparation state is
		/// undone.
		/// </summary>
		void AbortPreparation()
		{
			ManageEvents.InteractionLockEvent.Invoke(null);

			LeavePreparation();
			ResetPreparationState();
		}

		public void ResetPreparationState()
		{
			TakeOffWearables();
			GasTank.CancelLockToTank();
			bluingDoors.UnlockDoors();
			tankHeating.DisableInPreparation(false);
			tankHeating.TurnOffHeating();
		}

		public bool InPreparation { get; private set; }

		public bool IsReady
		{
			get
			{
				for (int i = 0; i < requiredWearables.Count; i++)
				{
					if (!requiredWearables[i].IsWornByPlayer)
					{
						return false;
					}
				}

				// False while any required wearable is off; otherwise the heating value decides.
				return tankHeating.TankHeatingValue;
			}
		}

		/// <summary>
		/// Once gas is in place the task list is rebuilt from scratch, so the heating and wearable
		/// tasks appear.
		/// </summary>
		void GasTankInPlace()
		{
			tankHeating.EnableTank(true);

			if (InPreparation)
			{
				ManageEvents.CrossOutTask.Invoke(taskReplaceGasTank, null);
				SetPrepatarionTasks();
			}
		}

		void HeatingIsOn()
		{
			ManageEvents.CrossOutTask.Invoke(taskTurnOnHeating, null);
			ManageEvents.InteractionUnlockEvent.Invoke(tankHeating);
		}

		List<UserInterface.TaskDisplayData> prepareTasks = new List<UserInterface.TaskDisplayData>();
		List<IClickable> tasksToLock = new List<IClickable>();

		/// <summary>
		/// Only an exactly empty tank adds the replace task: a delivered tank is locked for
		/// carrying and the carried item is locked, otherwise the tank itself is. The call to
		/// SetPrepatarionTasks does nothing while gas is 0, so the list holds only that task until
		/// GasTankInPlace.
		/// </summary>
		public void StartPreparation(Workspace oxidationWorkspace)
		{
			InPreparation = true;
			prepareTasks.Clear();
			tasksToLock.Clear();

			tankHeating.DisableInPreparation(true);

			if (GasTank.mConsumer.Value == 0.0f)
			{
				AddPrepareTask(taskReplaceGasTank, prepareTasks);

				if (GasTank.isDelivered)
				{
					{
						GasTank.LockToTank();
						tasksToLock.Add(CarryTank);
					}
				}

				else
				{
					tasksToLock.Add(GasTank);
				}
			}

			ManageEvents.ShowQuestTaskWithSubTasksInWorkspaceWindow.Invoke(oxidationWorkspace,
				new UserInterface.QuestTaskDisplayData(new LocalizeConfig("Workspace/L_QUEST_PREPARE_OXIDATION"),
					null),
				prepareTasks, LeavePreparation);

			ManageEvents.InteractionLockEvent.Invoke(tasksToLock.ToArray());

			SetPrepatarionTasks();
		}

		/// <summary>
		/// Rebuilds both lists from current state: each missing condition adds its task and its
		/// clickable, so with heating on and only the apron off, one task and one clickable remain.
		/// </summary>
		void SetPrepatarionTasks()
		{
			if (GasTank.mConsumer.Value > 0.0f)
			{
				prepareTasks.Clear();
				tasksToLock.Clear();

				if (!tankHeating.IsHeatingOn)
				{
					AddPrepareTask(taskTurnOnHeating, prepareTasks);
					tasksToLock.Add(tankHeating);
				}

				if (!Gloves.IsWornByPlayer)
				{
					AddPrepareTask(taskPutGloves, prepareTasks);
					tasksToLock.Add(Gloves);
				}

				if (!Apron.IsWornByPlayer)
				{
					AddPrepareTask(taskPutApron, prepareTasks);
					tasksToLock.Add(Apron);
				}

				if (!Faceshield.IsWornByPlayer)
				{
					AddPrepareTask(taskPutMask, prepareTasks);
					tasksToLock.Add(Faceshield);
				}

				for (int i = 0; i < requiredWearables.Count; i++)
				{
					requiredWearables[i].SetInteractivity(true);
				}

				// Closing the doors registers a prompt that offers the same abort as Cancel.
				bluingDoors.CloseDoors(() =>
				{
					LocalizeConfig question = new LocalizeConfig("Workspace/L_OXIDATION_PREPARATION_ABORT");
					ManageEvents.ShowConfirmWindowEvent.Invoke(question, AbortPreparation, null);
				});

				ManageEvents.OverrideQuestTasksWindow.Invoke(new UserInterface.QuestTaskDisplayData(new LocalizeConfig("Workspace/L_QUEST_PREPARE_OXIDATION"),
					null), prepareTasks);

				ManageEvents.InteractionLockEvent.Invoke(tasksToLock.ToArray());
			}
		}

		void AddPrepareTask(UserInterface.TaskDisplayData task, List<UserInterface.TaskDisplayData> tasks)
		{
			task.Task.Uncross();
			tasks.Add(task);
		}

		/// <summary>
		/// Passed as the task window's completion callback and also used by abort; it clears
		/// InPreparation, letting the bath be used again.
		/// </summary>
		void LeavePreparation()
		{
			ManageEvents.OnUserLeftTable.Invoke(Quest.CURRENT_QUEST);

			InPreparation = false;
		}

		public void TakeOffWearables()
		{
			for (int i = 0; i < requiredWearables.Count; i++)
			{
				requiredWearables[i].TakeOff();
			}
		}
	}
}
