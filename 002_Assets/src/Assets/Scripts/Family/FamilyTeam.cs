using System;
using System.Collections.Generic;

/// <summary>
/// 家族探索队伍: 由 groupData 中 formid 相同的成员组成(FamilyUI.RefreshFamilyTeamList)
/// </summary>
public class FamilyTeam
{
    /// <summary>
    /// 探索进度条上的事件数
    /// </summary>
    public const int TEAM_EVENT_COUNT = 4;

    /// <summary>
    /// 探索途中的一个事件
    /// </summary>
    public class TeamEvent
    {
        public TeamEventType teamEventType;
    }

    public long teamId;             // 队伍Id(formid), 也是组队时间戳; 0 为待新建的队伍
    public int index;               // 队伍序号, 0 表示已结束不显示
    public int teamScore;           // 成员得分之和
    public FamilyTeamState familyTeamState;
    public List<FamilyTeamMember> familyMemberList = new List<FamilyTeamMember>();
    public List<TeamEvent> teamEventList = new List<TeamEvent>();

    /// <summary>
    /// 根据队伍Id生成探索事件, 同一队伍每次生成的结果一样
    /// </summary>
    public void GenerateTeamEvents()
    {
        teamEventList.Clear();
        Random random = new Random(Convert.ToInt32(teamId % 100000));
        int typeCount = Enum.GetValues(typeof(TeamEventType)).Length;
        for (int i = 0; i < TEAM_EVENT_COUNT; i++)
        {
            TeamEvent teamEvent = new TeamEvent();
            teamEvent.teamEventType = (TeamEventType)random.Next(typeCount);
            teamEventList.Add(teamEvent);
        }
    }
}
