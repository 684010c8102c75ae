/*
 * Shows the army academy's research list under all, available and finished tabs, plus a bottom
 * panel for the research in progress. Init gathers every soldier's research, sorts it by academy
 * level and splits it into the available and finished lists. Each research's state-change event
 * then keeps those lists current. The visible rows come from a pool of at most six items recycled
 * through UIWrapContent, whose non-positive realIndex maps onto the active list. CurrentResearch
 * drives the bottom panel, and while a research runs, UpdateFunc moves the slider, timer and
 * instant-finish cost each frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ArmyAcademyUI : BaseUI
{
    /// <summary>
    /// Cap on pooled rows: no more than six row objects are in use however long the list is, and
    /// the wrap content reuses them while scrolling.
    /// </summary>
    private const int MAX_ITEM_COUNT = 6;

    public UIScrollView scrollView; ///滚动视图
    public UIWrapContent wrapContent; ///用于Arrange item的Wrap
    public Transform recycle; ///用于回收item的不可见区域
    public UILabel titleLabel;///研究所标题
    public UIButtonStateEx allResearchButton; ///显示所有研究按钮
    public UIButtonStateEx availableResearchButton;///显示可用研究按钮
    public UIButtonStateEx finishedResearchButton;///显示完成研究按钮
    public UISlider slider; ///进度 
    public UILabel instantResearchCostLabel; ///立即完成花费
    public UILabel currentResearchLabel; ///当前研究项目
    public UILabel timerLabel; ///计时显示
    public UILabel noResearchLabel; ///没有研究项目显示
    public GameObject noResearchContent; ///没有研究项目时的研究显示
    public GameObject currentResearchContent; ///有研究项目的研究显示

    private List<ArmyAcademyResearch> mAllResearchList=new List<ArmyAcademyResearch>();     ///这个研究所的所有研究
    private List<ArmyAcademyResearch> mAvailableResearchList = new List<ArmyAcademyResearch>(); ///这个研究所的可用研究
    private List<ArmyAcademyResearch> mFinishedResearchList = new List<ArmyAcademyResearch>(); ///这个研究所的已完成研究
    private List<ArmyAcademyResearch> mCurrentResearchList;                                 ///当前显示列表
    private GameObject mArmyAcademyResearchPrefab;  ///研究所研究项目prefab
    /// <summary>
    /// Holds the last state seen for each research, so CheckResearchState can tell which state a
    /// change came from.
    /// </summary>
    private Dictionary<ArmyAcademyResearch,ArmyAcademyResearchType> researchToTypeDict =new Dictionary<ArmyAcademyResearch, ArmyAcademyResearchType>(); //研究到类型的映射
    private List<ArmyAcademyResearchItem> mUsedItemList=new List<ArmyAcademyResearchItem>();       ///正在用做显示的item列表
    private List<ArmyAcademyResearchItem> mRecycledItemList = new List<ArmyAcademyResearchItem>();    ///回收的item列表
    private ArmyAcademyResearch mCurrentResearch;  ///当前正在研究的项目
    public ArmyAcademyResearch CurrentResearch
    {
        get
        {
            return mCurrentResearch;
        }
        set
        {
            // Detaches from the old research first, so its start and finish events stop driving
            // this page.
            if (mCurrentResearch != null)
            {
                mCurrentResearch.Event_ResearchFinished -= OnResearchFinish;
                mCurrentResearch.Event_ResearchStarted -= OnResearchStart;
            }

            mCurrentResearch = value;
            if (mCurrentResearch != null)
            {
                mCurrentResearch.Event_ResearchFinished += OnResearchFinish;
                mCurrentResearch.Event_ResearchStarted += OnResearchStart;
            }
            UpdateAll();
        }
    }

    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        // Every opening resets to the all tab, rebuilding the rows and the scroll position.
        base.SetPageVisible(visible, popStackCount, changeVisibleCount);
        if (visible)
        {
            ShowAllResearchButtonOnClick();
        }
    }

	
	void Start()
	{
        UISystem.Instance.armyAcademyUI = this;

        pageGameObject.SetActive(false);
	}

    void Update()
    {
        if (IsVisible && UpdateFunc != null)
        {
            UpdateFunc();
        }
    }

    public void Init()
    {
        mArmyAcademyResearchPrefab=Resources.Load("Prefab/ArmyAcademyResearchItem") as  GameObject;
        //初始化内容列表
        foreach ( var k in GameSystem.Soldiers)
        {
            if (k.Value.ResearchList != null)
            {
                mAllResearchList.AddRange(k.Value.ResearchList);
            }
        }
        //排序
        mAllResearchList.Sort(SortByAcademyLevel);
        //汇总到可用研究列表和完成研究列表
        for (int i = 0; i < mAllResearchList.Count; i++)
        {
            // Dictionary.Add throws on a repeated key, so each research must appear only once
            // across all soldiers.
            researchToTypeDict.Add(mAllResearchList[i], mAllResearchList[i].State);
			// Process counts as available, so a running research is listed under both the all and
			// available tabs.
			if (mAllResearchList[i].State == ArmyAcademyResearchType.available 
			    ||  mAllResearchList[i].State == ArmyAcademyResearchType.process)
            {
                mAvailableResearchList.Add(mAllResearchList[i]);
            }else if (mAllResearchList[i].State == ArmyAcademyResearchType.finished)
            {
                mFinishedResearchList.Add(mAllResearchList[i]);
            }
            // If more than one research is in process, the last one in level order becomes
            // current.
            if (mAllResearchList[i].State == ArmyAcademyResearchType.process)
            {
                CurrentResearch = mAllResearchList[i];
            }
            mAllResearchList[i].Event_StateChanged += CheckResearchState;   //添加状态改变处理事件
        }
        wrapContent.onInitializeItem += InitializeArmyAcademyResearchItem;   // 添加Item初始化函数
        GameSystem.Buildings[BuildingId.ArmyAcademy].Event_LevelChanged += UpdateTitle;  //添加研究所等级改变处理函数
         UpdateAll();
    }

    private void CheckResearchState(ArmyAcademyResearch research)
    {
        if (research == null)
        {
            return;
        }
        ArmyAcademyResearchType beforeState = researchToTypeDict[research];
        ArmyAcademyResearchType afterState = research.State;
        researchToTypeDict[research] = afterState;
        // Any move into finished goes to the finished list. List.Remove just returns false when
        // the research is absent, as when it comes from empty. Moves such as available to process
        // leave both lists alone, since both states belong to the available list.
        if ((beforeState == ArmyAcademyResearchType.available ||
            beforeState == ArmyAcademyResearchType.process||beforeState==ArmyAcademyResearchType.empty) && afterState == ArmyAcademyResearchType.finished)
        {
            mAvailableResearchList.Remove(research);
            // Appended at the end, which is why the tab handlers re-sort before display.
            mFinishedResearchList.Add(research);
        }else if (beforeState == ArmyAcademyResearchType.empty && 
            (afterState == ArmyAcademyResearchType.available || afterState == ArmyAcademyResearchType.process))
        {
            mAvailableResearchList.Add(research);
        }
    }

    private void InitializeArmyAcademyResearchItem(GameObject itemObj, int wrapIndex, int realIndex)
    {
        // realIndex runs from minIndex up to 0, so negating it gives the list position: with 10
        // entries, realIndex -9..0 maps to items 9..0. Rows outside the list are left untouched.
        if (-realIndex >= 0 && mCurrentResearchList != null && -realIndex < mCurrentResearchList.Count)
        {
            ArmyAcademyResearchItem resItem = itemObj.GetComponent<ArmyAcademyResearchItem>();
            resItem.Reset(mCurrentResearchList[-realIndex]);
            scrollView.InvalidateBounds();
        }
    }

    public void ShowAllResearchButtonOnClick()
    {
        allResearchButton.Press = true;
        availableResearchButton.Press = false;
        finishedResearchButton.Press = false;
        RefreshList(mAllResearchList);
    }

    public void ShowAvailableResearchButtonOnClick()
    {
        allResearchButton.Press = false;
        availableResearchButton.Press = true;
        finishedResearchButton.Press = false;
        // Re-sorted because CheckResearchState appends entries out of level order.
        mAvailableResearchList.Sort(SortByAcademyLevel);
        RefreshList(mAvailableResearchList);
    }

    public void ShowFinishedResearchButtonOnClick()
    {
        allResearchButton.Press = false;
        availableResearchButton.Press = false;
        finishedResearchButton.Press = true;
        mFinishedResearchList.Sort(SortByAcademyLevel);
        RefreshList(mFinishedResearchList);
    }

    public void ButtonCloseOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        SetPageVisible(false);
    }

	public void ArmyAcademyHelpOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		UISystem.ShowHelpTipDialog(LocalizationTool.GetText("help_tip_army_academy"), LocalizationTool.GetText("help_title_army_academy"));
	}

    public void ButtonInstantFinishOnClick()
    {
		if (null != CurrentResearch) 
		{
			if (CurrentResearch.IsResearching) 
			{
				SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
				// Affordability is checked against Player.YuanBao; when it falls short, the dialog
				// offers a jump to the recharge page.
				if (Player.YuanBao >= CurrentResearch.InstantFinishDiamondCost) {
					CurrentResearch.InstantResearch ();
				} else {
				    UISystem.ShowDialog(LocalizationTool.GetText("diamond_not_enough"), null, ConfirmStyle.Yes, XiaoChanStyle.naughty, RechargeUI.JumpToRechargeUI, null, LocalizationTool.GetText("jump_to"));
				}
			}
		}
    }


    ///刷新ui列表
    private void RefreshList(List<ArmyAcademyResearch> whichList)
    {
        mCurrentResearchList = whichList; ///更改显示列表
        // For example, a list of 10 needs 6 rows; with 4 rows in use, 2 are added, and switching
        // to a list of 3 then recycles 3.
        int targetItemCount = whichList.Count >= MAX_ITEM_COUNT ? MAX_ITEM_COUNT : whichList.Count; //目标item数量
        int differenceCount = targetItemCount - mUsedItemList.Count; ///于目前已显示数量差值
        if (differenceCount > 0)
        {
            for (int i = 0; i < differenceCount; i++)
            {
                AddNewResearchItem();
            }
        }
        else
        {
            for (int i = 0; i < -differenceCount; i++)
            {
                RecycleUnusedResearchItem();
            }
        }
        // The range -(n-1)..0 covers exactly n entries, which the item initializer negates back to
        // positions 0..n-1.
        wrapContent.minIndex = -(whichList.Count - 1); ///wrapIndex 从0 开始增大直到item总数，realIndex是wrapIndex加上min，不绕结
        wrapContent.maxIndex = 0;///更改范围后刷新Item
        wrapContent.SortBasedOnScrollMovement();
        scrollView.ResetPosition();///重置滚动视图的位置
    }

    private void AddNewResearchItem()
    {
        if (mRecycledItemList.Count > 0) ///优先使用回收列表
        {
            ArmyAcademyResearchItem obj = mRecycledItemList[0];///取回收列表中的第一个
            // Reparenting under the wrap content brings the pooled row back among the arranged
            // rows.
            obj.transform.parent = wrapContent.transform;
            mRecycledItemList.RemoveAt(0);
            mUsedItemList.Add(obj);
        }
        else    ///回收列为空，则创建新对象
        {
            GameObject researchItemObj = NGUITools.AddChild(wrapContent.gameObject, mArmyAcademyResearchPrefab);          
            ArmyAcademyResearchItem resItem = researchItemObj.GetComponent<ArmyAcademyResearchItem>();
            mUsedItemList.Add(resItem);
        }
    }


    private void RecycleUnusedResearchItem()
    {
        if (mUsedItemList.Count > 0)
        {
            ArmyAcademyResearchItem obj = mUsedItemList[0];
            // The row is parked under recycle instead of being destroyed, so AddNewResearchItem
            // can reuse it later.
            obj.transform.parent = recycle;
            mUsedItemList.RemoveAt(0);
            mRecycledItemList.Add(obj);
        }
    }

    void UpdateAll()
    {
        UpdateTitle(null);
        UpdateBottom();
        if (CurrentResearch != null)
        {
            // Whether the current research is running decides if the per-frame updaters are
            // attached or removed.
            if (CurrentResearch.IsResearching)
                OnResearchStart();
            else
                OnResearchFinish();
        }
        UpdateButtonInfo();
    }

    ///更新标题为研究所等级
    void UpdateTitle(Building b)
    {
        titleLabel.text = string.Format(LocalizationTool.GetText("army_academy_title_"), GameSystem.Buildings[BuildingId.ArmyAcademy].Level);
    }

    void UpdateButtonInfo()
    {
    }

    ///更新底部
    void UpdateBottom()
    {
        if (CurrentResearch != null)
        {
            currentResearchContent.SetActive(true);
            noResearchContent.SetActive(false);
            currentResearchLabel.text = string.Format(LocalizationTool.GetText("currrent_research_"), CurrentResearch.ResearchName);
        }
        else
        {
            currentResearchContent.SetActive(false);
            noResearchContent.SetActive(true);
        }
    }
    //每帧更新进度条
    void UpdateSlider()
    {
		if (CurrentResearch == null) {
			return;
		}
        // Maps the rate onto 0.001 to 1.0 so the bar never sits at exactly zero: rate 0 gives
        // 0.001, and rate 0.5 gives 0.5005.
        slider.value = 0.001f + CurrentResearch.ResearchCompleteRate * 0.999f;
        int totalSec = CurrentResearch.ResearchRemainingTime;
        // For example, 3725 s gives hour 1, minute 3725 % 3600 / 60 = 2 and sec 5, shown as
        // 1:02:05. 125 s has hour 0 and shows as 02:05.
        int hour = totalSec / 60 / 60;
        int minute = totalSec % 3600 / 60;
        int sec = totalSec % 60 % 60;
        if (hour > 0)
        {
            timerLabel.text = string.Format("{0}:{1:00}:{2:00}", hour, minute, sec);
        }
        else
        {
            timerLabel.text = string.Format("{0:00}:{1:00}", minute, sec);
        }
    }

    //每帧更新完成所需要花费
    void UpdateCostLabel()
    {
        if (CurrentResearch != null)
        {
            instantResearchCostLabel.text = CurrentResearch.InstantFinishDiamondCost.ToString();
            // The cost turns red when the diamond count is below it and yellow otherwise.
            if (GameSystem.GetResourceCount(ResourceId.Diamond) < CurrentResearch.InstantFinishDiamondCost)
            {
                instantResearchCostLabel.color = Color.red;
            }else
            {
                instantResearchCostLabel.color = Color.yellow;
            }
        }
    }

    /// <summary>
    /// Update runs this each frame while the page is visible; it holds UpdateSlider and
    /// UpdateCostLabel only while a research is running.
    /// </summary>
    private Action UpdateFunc;

    void OnResearchStart()
    {
        if (CurrentResearch != null)
        {
            currentResearchContent.SetActive(true);
            noResearchContent.SetActive(false);
            UpdateBottom();
            // Removing before adding keeps each method in the delegate once, even if start fires
            // repeatedly; removing a handler that isn't there does nothing.
            UpdateFunc -= UpdateSlider;
            UpdateFunc -= UpdateCostLabel;
            UpdateFunc += UpdateSlider;
            UpdateFunc += UpdateCostLabel;
        }
    }


    void OnResearchFinish()
    {
        if (CurrentResearch != null)
        {
            // UpdateBottom shows the current-research panel whenever CurrentResearch is set, so
            // the panels are switched after it to end on the no-research view.
            UpdateBottom();
            currentResearchContent.SetActive(false);
            noResearchContent.SetActive(true);
            UpdateFunc -= UpdateSlider;
            UpdateFunc -= UpdateCostLabel;
        }
    }

    private int SortByAcademyLevel(ArmyAcademyResearch a, ArmyAcademyResearch b)
    {
        // Ascending by academy level; equal levels compare as 0, and List.Sort is unstable, so
        // their relative order may change between sorts.
        return a.AcademyData.AcademyLevel - b.AcademyData.AcademyLevel;
    }
}
