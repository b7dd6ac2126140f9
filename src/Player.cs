/*
 * Keeps one player's game state: money, progression, paints, letters, consumables and PC
 * notifications. Each frame it routes the Cancel, Escape and Help input and checks the current
 * quest phase. It also picks up and drops items and guns, and tweens the camera pivot into and out
 * of workspaces and shooting posts. Any MonoBehaviour in transitionsBlock holds off every pick and
 * camera move. A move adds its own block and queues the matching unblock on OnTransitionFinished,
 * and TransitionFinished runs that queue when the tween ends. Awake leaves the component disabled,
 * so Update and Start wait until Teleport enables it, while scene loads switch the whole object
 * and camera on or off.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Controllers;
using Loggly;
using static Quest;
using Quests;
using Save;
using Steamworks;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using System;
using Cinemachine;
using Helpers;
using System.Text;
using Shooting;
using UserInterface;
using Workspaces;
using BlendTools;
using CyriLin;

/// <summary>
/// Unity adds a CtrlFPP when this component is added, but the code reaches it only through the
/// mControllerFPP field and its mCharC, which must be assigned for workspace moves and resets to
/// work.
/// </summary>
[RequireComponent(typeof(CtrlFPP))]
public class Player : MonoBehaviour
{   
    #region Singleton
    /// <summary>
    /// Set by the first Awake to run; any later Player disables itself. The static helpers at the
    /// end use INSTANCE without a null check, so they need that Awake to have run.
    /// </summary>
    public static Player INSTANCE;
    /// <summary>
    /// Points at mainCamera. LeaveWorkspace uses its position to place the controller when a
    /// workspace has no FPSControllerLocator.
    /// </summary>
    public static Camera PLAYER_CAMERA;
    #endregion

    #region Editor Values
    /// <summary>
    /// mCamPivotParent is the object that camera transitions move and reparent, and its local
    /// position at Awake is the resting offset that leaving restores. mCarryHand becomes the parent
    /// of picked items and guns, which tween to its local origin. Awake disables the component if
    /// either is missing.
    /// </summary>
    public Transform mCamPivotParent = null, mCarryHand = null;
    [SerializeField] Camera mainCamera = null;
    [SerializeField] MouseLook mMouseLook = null;
    [Header("Physics")]
    public float CarryPushForce = 0f;
    [Header("Easing")]
    public LeanTweenType EaseType = LeanTweenType.linear;

    [Header("Currency")]
    [SerializeField] private int initialMoneyAmount;

    //show off, because it's in the inspector
    public string Name = "";

    /// <summary>
    /// OnQuestFinished raises this for every finished quest, of either kind; RestorePlayerData
    /// overwrites it from the save.
    /// </summary>
    public int QuestsCompleted = 0;

    /// <summary>
    /// Grows by Time.deltaTime in Update, so it counts only frames in which the component is
    /// enabled and active.
    /// </summary>
    public float TimePlayed = 0f;

    #endregion

    #region Player Actions and Events
    /// <summary>
    /// OnUserCancelPriority works as a stack: RESERVE_CANCEL inserts at the front, so the newest
    /// reservation answers first. OnUserEscape works as a queue: RESERVE_ESCAPE appends, and
    /// UserEscape takes the oldest. Each key press uses up at most one reservation.
    /// </summary>
    [NonSerialized] List<Action> OnUserCancelPriority = new List<Action>(), 
                                            OnUserEscape = new List<Action>();
    /// <summary>
    /// TransitionFinished runs each callback once, in the order it was added, and then removes it.
    /// Every transition method queues its own UNBLOCK_TRANSITIONS here.
    /// </summary>
    [NonSerialized] public List<Action> OnTransitionFinished = new List<Action>();

    public int Money { get; set; }
    /// <summary>
    /// Number of quests requested from the level on each random-contract activation; if fewer come
    /// back an error is logged, but those that did come back are still generated.
    /// </summary>
    public int RandomContractsPerBatch = 3;
    #endregion

    #region Other
    /// <summary>
    /// Update applies this to the current quest once and resets it to NONE. While no quest is
    /// current the value stays set and waits.
    /// </summary>
    public Phase DEV_SetPhase = Phase.NONE;

    public bool DEBUG = false;

    /// <summary>
    /// While false, DropItem returns at once, so neither Cancel nor UserInputInteract can drop the
    /// carried item.
    /// </summary>
    public bool EnableDroppingItems = false;
    /// <summary>
    /// GainSkills appends to this list and skips skills that are already in it.
    /// </summary>
    public List<Skill> Skills = new List<Skill>();

    /// <summary>
    /// Its enabled flag follows the post-processing setting through SetPostProcess.
    /// </summary>
    public MonoBehaviour PostProcessingLayer;
    public CtrlFPP mControllerFPP;

    public GasTankStatus gasTankStatus;
    public WoodworkingState woodworkingState;
    public SpecificSubstance selectedSpecificSubstance;
    /// <summary>
    /// Taken from the save, reset to the first of Internetz.INSTANCE.PlayerLevels on a menu reset,
    /// and moved one level on by each progression quest.
    /// </summary>
    public Quests.Level CurrentLevel { get; private set; }
    /// <summary>
    /// Set by PlayerSetControlPanelInPlace and restored from the save.
    /// </summary>
    public bool IsCNCUnlocked;

    /// <summary>
    /// ProgressionLevel counts progression quests finished. ProgressionSubLevel counts random
    /// contracts since the last one, and TryAllowProgressLevel compares it with
    /// CurrentLevel.RequiredContracts.
    /// </summary>
    public int ProgressionLevel, ProgressionSubLevel;
    public bool DEV_LoadLastSave;
    public SaveGun TempProgressionGunSave;

    /// <summary>
    /// Holds each notification type at most once; SetNotification and ResetNotification fire
    /// UpdatePcNotifications only when the list actually changes.
    /// </summary>
    public List<PcNotificationType> pcNotifications;
    /// <summary>
    /// Newest first, because ReceiveLetter inserts at index 0 and refuses a letter whose title and
    /// message keys match an existing one.
    /// </summary>
    public List<PlayerLetter> letters;
    /// <summary>
    /// Filled lazily: GetConsumable adds an entry with value 0 for any ID asked for that isn't
    /// present.
    /// </summary>
    Dictionary<Controllers.Consumable.ConsumeID, Consumable> consumables = new Dictionary<Consumable.ConsumeID, Consumable>();

    /// <summary>
    /// A paint's position in this list is its index. RemovePaint rewrites the PaintedPattern
    /// property of each part as position plus 10, so removing a paint shifts the numbers of every
    /// later one down by one.
    /// </summary>
    public List<PaintData> Paints = new List<PaintData>();

    /// <summary>
    /// Anim param that defines if the face shield is being worn by the player or not. Used to control face shield visibility in FPP mode
    /// </summary>
    [SerializeField] SetAnimatorParam faceShieldAnimParam = default;
    [NonSerialized] public List<SaveAuction> auctionsWon = new List<SaveAuction>();

    #endregion

    #region Setters and Getters
    /// <summary>
    /// Assigned only when the pick tween completes and cleared by DropGun or ResetPlayer, so it is
    /// null for the whole pick animation.
    /// </summary>
    public Gun CarriedGun { get; private set; }
    /// <summary>
    /// Like CarriedGun, this becomes non-null only after the pick tween completes.
    /// </summary>
    public Item CarriedItem { get; private set; }
    /// <summary>
    /// The first Cloner found in the carried item or its children, or null when nothing is carried.
    /// </summary>
    public Cloner CarriedPart {
        get {
            if (CarriedItem)
                return CarriedItem.GetComponentInChildren<Cloner>();
            else 
                return null;
        }
    }

    /// <summary>
    /// Set at the start of a transition, not at its end, so it already names the workspace while
    /// the camera is still moving.
    /// </summary>
    public Workspace CurrentWorkspace { get; private set; }
    /// <summary>
    /// Only one post at a time: WorkInShootingRangePost refuses while this is set, and
    /// LeaveShootingRangePost clears it.
    /// </summary>
    public ShootingRangePost CurrentPost { get; private set; }
    /// <summary>
    /// Only stored by WorkOnMachine and read by UserHelp.
    /// </summary>
    public MachineOperations CurrentMachine { get; private set; }
    public HelpSet DefaultHelp { get; set; }
    /// <summary>
    /// UserEscape reopens this menu type after the ESC request unless it is mainMenu.
    /// </summary>
    public MenuType currentMenuType { get; private set; }
    /// <summary>
    /// The world position of the pivot's resting offset, so it rotates and scales with the player.
    /// For example, an offset of (0, 1.6, 0) on an unrotated, unscaled player at (5, 0, 2) gives
    /// (5, 1.6, 2).
    /// </summary>
    public Vector3 GetCamPivotPos {
        get {
            return transform.position + transform.TransformVector(camPivotLocalPosBeforeTransition);
        }
    }
    #endregion

    #region Private Variables and Getter/Setters
    private List<Skill> progressSkills;
    /// <summary>
    /// transitionDelay is the length in seconds of every camera tween; pickUpDelay is the length of
    /// the item and gun pick-up tweens.
    /// </summary>
    float transitionDelay = 0.1f, pickUpDelay = 0.5f, pickUpHight = 10f;
    /// <summary>
    /// Captured once in Awake and restored by LeaveWorkspace, LeaveShootingRangePost and
    /// ResetPlayer.
    /// </summary>
    Vector3 camPivotLocalPosBeforeTransition;

    /// <summary>
    /// BLOCK_TRANSITIONS never adds the same client twice, so one UNBLOCK_TRANSITIONS from that
    /// client lifts its block. fppBlock is kept the same way by BLOCK_FPP.
    /// </summary>
    List<MonoBehaviour> transitionsBlock = new List<MonoBehaviour>(), fppBlock = new List<MonoBehaviour>();
    bool blockedTransitions { get { return transitionsBlock.Count > 0; } }
    Press keyboardPress = null;
    /// <summary>
    /// The last disassembly or customization progress seen. GunDisassembled fires only on the frame
    /// progress changes to 1, not on every later frame at 1.
    /// </summary>
    float taskProgress = 0;
    /// <summary>
    /// Returns "false" when nothing blocks, otherwise the blockers' names joined by ", " with a
    /// trailing separator, for log messages.
    /// </summary>
    public string blockedTransitionsVerbose {
        get {
            if (transitionsBlock.Count == 0)
                return "false";
            StringBuilder s = new StringBuilder();
            foreach (MonoBehaviour m in transitionsBlock)
            {
                s.Append(m.name + ", ");
            }
            return s.ToString();
        }
    }
    /// <summary>
    /// Set by the UIFeatureUpdatesEvent listener and cleared at the end of Update. While true it
    /// skips the LeftCtrl part flash, which lets the Help check run instead.
    /// </summary>
    bool uiFeatureUpdates;
    Workspace blockedToWorkspace { get; set; }
    public bool BackFromShooting { get; set; }
    /// <summary>
    /// While true, Update skips all quest-phase tracking.
    /// </summary>
    public bool IsGameLoading { get; set; }
    Workspace requestedInfoWindowFor = null;
    GameObject requestedInfoWindow;
    float timeElapsed;
    /// <summary>
    /// Random contracts of the current level are activated when fewer contracts than this are on
    /// the board; at 1, once the board is empty.
    /// </summary>
    int generateRandomQuestTreshold = 1;
    #endregion

    #region Built-in

    private void Awake()
    {
        // The first instance becomes the singleton, shares its camera, keeps Name in step with
        // Settings.LAST_PLAYER_ and initialises Steam. A duplicate disables itself and returns
        // before touching any shared state.
        if (INSTANCE == null)
        {
            INSTANCE = this;
            PLAYER_CAMERA = mainCamera;
            Settings.LAST_PLAYER_.Subscribe(Rename, true);
            SteamManager.INITIALIZE();
        }
        else { enabled = false; Debug.LogError(this + " was just instantiated but there's already Player: " + INSTANCE); return; }
        // Missing references end Awake here, before the pivot offset is recorded and before the
        // scene hook is added.
        if (mCarryHand == null || mCamPivotParent == null || PostProcessingLayer == null)
        { Debug.LogError(this + " doesn't have dependencies!"); this.enabled = false; return; }

        camPivotLocalPosBeforeTransition = mCamPivotParent.localPosition;
        // The flag set here lives only until the end of the next Update.
        ManageEvents.UIFeatureUpdatesEvent.AddListener(
            () => { uiFeatureUpdates = true; });
        // Removed again in OnDestroy, so a destroyed Player no longer receives scene loads.
        SceneManager.sceneLoaded += OnSceneLoaded;

        SetSkills();
        // Kept disabled so Update does not run until Teleport enables the component; Unity also
        // holds back Start until that first enable.
        this.enabled = false;
    }

    public void Rename(string s)
    {
        Name = s;
    }

    void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    /// <summary>
    /// Runs on the first enable rather than at scene start, because Awake disables the component.
    /// It needs Internetz.INSTANCE to exist by then.
    /// </summary>
    void Start()
    {
        Settings.V_SYNC_.Subscribe(SetVsync, true);
        Settings.FULL_SCREEN_.Subscribe(SetFullScreen, true);
        Settings.ENABLE_POST_PROCESS_.Subscribe(SetPostProcess, true);
        Internetz.INSTANCE.OnQuestFinished.AddListener(OnQuestFinished);
    }

    public void SetNameToSteam()
    {
        // Kept as the stored name when the Steam call throws; the exception is only logged.
        string steamName = "NoSteamName";

        try
        {
            steamName = SteamFriends.GetPersonaName();
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
        
        // Writes the setting that Awake subscribed Rename to, rather than setting Name directly.
        Settings.LAST_PLAYER = steamName;
    }

    /// <summary>
    /// Rebuilds Paints with one paint per pattern, whose index is its position, and then adds a
    /// yellow colour paint. With 4 patterns, indices 0 to 3 are patterns and index 4 is yellow.
    /// </summary>
    public void GenerateInitialPaints()
    {
        List<Pattern> patterns = PatternsCollection.GET_PATTERNS_AS_A_LIST();
        Debug.Log($"Generating: {patterns.Count} initial paints for a new player.");
        Paints.Clear();
        for (int i = 0; i < patterns.Count; i++) {
            Paints.Add(new PaintData(patterns[i], i, 0.5f, 0f));
        }
        AddPaintColor(Color.yellow, out PaintData dummy); //This will add an initial main color for the user to be comfortable
    }

    /// <summary>
    /// Each sprite coroutine finishes before the next starts, so the paints are processed one after
    /// another.
    /// </summary>
    public IEnumerator GeneratePaintsSprites()
    {
        for (int i = 0; i < Paints.Count; i++) {
            yield return StartCoroutine(GeneratePaintSprite(Paints[i]));
        }
    }

    /// <summary>
    /// The paint texture is set first; then the coroutine waits for the end of the frame before
    /// building the sprite from it.
    /// </summary>
    public IEnumerator GeneratePaintSprite(PaintData paint)
    {
        yield return StartCoroutine(MixPatternTexture.INSTANCE.SetPaintTexture(paint));
        yield return new WaitForEndOfFrame();
        paint.SetPaintSprite();

        // Weathering is read from the first part's material before RegenerateTexture, then written
        // to every using part and its material, so all of them end up with that first part's
        // value.
        if (paint.partsUsing.Count > 0) {
            float patternWeathering = CreateBlendMaterial.GET_WEATHERING(paint.partsUsing[0].mMesh.mRenderer.material);
            paint.RegenerateTexture();
            for (int i = 0; i < paint.partsUsing.Count; i++) {
                paint.partsUsing[i].PaintWeathering = patternWeathering;
                CreateBlendMaterial.SET_WEATHERING(paint.partsUsing[i].mMesh.mRenderer.material, patternWeathering);
            }
        }
    }

    /// <summary>
    /// Returns null and logs an error when the index is at or past the end of Paints; RemovePaint
    /// relies on the null to skip removal.
    /// </summary>
    public PaintData GetPaintPattern(int index)
    {
        if (Paints.Count > index)
            return Paints[index];
        else
            Debug.LogError($"Trying to get paint pattern with invalid index: {index}. Current count: {Paints.Count}.");
        return null;
    }

    public void AddPaintPattern(Pattern pattern, out PaintData paint)
    {
        // The index is the count before the Add, so it equals the new paint's position at the end
        // of the list.
        paint = new PaintData(pattern, Paints.Count, 0f, 0f);
        Paints.Add(paint);
        Debug.Log($"Adding new pattern based on: {pattern}");
    }

    public void AddPaintColor(Color color, out PaintData paint)
    {
        paint = new PaintData(color, Paints.Count, 0f, 0f);
        Paints.Add(paint);
        if (DEBUG)
            Debug.Log($"Adding new paint color: {color}");
    }

    /// <summary>
    /// indexToSelect stays 0 when the index is invalid or the list becomes empty; otherwise it is
    /// the clamped old index. With 4 paints, removing index 3 selects 2 and removing index 1
    /// selects 1.
    /// </summary>
    public void RemovePaint(int index, out int indexToSelect)
    {
        indexToSelect = 0;
        PaintData paintData = GetPaintPattern(index);
        if (paintData != null) {
            Debug.Log($"Removing pattern: {paintData}");
            paintData.ReleasePartsUsing();
            Paints.Remove(paintData);
            if (Paints.Count > 0)
                indexToSelect = Mathf.Clamp(index, 0, Paints.Count - 1);
        }
        // Runs even when nothing was removed and renumbers the parts of every paint to position
        // plus 10, keeping part properties in line with the shifted indices.
        for(int i=0; i<Paints.Count; i++) {
            for (int j = 0; j < Paints[i].partsUsing.Count; j++) {
                Paints[i].partsUsing[j].mInfo.SetExtraProp(ExtraProperty.PaintedPattern, i + 10);
            }
        }
    }

    /// <summary>
    /// In a playable scene the player and its camera are switched on and left as they are. In any
    /// other scene the default help is cleared, the player is reset in menu mode, and both are
    /// switched off.
    /// </summary>
    void OnSceneLoaded(Scene sc, LoadSceneMode mode)
    {
        foreach (string scene in PersistingSceneSwitcher.PLAYABLE_SCENES)
            if (scene.Equals(sc.name))
            {
                gameObject.SetActive(true);
                mainCamera.gameObject.SetActive(true);
                return;
            }
        DefaultHelp = null;
        ResetPlayer(true);
        gameObject.SetActive(false);
        mainCamera.gameObject.SetActive(false);
    }

    public void EnableFPP(bool enable)
    {
        mControllerFPP.enabled = enable;
    }

    void SetVsync(int i)
    {
        // Only a setting of 1 turns v-sync on; every other value turns it off.
        QualitySettings.vSyncCount = i == 1 ? 1 : 0;
    }

    void SetFullScreen(bool fullScreen)
    {
        if (fullScreen) Screen.fullScreenMode = FullScreenMode.ExclusiveFullScreen;
        else Screen.fullScreenMode = FullScreenMode.Windowed;
    }

    void SetPostProcess(bool enablePP)
    {
        PostProcessingLayer.enabled = enablePP;
    }

    // Update is called once per frame
    void Update()
    {
        #region Dev Switches
        // Dev switch: forces the chosen phase once there is a current quest.
        if (DEV_SetPhase != Phase.NONE && Quest.CURRENT_QUEST != null)
        {
            Quest.CURRENT_QUEST.DEV_ForcePhase(DEV_SetPhase);
            DEV_SetPhase = Phase.NONE;
        }
        #endregion

        #region User Input Actions
        // Cancel is checked first, so Escape is ignored on a frame where both are pressed.
        if (InputAxis.GET(RedefinableID.Cancel).Down) UserCancel();
        else if (InputAxis.GET(RedefinableID.ESC).Down) UserEscape();

        // The Ctrl flash and Help are exclusive: Help is read only on frames where the Ctrl branch
        // does not run, and never while the main menu is open.
        if (InputAxis.GET(RedefinableID.LeftCtrl) && !uiFeatureUpdates)
        {
            if (CurrentWorkspace is GunworkWorkspace gunwork && gunwork.CurrentlyWorkedOnGun)
                foreach (Part p in gunwork.CurrentlyWorkedOnGun.Configuration)
                {
                    if (p.IsPartActive())
                        p.Flash(0);
                }
        }
        else if (InputAxis.GET(RedefinableID.Help).Down && !MainMenu.INSTANCE.InMenu)
        {
            UserHelp();
        }
        #endregion

        #region Track Quest Events
        // Only the phases listed get tracking; TrackProcurement is called here without a callback.
        if (!IsGameLoading)
        {
            if (Quest.CURRENT_PHASE == Phase.Disassembly)
                TrackDisassembly();
            else if (Quest.CURRENT_PHASE == Phase.DumpToConfig)
                TrackDumpToConfig();
            else if (Quest.CURRENT_PHASE == Phase.RemoveModify)
                TrackRemoveModify();
            else if (Quest.CURRENT_PHASE == Phase.Procurement)
                TrackProcurement();
            else if (Quest.CURRENT_PHASE == Phase.Maintenance)
                TrackMaintenance();
            else if (Quest.CURRENT_PHASE == Phase.Assembly)
                TrackAssembly();
        }
        #endregion

        // Cleared here, so a UI feature update suppresses the Ctrl flash only until this point in
        // the next Update.
        uiFeatureUpdates = false;
        TimePlayed += Time.deltaTime;
    }

    void UserEscape()
    {
        // The oldest reservation is removed before it runs, so the action can reserve itself again
        // without being removed straight away.
        if (OnUserEscape.Count > 0)
        {
            Action post = OnUserEscape[0];
            OnUserEscape.RemoveAt(0);
            post();
            return;
        }

        // With no reservations, Escape asks for the ESC menu and reopens the current menu type
        // unless that type is the main menu.
        ManageEvents.ESCMenuRequest.Invoke();
        if (currentMenuType != MenuType.mainMenu)
            ManageEvents.OpenMenu.Invoke(currentMenuType);
    }

    void UserCancel()
    {
        // The newest reservation runs first and is removed afterwards by reference. Each press
        // consumes only one reservation, and the other handlers below are skipped.
        if (OnUserCancelPriority.Count > 0)
        {
            Action holdThisForMe = OnUserCancelPriority[0];
            holdThisForMe.Invoke();
            OnUserCancelPriority.Remove(holdThisForMe);
            return;
        }

        // Once a workspace is current, Cancel always ends here whether it accepts or refuses, so a
        // post or a carried item is never asked.
        if (CurrentWorkspace != null)
        {
            if(CurrentWorkspace.OnUserCancel()) return;
            Debug.Log($"{CurrentWorkspace} refused player cancel.");
            return;
        }

        if (CurrentPost != null)
        {
            if(CurrentPost.OnUserCancel()) return;
            Debug.Log($"{CurrentPost} refused player cancel.");
            return;
        }

        // Items that contain a Gun are never dropped by Cancel; after a drop the interaction lock
        // is cleared by passing null.
        if (CarriedItem && EnableDroppingItems && !CarriedItem.GetComponentInChildren<Gun>())
        {
            DropItem();
            ManageEvents.InteractionLockEvent.Invoke(null);
            return;
        }


    }

    void UserHelp()
    {
        // Help goes first to a tool in hand, then to the shooting mini game, then to the workspace
        // or an active machine. The default help is used when none of them applies.
        if (CyriLin.Tool.IN_HAND_TOOL && CyriLin.Tool.IN_HAND_TOOL.HelpRequest())
            return;

        if (BlendTools.Tool.IN_HAND_TOOL && BlendTools.Tool.IN_HAND_TOOL.HelpRequest())
            return;

        if (ShootingRange.IS_IN_MINI_GAME && ShootingRange.CURRENT_MINI_GAME.HelpRequest())
            return;

        if (CurrentWorkspace)
        {
            CurrentWorkspace.HelpRequest();
        }
        else if (CurrentMachine && CurrentMachine.WorkingOnMachine())
        {
            CurrentMachine.HelpRequest();
        }
        else
        {
            ManageEvents.HelpRequest.Invoke(DefaultHelp, 0, true);
        }
    }

    /// <summary>
    /// With taskProgress at 0.8 and progress 1, GunDisassembled fires once; on the next frame
    /// progress equals taskProgress, so nothing fires again.
    /// </summary>
    public void TrackDisassembly()
    {
        Gun g = Quest.CURRENT_GUN;
        if (g == null)
        {
            Debug.LogError("Disassembly phase without a gun?!");
            return;
        }

        float progress = g.DisassemblyProgress();
        if (taskProgress != progress)
        {
            taskProgress = progress;
            if (progress == 1f)
            {
                Quest.CURRENT_QUEST.GunDisassembled();
            }
        }
    }

    public void TrackRemoveModify()
    {
        Gun g = Quest.CURRENT_GUN;
        if (g == null)
        {
            Debug.LogError("Modify Receiver phase without a gun?!");
            return;
        }

        // Waits until no parts are listed for replacement, then notifies the gun's own quest on
        // every frame this holds while the phase lasts.
        if (g.NeedToReplaceParts.Count > 0)
            return;

        g.mQuest.GunReconfigured();
    }

    public void TrackDumpToConfig()
    {
        Gun g = Quest.CURRENT_GUN;
        if (g == null)
        {
            Debug.LogError("Dump To Config phase without a gun?!");
            return;
        }

        // Unlike TrackDisassembly, no previous value is kept, so GunDumpedToConfig is called on
        // every frame that progress is 1 while the phase is unchanged.
        float progress = g.ConfigurationDumpingProgress();

        if (progress == 1)
        {
            Quest.CURRENT_QUEST.GunDumpedToConfig();
        }
    }

    void TrackCustomization()
    {
        Gun g = Quest.CURRENT_GUN;
        if (g == null)
        {
            Debug.LogError("Assembly phase without a gun?!");
            return;
        }

        // Uses the same change check as TrackDisassembly and shares taskProgress with it, but
        // reads progress from the quest rather than the gun.
        float progress = g.mQuest.CustomizationProgress;
        if (taskProgress != progress)
        {
            taskProgress = progress;
            if (progress == 1f)
            {
                Quest.CURRENT_QUEST.GunFullyCustomized();
            }
        }
    }

    void TrackInspection()
    {
        Gun g = Quest.CURRENT_GUN;
        if (g == null)
        {
            Debug.LogError("Inspection phase without a gun?!");
            return;
        }

        for (int i = 0; i < g.Configuration.Count; i++)
        {
            if (g.Configuration[i].IsInNeedOfInspection)
                return;
        }
    }

    public void TrackProcurement(Action onPhaseEnded = null)
    {
        Gun g = Quest.CURRENT_GUN;
        if (g == null)
        {
            Debug.LogError("Inspection phase without a gun?!");
            return;
        }

        // At full progress the quest is notified first and onPhaseEnded runs after it; with no
        // callback given, only the quest is notified.
        float progress = g.ProcurementProgress();

        if (progress == 1)
        {
            Quest.CURRENT_QUEST.GunPartsProcured();
            onPhaseEnded?.Invoke();
        }
    }

    public void TrackMaintenance()
    {
        Gun g = Quest.CURRENT_GUN;
        if (g == null)
        {
            Debug.LogError("Inspection phase without a gun?!");
            return;
        }

        // Completion goes to the gun's mQuest rather than Quest.CURRENT_QUEST, and repeats on each
        // frame progress stays at 1.
        float progress = g.MaintenanceProgress();

        if (progress == 1)
        {
            g.mQuest.GunMaintenanceDone();
        }
    }

    public void TrackAssembly()
    {
        Gun g = Quest.CURRENT_GUN;
        if (g == null)
        {
            Debug.LogError("Assembly phase without a gun?!");
            return;
        }

        // Like the other trackers, this calls GunAssembled on every frame that progress is 1.
        float progress = g.AssemblyProgress();
        if (progress == 1)
        {
            Quest.CURRENT_QUEST.GunAssembled();
        }
    }
    #endregion

    #region Player Action Methods
    #region Pick and Carry
    public void UserInputInteract()
    {
        // Only drops; DropItem still refuses when dropping is disabled.
        if (CarriedItem != null)
            DropItem();
    }

    /// <summary>
    /// Hides the carried item instead of destroying it. No transition block is released, because
    /// the pick tween already released its block before CarriedItem was set.
    /// </summary>
    public void ConsumeItem()
    {
        if (CarriedItem == null) return;

        Debug.Log("Consuming " + CarriedItem);
        CarriedItem.transform.SetParent(null);
        CarriedItem.OnGrabbed(false);
        CarriedItem.gameObject.SetActive(false);
        CarriedItem = null;
    }

    public void DropItem()
    {
        if (CarriedItem == null) return;
        if (!EnableDroppingItems) return;

        Debug.Log("Dropping " + CarriedItem);
        CarriedItem.transform.SetParent(null);
        CarriedItem.OnGrabbed(false);
        // Tweens on the item are cancelled before the push, so no running tween keeps moving it
        // after release.
        LeanTween.cancel(CarriedItem.gameObject);
        CarriedItem.mRB.AddForce(mCamPivotParent.forward * CarryPushForce);

        // When interactions are locked at the moment of the drop, the item keeps a copy of that
        // lock list.
        if (ManageEvents.LOCK_INTERACTIONS.Count > 0)
        {
            Debug.Log($"{CarriedItem} locking interactions to: {ManageEvents.LOCK_INTERACTIONS.Count}, first: {ManageEvents.LOCK_INTERACTIONS[0]}");
            CarriedItem.LockToInteractions(ManageEvents.LOCK_INTERACTIONS);
        }          
        CarriedItem = null; 
    }

    /// <summary>
    /// To be used when the item is legitimately being taken out, used to enable optional destroy, reset item to default state and null in player.
    /// </summary>
    /// <param name="destroyItem">Should the item be destroyed?</param>
    public void ClearItem(bool destroyItem = false)
    {
        if(!CarriedItem) return;

        Item i = CarriedItem;
        i.transform.SetParent(null);
        if (destroyItem)
            Destroy(i.gameObject);
        else
            i.gameObject.SetActive(false);
        LeanTween.cancel(i.gameObject);
        CarriedItem = null;
        // Lifts any transition block the item still holds; if it holds none, the call only logs.
        UNBLOCK_TRANSITIONS(i);
    }

    /// <summary>
    /// Clears the carried item, then hides the container and detaches and hides the cloner; neither
    /// argument is checked for null.
    /// </summary>
    public void ClearItem(Container cont, Cloner cl)
    {
        ClearItem();
        cont.gameObject.SetActive(false);
        cl.transform.SetParent(null);
        cl.gameObject.SetActive(false);
    }

    /// <summary>
    /// force overrides a transition block but never an item already carried. A carried gun is not
    /// checked here, although PickItem refuses one.
    /// </summary>
    public bool CanPickItem(bool force = false)
    {
        return !CarriedItem && (!blockedTransitions || force);
    }

    public bool PickItem(Item i, bool force = false)
    {
        Debug.Log($"Picking {i}, Player can pick: {!blockedTransitions}, now carrying: {CarriedItem}");
        if (CarriedItem)
        {
            Debug.LogError($"Trying to pick while carrying {CarriedItem }!");
            return false;
        }

        if (CarriedGun)
        {
            Debug.LogError($"Trying to pick while carrying {CarriedGun}!");
            return false;
        }

        // With force set, a pick goes ahead even while other clients block transitions.
        if (blockedTransitions && !force)
        {
            Debug.Log($"PickItem blocked! Blocks {transitionsBlock.Count}, first one: {transitionsBlock[0]}");
            return false;
        }

        if (!i.Carryable)
        {
            Debug.Log("Can't pick item as it is not carryable");
            return false;
        }

        // The item blocks transitions for the pickUpDelay tween. During that time CarriedItem is
        // still null, so the block is what refuses other picks and camera moves.
        BLOCK_TRANSITIONS(i);
        i.OnGrabbed(true);
        i.transform.SetParent(mCarryHand);
        LeanTween.moveLocal(i.gameObject, Vector3.zero, pickUpDelay).setEase(EaseType).setOnComplete(() =>
        {
            UNBLOCK_TRANSITIONS(i);
            CarriedItem = i;

            // An item that carries its own interaction lock list applies it once it is in hand.
            if(i.GetLockOnInteractions(out List<IClickable> list))
            {
                ManageEvents.InteractionLockEvent.Invoke(list.ToArray());
            }
        });

        return true;
    }

    public bool PickGun(Gun g, Vector3 move)
    {
        if (CarriedItem)
        {
            Debug.LogError($"Trying to pick gun while carrying {CarriedItem}");
            return false;
        }

        if (CarriedGun)
        {
            Debug.LogError("Trying to pick gun while already carrying a gun!");
            return false;
        }

        // Unlike PickItem, there is no force option here.
        if (blockedTransitions)
        {
            Debug.Log("Trying to pick gun while transitions are blocked, refusing");
            return false;
        }

        Quaternion resetRotation = Quaternion.Euler(Vector3.zero);

        BLOCK_TRANSITIONS(g);

        // The root part's mesh is reparented under the gun, keeping its world pose, so that it
        // moves with the gun into the hand.
        g.mRootPart.mMesh.transform.SetParent(g.transform, true);
        g.transform.SetParent(mCarryHand, true);

        LeanTween.moveLocal(g.gameObject, Vector3.zero, pickUpDelay);
        LeanTween.moveLocal(g.mRootPart.mMesh.gameObject, Vector3.zero, pickUpDelay);
        // Each step lerps from the current rotation rather than the starting one, so the rotation
        // closes in faster than linearly and reaches identity when f is 1.
        LeanTween.value(g.gameObject, (float f) =>
        {
            g.transform.localRotation = Quaternion.Lerp(g.transform.localRotation.normalized, resetRotation, f);
            g.mRootPart.mMesh.transform.localRotation = Quaternion.Lerp(g.mRootPart.mMesh.transform.localRotation.normalized, resetRotation, f);
        }, 0f, 1f, pickUpDelay).setOnComplete(() =>
         {
             UNBLOCK_TRANSITIONS(g);
             // The in-hand layers and CarriedGun are set only after the tween, together with the
             // unblock.
             g.SetLayersForInHand(true);
             CarriedGun = g;
         });

        return true;
    }

    /// <summary>
    /// Detaches the gun and restores its layers without any physics push or tween cancel.
    /// </summary>
    public void DropGun()
    {
        if (!CarriedGun)
        {
            Debug.LogError("No gun to drop!");
            return;
        }         
        CarriedGun.transform.SetParent(null);
        CarriedGun.SetLayersForInHand(false);
        CarriedGun = null;
    }

    #endregion

    #region Camera Transition
    /// <summary>
    /// Does nothing unless the current workspace defines InitialFocus; the workspace zoom goes with
    /// it.
    /// </summary>
    public void FocusCurrentWorkspace(float time)
    {
        Workspace w = CurrentWorkspace;
        if (w == null) return;

        if (w.InitialFocus)
            ManageEvents.CameraFocusEvent.Invoke(w.InitialFocus, w.InitialZoom, time);
    }

    /// <summary>
    /// Clears the focus target and restores Settings.FIELD_OF_VIEW through the camera focus event.
    /// </summary>
    public void FocusRelax(float time)
    {
        ManageEvents.CameraFocusEvent.Invoke(null, Settings.FIELD_OF_VIEW, 0);
    }

    public bool WorkInWorkspace(Workspace w)
    {
        // A block refuses entry even to the workspace already current; when not blocked,
        // re-entering the current one returns true with no transition.
        if (blockedTransitions) return false;
        if (CurrentWorkspace == w) return true;

        if (DEBUG)
        {
            Debug.Log($"Player work in workspace {w.name} block: {blockedTransitions}");
        }

        // The workspace blocks transitions until TransitionFinished runs the queued unblock. It
        // also blocks first-person control, and the character controller is turned off until
        // LeaveWorkspace.
        BLOCK_TRANSITIONS(w);
        OnTransitionFinished.Add(() =>
        {
            UNBLOCK_TRANSITIONS(w);
        });

        BLOCK_FPP(w);
        w.Focus();
        mControllerFPP.mCharC.enabled = false;

        LeanTweenType ease = LeanTweenType.linear;
        if (Settings.CAMERA_EASING_ALLOWED)
            ease = EaseType;

        // With a Cinemachine camera, the switch happens by priority and TransitionFinished runs at
        // once. That runs every queued callback, including the unblock just added.
        if (w.CVCCam)
        {
            w.CVCCam.Priority = 100;
            w.CVCCam.enabled = true;
            mCamPivotParent.SetParent(null, true);
            TransitionFinished();
        }
        else if (w.SpecialCamera)
        {
            mCamPivotParent.SetParent(w.SpecialCamera.transform);
            w.SpecialCamera.Init();
            LeanTween.move(mCamPivotParent.gameObject, w.SpecialCamera.transform.position, transitionDelay).setEase(ease).setOnComplete(TransitionFinished);
        }
        else
        {
            mCamPivotParent.SetParent(null, true);
            LeanTween.move(mCamPivotParent.gameObject, w.mCameraPosRot, transitionDelay).setEase(ease).setOnComplete(TransitionFinished);
        }

        if (w.FPSControllerLocator)
        {
            mControllerFPP.transform.position = w.FPSControllerLocator.position;
        }

        // Set before the tween ends, and pins are hidden while in a workspace.
        CurrentWorkspace = w;
        ManageEvents.EnablePins.Invoke(false);
        return true;
    }

    /// <summary>
    /// Refuses while any block exists or while at a post. onEnter runs after the camera tween,
    /// together with the post's unblock.
    /// </summary>
    public bool WorkInShootingRangePost(ShootingRangePost post, Action onEnter)
    {
        if (blockedTransitions)
        {
            Debug.LogWarning("Transitions blocked, post refused enter!");
            return false;
        }

        if(CurrentPost != null)
        {
            Debug.LogWarning($"Player already at: {CurrentPost}, post refused enter!");
            return false;
        }

        if (DEBUG)
        {
            Debug.Log($"Player work in workspace {post.name} block: {blockedTransitions}");
        }

        BLOCK_TRANSITIONS(post);
        OnTransitionFinished.Add(() =>
        {
            UNBLOCK_TRANSITIONS(post);
            onEnter?.Invoke();
        });

        ManageEvents.CameraFocusEvent.Invoke(post.cameraFocus, -1, 0.1f);

        LeanTweenType ease = LeanTweenType.linear;
        if (Settings.CAMERA_EASING_ALLOWED)
            ease = EaseType;

        mCamPivotParent.SetParent(null, true); 
        LeanTween.move(mCamPivotParent.gameObject, post.cameraPosition, transitionDelay).setEase(ease).setOnComplete(TransitionFinished);

        CurrentPost = post;
        ManageEvents.EnablePins.Invoke(false);
        return true;
    }

    /// <summary>
    /// Only records the machine; UserHelp asks it for help while WorkingOnMachine is true.
    /// </summary>
    public void WorkOnMachine(MachineOperations machine)
    {
        CurrentMachine = machine;
    }

    public void ResetCameraInWorkspace()
    {
        if (CurrentWorkspace == null) return;
        LeanTweenType ease = LeanTweenType.linear;
        if (Settings.CAMERA_EASING_ALLOWED)
            ease = EaseType;

        // Rotates the pivot back to the workspace camera's rotation without changing its position
        // or adding a transition block.
        LeanTween.rotate(mCamPivotParent.gameObject, CurrentWorkspace.mCameraPosRot.rotation.eulerAngles, transitionDelay).setEase(ease);
    }

    public bool LeaveWorkspace(Workspace w, Action onComplete)
    {
        // Leaving is refused for a workspace other than the current one and while any block
        // exists.
        if (CurrentWorkspace != w) return false;

        Debug.Log("Player leave workspace from: " + w.name + " while in: " + CurrentWorkspace.name + ", is player blocked: " + blockedTransitionsVerbose);
        if (blockedTransitions) return false;

        CurrentWorkspace = null;
        ManageEvents.EnablePins.Invoke(true);
        FocusRelax(transitionDelay);
        // The workspace blocks transitions again for the way back. The controller goes to the
        // workspace locator, or to the camera's position when there is none.
        BLOCK_TRANSITIONS(w);
        if (w.FPSControllerLocator)
        {
            mControllerFPP.transform.position = w.FPSControllerLocator.position;
        }
        else
        {
            mControllerFPP.transform.position = PLAYER_CAMERA.transform.position;
        }

        // The pivot is parented back to the player, keeping its world pose, so the tween below
        // moves it in local space toward the resting offset.
        mCamPivotParent.SetParent(transform, true);
        mControllerFPP.mCharC.enabled = true;
        // onComplete is queued before the unblock, so it runs while the workspace still blocks
        // transitions; a null onComplete is skipped by TransitionFinished.
        OnTransitionFinished.Add(onComplete);
        OnTransitionFinished.Add(() =>
        {
            UNBLOCK_TRANSITIONS(w);
            FocusRelax(0);
        });

        // A Cinemachine workspace finishes at once: the queue runs, and the pivot snaps to its
        // resting offset only afterwards.
        if (w.CVCCam)
        {
            w.CVCCam.Priority = 0;
            w.CVCCam.enabled = false;
            FocusRelax(.5f);
            if (w.IsSetYRotOnLeave && mMouseLook)
            {
                mMouseLook.SetYRotation(w.SetYRotOnLeave);
            }
                TransitionFinished();
            mCamPivotParent.localPosition = camPivotLocalPosBeforeTransition;
        }
        else
        {
            LeanTweenType ease = LeanTweenType.linear;
            if (Settings.CAMERA_EASING_ALLOWED)
                ease = EaseType;

            LeanTween.moveLocal(mCamPivotParent.gameObject, camPivotLocalPosBeforeTransition, transitionDelay).setEase(ease).setOnComplete(TransitionFinished);
        }

        // First-person control is released and the quest task window is shown straight away, not
        // when the tween ends.
        UNBLOCK_FPP(w);
        ManageEvents.ShowCurrentQuestTasksWindow.Invoke(Quest.CURRENT_QUEST);

        return true;
    }

    public bool LeaveShootingRangePost(ShootingRangePost post)
    {
        if (post == null)
        {
            Debug.LogError("Player trying to leave null post!");
            return false;
        }

        if (CurrentPost != post)
        {
            Debug.LogError($"Player trying to leave: {post} while at: {CurrentPost}!");
            return false;
        }

        if (blockedTransitions) 
        {
            Debug.LogError($"Player trying to leave: {post} but transitions are blocked! {blockedTransitionsVerbose}");
            return false;
        }

        Debug.Log("Player leave shooting range post: " + post.name + ".");

        // The post is cleared and the pivot reparented at once. The post's unblock runs when the
        // tween back to the resting offset completes.
        CurrentPost = null;
        ManageEvents.EnablePins.Invoke(true);
        FocusRelax(transitionDelay);
        BLOCK_TRANSITIONS(post);
        mCamPivotParent.SetParent(transform, true);
        OnTransitionFinished.Add(() =>
        {
            UNBLOCK_TRANSITIONS(post);
        });

        LeanTweenType ease = LeanTweenType.linear;
        if (Settings.CAMERA_EASING_ALLOWED)
            ease = EaseType;

        LeanTween.moveLocal(mCamPivotParent.gameObject, camPivotLocalPosBeforeTransition, transitionDelay).setEase(ease).setOnComplete(TransitionFinished);

        return true;
    }

    /// <summary>
    /// Tweens the pivot to a world position without reparenting it; client blocks transitions until
    /// the tween completes.
    /// </summary>
    public bool CameraTransition(Vector3 target, MonoBehaviour client)
    {
        if (blockedTransitions) return false;

        BLOCK_TRANSITIONS(client);
        OnTransitionFinished.Add(() =>
        {
            UNBLOCK_TRANSITIONS(client);
        });

        LeanTweenType ease = LeanTweenType.linear;
        if (Settings.CAMERA_EASING_ALLOWED)
            ease = EaseType;
        LeanTween.move(mCamPivotParent.gameObject, target, transitionDelay).setEase(ease).setOnComplete(TransitionFinished);
        return true;
    }

    /// <summary>
    /// Prefers the workspace's InitialFocus, then its InteractionLocator, and falls back to the
    /// assembly table outside a workspace.
    /// </summary>
    public Transform GetObjectToFocusCamera()
    {
        if (CurrentWorkspace)
        {
            if (CurrentWorkspace.InitialFocus)
                return CurrentWorkspace.InitialFocus;
            if (CurrentWorkspace.InteractionLocator)
                return CurrentWorkspace.InteractionLocator;
        }

        Debug.Log("There is no sensible focus for Player at this moment! Assigning Assembly Table.");
        return AssemblyTable.INSTANCE.transform;
    }

    void TransitionFinished()
    {
        if (DEBUG)
        {
            Debug.Log("Transition finished");
        }

        // The count is taken once before the loop. With two callbacks queued where the first
        // queues a third, the two run and the third waits for the next transition. Null entries
        // are removed without running.
        for (int tE = OnTransitionFinished.Count, i = 0; i < tE; i++)
        {
            if (OnTransitionFinished[0] != null)
                OnTransitionFinished[0]();
            OnTransitionFinished.RemoveAt(0);
        }
    }
    #endregion

    #region Utils
    public bool LockCursorToCenter {
        get {
            // The cursor is locked to the centre exactly when no workspace is current.
            return !CurrentWorkspace;
        }
    }

    /// <summary>
    /// All overloads lead to the Vector3 one, and only the Y angle of the rotation is applied,
    /// through MouseLook.
    /// </summary>
    public void Teleport(Transform t, bool enablePlayer = true)
    {
        Teleport(t.position, t.rotation, enablePlayer);
    }

    public void Teleport(Vector3 position, Quaternion rotation, bool enablePlayer = true)
    {
        Teleport(position, rotation.eulerAngles, enablePlayer);
    }

    public void Teleport(Vector3 position, Vector3? rotation, bool enablePlayer = true)
    {
        Debug.Log($"Teleport to: {position}.");
        // Needs a CharacterController on this object and a PlayerFocus in the scene. Without
        // either it only logs, yet it still enables the player when asked.
        CharacterController controller = GetComponent<CharacterController>();
        PlayerFocus focus = FindObjectOfType<PlayerFocus>();

        if (controller && focus)
        {
            controller.transform.position = position;
            if (rotation.HasValue && mMouseLook) {
                mMouseLook.SetYRotation(rotation.Value.y);
            }

            // Pushes the moved transform to the physics engine, so the character controller's
            // collider is at the new place before the next physics query.
            Physics.SyncTransforms();
            focus.ResetFocus();
        }
        else
        {
            Debug.LogError($"{this} couldn't find player!");
        }

        // This enable starts Update and, on the first call, Start.
        if (enablePlayer) this.enabled = true;
    }

    public void GainSkills(params Skill[] skills)
    {
        Debug.Log("Player gains skills: " + skills.ToStringElements());
        foreach(Skill s in skills)
        {
            // A duplicate skill only logs a warning, and no SkillVariable is applied again.
            if (Skills.Contains(s))
            {
                Debug.LogWarning($"Player learned skill: {s} but knew it already!");
                continue;
            }

            Skills.Add(s);
            // For each new skill, every SkillVariable found for it sets its object's active state
            // to ToBeEnabled; FindObjectsOfType skips inactive objects.
            foreach (SkillVariable sv in FindObjectsOfType<SkillVariable>())
            {
                if (s == sv.mSkill)
                {
                    sv.mObj.SetActive(sv.ToBeEnabled);
                }
            }
        }
    }

    public bool UnlockCNC(int i)
    {
        // Requests the progress-quest mail for i and marks the control panel delivered;
        // IsCNCUnlocked is set later, when the panel is placed.
        Internetz.INSTANCE.MailRequestProgressQuest(i);
        ReplaceableControlPanel.INSTANCE.ControlPanelDelivered();
        return true;
    }

    public void RestorePlayerData(PlayerData playerData)
    {
        // The reset runs first in non-menu mode; the Money and notifications it sets are then
        // overwritten from the save.
        ResetPlayer(false);
        Money = playerData.money;
        ProgressionLevel = playerData.progressionLevel;
        ProgressionSubLevel = playerData.progressionSubLevel;
        QuestsCompleted = playerData.questsCompleted;
        Name = playerData.playerName;
        Paints.Clear();
        for (int i = 0; i < playerData.paints.Count; i++) {
            Paints.Add(new PaintData(playerData.paints[i]));
        }
        SetSkills();

        // SetConsumable creates any consumable that is missing before setting its value.
        for (int i = 0; i < playerData.consumables.Count; i++)
        {
            SetConsumable(playerData.consumables[i].ID, playerData.consumables[i].Value);
        }

        TempProgressionGunSave = playerData.tempSaveProgressionGun;

        gasTankStatus = playerData.gasTankStatus;
        woodworkingState = playerData.woodworkingState;
        selectedSpecificSubstance = playerData.selectedSpecificSubstance;

        // The lists are copied, and each letter button is replaced by its Copy(), so later changes
        // to these lists don't alter the lists in playerData.
        pcNotifications = new List<PcNotificationType>(playerData.pcNotifications);
        letters = new List<PlayerLetter>(playerData.letters);
        for (int i = 0; i < letters.Count; i++)
        {
            for (int j = 0; j < letters[i].buttons.Count; j++)
            {
                letters[i].buttons[j] = letters[i].buttons[j].Copy();
            }
        }

        // An unknown saved level logs an error and falls back to the first player level.
        if (Internetz.INSTANCE.TryGetLevel(playerData.currentLevel, out var playerLevel)){
            CurrentLevel = playerLevel;
        } else
        {
            Debug.LogError("Failed to load player level!");
            CurrentLevel = Internetz.INSTANCE.PlayerLevels[0];
        }
        TimePlayed = playerData.timePlayed;
        Mafia.SET_TO(playerData);
        auctionsWon = new List<SaveAuction>(playerData.auctionsWon);
        IsCNCUnlocked = playerData.IsCNCUnlocked;
    }
    #endregion

    #region Player Set Methods
    /// <summary>
    /// Order matters here. Interactions are unlocked and the carried item destroyed before the
    /// block lists are emptied. Queued transition callbacks are discarded, not run. The quests,
    /// offers, tools and letters of the old game are then torn down.
    /// </summary>
    public void ResetPlayer(bool inMenu = false)
    {
        Debug.Log($"Reseting Player! In menu: {inMenu}.");
        ManageEvents.InteractionLockEvent.Invoke(null); //Unlock all interactions
        ClearItem(true);
        Quest.DESTROY_ALL_QUESTS();
        // The offers live on Internetz in the Player scene, which outlives a game: a new game's starting offers replace them.
        Internetz.INSTANCE.ClearAvailableQuests();
        mControllerFPP.mCharC.enabled = true;
        mCamPivotParent.SetParent(transform, true);
        mCamPivotParent.localPosition = camPivotLocalPosBeforeTransition;
        ProgressionSubLevel = 0;
        transitionsBlock.Clear(); fppBlock.Clear(); OnTransitionFinished.Clear(); OnUserCancelPriority.Clear(); OnUserEscape.Clear();
        FocusRelax(0);
        CurrentWorkspace = null;
        if (CarriedGun)
        {
            CarriedGun.RemoveAndDestroy();
            CarriedGun = null;
        }

        if (BlendTools.Tool.IN_HAND_TOOL != null)
            BlendTools.Tool.IN_HAND_TOOL.DestroyTool();
        if (CyriLin.Tool.IN_HAND_TOOL != null)
            CyriLin.Tool.IN_HAND_TOOL.DestroyTool();

        faceShieldAnimParam.SetBool(false);
        letters = new List<PlayerLetter>();
        Quests.Mafia.RESET_PROGRESS();
        auctionsWon.Clear();

        ManageEvents.ResetCursorReservations.Invoke();

        // A reset into the menu also clears the save and goes back to the first level, but returns
        // before Money and notifications are reset.
        if (inMenu)
        {
            SaveLoadManager.INSTANCE.ResetSave();
            ProgressionLevel = 0;
            CurrentLevel = Internetz.INSTANCE.PlayerLevels[0];
            return;
        }

        Money = initialMoneyAmount;
        pcNotifications.Clear();
    }

    public void SetSkills()
    {
        Debug.LogWarning("Remove set skills!");
        
    }    

    /// <summary>
    /// Looks only on the carried item's own GameObject, not its children, and returns default when
    /// nothing is carried.
    /// </summary>
    public T GetComponentInHand<T>()
    {
        if (CarriedItem) return CarriedItem.GetComponent<T>();
        else return default(T);
    }

    /// <summary>
    /// Never returns a missing entry: an unknown ID gets a consumable with value 0, and a log line,
    /// on first access.
    /// </summary>
    public Consumable GetConsumable(Consumable.ConsumeID id)
    {
        if (!consumables.ContainsKey(id))
        {
            Debug.Log($"No consumable set up for {id}!");
            consumables.Add(id, new Consumable(id, 0f));
        }
        return consumables[id];
    }

    public ICollection<Consumable> GetAllConsumables()
    {
        // Returns the dictionary's live values collection, so it reflects later additions.
        return consumables.Values;
    }

    public void SetConsumable(Consumable.ConsumeID id, float f)
    {
        GetConsumable(id).Value = f;
    }

    public void BuyGasTank(int price)
    {
        // Deducts the price with no balance check and marks the tank as in delivery.
        Money -= price;
        gasTankStatus = GasTankStatus.InDelivery;
    }
    public void PlayerSetGasTankInPlace()
    {
        gasTankStatus = GasTankStatus.InPlace;
        // The drop still depends on EnableDroppingItems; the status changes either way.
        DropItem();
    }

    public void PlayerSetControlPanelInPlace()
    {
        IsCNCUnlocked = true;
        DropItem();
        
    }
    #endregion

    #region Developers Tools
    public void DEV_SkipCurrentQuestToProcurement()
    {
        if (Quest.CURRENT_QUEST != null)
        {
            Quest.CURRENT_QUEST.DEV_ForcePhase(Phase.Procurement);
        }
    }

    public void DEV_ForceQuestPhase(Phase p)
    {
        if (Quest.CURRENT_QUEST != null)
        {
            Quest.CURRENT_QUEST.DEV_ForcePhase(p);
        }
    }

    public void DEV_SkipInspection()
    {
        // Marks every part in the scene that still needs inspection and raises the inspected event
        // for each one.
        foreach (Part p in FindObjectsOfType<Part>()) 
        {
            if(p.IsInNeedOfInspection)
            {
                p.SetInspected();
                ManageEvents.PartInspectedEvent.Invoke(p);
            }
        }
    }
    #endregion

    #region UI Methods
    public void SetEscMenuType(MenuType type)
    {
        currentMenuType = type;
    }
    #endregion

    #region Tools
    public void SetNotification(PcNotificationType type)
    {
        if (!pcNotifications.Contains(type))
        {
            Debug.Log($"Seting notification for: {type}.");
            pcNotifications.Add(type);
            ManageEvents.UpdatePcNotifications.Invoke();
        }
    }

    public void ResetNotification(PcNotificationType type)
    {
        if (pcNotifications.Contains(type))
        {
            Debug.Log($"Reseting notification for: {type}.");
            pcNotifications.Remove(type);
            ManageEvents.UpdatePcNotifications.Invoke();
        }
    }

    /// <summary>
    /// Sends the progression mails first if the contract count was reached. Contracts are then
    /// topped up when offers plus active quests fall below the threshold; with the threshold at 1,
    /// only when both are zero.
    /// </summary>
    public void WorkshopLoaded()
    {
        TryAllowProgressLevel();
        if (Internetz.INSTANCE.AvailableQuests.Count + Quest.ACTIVE_QUESTS.Count < generateRandomQuestTreshold)
        {
            ActivateRandomContractsFromLevel();
        }
    }

    private void OnQuestFinished(Quest q)
    {
        QuestsCompleted++;
        // A quest with a QuestID counts as a progression quest: it raises the level and resets the
        // sub-level; a Normal quest is a random contract and raises the sub-level only.
        if(q.mQuestID != QuestID.Normal)
        {
            ProgressionLevel++;
            ProgressionSubLevel = 0;
            // Looks up the level one step on from CurrentLevel. On failure CurrentLevel stays the
            // same, but ProgressionLevel has already been raised.
            if (Internetz.INSTANCE.TryGetLevel(CurrentLevel, 1, out Quests.Level l))
            {
                CurrentLevel = l;
                Debug.Log($"<b>Player progressed to level: {l}!</b>");
                LogOutputHandler.TRY_SEND_PROG_LEVEL(l.ID);
            }
            else
            {
                Debug.LogError($"No progress level available after: {CurrentLevel}!");
            }

            ActivateRandomContractsFromLevel();
        }
        else
        {
            ProgressionSubLevel++;
            TryAllowProgressLevel();
        }

        // Runs after either branch, so it sees the new level and the sub-level that was reset or
        // raised.
        CurrentLevel.TryInvokeOnSubLevel(ProgressionSubLevel);

        Internetz.INSTANCE.DecreaseQuestsLifetime();

        // Only the offers on the board are counted here, not active quests, unlike WorkshopLoaded.
        if (Internetz.INSTANCE.AvailableQuests.Count < generateRandomQuestTreshold)
        {
            ActivateRandomContractsFromLevel();
        }
    }

    public void UpdateProgressionLetterNotification()
    {
        if (CurrentLevel == null) return;
        if(CurrentLevel.ProgressionQuestPrefab == null) return;
        // Only a progression quest that isn't active raises the mail notification and marks as
        // unread the letters matching the level's progression mail.
        if(CurrentLevel.ProgressionQuestPrefab.mQuestID != QuestID.Normal && !Quest.IsProgressionQuestActive(CurrentLevel.ProgressionQuestPrefab.mQuestID))
        {
            SetNotification(PcNotificationType.mail);
            for(int i=0; i<letters.Count; i++)
            {
                letters[i].UnreadIfMail(CurrentLevel.ProgressionMail);
            }
        }
    }

    public void OnQuestCancelled(Quest q)
    {
        // Offers are topped up before the cancellation is sent to the log output.
        if (Internetz.INSTANCE.AvailableQuests.Count < generateRandomQuestTreshold)
        {
            ActivateRandomContractsFromLevel();
        }

        LogOutputHandler.TRY_SEND_QUEST_CANCELLED(q);
    }

    private bool TryAllowProgressLevel()
    {
        // Needs an exact match. With RequiredContracts 3, the mails are sent when the sub-level is
        // exactly 3, but not at 2 or 4. A repeat call at 3 runs into ReceiveLetter's duplicate
        // check, which only logs errors.
        if (CurrentLevel.RequiredContracts == ProgressionSubLevel)
        {
            Debug.Log($"<b>Progression quest now allowed for level: {CurrentLevel}. Mails count: {CurrentLevel.ProgressionMail.Count}.</b>");
            foreach (Mail m in CurrentLevel.ProgressionMail)
            {
                ReceiveLetter(new PlayerLetter(m));
            }
            return true;
        }
        return false;        
    }

    private void ActivateRandomContractsFromLevel()
    {
        if (CurrentLevel.EnabledRandomContracts)
        {
            // Every quest returned is generated from its prefab, even when fewer than
            // RandomContractsPerBatch come back.
            List<Quest> availableRandomQuests = CurrentLevel.GetQuests(RandomContractsPerBatch);
            if (availableRandomQuests.Count != RandomContractsPerBatch)
            {
                Debug.LogError($"Problem generating random contracts, only {availableRandomQuests.Count} were generated on level: {CurrentLevel}!");
            }
            foreach (Quest prefab in availableRandomQuests)
            {
                Internetz.INSTANCE.GenerateQuestFromPrefab(prefab.gameObject, false);
            }
            Debug.Log($"<b>Generated: {availableRandomQuests.Count} new random contracts.</b>");
        }
        else
        {
            Debug.Log($"Not generating random contracts for level: {CurrentLevel}.");
        }
    }

    public void ReceiveLetter(PlayerLetter l)
    {
        // A null letter or one already present (the same title and text) is rejected; new letters
        // go to the front so the newest is shown first.
        if (l != null && !letters.Exists(o => o.letterTitleKey == l.letterTitleKey && o.letterMessageKey == l.letterMessageKey))
        {
            letters.Insert(0, l);
            SetNotification(PcNotificationType.mail);
            Debug.Log($"Player received letter: {l.letterTitleKey}.");
        }
        else
        {
            Debug.LogError($"Failure to receive letter: {l}!");
        }
    }

    public void DeleteLetter(PlayerLetter l)
    {
        // Matches by reference and leaves the mail notification unchanged.
        if (l != null && letters.Contains(l))
        {
            letters.Remove(l);
            Debug.Log($"Player deleted letter: {l.letterTitleKey}.");
        }
        else
        {
            Debug.LogError($"Failure to delete letter: {l}!");
        }
    }
    #endregion
    #endregion

    #region Static
    public static bool IS_PROLOGUE = true;
    public static bool IS_PLAYTEST = false;
    /// <summary>
    /// Goes through INSTANCE. A client that already blocks is ignored, so repeated blocks by one
    /// client count once.
    /// </summary>
    public static void BLOCK_TRANSITIONS(MonoBehaviour blockedBy)
    {
        Debug.Log($"<b>Blocking player transition</b> by: {blockedBy.name}");
        if (INSTANCE.transitionsBlock.Contains(blockedBy))
        {
            Debug.Log($"{blockedBy} tries to block transitions, but they are already blocked!");
            return;
        }
        INSTANCE.transitionsBlock.Add(blockedBy);
    }

    public static void UNBLOCK_TRANSITIONS(MonoBehaviour blockedBy)
    {
        Debug.Log($"<b>Unblocking</b> player transition by: {blockedBy.name}");
        // A client that holds no block only gets logged.
        if (INSTANCE.transitionsBlock.Contains(blockedBy))
            INSTANCE.transitionsBlock.Remove(blockedBy);
    }

    /// <summary>
    /// Lifts every block at once, whoever placed it.
    /// </summary>
    public static void UNBLOCK_TRANSITIONS()
    {
        Debug.Log("<b>Unblocking</b> player transition from all sources");
        INSTANCE.transitionsBlock.Clear();
    }

    public static bool TRANSITIONS_BLOCKED { get { return INSTANCE.blockedTransitions; } }

    /// <summary>
    /// Only stores the workspace on the singleton.
    /// </summary>
    public static void BLOCK_TO_WORKSPACE(Workspace w)
    {
        Debug.Log($"Player limited to a workspace: {w}");
        INSTANCE.blockedToWorkspace = w;
    }

    public static void RESERVE_ESCAPE(Action a)
    {
        // Appended, so the earliest reservation answers the next Escape.
        INSTANCE.OnUserEscape.Add(a);
    }

    public static void REMOVE_RESERVATION_FOR_ESCAPE(Action a)
    {
        // Remove takes out only the first occurrence of an action reserved more than once.
        if (INSTANCE.OnUserEscape.Contains(a))
        {
            INSTANCE.OnUserEscape.Remove(a);
        }
    }

    public static void RESERVE_CANCEL(Action a)
    {
        // Inserted at the front: if A then B are reserved, the next Cancel runs B.
        INSTANCE.OnUserCancelPriority.Insert(0, a);
    }

    public static void REMOVE_RESERVATION_FOR_CANCEL(Action a)
    {
        // Loops until every copy is gone, unlike the escape version.
        while (INSTANCE.OnUserCancelPriority.Contains(a))
        {
            INSTANCE.OnUserCancelPriority.Remove(a);
        }
    }

    /// <summary>
    /// Blcoks the First Person Player controller, resulting in user input being ignored for it.
    /// </summary>
    /// <param name="blockedBy"></param>
    public static void BLOCK_FPP(MonoBehaviour blockedBy)
    {
        // Kept as a set, so a single UNBLOCK_FPP from a client releases every block it placed.
        if (!INSTANCE.fppBlock.Contains(blockedBy))
        {
            INSTANCE.fppBlock.Add(blockedBy);
        }
    }

    /// <summary>
    /// Removes a block from the First Person Player controller.
    /// If all sources that blocked it have requsted an unblock, FPP will work again. If not, the FPP controller will not be released.
    /// </summary>
    /// <param name="blockedBy"></param>
    public static void UNBLOCK_FPP(MonoBehaviour blockedBy)
    {
        if (INSTANCE.fppBlock.Contains(blockedBy))
        {
            INSTANCE.fppBlock.Remove(blockedBy);           
        }
        // Only logs the clients still blocking; the list is emptied only by their own unblocks or
        // by ResetPlayer.
        if (INSTANCE.fppBlock.Count > 0)
        {
            Debug.Log($"Player fpp unblocked by: {blockedBy} but it's still blocked by: {INSTANCE.fppBlock.ToStringElements()}");
        }

    }

    /// <summary>
    /// True when no client holds an FPP block. WorkInWorkspace adds the workspace and
    /// LeaveWorkspace removes it.
    /// </summary>
    public static bool FPP_CONTROL_ENABLED { get { return INSTANCE.fppBlock.Count == 0; } }

    public static Workspace CURRENT_WORKSPACE { get { return INSTANCE.CurrentWorkspace; } }

    public static ShootingRangePost CURRENT_POST { get { return INSTANCE.CurrentPost; } }

    public static bool ALLOW_CAMERA_PAN {
        get {
            // Panning is off outside workspaces and otherwise follows the workspace's AllowPan.
            if (CURRENT_WORKSPACE == null)
                return false;
            return CURRENT_WORKSPACE.AllowPan;
        }
    }

    public static void PUT_FACESHIELD(bool putOn)
    {
        // Sets the face-shield animator flag; ResetPlayer turns it off.
        INSTANCE.faceShieldAnimParam.SetBool(putOn);
    }

    #endregion
}
