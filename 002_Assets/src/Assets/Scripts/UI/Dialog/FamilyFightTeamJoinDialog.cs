/*
 * Lets the player pick one soldier type and up to five heroes and send them as their entry to a
 * family-fight team, or to a new one when the team id is 0. ShowDialog resets the record of
 * soldier types and heroes already used in the team. For an existing team it fills that record
 * from the server's team detail. TryShowContent then chooses a free unlocked soldier type and
 * opens the dialog, or shows an alert if there is none. The count control moves soldiers between
 * stock and selection, and ConfirmOnClick sends the join request, whose callback refreshes the
 * family-fight page.
 */
using System;
using System.Collections.Generic;
using SimpleJson;
using UnityEngine;

public class FamilyFightTeamJoinDialog : MonoBehaviour
{
	public UISprite soldierSprite;
	public UILabel soldierNameLabel; // 兵种名
	public UILabel soldierCountLabel; // 兵种数量
	public AdjustNumberControl soldierAdjustNumberControl;
	public List<UISprite> heroSlotSpriteList;
	public List<UITexture> heroTextureList;
	
	/// <summary>
	/// mSelectedSoldierCount plus mSelectedSoldierStockCount equals the soldier's PopulationCount
	/// after RenewSoldierInfo, and OnSoldierNumberChanged moves amounts between the two so the sum
	/// stays the same.
	/// </summary>
	private int mSelectedSoldierCount;
	private int mSelectedSoldierLimit;
	private int mSelectedSoldierStockCount;
	private SoldierId mSelectedSoldierId = SoldierId.MinBing; 	// 兵种ID
	private Soldier mSelectedSoldier;
	private FamilyFightTeamHeroStorage mHeroStorage;
	/// <summary>
	/// Members parsed from the team detail response; a response that is not OK leaves it empty.
	/// </summary>
	private List<FamilyFightTeamMember> mDetailMemberList = new List<FamilyFightTeamMember>();
	/// <summary>
	/// Zero skips the detail request in ShowDialog, and in the join callback it makes the code read
	/// "groupid" from the response.
	/// </summary>
	private int mTeamId;
	
	public void Init()
	{
		// The storage must exist before TryAdjustDefaultSoldier, because CheckIfSoldierUsed reads
		// its usedSoldierDict.
		mHeroStorage = new FamilyFightTeamHeroStorage();
		TryAdjustDefaultSoldier();

		soldierAdjustNumberControl.inputList.Clear();
		soldierAdjustNumberControl.outputList.Clear();
		soldierAdjustNumberControl.Event_Transformed += this.OnSoldierNumberChanged;
		
		AdjustUnit inputSoldierAdjustUnit = new AdjustUnit();
		// The input side reports the remaining stock, and the output side reports the selected
		// count, clamped between 0 and the soldier's MaxSoldierCount.
		inputSoldierAdjustUnit.getCurrentAmount = (o) => mSelectedSoldierStockCount;
		inputSoldierAdjustUnit.getLowerLimit = (o) => {
			return 0;	
		};
		soldierAdjustNumberControl.inputList.Add(inputSoldierAdjustUnit);
		
		AdjustUnit outputSoldierAdjustUnit = new AdjustUnit();
		outputSoldierAdjustUnit.getCurrentAmount = (o) => mSelectedSoldierCount;
		outputSoldierAdjustUnit.getLowerLimit = (o) => {
			return 0;	
		};
		outputSoldierAdjustUnit.getUpperLimit = (o) => {
			return mSelectedSoldierLimit;	
		};
		soldierAdjustNumberControl.outputList.Add(outputSoldierAdjustUnit);
		// This assigns rather than adds, so any earlier alert handler is replaced by one that does
		// nothing.
		soldierAdjustNumberControl.Event_Alert = (AlertMsg msg, object obj) => { return; };
	}
	
	public void ShowDialog(int teamId)
	{
		mTeamId = teamId;
		// Clearing before the request keeps the previous team's used soldiers and heroes from
		// blocking choices for this team.
		mDetailMemberList.Clear();
		mHeroStorage.usedSoldierDict.Clear();
		mHeroStorage.usedHeroDcit.Clear();
		if (mTeamId != 0)
		{
			// The reply comes later: GetFamilyFightTeamDetailCallback fills the used records and
			// only then calls TryShowContent.
			NetworkManager.GetFamilyFightTeamDetail(teamId, GetFamilyFightTeamDetailCallback);
		}
		else
		{
			TryShowContent();
		}
	}
	
	private void TryShowContent()
	{
		bool success = TryAdjustDefaultSoldier();
		if (success)
		{
			gameObject.SetActive(true);
		}
		else
		{
			UISystem.ShowDialog(LocalizationTool.GetText("no_army_available_in_team"), null, ConfirmStyle.NoButton, XiaoChanStyle.naughty, null, null, string.Empty, string.Empty, true);
		}
	}
	
	private void GetFamilyFightTeamDetailCallback(JsonObject data)
	{
		int code = Convert.ToInt32(data["code"]);
		Debug.Log(string.Format("GetFamilyFightTeamDetailCallback --------------- with code:{0} data:{1}", code, data));
		// If the code is not OK, nothing happens and the dialog stays hidden.
		if (code == NetworkManager.CODE_OK)
		{
			mDetailMemberList.Clear();
			JsonArray info = data["groupInfo"] as JsonArray;
			if (info != null)
			{
				foreach (JsonObject item in info)
				{
					FamilyFightTeamMember teamMember = FamilyFightTeamMember.Parse(item);
					if (teamMember != null)
					{
						mDetailMemberList.Add(teamMember);
					}
				}
			}
			
			for (int i = 0; i < mDetailMemberList.Count; ++i)
			{
				// Only each member's first soldier counts as used, and that soldier's heroes are
				// recorded only when its type is added for the first time.
				if (mDetailMemberList[i].soldierList.Count > 0 && !mHeroStorage.usedSoldierDict.ContainsKey(mDetailMemberList[i].soldierList[0].Id))
				{
					mHeroStorage.usedSoldierDict.Add(mDetailMemberList[i].soldierList[0].Id, mDetailMemberList[i].soldierList[0]);
					IList<Hero> heroes = mDetailMemberList[i].soldierList[0].InvadeSoldierStorage.Heros;
					for (int j = 0; j < heroes.Count; ++j)
					{
						if (!mHeroStorage.usedHeroDcit.ContainsKey(heroes[j].Id))
						{						
							mHeroStorage.usedHeroDcit.Add(heroes[j].Id, heroes[j]);
						}
					}
				}
			}
			
			TryShowContent();
		}
	}
	
	private bool TryAdjustDefaultSoldier()
	{
		// Zero means no soldier was found, and SwitchSoldier ignores it in the same way.
		SoldierId defaultSoldierId = 0;
		foreach (KeyValuePair<SoldierId, Soldier> pair in GameSystem.Soldiers)
		{
			if (pair.Value.Unlocked)
			{
				if (!CheckIfSoldierUsed(pair.Value.Id))
				{
					// The last free unlocked type wins. For an order of A (used), B (free), C
					// (free), then a locked D, the result is C.
					defaultSoldierId = pair.Key;
				}
			}
			else
			{
				// Enumeration stops at the first locked soldier, so unlocked types listed after it
				// are never considered.
				break;
			}
		}
		if (defaultSoldierId != 0)
		{
			SwitchSoldier(defaultSoldierId);
			return true;
		}
		return false;
	}
	
	private bool CheckIfSoldierUsed(SoldierId soldierId)
	{
		return mHeroStorage.usedSoldierDict.ContainsKey(soldierId);
	}
	
	// 设置选中兵种
	public void SwitchSoldier(SoldierId pSoldierId)
	{
		if (pSoldierId != 0)
		{
			mSelectedSoldierId = pSoldierId;
			RenewSoldierInfo();
			UpdateSoldierContent();
			UpdateHeroContent();
		}
	}
	
	// 设置选中英雄
	public void SetHeros(List<Hero> newHeroList)
	{		
		mHeroStorage.SetHerosToList(newHeroList);
		
		UpdateHeroContent();
	}
	
	private void RenewSoldierInfo()
	{
		mSelectedSoldier = GameSystem.Soldiers[mSelectedSoldierId];
		mSelectedSoldierLimit = mSelectedSoldier.MaxSoldierCount;
		mSelectedSoldierStockCount = mSelectedSoldier.PopulationCount;
		// With MaxSoldierCount 20 and PopulationCount 30 this gives a count of 20 and a stock of
		// 10. With a max of 50 it gives 30 and 0.
		mSelectedSoldierCount = Mathf.Min(mSelectedSoldierLimit, mSelectedSoldierStockCount);
		mSelectedSoldierStockCount -= mSelectedSoldierCount;
	}
	
	private void UpdateSoldierContent()
	{
		soldierSprite.spriteName = GameSystem.Soldiers[mSelectedSoldierId].SpriteNameText;
		soldierSprite.MakePixelPerfect();
		soldierNameLabel.text = GameSystem.Soldiers[mSelectedSoldierId].NameText;
		UpdateSoldierCount();
	}
	
	private void UpdateSoldierCount()
	{
		soldierCountLabel.text = string.Format(LocalizationTool.GetText("config_soldier_num") + "{0}/{1}", mSelectedSoldierCount, mSelectedSoldierLimit);
	}

	private void OnSoldierNumberChanged(int amount)
	{
		// A positive amount moves soldiers from stock into the selection, and a negative amount
		// moves them back.
		mSelectedSoldierCount += amount;
		mSelectedSoldierStockCount -= amount;
		UpdateSoldierCount();	
	}

	private void UpdateHeroContent()
	{
		// Slots holding a hero show its image, empty slots up to MaxHeroCount show only the frame,
		// and the rest are hidden. With 2 heroes and a max of 3, slots 0–1 have images, slot 2 is
		// a frame, and slots 3–4 are hidden.
		IList<Hero> heroList = mHeroStorage.Heros;
		int index = 0;
		if (heroList != null)
		{
			for (; index < heroList.Count; index++)
			{
				heroSlotSpriteList[index].gameObject.SetActive(true);
				heroTextureList[index].gameObject.SetActive(true);
				ArtResManager.LoadHeroImage(heroList[index].SpriteNameText, heroTextureList[index]);
			}
			for (; index < mHeroStorage.MaxHeroCount; index++)
			{
				heroSlotSpriteList[index].gameObject.SetActive(true);
				heroTextureList[index].gameObject.SetActive(false);
			}
		}
		// The sprite and texture lists need at least five entries. A null hero list hides all five
		// slots.
		for (; index < 5; index++)
		{
			heroSlotSpriteList[index].gameObject.SetActive(false);
			heroTextureList[index].gameObject.SetActive(false);
		}
	}
	
	public void ConfirmOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		Soldier teamMemberSoldier = new Soldier(mSelectedSoldierId);
		teamMemberSoldier.ELevel = GameSystem.Soldiers[mSelectedSoldierId].ELevel;
		teamMemberSoldier.Level = GameSystem.Soldiers[mSelectedSoldierId].Level;
		teamMemberSoldier.PopulationCount = mSelectedSoldierCount;
		// The "as" cast gives null if Heros is not a List<Hero>.
		teamMemberSoldier.InvadeSoldierStorage.SetHerosToList(mHeroStorage.Heros as List<Hero>);
		if (teamMemberSoldier.InvadeSoldierStorage.FightingPower > 0)
		{
			NetworkManager.JoinFamilyFightTeam(mTeamId, teamMemberSoldier.InvadeSoldierStorage.FightingPower, mSelectedSoldierId, mSelectedSoldierCount, mHeroStorage.Heros as List<Hero>, JoinFamilyFightTeamCallback);
			// The dialog hides as soon as the request is sent, before the server replies.
			gameObject.SetActive(false);
		}
		else
		{
			UISystem.ShowDialog(LocalizationTool.GetText("soldier_power_not_enough"), null, ConfirmStyle.NoButton, XiaoChanStyle.naughty, null, null, string.Empty, string.Empty, true);
		}
	}
	
	private void JoinFamilyFightTeamCallback(JsonObject data)
	{
		int code = Convert.ToInt32(data["code"]);
		Debug.Log(string.Format("JoinFamilyFightTeamCallback --------------- with code:{0} data:{1}", code, data));
		if (code == NetworkManager.CODE_OK)
		{
			if (UISystem.Instance.familyUI.familyFightTeamContent.teamInfoContent.activeInHierarchy || 
				UISystem.Instance.familyUI.familyFightTeamContent.logContent.activeInHierarchy)
			{
				if (mTeamId != 0)
				{
					UISystem.Instance.familyUI.familyFightTeamContent.ShowTeamDetail(mTeamId);
				}
				else
				{
					// With no existing team, the id returned in "groupid" is shown if there is
					// one; otherwise the team list is shown.
					int teamId = 0;
					if (data.ContainsKey("groupid"))
					{
						teamId = Convert.ToInt32(data["groupid"]);
					}
					if (teamId != 0)
					{
						UISystem.Instance.familyUI.familyFightTeamContent.ShowTeamDetail(teamId);
					}
					else
					{
						UISystem.Instance.familyUI.familyFightTeamContent.ShowTeamListPage();
					}
				}
			}
			else
			{
				UISystem.Instance.familyUI.familyFightTeamContent.ShowTeamListPage();
			}
			// A reply that is not OK skips all of this.
			gameObject.SetActive(false);
		}
	}
	
	public void CancelOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		gameObject.SetActive(false);
	}
	
	public void UseInvadeConfigOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		if (mSelectedSoldier != null)
		{
			SetHeros(mSelectedSoldier.InvadeSoldierStorage.Heros as List<Hero>);
		}
	}
	
	public void ChangeSoldierOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		// Gives the chooser the soldier types already used in the team.
		UISystem.Instance.armyTrainChoosingUI.EnterMeFromFamilyFightTeamConfig(mHeroStorage.usedSoldierDict);
	}
	
	public void ChangeHeroOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		// The storage must carry the current soldier id before the hero chooser receives it.
		mHeroStorage.SetSoldierId(mSelectedSoldierId);
		UISystem.Instance.heroChoosingUI.EnterMeWithStorage(mHeroStorage);
	}
}
