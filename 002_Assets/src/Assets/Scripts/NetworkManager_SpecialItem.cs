/*
 * Sends trader and mystic shop purchases and resets, hero-pay and share rewards, prop uses and
 * task updates through Instance.CallRequest. Prop helpers send the PropId as an int propID, plus
 * useNum or a target where the prop needs one. UseMigrationProp alone takes a two-argument
 * callback that also gets the sent message.
 */
using GOLib.Tool;
using UnityEngine;
using SimpleJson;

public partial class NetworkManager
{
    /// <summary>
    /// 兑换特卖数据.
    /// </summary>
    /// <param name="traderDataId">特卖ID</param>
    /// <param name="callback">回调方法</param>
    public static void BuyExclusiveShopItem(int traderDataId, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // The trader item id goes as "buyid".
        request["buyid"] = traderDataId;
        Instance.CallRequest("game.shopHandler.traderBuy", request, callback);
    }

    /// <summary>
    /// 重置商人购买道具次数.
    /// </summary>
    /// <param name="callback">回调方法</param>
    public static void ResetTraderBuyCount(System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // Empty payload on the trader reset route.
        Instance.CallRequest("game.shopHandler.traderReset", request, callback);
    }

    /// <summary>
    /// 重置神秘商人购买道具次数.
    /// </summary>
    /// <param name="callback">回调方法</param>
    public static void ResetSecretShopBuyCount(System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // The mystic shop uses its own mysticShopHandler routes.
        Instance.CallRequest("game.mysticShopHandler.reset", request, callback);
    }

    /// <summary>
    /// 购买神秘商店物品.
    /// </summary>
    /// <param name="secretShopDataId">神秘商店Id</param>
    /// <param name="callback">回调方法</param>
    public static void BuySecretShopItem(int secretShopDataId, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // The mystic shop item id goes as "pid".
        request["pid"] = secretShopDataId;
        Instance.CallRequest("game.mysticShopHandler.buy", request, callback);
    }

    /// <summary>
    /// 群雄交易所的数据请求.
    /// </summary>
    /// <param name="callback">回调方法</param>
    public static void HeroPayInfo(System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // Empty payload on the heroPayInfo route.
        Instance.CallRequest("game.activityHandler.heroPayInfo", request, callback);
    }

    /// <summary>
    /// 领取群雄交易所元宝奖励.
    /// </summary>
    /// <param name="callback">回调方法</param>
    public static void HeroPayReward(System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // Empty payload on the heroPayReward route.
        Instance.CallRequest("game.activityHandler.heroPayReward", request, callback);
    }

    /// <summary>
    /// 分享游戏获取奖励.
    /// </summary>
    /// <param name="callback">回调方法</param>
    public static void GainShareWXReward(System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // Empty payload on the shareGameReward route.
        Instance.CallRequest("game.activityHandler.shareGameReward", request, callback);
    }

    /// <summary>
    /// 使用火腿道具的操作.
    /// </summary>
    /// <param name="propId">使用道具id</param>
    /// <param name="amount">使用道具数量</param>
    /// <param name="callback">回调方法</param>
    public static void UseHamProp(PropId propId, int amount, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // UseHamProp, UseCivilianRecruitmentProp and UseWarPreventionProp share the {propID,
        // useNum} payload and differ only in route.
        request["propID"] = System.Convert.ToInt32(propId);
        request["useNum"] = amount;
        Instance.CallRequest("game.propHandler.useHam", request, callback);
    }

    /// <summary>
    /// 使用招兵令道具的操作.
    /// </summary>
    /// <param name="propId">使用道具id</param>
    /// <param name="amount">使用道具数量</param>
    /// <param name="callback">回调方法</param>
    public static void UseCivilianRecruitmentProp(PropId propId, int amount, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // Same payload as UseHamProp, on the useRecruitOrder route.
        request["propID"] = System.Convert.ToInt32(propId);
        request["useNum"] = amount;
        Instance.CallRequest("game.propHandler.useRecruitOrder", request, callback);
    }

    /// <summary>
    /// 使用免战牌道具的操作.
    /// </summary>
    /// <param name="propId">使用道具id</param>
    /// <param name="amount">使用道具数量</param>
    /// <param name="callback">回调方法</param>
    public static void UseWarPreventionProp(PropId propId, int amount, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // Same payload, on the useNowarCard route.
        request["propID"] = System.Convert.ToInt32(propId);
        request["useNum"] = amount;
        Instance.CallRequest("game.propHandler.useNowarCard", request, callback);
    }

    /// <summary>
    /// 使用随机碎片宝箱道具的操作.
    /// </summary>
    /// <param name="propId">使用道具id</param>
    /// <param name="callback">回调方法</param>
    public static void UseRandomHeroSoulChestProp(PropId propId, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // Chest props send no amount, only the converted propID.
        request["propID"] = System.Convert.ToInt32(propId);
        Instance.CallRequest("game.propHandler.useChest", request, callback);
    }

    /// <summary>
    /// 使用随机资源道具的操作.
    /// </summary>
    /// <param name="propId">使用道具id</param>
    /// <param name="callback">回调方法</param>
    public static void UseRandomResourceProp(PropId propId, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // Same single-field payload, on the openResBox route.
        request["propID"] = System.Convert.ToInt32(propId);
        Instance.CallRequest("game.propHandler.openResBox", request, callback);
    }

    /// <summary>
    /// 使用改名卡道具的操作.
    /// </summary>
    /// <param name="propId">使用道具id</param>
    /// <param name="newPlayerName">新的玩家名字</param>
    /// <param name="callback">回调方法</param>
    public static void UseRenameCard(PropId propId, string newPlayerName, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // The new name goes as "newNick" next to the prop id.
        request["propID"] = System.Convert.ToInt32(propId);
        request["newNick"] = newPlayerName;
        Instance.CallRequest("game.propHandler.useRenameCard", request, callback);
    }

	/// <summary>
	/// 使用迁城令道具的操作.
	/// </summary>
	/// <param name="propId">使用道具id</param>
	/// <param name="cityId">目标城Id</param>
	/// <param name="callback">回调方法</param>
	public static void UseMigrationProp(PropId propId, int cityId, System.Action<JsonObject, JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // Two-argument callback, so the handler can read cityID back from the sent message.
        request["propID"] = System.Convert.ToInt32(propId);
        request["cityID"] = cityId;
        Instance.CallRequest("game.propHandler.useTransferOrder", request, callback);
    }

    public static void FinishTask(int tid, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // FinishTask and ReadTask send the same tid payload on different routes.
        request["tid"] = tid;
        Instance.CallRequest("game.taskHandler.finishTask", request, callback);
    }

    public static void ReadTask(int tid, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        request["tid"] = tid;
        Instance.CallRequest("game.taskHandler.readTask", request, callback);
    }
}
