/*
 * Shows one family exploration team: member slots, its state with a start or end hour, and, while
 * the team is exploring, a progress slider with event markers. Setting FamilyTeam redraws
 * everything, pushing members into the fixed FamilyTeamMemberItem slots and choosing backgrounds
 * and text by team state. Event markers are built from the team's generated events, and any marker
 * left of the slider thumb is marked finished.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FamilyTeamItem : MonoBehaviour, IDynamicSpritesProvider
{
	public UILabel teamNameLabel;

	public UILabel teamStateLabel;

	public UISprite backgroundSprite;

	public UISprite s_backgroundSprite;

	public Color teamEmptyTextColor;

	public Color teamFullTextColor;

	public Color teamProcessTextColor;

	public TeamEventTypeRecorder teamEventType;

	public UISlider processSlider;

	public GameObject processObject;

	UISprite[] IDynamicSpritesProvider.DynamicSprites
	{
		set
		{
			dynamicSprites = value;
		}
		get
		{
			return dynamicSprites;
		}
	}

	public UISprite[] dynamicSprites;

	private FamilyTeam familyTeam;

	public List<FamilyTeamMemberItem> familyTeamMemberItemList = new List<FamilyTeamMemberItem>();

	public List<TeamEventObject> teamEventObjectList = new List<TeamEventObject>();

	/// <summary>
	/// Assigning a team is the only trigger for a redraw, so the item changes only when a team is
	/// assigned again.
	/// </summary>
	public FamilyTeam FamilyTeam
	{
		get
		{
			return familyTeam;
		}
		set
		{
			familyTeam = value;
			UpdateAll();
		}
	}

	private void Start()
	{
		DynamicAtlasProvider.Instance.ProvideAtlasForPrefab(DynamicAtlasEnum.Family, base.gameObject, dynamicSprites);
	}

	private void OnDestroy()
	{
	}

	private void UpdateAll()
	{
		// A team with index 0 hides the item; the rest of the redraw still runs.
		if (familyTeam.index == 0)
		{
			base.gameObject.SetActive(value: false);
		}
		else
		{
			base.gameObject.SetActive(value: true);
		}
		// More members than slots stops the redraw with a warning, so the labels and state stay as
		// they were.
		if (familyTeam.familyMemberList.Count > familyTeamMemberItemList.Count)
		{
			Debug.LogWarning("FamilyTeamItem.UpdateAll : familyMemberList.Count is Greater than playerHeroItemList.Count, so Stopped");
			return;
		}
		int i;
		for (i = 0; i < familyTeam.familyMemberList.Count; i++)
		{
			familyTeamMemberItemList[i].Reset(familyTeam.familyMemberList[i], familyTeam);
		}
		// Slots past the last member are reset with a null member but keep the team, so an empty
		// slot can still be clicked to join.
		for (; i < familyTeamMemberItemList.Count; i++)
		{
			familyTeamMemberItemList[i].Reset(null, familyTeam);
		}
		teamNameLabel.text = string.Format(LocalizationTool.GetText("team_index_"), familyTeam.index);
		// A team without an id uses the current server time times 1000 as the stamp when working
		// out the hours shown.
		long num = (FamilyTeam.teamId != 0L) ? FamilyTeam.teamId : Convert.ToInt64(GameSystem.GetCurrentServerTime() * 1000.0);
		switch (familyTeam.familyTeamState)
		{
		case FamilyTeamState.Ready:
			backgroundSprite.gameObject.SetActive(value: true);
			s_backgroundSprite.gameObject.SetActive(value: false);
			processObject.SetActive(value: false);
			// Five members is the full mark: fewer shows the idle text in the empty colour, five
			// or more shows the full text. Hours are padded to two digits, so 9 shows as "09:00".
			if (familyTeam.familyMemberList.Count < 5)
			{
				teamStateLabel.color = teamEmptyTextColor;
				teamStateLabel.text = string.Format(LocalizationTool.GetText("team_state_idle_"), $"{Constant.TranslateTimeStampToFamilyTeamStartHour(num):00}:00");
			}
			else
			{
				teamStateLabel.color = teamFullTextColor;
				teamStateLabel.text = string.Format(LocalizationTool.GetText("team_state_full_"), $"{Constant.TranslateTimeStampToFamilyTeamStartHour(num):00}:00");
			}
			break;
		case FamilyTeamState.Process:
			backgroundSprite.gameObject.SetActive(value: false);
			s_backgroundSprite.gameObject.SetActive(value: true);
			processObject.SetActive(value: true);
			teamStateLabel.color = teamProcessTextColor;
			teamStateLabel.text = string.Format(LocalizationTool.GetText("team_state_process_"), $"{Constant.TranslateTimeStampToFamilyTeamEndHour(num):00}:00");
			break;
		case FamilyTeamState.Finished:
			backgroundSprite.gameObject.SetActive(value: false);
			s_backgroundSprite.gameObject.SetActive(value: true);
			processObject.SetActive(value: false);
			teamStateLabel.color = teamProcessTextColor;
			teamStateLabel.text = "探索结束(木有文本)";
			break;
		}
		UpdateTeamEvents();
		UpdateTeamProcess();
	}

	private void UpdateTeamEvents()
	{
		if (FamilyTeam != null && FamilyTeam.familyTeamState == FamilyTeamState.Process)
		{
			// Events are generated again on each redraw, and marker i shows event i; a type not
			// listed here hides its marker.
			FamilyTeam.GenerateTeamEvents();
			for (int i = 0; i < FamilyTeam.teamEventList.Count; i++)
			{
				switch (FamilyTeam.teamEventList[i].teamEventType)
				{
				case TeamEventType.army:
					teamEventObjectList[i].Reset(isActive: true, teamEventType.armySprite);
					break;
				case TeamEventType.package:
					teamEventObjectList[i].Reset(isActive: true, teamEventType.packageSprite);
					break;
				case TeamEventType.civilian:
					teamEventObjectList[i].Reset(isActive: true, teamEventType.civilianSprite);
					break;
				case TeamEventType.robber:
					teamEventObjectList[i].Reset(isActive: true, teamEventType.robberSprite);
					break;
				default:
					teamEventObjectList[i].Reset(isActive: false, null);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Progress is the time since the start hour divided by the span, with the start hour set four
	/// hours before the end hour. For example, with end hour 14 and a server time of 12:30, the
	/// progress is (12.5 − 10) / 4 = 0.625. Adding 24 handles a start hour that falls on the
	/// previous day.
	/// </summary>
	private void UpdateTeamProcess()
	{
		if (FamilyTeam != null && FamilyTeam.familyTeamState == FamilyTeamState.Process)
		{
			long teamId = FamilyTeam.teamId;
			int endHour = Constant.TranslateTimeStampToFamilyTeamEndHour(teamId);
			int startHour = endHour - 4;
			DateTime dateTime = Constant.StampToDateTime(Convert.ToInt64(GameSystem.GetCurrentServerTime() * 1000.0));
			float num = (float)dateTime.Hour + (float)dateTime.Minute / 60f;
			float num2 = endHour - startHour;
			if (num2 < 0f)
			{
				num2 += 24f;
			}
			num -= startHour;
			if (num < 0f)
			{
				num += 24f;
			}
			processSlider.value = num / num2;
			// Markers are compared with the thumb in world x, so a marker whose position the thumb
			// has passed is finished.
			for (int i = 0; i < teamEventObjectList.Count; i++)
			{
				Vector3 position = processSlider.thumb.position;
				if (position.x > teamEventObjectList[i].transform.position.x)
				{
					teamEventObjectList[i].FinishEvent();
				}
			}
		}
	}

	public void ItemOnClick()
	{
		// Joining is allowed only when the player has no current hero in team storage, and only
		// for a team with fewer than five members.
		if (GameSystem.MyFamilyTeamStorage.CurrentHero == null)
		{
			if (FamilyTeam == null || FamilyTeam.familyMemberList.Count < 5)
			{
				UISystem.Instance.familyUI.JoinTargetFamilyTeam(FamilyTeam.teamId);
			}
		}
	}

	private void LoadAtlas()
	{
		UIAtlas familyAtlas = UISystem.Instance.familyUI.familyAtlas;
		for (int i = 0; i < dynamicSprites.Length; i++)
		{
			dynamicSprites[i].atlas = familyAtlas;
		}
	}
}
