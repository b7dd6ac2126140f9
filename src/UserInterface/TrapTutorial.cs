/*
 * Runs the trap and skeet tutorial. Init subscribes to the finish event and starts a coroutine,
 * which puts the trap starter in tutorial mode, waits for a current quest and locks interaction to
 * the trap starter. Until the finish event arrives, each time the skeet game is not running it
 * re-locks interaction to the starter, waits for a game to start or the tutorial to finish, then
 * invokes the lock with null. TrapGameFinished stops that loop, sets the progression sublevel to 2
 * and sets the current gun's shooting points to its required points.
 */
using System.Collections;
using Controllers;
using Shooting;
using UnityEngine;
using UnityEngine.Events;

namespace UserInterface
{
	internal class TrapTutorial : ConditionForTutorial
	{
		public void Awake()
		{
			if (!this.TrapStarter || !this.SkeetTrapCtrl || !this.SkeetWaypoint)
			{
				Debug.LogError(string.Format("{0} doesn't have dependencies!", this));
			}
		}

		private void Start()
		{
		}

		protected override void Init()
		{
			// The subscription is made in Init rather than Start and is removed in OnDestroy.
			ManageEvents.FinishTrapSkeetTutorial.AddListener(new UnityAction(this.TrapGameFinished));
			base.StartCoroutine(this.TutorialRoutine());
		}

		private void OnDestroy()
		{
			ManageEvents.FinishTrapSkeetTutorial.RemoveListener(new UnityAction(this.TrapGameFinished));
		}

		private IEnumerator TutorialRoutine()
		{
			Debug.Log("Trap tutorial starting");
			this.TrapStarter.SetInTutorial();
			while (Quest.CURRENT_QUEST == null)
			{
				yield return null;
			}
			ManageEvents.OverrideQuestTask.Invoke(new QuestTaskDisplayData(new LocalizeConfig("Tutorials/SKEET_TUT_PLAY", null), null));
			Extensions.Invoke<IClickable>(ManageEvents.InteractionLockEvent, new IClickable[]
			{
				this.TrapStarter
			});
			yield return new WaitForSeconds(1f);
			ManageEvents.OverrideQuestTask.Invoke(new QuestTaskDisplayData(new LocalizeConfig("Tutorials/SKEET_TUT_GO_TO_SKEET", null), null));
			while (this.gameNotFinished)
			{
				yield return null;
				// Checked after a yield, so the lock on the trap starter is reapplied on the frame
				// after each game stops running.
				if (!this.SkeetTrapCtrl.IsGameRunning)
				{
					Extensions.Invoke<IClickable>(ManageEvents.InteractionLockEvent, new IClickable[]
					{
						this.TrapStarter
					});
					while (!this.SkeetTrapCtrl.IsGameRunning)
					{
						if (!this.gameNotFinished)
						{
							break;
						}
						yield return null;
					}
					while (!this.SkeetTrapCtrl.IsGameRunning && this.gameNotFinished)
					{
						yield return null;
					}
					ManageEvents.InteractionLockEvent.Invoke(null);
				}
			}
			yield return null;
			ManageEvents.InteractionLockEvent.Invoke(null);
			if (this.SkeetTrapCtrl.IsGameRunning)
			{
				ManageEvents.InteractionLockEvent.Invoke(null);
			}
			ManageEvents.OverrideQuestTask.Invoke(new QuestTaskDisplayData(new LocalizeConfig("Tutorials/SKEET_TUT_FINISHED", null), null));
			yield break;
		}

		private void TrapGameFinished()
		{
			Debug.Log("Trap Tutorial game finished!");
			this.gameNotFinished = false;
			Player.INSTANCE.ProgressionSubLevel = 2;
			global::Gun gun = CombatPlayer.INSTANCE.CurrentGun;
			if (gun)
			{
				// Sets PointsFromShooting to exactly RequirePoints, whatever score the game
				// produced.
				gun.mQuest.PointsFromShooting = gun.mQuest.RequirePoints;
				return;
			}
			Debug.LogError("No gun in Trap Tutorial!");
		}

		public SkeetBoardActivator TrapStarter;

		public SkeetGameController SkeetTrapCtrl;

		public Waypoint SkeetWaypoint;

		private bool gameNotFinished = true;

		private bool wait;
	}
}
