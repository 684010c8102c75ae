/*
 * Shows a pager over the family's war cities. A refresh requests the family's city data, rebuilds
 * mCityList from the owned cities plus any declared-war target, then requests a summary of the
 * selected city. From that summary it fills the state, name, info, countdown and button. The arrow
 * clicks move mCityIndex and repeat the summary request for the new entry. UpdateAll reads the
 * attack-city UI's global war phase and the shared CitySummary instance, so it runs only after a
 * summary succeeds or for the placeholder entry with city id 0. Countdowns tick each frame through
 * the UpdateAction delegate, which UpdateTime rebuilds on each redraw.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SLGSanGuo.DataClass;
using SimpleJson;

public class FamilyAttackCityContent : MonoBehaviour
{
	public UILabel attackStateLabel;
	public UILabel cityNameLabel;
	public UILabel infoLabel;
	public UILabel leftTimeLabel;
	public UIButtonStateEx goAttackCityButton;
	public ArrowIndicatorItem arrowIndicatorItem;
	public TweenAlpha whiteTween;
	private bool mIsInited = false;
	/// <summary>
	/// Index of the entry on show; it is kept across refreshes and reset to 0 in
	/// ShowDefaultCityInfo when the rebuilt list is too short for it.
	/// </summary>
	private int mCityIndex = 0;
	/// <summary>
	/// Entries the arrows page through; rebuilt on each successful city data response.
	/// </summary>
	private List<FamilyAttackCityData> mCityList = new List<FamilyAttackCityData>();
	
	/// <summary>
	/// Per-frame countdown handlers; UpdateTime removes all three before adding at most one, so
	/// repeated redraws never stack countdowns.
	/// </summary>
	private Action UpdateAction;
	
	private void Init()
	{
		if(mIsInited)
		{
			return;
		}
		
		mIsInited = true;
	}
	
	// Update is called once per frame
	void Update()
	{
		// Null when no countdown is running.
		if(UpdateAction!=null)
			UpdateAction();
	}
	
	public void RefreshContent()
	{
		// The later steps read the attack-city and world map UIs, so nothing is requested until
		// they and the merged scene exist.
		if(UISystem.Instance.familyUI==null||UISystem.Instance.attackCityUI==null||!SceneManager.SceneMerged)
		{
			return;
		}
		
		NetworkManager.GetMyFamilyCityData(GetMyFamilyCityDataCallback);
		
	}
	
	private void GetMyFamilyCityDataCallback(JsonObject data)
	{
		// A reply can arrive after the panel was hidden; an inactive panel drops it, including the
		// world map hand-off below.
		if(!this.gameObject.activeSelf)
		{
			return;
		}
		
		// Runs before the code check, so the world map UI receives failed replies too.
		UISystem.Instance.worldMapUI.GetMyFamilyCityDataFinish(data);
		
		int code = Convert.ToInt32(data["code"]);
		Debug.Log(String.Format("GetMyFamilyCityDataCallback --------------- with code:{0} data:{1}", code, data));
		
		if(NetworkManager.CODE_OK==code)
		{
			// The list must be rebuilt first so ShowDefaultCityInfo can clamp the index against
			// the new count.
			RenewAttackCityList();
			
			ShowDefaultCityInfo();
		}
		
	}

	private void RenewAttackCityList()
	{
		// Entry types: 2 for each owned city, 1 for a declared-war target not already owned, 0 for
		// the single placeholder with city id 0. Example: owning cities 5 and 8 and declaring on
		// 12 gives [(5,2),(8,2),(12,1)]; declaring on 8 instead gives only the two owned entries.
		mCityList.Clear();
		// 家族防守
		if(Player.FamilyId!=0 && Player.Family!=null)
		{
			
			for(int i=0; i<Player.Family.OwnCityList.Count; i++)
			{
				mCityList.Add(new FamilyAttackCityData(Player.Family.OwnCityList[i], 2));	// city owner
			}
			if(Player.Family.DeclareWarCityId!=0)
			{
				// list not contain this city
				bool isListContainCity = false;
				// Skip the declared city when it is already listed as owned, so it does not appear
				// twice.
				for(int i=0; i<Player.Family.OwnCityList.Count; i++)
				{
					if(Player.Family.OwnCityList[i]==Player.Family.DeclareWarCityId)
					{
						isListContainCity = true;
						break;
					}
				}
				
				if(!isListContainCity)
				{
					mCityList.Add(new FamilyAttackCityData(Player.Family.DeclareWarCityId, 1));	// declare
				}
			}
			
		}
		
		// The placeholder keeps the rebuilt list non-empty, so mCityList[mCityIndex] stays in
		// range after the clamp.
		if(mCityList.Count<=0)
		{
			mCityList.Add(new FamilyAttackCityData(0, 0));	// no city
		}
	}
	
	private void ShowDefaultCityInfo()
	{
		Init();
		
		// Example: if index 2 was shown and the new list has 2 entries, it falls back to the first
		// entry.
		if(mCityIndex>=mCityList.Count)
		{
			mCityIndex = 0;
		}
		
		ShowCityInfo(mCityList[mCityIndex]);
		
	}
	
	private void ShowCityInfo(FamilyAttackCityData pCityData)
	{
		// The left arrow is enabled when a previous entry exists and the right one when a next one
		// does; with 3 entries at index 0 this gives (false, true).
		arrowIndicatorItem.UpdateArrow(mCityIndex-1>=0, mCityIndex+1<mCityList.Count);
		
		if(pCityData.cityId!=0)
		{
			// A real city needs a fresh summary before the labels can be filled, so drawing waits
			// for HandleCitySummery; the second argument is true for owned cities. The placeholder
			// has no summary and is drawn at once.
			NetworkManager.GetCitySummery(pCityData.cityId, pCityData.type==2, HandleCitySummery, 1);
			
		}else{
			
			UpdateAll();
		}
		
	}
	
	private void HandleCitySummery(JsonObject data, JsonObject msg)
	{
		// Hands the reply to CitySummary before the code check; the update methods below read
		// declareFamilys and warResult from CitySummary.Instance.
		CitySummary.GetCitySummeryFinish(data, msg);
		
		int code = Convert.ToInt32(data["code"]);
		Debug.Log(String.Format("HandleCitySummery --------------- with code:{0} data:{1}", code, data));
		
		if(NetworkManager.CODE_OK==code)
		{
			UpdateAll();
		}
	}
	
	private void UpdateAll()
	{
		// The white fade restarts on every redraw, arrow paging included.
		whiteTween.ResetToBeginning();
		whiteTween.PlayForward();
		
		UpdateCityState();
		UpdateCityName();
		UpdateInfo();
		UpdateTime();
		UpdateButton();
	}
	
	private void UpdateCityState()
	{
		// In the declaration phase the label follows declareFamilys for any entry type. In PreWar,
		// InWar and Result an owned city that no family has declared on still reads not declared;
		// other cities show the phase.
		if(mCityList[mCityIndex].cityId!=0)
		{
			AttackCityState state = UISystem.Instance.attackCityUI.AttackCityState;
			
			if(state==AttackCityState.DeclareAndSendArmy)
			{
				if(CitySummary.Instance.declareFamilys.Count > 0)
				{
					attackStateLabel.text = LocalizationTool.GetText("attack_atate_declared");
				}else{
					attackStateLabel.text = LocalizationTool.GetText("attack_atate_not_declared");
				}
			}else if(state==AttackCityState.NotOpen)
			{
				attackStateLabel.text = LocalizationTool.GetText("attack_atate_not_declared");
				
			}else if(state==AttackCityState.PreWar)
			{
				if(mCityList[mCityIndex].type==2 && CitySummary.Instance.declareFamilys.Count<=0)
				{
					attackStateLabel.text = LocalizationTool.GetText("attack_atate_not_declared");
				}else{
					attackStateLabel.text = LocalizationTool.GetText("attack_atate_pre_war");
				}
			}else if(state==AttackCityState.InWar)
			{
				if(mCityList[mCityIndex].type==2 && CitySummary.Instance.declareFamilys.Count<=0)
				{
					attackStateLabel.text = LocalizationTool.GetText("attack_atate_not_declared");
				}else{
					attackStateLabel.text = LocalizationTool.GetText("attack_atate_in_war");
				}
			}else if(state==AttackCityState.Result){
				if(mCityList[mCityIndex].type==2 && CitySummary.Instance.declareFamilys.Count<=0)
				{
					attackStateLabel.text = LocalizationTool.GetText("attack_atate_not_declared");
				}else{
					attackStateLabel.text = LocalizationTool.GetText("attack_atate_result");
				}
			}
			
		}else{
			
			attackStateLabel.text = LocalizationTool.GetText("attack_atate_not_declared");
		}
		
	}
	
	private void UpdateCityName()
	{
		if(mCityList[mCityIndex].cityId!=0)
		{
			NPCCityData npcData= DataManager.GetNPCCityData(mCityList[mCityIndex].cityId);
			
			// The name is the localized state prefix from the city's NPC data followed by the
			// localized city name, both looked up by key.
			string state = LocalizationTool.GetText("state_" + npcData.State);
			string name = LocalizationTool.GetText("npc_city_name_" + mCityList[mCityIndex].cityId);
			cityNameLabel.text = state+name;
		}else{
			
			cityNameLabel.text = LocalizationTool.GetText("no_declared_city");
		}
		
	}
	
	private void UpdateInfo()
	{
		// The text is chosen by phase and entry type. In the declaration phase a declared target
		// says the family declared on it, and an owned city says whether it has been declared on.
		// In later phases an owned city nobody declared on keeps the not-declared message;
		// otherwise the phase message is shown, or in Result the winner picked by warResult 1 or
		// 2.
		if(mCityList[mCityIndex].cityId!=0)
		{
			AttackCityState state = UISystem.Instance.attackCityUI.AttackCityState;
			
			if(state==AttackCityState.DeclareAndSendArmy)
			{
				
				string cityNameText;
				if(mCityList[mCityIndex].type==1)
				{
					cityNameText = LocalizationTool.GetText("npc_city_name_" + mCityList[mCityIndex].cityId);
					infoLabel.text = string.Format(LocalizationTool.GetText("your_family_declared_city_"), cityNameText);
					
				}else if(mCityList[mCityIndex].type==2)
				{
					cityNameText = LocalizationTool.GetText("npc_city_name_" + mCityList[mCityIndex].cityId);
					if(CitySummary.Instance.declareFamilys.Count<=0)
					{
						infoLabel.text = string.Format(LocalizationTool.GetText("your_family_city_not_be_declared_"), cityNameText);
						
					}else{
						
						infoLabel.text = string.Format(LocalizationTool.GetText("your_family_city_be_declared_"), cityNameText);
					}
					
				}
				
			}else if(state==AttackCityState.NotOpen)
			{
				if(mCityList[mCityIndex].type==2)
				{
					string cityNameText = LocalizationTool.GetText("npc_city_name_" + mCityList[mCityIndex].cityId);
					infoLabel.text = string.Format(LocalizationTool.GetText("your_family_city_not_be_declared_"), cityNameText);
				}else{
					infoLabel.text = string.Format(LocalizationTool.GetText("your_family_not_declare_city"));
				}
				
			}
			else if(state==AttackCityState.PreWar)
			{
				if(mCityList[mCityIndex].type==2 && CitySummary.Instance.declareFamilys.Count<=0)
				{
					string cityNameText = LocalizationTool.GetText("npc_city_name_" + mCityList[mCityIndex].cityId);
					infoLabel.text = string.Format(LocalizationTool.GetText("your_family_city_not_be_declared_"), cityNameText);
				}else{
					infoLabel.text = string.Format(LocalizationTool.GetText("attack_city_pre_war"));
				}
				
				
			}else if(state==AttackCityState.InWar)
			{
				if(mCityList[mCityIndex].type==2 && CitySummary.Instance.declareFamilys.Count<=0)
				{
					string cityNameText = LocalizationTool.GetText("npc_city_name_" + mCityList[mCityIndex].cityId);
					infoLabel.text = string.Format(LocalizationTool.GetText("your_family_city_not_be_declared_"), cityNameText);
				}else{
					infoLabel.text = string.Format(LocalizationTool.GetText("attack_city_in_war"));
				}
				
				
			}
			else if(state==AttackCityState.Result)
			{
				
				if(mCityList[mCityIndex].type==2 && CitySummary.Instance.declareFamilys.Count<=0)
				{
					string cityNameText = LocalizationTool.GetText("npc_city_name_" + mCityList[mCityIndex].cityId);
					infoLabel.text = string.Format(LocalizationTool.GetText("your_family_city_not_be_declared_"), cityNameText);
				}else{
					if(CitySummary.Instance.warResult==1)
					{
						infoLabel.text = string.Format(LocalizationTool.GetText("attack_city_attacker_win"));
					}else if(CitySummary.Instance.warResult==2)
					{
						
						infoLabel.text = string.Format(LocalizationTool.GetText("attack_city_defender_win"));
					}
				}
				
			}
			
		}else{
			infoLabel.text = string.Format(LocalizationTool.GetText("your_family_not_declare_city"));
		}
		
	}
	
	private void UpdateTime()
	{
		// Drop any running countdown first; which one to start, if any, depends on the phase, the
		// entry type and whether the city has declaring families.
		UpdateAction -= CheckAttackCityLeftTime;
		UpdateAction -= CheckAttackCityStartLeftTime;
		UpdateAction -= CheckDeclareCityStartTime;
		
		AttackCityState state = UISystem.Instance.attackCityUI.AttackCityState;
		if(state==AttackCityState.DeclareAndSendArmy)
		{
			leftTimeLabel.gameObject.SetActive(true);
			// A declared target counts down the send-army window as attack time.
			if(mCityList[mCityIndex].type==1)
			{
				TimeSpan time = UISystem.Instance.attackCityUI.GetLeftSendArmyTime();
				leftTimeLabel.text = string.Format(LocalizationTool.GetText("attack_city_left_time_"), string.Format(LocalizationTool.GetText("time_style_ddhhmmss_"), time.Days, time.Hours, time.Minutes, time.Seconds));
				UpdateAction += CheckAttackCityLeftTime;
				
			}else if(mCityList[mCityIndex].type==2)
			{
				// An owned city counts down the same deadline, but as attack time only once
				// someone has declared on it; before that it is declaration time.
				TimeSpan time = UISystem.Instance.attackCityUI.GetLeftSendArmyTime();
				if(CitySummary.Instance.declareFamilys.Count>0)
				{
					leftTimeLabel.text = string.Format(LocalizationTool.GetText("attack_city_left_time_"), string.Format(LocalizationTool.GetText("time_style_ddhhmmss_"), time.Days, time.Hours, time.Minutes, time.Seconds));
					UpdateAction += CheckAttackCityLeftTime;
				}else{
					leftTimeLabel.text = string.Format(LocalizationTool.GetText("declare_city_left_time_"), string.Format(LocalizationTool.GetText("time_style_ddhhmmss_"), time.Days, time.Hours, time.Minutes, time.Seconds));
					UpdateAction += CheckDeclareCityStartTime;
					
				}
			}else{
				// The placeholder entry shows the declaration countdown.
				TimeSpan time = UISystem.Instance.attackCityUI.GetLeftSendArmyTime();
				leftTimeLabel.text = string.Format(LocalizationTool.GetText("declare_city_left_time_"), string.Format(LocalizationTool.GetText("time_style_ddhhmmss_"), time.Days, time.Hours, time.Minutes, time.Seconds));
				UpdateAction += CheckDeclareCityStartTime;
				
			}
			
		}else if(state==AttackCityState.PreWar)
		{
			// In PreWar only a declared target, or an owned city with declaring families, shows
			// the war-start countdown; all others hide the label.
			leftTimeLabel.gameObject.SetActive(true);
			if(mCityList[mCityIndex].type==1)
			{
				TimeSpan time = UISystem.Instance.attackCityUI.GetLeftPreWarTime();
				leftTimeLabel.text = string.Format(LocalizationTool.GetText("attack_city_start_left_time_"), string.Format(LocalizationTool.GetText("time_style_ddhhmmss_"), time.Days, time.Hours, time.Minutes, time.Seconds));
				UpdateAction += CheckAttackCityStartLeftTime;
				
			}else if(mCityList[mCityIndex].type==2)
			{
				if(CitySummary.Instance.declareFamilys.Count>0)
				{
					TimeSpan time = UISystem.Instance.attackCityUI.GetLeftPreWarTime();
					leftTimeLabel.text = string.Format(LocalizationTool.GetText("attack_city_start_left_time_"), string.Format(LocalizationTool.GetText("time_style_ddhhmmss_"), time.Days, time.Hours, time.Minutes, time.Seconds));
					UpdateAction += CheckAttackCityStartLeftTime;
				}else{
					leftTimeLabel.gameObject.SetActive(false);
				}
			}else{
				leftTimeLabel.gameObject.SetActive(false);
			}
			
		}
		else{
			// The remaining phases have no countdown.
			leftTimeLabel.gameObject.SetActive(false);
		}
		
	}
	
	private void UpdateButton()
	{
		AttackCityState state = UISystem.Instance.attackCityUI.AttackCityState;
		// Press marks the button usable, and ButtonGoAttackCityOnClick shows a reason dialog
		// instead of navigating when it is false. In NotOpen only owned cities enable it; in other
		// phases any real city does and the placeholder does not.
		if(state==AttackCityState.NotOpen)
		{
			if(mCityList[mCityIndex].type==2)
			{
				goAttackCityButton.Press = true;
				
			}else{
				goAttackCityButton.Press = false;
			}
			
		}else if(mCityList[mCityIndex].cityId==0)
		{
			goAttackCityButton.Press = false;
			
		}else{
			
			goAttackCityButton.Press = true;
		}
		
	}
	
	
	#region update
	
	private void CheckAttackCityLeftTime()
	{
		TimeSpan time = UISystem.Instance.attackCityUI.GetLeftSendArmyTime();
		
		// Once the remaining time goes negative, the handler unsubscribes and hides the label.
		if(time.TotalMilliseconds < 0)
		{
			
			UpdateAction -= CheckAttackCityLeftTime;
			leftTimeLabel.gameObject.SetActive(false);
		}
		
		leftTimeLabel.text = string.Format(LocalizationTool.GetText("attack_city_left_time_"), string.Format(LocalizationTool.GetText("time_style_ddhhmmss_"), time.Days, time.Hours, time.Minutes, time.Seconds));
	}
	
	private void CheckDeclareCityStartTime()
	{
		// Uses the same send-army deadline as CheckAttackCityLeftTime; only the label text
		// differs.
		TimeSpan time = UISystem.Instance.attackCityUI.GetLeftSendArmyTime();
		if(time.TotalMilliseconds < 0)
		{
			
			UpdateAction -= CheckDeclareCityStartTime;
			leftTimeLabel.gameObject.SetActive(false);
		}
		
		leftTimeLabel.text = string.Format(LocalizationTool.GetText("declare_city_left_time_"), string.Format(LocalizationTool.GetText("time_style_ddhhmmss_"), time.Days, time.Hours, time.Minutes, time.Seconds));
		
	}
	
	private void CheckAttackCityStartLeftTime()
	{
		// Counts down to the war start from the pre-war deadline and unsubscribes once that
		// deadline passes.
		TimeSpan time = UISystem.Instance.attackCityUI.GetLeftPreWarTime();
		if(time.TotalMilliseconds < 0)
		{
			
			UpdateAction -= CheckAttackCityStartLeftTime;
			leftTimeLabel.gameObject.SetActive(false);
		}
		
		leftTimeLabel.text = string.Format(LocalizationTool.GetText("attack_city_start_left_time_"), string.Format(LocalizationTool.GetText("time_style_ddhhmmss_"), time.Days, time.Hours, time.Minutes, time.Seconds));
		
	}
	
	#endregion
	
	
	public void ButtonGoAttackCityOnClick()
	{
		// Checked in order (war not open, no family, no city), so only the first matching reason
		// is shown.
		if(!goAttackCityButton.Press)
		{
			if(UISystem.Instance.attackCityUI.AttackCityState==AttackCityState.NotOpen)
			{
				UISystem.ShowDialog(LocalizationTool.GetText("attack_city_not_open"),null, ConfirmStyle.NoButton, XiaoChanStyle.naughty, null);
				
			}else if(Player.Family==null)
			{
				UISystem.ShowDialog(LocalizationTool.GetText("family_level_not_enough"),null, ConfirmStyle.NoButton, XiaoChanStyle.naughty, null);
				
			}else if(mCityList[mCityIndex].cityId==0)
			{
				UISystem.ShowDialog(LocalizationTool.GetText("family_owner_not_declare"),null, ConfirmStyle.NoButton, XiaoChanStyle.naughty, null);
				
			}
			
			return;
		}
		
		// Switches to the city view first. A real city then requests its summary with
		// CitySummary.GetCitySummeryFinish as the handler, and the placeholder opens the attack
		// page for id 0 directly.
		UISystem.Instance.mainUI.ButtonCityOnClick();
		
		if(mCityList[mCityIndex].cityId!=0)
		{
			NetworkManager.GetCitySummery(mCityList[mCityIndex].cityId, mCityList[mCityIndex].type==2, 
			                              CitySummary.GetCitySummeryFinish, 0);
			
		}else{
			UISystem.Instance.attackCityUI.ShowPage(mCityList[mCityIndex].cityId);
		}
		
	}
	
	public void LeftArrowOnClick()
	{
		// Paging stops at either end without a redraw; otherwise the new entry's summary is
		// fetched and drawn.
		if(mCityIndex>0)
		{
			mCityIndex--;
		}else{
			return;
		}
		
		ShowCityInfo(mCityList[mCityIndex]);
		
	}
	
	public void RightArrowOnClick()
	{
		if(mCityIndex+1<mCityList.Count)
		{
			mCityIndex++;
		}else{
			return;
		}
		
		ShowCityInfo(mCityList[mCityIndex]);
	}
}
