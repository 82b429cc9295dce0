/*
 * Defines the game's shared enumerations: aspect ratios, music and sound ids, engine, gear and
 * terrain kinds, machine types and colours, effects, debug menu pages, map objects, UI parts and
 * race items. Most are Serializable, and Unity stores serialized enum fields by their integer
 * value. Changing a member's number therefore changes what existing scenes and assets read back.
 * eMapObject and eUI pack a category in the high byte and an index in the low byte.
 */
using System;

/// <summary>
/// Unknown is 0, the value an unset field holds.
/// </summary>
[Serializable]
public enum eAspectRatio {
    Unknown = 0,
    ratio16_9 = 1,
    ratio16_10 = 2,
    ratio4_3 = 3,
}

[Serializable]
public enum eBGM {
    ID001_Home = 0,
    ID002_Main = 1,
}

[Serializable]
public enum eEngineType {
    v4 = 0,
    v2 = 1,
    st2 = 2,
}

/// <summary>
/// Each effect family keeps its own block of ten numbers (smoke from 10, dig from 20, up to brake
/// from 60), so a new variant fits in its block without renumbering the others.
/// </summary>
[Serializable]
public enum eFx {
    none = 0,
    fx_hit_1 = 1,
    fx_hit_2 = 2,
    fx_smoke_1 = 10,
    fx_smoke_2 = 11,
    fx_dig_1 = 20,
    fx_dig_2 = 21,
    fx_dig_3 = 22,
    fx_dig_4 = 23,
    fx_missile_1 = 30,
    fx_missile_2 = 31,
    fx_missile_3 = 32,
    fx_missile_4 = 33,
    fx_slip_1 = 40,
    fx_slip_2 = 41,
    fx_get_1 = 50,
    fx_get_2 = 51,
    fx_get_3 = 52,
    fx_get_4 = 53,
    fx_get_5 = 54,
    fx_get_6 = 55,
    fx_brake_1 = 60,
    fx_brake_2 = 61,
    fx_speed_1 = 100,
    fx_test_1 = 999,
    fx_test_2 = 1000,
}

/// <summary>
/// Each manual value equals its gear count, and auto is 0, the default for an unset field.
/// </summary>
[Serializable]
public enum eGearType {
    auto = 0,
    gear_3 = 3,
    gear_5 = 5,
}

[Serializable]
public enum eGroundType {
    none = 0,
    one = 1,
    two = 2,
    three = 3,
    four = 4,
}

public enum eInGameDebugMenu {
    close = 0,
    root = 1,
    root_damage = 2,
    root_se = 3,
    root_lightcolor = 4,
    child = 5,
    child_speed = 6,
}

[Serializable]
public enum eMachineColor {
    Color00 = 0,
    Color01 = 1,
    Color02 = 2,
    Color03 = 3,
    Color04 = 4,
    Color05 = 5,
    Color06 = 6,
    Color07 = 7,
}

[Serializable]
public enum eMachineType {
    TwinDrillStar = 0,
    Mogu = 1,
    WoodyWonder = 2,
    KongBattler = 3,
    SingleDriller = 4,
    Takoashi = 5,
    RollerBattler = 6,
    ShellBall = 7,
}

/// <summary>
/// The category is read with value &amp; mask4category. Example: obstacle_three is 0x0203, and
/// masking gives 0x0200, obstacle. Categories are whole numbers rather than single bits: reserve
/// (0x0300) contains item's 0x0100 bit. For that reason a category test compares the masked value
/// for equality, since a bit test for item would also match reserve.
/// </summary>
[Serializable]
[Flags]
public enum eMapObject {
    none = 0,
    mask4category = 0xFF00,
    item = 0x0100,
    obstacle = 0x0200,
    reserve = 0x0300,
    treasure = 0x0400,
    bonus = 0x0500,

    item_one = item + 1,
    item_two = item + 2,
    item_three = item + 3,
    item_four = item + 4,
    item_five = item + 5,
    item_six = item + 6,
    item_seven = item + 7,
    item_eight = item + 8,
    item_nine = item + 9,
    item_ten = item + 10,
    item_eleven = item + 11,

    obstacle_one = obstacle + 1,
    obstacle_two = obstacle + 2,
    obstacle_three = obstacle + 3,
    obstacle_four = obstacle + 4,
    obstacle_five = obstacle + 5,
    obstacle_six = obstacle + 6,
    obstacle_seven = obstacle + 7,
    obstacle_eight = obstacle + 8,
    obstacle_nine = obstacle + 9,
    obstacle_ten = obstacle + 10,
    obstacle_eleven = obstacle + 11,
    obstacle_twelve = obstacle + 12,
    obstacle_thirteen = obstacle + 13,
    obstacle_fourteen = obstacle + 14,
    obstacle_fifteen = obstacle + 15,
    obstacle_sixteen = obstacle + 16,
    obstacle_seventeen = obstacle + 17,
    obstacle_eighteen = obstacle + 18,
    obstacle_nineteen = obstacle + 19,
    obstacle_twenty = obstacle + 20,
    obstacle_twentyone = obstacle + 21,
    obstacle_twentytwo = obstacle + 22,
    obstacle_twentythree = obstacle + 23,
    obstacle_twentyfour = obstacle + 24,
    obstacle_twentyfive = obstacle + 25,
    obstacle_twentysix = obstacle + 26,
    obstacle_twentyseven = obstacle + 27,
    obstacle_twentyeight = obstacle + 28,

    reserve_one = reserve + 1,
    reserve_two = reserve + 2,
    reserve_three = reserve + 3,
    reserve_four = reserve + 4,
    reserve_five = reserve + 5,

    treasure_one = treasure + 1,
    treasure_two = treasure + 2,
    treasure_three = treasure + 3,
    treasure_four = treasure + 4,
    treasure_five = treasure + 5,

    bonus_one = bonus + 1,
    bonus_two = bonus + 2,
    bonus_three = bonus + 3,
    bonus_four = bonus + 4,
    bonus_five = bonus + 5,
    bonus_six = bonus + 6,
    bonus_seven = bonus + 7,
    bonus_eight = bonus + 8,
    bonus_nine = bonus + 9,
    bonus_ten = bonus + 10,
}

/// <summary>
/// Values run consecutively in list order. The three numbered sand digging sounds are appended at
/// 48 to 50, away from ID008_Dig_Sand.
/// </summary>
[Serializable]
public enum eSoundEffect {
    ID001_Select = 0,
    ID002_Touch = 1,
    ID003_Scroll = 2,
    ID004_CountDown = 3,
    ID005_Goal = 4,
    ID006_EngineIdol_4v = 5,
    ID006_EngineIdol_2v = 6,
    ID006_EngineIdol_2s = 7,
    /// <summary>
    /// The run sounds form three blocks of five consecutive values, gears 1 to 5 in order. A member
    /// is its block's start plus gear minus 1: the 2v block starts at 13, so gear 3 is 15.
    /// </summary>
    ID007_EngineRun_4v_Gear1 = 8,
    ID007_EngineRun_4v_Gear2 = 9,
    ID007_EngineRun_4v_Gear3 = 10,
    ID007_EngineRun_4v_Gear4 = 11,
    ID007_EngineRun_4v_Gear5 = 12,
    ID007_EngineRun_2v_Gear1 = 13,
    ID007_EngineRun_2v_Gear2 = 14,
    ID007_EngineRun_2v_Gear3 = 15,
    ID007_EngineRun_2v_Gear4 = 16,
    ID007_EngineRun_2v_Gear5 = 17,
    ID007_EngineRun_2s_Gear1 = 18,
    ID007_EngineRun_2s_Gear2 = 19,
    ID007_EngineRun_2s_Gear3 = 20,
    ID007_EngineRun_2s_Gear4 = 21,
    ID007_EngineRun_2s_Gear5 = 22,
    ID008_Dig_Sand = 23,
    ID008_Dig_Dirt = 24,
    ID008_Dig_Clay = 25,
    ID008_Dig_Magma = 26,
    ID009_EnergyEmpty = 27,
    ID010_Dive = 28,
    ID011_Brake = 29,
    ID012_MissileLaunch = 30,
    ID013_MissileHit = 31,
    ID014_NetLaunch = 32,
    ID015_NetCaptured = 33,
    ID016_Nitro = 34,
    ID017_Big = 35,
    ID018_Thunder = 36,
    ID019_Crash = 37,
    ID020_EnergyDrain = 38,
    ID021_EnergyRecover = 39,
    ID022_GetTreasure = 40,
    ID023_RouletteStart = 41,
    ID024_RouletteEnd = 42,
    ID025_GetCoin = 43,
    ID026_DropItem = 44,
    ID027_GetItem = 45,
    ID028_Ambulance = 46,
    ID029_GetBonus = 47,
    ID008_Dig_Sand_1 = 48,
    ID008_Dig_Sand_2 = 49,
    ID008_Dig_Sand_3 = 50,
}

/// <summary>
/// These member names reappear as the per-terrain field names in the gear tuning models.
/// </summary>
[Serializable]
public enum eTerrain {
    none = 0,
    magma = 1,
    nendo = 2,
    tsuchi = 3,
    suna = 4,
}

/// <summary>
/// Laid out like eMapObject, e.g. game_goal is 0x0107. menu (0x0300) includes game's 0x0100 bit, so
/// a group test masks with 0xFF00 and compares for equality.
/// </summary>
[Serializable]
[Flags]
public enum eUI {
    none = 0,
    game = 0x0100,
    menu = 0x0300,

    game_marker = game + 1,
    game_slot = game + 2,
    game_main_hud = game + 3,
    game_userinput = game + 4,
    game_pit = game + 5,
    game_start = game + 6,
    game_goal = game + 7,
    game_wipewindow = game + 8,

    menu_userdata = menu + 1,
    menu_multi_userdata = menu + 2,
}

/// <summary>
/// The race items won from treasure slots; the values are the item ids kept in GameSceneData.itemList.
/// </summary>
[Serializable]
public enum eRaceItem {
    none = 0,
    missile = 1,
    dash = 2,
    net = 3,
    /// <summary>
    /// giant is 5 and no member has the value 4, so the ids are not a dense range.
    /// </summary>
    giant = 5,
}
