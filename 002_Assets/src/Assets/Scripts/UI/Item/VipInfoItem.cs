/*
 * Shows one VIP level's card: title, benefit text, the gift's rewards and a claim button. Init
 * loads the level's data and gift, moves the gift-gained subscription to the new gift,
 * re-subscribes to VIP level changes and redraws; both events later refresh only the button.
 * OnDestroy drops both subscriptions once a gift has been set.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SLGSanGuo.DataClass;

public class VipInfoItem : MonoBehaviour {
	
	public UILabel titleLabel;
	public UILabel infoLabel;
	
	public List<MailAttachmentItem> rewardList;
	public List<UISprite> rewardSlotSpritelist;
	public UISprite hasGotSprite;
	public UISprite buttonNormalSprite;
	public UISprite buttonDisableSprite;
	public UILabel buttonNormalLabel;
	public UILabel buttonDisableLabel;
	public UIScrollView textScrollView;
	public UILabel giftTitleLabel;
	private VipData vipData;
	private int id;
	private VipGift vipGift;
	
	public int ID
	{
		get {return id;}
	}
	
	public int VipLevel
	{
		get {return vipData.VIP;}
	}

	public void Init(int vipLevel)
	{
		vipData = DataManager.GetVipData(vipLevel);
		// Drop the old gift's handler so repeated Init calls leave only the current gift
		// subscribed.
		if(vipGift != null) vipGift.Event_Gained -= UpdateButton;
		vipGift = Player.VipGiftDict[vipLevel];
		
		// Remove before adding so calling Init again does not stack a second level-change handler.
		Player.Instance.Event_VipLevelChanged -= UpdateButton;
		vipGift.Event_Gained += UpdateButton;
		Player.Instance.Event_VipLevelChanged += UpdateButton;
		
		id = vipData.ID;
		
		UpdateAll();
	}
	
	private void Start()
	{
		textScrollView.ResetPosition();
	}
	
	private void OnDestroy()
	{
		if(vipGift != null)
		{
			vipGift.Event_Gained -= UpdateButton;
			Player.Instance.Event_VipLevelChanged -= UpdateButton;
		}
	}
	
	private void UpdateAll()
	{
		UpdateContentText();
		UpdateRewards();
		UpdateButton();
	}
	
	private void UpdateContentText()
	{
		if(vipData == null) return;
		
		titleLabel.text = string.Format(LocalizationTool.GetText("vip_info_title_"), vipData.VIP);
		
		// Gathers numbered keys vip{level}_1, vip{level}_2 and so on until one is missing; level 3
		// with keys vip3_1 and vip3_2 gives a leading newline then two lines. A gap in the
		// numbering ends the text there.
		string content = "\n";
		int index = 1;
		string key = string.Format("vip{0}_{1}", vipData.VIP, index);
		while(LocalizationTool.HasKey(key))
		{
			content += LocalizationTool.GetText(key);
			content += "\n";
			
			index ++;
			key = string.Format("vip{0}_{1}", vipData.VIP, index);
		}

		infoLabel.text = content;
		giftTitleLabel.text = LocalizationTool.GetText(string.Format("vip_gift_{0}", vipData.VIP));
	}
	
	private void UpdateRewards()
	{
		// No gift data: hide every reward and its slot.
		if(vipGift.GiftData == null)
		{
			for(int i = 0; i < rewardList.Count; i ++)
			{
				rewardList[i].gameObject.SetActive(false);
				rewardSlotSpritelist[i].gameObject.SetActive(false);
			}
			return;
		}
		
		// Fill the first slots in order and hide the rest; with more rewards than slots the slots
		// are left as they were.
		if(vipGift.GiftData.RewardList.Count <= rewardList.Count)
		{
			int count = vipGift.GiftData.RewardList.Count;
			int i = 0;
			for( ; i < count; i ++)
			{
				rewardList[i].gameObject.SetActive(true);
				rewardList[i].Reset(
					vipGift.GiftData.RewardList[i].d2.d1, 
					(ItemType)vipGift.GiftData.RewardList[i].d1, 
					vipGift.GiftData.RewardList[i].d2.d2,
					true );
				rewardSlotSpritelist[i].gameObject.SetActive(true);
			}
			for( ; i < rewardList.Count; i ++)
			{
				rewardList[i].gameObject.SetActive(false);
				rewardSlotSpritelist[i].gameObject.SetActive(false);
			}
		}
	}
	
	private void UpdateButton()
	{
		// Three states: claimed shows only the has-got mark, unclaimed with Player.Vip at or above
		// this level shows the normal button, otherwise the disabled one.
		if(!vipGift.Gained)
		{
			if(Player.Vip >= vipData.VIP)
			{
				buttonNormalSprite.gameObject.SetActive(true);
				buttonNormalLabel.gameObject.SetActive(true);
				buttonDisableSprite.gameObject.SetActive(false);
				buttonDisableLabel.gameObject.SetActive(false);
			}
			else
			{
				buttonNormalSprite.gameObject.SetActive(false);
				buttonNormalLabel.gameObject.SetActive(false);
				buttonDisableSprite.gameObject.SetActive(true);
				buttonDisableLabel.gameObject.SetActive(true);
			}
			
		}
		else
		{
			buttonNormalSprite.gameObject.SetActive(false);
			buttonNormalLabel.gameObject.SetActive(false);
			buttonDisableSprite.gameObject.SetActive(false);
			buttonDisableLabel.gameObject.SetActive(false);
		}
		
		hasGotSprite.gameObject.SetActive(vipGift.Gained);
	}
	
	private void UpdateLiuGuangFX()
	{
		// Re-points the particle and render-queue helpers in this card to the UIPanel above it.
		foreach(ParticleToParentSpace pps in this.GetComponentsInChildren<ParticleToParentSpace>())
			pps.RefreshParentPanel();
		
		foreach(NGUISetRenderQueue nrsq in this.GetComponentsInChildren<NGUISetRenderQueue>())
			nrsq.RelativePanel = this.GetComponentInParent<UIPanel>();
	}
	
	public void ButtonRewardOnlick()
	{
		// Only asks vipUI for the gift when this level has gift data.
		if(vipGift.GiftData != null)
		{
			UISystem.Instance.vipUI.GainVipGift(vipData.VIP);
		}
	}
	
}
