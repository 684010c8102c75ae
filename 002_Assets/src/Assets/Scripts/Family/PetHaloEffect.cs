/// <summary>
/// 宠物Buff数据
/// </summary>
public class PetHaloEffect
{
    /// <summary>
    /// 宠物Id
    /// </summary>
    public int petId;

    /// <summary>
    /// 剩余触发次数
    /// </summary>
    public int leftCount;

    /// <summary>
    /// 上一次满足触发条件的时间点
    /// </summary>
    public long lastActiveTime;
}
