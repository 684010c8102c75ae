/*
 * Wraps many game-server actions (heroes, shops, rankings, vassals, battles, mail, pay gifts,
 * training, research, activities) as static helpers. Each fills a JsonObject and hands it to
 * Instance.CallRequest with a route, so the reply arrives later through ProcessCommonCallBack and
 * unanswered requests are resent after a reconnect. The mask is shown unless a call passes
 * needMask false. Several battle helpers turn a SoldierId-to-position map into a pkArmys array
 * without SoldierId.ID_0. CollectTaxes sends nothing.
 */
using System.Collections.Generic;
using GOLib.Tool;
using UnityEngine;
using SimpleJson;

public partial class NetworkManager
{
    /// <summary>
    /// 武将升级.
    /// </summary>
    /// <param name="id">武将Id</param>
    /// <param name="callback">回调方法</param>
    public static void HeroUpgrade(HeroId id, System.Action<JsonObject> callback)
    {
        // The HeroId is cast to int for "heroid"; the handler gets the reply whatever its code.
        JsonObject request = new JsonObject();
		request["heroid"] = (int)id;
        Instance.CallRequest("game.playerHandler.heroUpgrade", request, callback);
    }

    /// <summary>
    /// 武将进阶.
    /// </summary>
    /// <param name="id">武将Id</param>
    /// <param name="callback">回调方法</param>
    public static void HeroEvolve(HeroId id, System.Action<JsonObject> callback)
    {
        // Same payload as HeroUpgrade, on the heroEvolve route.
        JsonObject request = new JsonObject();
		request["heroid"] = (int)id;
		Instance.CallRequest("game.playerHandler.heroEvolve", request, callback);
    }

    /// <summary>
    /// 收取赋税(已废弃).
    /// </summary>
    /// <param name="callback">回调方法</param>
    public static void CollectTaxes(System.Action<JsonObject> callback)
    {
        // Only logs a warning. No request goes out and callback is never called.
        Debug.LogWarning("CollectTaxes : This method is obsolete and will do nothing");
    }

    /// <summary>
    /// 找商人获取商店数据.
    /// </summary>
    /// <param name="callback">回调方法</param>
    public static void ShopData(System.Action<JsonObject> callback)
    {
        // Empty payload; playerUid and uServerID are added by CallRequestFunc at send time.
        JsonObject request = new JsonObject();
        Instance.CallRequest("game.shopHandler.shopData", request, callback);
    }

    /// <summary>
    /// 商店购买.
    /// </summary>
    /// <param name="pos">位置</param>
    /// <param name="rid">商品资源Id</param>
    /// <param name="num">数量</param>
    /// <param name="callback">回调方法</param>
    public static void ShopBuy(int pos, int rid, int num, System.Action<JsonObject> callback)
    {
        // pos, rid and num are sent unchecked. A shortage such as gold or diamonds comes back as a
        // reply code that ProcessCommonCallBack shows in a dialog before calling back.
        JsonObject request = new JsonObject();
        request["pos"] = pos;
        request["rid"] = rid;
        request["num"] = num;
        Instance.CallRequest("game.shopHandler.shopBuy", request, callback);
    }

    /// <summary>
    /// 刷新商店数据.
    /// </summary>
    /// <param name="callback">回调方法</param>
    public static void ShopRefresh(System.Action<JsonObject> callback)
    {
        // Empty payload on the shopRefresh route.
        JsonObject request = new JsonObject();
        Instance.CallRequest("game.shopHandler.shopRefresh", request, callback);
    }

    /// <summary>
    /// 请求纳配商店数据.
    /// </summary>
    /// <param name="callback">回调方法</param>
    public static void MedalShopData(System.Action<JsonObject> callback)
    {
        // The medal shop uses arenaHandler routes, not shopHandler.
        JsonObject request = new JsonObject();
        Instance.CallRequest("game.arenaHandler.shopData", request, callback);
    }

    /// <summary>
    /// 纳配商店数据购店.
    /// </summary>
    /// <param name="pos">位置</param>
    /// <param name="rid">商品资源Id</param>
    /// <param name="num">数量</param>
    /// <param name="callback">回调方法</param>
    public static void MedalShopBuy(int pos, int rid, int num, System.Action<JsonObject> callback)
    {
        // Same payload as ShopBuy, on the arena route.
        JsonObject request = new JsonObject();
        request["pos"] = pos;
        request["rid"] = rid;
        request["num"] = num;
        Instance.CallRequest("game.arenaHandler.shopBuy", request, callback);
    }

    /// <summary>
    /// 刷新纳配商店.
    /// </summary>
    /// <param name="callback">回调方法</param>
    public static void MedalShopRefresh(System.Action<JsonObject> callback)
    {
        // Empty payload on the arena shopRefresh route.
        JsonObject request = new JsonObject();
        Instance.CallRequest("game.arenaHandler.shopRefresh", request, callback);
    }

    /// <summary>
    /// 获取玩家排行榜.
    /// </summary>
    /// <param name="rankType">排行数据类型</param>
    /// <param name="callback">回调方法</param>
    public static void GetRankingData(int rankType, System.Action<JsonObject> callback)
    {
        // The rank type goes as "rtype" unchanged.
        JsonObject request = new JsonObject();
        request["rtype"] = rankType;
        Instance.CallRequest("game.playerHandler.rankData", request, callback);
    }

    /// <summary>
    /// 获取玩家部下城列表
    /// </summary>
    /// <param name="callback">回调方法</param>
    public static void GetVassalData(System.Action<JsonObject> callback)
    {
        // Empty payload on the subUsers route.
        JsonObject request = new JsonObject();
        Instance.CallRequest("game.playerHandler.subUsers", request, callback);
    }

    /// <summary>
    /// 收取部下城的税收,消耗行动力
    /// </summary>
    /// <param name="callback">回调方法</param>
    public static void TaxVassals(System.Action<JsonObject> callback)
    {
        // Empty payload on the subTaxGet route.
        JsonObject request = new JsonObject();
        Instance.CallRequest("game.playerHandler.subTaxGet", request, callback);
    }

    /// <summary>
    /// 请求主城剿灭盗匪
    /// </summary>
    /// <param name="callback">回调方法</param>
    public static void KillVassalRebber(int tbid, System.Action<JsonObject> callback)
    {
        // tbid is sent as given. A push named upperKillRobber is handled in ProcessServerPush.
        JsonObject request = new JsonObject();
        request["tbid"] = tbid;
        Instance.CallRequest("game.playerHandler.upperKillRobber", request, callback);
    }

    /// <summary>
    /// 派兵上阵.
    /// </summary>
    /// <param name="callback">回调方法</param>
    public static void SoldierDispatch(Dictionary<SoldierId, int> changeRecordingDict, System.Action<JsonObject> callback)
    {
        // Unlike DispatchPeople, every entry is sent whatever its recorded change, with the
        // soldier's current PopulationCount from GameSystem.Soldiers; only the keys matter. An
        // empty dictionary returns without a request or callback.
        JsonObject request = new JsonObject();
        JsonArray array = new JsonArray();
        int changedCount = 0;
        foreach (KeyValuePair<SoldierId, int> keyValue in changeRecordingDict)
        {
            JsonObject jsonObject = new JsonObject();
			jsonObject["sid"] = (int)keyValue.Key;
			jsonObject["num"] = GameSystem.Soldiers[keyValue.Key].PopulationCount;
            array.Add(jsonObject);
            changedCount++;
        }
        //没有派兵改变，无需发送
        if (changedCount <= 0) return;
        request["armys"] = array;
        Instance.CallRequest("game.playerHandler.soldierDispatch", request, callback);
    }

    /// <summary>
    /// 调动武将.
    /// </summary>
    /// <param name="whichHeroList">调动武将列表</param>
    /// <param name="whichId">调动的武将兵种Id</param>
    /// <param name="callback">回调方法</param>
    public static void DispatchHeroToSoldier(List<Hero> whichHeroList, SoldierId whichId, System.Action<JsonObject> callback)
    {
        // SoldierId.ID_0 is refused with a log; nothing is sent and callback never runs.
        if (whichId == SoldierId.ID_0)
        {
            Debug.Log("DispatchHeroToSoldier : failed <(￣︶￣)>");
            return;
        }

        JsonObject request = new JsonObject();
		// armyid carries the SoldierId as an int; heroids carries the heroes' ids in list order.
		request["armyid"] = System.Convert.ToInt32(whichId);

		JsonArray array = new JsonArray();
        foreach (Hero hero in whichHeroList)
		{
			array.Add(System.Convert.ToInt32(hero.Id));
		}
        request["heroids"] = array;

        Instance.CallRequest("game.playerHandler.heroDispatch", request, callback);
    }

    public static void DispatchHeroToSoldier(List<HeroId> whichHeroIdList, SoldierId whichId, System.Action<JsonObject> callback)
    {
        // Same rule and payload as the Hero overload, built from bare HeroId values.
        if (whichId == SoldierId.ID_0)
        {
            Debug.Log("DispatchHeroToSoldier : failed <(￣︶￣)>");
            return;
        }

        JsonObject request = new JsonObject();
		request["armyid"] = System.Convert.ToInt32(whichId);

        JsonArray array = new JsonArray();
		foreach (HeroId hero in whichHeroIdList)
		{
			array.Add(System.Convert.ToInt32(hero));
		}
        request["heroids"] = array;

        Instance.CallRequest("game.playerHandler.heroDispatch", request, callback);
    }

    /// <summary>
    /// 设置pk军队上阵.
    /// </summary>
    /// <param name="callback">回调方法</param>
    public static void SetPkArmys(Dictionary<SoldierId, int> pkSoldiers, System.Action<JsonObject> callback)
    {
        // Each map entry becomes {sid, pos}, the value being the position. ID_0 keys are skipped,
        // so an empty or all-ID_0 map still sends an empty pkArmys.
        JsonObject request = new JsonObject();
        JsonArray array = new JsonArray();
        foreach (KeyValuePair<SoldierId, int> soldier in pkSoldiers)
        {
            if (soldier.Key != SoldierId.ID_0)
            {
                JsonObject jsonObject = new JsonObject();
				jsonObject["sid"] = soldier.Key;
				jsonObject["pos"] = soldier.Value;
                array.Add(jsonObject);
            }
        }
        request["pkArmys"] = array;
        Instance.CallRequest("game.playerHandler.setPkArmys", request, callback);
    }

    /// <summary>
    /// 获取攻城寻找目标.
    /// </summary>
    /// <param name="callback">回调方法</param>
    public static void InvadeFind(System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // Empty payload; the server picks the invade target.
        Instance.CallRequest("game.battleHandler.invadeFind", request, callback);
    }

    /// <summary>
    /// 攻城挑战.
    /// </summary>
    /// <param name="callback">回调方法</param>
    public static void InvadeFight(Dictionary<SoldierId, int> pkSoldiers, System.Action<JsonObject> callback)
    {
        // Same pkArmys building as SetPkArmys, sent straight with the invade.
        JsonObject request = new JsonObject();
        JsonArray array = new JsonArray();
        foreach (KeyValuePair<SoldierId, int> soldier in pkSoldiers)
        {
            if (soldier.Key != SoldierId.ID_0)
            {
                JsonObject jsonObject = new JsonObject();
				jsonObject["sid"] = soldier.Key;
				jsonObject["pos"] = soldier.Value;
                array.Add(jsonObject);
            }
        }
        request["pkArmys"] = array;
        Instance.CallRequest("game.battleHandler.invadeFight", request, callback);
    }

    /// <summary>
    /// 查询正在派出的部队.
    /// </summary>
    /// <param name="callback">回调方法</param>
    public static void ViewFormation(int peerUid, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        request["peerid"] = peerUid;
        // Sent with needMask false; peerid is the player being viewed.
        Instance.CallRequest("game.battleHandler.viewFormation", request, callback, false, false);
    }

    /// <summary>
    /// pvp战斗.
    /// </summary>
    /// <param name="callback">回调方法</param>
    public static void PVPFight(int uid, Dictionary<SoldierId, int> pkSoldiers, System.Action<JsonObject> callback)
    {
        // peerid names the opponent, followed by the usual pkArmys array.
        JsonObject request = new JsonObject();
        request["peerid"] = uid;
        JsonArray array = new JsonArray();
        foreach (KeyValuePair<SoldierId, int> soldier in pkSoldiers)
        {
            if (soldier.Key != SoldierId.ID_0)
            {
                JsonObject jsonObject = new JsonObject();
				jsonObject["sid"] = soldier.Key;
				jsonObject["pos"] = soldier.Value;
                array.Add(jsonObject);
            }
        }
        request["pkArmys"] = array;
        Instance.CallRequest("game.battleHandler.pvpFight", request, callback);
    }

    /// <summary>
    /// 新手战斗结束后提交（直接获得结果）.
    /// </summary>
    /// <param name="callback">回调方法</param>
    public static void TutorialFight(System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // Empty payload; the tutorial fight result comes back in the reply.
        Instance.CallRequest("game.battleHandler.tutorialFight", request, callback);
    }

    /// <summary>
    /// 获取部下城列表.
    /// </summary>
    /// <param name="callback">回调方法</param>
    public static void GetSubCityInfo(System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // Empty payload on the subInfo route.
        Instance.CallRequest("game.playerHandler.subInfo", request, callback);
    }

    public static void GetRobberInfo(System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // Empty payload on the robberInfo route.
        Instance.CallRequest("game.battleHandler.robberInfo", request, callback);
    }

    public static void RobberFight(int robberID, Dictionary<SoldierId, int> pkSoldiers, System.Action<JsonObject> callback)
    {
        // robberID picks the target; the army array follows the pkArmys pattern.
        JsonObject request = new JsonObject();
        request["robberID"] = robberID;
        JsonArray array = new JsonArray();
        foreach (KeyValuePair<SoldierId, int> soldier in pkSoldiers)
        {
            if (soldier.Key != SoldierId.ID_0)
            {
                JsonObject jsonObject = new JsonObject();
				jsonObject["sid"] = soldier.Key;
				jsonObject["pos"] = soldier.Value;
                array.Add(jsonObject);
            }
        }
        request["pkArmys"] = array;
        Instance.CallRequest("game.battleHandler.robberFight", request, callback);
    }

    public static void RobberSweep(int robberID, System.Action<JsonObject> callback)
    {
        // A sweep sends only robberID, with no army list.
        JsonObject request = new JsonObject();
        request["robberID"] = robberID;
        Instance.CallRequest("game.battleHandler.robberSweep", request, callback);
    }

    /// <summary>
    /// 更新新手引导数据.
    /// </summary>
    /// <param name="tutorialData">新手引导数据字符串</param>     
    /// <param name="callback">回调方法</param>
    public static void UpdateTurtorialData(string tutorialData, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // The whole tutorial state goes as one string in "content".
        request["content"] = tutorialData;
        Instance.CallRequest("game.playerHandler.tutorialUpdate", request, callback);
    }

    public static void RequestMailList(System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // Empty payload; the list comes back in the reply.
        Instance.CallRequest("game.mailHandler.requestMailList", request, callback);
    }

    public static void ReadMail(int mailId, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        request["mid"] = mailId;
        // Sent without the mask, so opening a mail does not block on the reply.
        Instance.CallRequest("game.mailHandler.readMail", request, callback, false, false);
    }

    public static void CDKeyExchange(string cdkey, System.Action<JsonObject> callback)
    {
        // serverid and uid also go in the payload, where CallRequestFunc adds them again as
        // uServerID and playerUid. Sent without the mask.
        JsonObject request = new JsonObject();
        request["serverid"] = Player.ServerId;
        request["uid"] = Player.UID;
        request["cdkey"] = cdkey;
        Instance.CallRequest("game.mailHandler.cdkeyExchange", request, callback, false, false);
    }


    public static void PvpReplay(int pkLogId, int mailId, System.Action<JsonObject> callback)
    {
        // pklogid and mid are sent together without the mask.
        JsonObject request = new JsonObject();
        request["pklogid"] = pkLogId;
        request["mid"] = mailId;
        Instance.CallRequest("game.mailHandler.pvpReplay", request, callback, false, false);
    }

    public static void GetPlayerInfo(int uid, int serverId, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        request["uid"] = uid;
        // serverid is sent only when nonzero; 0 leaves the key out.
        if (serverId != 0) request["serverid"] = serverId;
        Instance.CallRequest("game.playerHandler.playerDetail", request, callback);
    }

    public static void GetRankingFamilyInfo(int familyId, System.Action<JsonObject> callback)
    {
        // familyId is sent as "teamid".
        JsonObject request = new JsonObject();
        request["teamid"] = familyId;
        Instance.CallRequest("game.teamHandler.detail", request, callback);
    }


    public static void BootOutSubCity(int uid, int tbid, System.Action<JsonObject> callback)
    {
        // The vassal's uid goes as "subid", together with the tbid argument.
        JsonObject request = new JsonObject();
        request["subid"] = uid;
        request["tbid"] = tbid;
        Instance.CallRequest("game.playerHandler.subKick", request, callback);
    }


    public static void ChangeMyHeadIcon(int headIconId, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // The new icon id goes as "headIcon".
        request["headIcon"] = headIconId;
        Instance.CallRequest("game.playerHandler.headIconUpdate", request, callback);
    }

    /// <summary>
    /// 领取充值礼包.
    /// </summary>
    /// <param name="payId">充值礼包Id</param>
    /// <param name="callback">回调方法</param>
    public static void PayGiftRecv(int payId, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // payid names the recharge gift to claim.
        request["payid"] = payId;
        Instance.CallRequest("game.playerHandler.payGiftRecv", request, callback);
    }

    /// <summary>
    /// 领取月卡奖励.
    /// </summary>
    /// <param name="callback">回调方法</param>
    public static void MonthCardRecv(System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // MonthCardRecv and SuperMonthCardRecv differ only in route.
        Instance.CallRequest("game.activityHandler.monthCardRecv", request, callback);
    }

	/// <summary>
	/// 领取超级月卡奖励.
	/// </summary>
	/// <param name="callback">回调方法</param>
	public static void SuperMonthCardRecv(System.Action<JsonObject> callback)
	{
		JsonObject request = new JsonObject();
		Instance.CallRequest("game.activityHandler.superMCardRecv", request, callback);
	}

    public static void OpTotalPayData(System.Action<JsonObject> callback)
    {
        // Empty payload on the opTotalPayData route.
        JsonObject request = new JsonObject();
        Instance.CallRequest("game.activityHandler.opTotalPayData", request, callback);
    }

	/// <summary>
	/// 拉取每日充值数据.
	/// </summary>
	/// <param name="callback">回调方法</param>
	public static void RequestDailyRechargeData(System.Action<JsonObject> callback)
	{
		// Empty payload on the dailyPayTotalData route.
		JsonObject request = new JsonObject();
		Instance.CallRequest("game.activityHandler.dailyPayTotalData", request, callback);
	}
	
    public static void ArmyStartTraining(SoldierId id, System.Action<JsonObject> callback)
    {
        // Training goes to buildingHandler with the SoldierId as armyid, unlike ArmyCreate on
        // armyHandler.
        JsonObject request = new JsonObject();
		request["armyid"] = System.Convert.ToInt32(id);
		Instance.CallRequest("game.buildingHandler.armyTrainStart", request, callback);
    }

    public static void ArmyFinishTraining(SoldierId id, bool isInstant, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
		request["armyid"] = System.Convert.ToInt32(id);
		// isInstant is sent as 1 or 0.
		request["isInstant"] = isInstant ? 1 : 0;
        Instance.CallRequest("game.buildingHandler.armyTrainFinish", request, callback);
    }

    public static void HeroTrain(HeroId id, string whichProperty, int trainCount, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
		request["heroid"] = System.Convert.ToInt32(id);
		// The trained attribute goes as the string "studyParam", with its count in "studyCount".
		request["studyParam"] = whichProperty;
        request["studyCount"] = trainCount;
        Instance.CallRequest("game.buildingHandler.heroStudy", request, callback);
    }

    public static void ArmyStartResearch(SoldierId id, int researchType, int researchValue, System.Action<JsonObject, JsonObject> callback)
    {
        // Takes a two-argument callback, so CallRequest stores it as callback2 and the handler
        // also receives this request, where ResearchType, Soldier and ResearchValue can be read
        // back.
        JsonObject request = new JsonObject();
        request["ResearchType"] = researchType;
		request["Soldier"] = System.Convert.ToInt32(id);
		request["ResearchValue"] = researchValue;
        Instance.CallRequest("game.buildingHandler.academyResearchStart", request, callback);
    }

    public static void ArmyFinishResearch(SoldierId id, int researchType, int researchValue, bool isInstant, System.Action<JsonObject, JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        request["ResearchType"] = researchType;
		request["Soldier"] = System.Convert.ToInt32(id);
		request["ResearchValue"] = researchValue;
        // Same two-argument pattern as the start call, plus isInstant as 1 or 0.
        request["isInstant"] = isInstant ? 1 : 0;
        Instance.CallRequest("game.buildingHandler.academyResearchFinish", request, callback);
    }

    public static void JobReward(int jobId, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // jobid is the id given; JobBoxReward on the next route sends nothing.
        request["jobid"] = System.Convert.ToInt32(jobId);
        Instance.CallRequest("game.activityHandler.jobReward", request, callback);
    }

    public static void JobBoxReward(System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        Instance.CallRequest("game.activityHandler.jobBoxReward", request, callback);
    }

    /// <summary>
    /// 完成活动.
    /// </summary>
    /// <param name="actid">活动Id</param>
    /// <param name="callback">回调方法</param>
    public static void ActivityFinish(int actid, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // ActivityFinish and ActivityReward send the same actid payload on different routes.
        request["actid"] = actid;
        Instance.CallRequest("game.activityHandler.activityFinish", request, callback);
    }

    /// <summary>
    /// 领取活动奖励.
    /// </summary>
    /// <param name="actid">活动Id</param>
    /// <param name="callback">回调方法</param>
    public static void ActivityReward(int actid, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        request["actid"] = actid;
        Instance.CallRequest("game.activityHandler.activityReward", request, callback);
    }

    /// <summary>
    /// 月签到.
    /// </summary>
    /// <param name="callback">回调方法</param>
    public static void MonthCheckIn(System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // Empty payload on the monthCheckin route.
        Instance.CallRequest("game.activityHandler.monthCheckin", request, callback);
    }

    public static void EatBaoZi(System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // The route is eatBread; a push with the same name is sent to activityUI by
        // ProcessServerPush.
        Instance.CallRequest("game.activityHandler.eatBread", request, callback);
    }

    /// <summary>
    /// 领取在线奖励.
    /// </summary>
    /// <param name="callback">回调方法</param>
    public static void OnlineReward(System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // OnlineReward, BuyGrowFund and the month-card group data call all send empty payloads.
        Instance.CallRequest("game.activityHandler.onlineReward", request, callback);
    }

    /// <summary>
    /// 购买成长基金.
    /// </summary>
    /// <param name="callback">回调方法</param>
    public static void BuyGrowFund(System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        Instance.CallRequest("game.activityHandler.buyGrowFund", request, callback);
    }

    /// <summary>
    /// 获取有奖月卡数据.
    /// </summary>
    /// <param name="callback">回调方法</param>
    public static void GetMonthCardGroupPurchaseData(System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        Instance.CallRequest("game.activityHandler.monthCardGroupPurchaseData", request, callback);
    }
}
