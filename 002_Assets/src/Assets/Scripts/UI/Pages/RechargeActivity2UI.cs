/*
 * Shows one of two recharge-reward lists in the same page, either the opening-server cumulative
 * list or the daily cumulative list. It picks the list by toggling which table and labels are
 * active, then requests that list from the server. Showing goes through SetPageVisible, which
 * stores its arguments and loads the activity atlas bundle first; only when the bundle callback
 * runs does AfterLoadAtlas pass the stored arguments to the base class, so the page appears after
 * its sprites have an atlas. Server responses create one ActivityItem per entry under the matching
 * table, keyed by position and reused on later responses, then point their dynamic sprites at the
 * loaded atlas. Init must run before any response arrives, because item creation clones the prefab
 * it loads, and leaving the UI queue releases the atlas.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using SimpleJson;

public class RechargeActivity2UI : BaseUI , IDynamicUIRes {
	public static RechargeActivity2UI instance = null;
	
	/// <summary>
	/// Static sprites of the page that SetSpriteAtlas switches to the loaded atlas, or to null on
	/// unload; exposed through Sprites for IDynamicUIRes.
	/// </summary>
	public UISprite[] activityAtlasSprites;
	
	public UILabel opRechargeTitleLabel; 			// 开服累充标题
	public UILabel dailyRechargeTitleLabel; 		// 每日累充标题
	public UILabel dailyRechargePrompLabel;			// 每日累充提示
	
	public UILabel rechargeActivityDescLabel;		// 累充活动描述
	
	public UITable itemsTable;			// 累充列表
	public UITable dailyRechargeItemTable;  // 每日累充
	
	private GameObject activityItemPrefab;	// 活动选项(预设)
	
	/// <summary>
	/// Arguments of the last SetPageVisible call, kept so AfterLoadAtlas can forward them to the
	/// base class once the atlas has loaded.
	/// </summary>
	private bool visible;
	private int popStackCount;
	private int changeVisibleCount;
	
    /// <summary>
    /// Bundle holding the activity atlas; while it is null, LoadAtlas starts an asynchronous load
    /// instead of showing the page straight away.
    /// </summary>
    private AssetBundle assetBundle;
    private UIAtlas activityAtlas;
	
    // 递增索引 -> 活动选项
	private Dictionary<int, ActivityItem> activityItems = new Dictionary<int, ActivityItem>();
	// 每日累充索引 -> 活动选项
	private Dictionary<int, ActivityItem> dailyRechargeActivityItems = new Dictionary<int, ActivityItem>();
	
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
	
	void Start () {
		UISystem.Instance.rechargeActivity2UI = this;
		instance = this;
		this.pageGameObject.SetActive(false);
		
		
		// Releases the atlas when this page leaves the UI queue.
		this.Event_QuitQueue += HandleThisQuitQueue;
	}
	
	public void Init()
	{
		// Loaded once; AddCommonActivityItem clones this prefab, so Init has to come before the
		// first server response.
		if(null==this.activityItemPrefab)
			this.activityItemPrefab = Resources.Load("Prefab/ActivityItem") as GameObject;
	}
	
	public void ShowOpTotalPayPage()
	{
		// The page may appear asynchronously while the request below is already running, so the
		// response can arrive before or after the atlas.
		this.SetPageVisible(true,0,0);
		this.dailyRechargeItemTable.gameObject.SetActive(false);
		this.dailyRechargePrompLabel.gameObject.SetActive(false);
		this.dailyRechargeTitleLabel.gameObject.SetActive(false);
		this.itemsTable.gameObject.SetActive(true);
		this.rechargeActivityDescLabel.gameObject.SetActive(true);
		this.opRechargeTitleLabel.gameObject.SetActive(true);
		NetworkManager.OpTotalPayData((data) => OpTotalPayDataFinish(data));
	}
	
	public void ShowDailyRechargePage()
	{
		this.SetPageVisible(true,0,0);
		this.dailyRechargeItemTable.gameObject.SetActive(true);
		this.dailyRechargePrompLabel.gameObject.SetActive(true);
		this.dailyRechargeTitleLabel.gameObject.SetActive(true);
		this.itemsTable.gameObject.SetActive(false);
		this.rechargeActivityDescLabel.gameObject.SetActive(false);
		this.opRechargeTitleLabel.gameObject.SetActive(false);
		NetworkManager.RequestDailyRechargeData(data => DailyRechargeDataFinish(data));
	}
	
	/// <summary>
	/// Hiding goes to the base class at once; showing is deferred through LoadAtlas so that
	/// AfterLoadAtlas makes the page visible, with these stored values, only after the atlas is
	/// ready.
	/// </summary>
	public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
	{
		this.visible = visible;
		this.popStackCount = popStackCount;
		this.changeVisibleCount = changeVisibleCount;
		if(visible == true)
		{
			this.LoadAtlas();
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

	/// <summary>
	/// Does nothing while activityAtlas is null, so items built before the bundle callback keep the
	/// atlas from their prefab.
	/// </summary>
	public void RefreshItemAtlas()
	{
		foreach(ActivityItem activityItem in this.activityItems.Values)
		{
			if(this.activityAtlas != null)
			{
				foreach(UISprite activityItemSprite in activityItem.DynamicSprites)
				{
					if(activityItemSprite != null)
					{
						activityItemSprite.atlas = this.activityAtlas;
					}
				}
			}
		}
	}
	
	public void RefreshDailyItemAtlas()
	{
		foreach(ActivityItem activityItem in this.dailyRechargeActivityItems.Values)
		{
			if(this.activityAtlas != null)
			{
				foreach(UISprite activityItemSprite in activityItem.DynamicSprites)
				{
					if(activityItemSprite != null)
					{
						activityItemSprite.atlas = this.activityAtlas;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Clones the activity item prefab as a child of the given table and returns its ActivityItem
	/// component; the caller sets ItemId and registers it.
	/// </summary>
	public ActivityItem AddCommonActivityItem(UITable table)
	{
		GameObject activityItemGO = NGUITools.AddChild(table.gameObject, this.activityItemPrefab);
		ActivityItem activityItem = activityItemGO.GetComponent<ActivityItem>();
		
		return activityItem;
	}

	public void OpTotalPayDataFinish(JsonObject data)
	{
		// The response is applied only when the code equals CODE_OK; any other code leaves
		// existing items untouched.
		int code = Convert.ToInt32(data["code"]);
		Debug.Log(string.Format("OpTotalPayDataFinish --------------- with code:{0} data:{1}", code, data));
		
		if(NetworkManager.CODE_OK == code)
		{
			int paid = Convert.ToInt32(data["paid"]); // 已充值数
			JsonObject opTotalPay = data["opTotalPay"] as JsonObject;
			JsonArray items = opTotalPay["items"] as JsonArray;
			// Position of the entry in the server's item list, used as the dictionary key, so the
			// same row is refreshed in place on every request.
			int itemId = 0;
			bool allRechargeRewardReceived = true;
			foreach(JsonObject item in items)
			{
				int rechargeNum = Convert.ToInt32(item["money"]); // 充值数目
				JsonObject reward = item["reward"] as JsonObject;
				List<int> resTypes = new List<int>(3);
				List<int> resIds = new List<int>(3);
				List<int> resNums = new List<int>(3);
				JsonArray tempResTypes = reward["type"] as JsonArray;
				JsonArray tempResIds = reward["id"] as JsonArray;
				JsonArray tempResNums = reward["num"] as JsonArray;
				// type, id and num are parallel arrays read at the same index, with the count
				// taken from type alone; JsonArray is a List<object>, hence the cast for Count.
				// Example: type [1,2], id [5,7], num [100,3] gives two rewards, 100 of id 5 and 3
				// of id 7.
				for(int i=0; i<(tempResTypes as List<System.Object>).Count; ++i)
				{
					resTypes.Add(Convert.ToInt32(tempResTypes[i]));
					resIds.Add(Convert.ToInt32(tempResIds[i]));
					resNums.Add(Convert.ToInt32(tempResNums[i]));
				}
				
				// Rows are created only for indices not seen before; rows from an earlier, longer
				// response stay in the table.
				if(!this.activityItems.ContainsKey(itemId))
				{
				    ActivityItem activityItem = this.AddCommonActivityItem(this.itemsTable);
			    	activityItem.ItemId = itemId;
			    	this.activityItems.Add(activityItem.ItemId, activityItem);
				}
				
				// Overwritten on every entry, so after the loop it reflects only the last entry:
				// with paid 300 and thresholds 100 then 500, it ends false and the city button's
				// red dot is left as it is.
				allRechargeRewardReceived = paid >= rechargeNum ? true : false;
				this.activityItems[itemId].RefreshOpTotalPayData(paid, rechargeNum, LocalizationTool.GetText("total_pay"), resTypes, resIds, resNums);
				
				itemId = itemId + 1;
			}
			if(allRechargeRewardReceived == true)
			{
				UISystem.Instance.cityUI.ShowOpTotalPayButtonRedDot(false);
			}
			
			// Applies the atlas to newly created rows, then lets the table lay out any rows added
			// this time.
			this.RefreshItemAtlas();
			this.itemsTable.Reposition();
		}
    }
	
	/// <summary>
	/// Same flow as OpTotalPayDataFinish, but it reads paidTotal and a title per entry, fills
	/// dailyRechargeItemTable and clears the daily recharge red dot.
	/// </summary>
	public void DailyRechargeDataFinish(JsonObject data)
	{
		int code = Convert.ToInt32(data["code"]);
		Debug.Log(string.Format("DailyRechargeDataFinish --------------- with code:{0} data:{1}", code, data));
		
		if(NetworkManager.CODE_OK == code)
		{
			int paid = Convert.ToInt32(data["paidTotal"]);
			JsonArray items = data["items"] as JsonArray;
			int itemId = 0;
			bool dailyRechargeAchived = true;
			foreach(JsonObject item in items)
			{
				int rechargeNum = Convert.ToInt32(item["money"]);
				string title = item["title"].ToString();
				JsonObject reward = item["reward"] as JsonObject;
				List<int> resTypes = new List<int>(3);
				List<int> resIds = new List<int>(3);
				List<int> resNums = new List<int>(3);
				JsonArray tempResTypes = reward["type"] as JsonArray;
				JsonArray tempResIds = reward["id"] as JsonArray;
				JsonArray tempResNums = reward["num"] as JsonArray;
				for(int i=0; i<(tempResTypes as List<System.Object>).Count; ++i)
				{
					resTypes.Add(Convert.ToInt32(tempResTypes[i]));
					resIds.Add(Convert.ToInt32(tempResIds[i]));
					resNums.Add(Convert.ToInt32(tempResNums[i]));
				}
				
				if(!this.dailyRechargeActivityItems.ContainsKey(itemId))
				{
				    ActivityItem activityItem = this.AddCommonActivityItem(this.dailyRechargeItemTable);
			    	activityItem.ItemId = itemId;
			    	this.dailyRechargeActivityItems.Add(activityItem.ItemId, activityItem);
				}
				
				// As in the cumulative list, only the last entry's threshold decides whether the
				// red dot is cleared.
				dailyRechargeAchived = paid >= rechargeNum ? true : false;
				this.dailyRechargeActivityItems[itemId].RefreshOpTotalPayData(paid, rechargeNum, title, resTypes, resIds, resNums);
				
				itemId = itemId + 1;
			}
			if(dailyRechargeAchived == true)
			{
				UISystem.Instance.cityUI.ShowDailyRechargeButtonRedDot(false);
			}
			
			this.RefreshDailyItemAtlas();
			this.dailyRechargeItemTable.Reposition();
		}
    }
	
	// 点击关闭按钮
	public void CloseOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		// Hiding skips the atlas load and goes straight to the base class; the atlas itself is
		// released only by the quit-queue handler.
		this.SetPageVisible(false,0,0);
	}
	
	private void HandleThisQuitQueue(BaseUI cityUI) {
		//请求释放图片资源
		this.UnLoadAtlas();
	}
	
	/// <summary>
	/// justLoad is not read. If a bundle is already held, the page is shown immediately; otherwise
	/// ArtResManager loads the activity bundle and BundleRequestFinished completes the show.
	/// </summary>
	public void LoadAtlas(bool justLoad = false)
    {
		if(null == this.AssetBundle)
		{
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
		
		// On a failed load the warning is logged and the page is still shown, without an activity
		// atlas on its sprites or items.
		if(this.assetBundle != null)
		{
			// Takes the UIAtlas from the GameObject named Activity in the bundle; both the static
			// sprites and later item sprites use it.
			this.activityAtlas = (this.assetBundle.Load("Activity", typeof(GameObject)) as GameObject).GetComponent<UIAtlas>();
			this.SetSpriteAtlas(this.activityAtlas);
		}
		else
		{
			Debug.LogWarning(string.Format("BundleRequestFinished --------------- with error:{0}", error));
		}
		
        AfterLoadAtlas();
    }
	
	/// <summary>
	/// Clears the static sprites' atlas before the bundle is unloaded, then nulls activityAtlas so
	/// RefreshItemAtlas and RefreshDailyItemAtlas stop assigning it.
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
	
	/// <summary>
	/// Expects every entry in activityAtlasSprites to be assigned; passing null detaches them from
	/// any atlas.
	/// </summary>
	public void SetSpriteAtlas(UIAtlas atlas)
	{
		foreach(UISprite sprite in this.Sprites)
		{
			sprite.atlas = atlas;
		}
	}
}
