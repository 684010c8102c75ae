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
}
