/*
 * Builds requests for family league teams on teamHandler, tournament play on arenaHandler, and the
 * VIP gift claim. Each fills a JsonObject and goes through Instance.CallRequest with the mask.
 * Enum ids are converted to int, and the tournament fight turns a SoldierId-to-position map into
 * pkArmys without SoldierId.ID_0.
 */
using System.Collections.Generic;
using GOLib.Tool;
using UnityEngine;
using SimpleJson;

public partial class NetworkManager
{
    /// <summary>
    /// 拉取战队界面数据.
    /// </summary>
    /// <param name="callback">回调方法</param>
    public static void GetFamilyFightTeamList(System.Action<JsonObject> callback)
    {
        // Empty payload on the getAllGroupInfo route.
        JsonObject request = new JsonObject();
        Instance.CallRequest("game.teamHandler.getAllGroupInfo", request, callback);
    }

    /// <summary>
    /// 拉取指定小队详细数据.
    /// </summary>
    /// <param name="teamId">小队Id</param>
    /// <param name="callback">回调方法</param>
    public static void GetFamilyFightTeamDetail(int teamId, System.Action<JsonObject> callback)
    {
        // The team id goes as "groupid" in this and the next calls.
        JsonObject request = new JsonObject();
        request["groupid"] = teamId;
        Instance.CallRequest("game.teamHandler.getGroupInfo", request, callback);
    }

    /// <summary>
    /// 拉取指定小队战报.
    /// </summary>
    /// <param name="teamId">小队Id</param>
    /// <param name="callback">回调方法</param>
    public static void GetFamilyFightTeamLog(int teamId, System.Action<JsonObject> callback)
    {
        // Requests one team's battle log.
        JsonObject request = new JsonObject();
        request["groupid"] = teamId;
        Instance.CallRequest("game.teamHandler.getGroupBattleLog", request, callback);
    }

    /// <summary>
    /// 拉取指定小队战斗详情.
    /// </summary>
    /// <param name="teamId">小队Id</param>
    /// <param name="roundId">第几轮(0~8)</param>
    /// <param name="callback">回调方法</param>
    public static void GetFamilyFightTeamBattleData(int teamId, int roundId, System.Action<JsonObject> callback)
    {
        // roundId is sent unchecked as "round".
        JsonObject request = new JsonObject();
        request["groupid"] = teamId;
        request["round"] = roundId;
        Instance.CallRequest("game.teamHandler.getGroupBattleDetail", request, callback);
    }

    /// <summary>
    /// 领取联赛奖励.
    /// </summary>
    /// <param name="callback">回调方法</param>
    public static void GainFamilyFightTeamReward(System.Action<JsonObject> callback)
    {
        // Empty payload on the drawTeamReward route.
        JsonObject request = new JsonObject();
        Instance.CallRequest("game.teamHandler.drawTeamReward", request, callback);
    }

    /// <summary>
    /// 加入小队.
    /// </summary>
    /// <param name="teamId">小队Id</param>
    /// <param name="power">玩家战力</param>
    /// <param name="soldierId">兵种Id.</param>
    /// <param name="soldierCount">参加战斗的士兵数量</param>
    /// <param name="heroList">参加战斗的武将列表</param>
    /// <param name="callback">回调方法</param>
    public static void JoinFamilyFightTeam(int teamId, int power, SoldierId soldierId, int soldierCount, List<Hero> heroList, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        request["groupid"] = teamId;
        request["power"] = power;
		request["soldierid"] = System.Convert.ToInt32(soldierId);
		request["soldierNum"] = soldierCount;
        JsonArray heroIdArray = new JsonArray();
        // A null heroList still sends an empty heroids array. Ids are sent as ints in list order.
        if (heroList != null)
        {
            for (int i = 0; i < heroList.Count; i++)
            {
				heroIdArray.Add(System.Convert.ToInt32(heroList[i].Id));
            } 
        }
        request["heroids"] = heroIdArray;
        Instance.CallRequest("game.teamHandler.applyForGroup", request, callback);
    }

    /// <summary>
    /// 退出小队.
    /// </summary>
    /// <param name="callback">回调方法</param>
    public static void QuitFamilyFightTeam(System.Action<JsonObject> callback)
    {
        // Empty payload on the quitGroup route.
        JsonObject request = new JsonObject();
        Instance.CallRequest("game.teamHandler.quitGroup", request, callback);
    }

    /// <summary>
    /// 获取锦标赛数据.
    /// </summary>
    /// <param name="callback">回调方法</param>
    public static void GetTournamentInfo(System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // Empty payload on the arena info route.
        Instance.CallRequest("game.arenaHandler.info", request, callback);
    }

    /// <summary>
    /// 重置锦标赛.
    /// </summary>
    /// <param name="callback">回调方法</param>
    public static void ResetTournament(System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // Empty payload on the arena reset route.
        Instance.CallRequest("game.arenaHandler.reset", request, callback);
    }

    /// <summary>
    /// 锦标赛领奖.
    /// </summary>
    /// <param name="id">Index.</param>
    /// <param name="callback">回调方法</param>
    public static void GetTournamentReward(int id, System.Action<JsonObject> callback)
    {
        // The box index goes as "box".
        JsonObject request = new JsonObject();
        request["box"] = id;
        Instance.CallRequest("game.arenaHandler.reward", request, callback);
    }

    /// <summary>
    /// 锦标赛开打
    /// </summary>
    /// <param name="rivalId">对方Id</param>
    /// <param name="pkSoldiers">参战士兵</param>
    /// <param name="callback">回调方法</param>
    public static void TournamentFight(int rivalId, Dictionary<SoldierId, int> pkSoldiers, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        request["rivalid"] = rivalId;
        // Same pkArmys pattern as the other fights, with the rival id beside it.
        JsonArray pkSolidersArray = new JsonArray();
        foreach (KeyValuePair<SoldierId, int> soldier in pkSoldiers)
        {
            if (soldier.Key != SoldierId.ID_0)
            {
                JsonObject jsonObject = new JsonObject();
				jsonObject["sid"] = soldier.Key;
				jsonObject["pos"] = soldier.Value;
                pkSolidersArray.Add(jsonObject);
            }
        }
        request["pkArmys"] = pkSolidersArray;
        Instance.CallRequest("game.arenaHandler.fight", request, callback);
    }

    /// <summary>
    /// 领取VIP特权.
    /// </summary>
    /// <param name="vipLevel">VIP等级</param>
    /// <param name="callback">回调方法</param>
    public static void GainVipGift(int vipLevel, System.Action<JsonObject> callback)
    {
        // The VIP level goes as "vip".
        JsonObject request = new JsonObject();
        request["vip"] = vipLevel;
        Instance.CallRequest("game.playerHandler.vipGiftGet", request, callback);
    }
}
