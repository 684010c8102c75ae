/*
 * Drives one city marker on the world map and decides what a click on it does. The open/closed
 * state is not stored in a field: it is kept as the tint of cityImage, where white means open and
 * gray means closed. The family and declare flags are shown by toggling their widgets. A click
 * while the world map is in prop-using mode with a migration prop chosen asks for confirmation and
 * sends UseMigrationProp. The request's callback moves the player to the reported city, updates
 * the prop count, opens the workshop stock tab and clears the chosen prop. Outside that mode a
 * click shows a not-open message, requests a city summary, or opens the attack page for city 0.
 */
using System;
using UnityEngine;
using SLGSanGuo.DataClass;
using SimpleJson;

public class StateCityItem : MonoBehaviour
{
	public UISprite cityImage;
	public GameObject cityGlowBlue;
	public GameObject cityGlowRed;
	public UILabel cityLordLabel;
	public UILabel cityNameLabel;
	public GameObject myDeclareFlag;
	public int locationIndex = 0;
	public int cityNo = 0;
	public int ownerFamilyId = 0;
	
	public GameObject cityNameBG;
	public GameObject myCityNameBG;
	
	private static Color grayCityColor = new Color(0.3922f,0.3922f,0.3922f);
	
	// Use this for initialization
	public void Start ()
	{
	}
	
	/// <summary>
	/// Reads IsOpenCity, so the tint must be set before this flag or the glow follows the previous
	/// tint. A closed city shows neither glow, while the two name backgrounds switch on the flag
	/// alone.
	/// </summary>
	public bool IsMyFamilyCityFlag {
		set {
			if(IsOpenCity){
				cityGlowBlue.SetActive(value);
				cityGlowRed.SetActive(!value);
			}else{
				cityGlowBlue.SetActive(false);
				cityGlowRed.SetActive(false);
			}
			
			cityNameBG.SetActive(!value);
			myCityNameBG.SetActive(value);
		}
	}
	
	public bool IsOpenCity
	{
		set {
			cityImage.color = value ? Color.white : grayCityColor;
		}
		
		get {
			// The city reads as open only while the tint equals white, so any other tint counts as
			// closed.
			return  cityImage.color == Color.white;
		}
	}
	
	public bool IsMyDeclareCity
	{
		set {
			myDeclareFlag.SetActive(value);
		}
		
		get {
			return myDeclareFlag.activeSelf;
		}
	}

	public void ItemOnClick ()
	{
		// In prop-using mode with no migration prop chosen, the click does nothing.
		if(UISystem.Instance.worldMapUI.PropUsingMode){
			if(UISystem.Instance.worldMapUI.MigrationPropId != PropId.None){
				if(cityNo ==Player.CityNo){
					UISystem.ShowDialog(LocalizationTool.GetText("migrate_target_same"), null, ConfirmStyle.NoButton, XiaoChanStyle.naughty);
				}else{
					SLGSanGuo.DataClass.NPCCityData data = DataManager.GetNPCCityData(cityNo);
					string state = LocalizationTool.GetText(string.Format("state_{0}", data.State));
					string cityName = LocalizationTool.GetText(string.Format("npc_city_name_{0}", cityNo));
					// The migration request is sent only when the player confirms the dialog.
					UISystem.ShowDialog(string.Format(LocalizationTool.GetText("migrate_confirm_"),state, cityName), null, ConfirmStyle.YesNo, XiaoChanStyle.normal, delegate(bool flag) {
						if(flag){
							NetworkManager.UseMigrationProp(UISystem.Instance.worldMapUI.MigrationPropId, cityNo, UseMigrationPropCallback );
						}
					});
				}
			}
		}else{
			if (!IsOpenCity) {
				UISystem.ShowDialog (TextManager.GetText ("ac_this_city_not_open_ac"));
			} else if (cityNo != 0) {
				// The second argument is true when the city's owning family is the player's
				// family.
				NetworkManager.GetCitySummery (cityNo, ownerFamilyId  == Player.FamilyId, CitySummary.GetCitySummeryFinish) ;
			}else{
				// Reached only for cityNo 0, which opens the attack page instead of requesting a
				// summary.
				UISystem.Instance.attackCityUI.ShowPage(cityNo);
			}
		}
	}
	
	/// <summary>
	/// The result code, new city ID and remaining prop count come from the reply, and the prop ID
	/// from the sent message.
	/// </summary>
	private void UseMigrationPropCallback(JsonObject data, JsonObject msg){
		int code = Convert.ToInt32 (data ["code"]);
		Debug.Log(string.Format("UseMigrationPropCallback --------------- with code:{0} data:{1}", code, data));
		if (NetworkManager.CODE_OK == code) {
			PropId propId = (PropId)Convert.ToInt32(msg["propID"]);
			int cityId = Convert.ToInt32(data["cityID"]);
			int propCount = Convert.ToInt32(data["propNum"]);
			Player.CityNo = cityId;
			GameSystem.Props[propId].PropCount = propCount;
			string message = LocalizationTool.GetText("migrate_success");
			UISystem.ShowDialog(message, null, ConfirmStyle.Yes, XiaoChanStyle.normal, null, delegate {
				UISystem.Instance.worldMapUI.ShowState();
				UISystem.Instance.mainUI.ButtonWorkshopOnClick();
				UISystem.Instance.workshopUI.SwitchTab(ItemTab.Stock_Prop);
			});
			
			
		}else{
			string message = LocalizationTool.GetText("migrate_failed");
			UISystem.ShowDialog(message, null, ConfirmStyle.Yes, XiaoChanStyle.bad, null, delegate {
				UISystem.Instance.worldMapUI.ShowState();
				UISystem.Instance.mainUI.ButtonWorkshopOnClick();
				UISystem.Instance.workshopUI.SwitchTab(ItemTab.Stock_Prop);
			});
		}
		
		// Cleared after success and failure alike, so a later click in prop mode starts no
		// migration until a prop is chosen again.
		UISystem.Instance.worldMapUI.MigrationPropId = PropId.None;
	}
}
