/// <summary>
/// 一项奖励: 物品类型, 物品ID, 数量.
/// </summary>
public class RewardData
{
    public ItemType type;
    public int id;
    public int num;

    public RewardData(ItemType whichType, int whichId, int whichNum)
    {
        type = whichType;
        id = whichId;
        num = whichNum;
    }
}
