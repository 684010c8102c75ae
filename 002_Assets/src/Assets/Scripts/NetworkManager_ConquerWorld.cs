/*
 * Builds the siege (city attack) requests: reading world, state and city data, declaring war,
 * presetting and sending troops, moving them between gates, fighting, recalling and claiming
 * rewards. Routes are split between atkcityHandler and battleHandler. Side is encoded as 2 for
 * defence and 1 for attack wherever it is sent. Helpers with a two-argument callback get the sent
 * message back with the reply. GetRechargeDatas is the exception: a blocking account-server post.
 */
using System.Collections.Generic;
using GOLib.Tool;
using UnityEngine;
using SimpleJson;

/// <summary>
/// 攻城战相关的请求内容.
/// </summary>
public partial class NetworkManager
{
	/// <summary>
	/// 获取自己同盟所在城的数据.
	/// </summary>
	/// <param name="callback">回调方法</param>
    public static void GetMyFamilyCityData(System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // Server and family ids come from Player at call time, so FamilyId must already be set.
        request["serverid"] = Player.ServerId;
        request["teamid"] = Player.FamilyId;
        Instance.CallRequest("game.atkcityHandler.getMyFamilyCityData", request, callback);
    }


	/// <summary>
	/// 获取大洲数据.
	/// </summary>
	/// <param name="callback">回调方法</param>
    public static void GetStateCityData(int stateId, System.Action<JsonObject, JsonObject> callback)
    {
        // Two-argument callback: the handler also gets this payload and can read "state" back.
        JsonObject request = new JsonObject();
        request["state"] = stateId;
        Instance.CallRequest("game.atkcityHandler.getStateCityData", request, callback);
    }


	/// <summary>
	/// 获取世界数据.
	/// </summary>
	/// <param name="callback">回调方法</param>
    public static void GetWorldCityData(System.Action<JsonObject, JsonObject> callback)
    {
        // Empty payload; the two-argument handler gets it back unchanged.
        JsonObject request = new JsonObject();
        Instance.CallRequest("game.atkcityHandler.getWorldCityData", request, callback);
    }


	/// <summary>
	/// 获取城池概况.
	/// </summary>
	/// <param name="callback">回调方法</param>
    public static void GetCitySummery(int cityId, bool isDefenceSide, System.Action<JsonObject, JsonObject> callback, int forFamilyUsed = 0, int showRecall = 0)
    {
        JsonObject request = new JsonObject();
        request["cityid"] = cityId;
        // Example: isDefenceSide true sends side 2, false sends 1. The two optional flags are
        // always sent, 0 by default.
        request["side"] = isDefenceSide ? 2 : 1;
        request["familyUsed"] = forFamilyUsed;
        request["showRecall"] = showRecall;
        Instance.CallRequest("game.atkcityHandler.getCitySummery", request, callback);
    }


	/// <summary>
	/// 对城池宣战.
	/// </summary>
	/// <param name="callback">回调方法</param>
    public static void AcDeclareWar(int cityId, bool isDefenceSide, System.Action<JsonObject> callback)
    {
        // isDefenceSide is not sent; only server, family and city ids go out.
        JsonObject request = new JsonObject();
        request["serverid"] = Player.ServerId;
        request["teamid"] = Player.FamilyId;
        request["cityid"] = cityId;
        Instance.CallRequest("game.battleHandler.acDeclareWar", request, callback);
    }

    /// <summary>
    /// 查询预先设置的部队情况.
    /// </summary>
    /// <param name="callback">回调方法</param>
    public static void GetAtkCityArmys(System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
		// Type 1 selects the attack preset, and SetAtkCityArmys writes the same type.
		request["type"] = 1; // 进攻城池部队
        Instance.CallRequest("game.battleHandler.getPreTroop", request, callback);
    }

    /// <summary>
    /// 设置攻城预设军队.
    /// </summary>
    /// <param name="troopDatas">待上阵的军队.</param>
    /// <param name="callback">回调方法</param>
    public static void SetAtkCityArmys(List<SetPreTroopData> troopDatas, System.Action<JsonObject> callback)
    {
		JsonObject request = new JsonObject();
		JsonArray array = new JsonArray();
		// Each preset becomes {sid, num, pos, heros}, heros listing the Hero ids in order. An
		// empty list sends an empty troop array.
		foreach (SetPreTroopData info in troopDatas)
		{
			JsonObject jsonObject = new JsonObject();
			jsonObject["sid"] = info.sid;
			jsonObject["num"] = info.num;
			jsonObject["pos"] = info.pos;
			JsonArray arrayHeroId = new JsonArray();
			foreach (Hero hero in info.heros)
			{
				arrayHeroId.Add(hero.Id);
			}
			jsonObject["heros"] = arrayHeroId;
			array.Add(jsonObject);
		}
		request["type"] = 1; // 进攻城池部队
		request["troop"] = array;
		Instance.CallRequest("game.battleHandler.setPreTroop", request, callback);
    }


	/// <summary>
	/// 宣战之后发军队.
	/// </summary>
	/// <param name="callback">回调方法</param>
    public static void ACSendTroop(int cityId, int gateId, bool isDefenceSide, int fightForce, int marchTokenCount, System.Action<JsonObject, JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // The march token count, gate, side and power go out together; side follows the 2/1 rule.
        request["marchToken"] = marchTokenCount;
        request["cityid"] = cityId;
        request["gate"] = gateId;
        request["side"] = isDefenceSide ? 2 : 1;
        request["power"] = fightForce;
        Instance.CallRequest("game.battleHandler.acSendTroop", request, callback);
    }


	/// <summary>
	/// 获取部队详细情况.
	/// </summary>
	/// <param name="callback">回调方法</param>
    public static void ACGetTroopDetail(int troopId, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // troopid is sent as given.
        request["troopid"] = troopId;
        Instance.CallRequest("game.atkcityHandler.getTroopDetail", request, callback);
    }


	/// <summary>
	/// 调动城门部队.
	/// </summary>
	/// <param name="callback">回调方法</param>
    public static void ACTroopTransfer(int troopId, int gateId, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // Moves a troop to another gate by id.
        request["troopid"] = troopId;
        request["gate"] = gateId;
        Instance.CallRequest("game.atkcityHandler.troopTransfer", request, callback);
    }


	/// <summary>
	/// 获取城门战前数据.
	/// </summary>
	/// <param name="callback">回调方法</param>
    public static void GetCityGatePreWarData(bool isDefenceSide, int cityId, int gateId, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // The pre-war query sends side by the 2/1 rule.
        request["cityid"] = cityId;
        request["gate"] = gateId;
        request["side"] = isDefenceSide ? 2 : 1;
        Instance.CallRequest("game.atkcityHandler.getCityGatePreWarData", request, callback);
    }


	/// <summary>
	/// 获取城门战中数据.
	/// </summary>
	/// <param name="callback">回调方法</param>
    public static void GetCityGateInWarData(bool isDefenceSide, int cityId, int gateId, System.Action<JsonObject> callback)
    {
        // The in-war query sends only city and gate; isDefenceSide is accepted but not sent.
        JsonObject request = new JsonObject();
        request["cityid"] = cityId;
        request["gate"] = gateId;
        Instance.CallRequest("game.atkcityHandler.getCityGateInWarData", request, callback);
    }


	/// <summary>
	/// 查看战况.
	/// </summary>
	/// <param name="logId">战报Id</param>
	/// <param name="callback">回调方法</param>
    public static void ACViewPklog(int logId, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // logid is sent as given.
        request["logid"] = logId;
        Instance.CallRequest("game.atkcityHandler.viewPklog", request, callback);
    }

    public static void UseMarchOrder(int troopId, int propId, int useNum, System.Action<JsonObject, JsonObject> callback)
    {
        // Two-argument callback, so the handler also sees troopid, propID and useNum.
        JsonObject request = new JsonObject();
        request["troopid"] = troopId;
        request["propID"] = propId;
        request["useNum"] = useNum;
        Instance.CallRequest("game.propHandler.useMarchOrder", request, callback);
    }


	/// <summary>
	/// 可撤军队列表.
	/// </summary>
	/// <param name="callback">回调方法</param>
    public static void RecallList(int cityId, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // Lists recallable troops for one city.
        request["cityid"] = cityId;
        Instance.CallRequest("game.atkcityHandler.recallList", request, callback);
    }


	/// <summary>
	/// 进攻方撤走部队.
	/// </summary>
	/// <param name="callback">回调方法</param>
    public static void AcRecallTroop(int cityId, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
		// Recalls by city id alone.
		request["cityid"] = cityId;
        Instance.CallRequest("game.battleHandler.acRecallTroop", request, callback);
    }


	/// <summary>
	/// 当前城池积分排行.
	/// </summary>
	/// <param name="callback">回调方法</param>
    public static void AcRankData(int cityId, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
		// AcRankData reads and AcRankReward claims, both keyed by cityid.
		request["cityid"] = cityId;
        Instance.CallRequest("game.atkcityHandler.rankData", request, callback);
    }


	/// <summary>
	/// 同盟战排名领奖.
	/// </summary>
	/// <param name="callback">回调方法</param>
    public static void AcRankReward(int cityId, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
		request["cityid"] = cityId;
        Instance.CallRequest("game.battleHandler.acRankReward", request, callback);
    }


	/// <summary>
	/// 当前城池积分情况.
	/// </summary>
	/// <param name="callback">回调方法</param>
    public static void AcDailyReward(int cityId, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
		// Daily reward claim keyed by cityid on battleHandler.
		request["cityid"] = cityId;
        Instance.CallRequest("game.battleHandler.acDailyReward", request, callback);
    }

    /// <summary>
    /// 获取当前攻城战的阶段.
    /// </summary>
    /// <param name="callback">回调方法</param>
    public static void GetAttackCityState(System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // Empty payload; a siegePhaseChanged push also updates the phase without asking.
        Instance.CallRequest("game.atkcityHandler.getPhase", request, callback);
    }

	/// <summary>
	/// 攻城战城门战前交战.
	/// </summary>
	/// <param name="callback">回调方法</param>
    public static void AttackCityPreFight(int attackTroopId, int defenderTroopId, int defenderUid, string defenderName, System.Action<JsonObject, JsonObject> callback)
    {
        // Sends both troop ids, the defender's uid and name; two-argument callback.
        JsonObject request = new JsonObject();
        request["atktroopid"] = attackTroopId;
        request["deftroopid"] = defenderTroopId;
        request["defuid"] = defenderUid;
        request["defName"] = defenderName;
        Instance.CallRequest("game.battleHandler.acSiegePreFight", request, callback);
    }
	
	/// <summary>
	/// 指定战力跟对方打攻城战.
	/// </summary>
	/// <param name="callback">回调方法</param>
	public static void AttackCityForceFight(int defenderTroopId, int defenderUid, int power, string defenderName, System.Action<JsonObject, JsonObject> callback)
    {
        // Like AttackCityPreFight, but with a power value instead of an attacking troop id.
        JsonObject request = new JsonObject();
        request["deftroopid"] = defenderTroopId;
        request["defuid"] = defenderUid;
        request["defName"] = defenderName;
        request["power"] = power;
        Instance.CallRequest("game.battleHandler.acSiegeForceFight", request, callback);
    }
	
	/// <summary>
	/// 更新进攻方战力.
	/// </summary>
	/// <param name="callback">回调方法</param>
	public static void UpdatePreFightWinnerForce(int troopId, int force, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // Overwrites a troop's recorded power with the given force.
        request["troopid"] = troopId;
        request["power"] = force;
        Instance.CallRequest("game.atkcityHandler.updatePower", request, callback);
    }

    /// <summary>
    /// 查询充值数据模型.
    /// </summary>
    /// <param name="callback">回调方法</param>
    public void GetRechargeDatas(System.Action<JsonObject> callback)
    {
        // The local channel shadows the static field with the same value. The post is unsigned,
        // blocks like every PostWebRequest call, and shows a network error dialog on failure.
        string channel = NetworkManager.GetChannelName();
        string strVersion = GetVersionText();
        string textPostData = string.Format("channel={0}&version={1}", channel, strVersion);

        callback(this.PostWebRequest(Instance.accountServerAddress, "slgRechargeData", textPostData, System.Text.Encoding.Default));
    }
}
