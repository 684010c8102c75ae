/*
 * Sends resource exchange, hero soul resolving, altar sacrifice and target-reward requests through
 * Instance.CallRequest, converting HeroId values to int.
 */
using GOLib.Tool;
using UnityEngine;
using SimpleJson;

public partial class NetworkManager
{
    /// <summary>
    /// 资源兑换方法.
    /// </summary>
    /// <param name="exchangeId">资源兑换Id</param>
    /// <param name="callback">回调方法</param>
    public static void ActivityExchange(int exchangeId, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // The exchange id goes as "swapid".
        request["swapid"] = exchangeId;
        Instance.CallRequest("game.activityHandler.swapAction", request, callback);
    }

    /// <summary>
    /// 进入活动界面，请求数据.
    /// </summary>
    /// <param name="callback">回调方法</param>
    public static void RequestActivityExchangeDatas(System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // Empty payload on the swapData route.
        Instance.CallRequest("game.activityHandler.swapData", request, callback);
    }

    /// <summary>
    /// 燃灯中兑换资源.
    /// </summary>
    /// <param name="heroId">英雄Id</param>
    /// <param name="heroSoulCount">碎片数量</param>
    /// <param name="callback">回调方法</param>
    public static void ResolveHeroSoul(HeroId heroId, int heroSoulCount, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // The HeroId becomes soulid, with the count as soulnum.
        request["soulid"] = System.Convert.ToInt32(heroId);
        request["soulnum"] = heroSoulCount;
        Instance.CallRequest("game.propHandler.resolveSoul", request, callback);
    }

    /// <summary>
    /// 武将祭坛处献祭.
    /// </summary>
    /// <param name="heroId">献祭武将Id</param>
    /// <param name="callback">回调方法</param>
    public static void HeroSacrifice(HeroId heroId, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // The HeroId goes as "hid".
        request["hid"] = System.Convert.ToInt32(heroId);
        Instance.CallRequest("game.buildingHandler.altarSacrifice", request, callback);
    }

    /// <summary>
    /// 获取目标完成领取礼包.
    /// </summary>
    /// <param name="callback">回调方法</param>
    public static void GainGuideTargetReward(System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // Empty payload on the newTargetReward route.
        Instance.CallRequest("game.activityHandler.newTargetReward", request, callback);
    }
}
