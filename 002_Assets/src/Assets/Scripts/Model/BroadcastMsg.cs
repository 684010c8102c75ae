/// <summary>
/// 滚动广播消息(rollMsg): 类型, 玩家昵称, 两个参数和剩余显示时间(秒).
/// </summary>
public class BroadcastMsg
{
    public int type;
    public string nick;
    public string value1;
    public int value2;
    public float delay;
}
