/*
 * Recharge page showing the recharge items, the VIP progress bar and a countdown for a
 * time-limited recharge offer. Init requests the recharge data and gives the items ids from 1001
 * upward in array order. It marks the item matching Player.RewardPayID as carrying an unclaimed
 * reward and hooks VIP experience changes to UpdateVipInfo. Showing the page asks IAPManager for
 * products, and RechargeResultFinish applies the server's purchase result to the player, the items
 * and the dialogs. JumpToRechargeUI lets other pages open this one without holding a reference to
 * it.
 */
using UnityEngine;

using System;
using SimpleJson;

public class RechargeUI : BaseUI {
	/// <summary>
	/// Starts as a no-op and is replaced in Start, so calls made before this page's Start have no
	/// effect.
	/// </summary>
	public static Action<bool> JumpToRechargeUI = flag => {};
	public RechargeItem[] itemList;				// 充值列表
	public UILabel currentVipLabel;				// 当前VIP等级
	public UILabel nextVipLabel;				// 下一个VIP等级
	public UILabel sliderValueLabel;			// Slider值
	public UISprite sliderForegroundSprite;		// Slider前景图
	public UISlider slider;						// VIP信息Slider
	
	public UILabel tipLabel1;	// 再充提示文章
	public UILabel tipLabel2;	// VIP经验
	public UISprite tipSprite3;	// 箭头图标
	public UILabel tipLabel4;	// 可升级为
	public UILabel tipLabel5;	// VIPx
	
	public UILabel promptLabel; 	// 提示标签
	
	/// <summary>
	/// Cleared once the countdown has run out, which stops Update from checking the timer for the
	/// rest of this object's life.
	/// </summary>
	private bool needShowLimitRechargePrompt = true; // 是否要显示该充值倒计时提示
	
	private MarketItem boughtItem;
	
	void Start () {
		UISystem.Instance.rechargeUI = this;
		this.pageGameObject.SetActive(false);
		this.promptLabel.gameObject.SetActive(false);
		
		RechargeUI.JumpToRechargeUI = flag => {
			if(true == flag)
			{
				UISystem.Instance.mainUI.ButtonCityOnClick();
		        SetPageVisible(true);
			}
		};
	}
	
	void Update () {
		// 限时RMB充值礼包倒计时
		if(IsVisible && this.needShowLimitRechargePrompt == true)
		{
			// Server time is scaled by 1000 to compare with Player.TLimitTimeReward in
			// milliseconds; the remaining span is formatted by CommonTools.TimeToFormat2.
			long currentTimestamp = (long)(GameSystem.GetCurrentServerTime()*1000); // 单位毫秒
			long deltaTimestamp = Player.TLimitTimeReward - currentTimestamp; 
			if(deltaTimestamp > 0)
			{
				this.promptLabel.gameObject.SetActive(true);
				this.promptLabel.text = string.Format(TextManager.GetText("limit_recharge_prompt"), 
					CommonTools.TimeToFormat2(deltaTimestamp));
			}
			else
			{
				// When the offer expires, the label is hidden and every item refreshes once.
				this.promptLabel.gameObject.SetActive(false);
				this.needShowLimitRechargePrompt = false;
				
				// 刷新充值列表
				for(int i=0; i<this.itemList.Length; ++i)
				{
					this.itemList[i].RefreshItem();
				}
			}
		}
	}
	
	// 显示本界面
	public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
	{
		if(visible == true)
		{
            // Product info is requested on every show; hiding goes straight to the base class.
            IAPManager.GetInstance().RequestProducts();
		}
		
		base.SetPageVisible(visible,popStackCount,changeVisibleCount);
	}
	
	public void Init()
	{
		DataManager.RequestNewRechargeDatas(null);
		for(int i=0;i<this.itemList.Length;++i)
		{
			// Applies only while the player has not yet claimed the paid reward; ids follow array
			// order, so itemList[0] is 1001 and itemList[1] is 1002.
			if(false == Player.IsPaidReward && 
			   (1001+i) /* welfare_recharge.id */ == Player.RewardPayID)
			{
				this.itemList[i].HasReward = true;
			}
			this.itemList[i].RechargeId = 1001+i; // welfare_recharge[x].id
		}
		
		Player.Instance.Event_VipExpChanged += UpdateVipInfo;
		
		this.UpdateVipInfo();
	}
	
	// 点击背景遮罩层
	public void BlackOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		this.SetPageVisible(false,0,0);
	}
	
	// 点击VIP信息按钮
	public void VipInfoOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		this.SetPageVisible(false,0,0);
		UISystem.Instance.vipUI.SetPageVisible(true);
	}
	
	// 充值结果反馈
	public void RechargeResultFinish(JsonObject data)
	{
		int code = Convert.ToInt32(data["code"]);
		Debug.Log(string.Format("RechargeResultFinish --------------- with code:{0} data:{1}", code, data));
		
		if(code == NetworkManager.CODE_OK)
		{
			JsonObject detail = data["detail"] as JsonObject;
			Player.YuanBao = Convert.ToInt32(detail["userYB"]);
			Player.Vip = Convert.ToInt32(detail["vip"]);
			Player.VipExp = Convert.ToInt32(detail["vipExp"]);
			Player.MonthCardDays = Convert.ToInt32(detail["monthCardDays"]);
			Player.SuperMonthCardDays = Convert.ToInt32(detail["nSuperMCard"]);
			int payId = Convert.ToInt32(detail["payid"]);
			
			// Ids above 2000 are also forwarded to the gift bag page and later get the purchase
			// dialog text instead of the recharge one.
			if(payId > 2000)
			{
				UISystem.Instance.giftBagUI.PaySuccessFinish(data);
			}
				
			// Clears the reward flag on the matching item and marks the reward as paid; the loop
			// stops at the first matching id.
			for(int i=0; i<this.itemList.Length; ++i)
			{
				if(this.itemList[i].RechargeId == payId)
				{
					if( this.itemList[i].HasReward)
					{
						this.itemList[i].HasReward = false;
						Player.IsPaidReward = true;
					}
					break;
				}
			}
			if(payId > 2000)
			{
				UISystem.ShowDialog(LocalizationTool.GetText("buy_success"));
			}
			else
			{
				UISystem.ShowDialog(LocalizationTool.GetText("recharge_success"));
			}
			
			#region 累计充值记录到本地并反馈界面
			// An id seen for the first time is recorded in Player.PaidIds and all items refresh;
			// repeated ids skip the refresh.
			if(!Player.PaidIds.Contains(payId))
			{			
				Player.PaidIds.Add(payId);
				// 刷新充值列表
				for(int i=0; i<this.itemList.Length; ++i)
				{
					this.itemList[i].RefreshItem();
				}
			}
			#endregion
			
			// Reports the price from the recharge data for payId to DataEyeTools, in CNY.
			double rechargeMoney = Convert.ToDouble(DataManager.GetNewRechargeData(payId).Price);
			DataEyeTools.onChargeSuccess(string.Empty, string.Format("{0}", payId), rechargeMoney, "CNY", "UC");
		}
	}
	
	private void UpdateVipInfo()
	{
		this.currentVipLabel.text = string.Format("VIP{0}",Player.Vip);
		
		int vipExp;
		int nextVipExp;
		// The last entry of the VIP table is the top level: below it, progress runs toward the
		// next level; at or above it, the bar shows full.
		if(Player.Vip<DataManager.GetVipDatas().list.Count-1)
		{
			vipExp = DataManager.GetVipData(Player.Vip).VIPExp;
			nextVipExp = DataManager.GetVipData(Player.Vip+1).VIPExp;
			
			this.nextVipLabel.gameObject.SetActive(true);
			this.nextVipLabel.text = string.Format("VIP{0}",Player.Vip+1);
			
			// Ratio of total VIP experience to the next level's threshold, so 30 of 200 gives
			// 0.15. The bar colour blends from red to white over the first fifth: 0.15/0.2 puts it
			// 0.75 of the way to white, and from 0.2 up it is plain white because Color.Lerp
			// clamps.
			slider.value = (float)Player.VipExp/Convert.ToSingle(nextVipExp);
			sliderForegroundSprite.color = Color.Lerp(Constant.ColorByteToFloat(255, 16, 0, 255),Color.white, slider.value/0.2f);
			this.sliderValueLabel.text = string.Format("{0}/{1}",Player.VipExp, nextVipExp);
			
			// 再充提示文字
			tipLabel1.text = LocalizationTool.GetText("to_recharge");
			// Experience still needed, e.g. 200 - 30 = 170.
			tipLabel2.text = "" + (nextVipExp-Player.VipExp);
			this.tipLabel2.gameObject.SetActive(true);
			this.tipSprite3.gameObject.SetActive(true);
			this.tipLabel4.gameObject.SetActive(true);
			this.tipLabel5.gameObject.SetActive(true);
		}
		else
		{
			// At the top level both sides of the label show that level's own threshold, such as
			// 5000/5000.
			vipExp = DataManager.GetVipData(Player.Vip).VIPExp;
			nextVipExp = 0;
			
			this.nextVipLabel.gameObject.SetActive(false);
			
			slider.value = 1f;
			this.sliderValueLabel.text = string.Format("{0}/{1}",vipExp, vipExp);
			
			// 再充提示文字
			tipLabel1.text = LocalizationTool.GetText("already_vip_max");
			this.tipLabel2.gameObject.SetActive(false);
			this.tipSprite3.gameObject.SetActive(false);
			this.tipLabel4.gameObject.SetActive(false);
			this.tipLabel5.gameObject.SetActive(false);
		}
	}
}
