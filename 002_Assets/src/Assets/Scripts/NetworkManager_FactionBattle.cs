/*
 * Builds faction-battle requests for two modes chosen by FactionBattleType: the normal mode goes
 * to factionHandler routes and any other value to the same-named wfactionHandler route. Site ids
 * are converted with FactionBattleMap.SiteIDClientToServer before sending, so callers pass
 * client-side ids. Some calls take entry but ignore it and use one fixed route: the overseas data
 * and officer data reads, and the shop and officer purchases. ReEnterGameFinished also calls
 * FactionEnter and FactionBattleSummary to restore an open faction window.
 */
using GOLib.Tool;
using UnityEngine;
using SimpleJson;

/// <summary>
/// 势力战相关请求.
/// </summary>
public partial class NetworkManager
{
    /// <summary>
    /// 进入势力战.
    /// </summary>
    /// <param name="roomID">进入海外势力战用的。</param>
    /// <param name="entry">进入类型(一般、海外)</param>
    /// <param name="callback">回调方法</param>
    public static void FactionEnter(int roomID, FactionBattleType entry, System.Action<JsonObject> callback)
    {
        // Normal mode sends an empty payload. Any other type also sends roomID as "fid".
        JsonObject request = new JsonObject();
        if (entry == FactionBattleType.FactionBattleType_Normal)
        {
            Instance.CallRequest("game.factionHandler.factionEnter", request, callback);
        }
        else
        {
            request["fid"] = roomID;
            Instance.CallRequest("game.wfactionHandler.factionEnter", request, callback);
        }
    }

    /// <summary>
    /// 进入海外势力战(准备)。
    /// </summary>
    /// <param name="entry">进入类型(一般、海外)</param>
    /// <param name="callback">回调方法</param>
    public static void FactionGetOverSeaData(FactionBattleType entry, System.Action<JsonObject> callback)
    {
        // entry is not sent and not used; the route is always the overseas getWFactionData.
        JsonObject request = new JsonObject();
        Instance.CallRequest("game.wfactionHandler.getWFactionData", request, callback);
    }

    /// <summary>
    /// 拉取自己的功勋数目与商店所有内容.
    /// </summary>
    /// <param name="callback">回调方法</param>
    public static void FactionGetOfficerData(FactionBattleType entry, System.Action<JsonObject> callback)
    {
        // entry is ignored; the route is always the overseas getWFactionShopData.
        JsonObject request = new JsonObject();
        Instance.CallRequest("game.wfactionHandler.getWFactionShopData", request, callback);
    }

    /// <summary>
    /// 退出势力战.
    /// </summary>
    /// <param name="entry">进入类型(一般、海外)</param>
    /// <param name="callback">回调方法</param>
    public static void FactionLeave(FactionBattleType entry, System.Action<JsonObject> callback)
    {
        // Leaving is sent without the mask in both modes.
        JsonObject request = new JsonObject();
        if (entry == FactionBattleType.FactionBattleType_Normal)
        {
            Instance.CallRequest("game.factionHandler.factionLeave", request, callback, false, false);
        }
        else
        {
            Instance.CallRequest("game.wfactionHandler.factionLeave", request, callback, false, false);
        }
    }

    /// <summary>
    /// 加入势力战.
    /// </summary>
    /// <param name="faction">加入的势力</param>
    /// <param name="power">加入时的个人战力</param>
    /// <param name="entry">进入类型(一般、海外)</param>
    /// <param name="callback">回调方法</param>
    public static void FactionJoinBattle(int faction, int power, FactionBattleType entry, System.Action<JsonObject, JsonObject> callback)
    {
        // Normal mode sends the chosen faction and power; overseas sends only power, dropping the
        // faction argument. The two-argument handler also gets this payload.
        JsonObject request = new JsonObject();
        if (entry == FactionBattleType.FactionBattleType_Normal)
        {
            request["faction"] = faction;
            request["power"] = power;
            Instance.CallRequest("game.factionHandler.joinBattle", request, callback);
        }
        else
        {
            request["power"] = power;
            Instance.CallRequest("game.wfactionHandler.joinBattle", request, callback);
        }
    }

    /// <summary>
    /// 购买战争鼓舞。
    /// </summary>
    /// <param name="buffCount">购买数据(一般、海外)</param>
    /// <param name="entry">进入类型(一般、海外)</param>
    /// <param name="callback">回调方法</param>
    public static void FactionBuyBuff(int buffCount, FactionBattleType entry, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // buffCount is sent the same way in both modes.
        request["buffCount"] = buffCount;
        if (entry == FactionBattleType.FactionBattleType_Normal)
        {
            Instance.CallRequest("game.factionHandler.buyBuff", request, callback);
        }
        else
        {
            Instance.CallRequest("game.wfactionHandler.buyBuff", request, callback);
        }
    }

    /// <summary>
    /// 查寻据点状态.
    /// </summary>
    /// <param name="siteID">据点id</param>
    /// <param name="page">分页, 1 起始</param>
    /// <param name="entry">进入类型(一般、海外)</param>
    /// <param name="callback">回调方法</param>
    public static void FactionSiteTeams(int siteID, int faction, int page, FactionBattleType entry, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // The site id is converted to server numbering; faction and page (1-based) go as given.
        request["siteID"] = FactionBattleMap.SiteIDClientToServer(siteID);
        request["faction"] = faction;
        request["page"] = page;
        if (entry == FactionBattleType.FactionBattleType_Normal)
        {
            Instance.CallRequest("game.factionHandler.siteTeams", request, callback);
        }
        else
        {
            Instance.CallRequest("game.wfactionHandler.siteTeams", request, callback);
        }
    }

    /// <summary>
    /// 查询势力战小队详细数据
    /// </summary>
    /// <param name="troopUid">小队id</param>
    /// <param name="entry">进入类型(一般、海外)</param>
    /// <param name="callback">回调方法</param>
    public static void FactionTroopDetail(string troopUid, FactionBattleType entry, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // The troop id is a string, unlike the integer site ids.
        request["troopuid"] = troopUid;
        if (entry == FactionBattleType.FactionBattleType_Normal)
        {
            Instance.CallRequest("game.factionHandler.troopDetail", request, callback);
        }
        else
        {
            Instance.CallRequest("game.wfactionHandler.troopDetail", request, callback);
        }
    }

    /// <summary>
    /// 创建据点小队.
    /// </summary>
    /// <param name="siteID">据点id</param>
    /// <param name="freeJoin">是否自由加入</param>
    /// <param name="entry">进入类型(一般、海外)</param>
    /// <param name="callback">回调方法</param>
    public static void FactionTeamCreate(int siteID, bool freeJoin, FactionBattleType entry, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // The site id is converted, and freeJoin is sent as 1 or 0.
        request["siteID"] = FactionBattleMap.SiteIDClientToServer(siteID);
        request["freeJoin"] = freeJoin ? 1 : 0;
        if (entry == FactionBattleType.FactionBattleType_Normal)
        {
            Instance.CallRequest("game.factionHandler.teamCreate", request, callback);
        }
        else
        {
            Instance.CallRequest("game.wfactionHandler.teamCreate", request, callback);
        }
    }

    /// <summary>
    /// 申请加入据点小队.
    /// </summary>
    /// <param name="tId">小队id</param>
    /// <param name="entry">进入类型(一般、海外)</param>
    /// <param name="callback">回调方法</param>
    public static void FactionTeamApply(string tId, FactionBattleType entry, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // tid is the team id as a string, sent unchanged.
        request["tid"] = tId;
        if (entry == FactionBattleType.FactionBattleType_Normal)
        {
            Instance.CallRequest("game.factionHandler.teamApply", request, callback);
        }
        else
        {
            Instance.CallRequest("game.wfactionHandler.teamApply", request, callback);
        }
    }

    /// <summary>
    /// 拉取势力战战况.
    /// </summary>
    /// <param name="entry">进入类型(一般、海外)</param>
    /// <param name="callback">回调方法</param>
    public static void FactionBattleSummary(FactionBattleType entry, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // Empty payload, also sent by ReEnterGameFinished when the map page is open.
        if (entry == FactionBattleType.FactionBattleType_Normal)
        {
            Instance.CallRequest("game.factionHandler.battleSummary", request, callback);
        }
        else
        {
            Instance.CallRequest("game.wfactionHandler.battleSummary", request, callback);
        }
    }

    /// <summary>
    /// 拉取据点小队申请列表.
    /// </summary>
    /// <param name="pageIndex">分页, 1 起始</param>
    /// <param name="entry">进入类型(一般、海外)</param>
    /// <param name="callback">回调方法</param>
    public static void FactionTeamApplyList(int pageIndex, FactionBattleType entry, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // Only the page number is sent; the server knows whose team it is from playerUid.
        request["page"] = pageIndex;
        if (entry == FactionBattleType.FactionBattleType_Normal)
        {
            Instance.CallRequest("game.factionHandler.applyList", request, callback);
        }
        else
        {
            Instance.CallRequest("game.wfactionHandler.applyList", request, callback);
        }
    }

    /// <summary>
    /// 队长同意申请据点小队成员的请求.
    /// </summary>
    /// <param name="applyUid">待操作的申请人的uid.</param>
    /// <param name="entry">进入类型(一般、海外)</param>
    /// <param name="callback">回调方法</param>
    public static void FactionTeamApplyAgree(string applyUid, FactionBattleType entry, System.Action<JsonObject, JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // Two-argument callback, so the handler can read applyuid back from the sent message.
        request["applyuid"] = applyUid;
        if (entry == FactionBattleType.FactionBattleType_Normal)
        {
            Instance.CallRequest("game.factionHandler.applyAgree", request, callback);
        }
        else
        {
            Instance.CallRequest("game.wfactionHandler.applyAgree", request, callback);
        }
    }

    /// <summary>
    /// 移动据点小队.
    /// </summary>
    /// <param name="siteIDFrom">本次移动的起点.</param>
    /// <param name="siteIDTo">本次移动的终点.</param>
    /// <param name="array">移动路径</param>
    /// <param name="entry">进入类型(一般、海外)</param>
    /// <param name="callback">回调方法</param>
    public static void FactionTeamMove(int siteIDFrom, int siteIDTo, System.Collections.ArrayList array, FactionBattleType entry, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();

        // Both endpoints are converted to server site ids. The route cells are encoded from the
        // grid position instead.
        siteIDFrom = FactionBattleMap.SiteIDClientToServer(siteIDFrom);
        siteIDTo = FactionBattleMap.SiteIDClientToServer(siteIDTo);

        request["siteIDFrom"] = siteIDFrom;
        request["siteIDTo"] = siteIDTo;
        JsonArray jsonArray = new JsonArray();
        foreach (FactionBattleMapCell cell in array)
        {
            // Zero-based row and column become one number: (row + 1) * 100 + (column + 1).
            // Example: row 2, column 4 gives 305.
            int rowColumn = (cell.row + 1) * 100 + (cell.column + 1);
            jsonArray.Add(rowColumn);
        }
        request["route"] = jsonArray;
        if (entry == FactionBattleType.FactionBattleType_Normal)
        {
            Instance.CallRequest("game.factionHandler.teamMove", request, callback);
        }
        else
        {
            Instance.CallRequest("game.wfactionHandler.teamMove", request, callback);
        }
    }

    /// <summary>
    /// 获取据点解说列表.
    /// </summary>
    /// <param name="siteID">据点id</param>
    /// <param name="page">分页, 1 起始</param>
    /// <param name="entry">进入类型(一般、海外)</param>
    /// <param name="callback">回调方法</param>
    public static void FactionSitePkLogList(int siteID, int page, FactionBattleType entry, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // The site id is converted; page is 1-based.
        request["siteID"] = FactionBattleMap.SiteIDClientToServer(siteID);
        request["page"] = page;
        if (entry == FactionBattleType.FactionBattleType_Normal)
        {
            Instance.CallRequest("game.factionHandler.sitePkLogList", request, callback);
        }
        else
        {
            Instance.CallRequest("game.wfactionHandler.sitePkLogList", request, callback);
        }
    }

    /// <summary>
    /// 查询势力战个人战斗解说.
    /// </summary>
    /// <param name="page">分页, 1 起始</param>
    /// <param name="entry">进入类型(一般、海外)</param>
    /// <param name="callback">回调方法</param>
    public static void FactionMyTroopPkLogList(int page, FactionBattleType entry, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // Only the page is sent; the player comes from playerUid.
        request["page"] = page;
        if (entry == FactionBattleType.FactionBattleType_Normal)
        {
            Instance.CallRequest("game.factionHandler.myTroopPkLogList", request, callback);
        }
        else
        {
            Instance.CallRequest("game.wfactionHandler.myTroopPkLogList", request, callback);
        }
    }

    /// <summary>
    /// 查询据点游戏过程.
    /// </summary>
    /// <param name="logID">战斗序列号</param>
    /// <param name="entry">进入类型(一般、海外)</param>
    /// <param name="callback">回调方法</param>
    public static void FactionPKLogReview(int logID, FactionBattleType entry, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // logID is sent as given.
        request["logID"] = logID;
        if (entry == FactionBattleType.FactionBattleType_Normal)
        {
            Instance.CallRequest("game.factionHandler.pkLogReview", request, callback);
        }
        else
        {
            Instance.CallRequest("game.wfactionHandler.pkLogReview", request, callback);
        }
    }

    /// <summary>
    /// 拉取商店所有内容.
    /// </summary>
    /// <param name="entry">进入类型(一般、海外)</param>
    /// <param name="callback">回调方法</param>
    public static void GetFactionBattleShopGoodsData(FactionBattleType entry, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // entry is ignored; the route is always shopHandler.factionShopData.
        Instance.CallRequest("game.shopHandler.factionShopData", request, callback);
    }

    /// <summary>
    /// 购买商店物品。
    /// </summary>
    /// <param name="itemid">到具体商品编号</param>
    /// <param name="entry">进入类型(一般、海外)</param>
    /// <param name="callback">回调方法</param>
    public static void FactionBattleShopExchangeGoods(int itemid, FactionBattleType entry, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // entry is ignored; itemid goes to shopHandler.factionShopBuy.
        request["itemid"] = itemid;
        Instance.CallRequest("game.shopHandler.factionShopBuy", request, callback);
    }

    /// <summary>
    /// 购买官职。
    /// </summary>
    /// <param name="entry">进入类型(一般、海外)</param>
    /// <param name="callback">回调方法</param>
    public static void FactionBattleShopExchangeOfficer(FactionBattleType entry, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // entry is ignored; the payload is empty.
        Instance.CallRequest("game.shopHandler.factionOfficerBuy", request, callback);
    }

    /// <summary>
    /// 获取势力战的排行.
    /// </summary>
    /// <param name="entry">进入类型(一般、海外)</param>
    /// <param name="callback">回调方法</param>
    public static void FactionRankListGet(FactionBattleType entry, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // Empty payload; only the route depends on entry.
        if (entry == FactionBattleType.FactionBattleType_Normal)
        {
            Instance.CallRequest("game.factionHandler.rankListGet", request, callback);
        }
        else
        {
            Instance.CallRequest("game.wfactionHandler.rankListGet", request, callback);
        }
    }

    /// <summary>
    /// 领取势力战的排行奖.
    /// </summary>
    /// <param name="entry">进入类型(一般、海外)</param>
    /// <param name="callback">回调方法</param>
    public static void FactionRankRewardGet(FactionBattleType entry, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // Empty payload; only the route depends on entry.
        if (entry == FactionBattleType.FactionBattleType_Normal)
        {
            Instance.CallRequest("game.factionHandler.rankRewardGet", request, callback);
        }
        else
        {
            Instance.CallRequest("game.wfactionHandler.rankRewardGet", request, callback);
        }
    }

    /// <summary>
    /// 获取锦囊的数据.
    /// </summary>
    /// <param name="entry">进入类型(一般、海外)</param>
    /// <param name="callback">回调方法</param>
    public static void GetFactionBattleTrickBagData(FactionBattleType entry, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // Empty payload; only the route depends on entry.
        if (entry == FactionBattleType.FactionBattleType_Normal)
        {
            Instance.CallRequest("game.factionHandler.trickbagData", request, callback);
        }
        else
        {
            Instance.CallRequest("game.wfactionHandler.trickbagData", request, callback);
        }
    }

    /// <summary>
    /// 使用锦囊的补充道具的操作.
    /// </summary>
    /// <param name="propId">使用补充道具id</param>
    /// <param name="propNum">使用补充道具数量</param>
    /// <param name="entry">进入类型(一般、海外)</param>
    /// <param name="callback">回调方法</param>
    public static void FactionBattleTrickBagAdd(int propId, int propNum, FactionBattleType entry, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // propid and propnum are sent as ints.
        request["propid"] = System.Convert.ToInt32(propId);
        request["propnum"] = System.Convert.ToInt32(propNum);
        if (entry == FactionBattleType.FactionBattleType_Normal)
        {
            Instance.CallRequest("game.factionHandler.trickbagAdd", request, callback);
        }
        else
        {
            Instance.CallRequest("game.wfactionHandler.trickbagAdd", request, callback);
        }
    }

    /// <summary>
    /// 复活.
    /// </summary>
    /// <param name="uid">需要复活玩家Uid</param>
    /// <param name="propId">使用复活卡id</param>
    /// <param name="entry">进入类型(一般、海外)</param>
    /// <param name="callback">回调方法</param>
    public static void FactionBattleTrickBagRivive(string uid, int propId, FactionBattleType entry, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // reviveUid is a string and propid an int.
        request["reviveUid"] = uid;
        request["propid"] = System.Convert.ToInt32(propId);
        if (entry == FactionBattleType.FactionBattleType_Normal)
        {
            Instance.CallRequest("game.factionHandler.trickbagRevive", request, callback);
        }
        else
        {
            Instance.CallRequest("game.wfactionHandler.trickbagRevive", request, callback);
        }
    }

    /// <summary>
    /// 使用锦囊.
    /// </summary>
    /// <param name="propId">使用补充道具id</param>
    /// <param name="propNum">使用补充道具数量</param>
    /// <param name="entry">进入类型(一般、海外)</param>
    /// <param name="callback">回调方法</param>
    public static void FactionBattleTrickBagUse(int propId, int propNum, FactionBattleType entry, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        request["propid"] = System.Convert.ToInt32(propId);
        request["propnum"] = System.Convert.ToInt32(propNum);
        if (entry == FactionBattleType.FactionBattleType_Normal)
        {
            // The route depends on propId: 3002 and 3003 both go to trickbagInspire, 3004 to
            // trickbagSpeedup, 3005 to trickbagTeleport. Any other id sends nothing, and callback
            // never runs.
            switch(propId)
            {
                case 3002: Instance.CallRequest("game.factionHandler.trickbagInspire", request, callback); break;
                case 3003: Instance.CallRequest("game.factionHandler.trickbagInspire", request, callback); break;
                case 3004: Instance.CallRequest("game.factionHandler.trickbagSpeedup", request, callback); break;
                case 3005: Instance.CallRequest("game.factionHandler.trickbagTeleport", request, callback); break;
            }
        }
        else
        {
            // The overseas branch maps the same four ids to the wfactionHandler routes.
            switch (propId)
            {
                case 3002: Instance.CallRequest("game.wfactionHandler.trickbagInspire", request, callback); break;
                case 3003: Instance.CallRequest("game.wfactionHandler.trickbagInspire", request, callback); break;
                case 3004: Instance.CallRequest("game.wfactionHandler.trickbagSpeedup", request, callback); break;
                case 3005: Instance.CallRequest("game.wfactionHandler.trickbagTeleport", request, callback); break;
            }
        }
    }

    /// <summary>
    /// 获取据点建筑的数据.
    /// </summary>
    /// <param name="siteID">Site I.</param>
    /// <param name="entry">进入类型(一般、海外)</param>
    /// <param name="callback">回调方法</param>
    public static void FactionBattleGetSiteBuildingData(int siteID, FactionBattleType entry, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // Only the converted site id is sent.
        request["siteID"] = FactionBattleMap.SiteIDClientToServer(siteID);
        if (entry == FactionBattleType.FactionBattleType_Normal)
        {
            Instance.CallRequest("game.factionHandler.siteBuildingData", request, callback);
        }
        else
        {
            Instance.CallRequest("game.wfactionHandler.siteBuildingData", request, callback);
        }
    }

    /// <summary>
    /// 加载捐助据点某个建筑的资源.
    /// </summary>
    /// <param name="siteID">Site I.</param>
    /// <param name="bid">Buildingid.</param>
    /// <param name="entry">進入類型(一般、海外)</param>
    /// <param name="callback">回调方法</param>
    public static void FactionBattleGetSiteDonateLeftData(int siteID, int bid, FactionBattleType entry, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // The converted site id and the building id are sent together.
        request["siteID"] = FactionBattleMap.SiteIDClientToServer(siteID);
        request["bid"] = System.Convert.ToInt32(bid);
        if (entry == FactionBattleType.FactionBattleType_Normal)
        {
            Instance.CallRequest("game.factionHandler.siteDonateLeft", request, callback);
        }
        else
        {
            Instance.CallRequest("game.wfactionHandler.siteDonateLeft", request, callback);
        }
    }

    /// <summary>
    /// 捐助据点某个建筑的资源.
    /// </summary>
    /// <param name="siteID">Site I.</param>
    /// <param name="buildingID">Building I.</param>
    /// <param name="resourceID">Resource I.</param>
    /// <param name="num">Number.</param>
    /// <param name="entry">进入类型(一般、海外)</param>
    /// <param name="callback">回调方法</param>
    public static void FactionBattleSiteDonateResData(int siteID, int buildingID, int resourceID, int num, FactionBattleType entry, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // Site, building, resource and amount go together; only the site id is converted.
        request["siteID"] = FactionBattleMap.SiteIDClientToServer(siteID);
        request["bid"] = System.Convert.ToInt32(buildingID);
        request["rid"] = System.Convert.ToInt32(resourceID);
        request["num"] = System.Convert.ToInt32(num);
        if (entry == FactionBattleType.FactionBattleType_Normal)
        {
            Instance.CallRequest("game.factionHandler.siteDonateRes", request, callback);
        }
        else
        {
            Instance.CallRequest("game.wfactionHandler.siteDonateRes", request, callback);
        }
    }

    /// <summary>
    /// 获取据点某个建筑物的捐助记录.
    /// </summary>
    /// <param name="siteID">Site I.</param>
    /// <param name="entry">进入类型(一般、海外)</param>
    /// <param name="callback">回调方法</param>
    public static void FactionBattleGetSiteDonateLogData(int siteID, FactionBattleType entry, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // Only the converted site id is sent; no building is named.
        request["siteID"] = FactionBattleMap.SiteIDClientToServer(siteID);
        if (entry == FactionBattleType.FactionBattleType_Normal)
        {
            Instance.CallRequest("game.factionHandler.siteDonateLog", request, callback);
        }
        else
        {
            Instance.CallRequest("game.wfactionHandler.siteDonateLog", request, callback);
        }
    }

    /// <summary>
    /// 获取庖厨相关的排行榜
    /// </summary>
    /// <param name="callback">回调方法</param>
    public static void FactionBattleGetVictualerData(System.Action<JsonObject> callback)
    {
        // No entry parameter; always the normal factionHandler route.
        JsonObject request = new JsonObject();
        Instance.CallRequest("game.factionHandler.victualer", request, callback);
    }
}
