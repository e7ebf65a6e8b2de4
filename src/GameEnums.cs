/*
 * Shared integer codes for gameplay, items, server messages, UI, sound and rendering layers, most
 * with explicit values because several serve as ids, ranges or bit masks. Several enums reuse
 * member names with different numbers, so a value of one cannot be cast to another by number:
 * HitType.Trap is 1, PlayerDeadType.Trap is 2.
 */
using System;

public enum HitType
{
    Default = 0,
    Trap = 1,
    Lake = 2,
}

public enum InputMode
{
    Touch = 0,
    Button = 1,
    Swipe = 2,
}

/// <summary>
/// Each direction and mode is its own bit, so combinations add: Left | Double is 2 + 8 = 10, and
/// (value &amp; Left) != 0 finds Left in it.
/// </summary>
[Flags]
public enum InputType
{
    None = 0,
    Center = 1,
    Left = 2,
    Right = 4,
    Double = 8,
    Reverse = 16,
    Auto = 32,
    AutoPrevious = 64,
    AutoCurrent = 128,
    /// <summary>
    /// OptionFlags has the same value as Double, so value &amp; OptionFlags keeps only the Double
    /// bit: for Left | Double | Reverse = 26 it gives 8.
    /// </summary>
    OptionFlags = 8,
}

public enum ItemSubType
{
    GoldBooster2X30 = 4,
    GoldBooster2X60 = 5,
    ExpBooster2X30 = 6,
    ExpBooster2X60 = 7,
    GachaTicket = 8,
    /// <summary>
    /// Start/End pairs mark blocks of ids: 11 to 100 for game boosters, 101 to 200 for characters
    /// and 201 to 300 for treasures. GameHp20 sits on the start bound itself, so it belongs to its
    /// block only when the start is counted in. Both names share 11, so Enum.ToString on 11 may
    /// return either name.
    /// </summary>
    GameBoosterStartIndex = 11,
    GameHp20 = 11,
    GameFastStart = 12,
    GameContinue = 13,
    GameBoosterEndIndex = 100,
    CharacterStartIndex = 101,
    CharacterEndIndex = 200,
    TreasureStartIndex = 201,
    TreasureEndIndex = 300,
}

public enum ItemType
{
    Gold = 0,
    Egg = 1,
    Jewel = 2,
    InvenItem = 3,
}

/// <summary>
/// Unlike InputType these are plain values, not bits, so only one direction is held at a time.
/// </summary>
public enum JumpDirection
{
    None = 0,
    Center = 1,
    Left = 2,
    Right = 3,
}

/// <summary>
/// Values 0 to 2 line up with Unity's built-in layers (Default, TransparentFX, Ignore Raycast); the
/// others do not, so layer and culling-mask code takes the engine's index from ToInt.
/// </summary>
public enum Layer
{
    Default = 0,
    TransparentFx = 1,
    IgnoreRaycast = 2,
    Water = 3,
    Ui = 4,
    Game = 5,
    Ambient = 6,
    GameUi = 7,
    Tutorial = 8,
}

/// <summary>
/// Character slots are not contiguous: Character10 is 23 but Character11 is 57. Character01 plus 10
/// is 24, which is Treasures, not Character11.
/// </summary>
public enum LoginResultIndexType
{
    Id = 0,
    PushType = 1,
    SocialList = 2,
    LoginComboCount = 3,
    Nickname = 4,
    Point = 5,
    Gold = 6,
    Jewel = 7,
    Egg = 8,
    Item = 9,
    Mission = 10,
    NewMailCount = 11,
    Exp = 12,
    JackpotValue = 13,
    Character01 = 14,
    Character02 = 15,
    Character03 = 16,
    Character04 = 17,
    Character05 = 18,
    Character06 = 19,
    Character07 = 20,
    Character08 = 21,
    Character09 = 22,
    Character10 = 23,
    Treasures = 24,
    SelectedEpisodeIndex = 25,
    EpisodeStates = 26,
    UsedItem01 = 27,
    UsedItem02 = 28,
    UsedItem03 = 29,
    UsedItem04 = 30,
    Achievements = 31,
    SelectedCharacterId = 32,
    SelectedTreasureIds = 33,
    PlayLogs = 34,
    BestRecord01 = 35,
    BestRecord02 = 36,
    BestRecord03 = 37,
    BestRecord04 = 38,
    TodayRecord01 = 39,
    TodayRecord02 = 40,
    TodayRecord03 = 41,
    TodayRecord04 = 42,
    CurrentLoginStackCount = 43,
    BestRecordInfo01 = 44,
    BestRecordInfo02 = 45,
    BestRecordInfo03 = 46,
    BestRecordInfo04 = 47,
    TutorialState = 48,
    FacebookInviteIds = 49,
    FreeRandomBoxTime = 50,
    LoginComboReward = 51,
    FacebookId = 52,
    AccumRecord01 = 53,
    AccumRecord02 = 54,
    AccumRecord03 = 55,
    AccumRecord04 = 56,
    Character11 = 57,
    Character12 = 58,
    Character13 = 59,
}

/// <summary>
/// Codes are grouped by range: negatives for break and hacking states, 1 to 4 for socket states, 5
/// to 69 for message kinds, 100 to 102 for server connection results and 1000 up for SERVER_MSG
/// codes. Socket codes run one above SOCKET_STATE: SOCKET_MSGREADY is 3 while SOCKET_STATE.MSGREADY
/// is 2.
/// </summary>
public enum MSG_TYPE
{
    DETECT_HACKING = -2,
    CONNECT_BREAK = -1,
    NONE = 0,
    SOCKET_DISCONNECT = 1,
    SOCKET_CONNECTING = 2,
    SOCKET_MSGREADY = 3,
    SOCKET_MSGWAITING = 4,
    NOTICE_1 = 5,
    NOTICE_2 = 6,
    EVENT_LIST = 7,
    PUBLIC_VALUE = 8,
    JOIN = 9,
    LOGIN = 10,
    SOCIAL_LINK = 11,
    LOGIN_SOCIAL = 12,
    LOGIN_LOSTPASS = 13,
    LOGOUT = 14,
    FRIEND_CHECK = 15,
    VALUE_GET_NICK = 16,
    VALUE_GET = 17,
    VALUE_GET_SOCIAL = 18,
    VALUE_SET = 19,
    VALUE_ADD = 20,
    VALUE_APPEND = 21,
    ARRAY_VALUE_GET = 22,
    ARRAY_VALUE_SET = 23,
    LOG_ADD = 24,
    LOG_Mid = 25,
    LOG_MAX = 26,
    LOG_PATTERN = 27,
    PAKAGE_DB = 28,
    PAKAGE_BUY = 29,
    INVEN_DB = 30,
    INVEN_NOW = 31,
    INVEN_MONEY = 32,
    INVEN_BUY = 33,
    INVEN_ADD = 34,
    INVEN_USE = 35,
    INVEN_SELL = 36,
    INVEN_DEL = 37,
    MAIL_SAND = 38,
    MAIL_LIST = 39,
    MAIL_GET = 40,
    MAIL_GET_PART = 41,
    MAIL_READ = 42,
    MAIL_DEL = 43,
    MAIL_ADMIN = 44,
    PUSH = 45,
    FIND_ID = 46,
    PARENT = 47,
    PAY_LOG = 48,
    PAY_AD_LOG = 49,
    EXIST = 50,
    COUPON = 51,
    COUPON_GET = 52,
    RANK_INFO = 53,
    RANK_MY = 54,
    GACHA_MSG = 55,
    GACHA = 56,
    FRIEND_FIND = 57,
    FRIEND_MY_LIST = 58,
    FRIEND_SAND = 59,
    FRIEND_REQ_LIST = 60,
    FRIEND_MAX_ADD = 61,
    FRIEND_ACCEPT = 62,
    FRIEND_DENIED = 63,
    FRIEND_DELETE = 64,
    FRIEND_MSG = 65,
    OFFERWALL_LIST = 66,
    OFFERWALL_INSTALL = 67,
    RAND_NICK = 68,
    KILL_ME = 69,
    SERVER_CONNECT = 100,
    SERVER_NOTFOUND = 101,
    SERVER_ALERT = 102,
    SERVER_MSG_BAD_CHUNK = 1000,
    SERVER_MSG_TYPE_NOT_FOUND = 1001,
    SERVER_MSG_EMPTY_PACKET = 1002,
    SERVER_MSG_SERVER_BUSY = 1003,
    SERVER_MSG_DUPLICATE_LOGIN = 1004,
    SERVER_MSG_BLOCK_USER = 1005,
    SERVER_MSG_FAIL = 1010,
    SERVER_MSG_LOGIN_FIRST = 1011,
    SERVER_MSG_REQ_INVALID_VAL = 1012,
    SERVER_MSG_NOT_FOUND_ID = 1013,
    SERVER_MSG_LOG_OUT_FIRST = 1014,
    SERVER_MSG_ALREADY_USE_VAL = 1015,
    SERVER_MSG_NO_PUSH_ID = 1016,
    SERVER_MSG_NO_OS_TYPE = 1017,
    SERVER_MSG_PASSWORD_WRONG = 1018,
    SERVER_MSG_NO_TASK_PERMISSION = 1019,
    SERVER_MSG_SOCIAL_TOKENS_EXPIRE = 1020,
    SERVER_MSG_DB_MAINTENANCE = 1100,
}

public enum NativeAdsType
{
    Admob = 0,
    Facebook = 1,
}

/// <summary>
/// Obstacle ids fall in two blocks, 10002 to 10008 and 19001 to 19003. Trap and Lake share names
/// with HitType but not its values: HitType.Trap is 1, ObstacleIds.Trap is 10007.
/// </summary>
public enum ObstacleIds
{
    DefaultSmall = 10002,
    DefaultBig = 10003,
    Broken = 10004,
    Moving = 10005,
    Toggle = 10006,
    Trap = 10007,
    Lake = 10008,
    Start = 19001,
    SafeSmall = 19002,
    SafeBig = 19003,
}

public enum PlayerDeadType
{
    Time = 0,
    Drowning = 1,
    Trap = 2,
}

/// <summary>
/// Popup_None is -1, so the default value 0 of a PopupListEnum field is Popup_Common, not none.
/// </summary>
public enum PopupListEnum
{
    Popup_None = -1,
    Popup_Common = 0,
    Popup_YesNo = 1,
    Popup_CharacterInfo = 2,
    Popup_Achievement = 3,
    Popup_Quest = 4,
    Popup_UserInfo = 5,
    Popup_Settings = 6,
    Popup_TreasureInfo = 7,
    Popup_NoticeAndMail = 8,
    Popup_GameStart = 9,
    Popup_FriendInvite = 10,
    Popup_FatherGift = 11,
    Popup_EpisodeSelect = 12,
    Popup_Attend = 13,
    Popup_FullScreenNotice = 14,
    Popup_IsOpenedNewSomething = 15,
    Popup_JewelShop = 16,
    Popup_GoldShop = 17,
    Popup_EggShop = 18,
    Popup_Coupon = 19,
    Popup_Ranking = 20,
    Popup_LangSelect = 21,
    Popup_TimeItemInfo = 22,
    Popup_Terms = 23,
    Popup_AttendReward = 24,
    Popup_RoulettePopup = 25,
    Popup_TreasureEquip = 26,
}

/// <summary>
/// Rank3, Rank2 and Rank1 run in reverse: Rank1 has the highest of the three values, 3.
/// </summary>
public enum RankType
{
    MyBest = 0,
    Rank3 = 1,
    Rank2 = 2,
    Rank1 = 3,
    WorldBest = 4,
    Distance = 5,
    MyPrevious = 6,
    MyAverage = 7,
}

public enum SOCKET_STATE
{
    DISCONNECT = 0,
    CONNECTING = 1,
    MSGREADY = 2,
    MSGWAITING = 3,
}

public enum SortingLayer
{
    Default = 0,
    BackgroundFar = 1,
    LakeIn = 2,
    BackgroundNear = 3,
    ObstacleFar = 4,
    ObstacleNear = 5,
    Character = 6,
    Item = 7,
    Wall = 8,
    GameUiNear = 9,
    Tutorial = 10,
}

public enum SoundDataType
{
    Bgm = 0,
    Effect = 1,
}

public enum SoundList
{
    Sound_None = 0,
    Sound_BGM_MainScene_01 = 1,
    Sound_BGM_MainScene_02 = 2,
    Sound_Effect_OpenPopup = 3,
    Sound_Effect_ClosePopup = 4,
    Sound_Effect_ButtonClick = 5,
    Sound_Effect_Coin = 6,
    Sound_Effect_GameStartButtonClicked = 7,
    Sound_BGM_EpisodeSelect = 8,
    Sound_Effect_Upper = 9,
    sound_BGM_Intro = 10,
}

public enum TouchInputType
{
    Touch = 0,
    Left = 1,
    Right = 2,
    Up = 3,
    Down = 4,
}

public enum TreasureType
{
    Invalid = 0,
    /// <summary>
    /// HpMaxPlus shares the value 1 with Retokong, so Enum.ToString on 1 may return either name.
    /// </summary>
    HpMaxPlus = 1,
    /// <summary>
    /// The first treasure id; the treasure ids run on from it.
    /// </summary>
    Retokong = 1,
    HpGainRatePlus = 2,
    HpDecreaseRateMinus = 3,
    NightJumpDistanceBonusRate = 4,
    AutoJumpCountBonus = 5,
    DoubleJumpGoldBonusRate = 6,
    ExpBonusRate = 7,
    GoldResultBonusRate = 8,
    RouletteGainBonusRate = 9,
    RandomBoxSpawnBonusRate = 10,
    BigGoldSpawnBonusRate = 11,
    BigGoldGainBonusCount = 12,
    JumpDistanceBonusRate = 13,
    TrapDamageDecrease = 14,
    ResurrectionOne = 15,
    ResurrectionTwo = 16,
}

/// <summary>
/// Same names as TreasureType but renumbered after DoubleJumpGoldBonusRate: RandomBoxSpawnBonusRate
/// is 7 here and 10 there. Casting a value between the two enums changes its meaning from 7 on.
/// </summary>
public enum TreasureTypeaasd
{
    Invalid = 0,
    HpMaxPlus = 1,
    HpGainRatePlus = 2,
    HpDecreaseRateMinus = 3,
    NightJumpDistanceBonusRate = 4,
    AutoJumpCountBonus = 5,
    DoubleJumpGoldBonusRate = 6,
    RandomBoxSpawnBonusRate = 7,
    BigGoldSpawnBonusRate = 8,
    BigGoldGainBonusCount = 9,
    JumpDistanceBonusRate = 10,
    TrapDamageDecrease = 11,
    ResurrectionOne = 12,
    ResurrectionTwo = 13,
}

public enum TutorialType
{
    None = 0,
    Start = 1,
    HardReady = 2,
    ReplayEasy = 3,
    ReplyHard = 4,
}

public enum UsedItemType
{
    GoldBooster = 0,
    ExpBooster = 1,
}

public enum WallBackgroundType
{
    Left = 0,
    Right = 1,
}

public enum BuildType
{
    Public = 0,
    Test = 1,
}

/// <summary>
/// Gauge values do not line up with CharacterSkillType: GoldParty is 0 here and 3 there, AutoJump 1
/// and 4, Magnet 2 and 5, so a gauge value plus 3 gives the skill value.
/// </summary>
public enum CharacterGaugeType
{
    GoldParty = 0,
    AutoJump = 1,
    Magnet = 2,
}

/// <summary>
/// What a character's UpgradeSkillPoint values raise; a passive skill has no value in its text.
/// </summary>
public enum CharacterSkillType
{
    Passive = 0,
    HpDecrease = 1,
    HpGain = 2,
    GoldParty = 3,
    AutoJump = 4,
    Magnet = 5,
    TrapDecrease = 6,
    DoubleJump = 7,
    ExpBonus = 8,
    GoldBonus = 9,
}

/// <summary>
/// Character ids in the Character table.
/// </summary>
public enum CharacterType
{
    Player1 = 1,
    Player2 = 2,
    Player3 = 3,
    Player4 = 4,
    Player5 = 5,
    Player6 = 6,
    Player7 = 7,
    Player8 = 8,
    Player9 = 9,
    Player10 = 10,
    Player11 = 11,
    Player12 = 12,
    Player13 = 13,
}

/// <summary>
/// Day phases of DayPostProcessing, in the order of its DayPhaseValues array.
/// </summary>
public enum DayType
{
    DAY = 0,
    EVENING = 1,
    NIGHT = 2,
    DAWN = 3,
}

public enum NetLogType
{
}

/// <summary>
/// Ad kinds of the pay_ad log; the names are sent as they are.
/// </summary>
public enum AD_TYPE
{
    band = 0,
    movie_s = 1,
    movie_e = 2,
}

/// <summary>
/// Values skip 2, 4 and 5; the step numbers in the names match their values, 0, 3 and 6.
/// </summary>
public enum IGAW_ACTIVITY_TYPE
{
    NEW_USER_STEP_0_LOGO = 0,
    DETAIL_SELECT = 1,
    NEW_USER_STEP_3_ATTRIBUTE = 3,
    NEW_USER_STEP_6_INTRO_SKIP = 6,
}

/// <summary>
/// Game modes as GameStartInfo.GameMode holds them.
/// </summary>
public enum RoomType
{
    NormalMode = 0,
}

/// <summary>
/// Shop popup pages by the value that opens them: 0 the jewel shop, 1 the gold shop, 2 the egg shop.
/// </summary>
public enum FourTapMenuType
{
    Gold = 0,
    Crystal = 1,
    Item = 2,
}

/// <summary>
/// Treasure ids by name.
/// </summary>
public enum TreasureList
{
    ReadySwitchCard = 19,
}
