/*
 * Shows one tournament opponent: name, fight force, up to armyIcon.Length army slots and a win or
 * battle marker. Callers fill ArmysArray and HerosArray, then call Reset, AddArmys and
 * RefreshFightForce in that order, because the fight force is computed from the soldiers AddArmys
 * collects. A click is passed to Event_OnClick together with the item itself.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJson;
using GOLib.Tool;

public class TournamentPlayerItem : MonoBehaviour {
	public System.Action<TournamentPlayerItem> Event_OnClick;		// 物体被点击事件
	public HeadIconForScaleItem playerIconItem;						// 玩家头像
	public UILabel playerNameLabel;									// 玩家名称
	public UILabel fightForceLabel;									// 战斗力
	public UISprite[] armyIcon;										// 部队图标
	public UILabel[] armyCountLabel;								// 部队数量
	public GameObject battleIcon;									// 战斗标识
	public GameObject battleLabel;
	public GameObject winIcon;										// 成功标识

	private int rivalId;											// 对战标识
	private bool isWin;												// 是否获胜
	private int peerUid;											// 玩家id
	private JsonArray armysArray;									// 部队信息
	private JsonArray herosArray;									// 武将信息
	private int fightForce;											// 战斗力
	/// <summary>
	/// Holds the soldiers built by AddArmys. RefreshFightForce reads this list and Reset empties
	/// it.
	/// </summary>
	private List<Soldier> armyList = new List<Soldier>(5);
	
	// 对战标识
	public int RivalId
	{
		get{return rivalId;}
		set{rivalId = value;}
	}
	
	// 是否获胜
	public bool IsWin
	{
		get{return isWin;}
		// A win shows only the win icon. Otherwise the battle icon and label are shown instead.
		set
		{
			isWin = value;
			winIcon.SetActive(isWin);
			battleIcon.SetActive(!isWin);
			battleLabel.SetActive(!isWin);
		}
	}
	
	// 玩家id
	public int PeerUid
	{
		get{return peerUid;}
		set{peerUid = value;}
	}
	
	// 战斗力
	public int FightForce
	{
		get{return fightForce;}
		set{fightForce = value;}
	}
	
	// 部队信息
	public JsonArray ArmysArray
	{
		get{return armysArray;}
		set{armysArray = value;}
	}
	
	// 武将信息
	public JsonArray HerosArray
	{
		get{return herosArray;}
		set{herosArray = value;}
	}
	
	// 初始化
	public void Reset()
	{
		// Hides every slot. armyCountLabel is indexed with armyIcon's length, so both arrays need
		// the same size.
		armyList.Clear();
		for (int i = 0; i < armyIcon.Length; i++)
		{
			armyIcon[i].gameObject.SetActive(false);
			armyCountLabel[i].gameObject.SetActive(false);
		}
	}
	
	// 添加部队
	public void AddArmys()
	{
		int armyIconIndex = 0;
		int count = 0;
		// Each army entry becomes a Soldier. The first hero entry whose armyid matches the
		// soldier's Id is attached with whichever trained stats and star are present, and missing
		// keys leave the hero's own values.
		foreach (JsonObject nodeObj in ArmysArray)
		{
			count = System.Convert.ToInt32(nodeObj["num"]);
			int left_count = count;
			
			Soldier soldier = null;
			soldier = GameSystem.ConstructSoldier(nodeObj, false);
			
			// 添加部队武将
			bool hasHero = false;
			foreach (JsonObject obj in HerosArray)
			{
				HeroId heroId = (HeroId)System.Convert.ToInt32(obj["heroid"]);
				int heroLv = System.Convert.ToInt32(obj["herolv"]);
				SoldierId armysId = (SoldierId)System.Convert.ToInt32(obj["armyid"]);
				int sWisdom = 0;
				int sLeader = 0;
				int sForce = 0;
				if( soldier.Id == armysId )
				{
					hasHero = true;
					Hero hero = new Hero(heroId, heroLv, true);
					if( obj.ContainsKey("sWisdom") )
					{
						sWisdom = System.Convert.ToInt32(obj["sWisdom"]);
						hero.TrainWisdom = sWisdom;
					}
					if( obj.ContainsKey("sLeader") )
					{
						sLeader = System.Convert.ToInt32(obj["sLeader"]);
						hero.TrainLeadership = sLeader;
					}
					if( obj.ContainsKey("sForce") )
					{
						sForce = System.Convert.ToInt32(obj["sForce"]);
						hero.TrainForce = sForce;
					}
					if( obj.ContainsKey("star") )
					{
						hero.ELevel = System.Convert.ToInt32(obj["star"]);
					}
					soldier.InvadeSoldierStorage.AddHero(hero);
					break;
				}
			}
			
			// An entry takes a slot if it has soldiers or a hero. Slots fill from 0 without gaps,
			// so entries of 5, 0 without a hero, and 3 show 5 and 3 in slots 0 and 1.
			if( 0 < left_count || hasHero )
			{
				armyIcon[armyIconIndex].gameObject.SetActive(true);
				armyIcon[armyIconIndex].spriteName = soldier.SpriteNameText;
				
				armyCountLabel[armyIconIndex].gameObject.SetActive(true);
				armyCountLabel[armyIconIndex].text = string.Format("{0}", left_count);
				
				armyList.Add(soldier);
				++armyIconIndex;
			}
		}
	}
	
	public void RefreshFightForce()
	{
		// The force reflects only the entries AddArmys kept in armyList.
		FightForce = GameSystem.CalculateArmyFightingForce(armyList, 1);
		fightForceLabel.text = string.Format("{0}: {1}", TextManager.GetText("army_force"), FightForce);
	}
	
	// 物体被点击
	public void OnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		if( null != Event_OnClick )
		{
			Event_OnClick(this);
		}
	}
}
