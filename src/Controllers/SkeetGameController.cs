/*
 * Runs a skeet mini-game in trap or competitive mode. StartSkeetGame shows an intro window, and
 * closing it sends the player to a station waypoint. Arrival calls SetPlayerPosition, which blocks
 * movement and enables the throw key that Update reads. In trap mode each press launches one disc
 * until 20 are out, then a summary ends the game. In competitive mode a press starts a countdown
 * and a volley; afterwards the station either allows another press or, on its last volley,
 * EndPhase moves to the next station, and station 6 shows the result. actualPhaseIndex, scores,
 * canThrowDiscs and skeetMainPhase are shared by all steps, and ResetGame restores them.
 */
using System.Collections;
using System.Collections.Generic;
using Shooting;
using UnityEngine;
using I2.Loc;
using UserInterface;

namespace Controllers
{
    public class SkeetGameController: ShootingRangeGameController
    {
        /// <summary>
        /// Set by the first Awake; any later instance destroys only its own component and skips the
        /// rest of its setup.
        /// </summary>
        public static SkeetGameController INSTANCE;

        /// <summary>
        /// Reads only actualPhaseIndex: trap sets it to 7, and competitive starts at 0 and rises
        /// with each station.
        /// </summary>
        public bool IsGameRunning => this.actualPhaseIndex != 0;
        public bool isSkeetPlaying;

        public GameObject discTargetPrefab;
        public float speed;
        /// <summary>
        /// Station index, 0–6 for competitive and 7 for trap. It indexes playerSkeetPositions,
        /// skeetPositionData and competitiveSkeetPhases, and it is passed with every released or
        /// hit disc to scores.
        /// </summary>
        public int actualPhaseIndex = 0;
        public SkeetMainPhase skeetMainPhase = SkeetMainPhase.NONE;
        public SkeetMode skeetMode = SkeetMode.NONE;

        [SerializeField] private Transform discsParent;
        /// <summary>
        /// One entry per competitive station, indexed by actualPhaseIndex; each supplies the next
        /// volley and whether it is the station's last.
        /// </summary>
        [SerializeField] private List<CompetitiveSkeetPhase> competitiveSkeetPhases = new List<CompetitiveSkeetPhase>();
        [SerializeField] private List<SkeetPositionDisplayData> skeetPositionData = new List<SkeetPositionDisplayData>();
        [SerializeField] private List<SkeetPosition> playerSkeetPositions;
        /// <summary>
        /// GetLauncher returns the first launcher here that accepts a shot type, so list order
        /// decides ties.
        /// </summary>
        [SerializeField] private List<SkeetLauncher> discLaunchers;

        [SerializeField] private string skeetTrapWindowNameLocKey, skeetTrapWindowDescriptionLocKey;
        [SerializeField] private string skeetCompetitiveWindowNameLocKey, skeetCompetitiveWindowDescriptionLocKey;
        [SerializeField] private int HelpPageSkeetComp, HelpPageSkeetFree, HelpPageTrap;

        private ComponentPool<SkeetTarget> discsPool;
        private Transform playerTrans;
        /// <summary>
        /// Seconds given to the skeet countdown before each competitive volley.
        /// </summary>
        private int timeRemaining = 3;
        /// <summary>
        /// Gates Update's throw key. It is set on arriving at a station and after each non-final
        /// volley. It is cleared by a competitive throw, the 20th trap disc and ResetGame.
        /// </summary>
        private bool canThrowDiscs = false;

        private TaskDisplayData currentTask;

        private SkeetScores scores = new SkeetScores();
        private CompetitiveSkeetPhaseData currentSkeetPhaseData;
        /// <summary>
        /// Filled together with currentSkeetPhaseData; when true, ShootDiscs ends the station
        /// instead of re-enabling the throw key.
        /// </summary>
        private bool isLastPositionPhase = false;

        public Transform discsDestroyedParent;
        /// <summary>
        /// The static notification has no predicate and is removed explicitly; the dynamic one
        /// carries a predicate that is true while ThrowDisc is pressed.
        /// </summary>
        private NotificationData staticThrowDiscNotification;
        private NotificationData dynamicThrowDiscNotification;

        private void Awake()
        {
            if (INSTANCE == null)
            {
                INSTANCE = this;
            }
            else
            {
                Destroy(this);
                return;
            }
            // Player.INSTANCE must already exist when this Awake runs.
            this.playerTrans = Player.INSTANCE.transform;
            this.discsPool = new ComponentPool<SkeetTarget>(this.discTargetPrefab);
        }

        private void Start()
        {
            GenerateNotifications();
        }

        private void GenerateNotifications()
        {
            LocalizeConfig notificationText = new LocalizeConfig("GAME_UI/L_NOTIFICATION_THROW_DISC");
            // Both notifications share this one LocalizeConfig, with KEY set to the default
            // ThrowDisc binding text.
            notificationText.localizationParams.Add(new LocalizationParamsManager.ParamValue() { Name = "KEY", Value = InputAxis.GET_DEFAULT_KEY_STRING(RedefinableID.ThrowDisc, true) });
            this.dynamicThrowDiscNotification = new NotificationData(notificationText, () => { return InputAxis.GET(RedefinableID.ThrowDisc).Down; }, 0f, false);
            this.staticThrowDiscNotification = new NotificationData(notificationText, null, 0f, false);
        }

        private void Update()
        {
            if (this.canThrowDiscs)
            {
                if (InputAxis.GET(RedefinableID.ThrowDisc).Down)
                {
                    // When either gun check returns true, the press is consumed and no disc or
                    // volley is started.
                    if (CombatPlayer.INSTANCE.CurrentGun.mAnimCtrl.ReloadNotification(true))
                    {
                        return;
                    }
                    else if (CombatPlayer.INSTANCE.CurrentGun.mAnimCtrl.SafetyNotification(true))
                    {
                        return;
                    }

                    // Competitive mode clears the gate so one press starts exactly one countdown;
                    // ShootDiscs reopens it. Trap mode keeps the gate open, so each press throws
                    // one disc.
                    if (this.skeetMode == SkeetMode.CompetitiveSkeet)
                    {
                        CompetitiveShooting();
                        this.canThrowDiscs = false;
                    }
                    else if (this.skeetMode == SkeetMode.TrapSkeet)
                    {
                        TrapShooting();
                    }
                }
            }
        }

        public void StartSkeetGame(ShootingRangePost post, SkeetMode gameMode)
        {
            // Registers with the shooting range first, then blocks gun changes. Trap starts at
            // station 7 and competitive at station 0. Scores are cleared before the intro window.
            BeginGame();
            this.isGunChangeBlocked = true;
            this.isHelpWindowOpen = false;
            this.isSkeetPlaying = true;
            this.skeetMode = gameMode;
            this.currentPost = post;
            switch (gameMode)
            {
                case SkeetMode.TrapSkeet:
                    this.actualPhaseIndex = 7;
                    break;
                case SkeetMode.FreeSkeet:
                    FreeSkeet();
                    break;
                case SkeetMode.CompetitiveSkeet:
                    this.actualPhaseIndex = 0;
                    break;
            }
            this.scores.Clear();
            ShowInfoWindow(gameMode, currentPost);
        }

        private void ShowInfoWindow(SkeetMode gameMode, ShootingRangePost post)
        {
            // Only trap and competitive set texts; any other mode shows an empty name and
            // description.
            string windowName = "";
            string windowDescription = "";
            switch (gameMode)
            {
                case SkeetMode.TrapSkeet:
                    windowName = LocalizationManager.GetTranslation(skeetTrapWindowNameLocKey);
                    windowDescription = LocalizationManager.GetTranslation(skeetTrapWindowDescriptionLocKey);
                    break;
                case SkeetMode.CompetitiveSkeet:
                    windowName = LocalizationManager.GetTranslation(skeetCompetitiveWindowNameLocKey);
                    windowDescription = LocalizationManager.GetTranslation(skeetCompetitiveWindowDescriptionLocKey);
                    break;
            }

            // Replaces the quest panel with the begin-game header and no list items.
            ManageEvents.OverrideQuestTasksWindow.Invoke(new QuestTaskDisplayData(new LocalizeConfig("GAME_UI/L_QUEST_TASK_BEGIN_SKEET_GAME"), null), null);
            // Closing the intro window leaves the current post (none on a retry, which opens it
            // from the result window), sends the player to the station for actualPhaseIndex and
            // starts the ESC watcher.
            ManageEvents.ShowInfoWindow.Invoke(windowName,windowDescription, () =>
            {
                Player.CURRENT_POST?.Leave(true);
                GoToPosition(this.actualPhaseIndex);
                StartCoroutine(EscapePauseTimer());
            });
        }

        private void TrapShooting()
        {
            // Trap always uses the medium launcher in single mode. If none matches, no disc is
            // thrown or counted, but the task text is still refreshed.
            SkeetLauncher launcher = GetLauncher(SkeetShootType.medium);
            if (launcher != null)
            {
                SkeetTarget discTarget = this.discsPool.GetObj(this.discsParent);
                launcher.ShootDiscFromLauncher(discTarget, this.speed, SkeetShootMode.single, SkeetShootType.medium, TargetShooted, true);
                this.scores.ReleaseDisc(this.actualPhaseIndex, SkeetShootMode.single, SkeetShootType.medium);
            }

            // After the fifth disc this reads "5/20".
            this.currentTask.AdditionalText = this.scores.ReleasedDiscs.ToString() + "/20";
            ManageEvents.OverrideQuestTaskListItem.Invoke(0, this.currentTask);

            // The released count rises by one per disc, so this fires exactly on the 20th.
            if (this.scores.ReleasedDiscs == 20)
            {
                this.canThrowDiscs = false;
                ManageEvents.DisableNotification.Invoke(this.staticThrowDiscNotification);
                // The 3-second wait lets discs still in the air be hit or land before the hit count
                // is taken for the summary.
                StartCoroutine(WaitToEndGameMode(3f));
            }
        }

        /// <summary>
        /// Waits the given seconds, then grades the hits: under 10 is bad, 10–14 medium, 15 or more
        /// good; for example 12 hits of 20 gives medium. HITS and TOTAL are filled into the joined
        /// text, and closing the window calls FinishSkeetTrap.
        /// </summary>
        private IEnumerator WaitToEndGameMode(float time)
        {
            yield return new WaitForSeconds(time);
            int shootedDiscs = this.scores.DestroyedDiscs;

            string text = LocalizationManager.GetTranslation("GAME_UI/L_SKEET_SUMMARY");
            Dictionary<string, object> dict = new Dictionary<string, object>
            {
                {"HITS", shootedDiscs },
                {"TOTAL", this.scores.ReleasedDiscs }
            };
            text += "\n";

            if (shootedDiscs < 10)
            {
                text += LocalizationManager.GetTranslation("GAME_UI/L_SKEET_BAD");
            }
            else if (shootedDiscs >= 10 && shootedDiscs < 15)
            {
                text += LocalizationManager.GetTranslation("GAME_UI/L_SKEET_MEDIUM");
            }
            else
            {
                text += LocalizationManager.GetTranslation("GAME_UI/L_SKEET_GOOD");
            }

            ManageEvents.FinishQuestTask.Invoke(0);
            LocalizationManager.ApplyLocalizationParams(ref text, dict, true);
            ManageEvents.ShowInfoWindow.Invoke(LocalizationManager.GetTranslation("GAME_UI/L_SKEET_SELECTION_WINDOW_HEADER"), text, FinishSkeetTrap);
        }

        private void FinishSkeetTrap()
        {
            ManageEvents.FinishTrapSkeetTutorial.Invoke();
            EndGame();
        }

        private void CompetitiveShooting()
        {
            // Fills the volley data and last-volley flag for the current station, then starts the
            // countdown, which launches ShootDiscs when it ends.
            this.competitiveSkeetPhases[this.actualPhaseIndex].GetPhaseData(out this.currentSkeetPhaseData, out this.isLastPositionPhase);
            ManageEvents.StartSkeetTimer.Invoke(this.timeRemaining, () => { StartCoroutine(ShootDiscs()); });
        }

        /// <summary>
        /// Throws one disc per listed type, 0.1 s apart, then waits 4 s for the discs to fly. Two
        /// types take 0.2 s plus 4 s before the station ends or the throw key reopens. An empty
        /// type list skips straight to the 4 s wait.
        /// </summary>
        private IEnumerator ShootDiscs()
        {
            SkeetShootMode mode = this.currentSkeetPhaseData.mode;
            List<SkeetShootType> type = this.currentSkeetPhaseData.type;
            for (int i = 0; i < type.Count; i++)
            {
                ThrowDisc(mode, type[i]);
                yield return new WaitForSeconds(0.1f);
            }

            yield return new WaitForSeconds(4f);

            if (this.isLastPositionPhase)
            {
                EndPhase();
            }
            else
            {
                ManageEvents.ShowNotification.Invoke(this.dynamicThrowDiscNotification);
                this.canThrowDiscs = true;
            }
        }

        /// <summary>
        /// Returns null when no launcher accepts the type; both callers then skip the throw.
        /// </summary>
        private SkeetLauncher GetLauncher(SkeetShootType type)
        {
            for (int l = 0; l < this.discLaunchers.Count; l++)
            {
                if (this.discLaunchers[l].IsProperLauncher(type))
                {
                    return this.discLaunchers[l];
                }
            }
            return null;
        }

        private void FreeSkeet()
        {

        }

        /// <summary>
        /// Called by the station waypoint; an arrival at a station other than actualPhaseIndex does
        /// nothing. It blocks movement, opens the throw gate, and rebuilds the one-item task list
        /// and station window. Closing the window shows the mode's throw notification.
        /// </summary>
        public void SetPlayerPosition(int posIndex)
        {
            if (this.actualPhaseIndex == posIndex)
            {
                if (this.skeetMode == SkeetMode.TrapSkeet || this.skeetMode == SkeetMode.CompetitiveSkeet)
                {
                    this.skeetMainPhase = SkeetMainPhase.SetPlayerAtPosition;
                    Player.BLOCK_FPP(this);
                    this.canThrowDiscs = true;

                    string windowName = skeetPositionData[posIndex].PositionName;
                    string windowDescription = skeetPositionData[posIndex].PositionDescription;
                    string questTaskHeader = "";

                    List<TaskDisplayData> list = new List<TaskDisplayData> { };
                    System.Action onWindowExitAction = null;
                    if (this.skeetMode == SkeetMode.TrapSkeet)
                    {
                        questTaskHeader = "GAME_UI/L_QUEST_TASK_TRAP_SKEET";
                        this.currentTask = new TaskDisplayData(LocalizationManager.GetTranslation("GAME_UI/L_QUEST_TASK_TRAP_SKEET_LIST_ITEM"), "0/20");
                        onWindowExitAction = () =>
                        {
                            ManageEvents.ShowNotification.Invoke(this.staticThrowDiscNotification);
                        };
                    }
                    else if (this.skeetMode == SkeetMode.CompetitiveSkeet)
                    {
                        // Competitive window names get the 1-based station number; index 2 becomes
                        // " 3".
                        windowName += $" {posIndex + 1}";
                        questTaskHeader = "GAME_UI/L_QUEST_TASK_COMPETITIVE_SKEET";
                        this.currentTask = new TaskDisplayData(LocalizationManager.GetTranslation("GAME_UI/L_QUEST_TASK_COMPETITIVE_SKEET_LIST_ITEM"));
                        onWindowExitAction = () =>
                        {
                            ManageEvents.ShowNotification.Invoke(this.dynamicThrowDiscNotification);
                        };

                        // Sends the 1-based station number and the hits so far to the skeet HUD.
                        ManageEvents.UpdateSkeetInfo.Invoke(posIndex + 1, this.scores.DestroyedDiscs);
                    }
                    list.Add(this.currentTask);

                    ManageEvents.OverrideQuestTasksWindow.Invoke(new QuestTaskDisplayData(new LocalizeConfig(questTaskHeader), null), list);
                    ManageEvents.ShowInfoWindow.Invoke(windowName, windowDescription, onWindowExitAction);
                }
            }
        }

        /// <summary>
        /// The displayed station number comes from actualPhaseIndex while phase selects the
        /// waypoint; every caller passes actualPhaseIndex. Movement is unblocked so the player can
        /// walk there, and the skeet HUD is hidden until arrival.
        /// </summary>
        public void GoToPosition(int phase)
        {
            this.skeetMainPhase = SkeetMainPhase.GoToPosition;

            LocalizeConfig localizeConfig = new LocalizeConfig("GAME_UI/L_QUEST_TASK_GO_TO_POSITION");
            localizeConfig.localizationParams.Add(new LocalizationParamsManager.ParamValue() { Name = "INDEX", Value = (this.actualPhaseIndex + 1).ToString() });
            ManageEvents.OverrideQuestTasksWindow.Invoke(new QuestTaskDisplayData(localizeConfig, null), null);
            this.playerSkeetPositions[phase].SetWaypoint(() =>
            {
                SetPlayerPosition(phase);
            });

            Player.UNBLOCK_FPP(this);
            ManageEvents.DisableSkeetInfo.Invoke();
        }

        /// <summary>
        /// Counts each released disc against the current station; nothing is counted when no
        /// launcher matches.
        /// </summary>
        private void ThrowDisc(SkeetShootMode mode, SkeetShootType type)
        {
            SkeetLauncher launcher = GetLauncher(type);
            if (launcher != null)
            {
                SkeetTarget discTarget = this.discsPool.GetObj(this.discsParent);
                launcher.ShootDiscFromLauncher(discTarget, this.speed, mode, type, TargetShooted, false);
                this.scores.ReleaseDisc(this.actualPhaseIndex, mode, type);
            }
        }

        /// <summary>
        /// Hit callback handed to each launched disc. It scores the hit under the current station,
        /// updates the HUD hit count only in competitive mode, and notifies the gun when one is
        /// held.
        /// </summary>
        private void TargetShooted(SkeetShootMode mode, SkeetShootType type)
        {
            this.scores.AddScores(this.actualPhaseIndex, mode, type);
            if (this.skeetMode == SkeetMode.CompetitiveSkeet)
            {
                ManageEvents.UpdateSkeetHits.Invoke(this.scores.DestroyedDiscs);
            }

            var gun = CombatPlayer.INSTANCE.CurrentGun;
            if (gun)
            {
                gun.HitSomeTarget();
            }
        }

        /// <summary>
        /// Station 6 is the last competitive station and shows the result; any other station
        /// advances the index by one and sends the player on.
        /// </summary>
        private void EndPhase()
        {
            if (this.actualPhaseIndex == 6)
            {
                ManageEvents.ShowSkeetResult.Invoke(this.scores);
                ManageEvents.DisableSkeetInfo.Invoke();
            }
            else
            {
                this.actualPhaseIndex += 1;
                GoToPosition(this.actualPhaseIndex);
            }
        }

        /// <summary>
        /// Stopping all coroutines ends pending volleys, the trap summary wait and the ESC watcher.
        /// Every station waypoint is disabled, and both throw notifications are removed.
        /// </summary>
        public override void ResetGame()
        {
            base.ResetGame();
            StopAllCoroutines();
            foreach (SkeetPosition pos in this.playerSkeetPositions)
            {
                pos.DisableWaypoint();
            }
            Player.UNBLOCK_FPP(this);

            this.actualPhaseIndex = 0;
            // Each station's volleys start again from the first in the next game.
            this.competitiveSkeetPhases.ForEach(phase => phase.currentPhase = 0);
            this.isSkeetPlaying = false;
            this.canThrowDiscs = false;
            this.isGunChangeBlocked = false;
            this.skeetMode = SkeetMode.NONE;
            this.skeetMainPhase = SkeetMainPhase.NONE;
            ManageEvents.DisableNotification.Invoke(this.staticThrowDiscNotification);
            ManageEvents.DisableNotification.Invoke(this.dynamicThrowDiscNotification);
        }

        public void RetryCompetitiveSkeet()
        {
            // ResetGame clears skeetMode and the playing and gun-change flags, so they are set
            // again after the reset, as a start sets them; the phase index is already back at 0.
            ResetGame();
            this.skeetMode = SkeetMode.CompetitiveSkeet;
            this.isSkeetPlaying = this.isGunChangeBlocked = true;
            this.scores.Clear();
            ShowInfoWindow(this.skeetMode, this.currentPost);
        }

        public void AreaNotification(SkeetMainPhase phase, bool show)
        {
            if (show)
            {
                this.skeetMainPhase = phase;
                // Stores the phase, then shows the leaving notice for LeavingSkeetArea and the
                // interrupted notice for any other phase.
                ManageEvents.ShowNotification.Invoke(phase == SkeetMainPhase.LeavingSkeetArea ? this.leavingNotification : this.interruptedNotification);
            }
            else
            {
                // Hiding treats GoToPosition like LeavingSkeetArea and removes the leaving notice.
                ManageEvents.DisableNotification.Invoke(phase == SkeetMainPhase.LeavingSkeetArea || phase == SkeetMainPhase.GoToPosition ? this.leavingNotification : this.interruptedNotification);
            }
        }

        /// <summary>
        /// Runs until skeetMainPhase returns to NONE, which ResetGame sets. Each ESC press pauses
        /// or resumes the skeet timer to match whether the main menu is open.
        /// </summary>
        private IEnumerator EscapePauseTimer()
        {
            while (this.skeetMainPhase != SkeetMainPhase.NONE)
            {
                if (InputAxis.GET(RedefinableID.ESC).Down)
                {
                    ManageEvents.PauseTimer.Invoke(UserInterface.MainMenu.INSTANCE.InMenu);
                }
                yield return null;
            }
        }

        /// <summary>
        /// Unlike the base, it skips the IsHelpReady check. Each call flips isHelpWindowOpen and
        /// pauses or resumes the timer to match. The page depends on the mode, and page 0 is used
        /// when no mode is set.
        /// </summary>
        public override bool HelpRequest()
        {
            if (mHelpSet == null)
            {
                Debug.LogWarning($"{this} doesn't have help window assigned!");
                return false;
            }
            this.isHelpWindowOpen = !this.isHelpWindowOpen;
            ManageEvents.PauseTimer.Invoke(isHelpWindowOpen);

            int pageToDisplay = 0;
            if(this.skeetMode == SkeetMode.CompetitiveSkeet) {
                pageToDisplay = HelpPageSkeetComp;
            }else if(this.skeetMode == SkeetMode.FreeSkeet) {
                pageToDisplay = HelpPageSkeetFree;
            }else if(this.skeetMode == SkeetMode.TrapSkeet) {
                pageToDisplay = HelpPageTrap;
            }

            ManageEvents.HelpRequest.Invoke(mHelpSet, pageToDisplay, true);
            return true;
        }
    }

    /// <summary>
    /// Display texts for one station. Each property read looks up the translation again, and name
    /// is not read here.
    /// </summary>
    [System.Serializable]
    public class SkeetPositionDisplayData
    {
        [SerializeField] string name;
        [SerializeField] string positionNameLocKey;
        [SerializeField] string positionDescriptionLocKey;
        
        public string PositionName => LocalizationManager.GetTranslation(this.positionNameLocKey);
        public string PositionDescription => LocalizationManager.GetTranslation(this.positionDescriptionLocKey);
    }
}
