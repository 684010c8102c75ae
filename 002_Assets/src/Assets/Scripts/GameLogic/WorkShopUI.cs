/*
 * Runs the workshop screen, which has a produce page with equipment and book grids and a stock
 * page with prop, equipment, hero-soul and other grids. Init fills these grids from GameSystem's
 * resource, prop, soldier and hero-soul tables, and event handlers add entries later as counts,
 * research state or city level change. SwitchTab decides which page, grid and tab buttons are
 * active, and leaving a produce tab cancels any pending production. Each new equipment reported by
 * WorkShop drops a pooled sprite into topScene and shows a save dialog, whose answer uploads or
 * cancels the batch and plays a collect or return tween.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using GOLib.Tool;
using SLGSanGuo.DataClass;

public class WorkShopUI : BaseUI
{
	/// <summary>
	/// Phase of the dropped worker sprites; AddNewEquipAnim sets Drop, WorkerStartRun sets Run, and
	/// UpdateArmyPos returns it to None.
	/// </summary>
	public enum WorkerMoveState
	{
		None,
		Drop,
		Run
	}

	/// <summary>
	/// Vertical lift added to every worker's resting y, and also the distance each drop, return and
	/// collect tween moves a sprite.
	/// </summary>
	public const int WORKER_OFFSET = 600;
	public const float ARMY_MOVE_SPEED = 200.0f;
	/// <summary>
	/// Size of the worker sprite pool, so at most this many drops can show before ResetWorkerAnim
	/// starts over at slot zero.
	/// </summary>
	public const int WORKER_COUNT_MAX = 20;

	public static WorkShopUI instance;

	public ResolveHeroSoulDialog resolveHeroSoulDialog;
	public UIButtonStateEx produceButton;
	public UIButtonStateEx stockButton;
	public UIButtonStateEx produceEquipmentTabButton;
	public UIButtonStateEx produceBookTabButton;
	public UIButtonStateEx stockPropTabButton;
	public UIButtonStateEx stockEquipmentTabButton;
	public UIButtonStateEx stockHeroSoulsTabButton;
	public UIButtonStateEx stockOthersTabButton;
	public Transform recycle;
	public ConsumableDetailDialog detailDialog;

	public GameObject topScene;

	public GameObject producePage;
	public UIScrollView produceScrollView;
	public UIGrid produceEquipmentGrid;
	public UIGrid produceBookGrid;

	public List<UISprite> qualityColorSpriteList = new List<UISprite>();
	/// <summary>
	/// Filled once from qualityColorSpriteList in the first Init, in the same order, so index i is
	/// the colour of sprite i.
	/// </summary>
	[HideInInspector]
	public List<Color> qualityColorList = new List<Color>();

	public GameObject stockPage;
	public UIScrollView stockScrollView;
	public UIGrid stockPropGrid;
	public UIGrid stockEquipmentGrid;
	public UIGrid stockHeroSoulGrid;
	public UIGrid stockOthersGrid;

    private ItemTab currentTab;
    private ItemTab lastProdecuTab;
    /// <summary>
    /// Tabs the Produce and Stock buttons return to, so switching pages restores the sub-tab that
    /// was last open.
    /// </summary>
    private ItemTab lastStockTab = ItemTab.Stock_Prop;

    private GameObject equipmentItemPrefab;
    private GameObject propResourceItemPrefab;
    private GameObject equipmentAnimPrefab;

	/// <summary>
	/// Scroll view's starting local position, captured in Start; JumpToSpecificItem adds it back
	/// when centring an item.
	/// </summary>
	private Vector3 panelOffset;

	private List<EquipmentItem> produceEquipmentItemList = new List<EquipmentItem> ();
	public List<EquipmentItem> ProduceEquipmentItemList { 
		get{ return produceEquipmentItemList; }
	}
	private List<EquipmentItem> produceBookItemList = new List<EquipmentItem> ();
	private List<PropResourceItem> stockPropItemList = new List<PropResourceItem> ();
	private List<PropResourceItem> stockEquipmentItemList = new List<PropResourceItem> ();
	private List<PropResourceItem> stockHeroSoulItemList = new List<PropResourceItem> ();
	private List<PropResourceItem> stockOthersItemList = new List<PropResourceItem> ();
	/// <summary>
	/// Pool of stock items taken out of their grids; AddPropResourceItem reuses these before it
	/// instantiates new ones.
	/// </summary>
	private List<PropResourceItem> recycledPropResourceItemList = new List<PropResourceItem> ();

	/// <summary>
	/// Keys of resources already shown on the produce page; it stops the init and event paths from
	/// adding the same resource twice.
	/// </summary>
	private Dictionary<ResourceId, bool> mExistedProduceResourceDict = new Dictionary<ResourceId, bool>();
	/// <summary>
	/// Same guard for the stock page; RecyclePropResourceItem removes a key so that resource can be
	/// shown again later.
	/// </summary>
	private Dictionary<ResourceId, bool> mExistedStockResourceDict = new Dictionary<ResourceId, bool>();
	/// <summary>
	/// Maps a war-book resource id to the academy research that grants it, so a book can stay
	/// hidden until that research finishes.
	/// </summary>
	private Dictionary<ResourceId, ArmyAcademyResearch> mBookIdToArmyResearchDict = new Dictionary<ResourceId, ArmyAcademyResearch>();

	/// <summary>
	/// Count of newly unlocked equipment waiting for the fade-in; OnCityLevelChanged sets it and
	/// NewProducedEquipmentItemAnimation counts it back to zero.
	/// </summary>
	int newEquipCount;
	bool isFirstInit = true;
	bool isFirstOpenPage = true;
	/// <summary>
	/// Shared scratch position used by the worker methods; UpdateArmyPos reads whatever was last
	/// written here.
	/// </summary>
	Vector3 workerPos = new Vector3();
	List<GameObject> workerAnims = new List<GameObject> (WORKER_COUNT_MAX);
	/// <summary>
	/// Resting y of each worker slot; after InitWorkerAnim it is sorted high to low, so drops take
	/// the highest slots first.
	/// </summary>
	List<int> workerPosY = new List<int> (WORKER_COUNT_MAX);
	int workerPosYIndex = 0;
	int appearRangeMin, appearRangeMax;
	WorkerMoveState workerMoveState = WorkerMoveState.None;

	void Start ()
	{
		UISystem.Instance.workshopUI = this;
		pageGameObject.SetActive (false);
		detailDialog.gameObject.SetActive (false);
		produceScrollView.ResetPosition ();
		stockScrollView.ResetPosition ();

		// Taken after ResetPosition so the offset is the scroll view's rest position.
		panelOffset = produceScrollView.transform.localPosition;

		//Load Prefab
		if (equipmentItemPrefab == null) {
			equipmentItemPrefab = Resources.Load ("Prefab/EquipmentItem") as GameObject;
		}
		if (propResourceItemPrefab == null) {
			propResourceItemPrefab = Resources.Load ("Prefab/PropResourceItem") as GameObject;
		}
		// Puts the produce page in front before the first tab switch; SwitchTab then sets the
		// grids and buttons to match.
		producePage.SetActive (true);
		stockPage.SetActive (false);
		SwitchTab (ItemTab.Produce_Equipment);
	}

	public void Init ()
	{
		// Event subscriptions, sort setup and the worker pool run only on the first call; the
		// item-building calls below run every time, and the existed-resource dictionaries stop
		// them from adding duplicates.
		if (isFirstInit) {
			for (int i = 0; i < qualityColorSpriteList.Count; i++) {
				qualityColorList.Add (qualityColorSpriteList [i].color);
			}
			WorkShop.Instance.Event_EquipCountChanged += EquipCountChanged;

			City.Instance.Event_LevelChanged += OnCityLevelChanged;

			GameSystem.Instance.Event_ResourceSyncFinished += WorkShop.Instance.ResumeChangeAfterResourceSync;

			// Both produce grids order items by descending id through SortById instead of by child
			// name.
			produceEquipmentGrid.sorting = UIGrid.Sorting.Custom;
			produceEquipmentGrid.onCustomSort = SortById;
			produceBookGrid.sorting = UIGrid.Sorting.Custom;
			produceBookGrid.onCustomSort = SortById;

			// Hero souls are ordered by descending quality; the other stock grids keep their
			// default sorting.
			stockHeroSoulGrid.sorting = UIGrid.Sorting.Custom;
			stockHeroSoulGrid.onCustomSort = SortByQuality;

			InitWorkerAnim ();
            WorkShop.Instance.InitEventRegister();
			// Leaving this screen collapses the main UI's resource bar, which the produce tabs
			// expand.
			Event_QuitQueue += (a) => {
                UISystem.Instance.mainUI.ExpandResourceItems(false);
			};

            resolveHeroSoulDialog.SetPageVisible(false);

			isFirstInit = false;
		}
        InitPropResourceItems();
		InitProduceEquipmentItems ();
	}
    
	public void ResetEquipments ()
	{
		foreach (var v in produceEquipmentItemList) {
			v.Reset();
		}
	}

	public void SwitchTab (ItemTab tab)
	{
		// Pending production is cancelled on every switch except a produce tab switching to
		// itself, which SetPageVisible does when it reapplies the current tab.
		if (!((currentTab==ItemTab.Produce_Book || currentTab==ItemTab.Produce_Equipment) && currentTab == tab)) {
			CancelButtonOnClick ();
		}
		currentTab = tab;
		switch (tab) {
		case ItemTab.Produce_Equipment:
            producePage.SetActive(true);
            stockPage.SetActive(false);

			produceBookGrid.gameObject.SetActive (false);
			produceEquipmentGrid.gameObject.SetActive (true);

			produceButton.Press = true;
			stockButton.Press = false;
			produceBookTabButton.Press = false;
			produceEquipmentTabButton.Press = true;

			produceEquipmentGrid.Reposition ();
			produceScrollView.ResetPosition ();
			lastProdecuTab = ItemTab.Produce_Equipment;

			// Plays the fade-in for equipment unlocked since the last visit; it runs only on this
			// tab, and the book tab has no matching call.
			NewProducedEquipmentItemAnimation ();
            UISystem.Instance.mainUI.ExpandResourceItems(true);
                break;
		case ItemTab.Produce_Book:
            producePage.SetActive(true);
            stockPage.SetActive(false);
			produceBookGrid.gameObject.SetActive (true);
			produceEquipmentGrid.gameObject.SetActive (false);

			produceButton.Press = true;
			stockButton.Press = false;
			produceBookTabButton.Press = true;
			produceEquipmentTabButton.Press = false;

			produceBookGrid.Reposition ();
			produceScrollView.ResetPosition ();
			lastProdecuTab = ItemTab.Produce_Book;
            // Produce tabs expand the main UI's resource items and stock tabs collapse them.
            UISystem.Instance.mainUI.ExpandResourceItems(true);
			break;
		case ItemTab.Stock_Equipment:
			producePage.SetActive (false);
            stockPage.SetActive(true);
			stockHeroSoulGrid.gameObject.SetActive (false);
			stockPropGrid.gameObject.SetActive (false);
			stockOthersGrid.gameObject.SetActive (false);
			stockEquipmentGrid.gameObject.SetActive (true);

			produceButton.Press = false;
			stockButton.Press = true;
			stockHeroSoulsTabButton.Press = false;
			stockPropTabButton.Press = false;
			stockOthersTabButton.Press = false;
			stockEquipmentTabButton.Press = true;

			stockEquipmentGrid.Reposition ();
			stockScrollView.ResetPosition ();

			lastStockTab = ItemTab.Stock_Equipment;
            UISystem.Instance.mainUI.ExpandResourceItems(false);
			break;
		case ItemTab.Stock_Others:
            producePage.SetActive(false);
            stockPage.SetActive(true);
			stockHeroSoulGrid.gameObject.SetActive (false);
			stockPropGrid.gameObject.SetActive (false);
			stockOthersGrid.gameObject.SetActive (true);
			stockEquipmentGrid.gameObject.SetActive (false);
			
			produceButton.Press = false;
			stockButton.Press = true;
			stockHeroSoulsTabButton.Press = false;
			stockPropTabButton.Press = false;
			stockOthersTabButton.Press = true;
			stockEquipmentTabButton.Press = false;

			stockOthersGrid.Reposition ();
			stockScrollView.ResetPosition ();

			lastStockTab = ItemTab.Stock_Others;
            UISystem.Instance.mainUI.ExpandResourceItems(false);
			break;
		case ItemTab.Stock_HeroSoul:
			producePage.SetActive (false);
            stockPage.SetActive(true);
			stockHeroSoulGrid.gameObject.SetActive (true);
			stockPropGrid.gameObject.SetActive (false);
			stockOthersGrid.gameObject.SetActive (false);
			stockEquipmentGrid.gameObject.SetActive (false);
			
			produceButton.Press = false;
			stockButton.Press = true;
			stockHeroSoulsTabButton.Press = true;
			stockPropTabButton.Press = false;
			stockOthersTabButton.Press = false;
			stockEquipmentTabButton.Press = false;

			stockHeroSoulGrid.Reposition ();
			stockScrollView.ResetPosition ();

			lastStockTab = ItemTab.Stock_HeroSoul;
            UISystem.Instance.mainUI.ExpandResourceItems(false);
			break;
		case ItemTab.Stock_Prop:
			producePage.SetActive (false);
            stockPage.SetActive(true);
			stockHeroSoulGrid.gameObject.SetActive (false);
			stockPropGrid.gameObject.SetActive (true);
			stockOthersGrid.gameObject.SetActive (false);
			stockEquipmentGrid.gameObject.SetActive (false);
			
			produceButton.Press = false;
			stockButton.Press = true;
			stockHeroSoulsTabButton.Press = false;
			stockPropTabButton.Press = true;
			stockOthersTabButton.Press = false;
			stockEquipmentTabButton.Press = false;

			stockPropGrid.Reposition ();
			stockScrollView.ResetPosition ();

			lastStockTab = ItemTab.Stock_Prop;
            UISystem.Instance.mainUI.ExpandResourceItems(false);
			break;
		default:
			break;
		}
	}

	private void AddPropResourceItem (GameObject whichGrid, List<PropResourceItem> whichList, Resource whichResource)
	{
		// A null resource or one already on the stock page is ignored, so repeated count-change
		// events add at most one item per resource.
		if (whichResource != null && !mExistedStockResourceDict.ContainsKey (whichResource.Id)) {
			PropResourceItem propResourceItem;
			if (recycledPropResourceItemList.Count > 0) {
				propResourceItem = recycledPropResourceItemList [0];
				// Reused items are moved under the target grid; new ones are created as its child
				// with NGUITools.AddChild.
				propResourceItem.transform.parent = whichGrid.transform;
				recycledPropResourceItemList.RemoveAt (0);
			} else {
				GameObject name = NGUITools.AddChild (whichGrid, propResourceItemPrefab);
				propResourceItem = name.GetComponent<PropResourceItem> ();
			}
			propResourceItem.Resource = whichResource;
			// The game object is renamed to the numeric resource id, so each item can be told
			// apart in the hierarchy.
			propResourceItem.gameObject.name = Convert.ToInt32 (whichResource.Id).ToString ();
			stockPropItemList.Add (propResourceItem);
			mExistedStockResourceDict.Add (whichResource.Id, true);
		}
	}

	/// <summary>
	/// Returns an item to the pool under the recycle transform and clears its resource; its key is
	/// removed first so a later count rise can show it again.
	/// </summary>
	public void RecyclePropResourceItem (PropResourceItem whichItem)
	{
        whichItem.transform.parent = recycle.transform;
        recycledPropResourceItemList.Add (whichItem);
        mExistedStockResourceDict.Remove (whichItem.Resource.Id);
        whichItem.Resource = null;
        MarkAsPropItemsChanged ();
	}

	/// <summary>
	/// Flags only the stock grids that are active in the hierarchy to reposition; a grid that is
	/// hidden is laid out again by SwitchTab's Reposition when its tab opens.
	/// </summary>
	public void MarkAsPropItemsChanged ()
    {
        var active = true;
        stockPropGrid.repositionNow = stockPropGrid.gameObject.activeInHierarchy && active;
        stockEquipmentGrid.repositionNow = stockEquipmentGrid.gameObject.activeInHierarchy && active;
        stockHeroSoulGrid.repositionNow = stockHeroSoulGrid.gameObject.activeInHierarchy && active;
        stockOthersGrid.repositionNow = stockOthersGrid.gameObject.activeInHierarchy && active;
    }

	/// <summary>
	/// Resource types 2 and 4 to 6 go to the equipment and others grids, then props and hero souls
	/// go to their own grids. Only entries with a positive count get an item, but every entry is
	/// subscribed to count changes so a later rise from zero adds it.
	/// </summary>
	private void InitPropResourceItems ()
	{
        foreach (var v in GameSystem.Resources) {
			switch (v.Value.ResourceData.ResourceType) {
			case 2:
				if (v.Value.ResourceCount > 0) {
					AddPropResourceItem (stockEquipmentGrid.gameObject, stockEquipmentItemList, v.Value);
				}
				v.Value.Event_CountChanged += OnPropResourceCountChanged;
				break;
			case 4:case 5:case 6:
				if (v.Value.ResourceCount > 0) {
					AddPropResourceItem (stockOthersGrid.gameObject, stockOthersItemList, v.Value);
				}
				v.Value.Event_CountChanged += OnPropResourceCountChanged;
				break;
			}
		}
        foreach (var v in GameSystem.Props) {
			if (v.Value.PropCount > 0) {
				AddPropResourceItem (stockPropGrid.gameObject, stockPropItemList, v.Value.Resource);
			}
			v.Value.Resource.Event_CountChanged += OnPropResourceCountChanged;
		}
        foreach (var v in GameSystem.HeroSouls.Values) {
			if (v.Count > 0) {
				AddPropResourceItem (stockHeroSoulGrid.gameObject, stockHeroSoulItemList, v.Resource);
			}
			v.Resource.Event_CountChanged += OnPropResourceCountChanged;
		}
	}

	/// <summary>
	/// Only a rise above zero for a resource not yet shown does anything; a drop to zero is not
	/// handled here. Type 9 goes to the prop grid and 101 to the hero-soul grid, next to the same
	/// type 2 and 4 to 6 split used in init.
	/// </summary>
	private void OnPropResourceCountChanged(Resource whichResource){
		if(whichResource.ResourceCount > 0 && !mExistedStockResourceDict.ContainsKey (whichResource.Id)){
			switch(whichResource.ResourceData.ResourceType){
			case 2:
				AddPropResourceItem(stockEquipmentGrid.gameObject, stockEquipmentItemList, whichResource);
				break;
			case 4:case 5:case 6:
				AddPropResourceItem(stockOthersGrid.gameObject, stockOthersItemList, whichResource);
				break;
			case 9:
				AddPropResourceItem(stockPropGrid.gameObject, stockPropItemList, whichResource);
				break;
			case 101:
				AddPropResourceItem(stockHeroSoulGrid.gameObject, stockHeroSoulItemList, whichResource);
				break;
			}
			MarkAsPropItemsChanged();
		}
	}

	/// <summary>
	/// First indexes each soldier's researches by the war book they grant, skipping entries whose
	/// Warbook is 0, then fills the produce page from that map.
	/// </summary>
	private void InitProduceEquipmentItems ()
	{
        foreach (var v in GameSystem.Soldiers) {
			if(v.Value.ResearchList != null) {
				for(var i = 0; i < v.Value.ResearchList.Count; i++) {
					if (v.Value.ResearchList[i].AcademyData.Warbook != 0) {
						mBookIdToArmyResearchDict[(ResourceId)v.Value.ResearchList[i].AcademyData.Warbook] = v.Value.ResearchList[i];
					}
				}
			}
		}

        foreach (var v in GameSystem.Resources) {
			// Equipment (type 2) needs Unlocked; books (type 6) are shown only when
			// ConsumeResource1 is above zero.
			if (v.Value.ResourceData.ResourceType == 2 && v.Value.Unlocked) {
				AddProduceEquipmentItem (produceEquipmentGrid.gameObject, produceEquipmentItemList, v.Value);
			} else if (v.Value.ResourceData.ResourceType == 6 && v.Value.ResourceData.ConsumeResource1 > 0) {
				// A book with no linked research, or with finished research, is shown now.
				// Otherwise its research is watched and OnArmyResearchStateChanged adds the book
				// once the research finishes.
				if (!mBookIdToArmyResearchDict.ContainsKey(v.Key) || mBookIdToArmyResearchDict[v.Key].State == ArmyAcademyResearchType.finished) {
					AddProduceEquipmentItem (produceBookGrid.gameObject, produceBookItemList, v.Value);	
				} else if (mBookIdToArmyResearchDict.ContainsKey(v.Key) && mBookIdToArmyResearchDict[v.Key].State != ArmyAcademyResearchType.finished) {
					mBookIdToArmyResearchDict[v.Key].Event_StateChanged += OnArmyResearchStateChanged;
				}
			}
		}
	}

	/// <summary>
	/// Creates a fresh item every time with no pool, guarded by mExistedProduceResourceDict. Every
	/// item goes into produceEquipmentItemList, which ResetEquipments, JumpToSpecificItem and the
	/// fade-in animation walk.
	/// </summary>
	private void AddProduceEquipmentItem (GameObject whichGrid, List<EquipmentItem> whichList, Resource whichResource)
	{
		if (whichResource != null && !mExistedProduceResourceDict.ContainsKey (whichResource.Id)) {
			
			GameObject name = NGUITools.AddChild (whichGrid, equipmentItemPrefab);
			EquipmentItem equip = name.GetComponent<EquipmentItem> ();

			equip.Equipment = whichResource;
			equip.gameObject.name = Convert.ToInt32 (whichResource.Id).ToString ();
			produceEquipmentItemList.Add (equip);
			mExistedProduceResourceDict.Add (whichResource.Id, true);
		}
	}

	/// <summary>
	/// Adds a newly unlocked resource with the same type rules as InitProduceEquipmentItems, but
	/// without the research check for books.
	/// </summary>
	private void OnResourceUnlocked (Resource whichResource)
	{
		if (whichResource.Unlocked) {
			if (whichResource.ResourceData.ResourceType == 2) {
				AddProduceEquipmentItem (produceEquipmentGrid.gameObject, produceEquipmentItemList, whichResource);	
			} else if (whichResource.ResourceData.ResourceType == 6 && whichResource.ResourceData.ConsumeResource1 > 0) {
				AddProduceEquipmentItem (produceBookGrid.gameObject, produceBookItemList, whichResource);	
			}
		}
	}

	/// <summary>
	/// Reads the unlock list for the new city level and adds only ids that exist in
	/// GameSystem.Resources and are equipment (type 2).
	/// </summary>
	private void OnCityLevelChanged ()
	{
		CityLevelData cl = DataManager.GetCityLevelData (City.CityLevel);
		if (cl != null && cl.UnlockResourceArray != null) {
			for (int i = 0; i < cl.UnlockResourceArray.Length; i++) {
				if (GameSystem.Resources.ContainsKey ((ResourceId)cl.UnlockResourceArray [i])
				    && GameSystem.Resources [(ResourceId)cl.UnlockResourceArray [i]].ResourceData.ResourceType == 2) {
					AddProduceEquipmentItem (produceEquipmentGrid.gameObject, produceEquipmentItemList, GameSystem.Resources [(ResourceId)cl.UnlockResourceArray [i]]);
				}
			}
		}
		// Stored for NewProducedEquipmentItemAnimation, which plays when the equipment tab is next
		// opened.
		newEquipCount = GameSystem.ResourceUnlockState(City.CityLevel);
	}

	private void OnArmyResearchStateChanged (ArmyAcademyResearch research)
	{
		if (research == null)
			return;
		if (research.State == ArmyAcademyResearchType.finished) {
			if (research.AcademyData.Warbook != 0) {
				// Looks up the book resource by the research's Warbook id; the
				// mExistedProduceResourceDict guard keeps a repeated finish event from adding it
				// twice.
				AddProduceEquipmentItem (produceBookGrid.gameObject, produceBookItemList, GameSystem.Resources [(ResourceId)research.AcademyData.Warbook]);	
			}
		}
	}

	public override void SetPageVisible (bool visible, int popStackCount = 0, int changeVisibleCount = 0)
	{
		base.SetPageVisible (visible, popStackCount, changeVisibleCount);
		if (visible) {
			// On the first open, the equipment tab is forced before the current tab is reapplied,
			// so the page and buttons start in a known state.
			if (isFirstOpenPage) {
				SwitchTab (ItemTab.Produce_Equipment);
				isFirstOpenPage = false;
			}
			SwitchTab (currentTab);

		}
	}

	/// <summary>
	/// Animates the last newEquipCount items of produceEquipmentItemList. With 10 items and
	/// newEquipCount 3, the indices are 7, 8 and 9, and because counter is raised before use their
	/// delays are 0.35, 0.7 and 1.05 seconds. The count ends at zero, so each batch plays once.
	/// </summary>
	private void NewProducedEquipmentItemAnimation ()
	{
		int counter = 0;
		while(newEquipCount>0){
			EquipmentItem item = produceEquipmentItemList[produceEquipmentItemList.Count-1-newEquipCount+1];
			++counter;
			item.FadeInAnimation(counter==0?0.2f:counter*0.35f);
			--newEquipCount;
		}
	}

	private void NewProducedBookItemAnimation ()
	{
		
	}

	public void ConfirmButtonOnClick ()
	{
		SoundSystem.Instance.PlayUISFX (sfxClipName.sfx_button_press);
		WorkShop.Instance.UploadNewEquipToServer ();
	}

	/// <summary>
	/// Besides cancelling the WorkShop batch, it resets every produce item and refreshes the save
	/// dialog, which hides once WorkShop reports no new equipment.
	/// </summary>
	public void CancelButtonOnClick ()
	{
		SoundSystem.Instance.PlayUISFX (sfxClipName.sfx_button_press);
		WorkShop.Instance.CancelProduceEquip ();
		ResetEquipments ();
		UpdateSaveDialogStateForEquip ();
	}

	public void CloseButtonOnClick ()
	{
		SoundSystem.Instance.PlayUISFX (sfxClipName.sfx_button_press);
		CancelButtonOnClick ();
		SetPageVisible (false, 0, 1);;
	}

	// 可以生成新装备时触发的事件
	public void EquipCountChanged (ResourceId resId)
	{
        UpdateSaveDialogStateForEquip ();
        AddNewEquipAnim (resId);
	}

    public void UpdateSaveDialogStateForEquip ()
	{
		// Shows the save dialog whenever WorkShop holds unsaved equipment, with ComfirmSaveDialog
		// as its callback.
		if (WorkShop.Instance.newEquips.Count != 0) {
			UISystem.ShowSaveDialog (ComfirmSaveDialog);
		} else {
			if (UISystem.Instance.saveDialog.IsVisible) {
				UISystem.Instance.saveDialog.Show(false);
			}
		}
	}

	/// <summary>
	/// Confirm uploads the batch and slides the worker sprites left; decline cancels the batch and
	/// lifts them back up.
	/// </summary>
	void ComfirmSaveDialog (bool result)
	{
		if (result) {
			ConfirmButtonOnClick ();
			AllEquipAnimCollect ();
		} else {
			CancelButtonOnClick ();
			AllEquipAnimBack ();
		}
	}
	
	/// <summary>
	/// Sorts by descending id. For ids 101 and 105 it returns -(101-105) = 4, so 105 is placed
	/// before 101.
	/// </summary>
	public int SortById (Transform a, Transform b)
	{
		return -(Convert.ToInt32 (a.GetComponent<EquipmentItem> ().Equipment.Id) - Convert.ToInt32 (b.GetComponent<EquipmentItem> ().Equipment.Id));
	}

	/// <summary>
	/// Same descending order by ResourceData.Quality, so higher quality comes first.
	/// </summary>
	public int SortByQuality (Transform a, Transform b)
	{
		return -(a.GetComponent<PropResourceItem> ().Resource.ResourceData.Quality - b.GetComponent<PropResourceItem> ().Resource.ResourceData.Quality);
	}

	public void JumpToSpecificItem (Resource resource)
	{
		foreach (var r in this.produceEquipmentItemList){
			if(r.Equipment == resource){
				// Springs the scroll panel so the item's local position lands at panelOffset. An
				// item at (0, -300) gives a target of panelOffset + (0, 300), at strength 8.
				SpringPanel.Begin (produceScrollView.gameObject, -r.transform.localPosition + panelOffset, 8f);
				break;
			}
		}
	}

	public void TabProduceEquipmentOnClick ()
	{
		SoundSystem.Instance.PlayUISFX (sfxClipName.sfx_button_press);
		SwitchTab (ItemTab.Produce_Equipment);
	}

	public void TabProduceBookOnClick ()
	{
		SoundSystem.Instance.PlayUISFX (sfxClipName.sfx_button_press);
		SwitchTab (ItemTab.Produce_Book);
	}

	public void TabStockPropOnClick ()
	{
		SoundSystem.Instance.PlayUISFX (sfxClipName.sfx_button_press);
		SwitchTab (ItemTab.Stock_Prop);
	}

	public void TabStockEquipmentOnClick ()
	{
		SoundSystem.Instance.PlayUISFX (sfxClipName.sfx_button_press);
		SwitchTab (ItemTab.Stock_Equipment);
	}

	public void TabStockHeroSoulsOnClick ()
	{
		SoundSystem.Instance.PlayUISFX (sfxClipName.sfx_button_press);
		SwitchTab (ItemTab.Stock_HeroSoul);
	}

	public void TabStockOthersOnClick ()
	{
		SoundSystem.Instance.PlayUISFX (sfxClipName.sfx_button_press);
		SwitchTab (ItemTab.Stock_Others);
	}

	public void ButtonProduceOnClick ()
	{
		SoundSystem.Instance.PlayUISFX (sfxClipName.sfx_button_press);
		// Clicking the page button that is already pressed does nothing, so the open sub-tab is
		// not reset and production is not cancelled.
		if (!produceButton.Press) {
			SwitchTab (lastProdecuTab);
		}
	}

	public void ButtonStockOnClick ()
	{
		SoundSystem.Instance.PlayUISFX (sfxClipName.sfx_button_press);
		if (!stockButton.Press) {
			SwitchTab (lastStockTab);
		}
	}

	/// <summary>
	/// The drop x range is plus or minus 30% of BattleUI.ARMY_INIT_POS_X. Each of the 20 pooled
	/// sprites is parked at x 400 with y from RandomTool.IntRange(25, 55) plus 600.
	/// </summary>
	public void InitWorkerAnim ()
	{
		appearRangeMin = -(int)(BattleUI.ARMY_INIT_POS_X * 0.3f);
		appearRangeMax = (int)(BattleUI.ARMY_INIT_POS_X * 0.3f);

		if(equipmentAnimPrefab == null)
			equipmentAnimPrefab = Resources.Load ("Prefab/EquipmentAnim") as GameObject;
		for (var i = 0; i < WORKER_COUNT_MAX; ++i) {
			GameObject tempArmy = NGUITools.AddChild (topScene, equipmentAnimPrefab);
			workerAnims.Add (tempArmy);
			workerPosY.Add (GOLib.Tool.RandomTool.IntRange(25, 55) + WORKER_OFFSET);
			workerPos = workerAnims [i].transform.localPosition;
			workerPos.x = 400;
			workerPos.y = workerPosY [i];
			workerAnims [i].transform.localPosition = workerPos;
		}
		// Sorting happens after the parking positions are set, so the parking order stays random
		// while later drops use the slots from highest y to lowest.
		workerPosY.Sort (SortFunc);
        ResetWorkerAnim();
	}

    /// <summary>
    /// Descending comparer for ints: 3 and 7 give 4, so 7 sorts first.
    /// </summary>
    public int SortFunc (int a, int b)
	{
		return b - a;
	}

	/// <summary>
	/// Sets the next drop back to slot zero; it does not move any sprite.
	/// </summary>
	public void ResetWorkerAnim ()
	{
		workerPosYIndex = 0;
	}

	/// <summary>
	/// Lifts every pooled sprite 600 units over 0.2 seconds, with start delays of 0.02 seconds per
	/// sprite, so the 20th starts at 0.4 seconds.
	/// </summary>
	public void AllEquipAnimBack ()
	{
        ResetWorkerAnim();
		float delay = 0;
		foreach (var army in workerAnims) {
			workerPos = army.transform.localPosition;
			TweenPosition tp = TweenPosition.Begin (army, 0.2f, workerPos);
			workerPos.y += 600;
			tp.to = workerPos;
			delay += 0.02f;
			tp.delay = delay; 
		}
	}

	/// <summary>
	/// Slides every pooled sprite 600 units left over 0.4 seconds, with start delays of 0.03
	/// seconds per sprite, up to 0.6 seconds for the last one.
	/// </summary>
	public void AllEquipAnimCollect ()
	{
        ResetWorkerAnim();
		float delay = 0;
		foreach (var army in workerAnims) {
			workerPos = army.transform.localPosition;
			TweenPosition tp = TweenPosition.Begin (army, 0.4f, workerPos);
			workerPos.x -= 600;
			tp.to = workerPos;
			delay += 0.03f;
			tp.delay = delay; 
		}
	}
	/// <summary>
	/// Takes the next pool slot, gives it the resource's sprite, and drops it from a random x at
	/// the slot's y down by 600. A slot y of 645 tweens to 45 over 0.3 seconds. Calls after all 20
	/// slots are used are ignored until ResetWorkerAnim.
	/// </summary>
	public void AddNewEquipAnim(ResourceId resId)
	{
		if (workerPosYIndex < WORKER_COUNT_MAX) {
			workerAnims [workerPosYIndex].GetComponent<UISprite> ().spriteName = GameSystem.Resources [resId].SpriteNameText;
			workerPos = workerAnims [workerPosYIndex].transform.localPosition; 
			workerPos.x = RandomTool.IntRange (appearRangeMin, appearRangeMax);
			workerPos.y = workerPosY[workerPosYIndex];
			workerAnims [workerPosYIndex].transform.localPosition = workerPos;
			TweenPosition tp = TweenPosition.Begin (workerAnims [workerPosYIndex], 0.3f, workerPos);
			workerPos.y -= 600;
			tp.to = workerPos;
			tp.delay = 0; 
			workerPosYIndex++;
			workerMoveState = WorkerMoveState.Drop;
		}
	}

	public void WorkerFlyFinish()
	{

	}
	
	/// <summary>
	/// Sets only the move state; UpdateArmyPos then watches for the run to end.
	/// </summary>
	public void WorkerStartRun()
	{
		workerMoveState = WorkerMoveState.Run;
	}


	/// <summary>
	/// While running, and if the scratch position's x is above -720, it ends the run once every
	/// worker sprite's local x is below -450. It then sets the state to None and starts the slots
	/// over at zero.
	/// </summary>
	public void UpdateArmyPos ()
	{
		if (workerMoveState == WorkerMoveState.Run) {
			if (workerPos.x > -720) {
				bool isBlock = true;
				foreach (var army in workerAnims) {
					if(army.transform.localPosition.x >= -450){
						isBlock = false;
						break;
					}
				}
				if(isBlock){
					workerMoveState = WorkerMoveState.None;
					ResetWorkerAnim();
				}
			} 
		}
	}
}
