/*
 * Runs the indoor shooting-range minigame in two modes, a timed one-minute round and a
 * shoot-all-targets round, on top of ShootingRangeGameController. StartIndoorShootingGame marks
 * the game as playing and shows a confirmation window. Confirming it leaves the post and starts
 * IndoorShootingRoutine, which moves currentIndoorShootingPhase through GoToPosition,
 * AttachedToPosition, WarmUp and Game. The routine, the one-minute spawner coroutine and the hit
 * listener share actualTargets: targets are added when shown and removed by OnTargetHit. Its count
 * paces spawning and ends the shoot-all round. ResetGame stops every coroutine and returns all
 * state to NONE.
 */
using Helpers;
using I2.Loc;
using Shooting;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UserInterface;
using Random = UnityEngine.Random;

namespace Controllers
{
    public class IndoorShootingGameController : ShootingRangeGameController
    {
        #region Variables

        /// <summary>
        /// Awake assigns this only when it is empty, so the first controller to wake keeps it and
        /// later ones leave it unchanged.
        /// </summary>
        public static IndoorShootingGameController INSTANCE;

        /// <summary>
        /// Upper bound for the one-minute spawner: while actualTargets holds this many, it only
        /// waits a frame and shows nothing new.
        /// </summary>
        [SerializeField] private int maxTargetsInOneMoment = 5;
        /// <summary>
        /// Zeroed at routine start and in ResetGame; AllTargetsSummaryWindow subtracts it from the
        /// points and prints it as TOTAL_TIME.
        /// </summary>
        public float gameTime = 0;

        /// <summary>
        /// Gate for OnTargetHit, which ignores hits unless this is true; set by
        /// StartIndoorShootingGame and cleared by ResetGame.
        /// </summary>
        [HideInInspector] public bool isIndoorShootingPlaying = false;
        public IndoorShootingMode currentIndoorShootingGameMode = IndoorShootingMode.NONE;
        /// <summary>
        /// Main control signal of the game: the routine's loops poll it, the waypoint and
        /// target-reset callbacks set it, AreaNotification can overwrite it, and SnapPlayer runs
        /// until it is NONE.
        /// </summary>
        public IndoorShootingPhase currentIndoorShootingPhase = IndoorShootingPhase.NONE;
        public IndoorShootingRound currentIndoorShootingRound = IndoorShootingRound.NONE;

        [LocalizedString] public string indoorShootingWindowNameLocKey;
        [LocalizedString] public string indoorShootingWindowDescriptionLocKey;

        [SerializeField] private IndoorShootingMovingTargets targets20m = null;
        [SerializeField] private IndoorShootingMovingTargets targets30m = null;
        [SerializeField] private IndoorShootingMovingTargets targets40m = null;

        [SerializeField] private Waypoint shootingPositionWaypoint = null;

        /// <summary>
        /// Every target from the three lanes, filled once in Start; the spawner addresses targets
        /// by their index in this list.
        /// </summary>
        private List<IndoorShootingTarget> allTargets = new List<IndoorShootingTarget>();
        /// <summary>
        /// Targets currently shown and not yet hit; OnTargetHit removes entries, and the routine
        /// and spawner add or replace them.
        /// </summary>
        private List<IndoorShootingTarget> actualTargets = new List<IndoorShootingTarget>();

        private NotificationData startGameNotification;
        private NotificationData startWarmUpNotification;

        /// <summary>
        /// Handle of the running spawner, null when none runs; the warm-up loop starts one only
        /// while it is null, and it is nulled whenever the spawner is stopped.
        /// </summary>
        private Coroutine additionalMiniGameCoroutine = null;

        /// <summary>
        /// Counted only while isIndoorShootingPlaying is true, and zeroed when the Game phase
        /// begins so warm-up hits do not reach the summary.
        /// </summary>
        private int targetsHited = 0;

        #endregion Variables

        private void Awake()
        {
            if (INSTANCE == null) INSTANCE = this;
        }

        /// <summary>
        /// playerFPP must be set here before SnapPlayer runs, and all three lane references must be
        /// assigned for SetAllTargets.
        /// </summary>
        void Start()
        {
            playerFPP = Player.INSTANCE.mControllerFPP;
            GenerateNotification();
            SetAllTargets();

            ManageEvents.IndoorHitEvent.AddListener(OnTargetHit);
        }

        private void OnDestroy()
        {
            ManageEvents.IndoorHitEvent.RemoveListener(OnTargetHit);
        }

        /// <summary>
        /// A hit on a target missing from actualTargets is still counted; it only logs an error
        /// instead of being removed.
        /// </summary>
        void OnTargetHit(IndoorShootingTarget hitedTarget)
        {
            if (!isIndoorShootingPlaying) return;
            targetsHited++;

            if (actualTargets.Contains(hitedTarget))
                actualTargets.Remove(hitedTarget);
            else
                Debug.LogError("Hited target not exist in list");
        }

        #region Game Logic Methods

        /// <summary>
        /// BeginGame runs first; the routine itself starts only after the player confirms the
        /// window shown here.
        /// </summary>
        public void StartIndoorShootingGame(ShootingRangePost post, IndoorShootingMode gameMode)
        {
            BeginGame();

            isIndoorShootingPlaying = true;
            currentIndoorShootingGameMode = gameMode;

            ShowInfoWindow(gameMode, post);
        }

        /// <summary>
        /// Lane order 20m, 30m, 40m fixes each target's index in allTargets.
        /// </summary>
        private void SetAllTargets()
        {
            allTargets.AddRange(targets20m.Targets);
            allTargets.AddRange(targets30m.Targets);
            allTargets.AddRange(targets40m.Targets);
        }

        /// <summary>
        /// Both known modes read the same two keys; any other mode shows an empty title and
        /// description.
        /// </summary>
        private void ShowInfoWindow(IndoorShootingMode gameMode, ShootingRangePost post)
        {
            string title = "";
            string description = "";

            switch (gameMode)
            {
                case IndoorShootingMode.OneMinute:
                    title = LocalizationManager.GetTranslation(indoorShootingWindowNameLocKey);
                    description = LocalizationManager.GetTranslation(indoorShootingWindowDescriptionLocKey);
                    break;

                case IndoorShootingMode.ShootAllTargets:
                    title = LocalizationManager.GetTranslation(indoorShootingWindowNameLocKey);
                    description = LocalizationManager.GetTranslation(indoorShootingWindowDescriptionLocKey);
                    break;
            }

            ManageEvents.OverrideQuestTasksWindow.Invoke(new QuestTaskDisplayData(new LocalizeConfig("ShootingRange/INFO_SHOOTING_RANGE_GAME_CONFIRM_NAME")), null);
            // The confirm callback leaves the current post before starting the routine.
            ManageEvents.ShowInfoWindow.Invoke(title, description, delegate
            {
                Player.CURRENT_POST.Leave(true);
                StartCoroutine(IndoorShootingRoutine(gameMode));
            });
        }

        private IEnumerator IndoorShootingRoutine(IndoorShootingMode gameMode)
        {
            gameTime = 0f;
            targetsHited = 0;

            // Hides every target so the run starts with empty lanes.
            foreach (var target in allTargets)
                target.ShowTarget(false);

            currentIndoorShootingPhase = IndoorShootingPhase.GoToPosition;
            ManageEvents.OverrideQuestTasksWindow.Invoke(new QuestTaskDisplayData(new LocalizeConfig("ShootingRange/INFO_SHOOTING_RANGE_POSITION_NAME")), null);

            // Combat stays blocked while the player walks to the shooting position.
            BlockCombatPlayer(true, true);

            // The waypoint callback flips the phase; the loop below polls for it every frame.
            shootingPositionWaypoint.Request(delegate
            {
                currentIndoorShootingPhase = IndoorShootingPhase.AttachedToPosition;
            });

            //IDŹ NA POZYCJE
            while (currentIndoorShootingPhase != IndoorShootingPhase.AttachedToPosition) yield return null;

            ManageEvents.ShowNotification.Invoke(startWarmUpNotification);

            // Keeps snapping the player to the waypoint every frame until the phase becomes NONE,
            // which happens in ResetGame, so the player stays fixed through warm-up and the game.
            StartCoroutine(SnapPlayer());

            //WARM UP
            while (!InputAxis.GET(RedefinableID.ThrowDisc).Down) yield return null;

            // Reached on the first ThrowDisc press; warm-up starts here.
            ManageEvents.OverrideQuestTasksWindow.Invoke(new QuestTaskDisplayData(new LocalizeConfig("ShootingRange/INFO_SHOOTING_RANGE_WARM_UP_NAME")), null);

            ManageEvents.ShowNotification.Invoke(startGameNotification);
            currentIndoorShootingPhase = IndoorShootingPhase.WarmUp;
            BlockCombatPlayer(false);

            // Waits one frame so the press that started warm-up is not read again by the loop
            // below, which would end warm-up at once.
            yield return null;

            // In shoot-all mode warm-up shows every target moving; one-minute mode instead starts
            // the spawner inside the loop.
            if (gameMode == IndoorShootingMode.ShootAllTargets)
            {
                actualTargets = allTargets.ToList();
                actualTargets.ForEach(target => target.ShowTarget(true, delegate { target.TargetMove(IndoorTargetsMoveType.HorizontalEaseInOutQuad); }));
            }

            // Each frame, a ThrowDisc press ends warm-up; otherwise the targets are kept coming
            // for practice.
            while (currentIndoorShootingPhase == IndoorShootingPhase.WarmUp)
            {
                if (InputAxis.GET(RedefinableID.ThrowDisc).Down)
                {
                    //FIX: Przy przypadku kilkukrotnego wcisniecia przycisku celowania podczas warmupu, zostanie wystartowanych kilka coorutine
                    if (additionalMiniGameCoroutine != null)
                    {
                        // Stopping the spawner first keeps it from showing new targets while the
                        // current ones are being reset.
                        StopCoroutine(additionalMiniGameCoroutine);
                        additionalMiniGameCoroutine = null;
                    }

                    // If no targets are up, no callback runs, so the Game phase is set here
                    // directly.
                    if (actualTargets.Count == 0)
                        currentIndoorShootingPhase = IndoorShootingPhase.Game;
                    else
                        actualTargets.ForEach(target => target.ResetTarget(delegate { currentIndoorShootingPhase = IndoorShootingPhase.Game; }));
                    // After the break, the phase may only become Game later in a reset callback,
                    // hence the wait loop below.
                    break;
                }
                else
                {
                    //INENBALA STRZELANIE
                    if (gameMode == IndoorShootingMode.ShootAllTargets)
                    {
                        // Once every target is shot, all are shown again, so warm-up never runs
                        // out of targets.
                        if (actualTargets.Count == 0)
                        {
                            actualTargets = allTargets.ToList();
                            actualTargets.ForEach(target => target.ShowTarget(true, delegate { target.TargetMove(IndoorTargetsMoveType.HorizontalEaseInOutQuad); }));
                        }
                    }
                    else
                    if (gameMode == IndoorShootingMode.OneMinute)
                    {
                        // Starts the spawner once; the null check keeps later frames from starting
                        // another.
                        if (additionalMiniGameCoroutine == null)
                            additionalMiniGameCoroutine = StartCoroutine(OneMinuteAdditionalCoroutine());
                    }
                }

                yield return null;
            }

            while (currentIndoorShootingPhase != IndoorShootingPhase.Game)
                yield return null;

            // The scored round starts with no shown targets and no hits.
            actualTargets.Clear();
            targetsHited = 0;

            BlockCombatPlayer(true);
            if (gameMode == IndoorShootingMode.OneMinute)
            {
                ManageEvents.OverrideQuestTasksWindow.Invoke(new QuestTaskDisplayData(new LocalizeConfig("CQB/INDOOR_SHOOTING_SHOOT_AT_TARGETS")), null);

                bool isTimerOn = true;

                // A 3 s countdown, then combat is unblocked, the spawner starts and a 60 s timer
                // runs whose callback ends the wait below.
                ManageEvents.StartSkeetTimer.Invoke(3f, delegate
                {
                    BlockCombatPlayer(false);
                    additionalMiniGameCoroutine = StartCoroutine(OneMinuteAdditionalCoroutine());

                    ManageEvents.StartSkeetTimer.Invoke(60f, delegate
                    {
                        isTimerOn = false;
                    });
                });

                //CZEKA NA MINUTE
                while (isTimerOn)
                {
                    yield return null;
                }

                // Stops the spawner as soon as the minute ends so no target appears during the
                // summary.
                if (additionalMiniGameCoroutine != null)
                {
                    StopCoroutine(additionalMiniGameCoroutine);
                    additionalMiniGameCoroutine = null;
                }

                yield return new WaitForSeconds(0.3f);

                OneMinuteSummaryWindow();
            }
            else if (gameMode == IndoorShootingMode.ShootAllTargets)
            {
                // Every target's show callback clears this, so the wait ends when the first target
                // finishes appearing.
                bool waitForTargets = true;

                actualTargets = allTargets.ToList();
                actualTargets.ForEach(target => target.ShowTarget(true, delegate { target.TargetMove(IndoorTargetsMoveType.HorizontalEaseInOutQuad); waitForTargets = false; }));

                while (waitForTargets) yield return null;

                ManageEvents.OverrideQuestTasksWindow.Invoke(new QuestTaskDisplayData(new LocalizeConfig("CQB/INDOOR_SHOOTING_SHOOT_AT_TARGETS")), null);

                // Combat unblocks and the stopwatch starts after a 3 s countdown; the loop below
                // ends when OnTargetHit has removed every target.
                ManageEvents.StartSkeetTimer.Invoke(3f, delegate
                {
                    BlockCombatPlayer(false);
                    ManageEvents.StartStopwatch.Invoke();
                });

                while (actualTargets.Count > 0) yield return null;

                ManageEvents.StopStopwatch.Invoke();

                yield return new WaitForSeconds(0.3f);

                AllTargetsSummaryWindow();
            }
        }

        /// <summary>
        /// Shows random targets one at a time while the phase is WarmUp or Game, and clears
        /// actualTargets on entry. The delay before each new target grows with the number already
        /// shown.
        /// </summary>
        private IEnumerator OneMinuteAdditionalCoroutine()
        {
            List<int> recentlyUsedIndexes = new List<int>();
            actualTargets.Clear();

            while (currentIndoorShootingPhase == IndoorShootingPhase.Game || currentIndoorShootingPhase == IndoorShootingPhase.WarmUp)
            {
                // Once 7 indexes have been used they are forgotten and may be drawn again.
                if (recentlyUsedIndexes.Count >= 7)
                {
                    recentlyUsedIndexes.Clear();
                }

                if (actualTargets.Count >= maxTargetsInOneMoment)
                {
                    yield return null;
                    continue;
                }

                float timeToShowNextTarget = 0;
                // Waits until more than Count/2.1 seconds pass: with 0 targets up that is a single
                // frame, with 3 up about 1.43 s, with 4 up about 1.90 s.
                while (timeToShowNextTarget <= actualTargets.Count / 2.1f)
                {
                    timeToShowNextTarget += Time.deltaTime;
                    yield return null;
                }

                // The draw repeats until an index is neither shown nor recently used, so
                // allTargets must hold at least one index outside both lists.
                int randomIndex = Random.Range(0, allTargets.Count());
                while (actualTargets.Contains(allTargets[randomIndex]) || recentlyUsedIndexes.Contains(randomIndex))
                    randomIndex = Random.Range(0, allTargets.Count());

                recentlyUsedIndexes.Add(randomIndex);

                actualTargets.Add(allTargets[randomIndex]);

                // randomIndex is declared inside the loop body, so each callback captures its own
                // index.
                allTargets[randomIndex].ShowTarget(true, delegate { allTargets[randomIndex].TargetMove(IndoorTargetsMoveType.HorizontalEaseInOutQuad); });

                yield return null;
            }

            yield return null;
        }


        private IEnumerator SnapPlayer()
        {
            while (currentIndoorShootingPhase != IndoorShootingPhase.NONE)
            {
                playerFPP.Snap(shootingPositionWaypoint.transform);

                yield return null;
            }
        }

        private void OneMinuteSummaryWindow()
        {
            // Points are summed over every target in allTargets, read at the moment the summary
            // opens.
            int points = 0;

            foreach (var target in allTargets)
            {
                points += target.Points;
            }

            string title = LocalizationManager.GetTranslation("ShootingRange/INFO_SHOOTING_RANGE_END_SCORE_NAME");
            string description = LocalizationManager.GetTranslation("ShootingRange/L_ONE_MINUTE_SCORE_DESCRIPTION");

            Dictionary<string, object> data = new Dictionary<string, object>();

            data.Add("HIT_COUNT", targetsHited);
            data.Add("POINTS", points);

            // Fills the HIT_COUNT and POINTS placeholders of the translated description.
            LocalizationManager.ApplyLocalizationParams(ref description, data);

            ManageEvents.ShowInfoWindow.Invoke(title, description, delegate
            {
                EndGame();
            });
        }

        private void AllTargetsSummaryWindow()
        {
            int points = 0;

            foreach (var target in allTargets)
            {
                points += target.Points;
            }

            string title = LocalizationManager.GetTranslation("ShootingRange/INFO_SHOOTING_RANGE_END_SCORE_NAME");
            string description = LocalizationManager.GetTranslation("CQB/L_INFO_ALL_TARGETS_RESULT_NAME");

            Dictionary<string, object> data = new Dictionary<string, object>();
            // SCORE is points minus gameTime: 40 points with gameTime 12.5 gives "27.50".
            data.Add("SCORE", (points - gameTime).ToString("F2"));
            data.Add("POINTS", points);
            data.Add("TOTAL_TIME", gameTime.ToString("F2"));

            LocalizationManager.ApplyLocalizationParams(ref description, data);

            ManageEvents.ShowInfoWindow.Invoke(title, description, delegate
            {
                EndGame();
            });
        }

        #endregion Game Logic Methods


        public override void ResetGame()
        {
            base.ResetGame();

            // Stops the routine, spawner and SnapPlayer before the phase is set back to NONE.
            StopAllCoroutines();

            allTargets.ForEach(target => target.ResetTarget());

            // StopAllCoroutines leaves the handle set, and the warm-up loop would never start a
            // spawner while it is non-null.
            additionalMiniGameCoroutine = null;

            gameTime = 0;
            targetsHited = 0;
            actualTargets.Clear();

            isIndoorShootingPlaying = false;
            currentIndoorShootingGameMode = IndoorShootingMode.NONE;
            currentIndoorShootingPhase = IndoorShootingPhase.NONE;
            currentIndoorShootingRound = IndoorShootingRound.NONE;

            shootingPositionWaypoint.DisableWaypoint();

            ManageEvents.DisableNotification.Invoke(startGameNotification);
            ManageEvents.DisableNotification.Invoke(leavingNotification);

            // Unblocks combat as the game ends.
            BlockCombatPlayer(false, true);
        }

        #region Notifications

        /// <summary>
        /// Both notifications show the default ThrowDisc key and get a delegate that returns the
        /// ThrowDisc Down state.
        /// </summary>
        public void GenerateNotification()
        {
            LocalizeConfig startLocConfig = new LocalizeConfig("GAME_UI/L_NOTIFICATION_START_TARGET_GAME");
            startLocConfig.localizationParams.Add(new LocalizationParamsManager.ParamValue { Name = "KEY", Value = InputAxis.GET_DEFAULT_KEY_STRING(RedefinableID.ThrowDisc, true) });

            startGameNotification = new NotificationData(startLocConfig, delegate { return InputAxis.GET(RedefinableID.ThrowDisc).Down; });

            LocalizeConfig startWarmUpLocConfig = new LocalizeConfig("GAME_UI/L_NOTIFICATION_START_TARGET_WARM_UP");
            startWarmUpLocConfig.localizationParams.Add(new LocalizationParamsManager.ParamValue { Name = "KEY", Value = InputAxis.GET_DEFAULT_KEY_STRING(RedefinableID.ThrowDisc, true) });

            startWarmUpNotification = new NotificationData(startWarmUpLocConfig, delegate { return InputAxis.GET(RedefinableID.ThrowDisc).Down; });
        }

        /// <summary>
        /// Showing also overwrites the phase, which the routine's loops see: a phase other than
        /// WarmUp or Game, for example, ends the spawner loop. Hiding leaves the phase unchanged
        /// and removes the leaving notification for LeavingArea or GoToPosition, else the
        /// interrupted one.
        /// </summary>
        public void AreaNotification(IndoorShootingPhase phase, bool show)
        {
            if (show)
            {
                currentIndoorShootingPhase = phase;
                ManageEvents.ShowNotification.Invoke(phase == IndoorShootingPhase.LeavingArea ? leavingNotification : interruptedNotification);
            }
            else
                ManageEvents.DisableNotification.Invoke(phase == IndoorShootingPhase.LeavingArea || phase == IndoorShootingPhase.GoToPosition ? leavingNotification : interruptedNotification);
        }

        #endregion Notifications
    }
}
