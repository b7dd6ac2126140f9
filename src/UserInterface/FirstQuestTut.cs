/*
 * Runs the prologue tutorials from the player's progression level and sub-level. Awake subscribes
 * to game-ready, quest-change, case-spawn and UI-update events only in the prologue, and
 * OnGameReady picks the workshop tour, the second contract or the shooting-range step from the
 * current level. Each guided step narrows interaction with Lock, limits which workspace the player
 * may occupy and sets the quest task text. It then hands off by arming the next step on
 * ManageEvents.InvokeTutorial, by a workspace or tool event, or by a coroutine that polls the
 * current gun every frame. Chained steps remove their own listener when they run, so the order in
 * which they are armed fixes the order of the tutorial. The phase-driven Override coroutines
 * repeat much of the same flow with on-screen prompts, and all steps read Quest.CURRENT_QUEST,
 * Quest.CURRENT_GUN and Player.INSTANCE as shared state.
 */
using Cinemachine;
using FMODUnity;
using CyriLin;
using I2.Loc;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Workspaces;

using static Settings;

namespace UserInterface {
    /// <summary>
    /// Awake fetches FirstQuestPrompts from this same object, and every phase override writes its
    /// on-screen prompt through it, so the attribute keeps that component present.
    /// </summary>
    [RequireComponent(typeof(FirstQuestPrompts))]
    public class FirstQuestTut : MonoBehaviour {
        /// <summary>
        /// Scene references. Awake logs one error if any of them is missing but still goes on to
        /// subscribe, so a missing reference only shows up when the step that uses it runs.
        /// </summary>
        [Header("Dependencies")]
        public GameObject NormalPCUI;
        /// <summary>
        /// PC screen that Init and InitMinimal show in place of NormalPCUI.
        /// </summary>
        public GameObject TutorialPCUI;
        /// <summary>
        /// Part-buying PC screen. OpenPC turns it on in the detailed chain, and BuyingOverride
        /// turns it on once the player is at the PC.
        /// </summary>
        public GameObject TutBuyPCUI;
        /// <summary>
        /// The PC workspace. It is a lock target, its PlayerEnteredEvent triggers OnPlayerAtPC,
        /// UnlockPC and OpenPC, and several steps hold the player at it.
        /// </summary>
        public Workspace PCWorkspace;
        /// <summary>
        /// Template naming the part of the first quest's gun that SetFaultyParts gives a damaged
        /// surface.
        /// </summary>
        public Template ToBeBrokenPart;
        /// <summary>
        /// Template naming the part that SetFaultyParts gives a dirty coating.
        /// </summary>
        public Template ToBeDirtyPart;
        /// <summary>
        /// Cleaning helper. GoToCleaningTable and CleaningOverride lock to it and initialise it
        /// with a completion callback.
        /// </summary>
        public FirstQuestCleaning FQCleaning;
        /// <summary>
        /// Tour started from the level 0 information window. Its completion callback opens the
        /// window that leads into ForceUserTakeFirstQuest.
        /// </summary>
        public SetOfTutorials WorkshopTour;
        /// <summary>
        /// Oil rag used by the maintenance steps. In the detailed chain its OnPutDownEvent starts
        /// Assemble.
        /// </summary>
        public OilRag mOilRag;
        /// <summary>
        /// Cleaning rag that both cleaning flows ask to be put down once cleaning is over.
        /// </summary>
        public Tool mCleaningRag;
        /// <summary>
        /// Quest prefab for the first contract, generated by ForceUserTakeFirstQuest.
        /// </summary>
        public GameObject QuestPrefab;
        /// <summary>
        /// Quest prefab for the second contract, generated by StartTutorial2.
        /// </summary>
        public GameObject QuestPrefab2;
        /// <summary>
        /// Quest prefab for the player's own gun, instantiated by SpawnAndStoreWinchester.
        /// </summary>
        public GameObject QuestOwnGunPrefab;

        /// <summary>
        /// BeforeQuestTaken subscribes GoToAssemblyTable only when this is true. That subscription
        /// is what starts the InvokeTutorial chain from configuration through testing; when it is
        /// false, that chain is not entered from here.
        /// </summary>
        public bool EnableDetailedTutorial = false;
        bool firstQuestTriggered = false;
        /// <summary>
        /// Prompt component taken from the same object in Awake.
        /// </summary>
        FirstQuestPrompts mPrompts;

        bool waitingForGunManager = false;

        /// <summary>
        /// Set by OnUI when UIFeatureUpdatesEvent fires and cleared in every Update. It is
        /// therefore true only from that event until this component's next Update.
        /// WaitForUIThenStartTut2 and CleaningOverride poll it so they wait until a signalled UI
        /// update has passed.
        /// </summary>
        bool uiFeatureUpdating = false;

        /// <summary>
        /// Seconds the player may rotate the picked-up gun, with cancel reserved, before the
        /// disassembly steps ask for it to be put down. The default is 9.
        /// </summary>
        public float TimeForGunInteractionPractice = 9f;

        void Awake() {
            mPrompts = GetComponent<FirstQuestPrompts>();

            // check if all set!
            if (!NormalPCUI || !TutorialPCUI || !PCWorkspace || !ToBeDirtyPart || !ToBeBrokenPart || !FQCleaning || !TutBuyPCUI || !mOilRag || !mCleaningRag ||
                !QuestPrefab || !QuestPrefab2 || !QuestOwnGunPrefab) {
                Debug.LogError(String.Format("{0} doesn't have dependencies!", this));
            }

            // Listeners are added only in the prologue. Outside it, none of these four events
            // reach this component.
            if (Player.IS_PROLOGUE) {
                ManageEvents.UIFeatureUpdatesEvent.AddListener(OnUI);
                ManageEvents.GameReadyEvent.AddListener(OnGameReady);
                ManageEvents.QuestChangedEvent.AddListener(OnQuestChangedTutorial);
                // Internetz.INSTANCE must already exist when Awake runs, and OnDestroy reads it
                // again to remove this listener.
                Internetz.INSTANCE.OnCaseSpawned.AddListener(OnCaseSpawned);
            }
        }

        private void OnUI() {
            uiFeatureUpdating = true;
        }

        /// <summary>
        /// Removes the same four listeners whether or not Awake added them, since it does not check
        /// the prologue flag.
        /// </summary>
        private void OnDestroy() {
            ManageEvents.UIFeatureUpdatesEvent.RemoveListener(OnUI);
            ManageEvents.GameReadyEvent.RemoveListener(OnGameReady);
            ManageEvents.QuestChangedEvent.RemoveListener(OnQuestChangedTutorial);
            Internetz.INSTANCE.OnCaseSpawned.RemoveListener(OnCaseSpawned);
        }

        /// <summary>
        /// Resumes the tutorial for the current progression level, but only when no quest is
        /// active; with one or more active quests it returns at once. Levels other than 0, 1 and 2
        /// match no case and do nothing.
        /// </summary>
        private void OnGameReady() {
            if (Quest.ACTIVE_QUESTS != null && Quest.ACTIVE_QUESTS.Count > 0) {
                return;
            }

            switch (Player.INSTANCE.ProgressionLevel) {
                case 0:
                    // Level 0 chains three callbacks. The first window's callback starts
                    // WorkshopTour, the tour's completion callback opens the second window, and
                    // that window's callback calls ForceUserTakeFirstQuest.
                    ManageEvents.OverrideQuestWindowHeader.Invoke(true, LocalizationManager.GetTranslation("GAME_UI/L_LOCATION_NAME_WORKSHOP"), null);
                    ManageEvents.OverrideQuestTask.Invoke(new QuestTaskDisplayData(new LocalizeConfig("Tutorials/FIRST_TUT_INSPECT_WORKSPACES"), new LocalizeConfig("Tutorials/FIRST_TUT_INSPECT_WORKSPACES_DESCRIPTION")));
                    ManageEvents.ShowInformationWindowEvent.Invoke(new LocalizeConfig("Tutorials/INFO_TAKE_TOUR"), () => {
                        WorkshopTour.Init(() => {
                            ManageEvents.ShowInformationWindowEvent.Invoke(new LocalizeConfig("Tutorials/INFO_TAKE_QUEST"), ForceUserTakeFirstQuest);
                        });
                    });
                    break;
                case 1:
                    // At level 1, sub-level 2 goes to the shooting range; any other sub-level
                    // generates the second contract through StartTutorial2.
                    if (Player.INSTANCE.ProgressionSubLevel == 2) {
                        ReadyForShootingRange();
                    } else {
                        StartTutorial2();
                    }
                    break;
                case 2:
                    ReadyForShootingRange();
                    break;
            }
        }

        /// <summary>
        /// A non-null quest means a contract is in progress, so the sub-level is set to 2. A null
        /// quest means the contract was shelved, which ends the current tutorial: level 0 moves to
        /// 1 and starts tutorial 2, and level 1 moves to 2 and prepares the shooting range (at level 2
        /// the own gun shelved in the truck must not be stored in the safe again). The sub-level is
        /// then reset.
        /// </summary>
        void OnQuestChangedTutorial(Quest q) {
            // OnGameReady at level 1 reads the sub-level 2 written here as the cue to go to the
            // shooting range.
            if (q) {
                Debug.Log(String.Format("Quest changed to: {0} while in tutorial", q));
                Player.INSTANCE.ProgressionSubLevel = 2;
            } else {
                Debug.Log("Quest shelved while in tutorial");

                if (Player.INSTANCE.ProgressionLevel == 0) {
                    Debug.Log("Finished tutorial 1");
                    Player.INSTANCE.ProgressionLevel = 1;

                    // Tutorial 2 has to wait for pending UI updates before it shows its window, so
                    // it starts through a coroutine. The level is already 1 by the time that
                    // coroutine runs.
                    StartCoroutine(WaitForUIThenStartTut2());
                } else if (Player.INSTANCE.ProgressionLevel == 1) {
                    Debug.Log("Finished tutorial 2");
                    Player.INSTANCE.ProgressionLevel = 2;

                    ReadyForShootingRange();
                }

                // Runs after either branch, and also at level 2 or higher, where this reset is the
                // only effect of shelving.
                Player.INSTANCE.ProgressionSubLevel = 0;
            }
        }

        /// <summary>
        /// Any spawned case sets sub-level 1, whatever the current level is.
        /// </summary>
        void OnCaseSpawned(Quest q) {
            Player.INSTANCE.ProgressionSubLevel = 1;
        }

        private void Update() {
            uiFeatureUpdating = false;
        }

        /// <summary>
        /// Sets the same workshop header and task as the level 0 branch of OnGameReady, but passes
        /// false as the header flag and opens no windows.
        /// </summary>
        void StartTour() {
            ManageEvents.OverrideQuestWindowHeader.Invoke(false, LocalizationManager.GetTranslation("GAME_UI/L_LOCATION_NAME_WORKSHOP"), null);
            ManageEvents.OverrideQuestTask.Invoke(new QuestTaskDisplayData(new LocalizeConfig("Tutorials/FIRST_TUT_INSPECT_WORKSPACES"), new LocalizeConfig("Tutorials/FIRST_TUT_INSPECT_WORKSPACES_DESCRIPTION")));
        }

        /// <summary>
        /// Generates the first contract with true as the second argument, then locks interaction to
        /// the PC and waits for the player to enter it. OnPlayerAtPC starts the tutorial on that
        /// entry.
        /// </summary>
        void ForceUserTakeFirstQuest() {
            Internetz.INSTANCE.GenerateQuestFromPrefab(QuestPrefab, true);

            Lock(PCWorkspace);
            PCWorkspace.PlayerEnteredEvent.AddListener(OnPlayerAtPC);
        }

        /// <summary>
        /// One-shot: Init runs on the first entry, then the listener removes itself so later
        /// entries do not run Init again.
        /// </summary>
        void OnPlayerAtPC() {
            Init();
            PCWorkspace.PlayerEnteredEvent.RemoveListener(OnPlayerAtPC);
        }

        /// <summary>
        /// Swaps in the tutorial PC screen only. Unlike Init, it does not block transitions, reset
        /// the sub-level or arm any step.
        /// </summary>
        public void InitMinimal() {
            // make it possible to buy parts!
            Debug.Log("<b>Initializing Minimal Tutorial</b>");
            NormalPCUI.SetActive(false);
            TutorialPCUI.SetActive(true);
        }

        /// <summary>
        /// Starts tutorial 1 at the PC. It resets the sub-level to 0 and blocks transitions with
        /// this component as the key. It also arms QuestTaken for the next InvokeTutorial signal.
        /// </summary>
        public void Init() {
            Debug.Log("<b>Initializing First Quest Tutorial</b>");

            // we want to be able to buy only from our own suppier, so we need to disable some buttons!
            NormalPCUI.SetActive(false);
            TutorialPCUI.SetActive(true);
            Player.INSTANCE.ProgressionSubLevel = 0;

            // UNBLOCK_TRANSITIONS(this) later releases this block, in UserTakesFirstQuest,
            // BeforeQuestTaken or UnlockPC.
            Player.BLOCK_TRANSITIONS(this);
            ManageEvents.InvokeTutorial.AddListener(QuestTaken);
        }

        /// <summary>
        /// Called from the Ending phase. Besides sending the lock event with null, it resets the
        /// sub-level to 0.
        /// </summary>
        public void Deinit() {
            Debug.Log("<b>Deinitializing First Quest Tutorial</b>");
            ManageEvents.InteractionLockEvent.Invoke(null); // unlock everything

            Player.INSTANCE.ProgressionSubLevel = 0;
        }

        /// <summary>
        /// Clears the workspace restriction first, then makes the player leave the PC.
        /// </summary>
        public void UnblockLeavingPC() {
            Player.BLOCK_TO_WORKSPACE(null);
            PCWorkspace.Leave();
        }

        /// <summary>
        /// Polls once per frame, first for a current quest and then for its gun. SetFaultyParts
        /// reads q.mGun and cannot run until both exist.
        /// </summary>
        IEnumerator WaitAndSetFaultyParts() {
            while (Quest.CURRENT_QUEST == null) {
                yield return null;
            }

            while (Quest.CURRENT_QUEST.mGun == null) {
                yield return null;
            }

            SetFaultyParts(Quest.CURRENT_QUEST);
        }

        /// <summary>
        /// Gives the dirty-template part a dirty coating and the broken-template part a damaged
        /// surface. Each part applies its changed info with SetToInfo before SetFaults is called.
        /// GetPartByTemplate's result is used without a null check, so both templates must match
        /// parts of the gun.
        /// </summary>
        void SetFaultyParts(Quest q) {
            Part dirty = q.mGun.GetPartByTemplate(ToBeDirtyPart);
            dirty.mInfo.mCoating = Coating.Dirty; // make it visible
            dirty.SetToInfo();
            dirty.mInfo.SetFaults(); // reset faults

            Part broken = q.mGun.GetPartByTemplate(ToBeBrokenPart);
            broken.mInfo.mSurface = Surface.Damaged;
            broken.SetToInfo();
            broken.mInfo.SetFaults(); // reset faults
        }

        /// <summary>
        /// Maps each workshop phase to its guided step. Startup sets sub-level 1 and marks every
        /// testing status as tested. Procurement starts CleaningOverride and BuyingOverride
        /// together; the buying one idles until the cleaning one has led the player to the PC.
        /// Carryback sets sub-level 7, and the three completion phases do nothing.
        /// </summary>
        void OnPhaseChanged(Phase p) {
            Debug.Log(String.Format("<color=green>Tutorial</color> Phase changed to: {0}", p));

            switch (p) {
                case Phase.Startup:
                    Player.INSTANCE.ProgressionSubLevel = 1;
                    mPrompts.SetPrompt("Put the gun on the Testing Table");
                    foreach (TestStatus status in Quest.CURRENT_GUN.Testing) {
                        status.IsTested = true;
                    }
                    break;
                case Phase.TestOperation:
                    StartCoroutine(TestOpsOverride());
                    break;
                case Phase.Disassembly:
                    StartCoroutine(DisassemblyOverride());
                    break;
                case Phase.Inspection:
                    StartCoroutine(InspectionOverride());
                    break;
                case Phase.Configuration:
                    StartCoroutine(ConfigurationOverride());
                    break;
                case Phase.Procurement:
                    StartCoroutine(CleaningOverride());
                    StartCoroutine(BuyingOverride());
                    break;
                case Phase.Maintenance:
                    StartCoroutine(MaintenanceOverride());
                    break;
                case Phase.Assembly:
                    StartCoroutine(AssemblyOverride());
                    break;
                case Phase.Customization:
                    StartCoroutine(CustomizationOverride());
                    break;
                case Phase.Carryback:
                    Player.INSTANCE.ProgressionSubLevel = 7;
                    mPrompts.SetPrompt("Pack the gun into its case to send it back");
                    break;
                case Phase.Ending:
                    mPrompts.SetPrompt("Congratulations! Tutorial finished!");
                    // The congratulation prompt is cleared after two seconds.
                    LeanTween.delayedCall(2.0f, () => {
                        mPrompts.SetPrompt("");
                    });
                    // Disabling stops Update, which also stops uiFeatureUpdating from being
                    // cleared. Coroutines that are already running keep running.
                    enabled = false; // stop phase management
                    Deinit();
                    break;
                case Phase.TestOperationCompleted:
                    break;
                case Phase.AssemblyComplete:
                    break;
                case Phase.CustomizationComplete:
                    break;
            }

        }

        /// <summary>
        /// Public entry for taking the first contract. It releases the transition block that Init
        /// set, takes the first available quest and starts the faulty-part coroutine. It also asks
        /// the player to leave the current workspace, if they are in one. AvailableQuests must hold
        /// at least one entry, or the index lookup throws.
        /// </summary>
        public void UserTakesFirstQuest() {
            Debug.Log("Tutorial first quest is being taken.");
            Player.UNBLOCK_TRANSITIONS(this);

            Internetz.INSTANCE.PlayerTookQuest(Internetz.INSTANCE.AvailableQuests[0]);

            // Runs as a coroutine because the taken quest and its gun are checked frame by frame
            // until they exist.
            StartCoroutine(WaitAndSetFaultyParts());

            if (Player.CURRENT_WORKSPACE) {
                Player.CURRENT_WORKSPACE.TryLeave();
            }
        }

        /// <summary>
        /// Records the list length before generating and then takes the entry at that index.
        /// Example: with two quests listed, i is 2, generation runs, and AvailableQuests[2] is
        /// taken. This path passes false as the generation flag.
        /// </summary>
        public void GenerateAndTakeQuest(GameObject prefab) {
            int i = Internetz.INSTANCE.AvailableQuests.Count;
            Internetz.INSTANCE.GenerateQuestFromPrefab(prefab, false);
            Internetz.INSTANCE.PlayerTookQuest(Internetz.INSTANCE.AvailableQuests[i]);
        }

        /// <summary>
        /// First link of the InvokeTutorial chain, armed by Init. It starts the unpacking step and
        /// then unsubscribes itself.
        /// </summary>
        void QuestTaken() {
            StartCoroutine(BeforeQuestTaken());
            Debug.Log(String.Format("{0} spawning case", this));
            // now wait for user to spawn case
            ManageEvents.InvokeTutorial.RemoveListener(QuestTaken);
        }

        /// <summary>
        /// Armed by BeforeQuestTaken only in detailed mode. Like each later link, it removes
        /// itself, sets the task text and arms the next link, here ChangeConfiguration. It also
        /// sets sub-level 2.
        /// </summary>
        void GoToAssemblyTable() {
            ManageEvents.InvokeTutorial.RemoveListener(GoToAssemblyTable);
            Player.INSTANCE.ProgressionSubLevel = 2;
            ManageEvents.OverrideQuestTask.Invoke(new QuestTaskDisplayData(new LocalizeConfig("Tutorials/FIRST_TUT_PUT_ON_ASSEMBLY_TABLE")));

            ManageEvents.InvokeTutorial.AddListener(ChangeConfiguration);
        }

        void ChangeConfiguration() {
            Debug.Log("<b>Tutorial Configuration</b>");
            StartCoroutine(ConfigurationProcedure());
            ManageEvents.InvokeTutorial.RemoveListener(ChangeConfiguration);
        }

        /// <summary>
        /// Opens the gun configuration manager and waits one frame. It then reserves cancel and
        /// arms DisassemblyGun for the next InvokeTutorial signal. The reservation lasts until
        /// DisassemblyGun lifts it.
        /// </summary>
        IEnumerator ConfigurationProcedure() {
            Gun g = Quest.CURRENT_GUN;

            Debug.Log("<b> First Quest Configuration Override.</b>");
            ManageEvents.ShowGunConfigurationManager.Invoke();

            yield return null;

            BlockCancel();
            ManageEvents.InvokeTutorial.AddListener(DisassemblyGun);
        }

        /// <summary>
        /// Acts only on the Disassembly phase. Any other phase leaves the listener attached, so it
        /// keeps waiting. On Disassembly it lifts the cancel reservation, starts
        /// DisassemblyProcedure and removes itself from AssemblyPhaseEvent.
        /// </summary>
        void OnDisassesemblyPhaseStarted(Phase p) {
            if (p == Phase.Disassembly) {
                UnblockCancel();
                StartCoroutine(DisassemblyProcedure());
                ManageEvents.AssemblyPhaseEvent.RemoveListener(OnDisassesemblyPhaseStarted);
            }
        }

        /// <summary>
        /// Lifts the reservation from ConfigurationProcedure before starting the procedure. The
        /// procedure sets its own reservation once the gun is picked up.
        /// </summary>
        void DisassemblyGun() {
            ManageEvents.InvokeTutorial.RemoveListener(DisassemblyGun);
            UnblockCancel();
            StartCoroutine(DisassemblyProcedure());
        }

        /// <summary>
        /// Guided disassembly for the detailed chain, with the same flow as DisassemblyOverride but
        /// without prompts or the workspace hold. The player picks up the root part and rotates it
        /// for TimeForGunInteractionPractice seconds with cancel reserved. The player then puts the
        /// gun back and is led through each removable part. DisassemblyFinished arrives as the
        /// table's callback.
        /// </summary>
        IEnumerator DisassemblyProcedure() {
            yield return null;
            Gun g = Quest.CURRENT_GUN;

            Debug.Log(String.Format("<b>Tutorial First Quest Disassembly Override. Parts in config: {0}</b>", g.Configuration.Count));

            ManageEvents.OverrideQuestTask.Invoke(new QuestTaskDisplayData(new LocalizeConfig("Tutorials/FIRST_TUT_PICK_UP_GUN")));
            // Only the root part's mesh is clickable, and it flashes every frame until its status
            // becomes InInteraction.
            Lock(g.mRootPart.mMesh);
            while (g.mRootPart.mStatus != StatusOfPart.InInteraction) {
                g.mRootPart.Flash(0);
                yield return null;
            }

            BlockCancel();
            Lock(null);

            LocalizeConfig config = new LocalizeConfig("Tutorials/FIRST_TUT_ROTATE_GUN");
            // The four key placeholders in the rotate text are filled from the default keys of the
            // vertical and horizontal axes, with each axis queried once with each flag value.
            config.localizationParams.Add(new LocalizationParamsManager.ParamValue { Name = "KEY_1", Value = InputAxis.GET_DEFAULT_KEY_STRING(RedefinableID.Vertical, true) });
            config.localizationParams.Add(new LocalizationParamsManager.ParamValue { Name = "KEY_2", Value = InputAxis.GET_DEFAULT_KEY_STRING(RedefinableID.Vertical, false) });
            config.localizationParams.Add(new LocalizationParamsManager.ParamValue { Name = "KEY_3", Value = InputAxis.GET_DEFAULT_KEY_STRING(RedefinableID.Horizontal, false) });
            config.localizationParams.Add(new LocalizationParamsManager.ParamValue { Name = "KEY_4", Value = InputAxis.GET_DEFAULT_KEY_STRING(RedefinableID.Horizontal, true) });

            ManageEvents.OverrideQuestTask.Invoke(new QuestTaskDisplayData(config));

            // Cancel stays reserved for this whole wait, and UnblockCancel lifts the reservation
            // right after it.
            yield return new WaitForSeconds(TimeForGunInteractionPractice);

            UnblockCancel();

            ManageEvents.OverrideQuestTask.Invoke(new QuestTaskDisplayData(new LocalizeConfig("Tutorials/FIRST_TUT_FINISH_INSPECTING")));
            // Sent straight to the lock event with the root mesh instead of through Lock. The
            // unlock event below undoes it once the root part is back on the table.
            ManageEvents.InteractionLockEvent.Invoke(g.mRootPart.mMesh);
            while (g.mRootPart.mStatus != StatusOfPart.OnTable) {
                yield return null;
            }
            ManageEvents.InteractionUnlockEvent.Invoke(g.mRootPart.mMesh);

            AssemblyTable.INSTANCE.ShowTutorialDisassemblyParts(new QuestTaskDisplayData(new LocalizeConfig("Tutorials/FIRST_TUT_DISASSEMBLE")), DisassemblyFinished);
            // Each pass walks the configuration and picks a part that is still assembled, has
            // everything that must come off first removed, and can be disassembled. The picked
            // part gets its faults from the quest, becomes the only clickable, and is focused now
            // and again one second later. The coroutine waits until that part leaves Assembled.
            // Passes repeat until DisassemblyProgress reaches 1.
            while (g.DisassemblyProgress() < 1.0f) {
                foreach (Part p in g.Configuration) {
                    if (p.mStatus == StatusOfPart.Assembled && p.IsRemoveFirstAllRemoved && p.CanBeDisassembled) {
                        p.mInfo.SetFaults(g.mQuest);
                        Lock(p.mMesh);

                        p.Focus(0.1f);
                        LeanTween.delayedCall(1, () => {
                            p.Focus(0.1f);
                        });

                        while (p.mStatus == StatusOfPart.Assembled) {
                            yield return null;
                        }
                    }
                }

                yield return null;
            }
            Lock(null);

            // A new list replaces any earlier one. It holds every configuration part that is
            // broken once disassembly is complete.
            Quest.CURRENT_GUN.NeedToDumpParts = new List<Part>();
            foreach (Part p in Quest.CURRENT_GUN.Configuration) {
                if (p.IsBroken) {
                    Quest.CURRENT_GUN.NeedToDumpParts.Add(p);
                }
            }
        }

        /// <summary>
        /// Callback passed to the table's disassembly list. It sets sub-level 3, clears the lock
        /// and restricts the player to the cleaning workspace. It then focuses the current
        /// workspace, if any, and arms GoToCleaningTable.
        /// </summary>
        void DisassemblyFinished() {
            Player.INSTANCE.ProgressionSubLevel = 3;

            Lock(null);

            Player.BLOCK_TO_WORKSPACE(Workspaces.Cleaning.INSTANCE);
            if (Player.CURRENT_WORKSPACE) {
                Player.CURRENT_WORKSPACE.Focus(-1000, 0.1f);
            }

            ManageEvents.OverrideQuestTask.Invoke(new QuestTaskDisplayData(new LocalizeConfig("Tutorials/FIRST_TUT_LEAVE_ASSEMBLY_TABLE_NO_GUN")));


            ManageEvents.InvokeTutorial.AddListener(GoToCleaningTable);
        }

        /// <summary>
        /// Makes the cleaning helper the only clickable and initialises it with a callback that
        /// clears the cleaning table's finished action. CleanParts is armed for the next signal.
        /// </summary>
        void GoToCleaningTable() {
            ManageEvents.InvokeTutorial.RemoveListener(GoToCleaningTable);

            ManageEvents.OverrideQuestTask.Invoke(new QuestTaskDisplayData(new LocalizeConfig("Tutorials/FIRST_TUT_GO_TO_CLEANING_TABLE")));

            Lock(FQCleaning);
            FQCleaning.Init((i) => {
                Workspaces.Cleaning.INSTANCE.CleaningFinishedAction = null;
            });

            ManageEvents.InvokeTutorial.AddListener(CleanParts);
        }

        /// <summary>
        /// Forbids aborting at the cleaning table, shows the parts list and starts polling until
        /// the parts are clean.
        /// </summary>
        void CleanParts() {
            Debug.Log("<b>Tutorial Cleaninig</b>");
            ManageEvents.InvokeTutorial.RemoveListener(CleanParts);

            Workspaces.Cleaning.INSTANCE.AllowAbort = false;
            // The table blocks its rag when a tutorial takes over its entry; the player picks it up here.
            Workspaces.Cleaning.INSTANCE.mRag.BlockTool(false);

            mPrompts.SetPrompt("Clean dirty part");
            Workspaces.Cleaning.INSTANCE.ShowTutorialPartsWindow(new QuestTaskDisplayData(new LocalizeConfig("Tutorials/FIRST_TUT_CLEAN_PARTS")), null);

            StartCoroutine(WaitForCleaningFinished());
        }

        /// <summary>
        /// Polls every frame. While there is no current gun, dirty stays true and the wait
        /// continues. Otherwise dirty is true only if some part is dirty and not broken. Broken
        /// parts are left out because PutNewParts replaces them later. Example: one part that is
        /// dirty and broken, with all others clean, ends the wait.
        /// </summary>
        IEnumerator WaitForCleaningFinished() {
            Debug.Log("Tutorial Cleaning");
            bool dirty = true;
            while (dirty) {
                if (Quest.CURRENT_GUN) {
                    dirty = false;
                    foreach (Part p in Quest.CURRENT_GUN.Configuration) {
                        if (p.IsDirty && !p.IsBroken) {
                            dirty = true;
                        }
                    }
                }
                yield return null;
            }

            CleaningFinished();
        }

        /// <summary>
        /// Arms GoToPC first. It then allows aborting again, asks for the cleaning rag to be put
        /// down and resets the quest part display.
        /// </summary>
        void CleaningFinished() {
            Debug.Log("<b>Tutorial Cleaning finished</b>");

            ManageEvents.InvokeTutorial.AddListener(GoToPC);
            Workspaces.Cleaning.INSTANCE.AllowAbort = true;

            mCleaningRag.RequestPutDown();
            ManageEvents.OverrideQuestTask.Invoke(new QuestTaskDisplayData(new LocalizeConfig("Tutorials/FIRST_TUT_LEAVE_CLEANING_TABLE")));
            ManageEvents.OverrideResetQuestParts.Invoke();
        }

        /// <summary>
        /// Locks to the PC and adds two entry listeners. UnlockPC is added first and releases the
        /// transition block and the workspace hold. OpenPC is added second and shows the buying
        /// screen.
        /// </summary>
        void GoToPC() {
            ManageEvents.InvokeTutorial.RemoveListener(GoToPC);

            Lock(PCWorkspace);
            PCWorkspace.PlayerEnteredEvent.AddListener(UnlockPC);
            PCWorkspace.PlayerEnteredEvent.AddListener(OpenPC);
            ManageEvents.OverrideQuestTask.Invoke(new QuestTaskDisplayData(new LocalizeConfig("Tutorials/FIRST_TUT_GO_TO_PC")));
        }

        /// <summary>
        /// One-shot on PC entry. It sets sub-level 4, turns on the buying screen, holds the player
        /// at the PC and arms GoBackToAssemblyTable. BuyTutPart clears this hold.
        /// </summary>
        void OpenPC() {
            PCWorkspace.PlayerEnteredEvent.RemoveListener(OpenPC);

            Player.INSTANCE.ProgressionSubLevel = 4;

            NormalPCUI.SetActive(false);
            TutBuyPCUI.SetActive(true);

            // OpenPC was added after UnlockPC on the same event. When listeners run in the order
            // they were added, this hold comes after UnlockPC's clearing and stays in place.
            Player.BLOCK_TO_WORKSPACE(PCWorkspace);

            ManageEvents.InvokeTutorial.AddListener(GoBackToAssemblyTable);
        }

        /// <summary>
        /// Makes the assembly table the only clickable and arms ReplaceParts.
        /// </summary>
        void GoBackToAssemblyTable() {
            ManageEvents.InvokeTutorial.RemoveListener(GoBackToAssemblyTable);

            ManageEvents.OverrideQuestTask.Invoke(new QuestTaskDisplayData(new LocalizeConfig("Tutorials/FIRST_TUT_GO_TO_ASSEMBLY_TABLE")));
            Lock(AssemblyTable.INSTANCE);

            ManageEvents.InvokeTutorial.AddListener(ReplaceParts);
        }

        void ReplaceParts() {
            ManageEvents.InvokeTutorial.RemoveListener(ReplaceParts);

            StartCoroutine(PutNewParts());
        }

        /// <summary>
        /// Repeats full passes over the configuration until one pass finds no removed or broken
        /// part. Each such part becomes the only clickable and is focused, and the pass waits until
        /// that part is on the table and not broken. Example: two removed parts take one pass with
        /// two waits, then a second pass finds none and ends the loop.
        /// </summary>
        IEnumerator PutNewParts() {
            Debug.Log("<b>Tutorial Put new Parts</b>");

            Lock(null);

            Workspaces.AssemblyTable.INSTANCE.ShowTutorialPutNewParts(new QuestTaskDisplayData(new LocalizeConfig("Tutorials/FIRST_TUT_PUT_NEW_PARTS")), null);

            bool missing = true;
            while (missing) {
                missing = false;
                foreach (Part p in Quest.CURRENT_GUN.Configuration) {
                    if (p.mStatus == StatusOfPart.Removed || p.IsBroken) {
                        Debug.Log(String.Format("Put new part for: {0}", p));
                        missing = true;
                        Lock(p.mMesh);
                        p.Focus();

                        while (p.mStatus != StatusOfPart.OnTable || p.IsBroken) { //IsBroken added for case when user takes new part and breaks it
                            yield return null;
                        }
                    }
                }
            }
            Lock(null);

            // Maintenance follows directly here rather than through InvokeTutorial.
            StartCoroutine(MaintenaceProcedure());
        }

        /// <summary>
        /// Focuses the camera on the oil rag, sets sub-level 5, locks to the rag and waits for a
        /// tool in hand. Then the mesh of every unoiled part, plus the rag, becomes clickable, and
        /// the coroutine polls until every part is oiled.
        /// </summary>
        IEnumerator MaintenaceProcedure() {
            Debug.Log("<b>Tutorial Maintenance</b>");

            ManageEvents.OverrideQuestTask.Invoke(new QuestTaskDisplayData(new LocalizeConfig("Tutorials/FIRST_TUT_PREPARE_OILING")));
            ManageEvents.CameraFocusEvent.Invoke(mOilRag.transform, -1.0f, -1.0f);

            Player.INSTANCE.ProgressionSubLevel = 5;

            // The table blocks its rag on entry and unblocks it only in its own oiling task.
            mOilRag.BlockRag(false);
            Lock(mOilRag);
            // Any tool in hand ends this wait, not only the oil rag.
            while (Tool.IN_HAND_TOOL == null) {
                yield return null;
            }

            AssemblyTable.INSTANCE.ShowTutorialOiledParts(new QuestTaskDisplayData(new LocalizeConfig("Tutorials/FIRST_TUT_APPLY_OIL")), null);
            AssemblyTable.INSTANCE.Focus(-1000, 0.1f);
            List<IClickable> subjects = new List<IClickable>();
            foreach (Part p in Quest.CURRENT_GUN.Configuration) {
                if (!p.IsOiled) {
                    subjects.Add(p.mMesh);
                }
            }
            subjects.Add(mOilRag);
            Lock(subjects.ToArray());

            bool allDone = false;
            while (!allDone) {
                allDone = true;
                foreach (Part p in Quest.CURRENT_GUN.Configuration) {
                    if (!p.IsOiled) {
                        allDone = false;
                    }
                }
                yield return null;
            }

            Lock(null);

            // Assemble is subscribed before the put-down is requested, so the put-down this
            // triggers is what starts assembly.
            mOilRag.OnPutDownEvent.AddListener(Assemble);
            mOilRag.RequestPutDown();
            AssemblyTable.INSTANCE.RequestPutDown();
        }

        /// <summary>
        /// Runs once when the oil rag is put down. It sets sub-level 6, holds the player at the
        /// assembly table, shows the assembly list and starts guided assembly.
        /// </summary>
        void Assemble() {
            Debug.Log("<b>Tutorial Assembly</b>");
            mOilRag.OnPutDownEvent.RemoveListener(Assemble);

            Player.INSTANCE.ProgressionSubLevel = 6;
            Player.BLOCK_TO_WORKSPACE(AssemblyTable.INSTANCE);
            AssemblyTable.INSTANCE.ShowTutorialAssemblyParts(new QuestTaskDisplayData(new LocalizeConfig("Tutorials/FIRST_TUT_ASSEMBLE_GUN")), null);
            StartCoroutine(AssemblingProcedure());
        }

        /// <summary>
        /// Each pass picks parts that lie on the table, are not the root part, and have all their
        /// insert-first parts already in. Each picked part is focused and made the only clickable,
        /// and the pass waits until it is assembled. Passes repeat until AssemblyProgress reaches
        /// 1. Afterwards the workspace hold is lifted, the finish button is enabled and
        /// GoToPaintingTable is armed.
        /// </summary>
        IEnumerator AssemblingProcedure() {
            Gun g = Quest.CURRENT_GUN;
            while (g.AssemblyProgress() < 1.0f) {
                foreach (Part p in g.Configuration) {
                    if (p.mStatus == StatusOfPart.OnTable && p.IsInsertFirstAllInserted && !p.IsRootPart) {
                        p.Focus(0.1f);
                        Lock(p.mMesh);
                        while (p.mStatus != StatusOfPart.Assembled) {
                            yield return null;
                        }
                    }
                }

                yield return null;
            }

            Lock(null);

            Player.BLOCK_TO_WORKSPACE(null);

            // Finish takes the gun along; the table shows it when its own assembly list completes,
            // which the task override below cuts short.
            ManageEvents.EnableFinishWorkButton.Invoke(true);
            ManageEvents.OverrideQuestTask.Invoke(new QuestTaskDisplayData(new LocalizeConfig("Tutorials/FIRST_TUT_LEAVE_ASSEMBLY_TABLE")));
            ManageEvents.InvokeTutorial.AddListener(GoToPaintingTable);
        }

        /// <summary>
        /// Locks to the painting table and arms PaintGun.
        /// </summary>
        void GoToPaintingTable() {
            ManageEvents.InvokeTutorial.RemoveListener(GoToPaintingTable);
            ManageEvents.OverrideQuestTask.Invoke(new QuestTaskDisplayData(new LocalizeConfig("Tutorials/FIRST_TUT_GO_TO_PAINTING")));

            Lock(Workspaces.PaintingTable.INSTANCE);

            ManageEvents.InvokeTutorial.AddListener(PaintGun);
        }

        void PaintGun() {
            Debug.Log("<b>Tutorial Painting</b>");
            ManageEvents.InvokeTutorial.RemoveListener(PaintGun);

            StartCoroutine(PaintingProcedure());
        }

        /// <summary>
        /// Waits until the gun counts as painted, then until the player is out of every workspace,
        /// before pointing to customization.
        /// </summary>
        IEnumerator PaintingProcedure() {
            while (!Quest.CURRENT_GUN.IsGunPainted()) {
                yield return null;
            }

            while (Player.CURRENT_WORKSPACE) {
                yield return null;
            }

            ManageEvents.OverrideQuestTask.Invoke(new QuestTaskDisplayData(new LocalizeConfig("Tutorials/FIRST_TUT_GO_TO_CUSTOMIZATION")));
            GoToCustomizationTable();
        }

        /// <summary>
        /// Arms CustomizeGun for the next InvokeTutorial signal.
        /// </summary>
        void GoToCustomizationTable() {
            ManageEvents.OverrideQuestTask.Invoke(new QuestTaskDisplayData(new LocalizeConfig("Tutorials/FIRST_TUT_GO_TO_PAINTING")));

            Lock(Workspaces.PaintingTable.INSTANCE);

            ManageEvents.InvokeTutorial.AddListener(CustomizeGun);
        }

        void CustomizeGun() {
            Debug.Log("<b>Tutorial Customization</b>");
            ManageEvents.InvokeTutorial.RemoveListener(CustomizeGun);

            StartCoroutine(CustomizationProcedure());
        }

        /// <summary>
        /// Waits until customization progress reaches 1 and the player has left every workspace,
        /// then moves on to testing.
        /// </summary>
        IEnumerator CustomizationProcedure() {
            while (Quest.CURRENT_QUEST.CustomizationProgress < 1.0f) {
                yield return null;
            }

            while (Player.CURRENT_WORKSPACE) {
                yield return null;
            }

            GoToTestingTable();
        }

        /// <summary>
        /// Locks to the testing table and arms TestGun.
        /// </summary>
        void GoToTestingTable() {
            ManageEvents.OverrideQuestTask.Invoke(new QuestTaskDisplayData(new LocalizeConfig("Tutorials/FIRST_TUT_GO_TO_TESTING")));

            Lock(Workspaces.TestingTable.INSTANCE);

            ManageEvents.InvokeTutorial.AddListener(TestGun);
        }

        /// <summary>
        /// Holds the player at the testing table and prepares the current gun there before testing
        /// starts.
        /// </summary>
        void TestGun() {
            Debug.Log("<b>Tutorial Testing</b>");
            ManageEvents.InvokeTutorial.RemoveListener(TestGun);

            ManageEvents.OverrideQuestTask.Invoke(new QuestTaskDisplayData(new LocalizeConfig("Tutorials/FIRST_TUT_TEST_GUN")));
            Player.BLOCK_TO_WORKSPACE(Workspaces.TestingTable.INSTANCE);
            Workspaces.TestingTable.INSTANCE.PrepareGunForTesting(Quest.CURRENT_GUN);

            StartCoroutine(BeginTestingProcedure());
        }

        /// <summary>
        /// Waits a tenth of a second after preparation before starting the test, with FinishTesting
        /// as the completion callback.
        /// </summary>
        IEnumerator BeginTestingProcedure() {
            yield return new WaitForSeconds(0.1f);
            Workspaces.TestingTable.INSTANCE.StartTesting(Quest.CURRENT_GUN, FinishTesting);

        }

        /// <summary>
        /// Last step of the detailed chain. It clears the lock and the workspace hold.
        /// </summary>
        void FinishTesting() {
            ManageEvents.OverrideQuestTask.Invoke(new QuestTaskDisplayData(new LocalizeConfig("Tutorials/FIRST_TUT_LEAVE_TESTING_TABLE")));
            Lock(null);

            Player.BLOCK_TO_WORKSPACE(null);
        }

        /// <summary>
        /// Skips one frame, then waits while uiFeatureUpdating is set. After that it shows the
        /// one-more-contract window and generates the second contract. The window gets no callback,
        /// so StartTutorial2 runs as soon as the window has been requested.
        /// </summary>
        IEnumerator WaitForUIThenStartTut2() {
            Debug.Log("Wait for UI then start Tutorial 2");
            yield return null; // wait for UI to update

            while (uiFeatureUpdating) { // if UI is updating, wait
                yield return null;
                Debug.Log("wait...");
            }

            ManageEvents.ShowInformationWindowEvent.Invoke(new LocalizeConfig("Tutorials/FIRST_TUT_TAKE_ONE_MORE_CONTRACT"), null);

            StartTutorial2();
        }



        /// <summary>
        /// Generates the second contract, passing only the prefab.
        /// </summary>
        void StartTutorial2() {
            Debug.Log("<b>Tutorial 2: start</b>");

            Internetz.INSTANCE.GenerateQuestFromPrefab(QuestPrefab2);
        }

        void ReadyForShootingRange() {
            // Quest.ACTIVE_QUESTS holds the two contracts and, if it was spawned earlier and taken
            // out of the safe, the player's own gun at index 2. Fewer than three entries means the
            // own gun still has to be spawned, except in a game loaded at this stage (OnGameReady
            // calls this before the load clears IsGameLoading): the save has brought the own gun back
            // into the safe, its quest among Quest.OWNED_QUESTS, which this count does not see.
            // Otherwise the store path reads index 2 directly.
            Debug.Log(String.Format("<b>Ready for shooting range!</b> Spawn: {0}", Quest.ACTIVE_QUESTS.Count < 3 && !Player.INSTANCE.IsGameLoading)); // because one was already spawned at this point
            if (Quest.ACTIVE_QUESTS.Count < 3) {
                if (!Player.INSTANCE.IsGameLoading) SpawnAndStoreWinchester();
            } else {
                StoreAlreadySpawnedWinchester();
            }

            // The pickup storage listeners stay until the truck holds enough guns. Each entry
            // shows the safe hint again, and leaving with exactly three guns shows the drive
            // window.
            Shooting.PickupStorage.INSTANCE.PlayerEnteredEvent.AddListener(OnEnterPickupReadyForShooting);
            Shooting.PickupStorage.INSTANCE.PlayerLeftEvent.AddListener(OnExitPickupReadyForShooting);

            StartCoroutine(WaitAndShowSafe());
        }

        /// <summary>
        /// After one frame, opens the current quest tasks window with null and then the hint to
        /// take a gun from the safe.
        /// </summary>
        IEnumerator WaitAndShowSafe() {
            Debug.Log("Wait and show safe info window");
            yield return null;
            ManageEvents.ShowCurrentQuestTasksWindow.Invoke(null);
            ManageEvents.ShowInformationWindowEvent.Invoke(new LocalizeConfig("Tutorials/PICK_GUN_FROM_SAFE"), null);
        }

        /// <summary>
        /// Builds the own-gun quest from its prefab and instantiates the case prefab chosen by the
        /// quest's gun ID and special damage, under one of CaseShipping's gun-case locators. It
        /// forces the case open, binds quest and case with SET_QUEST and shelves the quest into
        /// storage.
        /// </summary>
        void SpawnAndStoreWinchester() {
            Debug.Log("Spawning player owned gun");
            Quest q = Instantiate(QuestOwnGunPrefab).GetComponent<Quest>();
            ItemGunCase gunCase = Instantiate(DeliveryService.GET_GUN_PREFAB(TemplGun.GET_BY_ID(q.GunID), q.GunSpecialDamage), Workspaces.CaseShipping.INSTANCE.LocatorsForGunCases[4]).GetComponent<ItemGunCase>();
            gunCase.ForceCaseToOpen();
            Quest.SET_QUEST(q, gunCase, false);
            Workspaces.Storage.INSTANCE.Shelve(q);
        }

        void StoreAlreadySpawnedWinchester() {
            // This assumes the own-gun quest sits at index 2, so ACTIVE_QUESTS must hold at least
            // three entries here. ReadyForShootingRange only routes here when it holds three or more.
            Debug.Log(String.Format("Storing already spawned: {0}", Quest.ACTIVE_QUESTS[2].mGun));
            Workspaces.Storage.INSTANCE.StoreGunInStorage(Quest.ACTIVE_QUESTS[2].mGun);
        }

        /// <summary>
        /// Three or more guns in the truck end this listener; with fewer, each entry shows the safe
        /// hint again. Example: with two guns, the hint appears again.
        /// </summary>
        void OnEnterPickupReadyForShooting() {
            if (Shooting.PickupStorage.INSTANCE.GunsInTruck().Count >= 3) { // has all guns
                Shooting.PickupStorage.INSTANCE.PlayerEnteredEvent.RemoveListener(OnEnterPickupReadyForShooting);
            } else {
                StartCoroutine(WaitAndShowSafe());
            }
        }

        /// <summary>
        /// Needs exactly three guns, and then it unsubscribes and shows the drive window once. With
        /// two guns nothing happens and the listener stays.
        /// </summary>
        void OnExitPickupReadyForShooting() {
            if (Shooting.PickupStorage.INSTANCE.GunsInTruck().Count == 3) {
                Shooting.PickupStorage.INSTANCE.PlayerLeftEvent.RemoveListener(OnExitPickupReadyForShooting);
                ManageEvents.ShowInformationWindowEvent.Invoke(new LocalizeConfig("Tutorials/GO_AND_DRIVE"), null);
            }
        }


        /// <summary>
        /// Locks to the shipping table and waits for the player to enter it, where TutorialFinished
        /// takes over.
        /// </summary>
        void SendGunToClient() {
            ManageEvents.InvokeTutorial.RemoveListener(SendGunToClient);
            ManageEvents.OverrideQuestTask.Invoke(new QuestTaskDisplayData(new LocalizeConfig("Tutorials/FIRST_TUT_SEND_GUN")));
            Lock(Workspaces.ShippingTable.INSTANCE);

            Workspaces.ShippingTable.INSTANCE.PlayerEnteredEvent.AddListener(TutorialFinished);
        }

        /// <summary>
        /// One-shot on entering the shipping table. It clears the lock and holds the player there.
        /// </summary>
        void TutorialFinished() {
            Workspaces.ShippingTable.INSTANCE.PlayerEnteredEvent.RemoveListener(TutorialFinished);

            Lock(null);
            Player.BLOCK_TO_WORKSPACE(Workspaces.ShippingTable.INSTANCE);
        }

        /// <summary>
        /// Sets the header and the unpack task, then blocks transitions for one second before
        /// releasing them. It then locks to an ItemGunCase found in the scene; if none is found, it
        /// only logs an error. In detailed mode it arms GoToAssemblyTable.
        /// </summary>
        IEnumerator BeforeQuestTaken() {
            ManageEvents.OverrideQuestWindowHeader.Invoke(true, LocalizationManager.GetTranslation("GAME_UI/L_LOCATION_NAME_WORKSHOP"), null);
            ManageEvents.OverrideQuestTask.Invoke(new QuestTaskDisplayData(new LocalizeConfig("Tutorials/FIRST_TUT_UPACK_CASE")));
            Player.BLOCK_TRANSITIONS(this);

            yield return new WaitForSeconds(1.0f);
            Player.UNBLOCK_TRANSITIONS(this); // we don't want to delay the fadeout

            ItemGunCase c = FindObjectOfType<ItemGunCase>();
            if (c) {
                Lock(c);
            } else {
                Debug.LogError(String.Format("{0} before quets taken failed to find case!", this));
            }

            if (EnableDetailedTutorial) {
                ManageEvents.InvokeTutorial.AddListener(GoToAssemblyTable);
            }
        }

        /// <summary>
        /// Waits for the player at the testing table and holds them there until the gun's
        /// TestingProgress reaches 1. It then releases both the lock and the hold.
        /// </summary>
        IEnumerator TestOpsOverride() {
            mPrompts.SetPrompt("Test how the gun functions, you can consult manual for tips.");
            ManageEvents.OverrideQuestTask.Invoke(new QuestTaskDisplayData(new LocalizeConfig("Tutorials/FIRST_TUT_TEST_GUN")));

            while (Player.CURRENT_WORKSPACE != Workspaces.TestingTable.INSTANCE) {
                yield return null;
            }
            Player.BLOCK_TO_WORKSPACE(Workspaces.TestingTable.INSTANCE); // player wouldn't leave by himself

            // wait for all tested!
            while (Quest.CURRENT_QUEST.mGun.TestingProgress() < 1.0f) {
                yield return null;
            }

            mPrompts.SetPrompt("Leave the table and take the gun");
            ManageEvents.OverrideQuestTask.Invoke(new QuestTaskDisplayData(new LocalizeConfig("Tutorials/FIRST_TUT_LEAVE_TESTING_TABLE")));
            Lock(null);

            Player.BLOCK_TO_WORKSPACE(null); // let user leave and take gun
        }

        /// <summary>
        /// Phase-driven version of DisassemblyProcedure with prompts. It first holds the player at
        /// the assembly table and skips the initial one-frame wait. The cancel reservation, the
        /// part-by-part loop, the dump list and the DisassemblyFinished callback work the same way.
        /// </summary>
        IEnumerator DisassemblyOverride() {
            Player.BLOCK_TO_WORKSPACE(AssemblyTable.INSTANCE);

            Gun g = Quest.CURRENT_GUN;

            Debug.Log(String.Format("<b> First Quest Disassembly Override. Parts in config: {0}</b>", g.Configuration.Count));

            mPrompts.SetPrompt("Pick up the gun to take a better look");
            ManageEvents.OverrideQuestTask.Invoke(new QuestTaskDisplayData(new LocalizeConfig("Tutorials/FIRST_TUT_PICK_UP_GUN")));
            Lock(g.mRootPart.mMesh);
            while (g.mRootPart.mStatus != StatusOfPart.InInteraction) {
                g.mRootPart.Flash(0);
                yield return null;
            }

            BlockCancel();
            Lock(null);

            mPrompts.SetPrompt("You can rotate it with mouse or WSAD");

            LocalizeConfig config = new LocalizeConfig("Tutorials/FIRST_TUT_ROTATE_GUN");
            config.localizationParams.Add(new LocalizationParamsManager.ParamValue { Name = "KEY_1", Value = InputAxis.GET_DEFAULT_KEY_STRING(RedefinableID.Vertical, true) });
            config.localizationParams.Add(new LocalizationParamsManager.ParamValue { Name = "KEY_2", Value = InputAxis.GET_DEFAULT_KEY_STRING(RedefinableID.Vertical, false) });
            config.localizationParams.Add(new LocalizationParamsManager.ParamValue { Name = "KEY_3", Value = InputAxis.GET_DEFAULT_KEY_STRING(RedefinableID.Horizontal, false) });
            config.localizationParams.Add(new LocalizationParamsManager.ParamValue { Name = "KEY_4", Value = InputAxis.GET_DEFAULT_KEY_STRING(RedefinableID.Horizontal, true) });

            ManageEvents.OverrideQuestTask.Invoke(new QuestTaskDisplayData(config));

            yield return new WaitForSeconds(TimeForGunInteractionPractice);

            UnblockCancel();

            mPrompts.SetPrompt("Put the gun down when you're finished inspecting it");
            ManageEvents.OverrideQuestTask.Invoke(new QuestTaskDisplayData(new LocalizeConfig("Tutorials/FIRST_TUT_FINISH_INSPECTING")));
            ManageEvents.InteractionLockEvent.Invoke(g.mRootPart.mMesh);
            while (g.mRootPart.mStatus != StatusOfPart.OnTable) {
                yield return null;
            }
            ManageEvents.InteractionUnlockEvent.Invoke(g.mRootPart.mMesh);

            mPrompts.SetPrompt("Partially disassemble the gun");
            AssemblyTable.INSTANCE.ShowTutorialDisassemblyParts(new QuestTaskDisplayData(new LocalizeConfig("Tutorials/FIRST_TUT_DISASSEMBLE")), DisassemblyFinished);
            while (g.DisassemblyProgress() < 1.0f) {
                foreach (Part p in g.Configuration) {
                    if (p.mStatus == StatusOfPart.Assembled && p.IsRemoveFirstAllRemoved && p.CanBeDisassembled) {
                        p.mInfo.SetFaults(g.mQuest);
                        Lock(p.mMesh);
                        p.Focus(0.1f);
                        LeanTween.delayedCall(1, () => {
                            p.Focus(0.1f);
                        });
                        while (p.mStatus == StatusOfPart.Assembled) {
                            yield return null;
                        }
                    }
                }

                yield return null;
            }
            Lock(null);

            Quest.CURRENT_GUN.NeedToDumpParts = new List<Part>();
            foreach (Part p in Quest.CURRENT_GUN.Configuration) {
                if (p.IsBroken) {
                    Quest.CURRENT_GUN.NeedToDumpParts.Add(p);
                }
            }
        }

        IEnumerator InspectionOverride() {
            Debug.LogWarning("INSPECTION TURNED OFF!");
            yield break;
        }

        IEnumerator ConfigurationOverride() {
            Gun g = Quest.CURRENT_GUN;
            yield return null;
        }

        /// <summary>
        /// Cleaning half of Procurement. It sets sub-level 3, waits two seconds and then for UI
        /// updates to settle, restricts the player to cleaning and waits for them to leave the
        /// assembly table. FQCleaning's callback clears the local wait flag, which ends the
        /// cleaning wait. Aborting is forbidden only during that span.
        /// </summary>
        IEnumerator CleaningOverride() {
            Debug.Log("First Quest Tutorial: Cleaning");
            Player.INSTANCE.ProgressionSubLevel = 3;

            Gun g = Quest.CURRENT_GUN;

            yield return new WaitForSeconds(2.0f); // finish UI for disassembly phase

            while (uiFeatureUpdating) { // disassembly scrolls window. we need to make sure is fully updated first
                yield return null;
            }

            Lock(null);

            Player.BLOCK_TO_WORKSPACE(Workspaces.Cleaning.INSTANCE);

            mPrompts.SetPrompt("Leave assembly table");
            ManageEvents.OverrideQuestTask.Invoke(new QuestTaskDisplayData(new LocalizeConfig("Tutorials/FIRST_TUT_LEAVE_ASSEMBLY_TABLE_NO_GUN")));
            if (Player.CURRENT_WORKSPACE) {
                Player.CURRENT_WORKSPACE.Focus(-1000, 0.1f);
            }

            while (Player.CURRENT_WORKSPACE == AssemblyTable.INSTANCE) {
                yield return null;
            }

            mPrompts.SetPrompt("Go to cleaning table");
            ManageEvents.OverrideQuestTask.Invoke(new QuestTaskDisplayData(new LocalizeConfig("Tutorials/FIRST_TUT_GO_TO_CLEANING_TABLE")));

            bool wait = true;
            Lock(FQCleaning);
            // The lambda captures the local wait variable, so the cleaning helper's callback is
            // what releases the loop below.
            FQCleaning.Init((i) => {
                wait = false;
                Workspaces.Cleaning.INSTANCE.CleaningFinishedAction = null;
            });
            Workspaces.Cleaning.INSTANCE.AllowAbort = false;

            mPrompts.SetPrompt("Clean dirty part");
            ManageEvents.OverrideQuestTask.Invoke(new QuestTaskDisplayData(new LocalizeConfig("Tutorials/FIRST_TUT_CLEAN_PARTS")));
            while (wait) {
                yield return null;
            }
            Workspaces.Cleaning.INSTANCE.AllowAbort = true;

            mCleaningRag.RequestPutDown();

            mPrompts.SetPrompt("Put down tool and leave workspace");
            ManageEvents.OverrideQuestTask.Invoke(new QuestTaskDisplayData(new LocalizeConfig("Tutorials/FIRST_TUT_LEAVE_CLEANING_TABLE")));

            while (Player.CURRENT_WORKSPACE == Workspaces.Cleaning.INSTANCE) {
                yield return null;
            }

            // Once the player leaves cleaning, the PC becomes the lock target, and UnlockPC
            // releases the holds on entry.
            Lock(PCWorkspace);
            PCWorkspace.PlayerEnteredEvent.AddListener(UnlockPC);

            mPrompts.SetPrompt("Go to your PC to access parts shop");
            ManageEvents.OverrideQuestTask.Invoke(new QuestTaskDisplayData(new LocalizeConfig("Tutorials/FIRST_TUT_GO_TO_PC")));
        }

        /// <summary>
        /// Buying half of Procurement, started in the same frame as CleaningOverride. It waits for
        /// the player at the PC, sets sub-level 4, shows the buying screen and holds them there
        /// until they leave. It then leads them back to the assembly table and locks to each broken
        /// part.
        /// </summary>
        IEnumerator BuyingOverride() {
            while (Player.CURRENT_WORKSPACE != PCWorkspace) {
                yield return null;
            }

            Player.INSTANCE.ProgressionSubLevel = 4;

            // now player can buy some parts
            TutBuyPCUI.SetActive(true);

            Player.BLOCK_TO_WORKSPACE(PCWorkspace);
            mPrompts.SetPrompt("Buy a replacement part");
            ManageEvents.OverrideQuestTask.Invoke(new QuestTaskDisplayData(new LocalizeConfig("Tutorials/FIRST_TUT_BUY_PARTS")));

            while (Player.CURRENT_WORKSPACE == PCWorkspace) {
                yield return null;
            }

            if (Settings.ENABLE_BOXES) {
                Debug.LogError("Boxes not implemented!");
                yield break;
            }

            mPrompts.SetPrompt("Go back to the assembly table");
            ManageEvents.OverrideQuestTask.Invoke(new QuestTaskDisplayData(new LocalizeConfig("Tutorials/FIRST_TUT_GO_TO_ASSEMBLY_TABLE")));
            Lock(AssemblyTable.INSTANCE);

            while (Player.INSTANCE.CurrentWorkspace != Workspaces.AssemblyTable.INSTANCE) {
                yield return null;
            }

            mPrompts.SetPrompt("Interact with the broken part to replace it");
            ManageEvents.OverrideQuestTask.Invoke(new QuestTaskDisplayData(new LocalizeConfig("Tutorials/FIRST_TUT_REPLACE_PARTS")));
            Lock(null);

            // make only broken part clickable
            foreach (Part p in Quest.CURRENT_GUN.Configuration) {
                if (p.IsBroken) {
                    Debug.Log(String.Format("Lock to: {0}", p));
                    // Lock runs once for each broken part, and each call sends its own lock event
                    // with that single mesh.
                    Lock(p.mMesh);
                    p.Focus();
                }
            }
        }

        /// <summary>
        /// Phase-driven version of MaintenaceProcedure with prompts. After it requests both
        /// put-downs, it waits until Player.TRANSITIONS_BLOCKED is false before ending.
        /// </summary>
        IEnumerator MaintenanceOverride() {
            mPrompts.SetPrompt("Pick up an oiled rag to apply oil.");
            ManageEvents.OverrideQuestTask.Invoke(new QuestTaskDisplayData(new LocalizeConfig("Tutorials/FIRST_TUT_PREPARE_OILING")));
            ManageEvents.CameraFocusEvent.Invoke(mOilRag.transform, -1.0f, -1.0f);

            Player.INSTANCE.ProgressionSubLevel = 5;

            Lock(mOilRag);
            while (Tool.IN_HAND_TOOL == null) {
                yield return null;
            }

            mPrompts.SetPrompt("Apply a thin coating of oil.");
            ManageEvents.OverrideQuestTask.Invoke(new QuestTaskDisplayData(new LocalizeConfig("Tutorials/FIRST_TUT_APPLY_OIL")));
            AssemblyTable.INSTANCE.Focus(-1000, 0.1f);
            List<IClickable> subjects = new List<IClickable>();
            foreach (Part p in Quest.CURRENT_GUN.Configuration) {
                if (!p.IsOiled) {
                    subjects.Add(p.mMesh);
                }
            }
            subjects.Add(mOilRag);

            Lock(subjects.ToArray());

            bool allDone = false;
            while (!allDone) {
                allDone = true;
                foreach (Part p in Quest.CURRENT_GUN.Configuration) {
                    if (!p.IsOiled) {
                        allDone = false;
                        Debug.Log(String.Format("Not oiled: {0}", p));
                    }
                }
                yield return null;
            }
            Debug.Log("First quest maintenance done");
            Lock(null);
            mOilRag.RequestPutDown();
            AssemblyTable.INSTANCE.RequestPutDown();
            while (Player.TRANSITIONS_BLOCKED) {
                yield return null;
            }
        }

        /// <summary>
        /// Sets sub-level 6. If the player is already at the assembly table it waits two seconds,
        /// otherwise it waits until they arrive. It then holds them there for the same part-by-part
        /// assembly as AssemblingProcedure.
        /// </summary>
        IEnumerator AssemblyOverride() {
            mPrompts.SetPrompt("Assemble the gun");
            ManageEvents.OverrideQuestTask.Invoke(new QuestTaskDisplayData(new LocalizeConfig("Tutorials/FIRST_TUT_ASSEMBLE_GUN")));
            Player.INSTANCE.ProgressionSubLevel = 6;

            if (Player.CURRENT_WORKSPACE == AssemblyTable.INSTANCE) {
                yield return new WaitForSeconds(2.0f);
            } else {
                while (Player.CURRENT_WORKSPACE != AssemblyTable.INSTANCE) {
                    yield return null;
                }
            }

            Player.BLOCK_TO_WORKSPACE(AssemblyTable.INSTANCE);

            Gun g = Quest.CURRENT_GUN;
            while (g.AssemblyProgress() < 1.0f) {
                foreach (Part p in g.Configuration) {
                    if (p.mStatus == StatusOfPart.OnTable && p.IsInsertFirstAllInserted && !p.IsRootPart) {
                        p.Focus(0.1f);

                        Lock(p.mMesh);
                        while (p.mStatus != StatusOfPart.Assembled) {
                            yield return null;
                        }
                    }
                }

                yield return null;
            }

            // Clearing the lock and the hold lets the player leave the table with the assembled
            // gun.
            Lock(null);
            // now give pickup/equip instructions
            Player.BLOCK_TO_WORKSPACE(null);

            mPrompts.SetPrompt("Leave and take the gun from the table");

            ManageEvents.OverrideQuestTask.Invoke(new QuestTaskDisplayData(new LocalizeConfig("Tutorials/FIRST_TUT_LEAVE_ASSEMBLY_TABLE")));
        }

        /// <summary>
        /// Walks the player to the customization table, out to the PC and back. Then, while they
        /// stay at the table, it updates the prompt every frame.
        /// </summary>
        IEnumerator CustomizationOverride() {
            Workspaces.CustomizationTable.INSTANCE.LockInteraction(true);

            mPrompts.SetPrompt("Take the gun to customization table");

            while (Player.CURRENT_WORKSPACE != Workspaces.CustomizationTable.INSTANCE) {
                yield return null;
            }

            mPrompts.SetPrompt("Leave the gun, you need to buy missing scope");

            while (Player.CURRENT_WORKSPACE == Workspaces.CustomizationTable.INSTANCE) {
                yield return null;
            }

            PCWorkspace.LockInteraction(true);

            mPrompts.SetPrompt("Go to your PC to access an attachment shop");
            while (Player.CURRENT_WORKSPACE != PCWorkspace) {
                yield return null;
            }

            Debug.LogError("Att tutorial not re-implemented!");

            while (Player.CURRENT_WORKSPACE == PCWorkspace) {
                yield return null;
            }

            if (Settings.ENABLE_BOXES) {
                ItemBoxOfAttachments a = null;

                // Polls each frame until an attachment box exists in the scene. It then locks to
                // the box and waits until the player carries an item.
                while (a == null) {
                    yield return null;
                    a = FindObjectOfType<ItemBoxOfAttachments>();
                }

                mPrompts.SetPrompt("Pick up the box with new attachment");

                Lock(a);
                while (Player.INSTANCE.CarriedItem == null) {
                    yield return null;
                }

                Lock(null);
                Workspaces.CustomizationTable.INSTANCE.LockInteraction(true);

                mPrompts.SetPrompt("Take the box to the customization table");
            } else {
                Workspaces.CustomizationTable.INSTANCE.LockInteraction(true);

                mPrompts.SetPrompt("Go back to the customization table");
            }

            while (Player.CURRENT_WORKSPACE != Workspaces.CustomizationTable.INSTANCE) {
                yield return null;
            }

            // The prompt follows two states: progress at 1 with transitions blocked asks the
            // player to leave, and progress below 1 with transitions free asks them to attach. The
            // other two combinations keep the current prompt. Example: progress 0.5 while
            // transitions are blocked changes nothing.
            while (Player.CURRENT_WORKSPACE == Workspaces.CustomizationTable.INSTANCE) {
                if (Quest.CURRENT_QUEST.CustomizationProgress == 1.0f && Player.TRANSITIONS_BLOCKED) {
                    mPrompts.SetPrompt("Leave customization and take the gun");
                }

                if (Quest.CURRENT_QUEST.CustomizationProgress < 1.0f && !Player.TRANSITIONS_BLOCKED) {
                    mPrompts.SetPrompt("Attach the scope to the gun");
                }

                yield return null;
            }
        }

        /// <summary>
        /// One-shot on PC entry. It releases the transition block held under this component and
        /// clears the workspace hold.
        /// </summary>
        void UnlockPC() {
            PCWorkspace.PlayerEnteredEvent.RemoveListener(UnlockPC);
            Player.UNBLOCK_TRANSITIONS(this);
            Player.BLOCK_TO_WORKSPACE(null);

            // make everything locked
            Lock(null);
        }

        /// <summary>
        /// One-shot on entering cleaning that clears the lock.
        /// </summary>
        void UnlockCleaning() {
            Workspaces.Cleaning.INSTANCE.PlayerEnteredEvent.RemoveListener(UnlockCleaning);
            Lock(null);
        }

        /// <summary>
        /// Forwards its arguments as one array to InteractionLockEvent and logs only the first one.
        /// Lock(null) passes a null array, the same value Deinit sends directly, while Lock() with
        /// no arguments passes an empty array.
        /// </summary>
        void Lock(params IClickable[] c) {
            if (c != null && c.Length > 0) {
                Debug.Log(String.Format("{0} locks: {1}", this, c[0]));
            }
            ManageEvents.InteractionLockEvent.Invoke(c);
        }

        /// <summary>
        /// Public entry for buying the tutorial part. It lifts the workspace hold, posts a new-part
        /// notice for each broken or removed part and leaves the current workspace. Example: one
        /// broken part and one removed part give two notices.
        /// </summary>
        public void BuyTutPart() {
            Debug.Log("Tutorial part is being bought.");
            Player.BLOCK_TO_WORKSPACE(null);

            foreach (Part p in Quest.CURRENT_GUN.Configuration) {
                if (p.IsBroken || p.mStatus == StatusOfPart.Removed) {
                    ManageEvents.AddNewItemNotification.Invoke(new ItemNotificationData(new LocalizeConfig("GAME_UI/L_NOTIFICATION_NEW_PART"), p.mTemplate.PartName));
                }
            }

            if (Player.CURRENT_WORKSPACE) {
                Player.CURRENT_WORKSPACE.TryLeave();
            }
        }

        public void BuyTutAttachment() {
            foreach (AttachmentFeature feature in Quest.CURRENT_QUEST.RequiredAttachments) {
                var required = feature.RequiredAttachment;
            }
        }

        /// <summary>
        /// Reserves the cancel action, with ReblockCancel as the reservation's callback.
        /// </summary>
        void BlockCancel() {
            Player.RESERVE_CANCEL(ReblockCancel);
        }

        /// <summary>
        /// Each call-back renews the reservation with the same delegate, so cancel stays reserved
        /// until UnblockCancel removes it.
        /// </summary>
        void ReblockCancel() {
            Debug.Log(String.Format("{0} blocks cancel", this));
            BlockCancel();
        }

        /// <summary>
        /// Removes the reservation by the same ReblockCancel delegate that BlockCancel registered.
        /// </summary>
        void UnblockCancel() {
            Player.REMOVE_RESERVATION_FOR_CANCEL(ReblockCancel);
        }
    }
}
