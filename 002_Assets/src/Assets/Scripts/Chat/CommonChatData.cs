/*
 * Holds one chat line for display. FromJson builds a world-type line from a server object: uid,
 * nick, words and time are read without a key check, while headIcon and vip default to 0 when
 * absent. serverId and receivePlayerName are never set there, so they stay 0 and null unless the
 * caller fills them for other line types.
 */
using System;
using SimpleJson;

/// <summary>
/// 一条聊天(世界/家族/私聊/海外), 由 CommonChatItem 显示
/// </summary>
public class CommonChatData
{
    public ChatType chatType;
    public int uid;                     // 发言者
    public int serverId;                // 发言者所在服务器, 0 为本服
    public string playerName;           // 发言者昵称
    public string receivePlayerName;    // 我发出的私聊: 接收者昵称
    public int headIconId;
    public int vip;
    public string words;
    public long time;                   // 服务器时间(毫秒)

    /// <summary>服务器发来的一条世界/家族聊天 {uid, nick, words, time, headIcon, vip}</summary>
    public static CommonChatData FromJson(JsonObject item)
    {
        CommonChatData chat = new CommonChatData();
        chat.chatType = ChatType.world;
        chat.uid = Convert.ToInt32(item["uid"]);
        chat.playerName = Convert.ToString(item["nick"]);
        chat.words = Convert.ToString(item["words"]);
        chat.time = Convert.ToInt64(item["time"]);
        chat.headIconId = item.ContainsKey("headIcon") ? Convert.ToInt32(item["headIcon"]) : 0;
        chat.vip = item.ContainsKey("vip") ? Convert.ToInt32(item["vip"]) : 0;
        return chat;
    }
}
