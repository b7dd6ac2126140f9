/*
 * Drives a custom shooting-range tutorial as a coroutine that Init starts. It shows a welcome
 * message, waits two seconds, requests the range waypoint and yields until the waypoint callback
 * clears the wait flag. It then polls every frame until the current gun's field test progress
 * reaches 1. While it polls, a reminder appears if the player is outside the range collider's
 * bounds, at most once every three seconds. On completion it sets the progression sublevel to 2
 * and shows the finished message one frame later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Controllers;
using I2.Loc;
using Shooting;
using UnityEngine;

namespace UserInterface
{
	internal class SRCustomTutorial : ConditionForTutorial
	{
		private void Awake()
		{
			if (!this.WaypointRange || !this.SRArea)
			{
				Debug.LogError(string.Format("{0} doesn't have dependencies!", this));
			}
		}

		private void Start()
		{
			this.GenerateTasks();
		}

		private void GenerateTasks()
		{
			// Builds the single task entry with a starting count of 0/100; entry 0 is the one
			// rewritten when points change.
			this.tasksToDisplay.Add(new TaskDisplayData(LocalizationManager.GetTranslation("Tutorials/SR_CUSTOM_HIT_TARGET", true, 0, true, false, null, null, true), "0/100"));
		}

		private void OnTargetHit(Gun gun, float hitPoints)
		{
			// Adds the hit value to the running total and republishes task 0; after hits worth 30
			// and 7.5 the text reads 37.5/100.
			this.points += hitPoints;
			this.tasksToDisplay[0].AdditionalText = this.points.ToString() + "/" + this.maxPoints.ToString();
			ManageEvents.OverrideQuestTaskListItem.Invoke(0, this.tasksToDisplay[0]);
		}

		protected override void Init()
		{
			base.StartCoroutine(this.TutorialRoutine());
		}

		private IEnumerator TutorialRoutine()
		{
			this.points = 0f;
			ManageEvents.OverrideQuestTask.Invoke(new QuestTaskDisplayData(new LocalizeConfig("Tutorials/SR_CUSTOM_WELCOME", null), null));
			yield return new WaitForSeconds(2f);
			ManageEvents.OverrideQuestTask.Invoke(new QuestTaskDisplayData(new LocalizeConfig("Tutorials/SR_CUSTOM_CONDITION", null), null));
			this.maxPoints = 100;
			this.WaypointRange.Request(delegate()
			{
				this.wait = false;
			});
			this.wait = true;
			while (this.wait)
			{
				yield return null;
			}
			ManageEvents.OverrideQuestTask.Invoke(new QuestTaskDisplayData(new LocalizeConfig("Tutorials/SR_CUSTOM_GET_TARGETS", null), null));
			while (true)
			{
				Gun gun = Controllers.CombatPlayer.INSTANCE.CurrentGun;
				if (gun)
				{
					if (gun.mQuest.FieldTestProgress() >= 1f)
					{
						break;
					}
				}
				else
				{
					Debug.LogError(string.Format("{0} doesn't have a gun!", this));
				}
				// remaindTimer starts at 0 and drops by deltaTime each frame, so the first
				// reminder can fire on the second polling frame. Each reminder resets the timer to
				// 3 seconds.
				if (this.remaindTimer < 0f && !this.SRArea.bounds.Contains(Player.INSTANCE.transform.position))
				{
					ManageEvents.OverrideQuestTask.Invoke(new QuestTaskDisplayData(new LocalizeConfig("Tutorials/SR_CUSTOM_NEED_TO_FINISH", null), null));
					this.remaindTimer = this.remaindDelay;
				}
				this.remaindTimer -= Time.deltaTime;
				yield return null;
			}
			Player.INSTANCE.ProgressionSubLevel = 2;
			yield return null;
			ManageEvents.OverrideQuestTask.Invoke(new QuestTaskDisplayData(new LocalizeConfig("Tutorials/SR_CUSTOM_FINISHED", null), null));
			yield break;
		}

		public Waypoint WaypointRange;

		public Collider SRArea;

		public ShootingRangePost shootingRangePost;

		private bool wait;

		private List<TaskDisplayData> tasksToDisplay = new List<TaskDisplayData>();

		private float remaindDelay = 3f;

		private float remaindTimer;

		private float points;

		private int maxPoints;
	}
}
