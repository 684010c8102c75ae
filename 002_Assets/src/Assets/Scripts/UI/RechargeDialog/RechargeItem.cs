/*
 * Shows one recharge offer and starts its purchase. Setting RechargeId loads the offer's table
 * row, fills in the title, price and icon, and calls RefreshItem. RefreshItem picks one badge and
 * reward line from the player's paid ids, the limit-time flag and hasReward. A click asks the
 * server for an order through NetworkManager.PayStart. PayStartFinish then hands the returned
 * order id and notify URL to the SDK pay call, and on iPhone it also starts an in-app purchase.
 * rechargeData is shared by all these steps, so RechargeId must be set before RefreshItem or a
 * click.
 */
using System;
using UnityEngine;
using SimpleJson;

public class RechargeItem : MonoBehaviour {
	public GameObject cutIcon;
	public UILabel itemTitleLabel;
	public UISprite itemIconSprite;
	public UILabel moneyNumberLabel;
	public UILabel rewardPrompt;
	public GameObject doubleIcon;
	public GameObject limitTimeIcon;
	public GameObject firstPayIcon;
	private int rechargeId;
	
	private bool hasReward;
	/// <summary>
	/// Row for rechargeId. It is cached so that setting the same id again skips the DataManager
	/// lookup, and every price and reward value shown comes from it.
	/// </summary>
	private NewRechargeData rechargeData;

	/// <summary>
	/// Hides all three badges first and then shows at most one, so LabelIcon.None, or any other
	/// value, leaves the item without a badge.
	/// </summary>
	public void SetLabelIcon(LabelIcon icon)
	{
		doubleIcon.SetActive(false);
		limitTimeIcon.SetActive(false);
		firstPayIcon.SetActive(false);
		if(icon== LabelIcon.Double)
			doubleIcon.SetActive(true);
		else if(icon== LabelIcon.LimitTime)
			limitTimeIcon.SetActive(true);
		if(icon== LabelIcon.FirstPay)
			firstPayIcon.SetActive(true);
	}
	
	public int RechargeId {
		get {
			return rechargeId;
		}
		set {
			rechargeId = value;
		
			if(rechargeData == null || rechargeData.ID != rechargeId)
			{
				rechargeData = DataManager.GetNewRechargeData(rechargeId);
			}
			if(rechargeData != null)
			{
				// The {1}{0} order puts Number before the localized currency name; for example,
				// Number 60 gives "60" followed by that text.
				itemTitleLabel.text = string.Format("{1}{0}",LocalizationTool.GetText("resource_name_9999"),rechargeData.Number.ToString());
				RefreshItem();
				moneyNumberLabel.text = rechargeData.PriceName;
				itemIconSprite.spriteName = rechargeData.Image;
			}
		}
	}

	public void RefreshItem()
	{
		// Badge priority: an unpaid offer shows the limit-time reward while that event is on, and
		// otherwise the first-pay reward. Only offers already in PaidIds can show the double
		// badge, and only while hasReward is true.
		if(Player.HasRechargeLimitTimeReward && !Player.PaidIds.Contains(rechargeId))
		{
			SetLabelIcon(LabelIcon.LimitTime);
			rewardPrompt.gameObject.SetActive(true);
			rewardPrompt.text = string.Format(LocalizationTool.GetText("reward_yuan_bao"),rechargeData.LimitTimeReward.ToString());
		}
		else if(!Player.PaidIds.Contains(rechargeId))
		{
			SetLabelIcon(LabelIcon.FirstPay);
			rewardPrompt.gameObject.SetActive(true);
			rewardPrompt.text = string.Format(LocalizationTool.GetText("reward_yuan_bao"),rechargeData.OverTimeReward.ToString());
		}
		else if(hasReward)
		{
			SetLabelIcon(LabelIcon.Double);
			rewardPrompt.gameObject.SetActive(true);
			rewardPrompt.text = string.Format(LocalizationTool.GetText("reward_yuan_bao"),rechargeData.Reward.ToString());
		}
		else
		{
			SetLabelIcon(LabelIcon.None);
			rewardPrompt.gameObject.SetActive(false);
		}
	}
	
	public bool HasReward {
		get {
			return hasReward;
		}
		set {
			hasReward = value;
			// While the id is 0 the flag is only stored, and RefreshItem reads it later. This
			// setter toggles only the double badge and the prompt and leaves the other badges as
			// they are.
			if(rechargeId != 0 )
			{
				if(hasReward)
				{
					if(rechargeData == null || rechargeData.ID != rechargeId)
					{
						rechargeData = DataManager.GetNewRechargeData(rechargeId);
					}
					doubleIcon.gameObject.SetActive(true);
					rewardPrompt.gameObject.SetActive(true);
					rewardPrompt.text = string.Format(LocalizationTool.GetText("reward_yuan_bao"),rechargeData.Reward.ToString());
				}
				else
				{
					doubleIcon.gameObject.SetActive(false);
					rewardPrompt.gameObject.SetActive(false);
				}
			}
		}
	}

	// Use this for initialization
	void Start () {
	
	}

	// Update is called once per frame
	void Update () {
	
	}


	public void ItemOnClick() {
		SoundSystem.Instance.PlayUISFX (sfxClipName.sfx_button_press);

		// Sends the price as text together with the offer ID; the server's reply arrives in
		// PayStartFinish.
		NetworkManager.Instance.PayStart(rechargeData.Price.ToString(),rechargeData.ID,PayStartFinish);

	}

	void PayStartFinish(JsonObject data)
	{
		// Any code other than NetworkManager.CODE_OK ends here after the log line, and no purchase
		// is started.
		var code = Convert.ToInt32(data["code"]);
		
		Debug.Log(string.Format ("PayStartFinish --------------- with code:{0} data:{1}",code,data));
		
		if(NetworkManager.CODE_OK == code)
		{
			
			string orderId = (data["orderGo"]).ToString();
			string callbackURL = (data["agame_pay_notify"]).ToString();

			// The SDK pay call runs on every platform once the order exists; the iPhone check
			// below adds the store purchase alongside it.
			AndroidInterfaces.CallSdkPay(Player.UID.ToString(),rechargeData.Name,rechargeData.Price,orderId,callbackURL);
				
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				IAPManager.GetInstance().StartPurchase(rechargeData);
			}
		}
	}
	
	
}
