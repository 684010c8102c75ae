/*
 * Builds one team fight record from a server JSON object and decides whether its result may be
 * shown yet. Parse copies the fields, then compares how far the current server time has run
 * through the team's fight window with the round's share of all rounds. MakeUnknownData gives a
 * placeholder that is neither complete nor shown.
 */
using UnityEngine;
using SimpleJson;

public class TeamFightProgressData {
	public int teamId;					// 6个位随机数
	public long teamCreateTime;			// 战局创建时间-时间戳，通过该数值可以判定第几场战斗
	public int roundId;					// 战局创建时间-+50分钟所属小时的0分，必须用该时间戳判定第几场战斗
	public string attackerName;			// 挑战者姓名
	public string defencerName;			// 防守者姓名
	public bool atkIsWin;				// 挑战者是否获胜
	public bool complete;				// 已完成
	public bool needShowResult;			// 是否可以显示结果
	
	public static TeamFightProgressData Parse(JsonObject data)
	{
		TeamFightProgressData retData = new TeamFightProgressData();
		retData.teamId = System.Convert.ToInt32(data["groupid"]);
		retData.teamCreateTime = System.Convert.ToInt64(data["timestamp"]);
		retData.roundId = System.Convert.ToInt32(data["round"]);
		retData.attackerName = data["atkNick"].ToString();
		retData.defencerName = data["defNick"].ToString();
		retData.atkIsWin = 1 == System.Convert.ToInt32(data["isWin"]);
		
		// 判断是否可以显示战局结果
		int teamStartHour = Constant.TranslateTimeStampToFamilyFightTeamStartHour(retData.teamCreateTime);
		int teamEndHour = Constant.TranslateTimeStampToFamilyFightTeamEndHour(retData.teamCreateTime);
		long teamStartTimeStamp = Constant.TranslateTimeStampToFamilyFightTeamStartTimeStamp(retData.teamCreateTime);
		// The window may wrap past midnight. A start hour of 22 and an end hour of 2 give -20,
		// which is corrected to 4 hours.
		int totalHour = teamEndHour - teamStartHour;
		if( totalHour < 0 )
		{
			totalHour += 24;
		}
		long passedTimeStamp = GameSystem.GetCurrentServerTimeLong() - teamStartTimeStamp;
		// The 3600*1000 factor treats timestamps as milliseconds. Round r is revealed once the
		// elapsed fraction of the window reaches r divided by FAMILY_FIGHT_TEAM_MAX_LOG. With a 4
		// hour window and that constant at 4, round 2 shows after 2 hours.
		retData.needShowResult = ((float)passedTimeStamp / (totalHour * 3600 * 1000) >= (float)(retData.roundId) / Constant.FAMILY_FIGHT_TEAM_MAX_LOG);
		retData.complete = true;
		return retData;
	}
	
	public static TeamFightProgressData MakeUnknownData()
	{
		TeamFightProgressData data = new TeamFightProgressData();
		data.complete = false;
		data.needShowResult = false;
		return data;
	}
}
