/*
 * Reports gameplay telemetry and Unity errors as HTTP form posts to the address in endpoint, and
 * writes collected log lines to timestamped text files while file logging is on. Each Send method
 * builds a WWWForm, mostly through the shared Add helpers, and passes it to SendData. SendData
 * posts only while the object is active in the hierarchy and Settings.SEND_DATA equals 1. Reports
 * are triggered by assembly phase changes, play-time checkpoints polled in Update, a system report
 * one minute after Awake and a log hook attached two frames after OnEnable. Static TRY_SEND
 * wrappers route calls from other code through INSTANCE.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Loggly {
    public class LogOutputHandler : MonoBehaviour {
        /// <summary>
        /// Set by the first instance to wake; the static TRY_SEND wrappers skip their call while it
        /// is null.
        /// </summary>
        public static LogOutputHandler INSTANCE;
        /// <summary>
        /// Serialized starting value; LogSettingsChanged replaces it whenever the
        /// ENABLE_LOG_TO_FILE_ setting reports a value.
        /// </summary>
        [SerializeField] private bool logToFile = false;
        /// <summary>
        /// Holds each line HandleLog formats while logToFile is on. Nothing here clears it, so
        /// every file Write produces repeats all lines gathered so far in the session.
        /// </summary>
        private List<string> logsToWrite = new List<string>();
        /// <summary>
        /// Last phase reported by OnAssemblyPhase, so a repeated event for the same phase sends
        /// nothing.
        /// </summary>
        private Phase lastPhaseProgress = Phase.NONE;
        /// <summary>
        /// Realtime at which the current phase began; it is reset on each scene load and after each
        /// phase report.
        /// </summary>
        private float phaseTime = 0f;
        /// <summary>
        /// Checkpoints in seconds of real time since startup, in ascending order so Update only
        /// needs to test the first. For example, 300 is five minutes and 3600*3 is 10800, three
        /// hours.
        /// </summary>
        private List<int> userActivityCheckTimes = new List<int> { 300,
                                                                   600,
                                                                   900,
                                                                   1800,
                                                                   2700,
                                                                   3600,
                                                                   5400,
                                                                   3600*2,
                                                                   3600*3};
        /// <summary>
        /// Error and exception messages already posted, matched on the message text alone and kept
        /// for the whole session.
        /// </summary>
        private List<string> errorsAlreadySent = new List<string>();

        private string token1 = "YOUR_LOGGLY_TOKEN_1";
        private string token2 = "YOUR_LOGGLY_TOKEN_2";

        private string endpoint { get; set; }
        /// <summary>
        /// Cached player name for forms; empty means PlayerName has not yet stored one.
        /// </summary>
        private string playerNameHash = "";

        private void Awake() {
            // The first instance to wake becomes INSTANCE; a later one logs an error and returns
            // before subscribing to anything.
            if (INSTANCE == null) {
                INSTANCE = this;
            } else {
                Debug.LogError(string.Format("Duplicate: {0}!", this));
                return;
            }

            Settings.IS_DEVELOPER_.Subscribe(SetEndpoint, true);

            Settings.ENABLE_LOG_TO_FILE_.Subscribe(LogSettingsChanged, true);
            ManageEvents.AssemblyPhaseEvent.AddListener(OnAssemblyPhase);
            SceneManager.sceneLoaded += OnSceneLoaded;
            // Also restarts phase timing on each scene load, so the first phase report after a
            // load measures from the load.
            SceneManager.sceneLoaded += (s,m) => { phaseTime = Time.realtimeSinceStartup; };

            // Real-time wait, so a zero time scale does not delay the system report.
            StartCoroutine(WaitAMinutSendSysInfo());
        }

        private void SetEndpoint(bool isDeveloper) {
            // The developer flag is ignored here; every build posts to the address in GAME_LOG_URL.
            // With none set, each post fails at once and, as any failed send, is dropped unread.
            endpoint = Environment.GetEnvironmentVariable("GAME_LOG_URL");
        }

        private IEnumerator WaitAMinutSendSysInfo() {
            yield return new WaitForSecondsRealtime(60);
            SendSystemInfo();
        }

        private void Update() {
            // Testing only the head of the ascending list sends at most one checkpoint per frame.
            // For example, at 305 s since startup the 300 entry is reported with time "300".
            if (userActivityCheckTimes.Count > 0 && Time.realtimeSinceStartup > userActivityCheckTimes[0]) {
                string quest = "no quest";
                string workspace = "no workspace";

                if (Quest.CURRENT_QUEST) {
                    quest = Quest.CURRENT_QUEST.localizationKeyTitle;
                }
                if (Player.CURRENT_WORKSPACE) {
                    workspace = Player.CURRENT_WORKSPACE.workspaceNameLocalizationKey;
                }

                SendActivityAt(quest, workspace, PersistingSceneSwitcher.SCENE_LOADED_NAME, userActivityCheckTimes[0].ToString("F0"));
                // Removing the sent checkpoint makes each one fire once; once the list is empty,
                // Update does nothing.
                userActivityCheckTimes.RemoveAt(0);
            }
        }

        private void OnDestroy() {
            // On destruction, the collected lines are written to a new file headed with "Exit".
            if (logToFile) {
                Write("Exit");
            }
        }

        private void OnSceneLoaded(Scene s, LoadSceneMode m) {
            if (logToFile) {
                Write("Scene: " + s.name + ".");
            }
        }

        /// <summary>
        /// Writes a new file under Application.dataPath/Logs containing a header, the given
        /// description, the last player name and every collected line.
        /// </summary>
        private void Write(string description) {
            string logDirectory = Application.dataPath + "/Logs";
            if (!Directory.Exists(logDirectory)) {
                Directory.CreateDirectory(logDirectory);
            }

            // The file name has one-second resolution, so two writes in the same second use the
            // same path and File.CreateText replaces the earlier file.
            using (StreamWriter writer = File.CreateText(logDirectory + "/log_" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss") + ".txt")) {
                writer.WriteLine(string.Format("Gunsmith log to file. Time: {0}", DateTime.Now));
                writer.WriteLine(description);
                writer.WriteLine("Player name: " + Settings.LAST_PLAYER);
                foreach (string log in logsToWrite) {
                    writer.WriteLine(log);
                }
              }
        }

        private void OnAssemblyPhase(Phase p) {
            // Only a change of phase is reported, and the time sent is how long has passed since
            // phaseTime was set. For example, phaseTime 100 and now 130 sends "30".
            if (p != lastPhaseProgress) {
                lastPhaseProgress = p;

                // With a current quest, the new phase is named; without one, the change is
                // reported as the quest having finished.
                if (Quest.CURRENT_QUEST) {
                    SendPhaseLog(string.Format("Quest: {0}, phase: {1}", Quest.CURRENT_QUEST.name, p), Time.realtimeSinceStartup - phaseTime);
                } else {
                    SendPhaseLog("Quest finished.", Time.realtimeSinceStartup - phaseTime);
                }
                phaseTime = Time.realtimeSinceStartup;
            }
        }

        private void LogSettingsChanged(bool enableLog) {
            logToFile = enableLog;
        }

        public void OnEnable() {
            // WaitToRestart attaches the log hook two frames later, and OnDisable removes it
            // again.
            StartCoroutine(WaitToRestart());

            // Only a warning; the actual gate is the SEND_DATA check in SendData.
            if (Settings.SEND_DATA == 0) {
                Debug.LogWarning("Logging disabled in Settings!");
            }
        }

        public void OnDisable() {
            Application.logMessageReceived -= HandleLog;
        }

        private IEnumerator WaitToRestart() {
            yield return null;
            yield return null;
            Application.logMessageReceived += HandleLog;
        }

        public void HandleLog(string logString, string stackTrace, LogType type) {
            if (type == LogType.Error || type == LogType.Exception) {
                // A repeated error or exception returns here, so it is neither posted again nor
                // added to the file lines.
                if (errorsAlreadySent.Contains(logString)) {
                    return;
                }
                errorsAlreadySent.Add(logString);

                // The LogType name, "Error" or "Exception", becomes the form's LEVEL.
                SendLog(type.ToString(), logString, stackTrace);
            }

                // Every log type, not only errors, is collected for the file while logToFile is
                // on. For example, a warning "x" without a stack trace becomes "L: Warning, M:
                // x.".
                if (logToFile) {
                    StringBuilder sb = new StringBuilder();
            sb.Append(string.Format("L: {0}", type));
            sb.Append(", M: " + logString);
            if (stackTrace.Length > 0) {
                sb.Append(", Stack trace: " + stackTrace);
            }
            sb.Append(".");
            logsToWrite.Add(sb.ToString());
        }
    }

    // Tracking part:
    public void SendPhaseLog(string progress, float pTime) {
        // Sends a progress line with the phase duration and the total play time. "F0" rounds, so
        // 29.6 seconds becomes "30", and Time is -1 when no Player exists.
        WWWForm form = new WWWForm();
        
        form.AddField("LEVEL", "Progress");
        form.AddField("PlayerName", PlayerName());
        form.AddField("Progress", progress);
        form.AddField("PhaseTime", pTime.ToString("F0"));
        form.AddField("Time", PlayerTime().ToString("F0"));

        SendData(form);
    }

    public void SendActivityAt(string quest, string workspace, string scene, string time) {
        // The time arrives already formatted by the caller; from Update it is the checkpoint in
        // seconds.
        WWWForm form = new WWWForm();

        form.AddField("LEVEL", "ActivityAtTime");
        form.AddField("PlayerName", PlayerName());
        form.AddField("Quest", quest);
        form.AddField("Workspace", workspace);
        form.AddField("Scene", scene);
        form.AddField("Time", time);
        form.AddField("QuestsCompleted", PlayerQuestsCompleted().ToString("F0"));

        SendData(form);
        Debug.Log("AaT: " + quest + ", " + workspace + ", " + scene + ", " + time + ".");
    }

    public void SendExitLog() {
        WWWForm form = new WWWForm();

        form.AddField("LEVEL", "Quit");
        form.AddField("PlayerName", PlayerName());
        form.AddField("Time", PlayerTime().ToString("F0"));
        form.AddField("QuestsCompleted", PlayerQuestsCompleted().ToString("F0"));
        // Progress is added only while a quest is running, in the same text format as the phase
        // reports.
        if (Quest.CURRENT_QUEST) {
            form.AddField("Progress", string.Format("Quest: {0}, phase: {1}", Quest.CURRENT_QUEST.name, Quest.CURRENT_PHASE));
        }

        SendData(form);
    }

    private void SendFPSLog(int fps, string scene) {
        // fps is the bucketed value supplied by the caller, sent together with the scene name.
        WWWForm form = new WWWForm();

        form.AddField("LEVEL", "FPS");
        form.AddField("PlayerName", PlayerName());
        form.AddField("FPS", fps.ToString("F0"));
        form.AddField("Scene", scene);

        SendData(form);
    }

    public void SendSceneLog(string scene, float time) {
        // Time in this form comes from AddTime, which gives seconds since the scene loaded rather
        // than the Player's total play time used by the hand-built forms.
        WWWForm form = new WWWForm();

        AddVersion(form);
        AddLevel(form, "Scene");
        AddPlayerName(form);
        AddTime(form);
        AddQuestsCompleted(form);
        form.AddField("Scene", scene);
        form.AddField("SceneLoadTime", time.ToString("F0"));

        SendData(form);
    }

    public void SendFeedback(string feedback) {
        // Reactivating the object lets SendData start its coroutine, since it requires the object
        // to be active in the hierarchy.
        if (!gameObject.activeSelf) {
            gameObject.SetActive(true);
        }

        WWWForm form = new WWWForm();
        
        AddLevel(form, "Feedback");
        AddPlayerName(form);
        AddTime(form);
        AddVersion(form);
        form.AddField("Feedback", feedback);
        string questTitle;
        // The same quest title, or "none", goes to both the form and the AWSManager upload.
        if (Quest.CURRENT_QUEST != null) {
            questTitle = Quest.CURRENT_QUEST.localizationKeyTitle;
        } else {
            questTitle = "none";
        }
        form.AddField("CurrentQuest", questTitle);
        form.AddField("CurrentPhase", Quest.CURRENT_PHASE.ToString());

        SendData(form);

        // The AWSManager copy carries the name, play time, feedback text, app version, quest title
        // and phase, in that order.
        AWSManager.INSTANCE.SendSaveFile(new[] {PlayerName(), PlayerTime().ToString("F0"), feedback, Application.version, questTitle, Quest.CURRENT_PHASE.ToString()});
    }

    public void SendProgressLevel(string progLevel) {
        WWWForm form = new WWWForm();

        AddPlayerName(form);
        AddTime(form);
        AddVersion(form);
        form.AddField("ProgressLevel", progLevel);

        SendData(form);
    }

    public void SendExitBtn(bool like) {
        WWWForm form = new WWWForm();

        AddLevel(form, "QuitLike");
        AddPlayerName(form);
        AddTime(form);
        AddQuestsCompleted(form);
        AddVersion(form);
        // The answer is sent as "yes" or "no".
        form.AddField("QuitLike", like ? "yes" : "no");

        SendData(form);
    }

    public void SendSocial(string social) {
        WWWForm form = new WWWForm();
        
        AddLevel(form, "Social");
        AddPlayerName(form);
        AddTime(form);
        form.AddField("Social", social);

        SendData(form);
    }

    public void SendSystemInfo() {
        // Reported once, one minute of real time after Awake.
        WWWForm form = new WWWForm();

        AddLevel(form, "SystemInfo");
        AddPlayerName(form);
        AddVersion(form);
        form.AddField("GraphicsDevice", SystemInfo.graphicsDeviceName);
        form.AddField("Operating System", SystemInfo.operatingSystem);
        form.AddField("Processor", SystemInfo.processorType);
        form.AddField("Language", Application.systemLanguage.ToString());

        SendData(form);
    }

    public void SendLog(string level, string message, string stackTrace = "") {
        // HandleLog uses this for errors and exceptions; the StackTrace field is left out when the
        // trace is empty, as with the default.
        WWWForm form = new WWWForm();
        
        AddLevel(form, level);
        AddPlayerName(form);
        AddVersion(form);
        AddMessage(form, message);
        if (stackTrace.Length > 0) {
            form.AddField("StackTrace", stackTrace);
        }

        SendData(form);
    }

    public void SendStats(string stat, string value, string message) {
        WWWForm form = new WWWForm();

        AddLevel(form, "Stats");
        AddPlayerName(form);
        AddVersion(form);
        AddStat(form, stat, value);
        AddMessage(form, message);

        SendData(form);
    }

    public void SendQuestionnaire() {
        // Collects the Feedback components found in the scene into one form. With none, it logs an
        // error, which HandleLog, once hooked, posts as an Error report.
        Feedback[] feedbacks = GameObject.FindObjectsOfType<Feedback>();
        if(feedbacks.Length < 1) {
            Debug.LogError("Logs: No questionnaire!");
            return;
        }

        WWWForm form = new WWWForm();
        AddLevel(form, "Questionnaire");
        AddPlayerName(form);
        AddVersion(form);

        // Each Feedback adds its own fields to the shared form before the single send.
        foreach(Feedback f in feedbacks) {
            f.Collect(form);
        }

        SendData(form);
    }

    string PlayerName() {
        // Returns the cached name once one has been stored.
        if (playerNameHash != "") {
            return playerNameHash;
        }

        string playerName = "NoSteamName";
        try {
            playerName = SteamFriends.GetPersonaName();
            // Developers send the plain Steam name; everyone else sends its hash.
            if (!Settings.IS_DEVELOPER) {
                playerName = HashString.GET_HASH_STRING(playerName);
            }
            playerNameHash = playerName;
        } catch(Exception) {

        }

        // If anything in the try throws, nothing is cached and the next call tries again; a
        // failing Steam call leaves "NoSteamName".
        return playerName;
    }

    int PlayerTime() {
        // Whole seconds of play time, floored, so 59.9 gives 59; -1 marks that no Player exists.
        if (Player.INSTANCE) {
            return Mathf.FloorToInt(Player.INSTANCE.TimePlayed);
        } else {
            return -1;
        }
    }

    int PlayerQuestsCompleted() {
        // Zero when no Player exists.
        if (Player.INSTANCE) {
            return Player.INSTANCE.QuestsCompleted;
        } else {
            return 0;
        }
    }

    // Just a single call to handle the distribution:
    public void SendData(WWWForm form) {
        // Both conditions are checked at send time; when either fails, the form is discarded
        // without notice.
        if (gameObject.activeInHierarchy && Settings.SEND_DATA == 1) {
            StartCoroutine(SendDataRoutine(form));
        }
    }

    IEnumerator SendDataRoutine(WWWForm form) {
        // The yield waits until the request finishes, and the using block then disposes it.
        using (WWW www = new WWW(endpoint, form)) {
            yield return www;
        }
    }

    public static void TRY_SEND_PROLOGUE_FINISHED() {
        // These static wrappers let other code report without a reference to the handler; with no
        // INSTANCE, the call is skipped.
        if (INSTANCE) {
            INSTANCE.SendPrologueFinished();
        }
    }

    public static void TRY_SEND_MAFIA_LOG(string step) {
        if (INSTANCE) {
            INSTANCE.SendMafiaLog(step);
        }
    }

    public static void TRY_SEND_QUEST_CANCELLED (Quest q) {
        if (INSTANCE) {
            INSTANCE.SendQuestCancelledLog(q);
        }
    }

    public static void TRY_SEND_STATS(string stat, string value, string message) {
        if (INSTANCE) {
            INSTANCE.SendStats(stat, value, message);
        }
    }

    public static void TRY_SEND_PROG_LEVEL(string progLevel) {
        if (INSTANCE) {
            INSTANCE.SendProgressLevel(progLevel);
        }
    }

    public static void TRY_SEND_LANGUAGE(string langData) {
        // The one-second delay runs through LeanTween, and INSTANCE is checked only when it fires,
        // so a handler created in the meantime still sends.
        LeanTween.delayedCall(1, () => {
            if (INSTANCE) {
                INSTANCE.SendLanguage(langData);
            }
        });
    }

    public static void TRY_SEND_TUTORIAL(string name, bool finished) {
        if (INSTANCE) {
            INSTANCE.SendTutorial(name, finished);
        }
    }

    public static void TRY_SEND_FPS(int fps, string scene) {
        if (INSTANCE) {
            INSTANCE.SendFPSLog(fps, scene);
        }
    }

    void SendTutorial(string name, bool finished) {
        WWWForm form = new WWWForm();

        AddLevel(form, "tutorial");
        AddPlayerName(form);
        AddVersion(form);
        // For example, name "intro" and finished true give "Tut: intro, finished: True.".
        form.AddField("Message", string.Format("Tut: {0}, finished: {1}.", name, finished));

        SendData(form);
    }

    void SendLanguage(string langData) {
        WWWForm form = new WWWForm();

        AddLevel(form, "language");
        AddPlayerName(form);
        AddVersion(form);
        form.AddField("Message", langData);

        SendData(form);
    }

    void SendPrologueFinished() {
        WWWForm form = new WWWForm();

        AddLevel(form, "prologue finished");
        AddPlayerName(form);
        AddVersion(form);

        SendData(form);
    }

    void SendMafiaLog(string step) {
        WWWForm form = new WWWForm();

        AddLevel(form , "mafia");
        AddPlayerName(form);
        AddTime(form);
        AddQuestsCompleted(form);
        AddVersion(form);
        form.AddField("Message", step);

        SendData(form);
    }

    void SendQuestCancelledLog(Quest q) {
        WWWForm form = new WWWForm();

        AddLevel(form, "Quest Cancelled");
        AddPlayerName(form);
        AddTime(form);
        AddQuestsCompleted(form);
        AddVersion(form);
        string msg;
        // A null quest is reported with the text "null".
        if (q == null) {
            msg = "null";
        } else {
            msg = q.name;
        }
        form.AddField("Message", msg);

        SendData(form);
    }

    void AddPlayerName(WWWForm form) {
        form.AddField("PlayerName", PlayerName());
    }

    void AddVersion(WWWForm form) {
        string version;
        // The field name marks prologue builds; the value is the application version either way.
        if (Player.IS_PROLOGUE) {
            version = "Prologue Version";
        } else {
            version = "Version";
        }
        form.AddField(version, Application.version);
    }

    void AddTime(WWWForm form) {
        // Seconds since the current scene loaded, rounded by "F0", so 12.7 becomes "13".
        form.AddField("Time", Time.timeSinceLevelLoad.ToString("F0"));
    }

    void AddQuestsCompleted(WWWForm form) {
        form.AddField("QuestsCompleted", PlayerQuestsCompleted().ToString("F0"));
    }

    void AddLevel(WWWForm form, string level) {
        form.AddField("LEVEL", level);
    }

    void AddSteamID(WWWForm form) {
        form.AddField("SteamID", SteamManager.PLAYER_STEAM_ID);
    }

    void AddStat(WWWForm form, string stat, string value) {
        form.AddField("Stat", stat);
        form.AddField("Value", value);
    }

    void AddMessage(WWWForm form, string msg) {
        form.AddField("Message", msg);
    }
}
}
