using System;
using UnityEngine;

/// <summary>
/// The values are explicit and Unity serializes enums as integers, so renumbering changes the
/// meaning of stored data. Values from 100 up sit outside the 1–17 run.
/// </summary>
public enum Phase
{
    NONE = 0,
    Startup = 1,
    Disassembly = 2,
    TestOperation = 3,
    TestOperationCompleted = 4,
    Inspection = 5,
    Configuration = 6,
    Procurement = 7,
    Assembly = 8,
    AssemblyComplete = 9,
    Maintenance = 10,
    Customization = 11,
    CustomizationComplete = 12,
    Carryback = 13,
    Ending = 14,
    Shelved = 15,
    CustomPainting = 16,
    CustomPaintingComplete = 17,
    /// <summary>
    /// The gaps at 100, 150 and 200 leave room to add phases without shifting others.
    /// </summary>
    OpenEndedPhase = 100,
    CarrySafe = 101,
    CarryField = 102,
    FieldTestCompleted = 103,
    DumpToConfig = 150,
    RemoveModify = 200
}

public enum FireMode
{
    NONE = 0,
    Safe = 1,
    BoltAction = 2,
    SemiAuto = 3,
    FullAuto = 4,
    Burst = 5
}

public enum FootstepsMaterials
{
    Tile = 0,
    Gravel = 1,
    Grass = 2,
    Wood = 3,
    Rock = 4,
    Metal = 5
}

public enum GunStatisticsType
{
    Accuracy = 0,
    Range = 1,
    Power = 2,
    Mobility = 3,
    Handling = 4,
    Weight = 5,
    RateOfFire = 6,
    ClipSize = 7,
}

public enum TargetShootingMode
{
    NONE = 0,
    OneMag = 1,
    OneMinute = 2,
    Sharpshooter = 3,
    FreeShooting = 4
}

public enum TargetShootingPhase
{
    NONE = 0,
    GoToPosition = 1,
    AttachedToPosition = 2,
    WarmUp = 3,
    Game = 4,
    EndGame = 5,
    LeaveArea = 6,
    LeavingArea = 7
}

public enum SkeetMode
{
    NONE = 0,
    TrapSkeet = 1,
    FreeSkeet = 2,
    CompetitiveSkeet = 3,
}

public enum SkeetShootMode
{
    single = 0,
    dublet = 1,
}

public enum SkeetShootType
{
    none = 0,
    low = 1,
    medium = 2,
    high = 3,
}

public enum LeanProp
{
    position,
    localPosition,
    x,
    y,
    z,
    localX,
    localY,
    localZ,
    scale,
    color
}

/// <summary>
/// The 0–255 values fit one 8-bit channel (red, see ColChannel). WithRemover (300) lies beyond that
/// range.
/// </summary>
public enum Coating
{
    Rusted = 0,
    SuperDirty = 100,
    Dirty = 200,
    CleanStock = 250,
    CleanMade = 255,
    WithRemover = 300
}
/// <summary>
/// Stored in the green channel. For example, Matt 204 reads as 204/255 = 0.8 in a float color, and
/// Polished 255 reads as 1.0.
/// </summary>
public enum Surface
{
    Damaged = 0,
    Rough = 10,
    Shaped = 100,
    MattPainted = 180,
    Matt = 204,
    PolishedPainted = 240,
    Polished = 255,
    Undefined = -1,
}
/// <summary>
/// Stored in the blue channel. For example, Painted 30 reads as about 0.118.
/// </summary>
public enum MainPaint
{
    Bare = 0,
    Treated = 25,
    Painted = 30
}

/// <summary>
/// The members are not listed in value order. NONE is 0, the state markers are negative and the
/// applied features are positive. Keep each value unique, since it identifies the property.
/// </summary>
public enum ExtraProperty
{
    ElectroEngraved = 3000,
    HandEngraved = 3001,
    Checkered = 3002,
    BarrelBoreCaliber = 100, //It has the type of caliber curently installed
    BarrelMuzzleCrown = 101, //100% - radial depth of ding in mm
    BarrelChamberCaliber = 102, //It has the type of caliber curently installed
    PaintedSkin = 200, //element to deploy that will be set as active
    PaintedPattern = 201, //element to deploy that will be set as active
    PaintedColor = 202, //element to deploy that will be set as active
    Sticker = 203, //element to deploy that will be set as active
    NONE = 0,
    NeedsInspection = -100, //Is typically related to bing dirty but that was inspected
    Broken = -300, //Is not possible to tell in what state it was before it was broken
    Dirty = -299, //Dirty even after having tried to clean it
    Rusty = -298,
    RustyWood = -297,
    Bare = -296,
    BareWood = -295,
    InvalidSurface = -294,
    Dry = -293,
    BarrelMuzzleCrownDinged = -400,//iff both sides or more than one part was dinged
    BarrelBent = -399,//stats
    NeedsModification = -10000, //The configuration of the part has to be changed by the user
    NotNeededInConfiguration = -9999, //The needed part in the configuration doesn't exist
    NeedsCustomReplacement = -9998, //The original part in the kit has to be replaced by an aftermarket one
    Removed = -11000, //part was removed from any storage
    Damaged = -600 //part is damaged in some way that requires repairs - has a secondary Status as well of "Broken", "Dirty", "Rusty"
}

/// <summary>
/// Aliases share a value: Target/Ground 0, Concrete/Stone 1, Wood/Tree 3. ToString returns one name
/// per value, and a switch cannot list both aliases.
/// </summary>
public enum BulletImpactSurface
{
    Target = 0,
    Ground = 0,
    Concrete = 1,
    Stone = 1,
    Rock = 2,
    Wood = 3,
    Tree = 3,
    Metal = 4,
}

public enum MachineToCreatePart
{
    none = 0,
    cnc = 1,
    Lathe = 2
}

public enum TagOfGun
{
    Pistol = 0,
    Shotgun = 1,
    Rifle = 2,
    Short = 100,
    Long = 101,
    Revolver = 200,
    SubmachineGun = 201,
    MachineGun = 202,
    AssaultRifle = 203,
    SniperRifle = 204,
    BlackPowder = 300,
    Flintlock = 301,
    DoubleBarrel = 302
}

public enum ShootingType
{
    NONE = 0,
    Single = 1,
    Multi = 2,
    MultiOverTime = 3
}

public enum GasTankStatus
{
    Empty = 0,
    InDelivery = 1,
    InPlace = 2,
}
public enum WoodworkingState
{
    NONE = 0,
    marker = 1,
    markerReady = 2,
    templateRemoved = 3,
    partsCut = 4,
    partsShapeing = 5,
    partsSanding = 6,
    partsCreated = 7
}

/// <summary>
/// Finished (-1) sorts below None. The 10–14 block is the custom-paint steps.
/// </summary>
public enum PaintingType
{
    None = 0,
    Stock = 1,
    Any = 2,
    Removal = 3,

    Skin = 10,
    Pattern = 11,
    Color = 12,
    Sticker = 13,
    StickerRemoval = 14,

    Finished = -1
}

/// <summary>
/// Only Required and Done are non-negative. NONE sits far below the rest.
/// </summary>
public enum PhaseStatus
{
    NONE = -1000,
    Optional = -1,
    Required = 0,
    Done = 1
}

public enum CheckStatus
{
    normal = 0,
    highlighted = 1,
    greyed = 2
}

public enum MenuType
{
    none = 0,
    mainMenu = 1,
    workshopESC = 2,
    shootingESC = 3
}

/// <summary>
/// Maps each RGBA channel to the state enum it carries, with values in 0–255.
/// </summary>
public enum ColChannel
{
    red_coating = 0,
    green_surface = 1,
    blue_main_paint = 2,
    alpha_sec_paint = 3
}

public enum PcNotificationType
{
    gunAlert = 0,
    newQuest = 1,
    finishedQuest = 2,
    mail = 3
}

public enum SpecificSubstance
{
    invalid = -1,
    undefined = 0,
    woodFactory = 100,
    woodMarred = 101,
    woodRemade = 102,
    woodCustomA = 103,
    woodCustomB = 104,
    woodCustomC = 105,
    steelFactory = 200,
    steelCNC = 201,
    aluminiumFactory = 300,
    aluminimumCNC = 301,
    polymerFactory = 400
}

public enum Substance
{
    steel = 0,
    aluminium = 1,
    wood = 2,
    polymer = 3
}

public enum LocationScene
{
    workshop = 0,
    shootingRange = 1,
    CQB = 2,
    destruction = 3,
    zoombie = 4
}

/// <summary>
/// UI values run 1–16 and in-game UI values run 17–22.
/// </summary>
[Serializable()]
public enum UISounds
{
    NONE = 0,
    //UI Elements
    onClick = 1,
    onEnter = 2,
    onSettingSelect = 3,
    onEnterSetting = 4,
    onValueChanged = 5,
    onValueChanging = 6,
    acceptQuest = 7,
    selectItem = 8,
    addToCart = 9,
    buyItems = 10,
    computerClick = 11,
    computerHover = 12,
    deleteMail = 13,
    changeTutorialPage = 14,
    closeTutorial = 15,
    openTutorial = 16,

    //Game UI Elements
    gameOnClick = 17,
    gameOnEnter = 18,
    gameOnEnterSetting = 19,
    gameOnSelectSetting = 20,
    gameOnValueChanged = 21,
    gameOnValueChanging = 22
}

public enum TestingConditionType
{
    FireSelector,
    Bullet,
    Hammer
}

public enum OperationsForTests
{
    Reload = 1,
    Cock = 2,
    Extract = 3,

    FireSemi = 10,
    FireSafe = 11,
    FireFullAuto = 12,
    FireBurst = 13,
    FireBoltAction = 14,
    FireLeftChamber = 15,
    FireRightChamber = 16,

    SetSafe = 50
}

public enum PtGroup
{
    Other = 0,
    Bolt = 1,
    Breech = 2,
    BreechBlock = 3,
    Chamber = 4,
    Clip = 5,
    Cylinder = 6,
    Magazine = 7,
    Slide = 8,
    Trigger = 9,
    Barrel = 10,
    Grip = 11,
    Receiver = 12,
    Stock = 13,
    Safety = 14,
    Sight = 15,
    Mount = 16
}

/// <summary>
/// The values are implicit: Scope 0 through GranadeLauncher 9. Inserting a member shifts every
/// later value.
/// </summary>
public enum AttGroup
{
    Scope = 0,
    Reflex,
    Laser,
    Foregrip,
    ChokeTubes,
    Suppressors,
    FlashHiders,
    MuzzleBrakes,
    Flashlight,
    GranadeLauncher
}

public enum GunStatisticRepresentation
{
    Graphic = 0,
    Numeric = 1
}

public enum IndoorTargetsMoveType
{
    HorizontalEaseInOutQuad = 0,
}

/// <summary>
/// Values are grouped by hundreds per attachment kind. None is -1.
/// </summary>
public enum AtTemplate
{
    None = -1,
    Scope_Luneta1 = 100,
    Scope_Luneta2 = 101,
    Scope_Luneta3 = 102,
    Scope_Luneta4 = 103,
    ReflexScope1 = 150,
    ReflexScopeElevated = 151,
    RedDotSight1 = 152,
    RedDotSight2 = 153,
    LaserSight1 = 400,
    PintyGreenLaser = 401,
    FlashHider1 = 500,
    FlashHider2 = 501,
    MuzzleBreak1 = 600,
    MuzzleBreak2 = 601,
    Flashlight1 = 900,
    GranadeLauncher20mm1 = 1000,
    ForeGrip1 = 1100,
    ForegripAngled = 1101,
    ForegripMini = 1102,
    ForegripVertical = 1103,
    Suppressor1 = 1200,
    Suppressor_M4 = 1201,
    Suppressor_AKM = 1202,
    Suppressor_UZI = 1203,
    Suppressor_Multi_1 = 1204,
    Suppressor_Multi_2 = 1205,
    Suppressor_Multi_3 = 1206,
    Suppressor_Multi_4 = 1207,
    Suppressor_ColtM1911 = 1208,
    HandgunLaser1 = 1300,
    HandgunFlashligh = 1301,
    Suppressor = 7777,
    ChokeTube = 7778,
    ChokeTubeLong_C = 8000,
    ChokeTubeLong_F = 8001,
    ChokeTubeLong_IC = 8002,
    ChokeTubeLong_IM = 8003,
    ChokeTubeLong_M = 8004,
    ChokeTubeShort_C = 8005,
    ChokeTubeShort_F = 8006,
    ChokeTubeShort_IC = 8007,
    ChokeTubeShort_IM = 8008,
    ChokeTubeShort_M = 8009
}

/// <summary>
/// Implicit values continue from the last explicit one: Use 0 to LeftCtrl 5, Inventory 100 to Undo
/// 105, Range 200 to Fire 214, Test 10000 and OrbitCamera 10001. Inserting mid-row shifts the
/// members after it.
/// </summary>
public enum RedefinableID
{
    Use, Grab, Horizontal, Vertical, ESC, LeftCtrl,
    Inventory = 100, Submit, Cancel, Help, Zoom, Undo,
    Range = 200, Jump, FireMode, Charge, Reload, Extract, Aim, Scope, Gun1, Gun2, Gun3, Gun4, ThrowDisc, Run, Fire,
    Test = 10000, OrbitCamera
}

/// <summary>
/// Positive1 0 through Negative2 3.
/// </summary>
public enum RedefinableSlot
{
    Positive1, Positive2, Negative1, Negative2
}
