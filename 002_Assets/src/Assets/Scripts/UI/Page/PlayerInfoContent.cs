/*
 * Shows the player's summary stats in labels that stay current: buildings, heroes, vassal cities,
 * population, AP, fighting power, head icon and VIP level. Init subscribes each Update method to
 * the global events that change its value. It then calls every one once, so the labels are filled
 * before any event fires. Calling Init again adds every handler a second time.
 */
using UnityEngine;

public class PlayerInfoContent : MonoBehaviour
{
	public HeadIconForScaleItem myHeadIconItem;
	public VipItem vipItem;

	public UILabel heroInfoLabel;
	public UILabel vassalInfoLabel;
	public UILabel populationLabel;
	public UILabel apInfoLabel;
	public UILabel buildingInfoLabel;
	public UILabel fightInfoLabel;
	
	
	public void Init()
	{
		GameSystem.Instance.Event_TotalOwnedBuildingLevelChanged += UpdateBuildingInfo;
		GameSystem.Instance.Event_OwnedHeroCountChanged += UpdateHeroInfoInfo;
		
		// The vassal label is refreshed on sub-city count, city level and VIP level changes alike,
		// and always reads both the count and the limit.
		City.Instance.Event_SubCityCountChanged += UpdateVassalInfo;
		City.Instance.Event_LevelChanged += UpdateVassalInfo;
		Player.Instance.Event_VipLevelChanged += UpdateVassalInfo;
		
		GameSystem.Instance.Event_TotalPopulationChanged += UpdatePopulationInfo;
		
		Player.Instance.Event_APChanged += UpdateApInfo;
		Player.Instance.Event_APLimitChanged += UpdateApInfo;

		Player.Instance.Event_TotalFightingPowerChanged += UpdateFightInfo;
		Player.Instance.Event_MyHeadIconChanged += UpdateHeadIcon;
		Player.Instance.Event_VipLevelChanged += UpdateVipInfo;
		
		
		UpdateBuildingInfo();
		UpdateHeroInfoInfo();
		UpdateVassalInfo();
		UpdatePopulationInfo();
		UpdateApInfo();
		UpdateFightInfo();
		UpdateHeadIcon();
		UpdateVipInfo();
	}
	
	public void UpdateBuildingInfo()
	{
		buildingInfoLabel.text = GameSystem.TotalOwnedBuildingLevel.ToString();
	}
	
	public void UpdateHeroInfoInfo()
	{
		// Rendered as owned over total, e.g. "3/10".
		heroInfoLabel.text = string.Format("{0}/{1}",  GameSystem.CurrentOwnedHeroCount, GameSystem.TotalAvailableHeroCount);
	}
	
	public void UpdateVassalInfo()
	{
		vassalInfoLabel.text = string.Format("{0}/{1}", City.SubCityCount, City.SubCityLimit);
	}
	
	public void UpdatePopulationInfo()
	{
		populationLabel.text = GameSystem.TotalPopulation.ToString();
	}
	
	public void UpdateApInfo()
	{
		apInfoLabel.text = string.Format("{0}/{1}", Player.AP,  Player.AP_Limit);
	
		Player.AP.ToString();
	}
	
	public void UpdateFightInfo()
	{
		fightInfoLabel.text = Player.TotalFightingPower.ToString();
	}
	
	public void UpdateHeadIcon()
	{
		myHeadIconItem.HeadIconId = Player.HeadIconId;
	}
	
	public void UpdateVipInfo()
	{
		vipItem.VipLevel = Player.Vip;
	}
}
