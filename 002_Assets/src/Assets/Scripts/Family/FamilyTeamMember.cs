/// <summary>
/// 家族探索队伍成员(groupData 的一项, FamilyUI.GetFamilyTeamDataCallback 填充)
/// </summary>
public class FamilyTeamMember
{
    public int playerId;            // uid
    public string playerName;       // nick
    public long teamId;             // formid
    public int teamScore;           // formpower 队伍战力
    public int playerScore;         // heropower 个人(武将)战力
    public FamilyTeamState familyTeamState;
    public Hero playerHero;         // 派出的武将
    public FamilyTeam familyTeam;   // 所在队伍
}
