/*
 * Reads and saves hero lineups through the battleHandler lineup routes.
 */
using GOLib.Tool;
using UnityEngine;
using SimpleJson;

/// <summary>
/// 武将编队相关请求.
/// </summary>
public partial class NetworkManager
{
    /// <summary>
    /// 获取武将编队数据.
    /// </summary>
    /// <param name="callback">回调方法</param>
    public static void GetHeroGroupData(System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        Instance.CallRequest("game.battleHandler.lineupGet", request, callback);
    }

    /// <summary>
    /// 设置武将编队数据.
    /// </summary>
    /// <param name="index">编队索引</param>
    /// <param name="heroGroupJsonData">武将编队数据</param>
    /// <param name="callback">回调方法</param>
	public static void SetHeroGroupData(int index, JsonObject heroGroupJsonData, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        request["lineid"] = index;
        request["data"] = heroGroupJsonData;
        // Logs the lineup JSON before sending.
        Debug.LogWarning("heroGroupDataString ---- " + heroGroupJsonData.ToString());
        // Passes every optional argument explicitly, all equal to the defaults: not a resend,
        // masked, not justOne, numbered.
        Instance.CallRequest("game.battleHandler.lineupSet", request, callback, false, true, false, true);
    }
}
