/*
 * Builds chat requests for the game server: world chat, private chat with a blacklist, and
 * overseas room and private chat on chatHandler routes. Each helper fills a JsonObject and passes
 * it to Instance.CallRequest, so it is numbered, kept for resend and answered through
 * ProcessCommonCallBack like any game request. Only the world and private chat reads skip the
 * waiting mask.
 */
using GOLib.Tool;
using UnityEngine;
using SimpleJson;

public partial class NetworkManager
{
    /// <summary>
    /// 世界聊天信息更新请求.
    /// </summary>
    /// <param name="tChatTime">最近一次聊天时间, 返回数据中的"t"</param>
    /// <param name="callback">回调方法</param>
    public static void GetWorldChatData(long tChatTime, System.Action<JsonObject> callback)
    {
        // Sent with needMask false so repeated polling neither shows nor releases the mask.
        JsonObject request = new JsonObject();
        request["tChat"] = tChatTime;
        Instance.CallRequest("game.playerHandler.chatData", request, callback, false, false);
    }

    /// <summary>
    /// 发送世界聊天消息.
    /// </summary>
    /// <param name="words">聊天消息内容</param>
    /// <param name="callback">回调方法</param>
    public static void SendWorldChatData(string words, System.Action<JsonObject> callback)
    {
        // Masked send; the words go unchanged as "words".
        JsonObject request = new JsonObject();
        request["words"] = words;
        Instance.CallRequest("game.playerHandler.chatSend", request, callback);
    }

    /// <summary>
    /// 加入私聊黑名单.
    /// </summary>
    /// <param name="playerId">玩家Id</param>
    /// <param name="callback">回调方法</param>
    public static void AddPlayerToChatBlacklist(long playerId, System.Action<JsonObject> callback)
    {
        // The player id is sent as a long in "peerid".
        JsonObject request = new JsonObject();
        request["peerid"] = playerId;
        Instance.CallRequest("game.cityHandler.chatP2pBlacklistAdd", request, callback);
    }

    /// <summary>
    /// 拉取私聊黑名单.
    /// </summary>
    /// <param name="callback">回调方法</param>
    public static void GetChatBlacklist(System.Action<JsonObject> callback)
    {
        // Empty payload; the server identifies the list owner from playerUid, which is added at
        // send time.
        JsonObject request = new JsonObject();
        Instance.CallRequest("game.cityHandler.chatP2pBlacklistData", request, callback);
    }

    /// <summary>
    /// 拉取私聊数据.
    /// </summary>
    /// <param name="tChatTime">上次最近私聊时间</param>
    /// <param name="callback">回调方法</param>
    public static void GetPrivateChatData(long tChatTime, System.Action<JsonObject> callback)
    {
        // lasttime carries the newest private chat time the caller has, and the read is unmasked.
        JsonObject request = new JsonObject();
        request["lasttime"] = tChatTime;
        Instance.CallRequest("game.cityHandler.chatP2pLog", request, callback, false, false);
    }

    /// <summary>
    /// 发送私聊数据.
    /// </summary>
    /// <param name="senderPlayerId">自己Id</param>
    /// <param name="senderContent">发送话语</param>
    /// <param name="senderHeadIcon">自己头像Id</param>     
    /// <param name="senderName">自己昵称</param>
    /// <param name="senderVip">自己vip等级</param>
    /// <param name="receiverPlayerId">接收者Id</param>
    /// <param name="receiverHeadIcon">接收者头像Id</param>
    /// <param name="receiverName">接收者昵称</param>
    /// <param name="receiverVip">VIP标志/null</param>
    /// <param name="callback">回调方法</param>
    public static void SendPrivateChatData(int senderPlayerId, string senderContent, int senderHeadIcon, string senderName, int senderVip,
        int receiverPlayerId, int receiverHeadIcon, string receiverName, int receiverVip, int receiverServerId, System.Action<JsonObject> callback)
    {
        // Nests both parties' profiles under data.send and data.recv and repeats the receiver id
        // at the top as recvuid. receiverServerId appears only as recv.serverid.
        JsonObject request = new JsonObject();
        
        JsonObject sender = new JsonObject();
        sender["uid"] = senderPlayerId;
        sender["content"] = senderContent;
        sender["headIcon"] = senderHeadIcon;
        sender["nick"] = senderName;
        sender["vip"] = senderVip;

        JsonObject receiver = new JsonObject();
        receiver["uid"] = receiverPlayerId;
        receiver["headIcon"] = receiverHeadIcon;
        receiver["nick"] = receiverName;
        receiver["vip"] = receiverVip;
        receiver["serverid"] = receiverServerId;

        request["recvuid"] = receiverPlayerId;
        request["data"] = new JsonObject();
        (request["data"] as JsonObject)["send"] = sender;
        (request["data"] as JsonObject)["recv"] = receiver;

        Instance.CallRequest("game.cityHandler.chatP2pSend", request, callback);
    }

    /// <summary>
    /// 标记私聊已读时间.
    /// </summary>
    /// <param name="callback">回调方法</param>
    public static void MarkPrivateChatReadTime(System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // Empty payload on the domestic chatP2pRead route.
        Instance.CallRequest("game.cityHandler.chatP2pRead", request, callback);
    }

	/// <summary>
	/// 发送海外聊天消息.
	/// </summary>
	/// <param name="roomId">房间Id</param>
	/// <param name="chatText">发送话语</param>
	/// <param name="callback">回调方法</param>
	public static void SendOverSeaChatData(int roomId, string chatText, System.Action<JsonObject> callback)
    {
        // Overseas chat uses room id "rid" and "text" on chatHandler.
        JsonObject request = new JsonObject();
        request["rid"] = roomId;
        request["text"] = chatText;
        Instance.CallRequest("game.chatHandler.chatRoomSend", request, callback);
    }


	/// <summary>
	/// 拉取海外聊天数据.
	/// </summary>
	/// <param name="roomId">房间Id</param>
	/// <param name="tChatTime">上次最近世界聊天时间</param>
	/// <param name="callback">回调方法</param>
	public static void GetOverSeaChatDatas(int roomId, long tChatTime, System.Action<JsonObject> callback)
    {
        // Unlike the domestic world chat read, this read shows the waiting mask.
        JsonObject request = new JsonObject();
        request["rid"] = roomId;
        request["tChat"] = tChatTime;
        Instance.CallRequest("game.chatHandler.chatRoomGetMessage", request, callback);
    }

	/// <summary>
	/// 发送海外私聊数据.
	/// </summary>
    /// <param name="senderPlayerId">自己Id</param>
	/// <param name="senderContent">发送话语</param>
	/// <param name="senderHeadIcon">自己头像Id</param>     
	/// <param name="senderName">自己昵称</param>
	/// <param name="senderVip">自己vip等级</param>
	/// <param name="senderFamily">自己家族</param>
	/// <param name="senderCityLevel">自己城池等级</param>
    /// <param name="receiverPlayerId">接收者Id</param>
	/// <param name="receiverHeadIcon">接收者头像Id</param>
	/// <param name="receiverName">接收者昵称</param>
	/// <param name="receiverVip">vip标志/null</param>
    /// <param name="receiverFamily">接收者家族</param>
    /// <param name="receiverCityLevel">接收者城池等级</param>
	/// <param name="callback">回调方法</param>
	public static void SendOverSeaPrivateChatData(string senderPlayerId, string senderContent, int senderHeadIcon, string senderName, int senderVip, string senderFamily, int senderCityLevel,
        string receiverPlayerId, int receiverHeadIcon, string receiverName, int receiverVip, string receiverFamily, int receiverCityLevel, System.Action<JsonObject> callback)
    {
        // Overseas ids are strings. The text goes both at the top and in data.send.content, and
        // family and city level replace the domestic server id.
        JsonObject request = new JsonObject();
        request["senduid"] = senderPlayerId;
        request["recvuid"] = receiverPlayerId;
        request["text"] = senderContent;

        JsonObject sender = new JsonObject();
        sender["uid"] = senderPlayerId;
        sender["content"] = senderContent;
        sender["headIcon"] = senderHeadIcon;
        sender["nick"] = senderName;
        sender["vip"] = senderVip;
        sender["family"] = senderFamily;
        sender["cityLevel"] = senderCityLevel;

        JsonObject receiver = new JsonObject();
        receiver["uid"] = receiverPlayerId;
        receiver["headIcon"] = receiverHeadIcon;
        receiver["nick"] = receiverName;
        receiver["vip"] = receiverVip;
        receiver["family"] = receiverFamily;
        receiver["cityLevel"] = receiverCityLevel;

        request["recvuid"] = receiverPlayerId;
        request["data"] = new JsonObject();
        (request["data"] as JsonObject)["send"] = sender;
        (request["data"] as JsonObject)["recv"] = receiver;
        // Logs the whole payload, chat text included, before sending.
        Debug.LogWarning(request.ToString());
        Instance.CallRequest("game.chatHandler.chatP2pSend", request, callback);
    }

	/// <summary>
	/// 拉取海外私聊数据.
	/// </summary>
    /// <param name="tChatTime">上次最近私聊时间</param>
	/// <param name="callback">回调方法</param>
	public static void GetOverSeaPrivateChatData(long tChatTime, System.Action<JsonObject> callback)
    {
        // Overseas private chat read on chatHandler; masked, unlike GetPrivateChatData.
        JsonObject request = new JsonObject();
        request["lasttime"] = tChatTime;
        Instance.CallRequest("game.chatHandler.chatP2pGetMessage", request, callback);
    }

	/// <summary>
	/// 标记海外私聊已读时间.
	/// </summary>
	/// <param name="callback">回调方法</param>
	public static void MarkOverSeaPrivateChatTime(System.Action<JsonObject> callback)
    {
        // Empty payload on the overseas chatP2pRead route.
        JsonObject request = new JsonObject();
        Instance.CallRequest("game.chatHandler.chatP2pRead", request, callback);
    }
}
