/// <summary>
/// 聊天行的类型(CommonChatItem 按此显示)
/// </summary>
public enum ChatType
{
    world = 0,              // 普通发言(世界/家族)
    privateChat,            // 别人发给我的私聊
    myPrivateChat,          // 我发出的私聊
    oversea,                // 海外聊天室发言
    overseaPrivate,         // 海外私聊(别人发给我)
    myOverseaPrivate,       // 我发出的海外私聊
    chatTime,               // 时间行, 只显示时间
}
