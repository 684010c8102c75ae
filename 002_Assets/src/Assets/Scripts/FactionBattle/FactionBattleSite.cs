/// <summary>
/// 势力战据点(battleSummary 的 sites 一项)
/// </summary>
public class FactionBattleSite
{
    public int id;              // 据点Id(客户端: 行*100+列)
    public int type;            // 据点类型
    public FactionID factionId; // 占领的阵营
    public int troopNum1;       // 阵营1的部队数
    public int troopNum2;       // 阵营2的部队数
    public bool isPK;           // 是否正在交战
}
