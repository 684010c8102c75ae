/// <summary>
/// 势力战一场交战记录(sitePkLogList / myTroopPkLogList 的 logList 一项)
/// </summary>
public class FactionPKLogData
{
    public int logID;           // 用于 pkLogReview 回放
    public int serverid1;
    public int serverid2;
    public string nick1;
    public string nick2;
    public int winner;          // 胜方: 1 或 2
    public int atkSide;         // 进攻方: 1 或 2
}
