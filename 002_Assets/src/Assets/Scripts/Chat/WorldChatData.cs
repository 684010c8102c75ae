/// <summary>
/// 一条世界聊天, 由 WorldChatItem 显示
/// </summary>
public class WorldChatData
{
    public int uid;
    public string playerName;
    public string words;
    public long time;                   // 服务器时间(毫秒)
}
