/*
 * Keeps the player's city state in a lazily created singleton and exposes it through static
 * properties: level, class, sub-city count, and the level's configuration and display texts.
 * Setting the level refreshes the cached level data and name text, then raises Event_LevelChanged.
 * An upgrade runs CheckUpgrade and sends the level-up request. On a successful reply it applies
 * the new class and level, unlocks soldiers, places them in battle positions, shows the level-up
 * panel and moves the tutorial on.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;
using SLGSanGuo.DataClass;
using SimpleJson;

public class City {
	private static City instance;

	public static int CLASS_1_VILLAGE = 2;
	public static int CLASS_2_TOWN = 4;
	public static int CLASS_3_CITY = 7;
	public static int CLASS_4_AREA = 10;
	public static int CLASS_5_STATE = 13;

	public System.Action Event_LevelChanged;
	public System.Action Event_SubCityCountChanged;

	/// <summary>
	/// Held only in encrypted form; read and write it through CityLevel so the SecurityTool encrypt
	/// and decrypt calls stay paired.
	/// </summary>
	private int cityLevel = GOLib.Tool.SecurityTool.EncryptInt(0);
	private int cityClass;
	private int subCityCount;
	private List<SubCity> subCitys;
	private CityLevelData cityLevelData;
	private string cityNameText;
	private string cityClassText;

	public static City Instance {
		get { 
			if(instance == null) {
				instance = new City();
			}

			return instance;
		}
	}

	public static int CityLevel {
		get { 
			return GOLib.Tool.SecurityTool.DecryptInt(Instance.cityLevel);
		}
		set {
			Instance.cityLevel = GOLib.Tool.SecurityTool.EncryptInt(value);
			// Reads back through the getter, so the decrypted value drives the data and name
			// lookups.
			Instance.cityLevelData = DataManager.GetCityLevelData(CityLevel);
			Instance.cityNameText = GetCityLevelNameText(CityLevel);

			if(Instance.Event_LevelChanged != null) {
				Instance.Event_LevelChanged();
			}
		}
	}

	public static int CityClass {
		get { 
			return Instance.cityClass;
		}
		set {
			Instance.cityClass = value;
			Instance.cityClassText = GetCityClassText(Instance.cityClass);
		}
	}

	public static int SubCityCount {
		get { 
			return Instance.subCityCount;
		}
		set {
			Instance.subCityCount = value;

			// The list is created once, with its capacity taken from the first count set; later
			// counts leave it as it is.
			if(Instance.subCitys == null) {
				Instance.subCitys = new List<SubCity>(SubCityCount);
			}

			if(Instance.Event_SubCityCountChanged != null) {
				Instance.Event_SubCityCountChanged();
			}
		}
	}

	public static List<SubCity> SubCitys {
		get { 
			return Instance.subCitys;
		}
	}

	public static CityLevelData CityLevelData {
		get { 
			return Instance.cityLevelData;
		}
	}

	public static string CityNameText {
		get { 
			return Instance.cityNameText;
		}
	}

	public static string CityClassText {
		get { 
			return Instance.cityClassText;
		}
	}

	/// <summary>
	/// The level's limit plus the VIP bonus. CityLevel must be set first so that cityLevelData is
	/// loaded.
	/// </summary>
	public static int SubCityLimit {
		get { 
			return Instance.cityLevelData.SubcityLimit + DataManager.GetVipData(Player.Vip).SubPlus;
		}
	}

	public static string GetCityClassText(int classLevel) {
		return LocalizationTool.GetText(string.Format("city_details_level_class_{0}", classLevel));
	}

	public static string GetCityLevelNameText(int cityLevel) {
		return LocalizationTool.GetText(string.Format("city_level_name_{0}", cityLevel));
	}

	/// <summary>
	/// Returns false at or above the Level of the last configured entry. Otherwise each (d1
	/// building id, d2 level) pair must pass. The &amp;= keeps checking all pairs, and an empty
	/// list allows the upgrade.
	/// </summary>
	public static bool CheckUpgrade() {
		List<CityLevelData> cityLevelDatas = DataManager.GetCityLevelDatas().list;
		if(CityLevel < cityLevelDatas[cityLevelDatas.Count-1].Level) {
			bool can = true;
			for(int i = 0; i < CityLevelData.NeedBuildingList.Count; i++) {
				can &= CheckUpgradeRequire(CityLevelData.NeedBuildingList[i].d1, CityLevelData.NeedBuildingList[i].d2);
			}
			return can;
		}
		return false;
	}

	public static void Upgrade() {
		if(CheckUpgrade()) {
			NetworkManager.CityLevelUp(Instance.CityLevelUpFinish);
		}
	}

	/// <summary>
	/// Level that the current level's first matching pair requires for buildingId, or 0 when that
	/// building is not required.
	/// </summary>
	public static int GetNeedBuildingLevel(int buildingId) {
		for(int i = 0; i < CityLevelData.NeedBuildingList.Count; i++) {
			if(CityLevelData.NeedBuildingList[i].d1 == buildingId) {
				return CityLevelData.NeedBuildingList[i].d2;
			}
		}
		return 0;
	}

	public static bool CheckUpgradeRequire(int needBuildingId, int needBuildingLevel) {
		// Building id 0 marks an empty requirement and always passes.
		if(needBuildingId == 0 || GameSystem.Buildings[(BuildingId)needBuildingId].Level >= needBuildingLevel) {
			return true;
		}
		
		return false;
	}

	private void CityLevelUpFinish(JsonObject data) {
		int code = System.Convert.ToInt32(data["code"]);
		Debug.Log(string.Format("CityLevelUpFinish --------------- with code:{0} data:{1}", code, data));
		if(NetworkManager.CODE_OK == code) {

			// Class is set before level, so listeners of Event_LevelChanged already see the new
			// class text.
			CityClass = System.Convert.ToInt32(data["class"]);
			CityLevel = System.Convert.ToInt32(data["cityLevel"]);

			// 采集角色上阵位置
			JsonObject syncUpper = data["upper"] as JsonObject;
            Player.InitSyncUpperData(syncUpper);

			// 刷新解锁的新兵种
			string soldierString = data["newSoldier"].ToString();
			// newSoldier is a comma-separated list of soldier ids.
			string[] soldierStrings = soldierString.Split(new char[]{','});

			foreach(string id in soldierStrings) {
				SoldierId soldierId = (SoldierId)System.Convert.ToInt32(id);
				
				if(GameSystem.Soldiers.ContainsKey(soldierId)) {
					// A newly unlocked soldier that is not yet in a battle position takes the next
					// position while the unlocked count is within PK_ARMY_MAX_COUNT. The position
					// is recorded in both maps, and the full set is sent to the server.
					GameSystem.Soldiers[soldierId].Unlocked = true;
					// add to pkPos
					if(GameSystem.normalPkSoldiers.ContainsKey(soldierId) == false
					   && GameSystem.GetUnlockedArmyCount() <= Constant.PK_ARMY_MAX_COUNT) {
						GameSystem.Soldiers[soldierId].InvadeSoldierStorage.IsSelected = true;
						GameSystem.normalArmyBattlePos++;
						
						GameSystem.normalPkSoldiers.Add(soldierId, GameSystem.normalArmyBattlePos);
						GameSystem.NewPkSoldiers.Add(soldierId, GameSystem.normalArmyBattlePos);
						
						NetworkManager.SetPkArmys(GameSystem.normalPkSoldiers, null);
					}
				}
			}

			// The panel opens 0.7 s later through ShowCityLevelUpContent, which reads the
			// CityLevel already updated above.
			GOLib.Tool.CoroutineTool.DoCoroutine(ShowCityLevelUpContent(), null);

			Activity.SetDataDirty(1005, true);
			Activity.SetDataDirty(1006, true);
			Activity.SetDataDirty(1002, true);

			// Either tutorial step that waits on a city upgrade advances here.
			if(TutorialManager.CurrentIndex == TutorialManager.Index_UpgradeCity) {
				TutorialManager.NextStep();
			} else if(TutorialManager.CurrentIndex == TutorialManager.Index_ConfirmUpgradeCityAgain) {
				TutorialManager.NextStep();
			}
			Player.SubmitUserInfoToAGame((int)OpertaeType.BaseCityLevel);
		}
	}

	private IEnumerator ShowCityLevelUpContent() {
		yield return new WaitForSeconds(0.7f);
		UISystem.Instance.cityLevelUpUI.ShowCityLevelUpContent(CityLevel, false);
	}
}
