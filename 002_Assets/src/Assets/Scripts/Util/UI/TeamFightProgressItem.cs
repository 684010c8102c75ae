/*
 * Displays one round of a team fight from a TeamFightProgressData and, when clicked, loads that
 * round's battle. A round is viewable only when it is complete and its result may be shown.
 * Otherwise the dot takes the uncomplete colour and the unknown content appears, as for data from
 * MakeUnknownData. Reset must be called before any click, since both paths read the stored data.
 */
using UnityEngine;
using SimpleJson;
using GOLib.Tool;

public class TeamFightProgressItem : MonoBehaviour {
	public UILabel infoLabel;
	public UISprite dotSprite;
	public Color completeColor;
	public Color uncompleteColor;
	public GameObject viewContent;
	public GameObject unknownContent;
	
	private TeamFightProgressData mTeamFightProgressData;
	
	// 初始化
	public void Reset(TeamFightProgressData pTeamFightProgressData)
	{
		mTeamFightProgressData = pTeamFightProgressData;
		UpdateAll();
	}
	
	private void UpdateAll()
	{
		if (mTeamFightProgressData.complete && mTeamFightProgressData.needShowResult)
		{
			dotSprite.color = completeColor;
			viewContent.SetActive(true);
			unknownContent.SetActive(false);
			// The line names the defender and picks the win or lose text from atkIsWin.
			infoLabel.text = string.Format(LocalizationTool.GetText("family_fight_team_battle_"), mTeamFightProgressData.defencerName, 
				(!(mTeamFightProgressData.atkIsWin))? LocalizationTool.GetText("family_fight_team_battle_lose") : LocalizationTool.GetText("family_fight_team_battle_win"));
		}
		else
		{
			dotSprite.color = uncompleteColor;
			viewContent.SetActive(false);
			unknownContent.SetActive(true);
		}
	}
	
	// 物体被点击
	public void ItemOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		if( mTeamFightProgressData.complete && mTeamFightProgressData.needShowResult )
		{
			NetworkManager.GetFamilyFightTeamBattleData(mTeamFightProgressData.teamId, mTeamFightProgressData.roundId, GetFamilyFightTeamBattleDataCallback);
		}
	}
	
	private void GetFamilyFightTeamBattleDataCallback(JsonObject data)
	{
		int code = System.Convert.ToInt32(data["code"]);
		Debug.Log(string.Format("GetFamilyFightTeamBattleDataCallback --------------- with code:{0} data:{1}", code, data));
		// On an OK code, the family UI is flagged to show the PK log, the viewer is marked as
		// attacker, and the pre-battle UI gets the battle type and the server data. The battle
		// page and the family team battle view then open. Any other code does nothing.
		if( NetworkManager.CODE_OK == code )
		{
			JsonObject data_2 = data;
			// 设置战斗log界面显示
			UISystem.Instance.familyUI.ShowPkLog = true;
			
			BattleManager.iAmAttacker = true;
			UISystem.Instance.preBattleUI.BattleType = BattleType.FamilyFightTeam;
			UISystem.Instance.preBattleUI.FightCallback(data_2);
			UISystem.Instance.battleUI.SetPageVisible(true, 0, 0);
			UISystem.Instance.familyUI.SwitchToFamilyFightTeamBattle();
		}
	}
}
