/*
 * One officer-rank entry in the faction battle shop, showing its medal cost, daily salary and an
 * upgrade button. Init loads the rank's data by id and decides whether the button shows. A tap
 * asks the server to exchange medals for a rank. On success the entry removes itself from the
 * shop's list, destroys its object, and has the shop refresh, reposition its items and show the
 * officer button.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJson;
using SLGSanGuo.DataClass;

public class FactionBattleShopOfficerItem : MonoBehaviour
{
	private const int PREID = 100;
	
	public int itemID;
	public UISprite officerLevelIconSprite;
	public UILabel officerLevelLabel;
	public UILabel officerDailySalaryTipLabel;
	public UILabel officerDailySalaryLabel;
	public GameObject cutIcon;
	public UISprite medalIcon;
	public UILabel costLabel;
	public UISprite upGrade;
	
	public FactionBattleOfficeData factionBattleOfficeData;
	
	public void Init(int id)
	{
		itemID = id;
		
		cutIcon.SetActive(false);
		
		factionBattleOfficeData = DataManager.GetFactionBattleOfficeData(id);
		costLabel.text = factionBattleOfficeData.MedalNum.ToString();
		officerDailySalaryLabel.text = factionBattleOfficeData.Salary.ToString();
		medalIcon.spriteName = GameSystem.Resources[ResourceId.FactionBattleMedal].SpriteNameText;
		officerLevelLabel.text = TextManager.GetText(string.Format("officer_rank_{0}", id));
		Refresh(id);
	}
	
	public void Refresh(int ID)
	{
		// The button shows on entry 1001 when the player holds no rank (Officer 0), or on the
		// entry equal to the player's Officer value; every other entry hides it. The first test
		// reads the ID argument and the second the stored itemID, so itemID must be set before
		// Refresh runs.
		if (Player.Officer == 0)
		{
			if (ID == 1001)
			{
				upGrade.gameObject.SetActive(true);
			}
			else
			{
				upGrade.gameObject.SetActive(false);
			}
		}
		else if (Player.Officer == itemID)
		{
			upGrade.gameObject.SetActive(true);
		}
		else
		{
			upGrade.gameObject.SetActive(false);
		}
	}
	
	public void UpGradeButtonOnClick()
	{
		// The request carries only the battle type, not this entry's id.
		NetworkManager.FactionBattleShopExchangeOfficer(Player.FactionBattleType, FactionShopExchangeOfficerCallBack);
	}
	
	public void FactionShopExchangeOfficerCallBack(JsonObject data)
	{
		int code = Convert.ToInt32(data["code"]);
		string msg = Convert.ToString(data["msg"]);
		
		Debug.Log(string.Format("FactionShopExchangeOfficerCallBack  --------------- with code:{0} data:{1} msg{2}", code, data, msg));
		
		if (NetworkManager.CODE_OK == code)
		{
			Player.FactionBattleMedal = Convert.ToInt32(data["medalNum"]);
			Player.Officer = Convert.ToInt32(data["officer"]);

			if (UISystem.Instance.factionBattleShopUI.officerItemList.Contains(this))
			{
				UISystem.Instance.factionBattleShopUI.officerItemList.Remove(this);
			}

		    // Unity defers Destroy to the end of the frame, so the shop calls below still run.
		    Destroy(gameObject);
			
			UISystem.Instance.factionBattleShopUI.RefreshInfo();
			UISystem.Instance.factionBattleShopUI.UpdatePos();
			UISystem.Instance.factionBattleShopUI.ShowOfficerButton();
		}
	}
}
