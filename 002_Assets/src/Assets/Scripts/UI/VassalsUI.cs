/*
 * Runs the vassal (sub-city) page: it lists the player's vassals, shows their combined income per
 * resource, gates a tax button behind a cooldown and can kick vassals one by one. Server callbacks
 * rebuild vassalList and then call RefreshVassals, RefreshVassalResourceRate and RefreshTitle in
 * that order, so the rows, the rates and the count always come from the same list. Row and rate
 * widgets come from pools built in Init, and they move between the hidden recycled parent and the
 * visible grids. The tax cooldown ticks on GameSystem's update event, while per-frame page work
 * goes through UpdateFunc, which is hooked on first open. Kicking is a chain of server requests,
 * each callback starting the next step.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJson;

public class VassalsUI : BaseUI
{
	/// <summary>
	/// Number of VassalItem rows created; wrapContent reuses these rows for any vassal count, and
	/// RefreshVassals never activates more than the pool holds.
	/// </summary>
	public const int Max_Vassal_Item_Count = 6;
	/// <summary>
	/// Seconds of real time between the row animation checks in CkeckTaxIncreasedTimer.
	/// </summary>
	public const float Tax_Increased_Check_Interval = 3f; 
	/// <summary>
	/// Chooses how KickNext picks its target: KickAll always takes the last entry, KickByRule walks
	/// kickVassalIndex downward and tests the rules.
	/// </summary>
	public enum KickType
	{
		KickAll = 0,
		KickByRule = 1
	}

	public UILabel title;
	public UIGrid vassalsGrid;
	public UIScrollView vassalScrollView;
	public UIGrid resourcesGrid;
	public UIWrapContent wrapContent;
	public Transform recycled;
	public UILabel buttonTaxLabel;
	public UILabel buttonTaxTimeLabel;

    /// <summary>
    /// Copied from the inspector sprites' colors in Start; they stay at default Color values until
    /// Start has run.
    /// </summary>
    public static Color BackgroundBlack;
    public static Color BackgroundBrown;
    public static Color ForegroundGreen;
    public static Color ForegroundGrey;
    public static Color ForegroundRed;

    public UISprite backgroundBlackSprite;
    public UISprite backgroundBrownSprite;
    public UISprite foregroundGreenSprite;
    public UISprite foregroundGreySprite;
    public UISprite foregroundRed;

    public GameObject noVassalObject;
    public UILabel noVassalTextLabel;
   
	public UISprite naughtyFaceSprite;
	public UIShake invadeButtonShake;
	public Transform helpTransform;

	// kick all
	public GameObject kickAllPanel;
	public KickVassalRuleItem[] kickRuleItems;
	private KickType kickType;
	/// <summary>
	/// Used only by KickByRule: the vassalList position being examined, counting down to 0.
	/// </summary>
	private int kickVassalIndex;
	/// <summary>
	/// Target of the pending server request, read back by BootOutSubCityCallback and
	/// GetPlayerInfoCallback.
	/// </summary>
	private Vassal kickingVassal;
	/// <summary>
	/// Blocks a second kick run from starting; only KickFinish clears it.
	/// </summary>
	private bool isAutoKicking = false;
	public bool IsAutoKicking{ get { return isAutoKicking; } }

	private GameObject vassalItemPrefab;
	private GameObject vassalResourceItemPrefab;
	private float taxDuration;
	public float TaxDuration
	{
		get{ return taxDuration; }
		set{ taxDuration = value; }
	}
	private long lastTaxTime;
	public long LastTaxTime{
		get{ return lastTaxTime; }
		// Setting the last tax time also recomputes the elapsed cooldown: server time is scaled by
		// 1000 to match LastTaxTime, and the difference is divided by 1000. For example, 1000.5
		// and 1000000 give 500, which is 0.5.
		set
		{
			lastTaxTime = value;
			TaxDuration = System.Convert.ToSingle ( GameSystem.GetCurrentServerTime () * 1000 - System.Convert.ToDouble(LastTaxTime) ) / 1000f;
		}
	}
	private bool isButtonTaxEnable;
	/// <summary>
	/// Real time accumulated since the last row animation check.
	/// </summary>
	private float taxIncreasedTimer;

    private List<Vassal> vassalList = new List<Vassal>();
    private List<VassalItem> vassalItemList = new List<VassalItem>();
    /// <summary>
    /// Each pooled widget sits in exactly one list, its active list or its recycled list; the Add
    /// and Recycle helpers move it between them and reparent it.
    /// </summary>
    private List<VassalItem> recycledVassalItemList = new List<VassalItem>();
    private List<VassalResourceRateItem> vassalResourceRateItemList = new List<VassalResourceRateItem>();
    private List<VassalResourceRateItem> recycledVassalResourceRateItemList = new List<VassalResourceRateItem>();

    /// <summary>
    /// Summed per-second rate for each resource id, rebuilt from scratch on every refresh.
    /// </summary>
    private Dictionary<ResourceId, int> vassalResourceRateDict = new Dictionary<ResourceId, int>();

    /// <summary>
    /// Starts as a no-op; SetPageVisible adds the handlers once, and Update runs them only while
    /// the page is visible.
    /// </summary>
    private System.Action UpdateFunc = () => { };

    private bool isPageFirstOpen = true;
    private bool needRepositionVassals = false;

	void Start()
	{
		// Registers itself with UISystem and starts hidden; the static colors are read from the
		// sprites here.
		UISystem.Instance.vassalsUI = this;

		pageGameObject.SetActive (false);

        BackgroundBlack = backgroundBlackSprite.color;
        BackgroundBrown = backgroundBrownSprite.color;
        ForegroundGreen = foregroundGreenSprite.color;
        ForegroundGrey = foregroundGreySprite.color;
        ForegroundRed = foregroundRed.color;
    }

    void Update()
    {
        if (IsVisible == true)
            UpdateFunc();
    }

	/// <summary>
	/// Builds both widget pools and subscribes to city, player and wrap events. Each call adds more
	/// pool items and more handlers, so it is one-time setup that must run before any refresh can
	/// show rows.
	/// </summary>
	public void Init()
	{
		InitVassalItems ();
		InitVassalResourceItems ();
		wrapContent.onInitializeItem += InitializeVassalItem;
		City.Instance.Event_LevelChanged += UpdateNoVassalText;
		City.Instance.Event_SubCityCountChanged += UpdateInvadeButtonShake;
		Player.Instance.Event_VipLevelChanged += RefreshTitle;

		// Orders rate items with SortByResourceRateDesc each time the grid repositions.
		resourcesGrid.sorting = UIGrid.Sorting.Custom;
		resourcesGrid.onCustomSort = SortByResourceRateDesc;
	}

	/// <summary>
	/// On show it closes the kick panel, shows the one-time help tip, requests fresh data and, on
	/// first open only, resumes the tax timer and hooks UpdateFunc.
	/// </summary>
	public override void SetPageVisible (bool visible, int popStackCount = 0, int changeVisibleCount = 0)
	{
		base.SetPageVisible(visible, popStackCount, changeVisibleCount);

        if (visible == true)
        {
            kickAllPanel.SetActive(false);

            if (OnceHelpTipRecorder.LoadShowState(OnceHelpTipKey.vassal) == false)
            {
                OnceHelpTipRecorder.SaveShowState(OnceHelpTipKey.vassal, true);
                UISystem.ShowHelpTipOnceDialog(LocalizationTool.GetText("once_help_tip_vassal"), LocalizationTool.GetText("once_help_title_vassal"), helpTransform);
            }

            UpdateNoVassalText();

			// Stays hidden until the data callback reaches RefreshVassals, which decides whether
			// to show it.
			noVassalObject.SetActive(false);

            RefreshPage();

			// The flag keeps the handlers from being added again, which would make them run twice
			// per frame.
			if(isPageFirstOpen == true)
			{
				// TaxDuration may already hold a value if LastTaxTime was set before the page
				// opened.
				ContinueTaxTimerOnFirstOpen();
                isPageFirstOpen = false;
                UpdateFunc += CkeckTaxIncreasedTimer;
                UpdateFunc += CheckIfNeedRepositionVassals;
			}
        }
    }

    /// <summary>
    /// Works only after the cooldown has ended. It refuses with a dialog when there are no vassals
    /// or when any vassal's robberCount is above the threshold; otherwise it sends the tax request,
    /// and TaxVassalsCallback handles the result.
    /// </summary>
    public void TaxOnClick()
	{
		if (isButtonTaxEnable == true)
		{
			SoundSystem.Instance.PlayUISFX( sfxClipName.sfx_button_press );

			if (vassalList.Count > 0)
			{
				bool hasBigRobber = false;
				for( int i = 0 ; i < vassalList.Count ; i++)
				{
					if( vassalList[i].robberCount > Constant.TAX_AVAILABLE_ROBBER_THRESHOLD)
					{
						hasBigRobber = true;
						break;
					}
				}
				if(hasBigRobber)
				{
					UISystem.ShowDialog(LocalizationTool.GetText("vassal_has_tax"),
					                    null, ConfirmStyle.NoButton, XiaoChanStyle.normal, null, null,
					                    string.Empty, string.Empty, true);
				}
				else
				{
					NetworkManager.TaxVassals(TaxVassalsCallback);
				}
			}
			else
			{
				UISystem.ShowDialog(LocalizationTool.GetText("no_vassal_to_tax"),
				                    null, ConfirmStyle.NoButton, XiaoChanStyle.normal, null, null,
				                    string.Empty, string.Empty, true);
			}
		}
	}
	
	public void GoInvadeOnClick()
	{
		UISystem.Instance.mainUI.ButtonArmyOnClick();
	}

	public void CloseOnClick()
	{
		SoundSystem.Instance.PlayUISFX( sfxClipName.sfx_button_press );

		SetPageVisible (false);
    }

    public void RefreshPage()
    {
        NetworkManager.GetVassalData(GetVassalDataCallback);
    }

	/// <summary>
	/// Resizes the active row pool to the vassal count, limited by the recycled rows left. With 8
	/// vassals, 0 active and 6 recycled, increment is 8 and is capped to 6. With 2 vassals and 6
	/// active, increment is -4 and four rows are recycled.
	/// </summary>
	private void RefreshVassals()
	{
        // change item pool count
        int increment = 0;
        increment = vassalList.Count - vassalItemList.Count;

        if (increment > 0)
        {
            if (increment > recycledVassalItemList.Count)
            {
                increment = recycledVassalItemList.Count;
            }

            for (int i = 0; i < increment; i++)
            {
                AddNewItemToVassalItemList();
            }
        }
        else
        {
            if (-increment > vassalItemList.Count)
            {
                increment = vassalItemList.Count;
            }

            for (int i = 0; i < -increment; i++)
            {
                RecycleItemFromVassalItemList();
            }
        }

		vassalList.Sort (SortByRobber);
		// The wrap content counts realIndex downward from 0, so 5 vassals give minIndex -4;
		// InitializeVassalItem negates realIndex to get the list position.
		wrapContent.minIndex = -(vassalList.Count - 1);
		wrapContent.enabled = true;
		// CheckIfNeedRepositionVassals resets the scroll position on the next Update, not here.
		needRepositionVassals = true;
		wrapContent.SortBasedOnScrollMovement();

		if ( vassalList.Count > 0 )
		{
			noVassalObject.SetActive(false);
		}
		else
		{
			noVassalObject.SetActive(true);
			// Setting status of naughty face...
			naughtyFaceSprite.gameObject.SetActive(!naughtyFaceSprite.gameObject.activeSelf);
		}
	}

	/// <summary>
	/// realIndex 0, -1, -2 maps to vassalList[0], [1], [2]; items whose index falls outside the
	/// list keep whatever vassal they showed before.
	/// </summary>
	private void InitializeVassalItem(GameObject itemObj, int wrapIndex, int realIndex)
	{
		if (-realIndex >= 0 &&
			-realIndex < vassalList.Count )
		{
			VassalItem vassalItem = itemObj.GetComponent<VassalItem>();
            vassalItem.Vassal = vassalList[-realIndex];
		}
	}
	/// <summary>
	/// Each vassal adds its tax-level table rate for its resource plus the VIP bonus. Two vassals
	/// on the same resource with rates 2 and 3 and a bonus of 1 sum to 7 per second, which is shown
	/// as 420.
	/// </summary>
	private void RefreshVassalResourceRate()
    {
        vassalResourceRateDict.Clear();

        for (int i = 0; i < vassalList.Count; i++)
        {
            if (vassalResourceRateDict.ContainsKey(vassalList[i].vassalResourceId) == true)
            {
                vassalResourceRateDict[vassalList[i].vassalResourceId] += DataManager.GetVassalData(vassalList[i].taxLevel).
						ResourceIdToCount[System.Convert.ToInt32(vassalList[i].vassalResourceId)] + DataManager.GetVipData(Player.Vip).SubTaxSpeedPlus;
            }
            else
            {
                vassalResourceRateDict.Add(vassalList[i].vassalResourceId, DataManager.GetVassalData(vassalList[i].taxLevel).
					ResourceIdToCount[System.Convert.ToInt32(vassalList[i].vassalResourceId)]+ DataManager.GetVipData(Player.Vip).SubTaxSpeedPlus);
            }
        }

        int increment = 0;
		increment = vassalResourceRateDict.Count - vassalResourceRateItemList.Count;

        if (increment > 0)
        {
            for (int i = 0; i < increment; i++)
            {
                AddNewItemToVassalResourceRateList();
            }
        }
        else
        {
             for (int i = 0; i < -increment; i++)
            {
                RecycleItemFromVassalResourceRateItem();
            }
        }

        // Items are filled in dictionary order; the grid's custom sort then puts the highest rate
        // first.
        int count = 0;
        foreach (KeyValuePair<ResourceId, int> item in vassalResourceRateDict)
        {
			vassalResourceRateItemList[count].VassalResource = GameSystem.Resources[item.Key];
            vassalResourceRateItemList[count].Rate = item.Value*60; // now format is 1/sec, so mul 60 to become 1/min
            count++;
        }
		resourcesGrid.Reposition ();
		resourcesGrid.GetComponentInParent<UIScrollView> ().ResetPosition ();
	}

	private void RefreshTitle()
	{
		title.text = string.Format(LocalizationTool.GetText("sub_city") + " {0}/{1}", vassalList.Count, City.SubCityLimit);
	}

    /// <summary>
    /// Removing before adding keeps CkeckTaxTimer registered exactly once, even if it was still
    /// running.
    /// </summary>
    private void ResetTaxTimer()
	{
		TaxDuration = 0f;
        isButtonTaxEnable = false;
        GameSystem.Instance.Event_Update -= CkeckTaxTimer;
        GameSystem.Instance.Event_Update += CkeckTaxTimer;
	}

    /// <summary>
    /// If the cooldown has already passed, the button is enabled without ticking; otherwise the
    /// timer keeps counting from the restored TaxDuration.
    /// </summary>
    private void ContinueTaxTimerOnFirstOpen()
    {
        if (taxDuration > Constant.COLLECT_TAX_INTERVAL)
        {
            isButtonTaxEnable = true;
        }
        else
        {
            isButtonTaxEnable = false;
            GameSystem.Instance.Event_Update += CkeckTaxTimer;
        }
        UpdateTaxTimer();
    }

	/// <summary>
	/// Hooked on GameSystem's update, so it keeps counting while the page is hidden; it
	/// unsubscribes itself once the interval is exceeded.
	/// </summary>
	private void CkeckTaxTimer()
	{
        TaxDuration += RealTime.deltaTime;
		if ( taxDuration > Constant.COLLECT_TAX_INTERVAL )
        {
            isButtonTaxEnable = true;

            GameSystem.Instance.Event_Update -= CkeckTaxTimer;
        }
        UpdateTaxTimer();
    }

    /// <summary>
    /// Shows either the tax label or an mm:ss countdown. A remaining 474.6 seconds rounds through
    /// Convert.ToInt32 to 475 and shows 07:55.
    /// </summary>
    void UpdateTaxTimer()
    {
        if (taxDuration > Constant.COLLECT_TAX_INTERVAL)
        {
            buttonTaxLabel.gameObject.SetActive(true);
            buttonTaxTimeLabel.gameObject.SetActive(false);
        }
        else
        {
            buttonTaxLabel.gameObject.SetActive(false);
            buttonTaxTimeLabel.gameObject.SetActive(true);

            string timeString;
            int totalSecond = System.Convert.ToInt32(Constant.COLLECT_TAX_INTERVAL - taxDuration);
            int minute = totalSecond / 60;
            int second = totalSecond % 60;
            timeString = string.Format("{0:00}:{1:00}", minute, second);
            buttonTaxTimeLabel.text = timeString;
        }
    }

    /// <summary>
    /// Runs through UpdateFunc, so rows are asked to check their value animation only while the
    /// page is visible, roughly every 3 seconds.
    /// </summary>
    private void CkeckTaxIncreasedTimer()
    {
        taxIncreasedTimer += RealTime.deltaTime;
        if (taxIncreasedTimer > Tax_Increased_Check_Interval)
        {
            taxIncreasedTimer = 0;
            for (int i = 0; i < vassalItemList.Count; i++)
            {
                vassalItemList[i].CheckResourceValueAnimation();
            }
        }
    }

    private void CheckIfNeedRepositionVassals()
    {
        // 如果需要重新排列，等這幀結束後再Reposition，因為上一幀幀結束後的在一些Min Size的處理沒有進入幀循環所以不會及時進行
        if (needRepositionVassals == true)
        {
            needRepositionVassals = false;
            vassalScrollView.ResetPosition();
        }
    }

	private void InitVassalItems()
	{
		// Rows are created under the hidden recycled parent and named by their pool index.
		vassalItemPrefab = Resources.Load("Prefab/VassalItem") as GameObject;
		for (int i = 0; i < Max_Vassal_Item_Count; i++)
		{
			GameObject vassalObj = NGUITools.AddChild(recycled.gameObject, vassalItemPrefab);
            VassalItem vassalItem = vassalObj.GetComponent<VassalItem>();
			vassalObj.name = i.ToString();
            recycledVassalItemList.Add(vassalItem);
		}
	}
	
	private void InitVassalResourceItems()
	{
		// One rate item is created per entry in GameSystem.Resources, matching the most distinct
		// resource ids the rate dictionary can hold.
		vassalResourceItemPrefab = Resources.Load("Prefab/VassalResourceRateItem") as GameObject;
		for (int i = 0; i < GameSystem.Resources.Count; i++)
		{
			GameObject vassalResObj = NGUITools.AddChild(recycled.gameObject, vassalResourceItemPrefab);
			VassalResourceRateItem resItem = vassalResObj.GetComponent<VassalResourceRateItem>();
			vassalResObj.name = i.ToString();
			recycledVassalResourceRateItemList.Add(resItem);
		}
	}

    /// <summary>
    /// Takes the first recycled item and moves it under the visible grid; when the pool is empty it
    /// logs a warning and returns null, and callers ignore the return.
    /// </summary>
    private VassalItem AddNewItemToVassalItemList()
    {
        if (recycledVassalItemList.Count > 0)
        {
            VassalItem item = recycledVassalItemList[0];
            item.transform.parent = vassalsGrid.transform;
            recycledVassalItemList.Remove(item);
            vassalItemList.Add(item);

            return item;
        }
        Debug.LogWarning("AddNewItemToVassalItemList : No More Item can be Added");

        return null;
    }

    /// <summary>
    /// Recycles from the front of the active list; the rows are reassigned by the wrap content
    /// afterward, so which row goes does not matter.
    /// </summary>
    private void RecycleItemFromVassalItemList()
    {
        if (vassalItemList.Count > 0)
        {
            VassalItem item = vassalItemList[0];
            item.transform.parent = recycled;
            vassalItemList.Remove(item);
            recycledVassalItemList.Add(item);
        }
        else
        {
            Debug.LogWarning("RecycleVassalItemFromVassalItemList : No More Item can be Recycled");
        }
    }
	
	/// <summary>
	/// Same pooling as the row helper, parenting the item under the resources grid.
	/// </summary>
	private VassalResourceRateItem AddNewItemToVassalResourceRateList()
    {
        if (recycledVassalResourceRateItemList.Count > 0)
        {
            VassalResourceRateItem item = recycledVassalResourceRateItemList[0];
            item.transform.parent = resourcesGrid.transform;
            recycledVassalResourceRateItemList.Remove(item);
            vassalResourceRateItemList.Add(item);

            return item;
        }
        Debug.LogWarning("AddNewItemToVassalResourceRateList : No More Item can be Added");

        return null;
    }
	
    private void RecycleItemFromVassalResourceRateItem()
    {
        if (vassalResourceRateItemList.Count > 0)
        {
            VassalResourceRateItem item = vassalResourceRateItemList[0];
            item.transform.parent = recycled;
            vassalResourceRateItemList.Remove(item);
            recycledVassalResourceRateItemList.Add(item);
        }
        else
        {
            Debug.LogWarning("RecycleItemFromVassalResourceRateItem : No More Item can be Recycled");
        }
    }

	/// <summary>
	/// Updates the local list and SubCityCount; the widgets are rebuilt only if the page is active,
	/// so the server callbacks rebuild them on the next open.
	/// </summary>
	public void BootOutVassal(Vassal whichVassal)
	{
		vassalList.Remove (whichVassal);
		City.SubCityCount = vassalList.Count;
		if ( pageGameObject.activeSelf )
		{
			RefreshVassals ();
			RefreshVassalResourceRate ();
			RefreshTitle ();
		}
	}

	private void UpdateNoVassalText()
	{
        // Below city level 2 the empty-list text shows a different localized tip.
        if (City.CityLevel < 2)
        {
            noVassalTextLabel.text = LocalizationTool.GetText("cannot_vassal_tip");
        }
        else
        {
            noVassalTextLabel.text = LocalizationTool.GetText("no_vassal_tip");
        }
	}

	private void UpdateInvadeButtonShake()
	{
		// The invade button shakes while more sub-cities can still be taken.
		if (City.SubCityCount < City.SubCityLimit )
		{
			invadeButtonShake.StartShake( false );
		}
		else
		{
			invadeButtonShake.StopShake();
		}
	}
	
	/// <summary>
	/// Descending by rate: with rates 420 and 60 it returns -360, so the 420 item comes first.
	/// </summary>
	private int SortByResourceRateDesc(Transform a, Transform b)
	{
		return -(a.GetComponent<VassalResourceRateItem>().Rate-b.GetComponent<VassalResourceRateItem>().Rate);
	}

	#region Network callback		
	private void GetVassalDataCallback(JsonObject data)
	{
		// On any code other than CODE_OK nothing changes, and the page keeps its previous list.
		int code = System.Convert.ToInt32 (data ["code"]);
		Debug.Log (string.Format ("GetVassalDataCallback --------------- with code:{0} data:{1}", code, data ));
		
		if ( code == NetworkManager.CODE_OK )
		{
			vassalList.Clear();
			
			// Rebuilds the list from the "users" array; this path does not read taxNum, unlike
			// TaxVassalsCallback.
			JsonArray usersJsonArray = data ["users"] as JsonArray;
			for(int i=0; i<usersJsonArray.Count; ++i)
			{
				Vassal newVassal = new Vassal();
				
				JsonObject userInfo = usersJsonArray[i] as JsonObject;
				newVassal.playerId = System.Convert.ToInt32(userInfo["subID"]);
				newVassal.playerName = System.Convert.ToString(userInfo["subNick"]);
				newVassal.currrentLevel = System.Convert.ToInt32(userInfo["subLevel"]);
				newVassal.tBid = System.Convert.ToInt32(userInfo["tbid"]);
				
				newVassal.taxStartTime = System.Convert.ToInt64(userInfo["taxTime"]);
				newVassal.vassalResourceId = (ResourceId)System.Convert.ToInt32(userInfo["taxResID"]);
				newVassal.taxLevel = System.Convert.ToInt32(userInfo["taxlv"]);
				newVassal.robberCount = System.Convert.ToInt32(userInfo["robberNum"]);
                newVassal.headIcon = System.Convert.ToInt32(userInfo["headIcon"]);
				vassalList.Add (newVassal);
			}
            
			City.SubCityCount = vassalList.Count;

			RefreshVassals ();
			RefreshVassalResourceRate ();
			RefreshTitle ();
		}
	}
	
	/// <summary>
	/// On success it applies the rewards, rebuilds the vassal list, refreshes the widgets and
	/// restarts the cooldown.
	/// </summary>
	private void TaxVassalsCallback(JsonObject data)
	{
		int code = System.Convert.ToInt32 (data ["code"]);
		Debug.Log (string.Format ("TaxVassalsCallback --------------- with code:{0} data:{1}", code, data ));
		
		if ( code == NetworkManager.CODE_OK )
		{
			// update tax reward
			
			JsonObject rewardJson = data["reward"] as JsonObject;
			JsonArray idsJsonArray = rewardJson["id"] as JsonArray;
			JsonArray numsJsonArray = rewardJson["num"] as JsonArray;
			
			// The "id" and "num" arrays are read as parallel arrays, index by index.
			for(int i = 0; i < idsJsonArray.Count; i++)
			{
				GameSystem.ChangeResourceCount(
					(ResourceId)System.Convert.ToInt32(idsJsonArray[i]),
					System.Convert.ToInt32(numsJsonArray[i]) );
				
				UISystem.DisplayResourceChanged(
					GameSystem.Resources[(ResourceId)System.Convert.ToInt32(idsJsonArray[i])],
					System.Convert.ToInt32(numsJsonArray[i]));
			}
			
			// update vassal
			
			vassalList.Clear();
			
			JsonArray usersJsonArray = data ["users"] as JsonArray;
			for(int i=0; i<usersJsonArray.Count; ++i)
			{
				Vassal newVassal = new Vassal();
				
				JsonObject userInfo = usersJsonArray[i] as JsonObject;
				newVassal.playerId = System.Convert.ToInt32(userInfo["subID"]);
				newVassal.playerName = System.Convert.ToString(userInfo["subNick"]);
				newVassal.currrentLevel = System.Convert.ToInt32(userInfo["subLevel"]);
				newVassal.tBid = System.Convert.ToInt32(userInfo["tbid"]);
				
				newVassal.taxStartTime = System.Convert.ToInt64(userInfo["taxTime"]);
				newVassal.vassalResourceId = (ResourceId)System.Convert.ToInt32(userInfo["taxResID"]);
				newVassal.taxLevel = System.Convert.ToInt32(userInfo["taxlv"]);
				newVassal.robberCount = System.Convert.ToInt32(userInfo["robberNum"]);
				newVassal.lastTaxCount = System.Convert.ToInt32(userInfo["taxNum"]);
                newVassal.headIcon = System.Convert.ToInt32(userInfo["headIcon"]);

				vassalList.Add (newVassal);
			}
			// The setter recomputes TaxDuration, but the later ResetTaxTimer sets it back to 0 and
			// restarts the countdown.
			LastTaxTime = System.Convert.ToInt64(data["levyTime"]) ;
			City.SubCityCount = vassalList.Count;

			RefreshVassals ();
			RefreshVassalResourceRate ();
			RefreshTitle ();
			ResetTaxTimer();
		}
	}
	#endregion

	public void VassalHelpOnClick()
	{
		SoundSystem.Instance.PlayUISFX( sfxClipName.sfx_button_press );

		UISystem.ShowHelpTipDialog(LocalizationTool.GetText("help_tip_vassal"),
		                           LocalizationTool.GetText("help_title_vassal"));
	}

	#region For Sort Vassal

	/// <summary>
	/// Sorts by robberCount descending, then tBid descending. With a at robber 3, tBid 10 and b at
	/// robber 2, tBid 50, the result is -(100000 - 40), so a comes first; the 100000 factor lets
	/// robber count dominate while tBid gaps stay below it.
	/// </summary>
	private int SortByRobber( Vassal a, Vassal b)
	{
		return -( (a.robberCount-b.robberCount)* 100000 + ( a.tBid - b.tBid ));
	}
	#endregion

	#region Kick vassal
	public void ButtonShowKickAllOnClick()
	{
		kickAllPanel.SetActive(true);
	}

	public void ButtonCloseKickAllOnClick()
	{
		kickAllPanel.SetActive(false);
	}
	/// <summary>
	/// Kicks every vassal in turn, with no rule check.
	/// </summary>
	public void ButtonKickAllOnClick()
	{
		if (isAutoKicking == false)
		{
			isAutoKicking = true;
			kickType = KickType.KickAll;
			KickNext();
		}
	}

    /// <summary>
    /// Needs at least one rule whose type is not 0. The walk starts at the last index, so removing
    /// a kicked vassal never shifts the positions still to be checked.
    /// </summary>
    public void ButtonKickByRuleOnClick()
	{
		if (isAutoKicking == false)
		{
			bool hasChosenRule = false;
			foreach(KickVassalRuleItem rule in kickRuleItems)
			{
				if ( (int)(rule.ruleTypePopupList.data) != 0 )
				{
					hasChosenRule = true;
					break;
				}
			}

			if(hasChosenRule == true)
			{
				isAutoKicking = true;
				kickType = KickType.KickByRule;
				kickVassalIndex = vassalList.Count - 1;
				KickNext();

			}
			else
			{
				UISystem.ShowDialog( TextManager.GetText("kick_by_rules_need_rules"),
				                    string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal, null, null,
				                    string.Empty, string.Empty, true);
			}

		}
	}



	/// <summary>
	/// In KickAll mode each success removes the last entry, so it always targets the new last one.
	/// In KickByRule mode a vassal without playerInfo and with a non-zero playerId is fetched
	/// first, and GetPlayerInfoCallback re-enters here at the same index. Otherwise the rules
	/// decide between kicking and moving down, and a vassal that is not kicked recurses straight to
	/// the next index.
	/// </summary>
	private void KickNext()
	{
		if (vassalList.Count > 0)
		{
			if (kickType == KickType.KickAll)
			{
				 kickingVassal = vassalList[(vassalList.Count - 1)];
				NetworkManager.BootOutSubCity(kickingVassal.playerId, kickingVassal.tBid, BootOutSubCityCallback);
			}
			else if (kickType == KickType.KickByRule)
			{
				Vassal vassalToCheck = vassalList[kickVassalIndex];
				if (vassalToCheck.playerInfo == null
				    && vassalToCheck.playerId != 0)
				{
					kickingVassal = vassalToCheck;
					NetworkManager.GetPlayerInfo(vassalToCheck.playerId, 0, GetPlayerInfoCallback);
				}
				else
				{
					bool isKickable = CheckKickable(vassalToCheck);
					if (isKickable == true)
					{
						kickingVassal = vassalToCheck;
						DoKick(vassalToCheck);
					}
					else
					{
						if (kickVassalIndex > 0)
						{
							kickVassalIndex--;
							KickNext();
						}
						else
						{
							KickFinish();
						}
					}
				}
			}
		}
		else
		{
			KickFinish();
		}
	}

	/// <summary>
	/// Every path that ends a kick run goes through here, which clears the guard flag.
	/// </summary>
	private void KickFinish()
	{
		UISystem.ShowDialog( TextManager.GetText("kick_all_vassal_done"),
		                    string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal, null, null,
		                    string.Empty, string.Empty, true);
		
		isAutoKicking = false;
	}

	private void DoKick(Vassal vassal)
	{
		NetworkManager.BootOutSubCity(vassal.playerId, vassal.tBid, BootOutSubCityCallback);
	}

	/// <summary>
	/// Every active rule must match, since the results are combined with AND. Type 2 compares the
	/// resource id and type 1 compares the family name, and the reverse box inverts either result.
	/// For example, a rule of type 2 with reverse set kicks only vassals whose resource differs. A
	/// vassal with playerId 0 fails as soon as a type-1 rule is met; type-0 rules are ignored.
	/// </summary>
	private bool CheckKickable(Vassal vassal)
	{
		bool isKickable = true;
		foreach(KickVassalRuleItem rule in kickRuleItems)
		{
			if ( (int)rule.ruleTypePopupList.data == 2 )
			{
				bool ruleMatch = (vassal.vassalResourceId == (ResourceId)rule.resourcePopupList.data);
                if (rule.reverseCheckBox.value == true)
                    ruleMatch = !ruleMatch;
                isKickable &= ruleMatch;
			}
			else if ( (int)rule.ruleTypePopupList.data == 1 )
			{
				if (vassal.playerId != 0)
				{
					bool ruleMatch = vassal.playerInfo.playerFamilyName.Equals(rule.familyNameInput.value);
                    if (rule.reverseCheckBox.value == true)
                        ruleMatch = !ruleMatch;
                    isKickable &= ruleMatch;
				}
				else
				{
					isKickable = false;
					break;
				}
			}
		}

		return isKickable;
	}

	/// <summary>
	/// On success it removes kickingVassal and schedules the next step; any other code ends the
	/// run. In KickByRule mode the index moves down after the removal, so the lower positions stay
	/// valid.
	/// </summary>
	public void BootOutSubCityCallback(JsonObject data)
	{
		int code = System.Convert.ToInt32 (data ["code"]);
		Debug.Log (string.Format ("BootOutSubCityCallback --------------- with code:{0} data:{1}" , code, data));
		
		if (code == NetworkManager.CODE_OK)
		{
			BootOutVassal(kickingVassal);
			if (kickType == KickType.KickAll)
			{
				if (vassalList.Count > 0)
				{
					StartCoroutine(DelayKickNext());
				}
				else
				{
					KickFinish();
				}
			}
			else if (kickType == KickType.KickByRule)
			{
				if (kickVassalIndex > 0)
				{
					kickVassalIndex--;
					StartCoroutine(DelayKickNext());
				}
				else
				{
					KickFinish();
				}
			}
		}
		else
		{
			KickFinish();
		}
	}

	/// <summary>
	/// Waits 0.2 seconds of scaled time between kick requests.
	/// </summary>
	private IEnumerator DelayKickNext()
	{
		yield return new WaitForSeconds(0.2f);
		KickNext();
	}

	/// <summary>
	/// Stores the parsed info on kickingVassal, so the repeated KickNext at the same index finds
	/// playerInfo set and goes on to the rule check.
	/// </summary>
	public void GetPlayerInfoCallback(JsonObject data)
	{
		int code = System.Convert.ToInt32(data["code"]);
		Debug.Log (string.Format ("GetPlayerInfoCallback --------------- with code:{0} data:{1}" , code, data));
		if (code == NetworkManager.CODE_OK)
		{
			kickingVassal.playerInfo = new PlayerInfo();
			kickingVassal.playerInfo.Reset();
			kickingVassal.playerInfo.Parse(data);
			KickNext();
		}
		else
		{
			KickFinish();
		}
	}
	#endregion
}
