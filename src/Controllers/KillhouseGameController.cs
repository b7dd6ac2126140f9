/*
 * Runs the killhouse course, where the player waits at a start waypoint and then runs through
 * gated rooms shooting enemy and hostage targets. StartKillhouseGame shows a confirmation window
 * whose callback starts KillhouseRoutine. That routine sets up targets and lasers, waits at the
 * waypoint, runs a countdown, then waits for the GoToExit and EndGame phases. It never sets those
 * phases itself; they arrive through AreaNotification or the public phase field. OnTargetHit keeps
 * separate counts and points for enemies and hostages, which feed the result window, and ResetGame
 * puts gates, targets and lasers back.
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
    public class KillhouseGameController : ShootingRangeGameController
    {
        #region Variables

        /// <summary>
        /// Awake assigns this only when it is empty, so the first controller to wake keeps it.
        /// </summary>
        public static KillhouseGameController INSTANCE;

        public bool isKillhouseGamePlaying = false;
        public KillhouseMode currentKillhouseGameMode = KillhouseMode.NONE;
        public KillhousePhase currentKillhouseGamePhase = KillhousePhase.NONE;

        public float killhouseTime = 0f;
        /// <summary>
        /// The attribute keeps this negative; it is handed to every target in GameInit.
        /// </summary>
        [Range(-8f, -2f)] public float hostagePoints;
        [Range(0.25f, 3f)] public float enemyPoints;
        /// <summary>
        /// Passed to each target's GameInit in both modes.
        /// </summary>
        public int randomEnemyTargetChance = 65;

        [LocalizedString] public string killhouseRandomTargetsWindowNameLocKey;
        [LocalizedString] public string killhouseRandomTargetsWindowDescriptionLocKey;
        [LocalizedString] public string killhouseStaticTargetsWindowNameLocKey;
        [LocalizedString] public string killhouseStaticTargetsWindowDescriptionLocKey;

        [SerializeField] private Waypoint WaypointStartPos;

        [SerializeField] private SetAnimatorParam killhouseStartGate;
        [SerializeField] private SetAnimatorParam killhouseExitGate;

        /// <summary>
        /// Replaced in Start by every active KillhouseLaser in the scene, so inspector values do
        /// not survive.
        /// </summary>
        [SerializeField] private List<KillhouseLaser> killhouseLasers;
        [SerializeField] private List<KillhouseTarget> killhouseTargets;

        private NotificationData startGameNotification;

        /// <summary>
        /// Hit accumulators read by the result window and zeroed by ResetGame.
        /// </summary>
        private int hitedTargets = 0;
        private float hitedTargetsPoints = 0f;
        private int hitedHostages = 0;
        private float hitedHostagesPoints = 0f;

        #endregion Variables

        #region Properities

        /// <summary>
        /// Counts non-hostage targets on each read; the result window shows it as TARGETS_HIT_MAX,
        /// as HostageCount fills CIVILS_HIT_MAX.
        /// </summary>
        private int EnemyCount
        {
            get { int enemies = 0; foreach (var target in killhouseTargets) { if (!target.isHostage) enemies++; } return enemies; }
        }

        private int HostageCount
        {
            get { int hostages = 0; foreach (var target in killhouseTargets) { if (target.isHostage) hostages++; } return hostages; }
        }

        #endregion Properities


        private void Awake()
        {
            if (INSTANCE == null) INSTANCE = this;
        }

        void Start()
        {
            playerFPP = Player.INSTANCE.GetComponent<CtrlFPP>();

            ManageEvents.KillhouseHitEvent.AddListener(OnTargetHit);

            GenerateNotification();

            // Collects every active KillhouseTarget and KillhouseLaser in the scene, replacing the
            // serialized lists.
            killhouseTargets = FindObjectsOfType<KillhouseTarget>().ToList();
            killhouseLasers = FindObjectsOfType<KillhouseLaser>().ToList();

            // Same gate values ResetGame restores, so both gates start in their idle state.
            killhouseExitGate.SetBool(true);
            killhouseStartGate.SetBool(true);
        }

        private void OnDestroy()
        {
            ManageEvents.KillhouseHitEvent.RemoveListener(OnTargetHit);
        }

        #region Game Logic Methods

        public void StartKillhouseGame(ShootingRangePost post, KillhouseMode gameMode)
        {
            BeginGame();

            isKillhouseGamePlaying = true;
            currentKillhouseGameMode = gameMode;

            ShowInfoWindow(gameMode, post);
        }

        private void ShowInfoWindow(KillhouseMode gameMode, ShootingRangePost post)
        {
            string title = "";
            string description = "";

            switch (gameMode)
            {
                case KillhouseMode.RandomCivilsAndTargets:
                    title = LocalizationManager.GetTranslation(killhouseRandomTargetsWindowNameLocKey);
                    description = LocalizationManager.GetTranslation(killhouseRandomTargetsWindowDescriptionLocKey);
                    break;

                case KillhouseMode.StaticCivilsAndTargets:
                    title = LocalizationManager.GetTranslation(killhouseStaticTargetsWindowNameLocKey);
                    description = LocalizationManager.GetTranslation(killhouseStaticTargetsWindowDescriptionLocKey);
                    break;
            }

            ManageEvents.OverrideQuestTasksWindow.Invoke(new QuestTaskDisplayData(new LocalizeConfig("ShootingRange/INFO_SHOOTING_RANGE_GAME_CONFIRM_NAME")), null);
            ManageEvents.ShowInfoWindow.Invoke(title, description, delegate
            {
                Player.CURRENT_POST.Leave(true);
                StartCoroutine(KillhouseRoutine(gameMode));
            });
        }

        private IEnumerator KillhouseRoutine(KillhouseMode gameMode)
        {
            // The mode only changes the first GameInit argument: true for random targets, false
            // for static ones.
            switch (gameMode)
            {
                case KillhouseMode.RandomCivilsAndTargets:
                    foreach (var target in killhouseTargets) target.GameInit(true, randomEnemyTargetChance, enemyPoints, hostagePoints);
            break;

                case KillhouseMode.StaticCivilsAndTargets:
                    foreach (var target in killhouseTargets) target.GameInit(false, randomEnemyTargetChance, enemyPoints, hostagePoints);
            break;
            }

            // Each laser gets the targets of its laser group before the lasers are initialised.
            SetTargetsToLaser();

            foreach (var laser in killhouseLasers) laser.GameInit();

            // Both gates take the opposite value for the run; the start gate flips back when the
            // countdown ends.
            killhouseStartGate.SetBool(false);
            killhouseExitGate.SetBool(false);

            currentKillhouseGamePhase = KillhousePhase.GoToStartPosition;
            ManageEvents.OverrideQuestTasksWindow.Invoke(new QuestTaskDisplayData(new LocalizeConfig("ShootingRange/INFO_SHOOTING_RANGE_POSITION_NAME")), null);

            BlockCombatPlayer(true, true);

            WaypointStartPos.Request(delegate
            {
                currentKillhouseGamePhase = KillhousePhase.AttachedToPosition;
            });

            while (currentKillhouseGamePhase != KillhousePhase.AttachedToPosition) yield return null;

            // Snaps only while the phase is AttachedToPosition, so it stops by itself when the
            // countdown sets Game.
            StartCoroutine(SnapPlayer());

            ManageEvents.ShowNotification.Invoke(startGameNotification);

            while (InputAxis.GET(RedefinableID.ThrowDisc).Down == false) yield return null;

            // After 3 s the run begins: phase Game, combat unblocked, start gate flipped and
            // stopwatch started.
            ManageEvents.StartSkeetTimer.Invoke(3f, delegate
            {
                currentKillhouseGamePhase = KillhousePhase.Game;
                BlockCombatPlayer(false, true);
                killhouseStartGate.SetBool(true);

                ManageEvents.StartStopwatch.Invoke();
                ManageEvents.OverrideQuestTasksWindow.Invoke(new QuestTaskDisplayData(new LocalizeConfig("CQB/KILLHOUSE_RUN_AND_SHOOT")), null);
            });

            while (currentKillhouseGamePhase != KillhousePhase.GoToExit) yield return null;

            if (currentKillhouseGamePhase == KillhousePhase.GoToExit) killhouseExitGate.SetBool(true);

            while (currentKillhouseGamePhase != KillhousePhase.EndGame) yield return null;

            ManageEvents.StopStopwatch.Invoke();

            string title = LocalizationManager.GetTranslation("ShootingRange/INFO_SHOOTING_RANGE_END_SCORE_NAME");
            string description = LocalizationManager.GetTranslation("CQB/KILLHOUSE_RESULT");

            Dictionary<string, object> data = new Dictionary<string, object>();
            // Time minus enemy points minus hostage points: 45.3 s with enemy points 6 and hostage
            // points -4 gives 45.3 - 6 + 4 = "43.30".
            float finalResult = killhouseTime - hitedTargetsPoints - hitedHostagesPoints;
            data.Add("FINAL_RESULT", finalResult.ToString("F2"));
            data.Add("TARGETS_HIT_COUNT", hitedTargets);
            data.Add("TARGETS_HIT_MAX", EnemyCount);
            data.Add("TARGETS_POINTS", hitedTargetsPoints);
            data.Add("CIVILS_HIT_COUNT", hitedHostages);
            data.Add("CIVILS_HIT_MAX", HostageCount);
            data.Add("CIVILS_POINTS", hitedHostagesPoints);
            data.Add("KILLHOUSE_TIME", killhouseTime.ToString("F2"));
            // KILLHOUSE_TIME is preformatted to two decimals, while TOTAL_TIME passes the raw
            // float.
            data.Add("TOTAL_TIME", killhouseTime);
            LocalizationManager.ApplyLocalizationParams(ref description, data);

            ManageEvents.ShowInfoWindow.Invoke(title, description, delegate
            {
                EndGame();
            });
        }

        /// <summary>
        /// Counts a hit as hostage or enemy by the target's isHostage flag and adds its points to
        /// the matching total, only while the game is playing.
        /// </summary>
        private void OnTargetHit(KillhouseTarget target)
        {
            if (isKillhouseGamePlaying)
            {
                if (target.isHostage)
                {
                    //civil
                    hitedHostages += 1;
                    hitedHostagesPoints += target.points;
                }
                else
                {
                    //enemy
                    hitedTargets += 1;
                    hitedTargetsPoints += target.points;
                }
            }
        }

        private IEnumerator SnapPlayer()
        {
            while (currentKillhouseGamePhase == KillhousePhase.AttachedToPosition)
            {
                playerFPP.Snap(WaypointStartPos.transform);

                yield return null;
            }
        }

        /// <summary>
        /// Rebuilds each laser's enemy and civil lists from the targets sharing its laserGroup,
        /// split by isHostage.
        /// </summary>
        private void SetTargetsToLaser()
        {
            foreach (var laser in killhouseLasers)
            {
                laser.killhouseTargets.Clear();
                laser.killhouseCivils.Clear();

                laser.killhouseTargets = killhouseTargets.Where(x => x.laserGroup == laser.laserGroup && !x.isHostage).ToList();
                laser.killhouseCivils = killhouseTargets.Where(x => x.laserGroup == laser.laserGroup && x.isHostage).ToList();
            }
        }

        #endregion Game Logic Methods

        #region Notifications

        public void GenerateNotification()
        {
            LocalizeConfig startLocConfig = new LocalizeConfig("GAME_UI/L_NOTIFICATION_START_TARGET_GAME");
            startLocConfig.localizationParams.Add(new LocalizationParamsManager.ParamValue { Name = "KEY", Value = InputAxis.GET_DEFAULT_KEY_STRING(RedefinableID.ThrowDisc, true) });
            startGameNotification = new NotificationData(startLocConfig, delegate { return InputAxis.GET(RedefinableID.ThrowDisc).Down; });
        }

        /// <summary>
        /// Sets the phase on both show and hide, so callers can drive the routine into GoToExit or
        /// EndGame through here. The leaving notification is used for LeavingArea, and on hide also
        /// for GoToStartPosition; any other phase uses the interrupted one.
        /// </summary>
        public void AreaNotification(KillhousePhase phase, bool show)
        {
            currentKillhouseGamePhase = phase;

            if (show)
                ManageEvents.ShowNotification.Invoke(phase == KillhousePhase.LeavingArea ? leavingNotification : interruptedNotification);
            else
                ManageEvents.DisableNotification.Invoke(phase == KillhousePhase.LeavingArea || phase == KillhousePhase.GoToStartPosition ? leavingNotification : interruptedNotification);
        }

        #endregion Notifications

        public override void ResetGame()
        {
            base.ResetGame();

            // Stops KillhouseRoutine and SnapPlayer before the phase returns to NONE.
            StopAllCoroutines();

            killhouseStartGate.SetBool(true);
            killhouseExitGate.SetBool(true);
            WaypointStartPos.DisableWaypoint();
            BlockCombatPlayer(false);

            isKillhouseGamePlaying = false;

            hitedTargets = 0;
            hitedHostages = 0;
            hitedHostagesPoints = 0f;
            hitedTargetsPoints = 0f;

            // Targets and lasers are reset but stay in their lists, ready for the next GameInit.
            killhouseTargets.ForEach(target => target.TargetReset());

            killhouseLasers.ForEach(laser => laser.LaserReset());

            ManageEvents.DisableNotification.Invoke(startGameNotification);
            ManageEvents.DisableNotification.Invoke(leavingNotification);

            currentKillhouseGameMode = KillhouseMode.NONE;
            currentKillhouseGamePhase = KillhousePhase.NONE;
        }
    }
}
