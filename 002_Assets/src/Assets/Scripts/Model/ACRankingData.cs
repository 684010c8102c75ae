/// <summary>
/// 攻城(势力战)击杀排行的一行.
/// </summary>
public class ACRankingData
{
    /// <summary>
    /// The caller fills every field. The class adds no checks and no defaults beyond zero and null.
    /// </summary>
    public int ranking;
    public int koUid;
    public string playerName;
    public int playerIcon;
    public int nkill;
    public int teamid;
}
