/*
 * Holds a single registered component that owns two lists of clickables, and a large set of static
 * UnityEvent fields that let components publish and subscribe without references to each other.
 * Replacing either list through its static property fires UpdatePins with the new list. Each scene
 * load empties both lists in place, fires UpdatePins with null and clears GameObjPool.POOLS. The
 * static properties go through INSTANCE, so they throw a NullReferenceException before any
 * instance has run Awake and after the registered one is destroyed. The event fields are static
 * initializers, so they exist without any instance, and scene loads leave their listeners in
 * place.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Workspaces;
using Shooting;
using UserInterface;

/// <summary>
/// The component is needed only for the list properties and the scene-load reset. Every static
/// event can be used whether or not one is present in the scene.
/// </summary>
public class ManageEvents : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to run Awake, and reset to null only by that same instance's
    /// OnDestroy. Later instances never replace it, even once it is cleared.
    /// </summary>
    private static ManageEvents INSTANCE;
    /// <summary>
    /// Public instance field that also backs LOCK_INTERACTIONS. Writing to the field directly, or
    /// adding items to the list, does not fire UpdatePins; only the static setter does.
    /// </summary>
    public List<IClickable> LockInteractions = new List<IClickable>();
    /// <summary>
    /// Backs POINTS_OF_INTERESTS. It starts empty rather than null, so the getter returns a usable
    /// list until a setter stores something else.
    /// </summary>
    private List<IClickable> pointsOfInterests = new List<IClickable>();

    /// <summary>
    /// Static gateway to the registered instance's lock list. Callers that keep the returned
    /// reference see later in-place Clear calls from OnSceneLoaded, but not later replacements
    /// through the setter.
    /// </summary>
    public static List<IClickable> LOCK_INTERACTIONS
    {
        get => INSTANCE.LockInteractions;
        // The field is assigned before the event fires, so a listener that reads LOCK_INTERACTIONS
        // during the callback already gets the new list.
        set
        {
            INSTANCE.LockInteractions = value;
            // Fires even when the new value is null or the same list as before. Listeners
            // therefore get null here as well as from OnSceneLoaded.
            UpdatePins.Invoke(value);
        }
    }
    /// <summary>
    /// Same pattern as LOCK_INTERACTIONS, and it uses the same UpdatePins event. A listener cannot
    /// tell from the argument alone which of the two lists changed.
    /// </summary>
    public static List<IClickable> POINTS_OF_INTERESTS
    {
        get => INSTANCE.pointsOfInterests;
        set
        {
            INSTANCE.pointsOfInterests = value;
            // Both setters report through this single event, so a pin listener that tracks both
            // lists must combine them itself.
            UpdatePins.Invoke(value);
        }
    }

    /// <summary>
    /// The first instance claims INSTANCE and clears its lists on each scene load; a duplicate is
    /// disabled.
    /// </summary>
    private void Awake()
    {
        // Only the first instance subscribes to sceneLoaded, so the reset runs once per load
        // however many copies exist.
        if (INSTANCE == null)
        {
            INSTANCE = this;
            SceneManager.sceneLoaded += OnSceneLoaded;
        }
        else
        {
            // The duplicate stays on its GameObject but is disabled. It never subscribes, and its
            // own LockInteractions list is not reachable through the static properties.
            enabled = false;
        }
    }

    /// <summary>
    /// Runs for duplicates as well as for the registered instance.
    /// </summary>
    private void OnDestroy()
    {
        // The check keeps a destroyed duplicate from clearing the reference held by the live
        // instance.
        if (INSTANCE == this)
        {
            INSTANCE = null;
        }
        // Unconditional removal is harmless for a duplicate, because removing a handler that was
        // never added leaves the delegate unchanged.
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    /// <summary>
    /// Both scene parameters are ignored. The same reset runs for single and additive loads.
    /// </summary>
    private void OnSceneLoaded(Scene s, LoadSceneMode m)
    {
        // The lists are cleared in place rather than replaced. Any reference obtained earlier from
        // the getters is emptied too, and no UpdatePins call comes from the clearing itself.
        LockInteractions.Clear();
        pointsOfInterests.Clear();
        // Sent after both lists are empty, with null instead of a list. Pin listeners must accept
        // a null argument as the reset signal.
        UpdatePins.Invoke(null);
        // Runs on every scene load, after the pin reset. Pool entries collected before the load
        // are dropped from GameObjPool.POOLS.
        GameObjPool.POOLS.Clear();
    }

    /// <summary>
    /// Each nested class fixes a concrete argument list for a UnityEvent, so a field typed with it
    /// can be serialized by Unity. The static fields below are not serialized and use these classes
    /// only as shorter typed event names.
    /// </summary>
    [System.Serializable]
    public class StringEvent : UnityEvent<string>
    {

    }
    [System.Serializable]
    public class KeyCodeEvent : UnityEvent<KeyCode>
    {

    }
    [System.Serializable]
    public class FocusEvent : UnityEvent<Transform, float, float>
    {

    }

    [System.Serializable]
    public class PartEvent : UnityEvent<Part>
    {

    }

    [System.Serializable]
    public class IOPEvent : UnityEvent<InfoOnPart>
    {

    }

    /// <summary>
    /// Carries three arguments per invoke. Listeners added through AddListener must take exactly
    /// IClickable, string and LocalizeConfig in that order.
    /// </summary>
    [System.Serializable]
    public class ClickableStringEvent : UnityEvent<IClickable, string, LocalizeConfig>
    {

    }

    [System.Serializable]
    public class ItemEvent : UnityEvent<Item>
    {

    }
    [System.Serializable]
    public class PressEvent : UnityEvent<Press>
    {

    }


    [System.Serializable]
    public class GunAndPartEvent : UnityEvent<Gun, Part>
    {

    }

    [System.Serializable]
    public class GunEvent : UnityEvent<Gun>
    {

    }

    [System.Serializable]
    public class ClickableEvent : UnityEvent<IClickable>
    {

    }
    [System.Serializable]
    public class ClickableArrayEvent : UnityEvent<IClickable[]>
    {

    }

    [System.Serializable]
    public class PhaseEvent : UnityEvent<Phase>
    {

    }

    [System.Serializable]
    public class QuestEvent : UnityEvent<Quest>
    {

    }

    [System.Serializable]
    public class SaleEvent : UnityEvent<AuctionItem>
    {

    }

    [System.Serializable]
    public class FloatEvent : UnityEvent<float>
    {

    }
    [System.Serializable]
    public class IntEvent : UnityEvent<int>
    {

    }
    [System.Serializable]
    public class FloatStringEvent : UnityEvent<float, string>
    {

    }
    /// <summary>
    /// The third argument is a delegate, not a value. The listener can call it as often as it needs
    /// to get a fresh bool from the publisher.
    /// </summary>
    [System.Serializable]
    public class FloatStringFuncEvent : UnityEvent<float, string, System.Func<bool>>
    {

    }

    [System.Serializable]
    public class BoolEvent : UnityEvent<bool>
    {

    }

    [System.Serializable]
    public class WorkspaceInteractiveEvent : UnityEvent<Interactive>
    {

    }

    /// <summary>
    /// The 2 is part of the type name. ReseveCursor2 and DeleteCursorReservation both use this
    /// type.
    /// </summary>
    [System.Serializable]
    public class ReserveCursorEvent2 : UnityEvent<CursorReservation>
    {

    }
    [System.Serializable]
    public class CustomFeatureBoolEvent : UnityEvent<CustomFeature, bool>
    {

    }
    [System.Serializable]
    public class PortEvent : UnityEvent<Port>
    {

    }
    [System.Serializable]
    public class Vector3Event : UnityEvent<Vector3>
    {

    }
    [System.Serializable]
    public class OpTestEvent : UnityEvent<TestStatus>
    {

    }

    [System.Serializable]
    public class PartAttTmplEvent : UnityEvent<Part, AtTemplate>
    {

    }

    [System.Serializable]
    public class SwitchObjsEvent : UnityEvent<SwitchBetweenObjects, Switchable>
    {

    }

    [System.Serializable]
    public class AttachmentEvent: UnityEvent<Attachment>
    {

    }

    /// <summary>
    /// Passes a callback together with a string. Which code runs the Action, and when, is left to
    /// the listener.
    /// </summary>
    [System.Serializable]
    public class ActionStringEvent : UnityEvent<System.Action, string>
    {

    }

    //Common events
    //Menus
    public static UnityEvent ESCMenuRequest = new UnityEvent();
    /// <summary>
    /// The two UnityAction arguments reach the listener as they are; this class neither invokes nor
    /// stores them. Callers may pass null, and any null check is up to the listener.
    /// </summary>
    public static UnityEvent<LocalizeConfig, UnityAction, UnityAction> ShowConfirmWindowEvent = new UnityEvent<LocalizeConfig, UnityAction, UnityAction>();
    public static UnityEvent<LocalizeConfig, UnityAction> ShowInformationWindowEvent = new UnityEvent<LocalizeConfig, UnityAction>();
    public static UnityEvent<LocalizeConfig, UnityAction, UnityAction> ShowMenuConfirmWindow = new UnityEvent<LocalizeConfig, UnityAction, UnityAction>();
    public static UnityEvent<LocalizeConfig, UnityAction> ShowMenuInformationWindow = new UnityEvent<LocalizeConfig, UnityAction>();
    public static UnityEvent<LocalizeConfig, UnityAction, UnityAction> ShowPCConfirmWindow = new UnityEvent<LocalizeConfig, UnityAction, UnityAction>();
    public static UnityEvent<LocalizeConfig, UnityAction> ShowPCInformationWindow = new UnityEvent<LocalizeConfig, UnityAction>();

    /// <summary>
    /// Parameterless events like this carry no data. Listeners must read whatever state they need
    /// from elsewhere when the event fires.
    /// </summary>
    public static UnityEvent SetCursorActive = new UnityEvent();
    public static UnityEvent UIFeatureUpdatesEvent = new UnityEvent();
    public static UnityEvent ManipulatingAnObjectEvent = new UnityEvent();


    //Player events
    public static FocusEvent CameraFocusEvent = new FocusEvent();
    /// <summary>
    /// SetMinFov and SetMaxFov are separate events, so a listener wanting both bounds must handle
    /// two invocations.
    /// </summary>
    public static FloatEvent SetMinFov = new FloatEvent();
    public static FloatEvent SetMaxFov = new FloatEvent();

    //Assembly events
    public static PartEvent PartGrabbedEvent = new PartEvent();
    /// <summary>
    /// Reuses PartEvent. Many fields share that type, so subscribing to the wrong field compiles
    /// but receives unrelated Part notifications.
    /// </summary>
    public static PartEvent MinorElementActiveEvent = new PartEvent();
    public static PartAttTmplEvent PartPicksAttachments = new PartAttTmplEvent();
    public static GunEvent GunPicksAttachments = new GunEvent();

    public static UnityEvent GrabEvent = new UnityEvent();



    //Shooting events
    public static UnityEvent<FoldableTarget> FoldableTargetHitEvent = new UnityEvent<FoldableTarget>();
    /// <summary>
    /// Each target kind has its own typed event. A listener interested in every hit must subscribe
    /// to all four.
    /// </summary>
    public static UnityEvent<GameTarget> GameTargetHitEvent = new UnityEvent<GameTarget>();
    public static UnityEvent<KillhouseTarget> KillhouseHitEvent = new UnityEvent<KillhouseTarget>();
    public static UnityEvent<IndoorShootingTarget> IndoorHitEvent = new UnityEvent<IndoorShootingTarget>();
    
    //UI events
    public static FloatEvent KeyboardKeyPressedEvent = new FloatEvent();
    /// <summary>
    /// InteractionLockEvent passes an array, while AddInteractionLockEvent and
    /// InteractionUnlockEvent pass one clickable. None of them updates LockInteractions or fires
    /// UpdatePins by itself.
    /// </summary>
    public static ClickableArrayEvent InteractionLockEvent = new ClickableArrayEvent();
    public static ClickableEvent AddInteractionLockEvent = new ClickableEvent();
    public static ClickableEvent InteractionUnlockEvent = new ClickableEvent();

    //Workspace events
    public static OpTestEvent OperationTestedEvent = new OpTestEvent();
    /// <summary>
    /// Five part events in a row share one signature. Only the field name distinguishes which
    /// workspace action happened.
    /// </summary>
    public static PartEvent PartInspectedEvent = new PartEvent();
    public static PartEvent PartDissassembledEvent = new PartEvent();
    public static PartEvent PartProcuredEvent = new PartEvent();
    public static PartEvent PartAssembledEvent = new PartEvent();
    public static PartEvent PartOiledEvent = new PartEvent();
    public static IOPEvent RequestPartInfoWindowEvent = new IOPEvent();
    public static PhaseEvent AssemblyPhaseEvent = new PhaseEvent();
    public static FloatEvent FadeToBlackEvent = new FloatEvent();

    public static UnityEvent DoFRequestEvent = new UnityEvent();
    public static UnityEvent<bool> MenuCameraDoFRequest = new UnityEvent<bool>();


    /// <summary>
    /// Both the float and the string go to the listener unchanged; this class attaches no units or
    /// range to them.
    /// </summary>
    public static FloatStringFuncEvent ShowProgressBar = new FloatStringFuncEvent();
    public static UnityEvent<float, string> ShowProgressIcon = new UnityEvent<float, string>();
    public static UnityEvent ResetCursorProgress = new UnityEvent();
    public static UnityEvent<CursorReservation, string> ReserveToolIconCursor = new UnityEvent<CursorReservation, string>();
    /// <summary>
    /// The field name is spelled as it stands here, and publishers and subscribers must use that
    /// spelling.
    /// </summary>
    public static ReserveCursorEvent2 ReseveCursor2 = new ReserveCursorEvent2();
    public static ReserveCursorEvent2 DeleteCursorReservation = new ReserveCursorEvent2();
    public static UnityEvent ResetCursorReservations = new UnityEvent();

    //Player events
    public static QuestEvent QuestChangedEvent = new QuestEvent();
    /// <summary>
    /// Quest, port and purchase events are static, so their listeners stay registered across scene
    /// loads until they remove themselves.
    /// </summary>
    public static PortEvent PortAttachmentChangedEvent = new PortEvent();
    /// <summary>
    /// Passes a List reference rather than a copy made here. A listener that changes it also
    /// changes the publisher's list.
    /// </summary>
    public static UnityEvent<Vector3, List<IClickable>> CursorGrabPanEvent = new UnityEvent<Vector3, List<IClickable>>();
    public static QuestEvent RequestQuestInfoWindow = new QuestEvent();
    public static SwitchObjsEvent RequestSwitchWindow = new SwitchObjsEvent();
    public static UnityEvent<List<Template>> PartsBoughtEvent = new UnityEvent<List<Template>>();
    public static AttachmentEvent AttachmentBought = new AttachmentEvent();
    public static AttachmentEvent RequestAttachmentInfo = new AttachmentEvent();
    public static StringEvent ChangePartInfoWindowNameEvent = new StringEvent();
    public static BoolEvent GunManagerInitializedEvent = new BoolEvent();
    public static GunEvent CaseShippedEvent = new GunEvent();
    public static GunEvent QuestAcceptedEvent = new GunEvent();

    /// <summary>
    /// Each invoke hands the listener a callback. The publisher gets nothing back unless a listener
    /// calls that Action.
    /// </summary>
    public static UnityEvent<System.Action> ShowPartsSummary = new UnityEvent<System.Action>();
    public static UnityEvent<System.Action> ShowSellParts = new UnityEvent<System.Action>();

    public static QuestEvent OnUserLeftTable = new QuestEvent();

    public static UnityEvent<Workspace> ShowTableDescription = new UnityEvent<Workspace>();
    public static UnityEvent<MachineOperations> ShowMachineDescription = new UnityEvent<MachineOperations>();
    public static UnityEvent<ShootingRangePost> ShowShootingRangePostDescription = new UnityEvent<ShootingRangePost>();
    public static UnityEvent<DescriptionWindow> ShowWindowDescription = new UnityEvent<DescriptionWindow>();

    public static PartEvent PartActionFinished = new PartEvent();

    public static UnityEvent<Part,bool> ShowPartDetails = new UnityEvent<Part,bool>();
    public static UnityEvent HidePartDetails = new UnityEvent();
    public static UnityEvent<SelectionData> ShowPartsSelection = new UnityEvent<SelectionData>();
    /// <summary>
    /// With no listener attached, Invoke does nothing. The Action is then never called, and a
    /// publisher waiting on it does not continue.
    /// </summary>
    public static UnityEvent<System.Action,string,bool> ShowQuestNotification = new UnityEvent<System.Action,string,bool>();
    /// <summary>
    /// The third argument is a callback that takes InfoOnPart and Part. The listener supplies those
    /// values when it calls it.
    /// </summary>
    public static UnityEvent<AvailableParts,Part,System.Action<InfoOnPart,Part>> ShowPartReplaceWindow = new UnityEvent<AvailableParts,Part,System.Action<InfoOnPart,Part>>();
    public static UnityEvent ShowGunConfigurationManager = new UnityEvent();
    public static UnityEvent<Attachment,bool> ShowAttachmentWindow = new UnityEvent<Attachment, bool>();
    public static UnityEvent ShowPainting = new UnityEvent();
    public static UnityEvent<Quest,System.Action> ShowQuestEndWindow = new UnityEvent<Quest,System.Action>();

    /// <summary>
    /// Separate from AttachmentBought and RequestAttachmentInfo, although all three share
    /// AttachmentEvent.
    /// </summary>
    public static AttachmentEvent OnAttachmentMounted = new AttachmentEvent();

    public static QuestEvent QuestRestored = new QuestEvent();
    public static UnityEvent GameReadyEvent = new UnityEvent();

    public static UnityEvent<NavigationRequest> RequestNavigation = new UnityEvent<NavigationRequest>();

    public static IntEvent OnChangeDistanceRange = new IntEvent();
    public static IntEvent OnChangeAmmoAmount = new IntEvent();
    public static UnityEvent<FireMode> OnChangeFireMode = new UnityEvent<FireMode>();

    public static UnityEvent<int, TaskDisplayData> OverrideQuestTaskListItem = new UnityEvent<int, TaskDisplayData>();

    public static UnityEvent<string, string, System.Action> ShowInfoWindow = new UnityEvent<string, string, System.Action>();
    //Shooting Range events
    public static UnityEvent<Gun,float> HitEvent = new UnityEvent<Gun,float>();
    /// <summary>
    /// Takes two bools whose meaning is set only by publisher and listener. Their order must match
    /// on both sides.
    /// </summary>
    public static UnityEvent<bool, bool> EnableSportShootingTarget = new UnityEvent<bool, bool>();
    public static UnityEvent StopStopwatch = new UnityEvent();
    public static UnityEvent StartStopwatch = new UnityEvent();
    public static IntEvent FinishQuestTask = new IntEvent();
    public static UnityEvent<TaskDisplayData,System.Action> CrossOutTask = new UnityEvent<TaskDisplayData, System.Action>();
    public static UnityEvent ResetShootingTarget = new UnityEvent();
    public static UnityEvent FinishTrapSkeetTutorial = new UnityEvent();
    public static UnityEvent<float, System.Action> StartSkeetTimer = new UnityEvent<float, System.Action>();
    public static BoolEvent PauseTimer = new BoolEvent();
    public static UnityEvent<SkeetScores> ShowSkeetResult = new UnityEvent<SkeetScores>();
    public static UnityEvent<int, int> UpdateSkeetInfo = new UnityEvent<int,int>();
    public static IntEvent UpdateSkeetPosition = new IntEvent();
    public static IntEvent UpdateSkeetHits = new IntEvent();
    public static UnityEvent DisableSkeetInfo = new UnityEvent();

    /// <summary>
    /// The Func&lt;bool&gt; is handed over unevaluated, so the listener can call it repeatedly.
    /// </summary>
    public static UnityEvent<LocalizeConfig, System.Func<bool>> ShowHint = new UnityEvent<LocalizeConfig, System.Func<bool>>();

    public static UnityEvent<MenuType> OpenMenu = new UnityEvent<MenuType>();
    public static UnityEvent<bool, bool> EnableUiVisibility = new UnityEvent<bool, bool>();

    /// <summary>
    /// Fired by both list setters and by OnSceneLoaded, with null in the scene-load case. AddPin
    /// and EnablePins are separate events, and firing them does not change either list.
    /// </summary>
    public static UnityEvent<List<IClickable>> UpdatePins = new UnityEvent<List<IClickable>>();
    public static UnityEvent<IClickable> AddPin = new UnityEvent<IClickable>();
    public static BoolEvent EnablePins = new BoolEvent();
    public static UnityEvent<IPointOfInterest[]> PointsOfInterestLockEvent = new UnityEvent<IPointOfInterest[]>();
    public static UnityEvent<HelpSet, int, bool> HelpRequest = new UnityEvent<HelpSet, int, bool>();
    public static UnityEvent<NotificationData> ShowNotification = new UnityEvent<NotificationData>();
    public static UnityEvent<NotificationData> DisableNotification = new UnityEvent<NotificationData>();
    /// <summary>
    /// Declared with a type that is not defined here, unlike the neighbouring fields.
    /// </summary>
    public static EventWithCount InvokeTutorial = new EventWithCount();
    public static UnityEvent DisableUI = new UnityEvent();
    public static UnityEvent<bool, string, Sprite> OverrideQuestWindowHeader = new UnityEvent<bool, string, Sprite>();
    public static UnityEvent<List<KeyDisplayData>> ShowCursorHints = new UnityEvent<List<KeyDisplayData>>();
    public static UnityEvent<ItemNotificationData> AddNewItemNotification = new UnityEvent<ItemNotificationData>();
    public static UnityEvent ShowItemsNotifications = new UnityEvent();
    public static UnityEvent<Gun,System.Action> ShowGunDetails = new UnityEvent<Gun, System.Action>();
    public static UnityEvent<List<Gun>, System.Action> ShowGunsInTruck = new UnityEvent<List<Gun>, System.Action>();
    public static UnityEvent<List<Gun>> ShowGunsInSafe = new UnityEvent<List<Gun>>();
    public static UnityEvent<List<Gun>> ShowShootingRangeGuns = new UnityEvent<List<Gun>>();
    public static GunEvent SelectGunDisplay = new GunEvent();
    public static UnityEvent AuctionFinished = new UnityEvent();
    public static UnityEvent UpdatePcNotifications = new UnityEvent();
    public static BoolEvent SetWorkspacesButtonsVisibility = new BoolEvent();
    public static BoolEvent EnableFinishWorkButton = new BoolEvent();
    /// <summary>
    /// Carries a bool and two Actions. The listener receives both callbacks and decides whether and
    /// when to invoke them.
    /// </summary>
    public static UnityEvent<bool,System.Action,System.Action> SetWorkspaceButtons = new UnityEvent<bool,System.Action,System.Action>();
    public static UnityEvent<MachineOperations, List<MachineOperationData>,bool> ShowMachineWindow = new UnityEvent<MachineOperations,List<MachineOperationData>,bool>();
    /// <summary>
    /// The Action&lt;List&lt;Template&gt;&gt; lets the listener return a list of templates to the
    /// publisher. PartsBoughtEvent is a separate event with the same list type.
    /// </summary>
    public static UnityEvent<List<BudgetPartData>, System.Action<List<Template>>,Quest> ShowPartsBudgetWindow = new UnityEvent<List<BudgetPartData>, System.Action<List<Template>>,Quest>();
    public static UnityEvent<Attachment, System.Action<List<Attachment>>,Quest> ShowAttachmentsBudgetWindow = new UnityEvent<Attachment, System.Action<List<Attachment>>,Quest>();
    public static UnityEvent<List<WorkspaceSettings>> SetWorkspaceSettings = new UnityEvent<List<WorkspaceSettings>>();
    public static UnityEvent<bool> ShowWorkspaceSettings = new UnityEvent<bool>();
    public static FloatEvent ScopeFoV = new FloatEvent();
    public static UnityEvent GunIsAimed = new UnityEvent();
    public static UnityEvent PrologueFinished = new UnityEvent();
    public static UnityEvent<Vector3> ShowCursorPicker = new UnityEvent<Vector3>();
    public static UnityEvent ShowCursorPan = new UnityEvent();
    public static UnityEvent ShowCursorRotate = new UnityEvent();
    public static UnityEvent BlockCameraMove = new UnityEvent();
    public static UnityEvent SuppressCameraIndicators = new UnityEvent();
    public static UnityEvent<Workspace, QuestTaskDisplayData, List<Part>,System.Action> ShowTableQuests = new UnityEvent<Workspace, QuestTaskDisplayData, List<Part>,System.Action>();
    public static UnityEvent<Workspace, QuestTaskDisplayData, List<TaskDisplayData>,System.Action> ShowCustomizationWindows = new UnityEvent<Workspace, QuestTaskDisplayData, List<TaskDisplayData>,System.Action>();
    public static UnityEvent<Workspace, Gun, QuestTaskDisplayData, System.Action> ShowTestingWindow = new UnityEvent<Workspace, Gun, QuestTaskDisplayData,System.Action>();
    public static UnityEvent<TestingConditionType> UpdateTestingWindow = new UnityEvent<TestingConditionType>();
    public static QuestEvent ShowCurrentQuestTasksWindow = new QuestEvent();
    public static UnityEvent<Workspace, QuestTaskDisplayData, System.Action> ShowQuestTaskInWorkspace = new UnityEvent<Workspace, QuestTaskDisplayData, System.Action>();
    public static UnityEvent<Workspace, List<QuestTaskDisplayData>, List<Part>, System.Action> ShowQuestTasksInWorkspace = new UnityEvent<Workspace, List<QuestTaskDisplayData>, List<Part>, System.Action>();
    public static UnityEvent<List<QuestTaskDisplayData>> OverrideQuestTasks = new UnityEvent<List<QuestTaskDisplayData>>();
    public static UnityEvent<QuestTaskDisplayData> OverrideQuestTask = new UnityEvent<QuestTaskDisplayData>();
    public static UnityEvent OverrideResetQuestParts = new UnityEvent();
    /// <summary>
    /// OverrideSpecificQuestTask and OverrideSpecificQuestTaskDescription share a signature, so a
    /// listener can tell them apart only by which field it subscribed to.
    /// </summary>
    public static UnityEvent<QuestTaskDisplayData, int> OverrideSpecificQuestTask = new UnityEvent<QuestTaskDisplayData, int>();
    public static UnityEvent<QuestTaskDisplayData, int> OverrideSpecificQuestTaskDescription = new UnityEvent<QuestTaskDisplayData, int>();
    public static UnityEvent<List<QuestTaskDisplayData>> UpdateGunStats = new UnityEvent<List<QuestTaskDisplayData>>();
    public static UnityEvent<ShootingRangePost, QuestTaskDisplayData, bool> ShowTargetShootingSelector = new UnityEvent<ShootingRangePost, QuestTaskDisplayData, bool>();
    public static UnityEvent<ShootingRangePost, QuestTaskDisplayData, bool> ShowSkeetSelector = new UnityEvent<ShootingRangePost, QuestTaskDisplayData, bool>();
    public static UnityEvent<ShootingRangePost, QuestTaskDisplayData, bool> ShowKillhouseSelector = new UnityEvent<ShootingRangePost, QuestTaskDisplayData, bool>();
    public static UnityEvent<ShootingRangePost, QuestTaskDisplayData, bool> ShowIndoorShootingSelector = new UnityEvent<ShootingRangePost, QuestTaskDisplayData, bool>();
    public static UnityEvent<ShootingRangePost, QuestTaskDisplayData,List<TaskDisplayData>,System.Action> ShowPostQuestsWindow = new UnityEvent<ShootingRangePost, QuestTaskDisplayData, List<TaskDisplayData>,System.Action>();
    public static UnityEvent<QuestTaskDisplayData,List<TaskDisplayData>> OverrideQuestTasksWindow = new UnityEvent<QuestTaskDisplayData, List<TaskDisplayData>>();
    public static UnityEvent<Workspace, QuestTaskDisplayData, List<TaskDisplayData>,System.Action> ShowQuestTaskWithSubTasksInWorkspaceWindow = new UnityEvent<Workspace, QuestTaskDisplayData, List<TaskDisplayData>,System.Action>();
    public static UnityEvent<MachineOperations, QuestTaskDisplayData, List<TaskDisplayData>,System.Action> ShowQuestTaskWithSubTasksInMachineWindow = new UnityEvent<MachineOperations, QuestTaskDisplayData, List<TaskDisplayData>, System.Action>();
    public static UnityEvent<TaskDisplayData> AddQuestTask = new UnityEvent<TaskDisplayData>();
    public static UnityEvent<TaskDisplayData, string> UpdateTaskAdditionalValue = new UnityEvent<TaskDisplayData, string>();
    public static BoolEvent OverrideIgnoreDefaultTask = new BoolEvent();
    public static UnityEvent LastTaskCrossed = new UnityEvent();
    /// <summary>
    /// The callback takes a LocationScene, so the listener reports one choice back through it. No
    /// scene is loaded here.
    /// </summary>
    public static UnityEvent<List<LocationLoadingData>, System.Action<LocationScene>> ShowLocationsSelection = new UnityEvent<List<LocationLoadingData>, System.Action<LocationScene>>();
    public static UnityEvent ShowSavingIndicator = new UnityEvent();
    public static UnityEvent<Quest.Skill> ShowNewSkillWindow = new UnityEvent<Quest.Skill>();
    /// <summary>
    /// Passes the MonoBehaviour with the bool, so a listener can tell which component is asking.
    /// </summary>
    public static UnityEvent<MonoBehaviour, bool> BlockCameraZoom = new UnityEvent<MonoBehaviour, bool>();
    public static UnityEvent<UITutorial> ShowTutorial = new UnityEvent<UITutorial>();
    public static UnityEvent<bool> OnMinigamePause = new UnityEvent<bool>();
    public static UnityEvent<int, int, System.Action> ShowSportShootingSingleResult = new UnityEvent<int, int, System.Action>();
    public static UnityEvent ShowSkillsWindow = new UnityEvent();
    public static UnityEvent ShowMasteryWindow = new UnityEvent();
    /// <summary>
    /// Like every field here, it is created when ManageEvents is first used. It has no listeners
    /// until some component subscribes, and it keeps them after scene loads.
    /// </summary>
    public static BoolEvent BlockGunChange = new BoolEvent();
}
