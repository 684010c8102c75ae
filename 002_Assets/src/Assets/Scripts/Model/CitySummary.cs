/*
 * Holds the summary of one city in the city-war view as a singleton: its owner, the declaring
 * families, the battle logs, per-gate army counts and war totals, plus the cities whose daily
 * rewards were already taken. GetCitySummeryFinish handles the server reply. It clears the lists
 * and gate counts and refills them, calling attackCityUI after each part to redraw the declarers,
 * logs and gate flags. It then decides whether to open the page and show the recall button.
 * RefreshLogs rebuilds the log label up to a given round.
 */
using UnityEngine;

using System.Collections.Generic;
using SimpleJson;
using System.Text;

public class DeclareWarFamily {
	public int serverId;
	public int familyId;
	public string familyName;
}

public class AttackCityLogs {
	public int type;			// 0: 一般 1: BOSS 3: BOSS（胜利图标）
	public int side;			// 0: 左方 1: 右方（复数）
	public int round;			// 回合数
	public string eventLog;		// 事件字符串
}

public class CitySummary {
	/// <summary>
	/// Hex color written as an [RRGGBB] tag in front of the whole log text.
	/// </summary>
	public static string ac_log_common_color = "EEEEEE";

	public int cityId;
	public int ownerServerId;
	public int ownerFamilyId;
	public string ownerFamilyName;
	public int icon;
	public int outline;
	public string iconStr;

	public int totalPKRound;
	public int warResult;
	public int nRecall;			// 回城次数
	public int nRank;			// 排名

	public List<DeclareWarFamily> declareFamilys = new List<DeclareWarFamily>();
	public List<AttackCityLogs> logs = new List<AttackCityLogs>();

	/// <summary>
	/// Army count per gate; Instance seeds gates 1 to 4 with 0.
	/// </summary>
	public Dictionary<GateId, int> gateArmys = new Dictionary<GateId, int>(4);	

	public List<int> dailyRewardRecivedCityIds = new List<int>(5);

	private static CitySummary instance = null;

	/// <summary>
	/// Shared buffer reused by every RefreshLogs call.
	/// </summary>
	public static StringBuilder strBuilder = new StringBuilder(1000);


	public static CitySummary Instance {
		get{
			if(instance == null) {
				instance = new CitySummary();
				// Seeding every gate key lets the reply handler assign counts by index without
				// adding keys.
				for(int i = 1; i <= 4; i++) {
					Instance.gateArmys.Add((GateId)i, 0);
				}
			}
			return instance;
		}
	}

	public void ClearDatas() {
        declareFamilys.Clear();
        logs.Clear();
        
        // Resets by casting 1..Count to GateId, which matches the keys seeded in Instance. The
        // reward list and the scalar fields are not touched here.
        for(int i = 1; i <= gateArmys.Count; i++) {
            gateArmys[(GateId)i] = 0;
        }
	}

    // 初次进入时，初始化该数据，攻蛮期间使用
    public void InitACRewardData(JsonArray datas) {
		dailyRewardRecivedCityIds.Clear();

		foreach(JsonObject data in datas) {
			dailyRewardRecivedCityIds.Add(System.Convert.ToInt32(data["cityid"]));
		}
	}

	// 对城内国，匹配自家ownfamily以及对比数值，判断是否可领奖
	public bool HasDailyReward(int rewardCityId) {			// 使用rewardCityid传递城位表ID（Y轴）
		// Without a family, no reward is available.
		if(Player.Family != null) {
			return Player.Family.OwnCityList.Contains(rewardCityId) && !dailyRewardRecivedCityIds.Contains(rewardCityId);
		}
		return false;
	}

	// 获得完奖励后，添加已领取记录
	public void GainDailyReward(int rewardCityId) {
		// Keeps the list free of duplicates when the same city is claimed twice.
		if(dailyRewardRecivedCityIds.Contains(rewardCityId) == false) {
			dailyRewardRecivedCityIds.Add(rewardCityId);
		}
	}

	// 使用步骤驱动日志显示
	public void RefreshLogs(int currentRound) {
        // Emptying the shared builder first keeps text from an earlier call out of the label.
        strBuilder.Remove(0, strBuilder.Length);
        strBuilder.Append(string.Format("[{0}]", ac_log_common_color));
        
        for(int i = 0; i < logs.Count; i++) {
            // currentRound -1 shows every log. Otherwise only logs of that round or earlier show,
            // one per line; for example, round 2 shows the logs of rounds 0 to 2.
            if(currentRound == -1 || logs[i].round <= currentRound) {
                strBuilder.Append(logs[i].eventLog);
                strBuilder.AppendLine();
            }
        }

        UISystem.Instance.attackCityUI.cityLogsLabel.text = strBuilder.ToString();
        // Pins the content to the top so the reset scroll starts at the first log.
        UISystem.Instance.attackCityUI.cityLogsScrollView.contentPivot = UIWidget.Pivot.Top;
        UISystem.Instance.attackCityUI.cityLogsScrollView.ResetPosition();
	}

	public static void GetCitySummeryFinish(JsonObject data, JsonObject msg) {
		int code = System.Convert.ToInt32(data["code"]);
		Debug.Log(string.Format("GetCitySummeryFinish --------------- with code:{0} data:{1}", code, data));
		if(NetworkManager.CODE_OK == code) {
            Instance.ClearDatas();
			// The city id comes from the request message, not from the reply.
			Instance.cityId = System.Convert.ToInt32(msg["cityid"]);
			if(data.ContainsKey("cityOwner")) {
				JsonObject cityOwner = data["cityOwner"] as JsonObject;
				Instance.ownerFamilyId = System.Convert.ToInt32(cityOwner["teamid"]);
				// A team id above 0 means a family owns the city. Otherwise the name comes from
				// the hero named by the city's Satrap id, with outline 204 and the name's first
				// character as the icon text.
				if(Instance.ownerFamilyId > 0) {
					Instance.ownerServerId = System.Convert.ToInt32(cityOwner["serverid"]);
					Instance.ownerFamilyName = cityOwner["teamName"].ToString();
					Instance.icon = System.Convert.ToInt32(cityOwner["icon"]);
					Instance.outline = System.Convert.ToInt32(cityOwner["outline"]);
					Instance.iconStr = cityOwner["iconStr"].ToString();
				} else {
					SLGSanGuo.DataClass.NPCCityData npcCityData = DataManager.GetNPCCityData(Instance.cityId);
					Instance.ownerFamilyName = LocalizationTool.GetText(string.Format("hero_name_{0}", npcCityData.Satrap));
					Instance.outline = 204;
					Instance.iconStr = Instance.ownerFamilyName[0].ToString();
				}
			}
			JsonArray attackTeams = data["attackTeams"] as JsonArray;
			foreach(JsonObject attackTeam in attackTeams) {
				DeclareWarFamily declareWarFamily = new DeclareWarFamily();
				declareWarFamily.serverId = System.Convert.ToInt32(attackTeam["serverid"]);
				declareWarFamily.familyId = System.Convert.ToInt32(attackTeam["teamid"]);
				declareWarFamily.familyName = attackTeam["teamName"].ToString();
				Instance.declareFamilys.Add(declareWarFamily);
			}
			UISystem.Instance.attackCityUI.RefreshDeclareWarFamilys();
			JsonArray logs = data["logs"] as JsonArray;
			foreach(JsonObject log in logs) {
				AttackCityLogs acLog = new AttackCityLogs();
				acLog.type = System.Convert.ToInt32(log["type"]);
				acLog.side = System.Convert.ToInt32(log["side"]);
				acLog.round = System.Convert.ToInt32(log["round"]);
				acLog.eventLog = log["event"].ToString();
				Instance.logs.Add(acLog);
			}
            
            // In the Result state all logs show. Otherwise logs show up to the current round
            // index, which is clamped so that a negative index shows round 0 and earlier.
            if(UISystem.Instance.attackCityUI.AttackCityState == AttackCityState.Result) {
                Instance.RefreshLogs(-1);
            } else {
                int acIndex = UISystem.Instance.attackCityUI.ComputeAcIndex();
                if(acIndex < 0) {
                    acIndex = 0;
                }
                Instance.RefreshLogs(acIndex);
            }

            // 显示已经部署的营位情况
            JsonArray gateArmys = data["gateArmys"] as JsonArray;

            // Gates missing from the reply keep the zero set by ClearDatas.
            foreach(JsonObject gateArmy in gateArmys) {
                Instance.gateArmys[(GateId)System.Convert.ToInt32(gateArmy["gate"])] = System.Convert.ToInt32(gateArmy["num"]);
            }
            UISystem.Instance.attackCityUI.RefreshFlags();

			Instance.totalPKRound = System.Convert.ToInt32(data["pkround"]);
			Instance.warResult = System.Convert.ToInt32(data["winside"]);
			Instance.nRecall = System.Convert.ToInt32(data["nRecall"]);
			Instance.nRank = System.Convert.ToInt32(data["nRank"]);

			// ****攻城界面的第一次，显示 城市详情界面
			if(UISystem.Instance.attackCityUI.IsVisible == false) {
				if(System.Convert.ToInt32(msg["familyUsed"]) == 0) {				// 1 为 从自己家族点击的
					UISystem.Instance.attackCityUI.ShowPage(System.Convert.ToInt32(msg["cityid"]));
				}
			}
			
			// When requested, the recall button stays hidden during PreWar and InWar, and
			// otherwise shows only while recalls remain.
			if(System.Convert.ToInt32(msg["showRecall"]) != 0) {
				AttackCityUI attackCityUI = UISystem.Instance.attackCityUI;
				if(attackCityUI.AttackCityState == AttackCityState.PreWar ||
				   attackCityUI.AttackCityState == AttackCityState.InWar) {
					// 准备和战斗阶段 关闭回城
					attackCityUI.buttonRecallArmy.SetActive(false);
				} else {
					attackCityUI.buttonRecallArmy.SetActive(Instance.nRecall > 0);
				}
			}
		}
	}
}
