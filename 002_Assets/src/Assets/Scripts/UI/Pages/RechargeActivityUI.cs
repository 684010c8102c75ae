/*
 * Shows a recharge ranking activity. ShowPage resets the rank bar and button text, shows the page
 * and requests the hero pay data, whose response fills the header texts, reward icon, rank rows
 * and the height of the rank background bar. A non-OK response hides the page and passes 0 to the
 * city screen's hero pay button. myRewardNum, taken from the response, decides whether the action
 * button claims the pending reward or opens the recharge page, and it is zeroed after a successful
 * claim. SetPageVisible shows the page directly; the atlas methods implement IDynamicUIRes, and
 * leaving the UI queue unloads the atlas.
 */
using UnityEngine;
using System;

using SimpleJson;

// 充值活动
public class RechargeActivityUI : BaseUI , IDynamicUIRes {
	public static RechargeActivityUI instance;
	
	public UISprite[] activityAtlasSprites;
	
	public UITexture heroTexture;				// 主角贴图
	public UILabel titleLabel;					// 活动标题
	public UISprite rewardIcon;					// 奖励图标
	public UISprite rewardRankBG;				// 充值排名背景条
	
	public UILabel rechargeActivityDescLabel;		// 充值活动描述
	public UILabel rechargeActivityNo1Label;		// 充值排名1
	public UILabel rechargeActivityNo2Label;		// 充值排名2
	public UILabel rechargeActivityNo3Label;		// 充值排名3
	public UILabel totalRewardLabel;				// 奖励数量
	public UILabel gainOrRechargeLabel;				// 领取/充值
	
	/// <summary>
	/// Rank rows in display order; index 0 holds rank 1.
	/// </summary>
	public RechargeActivityRankItem[] rankItemList; // 排名列表
	
	private bool visible;
	private int popStackCount;
	private int changeVisibleCount;
	
    private AssetBundle assetBundle;
    private UIAtlas activityAtlas;
	
	/// <summary>
	/// Reward amount the player can claim; 0 or less means nothing to claim, so the button offers
	/// recharging instead.
	/// </summary>
	private int myRewardNum; // 我的奖励数量
	
    public AssetBundle AssetBundle {
		get {
			return this.assetBundle;
		}
		set {
			this.assetBundle = value;
		}
	}

    public UISprite[] Sprites {
    	get {
    		return this.activityAtlasSprites;
    	}
    }
	
	void Awake()
	{
		
	}

	void Start () {
		UISystem.Instance.rechargeActivityUI = this;
		instance = this;
		this.pageGameObject.SetActive(false);
		
		this.Event_QuitQueue += HandleThisQuitQueue;
	}
	
	public void Init()
	{
		
	}
	
	public void ShowPage()
	{
		this.SetPageVisible(true,0,0);
		// Collapses and hides the rank bar until the response says how many rows qualify.
		this.rewardRankBG.height = 0;
		this.gainOrRechargeLabel.text = TextManager.GetText("recharge");
		this.rewardRankBG.gameObject.SetActive(false);
		NetworkManager.HeroPayInfo((data) => HeroPayInfoFinish(data));
	}
	
	/// <summary>
	/// Both branches go straight to the base class, so showing this page does not wait for the
	/// atlas.
	/// </summary>
	public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
	{
		this.visible = visible;
		this.popStackCount = popStackCount;
		this.changeVisibleCount = changeVisibleCount;
		if(visible == true)
		{
			base.SetPageVisible(visible, popStackCount, changeVisibleCount);
		}
		else
		{
			base.SetPageVisible(visible, popStackCount, changeVisibleCount);
		}
	}
	
	public void AfterLoadAtlas()
	{
		base.SetPageVisible(this.visible, this.popStackCount, this.changeVisibleCount);
	}
	
	private void HeroPayInfoFinish(JsonObject data)
	{
		int code = Convert.ToInt32(data["code"]);
		Debug.Log(string.Format("HeroPayInfoFinish --------------- with code:{0} data:{1}", code, data));
		
		if(NetworkManager.CODE_OK == code)
		{
			// Counts ranking rows whose pay reaches Constant.HERO_PAY_MIN_JIFEN; used only to size
			// the rank background bar.
			int enableShowScrollRankSize = 0; // 可显示的滚动排名项数量
			JsonObject myRewardData = data["myReward"] as JsonObject;
			JsonObject rewardInfoData = data["rewardInfo"] as JsonObject;
			int heroId = Convert.ToInt32(rewardInfoData["heroid"]);
			int top2spirit = Convert.ToInt32(rewardInfoData["top2spirit"]);
			int top3spirit = Convert.ToInt32(rewardInfoData["top3spirit"]);
			int ratio = Convert.ToInt32(rewardInfoData["ratio"]);
			// Only the first element of myReward's num, type and id arrays is used.
			this.myRewardNum = Convert.ToInt32((myRewardData["num"] as JsonArray)[0]);

			// 设置标题信息
			this.SetContent(heroId, 
				Convert.ToInt32((myRewardData["type"] as JsonArray)[0]),
				Convert.ToInt32((myRewardData["id"] as JsonArray)[0]),
				this.myRewardNum,
				top2spirit, 
				top3spirit, 
				ratio);
			
			// 设置排名信息
			JsonArray richList = data["richList"] as JsonArray;
			foreach(JsonObject rankInfo in richList)
			{
				int rank = Convert.ToInt32(rankInfo["rank"]);
				int currPay = Convert.ToInt32(rankInfo["currPay"]);
				string name = rankInfo["name"].ToString();
				
				// Expects rank to lie between 1 and the length of rankItemList; rows missing from
				// the response keep their earlier content.
				this.rankItemList[rank-1].SetContent(rank, name, currPay); // rank从1开始，但列表下标从0开始
				if(currPay >= Constant.HERO_PAY_MIN_JIFEN)
				{
					++enableShowScrollRankSize;
				}
			}
			
			this.RefreshGainOrRechargeLabel();
			
			// Capped at three rows of 70 units each: two qualifying ranks give a 140-high bar,
			// five give 210, and none hides the bar.
			if(enableShowScrollRankSize > 3)
			{
				enableShowScrollRankSize = 3;
			}
			
			if(enableShowScrollRankSize > 0)
			{
				this.rewardRankBG.gameObject.SetActive(true);
				this.rewardRankBG.height = enableShowScrollRankSize * 70;
			}
			else
			{
				this.rewardRankBG.gameObject.SetActive(false);
			}
		}
		else
		{
			UISystem.Instance.cityUI.ShowHeroPayButton(0);
			this.SetPageVisible(false,0,0);
		}
	}
	
	/// <summary>
	/// The text follows myRewardNum, recharge at 0 or below and gain above 0, matching what
	/// GainButtonOnClick will do.
	/// </summary>
	public void RefreshGainOrRechargeLabel()
	{
		this.gainOrRechargeLabel.text = this.myRewardNum <= 0 ? 
			TextManager.GetText("recharge") :
			TextManager.GetText("gain");
	}
	
	/// <summary>
	/// Fills the header from the hero and resource tables; heroId and rewardId are looked up by
	/// indexer in GameSystem.Heros and GameSystem.Resources, so both must exist there. rewardType
	/// is not read.
	/// </summary>
	public void SetContent(int heroId,
		int rewardType,
		int rewardId,
		int myRewardCount,
		int top2spirit,
		int top3spirit,
		int ratio)
	{
		Hero hero = GameSystem.Heros[(HeroId)heroId];
		
		// 加载主角图片资源
		ArtResManager.LoadHeroImage(hero.SpriteNameText, this.heroTexture);
		
		// 充值活动描述文字
		this.rechargeActivityDescLabel.text = 
			string.Format(TextManager.GetText("recharge_activity_desc"), 
				ratio,  
				GameSystem.Resources[(ResourceId)rewardId].NameText);
		
		// 充值排名
		this.rechargeActivityNo1Label.text = 
			string.Format(TextManager.GetText("recharge_activity_no_1"), hero.NameText);
		this.rechargeActivityNo2Label.text = 
			string.Format(TextManager.GetText("recharge_activity_no_2"), hero.NameText, top2spirit);
		this.rechargeActivityNo3Label.text = 
			string.Format(TextManager.GetText("recharge_activity_no_3"), hero.NameText, top3spirit);
		
		// 设置奖励图标
		this.rewardIcon.spriteName = GameSystem.Resources[(ResourceId)rewardId].SpriteNameText;
		
		// 设置奖励数量
		this.totalRewardLabel.text = string.Format("x{0}", myRewardCount);
	}
	
	// 点击领取按钮
	public void GainButtonOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		// Claims only when a reward is pending; otherwise RechargeUI.JumpToRechargeUI(true) opens
		// the recharge page, which does nothing until RechargeUI has run Start.
		if(this.myRewardNum > 0)
		{
			NetworkManager.HeroPayReward((data) => HeroPayRewardFinish(data));
		}
		else
		{
			RechargeUI.JumpToRechargeUI(true);
		}
	}
	
	public void HeroPayRewardFinish(JsonObject data)
	{
		int code = Convert.ToInt32(data["code"]);
		Debug.Log(string.Format("HeroPayRewardFinish --------------- with code:{0} data:{1}", code, data));
		
		if(NetworkManager.CODE_OK == code)
		{
			JsonObject reward = data["reward"] as JsonObject;
			UISystem.ShowRewardDialog(LocalizationTool.GetText("receive"), 
				LocalizationTool.GetText("confirm"), 
				ItemHelper.ReceiveItems(reward));
			
			// After a successful claim the count is reset locally rather than requested again, so
			// the button switches back to recharge.
			this.totalRewardLabel.text = string.Format("x0");
			this.myRewardNum = 0;
			this.RefreshGainOrRechargeLabel();
		}
	}

	// 点击关闭按钮
	public void CloseOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		this.SetPageVisible(false,0,0);
	}
	
	private void HandleThisQuitQueue(BaseUI cityUI) {
		//请求释放图片资源
		this.UnLoadAtlas();
	}
	
	public void LoadAtlas(bool justLoad = false)
    {
		if(null == this.AssetBundle)
		{
			// If a bundle is already held, the page is shown right away through AfterLoadAtlas;
			// justLoad is not read.
			ArtResManager.LoadAtlasRes(ArtResManager.Activity_Res_Path, new ArtResManager.LoadBandleFinishedHandler(this.BundleRequestFinished));
		}
		else
		{
			AfterLoadAtlas();
		}
    }
	
	// 资源AssetBundle下载完成回调方法
    private void BundleRequestFinished(string error, string text, AssetBundle recieveBundle)
    {
		this.AssetBundle = recieveBundle;
		
        // Takes the UIAtlas from the bundle's Activity object and assigns it to the static sprites
        // before AfterLoadAtlas shows the page.
        this.activityAtlas = (this.assetBundle.Load("Activity", typeof(GameObject)) as GameObject).GetComponent<UIAtlas>();
		this.SetSpriteAtlas(this.activityAtlas);
		
        AfterLoadAtlas();
    }
	
	/// <summary>
	/// Detaches the static sprites before the bundle is unloaded, then drops the atlas reference.
	/// </summary>
	public void UnLoadAtlas()
	{
		this.SetSpriteAtlas(null);
		if(this.AssetBundle != null)
		{
			ArtResManager.UnloadAtlasRes(ArtResManager.Activity_Res_Path, this.AssetBundle, true);
		}
		if(this.activityAtlas != null)
		{
			this.activityAtlas = null;
		}
	}
	
	public void SetSpriteAtlas(UIAtlas atlas)
	{
		foreach(UISprite sprite in this.Sprites)
		{
			sprite.atlas = atlas;
		}
	}
}
