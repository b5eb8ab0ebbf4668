/*
 * Declares shared enums, a handful of plain data structs and two interfaces, none with behavior of
 * its own: the structs hold only fields and the interfaces only declare members. A few types here
 * lean on each other. BulletPackage wraps an array of BulletValues, whose StatusEffect field uses
 * StatusEffectState, and ChestValues uses RarityType. IPickup works in terms of PickupDropType and
 * MagnetType. Every enum except ContentCategoryType and OtterShotType pins each member to an
 * explicit integer, so an int cast or Unity's serialization of an enum field sees the number, not
 * the member's position in the list.
 */
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// SmartBuild, Daily and Weekly each take an On and Off pair at adjacent numbers (12 and 13, 16 and
/// 17, 19 and 20), with SpawnBarrel at 18 splitting Daily from Weekly. A member added here without
/// a number gets its predecessor's value plus one, and C# accepts a resulting duplicate without
/// error, so new members need numbers from 21 upward.
/// </summary>
public enum TextLogMessageType
{
    Capstan = 0,
    TrinketPickup = 1,
    ShopPurchaseTrinket = 2,
    PlayerRevive = 3,
    PlayerDie = 4,
    SpawnEgg = 5,
    SpawnChest = 6,
    SpawnSailor = 7,
    PingSpam = 8,
    EmoteSpam = 9,
    ShopPurchaseEgg = 10,
    ShopPurchaseMerc = 11,
    SmartBuildOn = 12,
    SmartBuildOff = 13,
    PlayerSpawn = 14,
    PlayerReady = 15,
    DailyOn = 16,
    DailyOff = 17,
    SpawnBarrel = 18,
    WeeklyOn = 19,
    WeeklyOff = 20,
}
/// <summary>
/// Shares the names Host, Join and Offline with QueueBehaviorType, but each is one number lower
/// because QueueBehaviorType spends 0 on Idle. Casting by integer therefore shifts every member:
/// StartGameType.Host (0) becomes QueueBehaviorType.Idle, and Offline (2) becomes Join.
/// </summary>
public enum StartGameType
{
    Host = 0,
    Join = 1,
    Offline = 2,
}
public enum QueueBehaviorType
{
    Idle = 0,
    Host = 1,
    Join = 2,
    Offline = 3,
}
/// <summary>
/// Connecting holds the highest number, 4, so a numeric check such as state &gt;= Room matches
/// Room, Game and Connecting alike.
/// </summary>
public enum GameRoomState
{
    Splash = 0,
    Title = 1,
    Room = 2,
    Game = 3,
    Connecting = 4,
}
public enum DistanceFilterType
{
    Close = 0,
    Far = 1,
    Worldwide = 2,
}
/// <summary>
/// None is 0, so a ChallengeType field left unset reads as None. RunModType gives Daily and Weekly
/// numbers one higher (2 and 3), so the two enums do not line up by value: ChallengeType.Daily (1)
/// cast to RunModType gives Tutorial.
/// </summary>
public enum ChallengeType
{
    None = 0,
    Daily = 1,
    Weekly = 2,
}
/// <summary>
/// No explicit numbers here, so members take values from 0 upward by position, Characters 0 through
/// Npc 9. Inserting or reordering a member changes the value of every member after it, and with it
/// what any stored integer maps to.
/// </summary>
public enum ContentCategoryType
{
    Characters,
    Weapons,
    Skins,
    Hammers,
    Emotes,
    Banners,
    Trinkets,
    Other,
    Mission,
    Npc
}
public enum ContentIconType
{
    Default = 0,
    WhiteOutline = 1,
    BlackOutline = 2,
}
public enum ControllerIconType
{
    KeyboardMouse = 0,
    Xbox = 1,
    Playstation = 2,
    Steam = 3,
    Nintendo = 4,
}
/// <summary>
/// Genuine is 0, so default(BuildGenuineType) and any unset field of this type read as Genuine.
/// </summary>
public enum BuildGenuineType
{
    Genuine = 0,
    NotGenuine = 1,
}
public enum DemoPopupType
{
    Kraken = 0,
}
public enum FestivalType
{
    None = 0,
    Test = 1,
    Winter = 2,
    Halloween = 3,
    Summer = 4,
}
/// <summary>
/// NotSetup is 0, so a field never assigned reads as NotSetup. RaftBuildColorState and RaftUIState
/// instead put NotSetup at 3, so an unset field of either reads as its first member.
/// </summary>
public enum OceanUpdateMode
{
    NotSetup = 0,
    Game = 1,
    Hub = 2,
}
public enum FridgeState
{
    RedIdle = 0,
    BlueIdle = 1,
    RedDoorOpen = 2,
    RedDoorClose = 3,
    BlueDoorOpen = 4,
    BlueDoorClose = 5,
    Laugh = 6,
    Die = 7,
}
public enum GeyserState
{
    Warning = 0,
    Idle = 1
}
public enum HostLobbyType
{
    Public = 0,
    Private = 1,
    Friends = 2,
}
public enum InfoPopupType
{
    Trinket = 0,
    RandomTrinket = 1,
    Mercenary = 2,
    Compass1 = 3,
    Message = 4,
    ShopItem = 5,
    Compass2 = 6,
}
public enum PortraitDialogueType
{
    ShipOfDeals = 0,
    ShipOfDreams = 1,
    Crecia = 2,
    Tutorial = 3,
    Rescue = 4,
}
public enum BobType
{
    Bob = 0,
    Still = 1,
    Clear = 2,
}
public enum BluejayState
{
    FullAmmo = 0,
    NoAmmo = 1,
    Shoot = 2
}
public enum CoolerState
{
    Idle = 0,
    Open = 1,
    Close = 2,
    OpenIdle = 3,
    Death = 4,
    Entrance = 5,
}
/// <summary>
/// The four directional members MoveLeft to MoveDown take 16 to 19, after Back, rather than sitting
/// next to Move (8). Every earlier number stays as it is.
/// </summary>
public enum InputActionType
{
    CommandSwap = 0,
    Fire = 1,
    ActiveAbility = 2,
    Interact = 3,
    Build = 4,
    SuperBuild = 5,
    Ping = 6,
    Emote = 7,
    Move = 8,
    Aim = 9,
    LookBeyond = 10,
    Pause = 11,
    SmartBuildToggle = 12,
    ShowCharacterInfo = 13,
    ShowTrinketScreen = 14,
    Back = 15,
    MoveLeft = 16,
    MoveRight = 17,
    MoveUp = 18,
    MoveDown = 19
}
public enum InputPressType
{
    Pressed = 0,
    Released = 1,
    Hold = 2
}
public enum MissionTaskDifficulty
{
    Easy = 0,
    Medium = 1,
    Hard = 2
}
public enum MissionTaskType
{
    Blank = 0,
    Run = 1,
    Daily = 2,
    Kill = 3,
    Build = 4,
    SailorRescue = 5,
    SuperBuild = 6,
    DefeatEnemy = 7,
    DefeatSwarmType = 8,
    DefeatSwarm = 9,
    DefeatAnyBoss = 10,
    Loop = 11,
    LoopNumber = 12,
    OpenChest = 13,
    Purchase = 14,
    RescueNPC = 15,
    DebugCompleteAll = 16,
    ReachBiome = 17,
    Weekly = 18,
}
public enum MissionTermType
{
    Translate = 0,
    Progress = 1,
    Challenge = 2,
    Regular = 3,
    Blank = 4,
}
public enum MissionType
{
    Daily = 0,
    Milestone = 1,
    Event = 2
}
public enum OffscreenIndicatorType
{
    Skull = 0,
    Bottle = 1,
    Chest = 2,
    Egg = 3,
    Player = 4,
    Ping = 5,
}
public enum OptionChoiceType
{
    Right = 0,
    Left = 1,
    Apply = 2,
    JustSave = 3
}
public enum OptionButtonType
{
    Arrow = 0,
    Toggle = 1,
    Slider = 2,
    ArrowColor = 3
}
/// <summary>
/// Numbers run 0 to 41 without gaps. Daily (34) and Weekly (41) here share only names, not values,
/// with the Daily and Weekly members of ChallengeType, RunModType or TextLogMessageType.
/// </summary>
public enum OptionType
{
    DisplayFPS = 0,
    DisplayPing = 1,
    DisplayTimer = 2,
    DisplayUI = 3,
    DamageNumbers = 4,
    Language = 5,
    Screenshake = 6,
    HoverTextPlayerUsername = 7,
    HoverTextAllyUsernames = 8,
    AudioMaster = 9,
    AudioMusic = 10,
    AudioEffects = 11,
    AudioAmbience = 12,
    AudioWeapon = 13,
    AudioPings = 14,
    AudioUI = 15,
    AllyBulletTransparency = 16,
    CursorSize = 17,
    OutlinePlayerColor = 18,
    OutlineAllyColor = 19,
    OutlineEnemyColor = 20,
    Fullscreen = 21,
    Vsync = 22,
    Resolution = 23,
    LaserPointer = 24,
    OutlineInteractableColor = 25,
    MenuBlur = 26,
    ShowControls = 27,
    TextLogSize = 28,
    EasySuperBuild = 29,
    PauseUnfocus = 30,
    Timescale = 31,
    CursorSprite = 32,
    AutoCharge = 33,
    Daily = 34,
    ShowNetworkPing = 35,
    ShowPlayerUsernames = 36,
    AudioEnemies = 37,
    StatusParticles = 38,
    LobbyGhosts = 39,
    Flashing = 40,
    Weekly = 41,
}
public enum DisconnectType
{
    ClientDisconnect_ServerSide = 0,
    ClientDisconnect_ClientSide = 1,
    HostStopped = 2,
    ServerStopped = 3
}
public enum QuitRunType
{
    LeaveLobby = 0,
    EarlyQuit = 1,
    BackToRaftport = 2
}
public enum RaftBuildColorState
{
    Default = 0,
    CantBuild = 1,
    Highlight = 2,
    NotSetup = 3,
}
public enum RaftBuildPoofType
{
    Default = 0,
    Super = 1,
    Ghost = 2,
    Deluxe = 3,
    Mystery = 4,
    Empty = 5,
    BlueGhost = 6
}
public enum RaftCheckerType
{
    Point = 0,
    Circle = 1,
}
/// <summary>
/// UnderDefault holds 3, the highest number, so a numeric comparison such as level &gt; Default
/// counts UnderDefault as being above Mega.
/// </summary>
public enum RaftLevel
{
    Default = 0,
    Super = 1,
    Mega = 2,
    UnderDefault = 3
}
public enum RaftPhase
{
    Idle = 0,
    Ready = 1,
    Action = 2,
}
public enum RaftPlayerOwnershipType
{
    Clear = 0,
    Multiplayer = 1,
    Debug = 2
}
/// <summary>
/// Null is 1, not 0, so an unset RaftType reads as Default. PowderKegEmpty takes 21, the last
/// number, rather than sitting next to PowderKeg at 16.
/// </summary>
public enum RaftType
{
    Default = 0,
    Null = 1,
    Metal = 2,
    Net = 3,
    Computer = 4,
    Buddy = 5,
    Ghost = 6,
    Kit = 7,
    Flimsy = 8,
    Frozen = 9,
    Spiky = 10,
    Construction = 11,
    Marksman = 12,
    Portal = 13,
    Turret = 14,
    Magnet = 15,
    PowderKeg = 16,
    Wall = 17,
    Bumper = 18,
    Fishing = 19,
    Heal = 20,
    PowderKegEmpty = 21
}
public enum RaftUIState
{
    Null = 0,
    Helper = 1,
    Donter = 2,
    NotSetup = 3
}
public enum SpecialRaftBuildType
{
    Blank = 0,
    Net = 1,
    DeluxeWood = 2,
    MysteryWood = 3,
}
/// <summary>
/// Numbers run 0 to 15 without gaps. Ignore sits at 14, among the others rather than at an end, so
/// walking the range by integer meets it between EnemyVariant and WeeklyBuild.
/// </summary>
public enum RandomSeedOffsetType
{
    Wind = 0,
    WaveBiomeEvents = 1,
    Soul = 2,
    EnemySpawn = 3,
    Buddies = 4,
    ChestSpawn = 5,
    ChestType = 6,
    BottleSpawn = 7,
    BottleType = 8,
    Shop = 9,
    EnemyDrops = 10,
    BossWave = 11,
    RaftWoodShop = 12,
    EnemyVariant = 13,
    Ignore = 14,
    WeeklyBuild = 15,
}
/// <summary>
/// Null is 4 rather than 0, so an unset RarityType reads as Common. Cursed (3) is numerically above
/// Epic (2), so a comparison such as rarity &gt;= Epic also matches Cursed.
/// </summary>
public enum RarityType
{
    Common = 0,
    Rare = 1,
    Epic = 2,
    Cursed = 3,
    Null = 4,
}
public enum RunModType
{
    Default = 0,
    Tutorial = 1,
    Daily = 2,
    Weekly = 3,
}
public enum ScoreDisplayType
{
    Global = 0,
    Near = 1,
    Friends = 2
}
public enum ShopEventType
{
    None = 0,
    Compass = 1,
    RaftShop = 2,
    WeaponShop = 3,
    Mercenary = 4,
    FishShopkeep = 5,
    BirdShopkeep = 6,
    EggShop = 7,
}
public enum ShopTableType
{
    Default = 0,
    NoRandom = 1,
    AllRandom = 2
}
public enum SpawnType
{
    Waves = 0,
    Split = 1,
}
public enum EnemySpawnType
{
    FourSides = 0,
    TopOrBot = 1,
    LeftOrRight = 2,
    WindApex = 3,
    RandomSpot = 4,
    Other = 5,
    TopCenterBoss = 6,
    TopCenterBossEntrance = 7,
}
public enum SpawnDropObjectStyle
{
    Default = 0,
    Entity = 1,
    Pickup = 2,
    Bump = 3,
    EggBump = 4,
    SpawnWell = 5,
    Geyser = 6,
}
public enum SpawnDropStyle
{
    Random = 0,
    Point = 1,
    AvailableRaft = 2,
    Simple = 3,
    ClosestRaft = 4,
    ClosestRaftUpOffset = 5,
}
/// <summary>
/// BirdF and BirdM are 0 and 1 here but 1 and 0 in SailorType, so casting one enum to the other by
/// integer swaps the two birds.
/// </summary>
public enum MercenaryType
{
    BirdF = 0,
    BirdM = 1,
    WhaleM = 2,
    PufferM = 3,
    TurnipBoy = 4,
    ShadowTurnipBoy = 5,
}
public enum MercenaryState
{
    Idle = 0,
    Swim = 1,
    Run = 2,
    Dead = 3,
    Stunned = 4,
    Talk = 5,
}
public enum CameraMode
{
    Perfect = 0,
    Expand = 1
}
public enum CameraTargetType
{
    Players = 0,
    ChestMenu = 1,
    TopSpot = 2,
    Boss = 3,
    HubTutorial = 4,
    CutsceneSpot = 5,
    BossSpawnPoint = 6,
}
public enum ActiveAbilityState
{
    Off = 0,
    Regular = 1,
    Advanced = 2,
}
public enum BulletImpactColor
{
    None = 0,
    Yellow = 1,
    Red = 2,
    Orange = 3,
    Green = 4,
    Fire = 5,
    Ice = 6,
    Electric = 7,
    FriendlyFire = 8
}
public enum CommandState
{
    Build = 0,
    Shoot = 1,
    Blank = 2
}
public enum PlayerGroupSizeType
{
    Solo = 0,
    Online = 1,
    Local = 2
}
public enum ExtraDestroyEffectType
{
    None = 0,
    Rock = 1,
    Iceberg = 2,
    DeathPoof = 3,
    PalmTree = 4,
    ShipRock = 5,
    GoldRock = 6,
    Battery = 7,
    Bone = 8,
    Potato = 9,
}
public enum GameOverType
{
    Default = 0,
    ToBeContinued = 1,
    Tutorial = 2
}
public enum BasicEnemyType
{
    Enemy = 0,
    Bullet = 1,
    Dummy = 2,
    Hazard = 3,
}
public enum BiomeEventType
{
    None = 0,
    Debug = 1,
    ShipOfDeals = 2,
    ShipOfDreams = 3,
    ShipOfGear = 4,
    NavigatorEvent = 5,
}
public enum BulletApperanceType
{
    Idle = 0,
    Decay = 1,
    FadeLand = 2,
    FadeWater = 3
}
public enum TrinketObtainMethod
{
    Chest = 0,
    Bottle = 1,
    Shop = 2,
    Debug = 3,
}
public enum TrinketExtraType
{
    Default = 0,
    Squad = 1,
    Status = 2,
}
public enum InteractableType
{
    Capstan = 0,
    Locker = 1,
    ReadyRaft = 2,
    Shopkeep = 3,
    NPC = 4,
    AirDropAvailableRaft = 5,
    Merc = 6,
    Compass = 7,
    Button = 8,
    Blank = 9,
}
public enum BarrelRescueState
{
    Idle = 0,
    Water = 1,
    Air = 2,
}
public enum BarrelRescueType
{
    Light = 0,
    Dark = 1,
}
public enum CapstanAniState
{
    Idle = 0,
    Wind = 1,
    Release = 2
}
/// <summary>
/// Open and Remaining members count down as the number rises: OpenN equals 8 minus N, and
/// RemainingN equals 12 minus N. Computing a state from a count has to follow this order; a count
/// of 3 gives Open3 at 8 - 3 = 5 and Remaining3 at 12 - 3 = 9.
/// </summary>
public enum ChestAniState
{
    Closed = 0,
    Water = 1,
    Close = 2,
    Empty = 3,
    Open4 = 4,
    Open3 = 5,
    Open2 = 6,
    Open1 = 7,
    Remaining4 = 8,
    Remaining3 = 9,
    Remaining2 = 10,
    Remaining1 = 11,
}
public enum CollideBoxType
{
    EnemyHurtbox = 0,
    EnemyHitbox = 1,
    PlayerPickUp = 2
}
/// <summary>
/// None is 2, so an unset CollideShapeType reads as Circle, not None.
/// </summary>
public enum CollideShapeType
{
    Circle = 0,
    Box = 1,
    None = 2
}
public enum CompassBirdState
{
    Idle = 0,
    Talk = 1,
    Fly = 2,
    CloseCompass = 3,
    PreFlightJump = 4,
    Gone = 5,
}
public enum CompassChoiceState
{
    None = 0,
    Default = 1,
    Alternate = 2,
}
public enum CrabState
{
    Swim = 0,
    Run = 1,
    Smash = 2,
}
public enum CurrencyType
{
    Dollars = 0,
    Coins = 1,
    Bottles = 2,
    Content = 3,
}
public enum CutsceneType
{
    Blank = 0,
    GameIntroTutorial = 1,
    HubTourTutorial = 2,
    RescueAnnouncement = 3,
    KrakenWinFirst = 4,
    KrakenWinLast = 5,
    RescueNPC = 6,
}
public enum DamageNumberType
{
    Default = 0,
    Critical = 1,
    Burn = 2
}
public enum DolphinState
{
    Idle = 0,
    DashCharge = 1,
    Dash = 2,
    Emerge = 3,
    Submerge = 4,
    Shoot = 5,
    Die = 6,
    Underwater = 7,
    Warning = 8
}
public enum DummyEnemyState
{
    Spawn = 0,
    Idle = 1,
    Hit = 2,
}
public enum EelState
{
    Underwater = 0,
    Jump = 1,
    Charge = 2,
    Fall = 3,
    Warning = 4
}
public enum EggAnimalState
{
    Egg = 0,
    Hatching = 1,
    Idle = 2,
    Swim = 3,
    Run = 4,
    Dead = 5,
    Stunned = 6
}
/// <summary>
/// Blank is 7, so an unset EggAnimalType reads as Platypus rather than Blank.
/// </summary>
public enum EggAnimalType
{
    Platypus = 0,
    Duck = 1,
    Bear = 2,
    Cat = 3,
    Dog = 4,
    Penguin = 5,
    AppleCat = 6,
    Blank = 7
}
/// <summary>
/// Numbers run 0 to 95 without gaps, and Blank sits at 84 rather than at 0, so an unset EnemyName
/// reads as Fish. Casting any int to this type compiles, and values past 95 give unnamed members.
/// </summary>
public enum EnemyName
{
    Fish = 0,
    Seagull = 1,
    Shark = 2,
    Lightning = 3,
    Rock = 4,
    BigShark = 5,
    PirateMatey = 6,
    PirateCaptain = 7,
    Parrot = 8,
    ShipRock = 9,
    Iceberg = 10,
    Narwhal = 11,
    Trout = 12,
    SmallKraken = 13,
    Bullet = 14,
    KrakenInk = 15,
    PalmTree = 16,
    Toucan = 17,
    WahooFish = 18,
    Pufferfish = 19,
    SuperPirateCaptain = 20,
    BigFish = 21,
    BigWahooFish = 22,
    BigPufferfish = 23,
    BigTrout = 24,
    MoneyRock = 25,
    GoldRock = 26,
    Dolphin = 27,
    Fridge = 28,
    Eel = 29,
    Crab = 30,
    Jellyfish = 31,
    Bonefish = 32,
    Lumphead = 33,
    MantaRay = 34,
    RemoraFish = 35,
    Fly = 36,
    BatteryRock = 37,
    Burn = 38,
    DolphinRock = 39,
    BoomFishExplosion = 40,
    SelfInflictedExplosion = 41,
    AirLoss = 42,
    Coconut = 43,
    EelBullet = 44,
    PirateBullet = 45,
    SuperPirateBullet = 46,
    PufferfishBullet = 47,
    BoneShark = 48,
    BoneBigShark = 49,
    BoneSeagull = 50,
    BoneRock = 51,
    BoneBullet = 52,
    SuperKraken = 53,
    KrakenSmallLaser = 54,
    KrakenBigLaserCenter = 55,
    KrakenBigLaserSides = 56,
    KrakenBite = 57,
    KrakenSlam = 58,
    SuperKrakenTentacle = 59,
    TutorialDummy = 60,
    Debug = 61,
    SodaFish = 62,
    SodaBigShark = 63,
    SodaBottle = 64,
    SodaExplosion = 65,
    Geiser = 66,
    ummsomethingidk = 67,
    SodaBird = 68,
    SodaBullet = 69,
    Frog = 70,
    Toad = 71,
    ToadBullet = 72,
    BigFly = 73,
    Mushroom = 74,
    Turtle = 75,
    MiniSodaExplosion = 76,
    Otter = 77,
    OtterSeashell = 78,
    Crocodile = 79,
    SpikyRaft = 80,
    Cooler = 81,
    BigJellyFish = 82,
    BigBoneFish = 83,
    Blank =84,
    SodaBottleStrong = 85,
    TBWorm = 86,
    TBPig = 87,
    TBSnail = 88,
    TBSheep = 89,
    TBPotatoRock = 90,
    GodOnion = 91,
    BoomBloomExplosion = 92,
    NuclearFork = 93,
    NuclearBigBall = 94,
    GodOnionLaser = 95
}
public enum EntityType
{
    Player = 0,
    EggAnimal = 1,
    Sailor = 2,
    Mercenary = 3,
    RescueBarrel = 4,
}
public enum EnemyTokenType
{
    Enemy = 0,
    Hazard = 1,
    Bonus = 2,
}
public enum FullSpeedType
{
    NoMod = 0,
    DeltaTime = 1,
    Slow = 2,
}
public enum GroundState
{
    Land = 0,
    Water = 1,
    Air = 2,
    NonExistant = 3,
}
/// <summary>
/// Blank is 12, not 0, so an unset EnemyType reads as Fish.
/// </summary>
public enum EnemyType
{
    Fish = 0,
    Bird = 1,
    Shark = 2,
    Pirate = 3,
    Rock = 4,
    Other = 5,
    Lightning = 6,
    AirLoss = 7,
    Explosion = 8,
    Projectile = 9,
    Boss = 10,
    Burn = 11,
    Blank = 12,
    Dolphin = 13,
    Robot = 14,
    BigFish = 15,
    Otter = 16,
    Kraken = 17,
    SuperKraken = 18,
    Veggie = 19,
}
/// <summary>
/// Blank is 10, between AbandonedCombatZone and FroggySwamp, so walking 0 to VegetableStew (12) by
/// integer meets Blank in the middle. An unset BiomeType reads as ClearSkies.
/// </summary>
public enum BiomeType
{
    ClearSkies = 0,
    RoughWaters = 1,
    SeaOfTheDead = 2,
    BloodSea = 3,
    ArcticOcean = 4,
    SodaSea = 5,
    PalmWaves = 6,
    ElectricFlow = 7,
    MagneticGraveyard = 8,
    AbandonedCombatZone = 9,
    Blank = 10,
    FroggySwamp = 11,
    VegetableStew = 12
}
public enum BossPhaseState
{
    Phase1 = 0,
    Phase2 = 1,
    Phase3 = 2,
}
public enum LivingState
{
    Normal = 0,
    Dead = 1,
    Ghost = 2,
}
public enum FlashState
{
    NoFlash = 0,
    FullWhite = 1,
    IFrame = 2,
}
public enum KrakenState
{
    Warning = 0,
    Idle = 1,
    Shoot = 2,
    Submerge = 3,
    Emerge = 4,
    Underwater = 5,
    Moving = 6,
}
public enum LoopEnemyCategory
{
    Other = 0,
    Fish = 1,
    AdvancedFish = 2,
    Sharks = 3,
    AdvancedSharks = 4,
    Birds = 5,
    Pirates = 6,
    Rocks = 7,
    SmallKrakens = 8,
}
/// <summary>
/// Blank is 3, so an unset MagnetType reads as Player. IPickup's magnet methods take this type
/// together with a separate integer index.
/// </summary>
public enum MagnetType
{
    Player = 0,
    GhostPortal = 1,
    MagnetRaft = 2,
    Blank = 3,
}
public enum AirDropType
{
    Pickup = 0,
    Entity = 1,
}
/// <summary>
/// Blank is 7, so an unset PickupDropType reads as Heart. This is the type
/// IPickup.GetPickupDropType returns.
/// </summary>
public enum PickupDropType
{
    Heart = 0,
    RaftWood = 1,
    Bottle = 2,
    Chest = 3,
    Money = 4,
    Coin = 5,
    Soul = 6,
    Blank = 7,
}
public enum MoneyDropType
{
    Dollar = 0,
    SmallBag = 1,
    BigBag = 2,
    EpicBag = 3,
    Coin = 4,
}
public enum NarwhalState
{
    Warning = 0,
    Rise = 1,
    Idle = 2
}
/// <summary>
/// Fish and Bird are 1 and 2 here but 0 and 1 in ShopkeeperType, so an integer cast between the two
/// shifts by one: ShopkeeperType.Fish (0) becomes NPCType.Blank.
/// </summary>
public enum NPCType
{
    Blank = 0,
    Fish = 1,
    Bird = 2,
    Hammer = 3,
    Skin = 4,
    Emote = 5,
    Banners = 6,
    TrinketBottles = 7,
    Crecia = 8,
    Buffle = 9,
    SuperRaftSwapper = 10,
    WeaponSwapper = 11
}
public enum PingPopupType
{
    Help = 0,
    Build = 1,
    Enemy = 2,
    Target = 3,
    Bottle = 4,
    Chest = 5,
    Heart = 6,
    Egg = 7,
    Money = 8,
    Water = 9,
}
public enum PlayerAniState
{
    Idle = 0,
    Run = 1,
    Swim = 2,
    Dead = 3,
    GhostIdle = 4,
    GhostRun = 5,
    Roll = 6,
    Slide = 7,
    Underwater = 8,
    Emerge = 9,
    Angry = 10,
    HiFive = 11,
    Stunned = 12,
    InChest = 13
}
public enum PlayerBannerType
{
    TopRight = 0,
    GameOver = 1,
    Connecting = 2,
    ShopItem = 3,
    GameRoom = 4,
}
public enum PlayerEffectIconType
{
    Blank = 0,
    Breath = 1,
    LoneBindle = 2,
    BFFRing = 3,
    FamilyToolbox = 4,
    BuildRate = 5,
    FireRate = 6,
    HealOverTime = 7,
    Speed = 8,
    Burn = 9,
    Shock = 10,
    Freeze = 11,
    WaterShoes = 12,
    QuickDrawCola = 13,
    HauntedLantern = 14,
}
public enum PlayerHealType
{
    Heart = 0,
    RobotoLightning = 1,
    OrangeSoda = 2,
    PlasticFangs = 3
}
public enum PlayerVisionType
{
    NotInVision = 0,
    PlayerHasVision = 1,
    PlayerHasSlowVision = 2,
}
/// <summary>
/// Loading (4) and Blank (5) come last, so an unset CharacterType reads as Human.
/// </summary>
public enum CharacterType
{
    Human = 0,
    Shark = 1,
    Robot = 2,
    Penguin = 3,
    Loading = 4,
    Blank = 5,
}
public enum SailorState
{
    Idle = 0,
    Drowning = 1,
    Run = 2,
    Dead = 3,
    Stunned = 4
}
public enum SailorType
{
    BirdM = 0,
    BirdF = 1,
    Dolphin = 2,
    Whale = 3,
    Frog = 4,
    Human = 5
}
public enum SeagullState
{
    Idle = 0,
    Drill = 1,
    Glide = 2
}
public enum SharkState
{
    Idle = 0,
    Chomp = 1,
    Emerge = 2
}
public enum CreciaAniState
{
    Idle = 0,
    Talk = 1
}
public enum LockerAniState
{
    Closed = 0,
    Close = 1,
    Open = 2,
    Opened = 3,
}
public enum ModifierAniState
{
    Idle = 0,
    Talk = 1,
}
/// <summary>
/// Marked Serializable so Unity can store it, and show it in the inspector, as a field of a
/// serialized object. All three fields are references to Unity objects and stay null until
/// assigned.
/// </summary>
[System.Serializable] public struct ReadyCheckerStruct
{
    public GameObject ReadyObject;
    public UnityEngine.UI.Image Icon;
    public UnityEngine.UI.Image Checkmark;
}
public enum ShopkeepState
{
    Idle = 0,
    Talking = 1,
    Greet = 2,
    Buy = 3,
}
public enum ShopkeeperType
{
    Fish = 0,
    Bird = 1
}
public enum ShopItemType
{
    Heart = 0,
    Egg = 1,
    Bottle = 2,
    RandomBottle = 3,
    Raft = 4,
    Weapon = 5,
    Wood = 6
}
public enum EventShipState
{
    OffStage = 0,
    Active = 1,
    Arriving = 2,
    Leaving = 3
}
/// <summary>
/// None is 2, so an unset TargetType reads as Player.
/// </summary>
public enum TargetType
{
    Player = 0,
    Raft = 1,
    None = 2,
    WindDirection = 3,
}
public enum TrinketHighlightPointType
{
    Squad = 0,
    NotSquad = 1,
    Blank = 2,
}
public enum StatusEffectParentType
{
    Entity = 0,
    Enemy = 1,
    PlayerAttack = 2,
    All = 3,
}
/// <summary>
/// Normal is 0, so a BulletValues made with new or default carries Normal in StatusEffect.
/// ShockStun takes 5, after Slow, rather than sitting next to Shock.
/// </summary>
public enum StatusEffectState
{
    Normal = 0,
    Burn = 1,
    Freeze = 2,
    Shock = 3,
    Slow = 4,
    ShockStun = 5,
}
#region Bosses
/// <summary>
/// No explicit numbers here, so Single is 0, Tri is 1 and Eight is 2 by position, and reordering
/// these members changes their values.
/// </summary>
public enum OtterShotType
{
    Single,
    Tri,
    Eight,
}
public enum OtterState
{
    Idle = 0,
    Emerge = 1,
    Submerge = 2,
    Roar = 3,
    RoarEnd = 4,
    Death = 5,
    Underwater = 6,
    Warning = 7,
}
public enum SodaBottleState
{
    Water = 0,
    Air = 1
}
public enum SodaFishState
{
    Idle = 0,
    SodaJump = 1
}
public enum SodaSharkState
{
    Idle = 0,
    Dash = 1,
    Emerge = 2,
    Charge = 3
}
public enum SuperKrakenState
{
    Emerge = 0,
    Submerge = 1,
    Idle = 2,
    Shoot = 3,
    Bite = 4,
    Laser = 5,
    Underwater = 6,
    Screech = 7,
    Death = 8,
}
public enum SuperKrakenTentacleState
{
    Idle = 0,
    Emerge = 1,
    Submerge = 2,
    Shoot = 3,
    TriShoot = 4,
    Slam_WindUp = 5,
    Slam_Action = 6,
    Laser = 7,
    Warning = 8,
    Underwater_Stay = 9,
    Underwater_TargetPlayer = 10,
    Underwater_Return = 11,
    Screech = 12,
}
public enum GodOnionState
{
    Idle = 0,
    Entrance = 1,
    Death = 2,
}
#endregion
#region TB
public enum TBPigState
{
    Idle = 0,
    Charge = 1,
    Dash = 2
}
/// <summary>
/// TBSheepState, TBSnailState and TBWormState all map Run to 0 and Swim to 1, so one integer
/// carries the same meaning in all three.
/// </summary>
public enum TBSheepState
{
    Run = 0,
    Swim = 1
}
public enum TBSnailState
{
    Run = 0,
    Swim = 1
}
public enum TBWormState
{
    Run = 0,
    Swim = 1
}
#endregion
/// <summary>
/// A plain wrapper around one array. default(BulletPackage) holds a null array, and copying the
/// struct copies only the array reference, so both copies share the same elements.
/// </summary>
[System.Serializable] public struct BulletPackage
{
    public BulletValues[] BulletValues;
}
/// <summary>
/// Pure data for one bullet, with no methods, serializable alongside BulletPackage. The two Vector2
/// fields and all numeric fields start at zero and the bools at false in a default value.
/// </summary>
[System.Serializable] public struct BulletValues
{
    public bool Real;
    public bool LocalPlayer;
    public int PlayerIndex;
    public int AttackIndex;
    public float BaseDamage;
    public float Speed;
    public float Angle;
    public float Charge;
    public Vector2 SpawnPos;
    public Vector2 OffsetPos;
    public bool Critical;
    public StatusEffectState StatusEffect;
}
[System.Serializable] public struct BiomeChoice
{
    public BiomeContentObject biomeDefault;
    public BiomeContentObject biomeAlternate;
}
/// <summary>
/// Unlike most structs around it, this one is not marked Serializable. Trinkets is an array, so
/// copies of a ChestValues share one array, and default(ChestValues) leaves it null with Rarity at
/// Common.
/// </summary>
public struct ChestValues
{
    public int ChestIndex;
    public RarityType Rarity;
    public int TrinketAmount;
    public int TrinketsToShow;
    public TrinketType[] Trinkets;
    public bool DespawnAfterTime;
}
/// <summary>
/// Counters for one player's results. Every field is an int except DamageDealt, which is a float,
/// and default(GamePlayerResultsStruct) starts every field at zero.
/// </summary>
public struct GamePlayerResultsStruct
{
    public int Kills;
    public int Deaths;
    public int Rafts;
    public int SuperRafts;
    public float DamageDealt;
    public int MoneyCollected;
    public int MoneySpent;
    public int BossKills;
    public int TrinketsCollected;
}
/// <summary>
/// ShopItemNames is a List reference: it is null in default(ShopShipItemValues) until one is
/// assigned, and every copy of the struct shares it.
/// </summary>
public struct ShopShipItemValues
{
    public string ShopName;
    public List<string> ShopItemNames;
}
/// <summary>
/// Health and SplitScale are floats and the rest are ints or bools, so a default SplitValues has
/// every number at zero and both flags false.
/// </summary>
public struct SplitValues
{
    public bool Boss;
    public float Health;
    public int SplitOnDeath;
    public float SplitScale;
    public bool BigSprite;
    public int MoneyDropOnDeath;
    public int CoinsDropOnDeath;
}
/// <summary>
/// default(MouseState) has both position and delta at Vector2.zero.
/// </summary>
public struct MouseState
{
    public Vector2 position;
    public Vector2 delta;
}
/// <summary>
/// Serializable, so a Color and its string Term can be set together in Unity's inspector when used
/// as a serialized field.
/// </summary>
[System.Serializable] public struct ColorChoice
{
    public Color Color;
    public string Term;
}
/// <summary>
/// The public modifier on an interface member is optional and changes nothing here, since interface
/// members are public unless marked otherwise.
/// </summary>
public interface ISlow
{
    public float GetSlowPower();
}
/// <summary>
/// Members are marked abstract explicitly, which for interface members matches the default, so each
/// implementer must supply every method. The magnet calls identify a target by both a MagnetType
/// and an integer index.
/// </summary>
public interface IPickup
{
    /// <summary>
    /// A const is copied as a literal into each place that reads it at compile time, so a change to
    /// this value reaches only code that is recompiled.
    /// </summary>
    public const float MAGNET_MIN_DISTANCE = 0.05f;
    abstract void Activate();
    abstract void ResetValues();
    abstract Transform GetTransform();
    abstract PickupDropType GetPickupDropType();
    abstract float GetMagnetRadiusDistance();
    abstract bool GetAvailable();
    /// <summary>
    /// _magnetIndex defaults to -1 when a caller leaves it out. RemoveSelfAsMagnetTarget takes the
    /// index with no default, so every removal call has to name one.
    /// </summary>
    abstract bool SetMagnetTarget(MagnetType _magnetType, Transform _targetTrans, bool _on, int _magnetIndex = -1);
    abstract void RemoveSelfAsMagnetTarget(MagnetType _magnetType, int _magnetIndex);
}
