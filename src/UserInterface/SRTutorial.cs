/*
 * Scripts the main shooting-range tutorial as one coroutine. It waits for a current quest, locks
 * every range button and guides the player through waypoints and range-button presses, showing a
 * localized message at each stage. Hits arrive through the HitEvent listener added in Start, which
 * adds to points and, while updateQuestTask is set, refreshes the current task line. There are two
 * scoring phases: 100 points as task 0, then 50 points as task 1, with the player snapped to the
 * shooting position every frame. At the end it unlocks the buttons and FPP control, finishes the
 * tasks, and sets the progression sublevel to 2 once the player leaves the range area.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Controllers;
using I2.Loc;
using Shooting;
using UnityEngine;
using UnityEngine.Events;

namespace UserInterface
{
	internal class SRTutorial : ConditionForTutorial
	{
		private void Awake()
		{
			if (!this.WaypointRange || !this.WaypointTargetsBooth || !this.WaypointRangeShootPosition || !this.RB20m || !this.RB100m || !this.RB300m || !this.SRArea || !this.PickupTruck)
			{
				Debug.LogError(string.Format("{0} doesn't have dependencies!", this));
			}
		}

		private void Start()
		{
			// The listener lives for the object's whole lifetime and is removed in OnDestroy. Hits
			// before or between phases still add to points, which is why each scoring phase zeroes
			// points first.
			ManageEvents.HitEvent.AddListener(new UnityAction<global::Gun, float>(this.OnTargetHit));
			this.playerFPP = Player.INSTANCE.GetComponent<CtrlFPP>();
			this.GenerateTasks();
		}

		private void OnDestroy()
		{
			ManageEvents.HitEvent.RemoveListener(new UnityAction<global::Gun, float>(this.OnTargetHit));
		}

		private void GenerateTasks()
		{
			// The two entries start at 0/100 and 0/50, matching maxPoints in the two scoring
			// phases; currentTask picks which entry OnTargetHit rewrites.
			this.tasksToDisplay.Add(new TaskDisplayData(LocalizationManager.GetTranslation("Tutorials/SRTUT_TASKT_TARGET_20", true, 0, true, false, null, null, true), "0/100"));
			this.tasksToDisplay.Add(new TaskDisplayData(LocalizationManager.GetTranslation("Tutorials/SRTUT_TASKT_TARGET_300", true, 0, true, false, null, null, true), "0/50"));
		}

		private void OnTargetHit(global::Gun g, float f)
		{
			// Records each distinct gun that scores, so the routine can check after the first 50
			// points whether more than one gun was used.
			if (!this.gunUsed.Contains(g))
			{
				this.gunUsed.Add(g);
			}
			this.points += f;
			if (this.updateQuestTask)
			{
				this.tasksToDisplay[this.currentTask].AdditionalText = this.points.ToString() + "/" + this.maxPoints.ToString();
				ManageEvents.OverrideQuestTaskListItem.Invoke(this.currentTask, this.tasksToDisplay[this.currentTask]);
			}
		}

		protected override void Init()
		{
			this.tutorialRoutine = base.StartCoroutine(this.TutorialRoutine());
		}

		private string TutorialsTerm(string term)
		{
			return term.Localized("Tutorials");
		}

		private void DisplayTutorialTerm(string term)
		{
			// Always replaces quest task slot 0, prefixing the key with the Tutorials category.
			ManageEvents.OverrideSpecificQuestTask.Invoke(new QuestTaskDisplayData(new LocalizeConfig("Tutorials/" + term, null), null), 0);
		}

		private IEnumerator TutorialRoutine()
		{
			// Yields frame by frame until a current quest exists before any task text is shown.
			while (Quest.CURRENT_QUEST == null)
			{
				yield return null;
			}
			ManageEvents.OverrideQuestTask.Invoke(new QuestTaskDisplayData(new LocalizeConfig("GAME_UI/L_QUEST_TASK_TEST_GUN_ON_SHOOTING_RANGE", null), null));
			this.SetRangeButtonsInteractive(false);
			yield return null;
			this.DisplayTutorialTerm(this.SRTUT_001);
			yield return new WaitForSeconds(2f);
			this.DisplayTutorialTerm(this.SRTUT_002);
			// Each waypoint request uses the same pattern: the callback clears wait, and the
			// following loop yields every frame until it does.
			this.WaypointRange.Request(delegate()
			{
				this.wait = false;
			});
			this.wait = true;
			while (this.wait)
			{
				yield return null;
			}
			ManageEvents.ShowPostQuestsWindow.Invoke(this.shootingRangePost, new QuestTaskDisplayData(new LocalizeConfig("GAME_UI/L_QUEST_TASK_TEST_GUN", null), null), this.tasksToDisplay, null);
			this.DisplayTutorialTerm(this.SRTUT_004);
			this.WaypointTargetsBooth.Request(delegate()
			{
				this.wait = false;
			});
			this.wait = true;
			while (this.wait)
			{
				yield return null;
			}
			this.DisplayTutorialTerm(this.SRTUT_005);
			this.RB20m.Focus();
			this.RB20m.SetInteractive(true);
			// RB20m's click handler fires only once: it removes itself and makes the button
			// non-interactive again before releasing the wait.
			this.RB20m.ExtraActionOnClick = delegate()
			{
				this.wait = false;
				this.RB20m.ExtraActionOnClick = null;
				this.RB20m.SetInteractive(false);
			};
			this.wait = true;
			while (this.wait)
			{
				yield return null;
			}
			// First scoring phase, task 0 with a 100-point goal. Points are zeroed and the targets
			// reset before updateQuestTask lets hits refresh the task line.
			this.currentTask = 0;
			this.maxPoints = 100;
			this.points = 0f;
			Action resetShootingTarget = ManageEvents.ResetShootingTarget.Invoke;
			if (resetShootingTarget != null)
			{
				resetShootingTarget();
			}
			this.updateQuestTask = true;
			this.DisplayTutorialTerm(this.SRTUT_006);
			this.WaypointRangeShootPosition.Request(delegate()
			{
				this.wait = false;
			});
			this.wait = true;
			while (this.wait)
			{
				yield return null;
			}
			this.DisplayTutorialTerm(this.SRTUT_007);
			float playerTimeOnSRInSec = 0f;
			this.gunUsed.Clear();
			// Snap runs every frame, holding the player at the shooting position until the goal is
			// reached.
			while (this.points < 50f)
			{
				playerTimeOnSRInSec += Time.deltaTime;
				this.playerFPP.Snap(this.WaypointRangeShootPosition.transform);
				yield return null;
			}
			// After the first 50 points, the swap-guns message appears if fewer than two guns
			// scored and less than 15 seconds passed. For example, one gun and 10 s qualifies. The
			// message stays for a single frame before the aim message replaces it.
			if (this.gunUsed.Count < 2 && playerTimeOnSRInSec < 15f)
			{
				this.DisplayTutorialTerm(this.SRTUT_003);
				playerTimeOnSRInSec += Time.deltaTime;
				this.playerFPP.Snap(this.WaypointRangeShootPosition.transform);
				yield return null;
			}
			this.DisplayTutorialTerm(this.SRTUT_008);
			while (this.points < 100f)
			{
				playerTimeOnSRInSec += Time.deltaTime;
				this.playerFPP.Snap(this.WaypointRangeShootPosition.transform);
				yield return null;
			}
			this.DisplayTutorialTerm(this.SRTUT_009);
			this.updateQuestTask = false;
			// Task 0 is finished and line updates stop, so hits during the button presses change
			// neither task line.
			ManageEvents.FinishQuestTask.Invoke(this.currentTask);
			this.RB20m.Focus();
			this.RB20m.SetInteractive(true);
			// Chains two presses. Clicking RB20m disables it and arms RB300m, and RB300m's click
			// disables itself and releases the wait. RB100m stays non-interactive throughout this
			// chain.
			this.RB20m.ExtraActionOnClick = delegate()
			{
				this.RB20m.ExtraActionOnClick = null;
				this.RB20m.SetInteractive(false);
				this.RB300m.SetInteractive(true);
				this.RB300m.Focus();
				this.RB300m.ExtraActionOnClick = delegate()
				{
					this.RB300m.ExtraActionOnClick = null;
					this.RB300m.SetInteractive(false);
					this.wait = false;
				};
			};
			this.wait = true;
			while (this.wait)
			{
				yield return null;
			}
			// Second phase: task 1 with a 50-point goal. The targets are reset only after the
			// player is back at the shooting position.
			this.currentTask = 1;
			this.points = 0f;
			this.maxPoints = 50;
			this.updateQuestTask = true;
			this.DisplayTutorialTerm(this.SRTUT_010);
			this.WaypointRangeShootPosition.Request(delegate()
			{
				this.wait = false;
			});
			this.wait = true;
			while (this.wait)
			{
				yield return null;
			}
			Action resetShootingTarget2 = ManageEvents.ResetShootingTarget.Invoke;
			if (resetShootingTarget2 != null)
			{
				resetShootingTarget2();
			}
			this.DisplayTutorialTerm(this.SRTUT_011);
			while (this.points < 50f)
			{
				playerTimeOnSRInSec += Time.deltaTime;
				this.playerFPP.Snap(this.WaypointRangeShootPosition.transform);
				yield return null;
			}
			this.updateQuestTask = false;
			// Releases FPP control, re-enables every range button, finishes task 1, resets the
			// targets again and raises OnUserLeftTable for the current quest.
			Player.UNBLOCK_FPP(this);
			this.SetRangeButtonsInteractive(true);
			ManageEvents.FinishQuestTask.Invoke(this.currentTask);
			resetShootingTarget2 = ManageEvents.ResetShootingTarget.Invoke;
			if (resetShootingTarget2 != null)
			{
				resetShootingTarget2();
			}
			ManageEvents.OnUserLeftTable.Invoke(Quest.CURRENT_QUEST);
			this.DisplayTutorialTerm(this.SRTUT_012);
			yield return new WaitForSeconds(3f);
			this.DisplayTutorialTerm(this.SRTUT_013);
			// Waits until the player's position leaves the world-space bounds of the SRArea
			// collider.
			while (this.SRArea.bounds.Contains(Player.INSTANCE.transform.position))
			{
				yield return null;
			}
			this.DisplayTutorialTerm(this.SRTUT_014);
			Player.INSTANCE.ProgressionSubLevel = 2;
			yield break;
		}

		private void SetRangeButtonsInteractive(bool setTo)
		{
			// Searches the scene on every call and affects every active RangeButton, not only the
			// three assigned ones.
			foreach (RangeButton rangeButton in UnityEngine.Object.FindObjectsOfType<RangeButton>())
			{
				rangeButton.SetInteractive(setTo);
			}
		}

		public Waypoint WaypointRange;

		public Waypoint WaypointTargetsBooth;

		public Waypoint WaypointRangeShootPosition;

		public RangeButton RB20m;

		public RangeButton RB100m;

		public RangeButton RB300m;

		public Collider SRArea;

		public Workspaces.Interactive PickupTruck;

		public ShootingRangePost shootingRangePost;

		private String SRTUT_001 = "SRTUT_001_WELCOME";

		private String SRTUT_002 = "SRTUT_002_GOTORANGE";

		private String SRTUT_003 = "SRTUT_003_SWAPGUNS";

		private String SRTUT_004 = "SRTUT_004_GOTOBOOTH";

		private String SRTUT_005 = "SRTUT_005_PICKNEARTARGET";

		private String SRTUT_006 = "SRTUT_006_GOTOPOSITION";

		private String SRTUT_007 = "SRTUT_007_FIRERELOAD";

		private String SRTUT_008 = "SRTUT_008_AIM";

		private String SRTUT_009 = "SRTUT_009_CHANGETARGET";

		private String SRTUT_010 = "SRTUT_010_GOBACKPOSITION";

		private String SRTUT_011 = "SRTUT_011_RANGE";

		private String SRTUT_012 = "SRTUT_012_ALLDONE";

		private String SRTUT_013 = "SRTUT_013_GOTOCAR";

		private String SRTUT_014 = "SRTUT_014_GOFINISH";

		private Coroutine tutorialRoutine;

		private bool wait;

		private List<global::Gun> gunUsed = new List<global::Gun>();

		private List<Shooting.FoldableTarget> stashedTargetsFromRB;

		public float points;

		private List<TaskDisplayData> tasksToDisplay = new List<TaskDisplayData>();

		private CtrlFPP playerFPP;

		public int currentTask;

		public int maxPoints;

		private bool updateQuestTask;
	}
}
