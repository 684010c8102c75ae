/*
 * Holds game-rule values as mutable statics, plus helpers for colors, time stamps and costs.
 * Initialize resets the building and hero level caps to 1 and the evolve cap to 0, then raises
 * each one to the highest Level in its DataManager table; a missing table leaves the reset value.
 * Until Initialize runs, the field defaults apply. The color and sprite-name arrays are built
 * once, when the class loads, by the private Palette and SpriteNames helpers, with one entry per
 * quality at indexes 0 to 4.
 */
using System;
using SLGSanGuo.DataClass;
using UnityEngine;

/// <summary>
/// 游戏常量。等级上限由表算出 (Initialize)，其余是游戏规则的固定值
/// </summary>
public static class Constant
{
    #region 体力 / 花费
    public static int AP_MAX = 100;
    /// <summary>体力恢复间隔（秒）</summary>
    public static int AP_RECOVER_INTERVAL = 360;
    public static int AP_COST_OF_ROBBER = 5;
    public static int AP_COST_OF_INVADE = 10;
    /// <summary>第 n 次买体力花 n * 该值 元宝</summary>
    public static int BUY_AP_PRICE_PARAM = 20;
    public static int YUAN_BAO_COST_OF_REFRESH_SHOP = 20;
    public static int TRADER_PRICE_PARAM = 10;
    public static int TRADER_BUY_MAX = 10;
    public static int SECRET_SHOP_BUY_MAX = 10;
    public static int CREATE_FAMILY_COST = 500;
    public static int CHANGE_FAMILY_NAME_COST = 200;
    public static int FAMILY_SHOP_REFRESH_COST = 20;
    public static int FAMILY_SHOP_REFRESH_COST_ADD = 10;
    public static int HERO_PAY_MIN_JIFEN = 100;
    public static int factionBuffPrice = 50;
    public static int factionBuffTotal = 10;
    public static int factionTroopCreatePrice = 100;
    #endregion

    #region 时间
    /// <summary>神秘商店出现后开放的小时数</summary>
    public static int SECRET_SHOP_SHOW_HOURS = 1;
    /// <summary>征税间隔（秒）</summary>
    public static float COLLECT_TAX_INTERVAL = 3600f;
    /// <summary>旧版征税间隔（秒，加到服务器时间上）</summary>
    public static double COLLECT_TAX_INTERVAL_OLD = 3600;
    /// <summary>祭祀 buff 检查间隔（秒）</summary>
    public static float SACRIFICE_CHECK_INTERVAL = 1f;
    /// <summary>宠物光环持续小时数</summary>
    public static int FAMILY_PET_HALO_DURATION = 2;
    /// <summary>家族队伍出征小时数</summary>
    public static int FAMILY_TEAM_DURATION_HOURS = 8;
    /// <summary>家族战队战斗小时数</summary>
    public static int FAMILY_FIGHT_TEAM_DURATION_HOURS = 2;
    public static int FAMILY_FIGHT_TEAM_MAX_LOG = 10;
    #endregion

    #region 等级与数量
    public static int MAX_BUILDING_LEVEL = 1;
    public static int MAX_HERO_LEVEL = 1;
    public static int MAX_EVOLVE_LEVEL = 1;
    public static int MAX_HERO_GROUP_COUNT = 5;
    public static int MAX_PRE_ATTACK_CITY_FIGHT_COUNT = 3;
    public static int PK_ARMY_MAX_COUNT = 4;
    public static int HERO_START_TRAIN_LEVEL = 10;
    public static int SACRIFICE_HERO_SOUL_COUNT = 10;
    public static int ENTER_FAMILY_LEVEL = 3;
    public static int ENABLE_FAMILY_TEAM = 1;
    public static int FAMILY_PET_MAX_LEVEL = 30;
    public static int FAMILY_PET_UNLOCK_HALO_LEVEL = 5;
    public static int FAMILY_PET_EVOLVE_SKILL_LEVEL = 10;
    public static int MONEY_PACKET_VIP_LEVEL = 3;
    public static int VIP_JUMP_WAR = 2;
    public static int TAX_AVAILABLE_ROBBER_THRESHOLD = 3;
    public static int TOURNAMENT_RESET_COUNT_MAX = 1;
    /// <summary>兵种技能第 i 个在兵种几级解锁</summary>
    public static int[] SOLDIER_SKILL_UNLOCK_LEVELS = { 1, 5, 10, 15, 20 };
    #endregion

    #region 充值ID
    public static int MONTH_CARD_RECHARGE_ID = 1;
    public static int MONTH_CARD_RECHARGE_ID2 = 2;
    public static int NEW_PLAYER_GIFT_BAG_RECHARGE_ID_1 = 2001;
    public static int NEW_PLAYER_GIFT_BAG_RECHARGE_ID_3 = 2003;
    #endregion

    #region 随机文本数量
    public static int LOC_WELCOME_MAX_NUMBER = 3;
    public static int LOC_TAX_NOTE3_MAX_NUMBER = 3;
    public static int LOC_TAX_NOTE4_MAX_NUMBER = 3;
    #endregion

    #region 颜色（按品质 1~5: 白 绿 蓝 紫 橙）
    public static Color COLOR_C = ColorByteToFloat(255, 255, 255);
    public static Color COLOR_B = ColorByteToFloat(80, 200, 80);
    public static Color COLOR_A = ColorByteToFloat(60, 150, 255);
    public static Color COLOR_S = ColorByteToFloat(190, 80, 255);
    public static Color green_font_color = ColorByteToFloat(64, 160, 40);
    /// <summary>
    /// NGUI color markup: {0} is replaced by the text, and [-] ends the color.
    /// </summary>
    public static string Str_COLOR_C = "[ffffff]{0}[-]";
    public static string Str_COLOR_S = "[ff4040]{0}[-]";
    public static string Str_COLOR_Prepare = "[a0a0a0]{0}[-]";
    /// <summary>
    /// Fifteen values give five colors, one RGB triple per quality.
    /// </summary>
    public static Color[] heroFillTopColorArray = Palette(255, 255, 255, 90, 220, 90, 80, 170, 255, 200, 100, 255, 255, 170, 60);
    public static Color[] heroFillBottomColorArray = Palette(170, 170, 170, 30, 120, 30, 20, 80, 170, 110, 30, 170, 190, 90, 10);
    public static Color[] heroEvoDecorationColorArray = Palette(220, 220, 220, 80, 200, 80, 60, 150, 255, 190, 80, 255, 255, 150, 40);
    /// <summary>
    /// Same array objects as the hero arrays, so changing an element through either name changes
    /// both.
    /// </summary>
    public static Color[] propItemTopColorArray = heroFillTopColorArray;
    public static Color[] propItemBottomColorArray = heroFillBottomColorArray;
    /// <summary>
    /// Five names with suffixes 1 to 5, e.g. quality_outline_1 at index 0.
    /// </summary>
    public static string[] qualityOutlineSpriteNameArray = SpriteNames("quality_outline_{0}");
    public static string[] soulTopSpriteNameArray = SpriteNames("soul_top_{0}");
    public static string[] soulBottomSpriteNameArray = SpriteNames("soul_bottom_{0}");
    public static string[] evolutionOnceDecorationSpriteNameArray = SpriteNames("evolution_once_{0}");
    public static string[] evolutionTwiceDexorationSpriteNameArray = SpriteNames("evolution_twice_{0}");
    #endregion

    /// <summary>由表算出等级上限</summary>
    public static void Initialize()
    {
        // Reset first so a second call recomputes from the current tables instead of keeping an
        // older, higher maximum.
        MAX_BUILDING_LEVEL = 1;
        // The building cap is taken from the House level list alone.
        BuildingLevelDatas buildingLevelDatas = DataManager.GetBuildingLevelDatas((int)BuildingId.House);
        if (buildingLevelDatas != null)
        {
            // Uses the highest Level rather than the row count, so unsorted rows or gaps do not
            // matter.
            foreach (BuildingLevelData data in buildingLevelDatas.list)
            {
                MAX_BUILDING_LEVEL = Math.Max(MAX_BUILDING_LEVEL, data.Level);
            }
        }
        MAX_HERO_LEVEL = 1;
        HeroUpgradeDatas heroUpgradeDatas = DataManager.GetHeroUpgradeDatas();
        if (heroUpgradeDatas != null)
        {
            foreach (HeroUpgradeData data in heroUpgradeDatas.list)
            {
                MAX_HERO_LEVEL = Math.Max(MAX_HERO_LEVEL, data.Level);
            }
        }
        // Starts at 0, not 1, so with no evolution table the cap is 0.
        MAX_EVOLVE_LEVEL = 0;
        HeroEvolutionDatas heroEvolutionDatas = DataManager.GetHeroEvolutionDatas();
        if (heroEvolutionDatas != null)
        {
            foreach (HeroEvolutionData data in heroEvolutionDatas.list)
            {
                MAX_EVOLVE_LEVEL = Math.Max(MAX_EVOLVE_LEVEL, data.Level);
            }
        }
        // 训练场1级可培养的武将等级
        HeroTrainData firstTrainData = DataManager.GetHeroTrainData(1);
        // Without a level-1 train entry, HERO_START_TRAIN_LEVEL keeps its current value (10 by
        // default).
        if (firstTrainData != null)
        {
            HERO_START_TRAIN_LEVEL = firstTrainData.HeroLevel;
        }
    }

    #region 方法
    public static Color ColorByteToFloat(int r, int g, int b, int a = 255)
    {
        // Example: (80, 200, 80) gives about (0.314, 0.784, 0.314, 1); alpha defaults to fully
        // opaque.
        return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
    }

    /// <summary>服务器毫秒时间戳 → 本地时间</summary>
    public static DateTime StampToDateTime(long timeStamp)
    {
        // Adds the milliseconds to the Unix epoch in UTC, then converts to the device time zone,
        // so the hours returned depend on the device setting.
        return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(timeStamp).ToLocalTime();
    }

    /// <summary>加速剩余时间（秒）需要的元宝：每分钟 1 个，不足一分钟按一分钟</summary>
    public static int TimeToDiamondCost(float seconds)
    {
        // Examples: 0 or negative gives 0, 60 s gives 1, and 61 s gives ceil(1.02) = 2.
        return seconds <= 0 ? 0 : Mathf.CeilToInt(seconds / 60f);
    }

    /// <summary>每支军队可带的武将数：城市每 10 级多一个，最多 3 个</summary>
    public static int CityLevelToHeroMaxCount(int cityLevel)
    {
        // Integer division: level 9 gives 1, 15 gives 2 and 25 gives 3; 40 is clamped to 3, and
        // negative levels are clamped up to 1.
        return Mathf.Clamp(1 + cityLevel / 10, 1, 3);
    }

    public static int TranslateSkillIndexToUnlockedLevel(int index)
    {
        // Out-of-range indexes are clamped instead of throwing, so -1 gives level 1 and 7 gives
        // 20.
        return SOLDIER_SKILL_UNLOCK_LEVELS[Mathf.Clamp(index, 0, SOLDIER_SKILL_UNLOCK_LEVELS.Length - 1)];
    }

    /// <summary>队伍在创建后的下一个整点出发</summary>
    public static int TranslateTimeStampToFamilyTeamStartHour(long createTimeStamp)
    {
        // Uses local time; a team created at 23:40 gives (23 + 1) % 24 = 0.
        return (StampToDateTime(createTimeStamp).Hour + 1) % 24;
    }

    public static int TranslateTimeStampToFamilyTeamEndHour(long createTimeStamp)
    {
        // Wraps past midnight: a start hour of 20 plus 8 gives 28 % 24 = 4.
        return (TranslateTimeStampToFamilyTeamStartHour(createTimeStamp) + FAMILY_TEAM_DURATION_HOURS) % 24;
    }

    public static int TranslateTimeStampToFamilyFightTeamStartHour(long createTimeStamp)
    {
        // Fight teams use the same next-whole-hour rule as family teams.
        return TranslateTimeStampToFamilyTeamStartHour(createTimeStamp);
    }

    public static int TranslateTimeStampToFamilyFightTeamEndHour(long createTimeStamp)
    {
        // Example: start hour 23 plus 2 gives 25 % 24 = 1.
        return (TranslateTimeStampToFamilyFightTeamStartHour(createTimeStamp) + FAMILY_FIGHT_TEAM_DURATION_HOURS) % 24;
    }

    /// <summary>家族战队开战时刻（毫秒时间戳）</summary>
    public static long TranslateTimeStampToFamilyFightTeamStartTimeStamp(long createTimeStamp)
    {
        DateTime create = StampToDateTime(createTimeStamp);
        // Drops minutes and seconds, then adds an hour: a team created at 14:25 local starts at
        // 15:00 local.
        DateTime start = new DateTime(create.Year, create.Month, create.Day, create.Hour, 0, 0, DateTimeKind.Local).AddHours(1);
        // Converted back to UTC and measured from the Unix epoch, giving milliseconds in the same
        // unit StampToDateTime reads.
        return (long)(start.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
    }
    #endregion

    private static Color[] Palette(params int[] rgb)
    {
        // Integer division drops a trailing partial triple; 15 values give 5 colors.
        Color[] colors = new Color[rgb.Length / 3];
        for (int i = 0; i < colors.Length; i++)
        {
            colors[i] = ColorByteToFloat(rgb[i * 3], rgb[i * 3 + 1], rgb[i * 3 + 2]);
        }
        return colors;
    }

    private static string[] SpriteNames(string format)
    {
        // Always five entries, one for each quality from 1 to 5.
        string[] names = new string[5];
        for (int i = 0; i < names.Length; i++)
        {
            names[i] = string.Format(format, i + 1);
        }
        return names;
    }
}
