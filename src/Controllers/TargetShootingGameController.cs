/*
 * Runs the shooting range's target mini games: free shooting, one minute, one magazine and
 * sharpshooter. StartTargetShootingGame sets the mode and starts TargetGameRoutine. That coroutine
 * sends the player to a waypoint and waits for the waypoint callback to set the phase to
 * AttachedToPosition. It then prepares the gun and targets and runs the chosen mode's rounds. Hits
 * arrive through FoldableTargetHitEvent in OnTargetHit, which adds points and removes the target
 * from shownTargets. The round loops poll that list to know when a round is over.
 * currentTargetGamePhase is shared state: SnapPlayer, EscapePauseTimer and OneMinuteGameCoroutine
 * run only while it equals Game, and ResetGame stops every coroutine and restores the scene.
 */
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using Shooting;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using UserInterface;

namespace Controllers
{
    public class TargetShootingGameController : ShootingRangeGameController
    {
        /// <summary>
        /// Set in Awake only while still null, so a second instance leaves the first one
        /// registered.
        /// </summary>
        public static TargetShootingGameController INSTANCE;

        /// <summary>
        /// Passed as the second argument of BlockCombatPlayer while rounds are set up and released,
        /// whereas the end-of-game calls pass cycleGunLowered: true explicitly.
        /// </summary>
        public bool LowerGunBeforeShoot;
        /// <summary>
        /// Gates OnTargetHit; set in StartTargetShootingGame and cleared in ResetGame, so hits
        /// outside a game score nothing.
        /// </summary>
        public bool isTargetGamePlaying;
        public bool DEBUG;
        /// <summary>
        /// Zeroed by ResetResult and read at the end of each OneMag or Sharpshooter round, rounded
        /// to hundredths: 12.3456 becomes Math.Round(1234.56) = 1235, then 12.35.
        /// </summary>
        public float shootingTime;

        /// <summary>
        /// Divisor in OneMinuteGameCoroutine: the wait before the next target is shownTargets.Count
        /// / showTargetTime seconds, e.g. 5 shown targets / 2.5 = 2 seconds.
        /// </summary>
        [SerializeField, Tooltip("actual shown targets / showTargetTime")] private float showTargetTime = 2.5f;

        /// <summary>
        /// Requested for every mode except free shooting, and SnapPlayer pins the player to it for
        /// the whole Game phase.
        /// </summary>
        [SerializeField] private UserInterface.Waypoint WaypointTargetShootingPosition;
        [SerializeField] private UserInterface.Waypoint WaypointTargetsPanelPosition;
        /// <summary>
        /// Deactivated in GoToPosition and reactivated in ResetGame.
        /// </summary>
        [SerializeField] private List<GameObject> conflictAreas;

        [SerializeField] private int HelpPageOneMag;
        [SerializeField] private int HelpPageOneMinute;
        [SerializeField] private int HelpPageSharpshooter;

        private CombatPlayer combatPlayer;
        private GunAnimator gunAnimator;

        /// <summary>
        /// Built by CreateTaskTargetInfo; UpdateTaskTargetInfo rewrites element 0, so for the three
        /// scored modes the list must be created before the first hit is counted.
        /// </summary>
        private List<TaskDisplayData> tasksToDisplayGame = new List<TaskDisplayData>();

        /// <summary>
        /// Filled once in Start from all seven distance lists; used to hide every target when a
        /// game starts and to reset them all in ResetGame.
        /// </summary>
        private List<FoldableTarget> AllTargets = new List<FoldableTarget>();

        /// <summary>
        /// OneMinute and OneMag draw from 20m and 50m, Sharpshooter from 50m, 100m or 200m
        /// depending on the gun; the remaining lists are only reached through AllTargets.
        /// </summary>
        [SerializeField] private List<FoldableTarget> targets20m, targets50m, targets100m, targets150m, targets200m, targets250m, targets300m;
        /// <summary>
        /// Pool of candidates: in OneMag each pick is removed from it, while in OneMinute it stays
        /// whole and picks are tracked by index.
        /// </summary>
        private List<FoldableTarget> availableGameTargets = new List<FoldableTarget>();
        /// <summary>
        /// Targets currently up in the round. OnTargetHit removes hit ones and the round loops end
        /// when it is empty. HideTargets walks it without clearing it.
        /// </summary>
        private List<FoldableTarget> shownTargets = new List<FoldableTarget>();

        #region Data

        [Header("Mini Games")]
        [SerializeField] private string magReloadWarningLocKey;

        private TargetShootingMode currentTargetGameMode;
        private TargetShootingPhase currentTargetGamePhase;

        /// <summary>
        /// Both notifications are built once in Start and are disabled in ResetGame;
        /// startGameNotification is shown just before the routine waits for the ThrowDisc press.
        /// </summary>
        private NotificationData startWarmUpNotification;
        private NotificationData startGameNotification;
        #endregion

        #region Help

        [Header("Help"), SerializeField]
        private HelpSet helpOneMag;
        [SerializeField] private HelpSet helpOneMinute;
        [SerializeField] private HelpSet helpSharpshooter;

        #endregion

        #region One Mag

        [Header("One Mag")]
        [SerializeField]
        private int roundsPerGameOneMag;
        [SerializeField]
        private int maxAmmoInMagazineOneMag;

        /// <summary>
        /// One entry per finished OneMag or Sharpshooter round, listed by
        /// LimitedTargetsSummaryWindow and cleared in ResetGame.
        /// </summary>
        private List<GameInTimeResult> roundsinTimeResults = new List<GameInTimeResult>();
        #endregion

        #region 60 seconds

        [Header("60 seconds")]
        [SerializeField]
        private int maxTargetsInOneMoment;
        [SerializeField] private string OneMinuteSummaryScoreDescription;
        /// <summary>
        /// Handle of OneMinuteGameCoroutine, cleared when that coroutine ends and in ResetGame.
        /// </summary>
        private Coroutine additionalMiniGameCoroutine;
        #endregion

        #region Sharpshooter

        [Header("Sharpshooter")]
        [SerializeField]
        private int roundsPerGameSharpshooter;
        [SerializeField]
        private int maxAmmoInMagazineSharpshooter;
        #endregion

        /// <summary>
        /// targetsShotDown and pointsSum are per round, because ResetResult zeroes them before each
        /// round.
        /// </summary>
        private int targetsShotDown;
        private int pointsSum;
        private int currentGunMaxAmmo;
        /// <summary>
        /// Read from the current gun's tags at game start and passed to each TargetHited call.
        /// </summary>
        private bool isShotgun;

        private void Awake()
        {
            if(INSTANCE ==null)
            INSTANCE = this;
        }

        private void Start()
        {
            // Hits are heard even outside a game, and OnTargetHit filters them by
            // isTargetGamePlaying; OnDestroy removes the listener.
            ManageEvents.FoldableTargetHitEvent.AddListener(OnTargetHit);

            combatPlayer = CombatPlayer.INSTANCE;
            playerTransform = Player.INSTANCE.transform;
            playerFPP = Player.INSTANCE.GetComponent<CtrlFPP>();

            GenerateNotification();

            // Runs once, so AllTargets holds each serialized target once per list it appears in.
            SetAllTargets();
        }

        private void OnDestroy()
        {
            ManageEvents.FoldableTargetHitEvent.RemoveListener(OnTargetHit);
        }

        /// <summary>
        /// Entry point. The mode must be stored before the coroutine starts, because GoToPosition
        /// reads currentTargetGameMode to choose a waypoint.
        /// </summary>
        public void StartTargetShootingGame(ShootingRangePost post, TargetShootingMode gameMode)
        {
            BeginGame();

            isTargetGamePlaying = true;

            currentTargetGameMode = gameMode;
            ManageEvents.OverrideQuestTasksWindow.Invoke(new QuestTaskDisplayData(new LocalizeConfig("ShootingRange/INFO_SHOOTING_RANGE_GAME_CONFIRM_NAME")), null);
            Player.CURRENT_POST.Leave(true);

            StartCoroutine(TargetGameRoutine(gameMode));
        }

        /// <summary>
        /// Drives one whole game: walk to position, then either free shooting or setup followed by
        /// the chosen mode's loop, ending in a summary window whose close callback calls EndGame.
        /// </summary>
        private IEnumerator TargetGameRoutine(TargetShootingMode gameMode)
        {
            isHelpWindowOpen = false;
            isGunChangeBlocked = true;
            // The gun is read once here, on the frame where gun changes are blocked; ResetGame
            // clears both.
            gunAnimator = combatPlayer.CurrentGun.mAnimCtrl;
            isShotgun = combatPlayer.CurrentGun.mTemplate.Tags.Contains(TagOfGun.Shotgun);

            AllTargets.ForEach(target =>
            {
                target.Hide();
            });

            GoToPosition();

            // Waits for the waypoint callback set in GoToPosition; until then nothing else in the
            // game starts.
            while (currentTargetGamePhase != TargetShootingPhase.AttachedToPosition)
            {
                yield return null;
            }

            // Free shooting stops here: PrepareGame never runs, so the phase never becomes Game
            // and neither SnapPlayer nor EscapePauseTimer starts; closing the info window ends the
            // game.
            if (gameMode == TargetShootingMode.FreeShooting)
            {
                string targetSetTaskTitle = LocalizationManager.GetTranslation("ShootingRange/INFO_FREE_SHOOTING_SET_TARGETS_WINDOW_NAME");
                string targetSetTaskDescription = LocalizationManager.GetTranslation("ShootingRange/INFO_FREE_SHOOTING_SET_TARGETS_DESCRIPTION");
                ManageEvents.ShowInfoWindow.Invoke(targetSetTaskTitle, targetSetTaskDescription, () => { EndGame(); }); ;
                yield break;
            }

            // Sets the phase to Game and starts SnapPlayer, and must come before EscapePauseTimer
            // and OneMinuteGameCoroutine, which loop only while the phase is Game.
            PrepareGame();

            // Needs gunAnimator, which was assigned at the top of this routine.
            SetGunAmmoLimits(currentTargetGameMode);

            // The key is per mode, e.g. help_OneMag; the default of -1 means help opens
            // automatically the first time each mode is played and is then stored as seen.
            if (PlayerPrefs.GetInt($"help_{gameMode}", -1) != 1)
            {
                PlayerPrefs.SetInt($"help_{gameMode}", 1);
                HelpRequest();
            }

            yield return new WaitForSeconds(0.3f);

            // The sharpshooter mode starts only once the gun holds at least one round, so the
            // reload prompt stays forced until the player loads.
            if (currentTargetGameMode == TargetShootingMode.Sharpshooter)
            {
                gunAnimator.EnableSharpshootingGame(true);

                while (gunAnimator.GetAmmo == 0)
                {
                    gunAnimator.ForceReloadNotification(true);
                    yield return null;
                }

                gunAnimator.ForceReloadNotification(false);

                yield return new WaitForSeconds(1.5f);
            }

            ManageEvents.ShowNotification.Invoke(startGameNotification);

            // The game starts on the ThrowDisc press, the same key shown in startGameNotification.
            while (!InputAxis.GET(RedefinableID.ThrowDisc).Down)
            {
                yield return null;
            }

            StartCoroutine(EscapePauseTimer());

            // A 3 second countdown starts the 60 second game, whose own callback clears isTimerOn;
            // this coroutine only polls that flag.
            if (currentTargetGameMode == TargetShootingMode.OneMinute)
            {
                CreateTaskTargetInfo();

                bool isTimerOn = true;

                ManageEvents.StartSkeetTimer.Invoke(3f, () =>
                {
                    #region one minute game loop

                    SetOneMinuteTargets();

                    additionalMiniGameCoroutine = StartCoroutine(OneMinuteGameCoroutine());

                    BlockCombatPlayer(false, LowerGunBeforeShoot);

                    ManageEvents.StartSkeetTimer.Invoke(60f, () =>
                    {
                        isTimerOn = false;
                    });
                    #endregion
                });

                while (isTimerOn)
                {
                    yield return null;
                }

                #region one minute game end

                // Freezes the player, hides remaining targets, waits 1.25 s, then releases the
                // player and opens the score window.
                BlockCombatPlayer(true, cycleGunLowered: true);
                HideTargets();
                yield return new WaitForSeconds(1.25f);
                BlockCombatPlayer(false, cycleGunLowered: true);
                OneMinuteSummaryWindow();

                #endregion
            }
            else if (gameMode == TargetShootingMode.OneMag)
            {
                #region one mag game loop

                // Set when Reload is pressed mid-round; the round is then discarded and i-- makes
                // the for loop replay it.
                bool blockGameProgress = false;
                // Incremented after each recorded round except the last, so with 3 rounds the
                // results are numbered 1, 2, 3 and a replayed round keeps its number.
                int roundIndex = 1;

                for (int i = 0; i < roundsPerGameOneMag; i++)
                {
                    // Each round needs a full magazine up to currentGunMaxAmmo; a larger load is
                    // trimmed below.
                    while (gunAnimator.IsReloading || gunAnimator.GetAmmo < currentGunMaxAmmo)
                    {
                        gunAnimator.ForceReloadNotification(true);
                        yield return null;
                    }

                    gunAnimator.ForceReloadNotification(false);

                    if (gunAnimator.GetAmmo > currentGunMaxAmmo)
                    {
                        gunAnimator.SetAmmo(currentGunMaxAmmo);
                    }

                    // Picks currentGunMaxAmmo targets, shows them and sets isReloadBlocked, which
                    // the countdown callback below clears.
                    PrepareOneMag();

                    BlockCombatPlayer(true, LowerGunBeforeShoot);

                    yield return new WaitForSeconds(1.5f);

                    ManageEvents.StartSkeetTimer.Invoke(3f, () =>
                    {
                        isReloadBlocked = false;
                        BlockCombatPlayer(false, LowerGunBeforeShoot);
                        ManageEvents.StartStopwatch.Invoke();
                    });

                    // Holds the round until the 3 second countdown has unblocked the player and
                    // started the stopwatch.
                    while (isReloadBlocked)
                    {
                        yield return null;
                    }

                    // Ends when every shown target is hit, when Reload is pressed (aborted round)
                    // or when the magazine is empty (round kept with the points scored so far).
                    while (shownTargets.Count > 0)
                    {
                        if (InputAxis.GET(RedefinableID.Reload).Down)
                        {
                            HideTargets();
                            ManageEvents.StopStopwatch.Invoke();

                            yield return new WaitForSeconds(1.5f);

                            blockGameProgress = true;
                            break;
                        }

                        if (gunAnimator.GetAmmo == 0)
                        {
                            HideTargets();
                            break;
                        }

                        yield return null;
                    }

                    ManageEvents.StopStopwatch.Invoke();

                    if (blockGameProgress)
                    {
                        blockGameProgress = false;
                        i--;
                    }
                    else
                    {
                        yield return new WaitForSeconds(0.5f);

                        // Records the round with the points summed by OnTargetHit and the time
                        // rounded to hundredths.
                        roundsinTimeResults.Add(new GameInTimeResult(roundIndex, pointsSum, (float)System.Math.Round(shootingTime * 100f) / 100f));

                        if (i != roundsPerGameOneMag - 1)
                        {
                            roundIndex++;
                        }
                    }
                }

                LimitedTargetsSummaryWindow();

                #endregion
            }
            else if (currentTargetGameMode == TargetShootingMode.Sharpshooter)
            {
                #region sharpshooter

                // Set when the player presses Reload with an empty gun during a round; that round
                // is dropped without a result.
                bool blockGameProgress = false;

                gunAnimator.EnableSharpshootingGame(true);

                // Zero-based here, stored as roundIndex + 1 so the summary starts at round 1.
                for (int roundIndex = 0; roundIndex < roundsPerGameSharpshooter; roundIndex++)
                {
                    while (gunAnimator.GetAmmo == 0)
                    {
                        gunAnimator.ForceReloadNotification(true);
                        yield return null;
                    }

                    gunAnimator.ForceReloadNotification(false);

                    // Chooses the single target before PrepareSharpshooter resets the score and
                    // builds the task text.
                    SetTargetsSharpshooter();

                    PrepareSharpshooter();

                    BlockCombatPlayer(true, LowerGunBeforeShoot);

                    yield return new WaitForSeconds(1);

                    // Unlike OneMag, the target appears only when the countdown finishes.
                    ManageEvents.StartSkeetTimer.Invoke(3f, () =>
                    {
                        BlockCombatPlayer(false, LowerGunBeforeShoot);
                        ShowTargets();
                        ManageEvents.StartStopwatch.Invoke();
                    });

                    // Ends when the single target is hit or the gun runs dry; a dry gun hides the
                    // target and resets it before leaving the loop.
                    while (shownTargets.Count > 0)
                    {
                        // Reload on an empty gun marks the round as dropped; the loop still moves
                        // to the next round index.
                        if (InputAxis.GET(RedefinableID.Reload).Down && gunAnimator.GetAmmo == 0)
                        {
                            HideTargets();
                            shownTargets.ForEach(target => target.ResetGameTarget());
                            blockGameProgress = true;
                            break;
                        }

                        if (gunAnimator.GetAmmo == 0)
                        {
                            gunAnimator.ForceReloadNotification(true);
                            HideTargets();
                            shownTargets.ForEach(target => target.ResetGameTarget());
                            break;
                        }

                        yield return null;
                    }

                    if (blockGameProgress)
                    {
                        ManageEvents.StopStopwatch.Invoke();
                        blockGameProgress = false;
                    }
                    else
                    {
                        ManageEvents.StopStopwatch.Invoke();
                        yield return new WaitForSeconds(0.5f);
                        // Rounds that ended by a hit or by running dry are recorded, the latter
                        // with whatever points were scored.
                        roundsinTimeResults.Add(new GameInTimeResult(roundIndex + 1, pointsSum, (float)System.Math.Round(shootingTime * 100f) / 100f));
                    }
                }

                LimitedTargetsSummaryWindow();

                #endregion
            }
        }

        /// <summary>
        /// Re-snaps the player to the shooting waypoint every frame until the phase leaves Game,
        /// via AreaNotification or ResetGame.
        /// </summary>
        private IEnumerator SnapPlayer()
        {
            while (currentTargetGamePhase == TargetShootingPhase.Game)
            {
                playerFPP.Snap(WaypointTargetShootingPosition.transform);
                yield return null;
            }
        }

        /// <summary>
        /// On each ESC press sends PauseTimer(true) if MainMenu reports being in the menu and
        /// PauseTimer(false) otherwise, for as long as the phase is Game.
        /// </summary>
        private IEnumerator EscapePauseTimer()
        {
            while (currentTargetGamePhase == TargetShootingPhase.Game)
            {
                if (InputAxis.GET(RedefinableID.ESC).Down)
                {
                    if (!MainMenu.INSTANCE.InMenu)
                    {
                        ManageEvents.PauseTimer.Invoke(false);
                    }
                    else if (MainMenu.INSTANCE.InMenu)
                    {
                        ManageEvents.PauseTimer.Invoke(true);
                    }
                }

                yield return null;
            }
        }

        /// <summary>
        /// Puts exactly one target in shownTargets, chosen by gun tag: pistol or revolver from
        /// 100m, sniper rifle from 200m, shotgun from 50m, anything else from 200m. Tags are tested
        /// in that order, so a gun tagged both Pistol and Shotgun draws from 100m.
        /// </summary>
        private void SetTargetsSharpshooter()
        {
            shownTargets.Clear();

            // Used only by the final else branch; the tagged branches draw their own index.
            int rnd = UnityEngine.Random.Range(0, targets200m.Count);

            if(combatPlayer.CurrentGun.mTemplate.Tags.Contains(TagOfGun.Pistol)|| combatPlayer.CurrentGun.mTemplate.Tags.Contains(TagOfGun.Revolver))
            {
                rnd = UnityEngine.Random.Range(0, targets100m.Count);
                shownTargets.Add(targets100m[rnd]);
            }
            else if(combatPlayer.CurrentGun.mTemplate.Tags.Contains(TagOfGun.SniperRifle))
            {
                rnd = UnityEngine.Random.Range(0, targets200m.Count);
                shownTargets.Add(targets200m[rnd]);
            }
            else if(combatPlayer.CurrentGun.mTemplate.Tags.Contains(TagOfGun.Shotgun))
            {
                rnd = UnityEngine.Random.Range(0, targets50m.Count);
                shownTargets.Add(targets50m[rnd]);
            }
            else
            {
                shownTargets.Add(targets200m[rnd]);
            }
            shownTargets[0].ResetGameTarget();
        }

        /// <summary>
        /// The pool for the one minute game is 20m plus 50m, and targets are later picked from it
        /// by index.
        /// </summary>
        private void SetOneMinuteTargets()
        {
            shownTargets.Clear();
            availableGameTargets.Clear();
            availableGameTargets.AddRange(targets20m);
            availableGameTargets.AddRange(targets50m);
        }

        /// <summary>
        /// Merges the given lists into the pool, resets every target in it, then moves
        /// targetNumberLimit random picks into shownTargets. Each pick is removed from the pool, so
        /// one target cannot be picked twice in a round.
        /// </summary>
        private void SetLimitedTargets(List<List<FoldableTarget>> targets, int targetNumberLimit)
        {
            availableGameTargets.Clear();
            shownTargets.Clear();

            foreach (var targetList in targets)
            {
                availableGameTargets.AddRange(targetList);
            }
            availableGameTargets.ForEach(target => target.ResetGameTarget());

            for (int i = 0; i < targetNumberLimit; i++)
            {
                int rnd = UnityEngine.Random.Range(0, availableGameTargets.Count - 1);
                shownTargets.Add(availableGameTargets[rnd]);
                availableGameTargets.RemoveAt(rnd);
            }
        }

        /// <summary>
        /// Sets the GoToPosition phase, turns off the conflict areas and requests a waypoint chosen
        /// by mode. Its arrival callback is the only place here that sets AttachedToPosition, which
        /// TargetGameRoutine waits for.
        /// </summary>
        private void GoToPosition()
        {
            currentTargetGamePhase = TargetShootingPhase.GoToPosition;

            conflictAreas.ForEach(area =>
            {
                area.gameObject.SetActive(false);
            });

            ManageEvents.OverrideQuestTasksWindow.Invoke(new QuestTaskDisplayData(new LocalizeConfig("ShootingRange/INFO_SHOOTING_RANGE_POSITION_NAME")), null);
            // active target shooting waypoint
            if (currentTargetGameMode == TargetShootingMode.FreeShooting)
            {
                WaypointTargetsPanelPosition.Request(() =>
                {
                    // after approach target shooting waypoint
                    currentTargetGamePhase = TargetShootingPhase.AttachedToPosition;
                });
            }
            else
            {
                WaypointTargetShootingPosition.Request(() =>
                {
                    // after approach target shooting waypoint
                    currentTargetGamePhase = TargetShootingPhase.AttachedToPosition;
                });
            }
        }

        /// <summary>
        /// Order matters: results are reset and leftover targets hidden before the phase switches
        /// to Game, and SnapPlayer starts last so that it sees the Game phase.
        /// </summary>
        private void PrepareGame()
        {
            ResetResult();

            HideTargets();

            ManageEvents.OverrideQuestTasksWindow.Invoke(new QuestTaskDisplayData(new LocalizeConfig("ShootingRange/INFO_SHOOTING_RANGE_GAME_START_NAME")),null);

            BlockCombatPlayer(true, LowerGunBeforeShoot);

            // Resets whatever the pool still holds from the previous game, since the new pool is
            // only built later per mode.
            availableGameTargets.ForEach(target =>
            {
                target.ResetGameTarget();
            });

            ManageEvents.EnableSportShootingTarget.Invoke(true, true);

            currentTargetGamePhase = TargetShootingPhase.Game;

            StartCoroutine(SnapPlayer());         
        }

        /// <summary>
        /// Derives currentGunMaxAmmo per mode: OneMag takes the smaller of ClipSize and its cap,
        /// then trims loaded ammo; Sharpshooter takes its fixed value; OneMinute takes the full
        /// ClipSize. A missing gunAnimator is logged, but the method carries on.
        /// </summary>
        private void SetGunAmmoLimits(TargetShootingMode gameMode)
        {
            if (!gunAnimator)
            {
                Debug.LogError($"{this}: missing gunAnimator reference");
            }

            if (gameMode == TargetShootingMode.OneMag)
            {
                currentGunMaxAmmo = gunAnimator.ClipSize > maxAmmoInMagazineOneMag ? maxAmmoInMagazineOneMag : gunAnimator.ClipSize;

                if (gunAnimator.GetAmmo > currentGunMaxAmmo)
                {
                    gunAnimator.SetAmmo(currentGunMaxAmmo);
                }
            }
            else if (gameMode == TargetShootingMode.Sharpshooter)
            {
                currentGunMaxAmmo = maxAmmoInMagazineSharpshooter;
            }
            else if (gameMode == TargetShootingMode.OneMinute)
            {
                currentGunMaxAmmo = gunAnimator.ClipSize;
            }
        }

        private void PrepareSharpshooter()
        {
            ResetResult();

            CreateTaskTargetInfo();
        }

        /// <summary>
        /// Per-round OneMag setup: resets the score, draws and shows as many targets as the
        /// magazine holds, refreshes the task text, then blocks reloading until the countdown ends.
        /// </summary>
        private void PrepareOneMag()
        {
            ResetResult();

            List<List<FoldableTarget>> targetLists = new List<List<FoldableTarget>>();
            targetLists.Add(targets20m);
            targetLists.Add(targets50m);

            SetLimitedTargets(targetLists, currentGunMaxAmmo);
            ShowTargets();

            CreateTaskTargetInfo();

            isReloadBlocked = true;
        }

        /// <summary>
        /// Fills POINTS and HIT_COUNT into the localized score template and shows it; closing the
        /// window calls EndGame.
        /// </summary>
        private void OneMinuteSummaryWindow()
        {
            string targetSummaryTitle = LocalizationManager.GetTranslation("ShootingRange/INFO_SHOOTING_RANGE_SHOOTING_RESULT_NAME");

            string targetSummaryDescription = LocalizationManager.GetTranslation("ShootingRange/L_ONE_MINUTE_SCORE_DESCRIPTION");
            Dictionary<string, object> scoreParams = new Dictionary<string, object>();
            scoreParams.Add("POINTS", pointsSum);
            scoreParams.Add("HIT_COUNT", targetsShotDown);
            LocalizationManager.ApplyLocalizationParams(ref targetSummaryDescription, scoreParams);

            ManageEvents.ShowInfoWindow.Invoke(targetSummaryTitle, targetSummaryDescription, () => { EndGame(); });
        }

        /// <summary>
        /// Adds one line per recorded round, each from a fresh copy of the template with SCORE and
        /// TIME at two decimals. With no recorded rounds the description stays empty.
        /// </summary>
        private void LimitedTargetsSummaryWindow()
        {
            string targetSummaryTitle = LocalizationManager.GetTranslation("ShootingRange/INFO_SHOOTING_RANGE_SHOOTING_RESULT_NAME");

            string targetSummaryDescription = "";

            foreach (var item in roundsinTimeResults)
            {
                var template = LocalizationManager.GetTranslation("ShootingRange/L_INFO_LIMITED_TARGETS_RESULT_NAME");
                Dictionary<string, object> scoreParams = new Dictionary<string, object>();
                scoreParams.Add("SCORE", item.score.ToString("F2"));
                scoreParams.Add("POINTS", item.points);
                scoreParams.Add("TIME", item.time.ToString("F2"));
                scoreParams.Add("ROUND_INDEX", item.roundIndex);
                LocalizationManager.ApplyLocalizationParams(ref template, scoreParams);

                targetSummaryDescription += $"{template}\n";
            }

            ManageEvents.ShowInfoWindow.Invoke(targetSummaryTitle, targetSummaryDescription, () => { EndGame(); });
        }

        /// <summary>
        /// Clears the per-round score and time and raises ResetShootingTarget for any listeners.
        /// </summary>
        private void ResetResult()
        {
            ManageEvents.ResetShootingTarget?.Invoke();
            shootingTime = 0f;
            pointsSum = 0;
            targetsShotDown = 0;
        }

        /// <summary>
        /// Tears down any game. The sharpshooter flag is cleared on the gun before gunAnimator is
        /// dropped, StopAllCoroutines ends the routine and every helper loop, and HideTargets runs
        /// before shownTargets is cleared because it walks that list.
        /// </summary>
        public override void ResetGame()
        {
            base.ResetGame();

            if (currentTargetGameMode == TargetShootingMode.Sharpshooter)
            {
                if (gunAnimator)
                {
                    gunAnimator.EnableSharpshootingGame(false);
                }
                else
                {
                    Debug.LogError("Missing gunAnimator reference");
                }
            }

            gunAnimator?.ForceReloadNotification(false);
            gunAnimator = null;

            // Unpauses in case the help window or ESC left the timer paused.
            ManageEvents.PauseTimer.Invoke(false);
            isReloadBlocked = false;
            isGunChangeBlocked = false;

            roundsinTimeResults.Clear();

            StopAllCoroutines();
            additionalMiniGameCoroutine = null;

            ResetResult();
            ManageEvents.EnableSportShootingTarget.Invoke(false, false);
            conflictAreas.ForEach(area =>
            {
                area.gameObject.SetActive(true);
            });
            WaypointTargetShootingPosition.DisableWaypoint();
            WaypointTargetsPanelPosition.DisableWaypoint();

            HideTargets();
            AllTargets.ForEach(target => target.ResetGameTarget());
            shownTargets.Clear();

            // Returning to NONE stops every loop that waits on the Game phase, although
            // StopAllCoroutines has already ended them.
            currentTargetGameMode = TargetShootingMode.NONE;
            currentTargetGamePhase = TargetShootingPhase.NONE;

            isTargetGamePlaying = false;

            BlockCombatPlayer(false, cycleGunLowered: true);

            ManageEvents.DisableNotification.Invoke(startWarmUpNotification);
            ManageEvents.DisableNotification.Invoke(startGameNotification);            
        }

        /// <summary>
        /// Counts each target once: a shot-down target is skipped, and its points are zeroed after
        /// being added. Removing it from shownTargets is what lets the round loops finish.
        /// </summary>
        private void OnTargetHit(FoldableTarget target)
        {
            if(!isTargetGamePlaying)
            {
                return;
            }

            var gameTarget = target.GameTarget;

            if (!gameTarget.IsShotDown)
            {
                gameTarget.TargetHited(isShotgun);
                pointsSum += gameTarget.TargetPoints;
                targetsShotDown++;
                gameTarget.TargetPoints = 0;

                shownTargets.Remove(target);

                UpdateTaskTargetInfo();
            }
        }

        /// <summary>
        /// Replaces the task list with one entry for the current mode: OneMag shows hits / magazine
        /// size, OneMinute shows hits only, and Sharpshooter shows hits / max unless in warm-up.
        /// isWarmUp only switches the header and the Sharpshooter format, and any other mode leaves
        /// the list empty.
        /// </summary>
        private void CreateTaskTargetInfo(bool isWarmUp = false)
        {
            tasksToDisplayGame.Clear();

            if (currentTargetGameMode == TargetShootingMode.OneMag)
            {
                tasksToDisplayGame.Add(new TaskDisplayData(LocalizationManager.GetTranslation("GAME_UI/L_QUEST_TASK_TARGET_SHOOTING_SINGLE") ,string.Format("{0} / {1}", targetsShotDown, currentGunMaxAmmo)));

                ManageEvents.OverrideQuestTasksWindow.Invoke(isWarmUp ?
                    new QuestTaskDisplayData(new LocalizeConfig("ShootingRange/INFO_SHOOTING_RANGE_WARM_UP_NAME")) : new QuestTaskDisplayData(new LocalizeConfig("ShootingRange/INFO_SHOOTING_RANGE_GAME_IN_PROGRESS_NAME")),
                    tasksToDisplayGame);
            }
            else if (currentTargetGameMode == TargetShootingMode.OneMinute)
            {
                tasksToDisplayGame.Add(new TaskDisplayData(LocalizationManager.GetTranslation("GAME_UI/L_QUEST_TASK_TARGET_SHOOTING_SINGLE"), targetsShotDown.ToString()));

                ManageEvents.OverrideQuestTasksWindow.Invoke(isWarmUp ?
                    new QuestTaskDisplayData(new LocalizeConfig("ShootingRange/INFO_SHOOTING_RANGE_WARM_UP_NAME")) : new QuestTaskDisplayData(new LocalizeConfig("ShootingRange/INFO_SHOOTING_RANGE_GAME_IN_PROGRESS_NAME")),
                    tasksToDisplayGame);
            }
            else if (currentTargetGameMode == TargetShootingMode.Sharpshooter)
            {
                tasksToDisplayGame.Add(new TaskDisplayData(LocalizationManager.GetTranslation("GAME_UI/L_QUEST_TASK_TARGET_SHOOTING_SINGLE"), isWarmUp ? targetsShotDown.ToString() : string.Format("{0} / {1}", targetsShotDown, currentGunMaxAmmo)));

                ManageEvents.OverrideQuestTasksWindow.Invoke(isWarmUp ?
                    new QuestTaskDisplayData(new LocalizeConfig("ShootingRange/INFO_SHOOTING_RANGE_WARM_UP_NAME")) : new QuestTaskDisplayData(new LocalizeConfig("ShootingRange/INFO_SHOOTING_RANGE_GAME_IN_PROGRESS_NAME")),
                    tasksToDisplayGame);
            }
        }

        /// <summary>
        /// Rewrites entry 0 with the same formats as CreateTaskTargetInfo, e.g. 3 / 10 in OneMag,
        /// and pushes it as list item 0.
        /// </summary>
        private void UpdateTaskTargetInfo(bool isWarmUp = false)
        {
            if(currentTargetGameMode == TargetShootingMode.OneMinute)
            {
                tasksToDisplayGame[0].AdditionalText = targetsShotDown.ToString();
                ManageEvents.OverrideQuestTaskListItem.Invoke(0, tasksToDisplayGame[0]);
            }
            else if(currentTargetGameMode == TargetShootingMode.OneMag)
            {
                tasksToDisplayGame[0].AdditionalText = string.Format("{0} / {1}", targetsShotDown, currentGunMaxAmmo);
                ManageEvents.OverrideQuestTaskListItem.Invoke(0, tasksToDisplayGame[0]);
            }
            else if (currentTargetGameMode == TargetShootingMode.Sharpshooter)
            {
                tasksToDisplayGame[0].AdditionalText = isWarmUp ? targetsShotDown.ToString() : string.Format("{0} / {1}", targetsShotDown, currentGunMaxAmmo);
                ManageEvents.OverrideQuestTaskListItem.Invoke(0, tasksToDisplayGame[0]);
            }
        }

        #region One Minute Game

        /// <summary>
        /// Spawns targets one at a time while the phase is Game, up to maxTargetsInOneMoment at
        /// once. The delay grows with the number of targets already up, and repeats are avoided for
        /// the last four picks.
        /// </summary>
        private IEnumerator OneMinuteGameCoroutine()
        {
            // Indices of recent picks; clearing it after four lets a target return once four
            // others have been shown.
            List<int> recentlyUsedIndexes = new List<int>();

            while (currentTargetGamePhase == TargetShootingPhase.Game)
            {
                if (recentlyUsedIndexes.Count >= 4)
                {
                    recentlyUsedIndexes.Clear();
                }

                if (shownTargets.Count >= maxTargetsInOneMoment)
                {
                    yield return null;
                }
                else
                {
                    float timeToShowNextTarget = 0;

                    // Count is reread every frame, so a hit during the wait shortens it. With 0
                    // shown, the loop exits after one frame; with 3 shown and showTargetTime 2.5,
                    // it exits after about 1.2 s.
                    while (timeToShowNextTarget <= shownTargets.Count / showTargetTime)
                    {
                        timeToShowNextTarget += Time.deltaTime;
                        yield return null;
                    }

                    int rnd = UnityEngine.Random.Range(0, availableGameTargets.Count - 1);

                    // Picks again until it finds a target that is not currently shown, not used
                    // recently and not already shot down. When no such target is left, the recent
                    // picks are cleared, and if that is not enough, the pick waits a frame for the
                    // shot-down targets to fold away.
                    if (!HasOneMinuteCandidate(recentlyUsedIndexes))
                    {
                        recentlyUsedIndexes.Clear();
                        if (!HasOneMinuteCandidate(recentlyUsedIndexes))
                        {
                            yield return null;
                            continue;
                        }
                    }

                    // HasOneMinuteCandidate scans the same index range that Random.Range draws
                    // from, so this retry loop is entered only when some drawable index passes.
                    while (!IsOneMinuteCandidate(rnd, recentlyUsedIndexes))
                    {
                        rnd = UnityEngine.Random.Range(0, availableGameTargets.Count - 1);
                    }

                    // The target joins shownTargets and is raised, and its index is remembered so
                    // it is not picked again soon.
                    shownTargets.Add(availableGameTargets[rnd]);
                    availableGameTargets[rnd].GameTarget.ShowTarget();
                    recentlyUsedIndexes.Add(rnd);
                }
            }

            additionalMiniGameCoroutine = null;
        }

        /// <summary>
        /// True if any index in the drawable range passes IsOneMinuteCandidate; false makes the
        /// spawner clear recent picks or wait a frame.
        /// </summary>
        private bool HasOneMinuteCandidate(List<int> recentlyUsedIndexes)
        {
            for (int i = 0; i < availableGameTargets.Count - 1; i++)
            {
                if (IsOneMinuteCandidate(i, recentlyUsedIndexes))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A candidate is not shown now, not among the recent picks and not already shot down.
        /// </summary>
        private bool IsOneMinuteCandidate(int index, List<int> recentlyUsedIndexes)
        {
            return !shownTargets.Contains(availableGameTargets[index]) && !recentlyUsedIndexes.Contains(index) && !availableGameTargets[index].GameTarget.IsShotDown;
        }

        #endregion
        #region World Mechanics

        private void ShowTargets()
        {
            foreach (var target in shownTargets)
            {
                target.GameTarget.ShowTarget();
            }
        }

        /// <summary>
        /// Leaves shownTargets as it is; callers clear or rebuild the list themselves.
        /// </summary>
        private void HideTargets()
        {
            foreach (var target in shownTargets)
            {
                target.Hide();
            }
        }

        #endregion

        private void SetAllTargets()
        {
            AllTargets.AddRange(targets20m);
            AllTargets.AddRange(targets50m);
            AllTargets.AddRange(targets100m);
            AllTargets.AddRange(targets150m);
            AllTargets.AddRange(targets200m);
            AllTargets.AddRange(targets250m);
            AllTargets.AddRange(targets300m);
        }

        /// <summary>
        /// Both messages get the default ThrowDisc key string as their KEY parameter and carry a
        /// predicate that is true on the frame ThrowDisc is pressed.
        /// </summary>
        private void GenerateNotification()
        {
            LocalizeConfig startGameMessage = new LocalizeConfig("GAME_UI/L_NOTIFICATION_START_TARGET_GAME");
            startGameMessage.localizationParams.Add(new LocalizationParamsManager.ParamValue { Name = "KEY", Value = InputAxis.GET_DEFAULT_KEY_STRING(RedefinableID.ThrowDisc) });
            startGameNotification = (new NotificationData(startGameMessage, () => { return InputAxis.GET(RedefinableID.ThrowDisc).Down; }));

            LocalizeConfig warmUpMessage = new LocalizeConfig("GAME_UI/L_NOTIFICATION_START_TARGET_WARM_UP");
            warmUpMessage.localizationParams.Add(new LocalizationParamsManager.ParamValue { Name = "KEY", Value = InputAxis.GET_DEFAULT_KEY_STRING(RedefinableID.ThrowDisc) });
            startWarmUpNotification = (new NotificationData(warmUpMessage, () => { return InputAxis.GET(RedefinableID.ThrowDisc).Down; }));
        }

        /// <summary>
        /// Called from outside. It sets the phase directly, so any phase other than Game ends
        /// SnapPlayer, EscapePauseTimer and the one-minute spawner. When hiding, a GoToPosition
        /// phase also maps to the leaving notification.
        /// </summary>
        public void AreaNotification(TargetShootingPhase phase, bool show)
        {
            currentTargetGamePhase = phase;
            if (show)
            {
                ManageEvents.ShowNotification.Invoke((phase == TargetShootingPhase.LeavingArea) ? leavingNotification : interruptedNotification);
            }
            else
            {
                ManageEvents.DisableNotification.Invoke((phase == TargetShootingPhase.LeavingArea || phase == TargetShootingPhase.GoToPosition) ? leavingNotification : interruptedNotification);
            }
        }

        /// <summary>
        /// Needs all three help sets, otherwise it returns false without toggling. Each call flips
        /// isHelpWindowOpen and pauses or resumes the timer to match, and free shooting gets the
        /// pause toggle but no help page.
        /// </summary>
        public override bool HelpRequest()
        {
            if (helpSharpshooter == null || helpOneMinute == null || helpOneMag == null)
            {
                Debug.LogWarning($"{this} doesn't have help window assigned!");
                return false;
            }

            isHelpWindowOpen = !isHelpWindowOpen;
            ManageEvents.PauseTimer.Invoke(isHelpWindowOpen);

            if (currentTargetGameMode == TargetShootingMode.Sharpshooter)
            {
                ManageEvents.HelpRequest.Invoke(helpSharpshooter, 0, true);
            }
            else if (currentTargetGameMode == TargetShootingMode.OneMag)
            {
                ManageEvents.HelpRequest.Invoke(helpOneMag, 0, true);
            }
            else if (currentTargetGameMode == TargetShootingMode.OneMinute)
            {
                ManageEvents.HelpRequest.Invoke(helpOneMinute, 0, true);
            }

            return true;
        }

        /// <summary>
        /// One finished round. score = points - 0.5 * time, e.g. 80 points in 12.4 s gives 73.8,
        /// shown by the summary as 73.80.
        /// </summary>
        private class GameInTimeResult
        {
            public int roundIndex;
            public int points;
            public float time;
            public float score;

            /// <summary>
            /// Translated when each result is created, and read only by ToString.
            /// </summary>
            private string roundKey = LocalizationManager.GetTranslation("ShootingRange/INFO_SHOOTING_RANGE_ROUND_NAME");
            private string pointsKey = LocalizationManager.GetTranslation("ShootingRange/INFO_SHOOTING_RANGE_POINTS_NAME");
            private string timeKey = LocalizationManager.GetTranslation("ShootingRange/INFO_SHOOTING_RANGE_TIME_NAME");
            private string scoreKey = LocalizationManager.GetTranslation("GAME_UI/L_SHOOTING_TARGET_TOTAL_SCORES");

            public GameInTimeResult(int round, int roundPoints, float roundTime)
            {
                this.roundIndex = round;
                this.points = roundPoints;
                this.time = roundTime;
                this.score = points - ((time) * 0.5f);
            }

            public override string ToString()
            {
                // Recomputes the score with one decimal, e.g. 73.8, and uses the translated labels
                // above.
                return $"<b>{roundKey} {roundIndex}:</b> {pointsKey}: {points} {timeKey} {time}<br>{scoreKey} {points - ((time))*0.5f:F1}<br>";
            }
        }
    }
}
