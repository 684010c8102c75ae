/*
 * Lets the player pick heroes for a hero storage (building, army, hero group, family team,
 * training or altar) and passes the choice on. Init wraps each gained hero in a
 * HeroChoosingIntermediate and files it in an all list and in quality buckets. It also builds a
 * pool of item views that a UIWrapContent rebinds while scrolling. Setting IHeroStorage raises
 * Event_IHeroStorage_Changed, which reloads the selection from that storage, and RefreshHeroList
 * sorts the shown list by a rule that depends on the storage type. Toggling heroes updates the
 * selection, slot widgets and save dialog, and confirming dispatches through the server, whose
 * callbacks store the result and close the page. Init must run before any entry method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SimpleJson;
using UnityEngine;

public class HeroChoosingUI : BaseUI
{
    #region delegate or event 
    /// <summary>
    /// Raised by the IHeroStorage setter after the filter buttons are updated. Init subscribes
    /// RenewSelectedHeroChoosingItems, so each new storage resets the selection to that storage's
    /// stored heroes.
    /// </summary>
    public Action<IHeroStorage> Event_IHeroStorage_Changed;
    #endregion
	
    /// <summary>
    /// Cap on the view pool. RefreshHeroList keeps the smaller of the list count and 8 views in
    /// use, and the wrap content reuses those views for every row of a longer list.
    /// </summary>
    public const int Max_Item_Count = 8;
    public UITable table;
    public UIScrollView scrollview;

    public UIPanel panel;
    /// <summary>
    /// Parent for views that RecycleItem takes out of use, so they leave the table without being
    /// destroyed.
    /// </summary>
    public Transform recycle;

    public UIButtonStateEx showAllHeroButton;

    public UIButtonStateEx showS_HeroButton;
    public UIButtonStateEx showA_HeroButton;
    public UIButtonStateEx showB_HeroButton;
    public UIButtonStateEx showC_HeroButton;

    public UILabel selectedHerosLabel;
    /// <summary>
    /// Fixed slot widgets for chosen heroes. A slot whose HeroChoosingIntermediate is null is an
    /// empty place that AddHeroToSelectedHeroItemList can fill.
    /// </summary>
    public List<SelectedHeroItem> selectedHeroItemList = new List<SelectedHeroItem>();
    public GameObject selectedHerosObject;

    private GameObject heroChoosingItemPrefab;
    /// <summary>
    /// Views waiting for reuse. AddItem takes from the end of this list before it instantiates a
    /// new prefab.
    /// </summary>
    [HideInInspector] public List<HeroChoosingItem> recycledHeroChoosingItems = new List<HeroChoosingItem>();

    /// <summary>
    /// Views parented to the table. RecycleItem moves them out from the front of this list.
    /// </summary>
    [HideInInspector] public List<HeroChoosingItem> usedHeroChoosingItems = new List<HeroChoosingItem>();

    /// <summary>
    /// Each hero passed to AddHeroToTable appears here once. It is also put in at most one of the
    /// s, a, b or c lists by quality, and qualities 3 and 4 go into the sa list as well.
    /// </summary>
    public List<HeroChoosingIntermediate> allHeroChoosingIntermediateList = new List<HeroChoosingIntermediate>();
    public List<HeroChoosingIntermediate> s_HeroChoosingIntermediateList = new List<HeroChoosingIntermediate>();
    public List<HeroChoosingIntermediate> a_HeroChoosingIntermediateList = new List<HeroChoosingIntermediate>();
    public List<HeroChoosingIntermediate> b_HeroChoosingIntermediateList = new List<HeroChoosingIntermediate>();
    public List<HeroChoosingIntermediate> c_HeroChoosingIntermediateList = new List<HeroChoosingIntermediate>();
    public List<HeroChoosingIntermediate> sa_HeroChoosingIntermediateList = new List<HeroChoosingIntermediate>();
    /// <summary>
    /// Current selection in the order heroes were chosen. TrySelectOneMoreHero and
    /// AutoChooseHeroForStorage hold its count to IHeroStorage.MaxHeroCount.
    /// </summary>
    public List<HeroChoosingIntermediate> selectedHeroChoosingIntermediates = new List<HeroChoosingIntermediate>();

    public UIWrapContent wrapContent;

    /// <summary>
    /// List that InitializeItem reads rows from. RefreshHeroList sets it, in its data-only mode as
    /// well.
    /// </summary>
    public List<HeroChoosingIntermediate> currentHeroChoosingIntermediateList;

    /// <summary>
    /// Builds a new list on each read, in selection order, so callers can keep or change it without
    /// touching the selection itself.
    /// </summary>
    public List<Hero> SelectedHeros
    {
        get
        {
            List<Hero> result = new List<Hero>();
            foreach (HeroChoosingIntermediate item in selectedHeroChoosingIntermediates)
            {
                result.Add(item.Hero);
            }

            return result;
        }
    }

    private IHeroStorage iHeroStorage;

    private bool mShowFamousHeroOnly;

    public IHeroStorage IHeroStorage
    {
        get { return iHeroStorage; }
        set
        {
            iHeroStorage = value;
            // An altar storage limits the view to quality 3 and 4 heroes: mShowFamousHeroOnly
            // makes ShowAllHeroOnClick use the sa list, and the B and C filter buttons are hidden.
            // Any other storage, or null, brings both buttons back.
            if (iHeroStorage != null && iHeroStorage.HeroStorageType == HeroStorageType.altar)
            {
                mShowFamousHeroOnly = true;
                showB_HeroButton.gameObject.SetActive(false);
                showC_HeroButton.gameObject.SetActive(false);
            }
            else
            {
                mShowFamousHeroOnly = false;
                showB_HeroButton.gameObject.SetActive(true);
                showC_HeroButton.gameObject.SetActive(true);
            }

            // The event fires after the flag and buttons are set, so handlers already see the new
            // filter state.
            if (Event_IHeroStorage_Changed != null)
            {
                Event_IHeroStorage_Changed(iHeroStorage);
            }
        }
    }

    public UISprite tstPrite;

    /// <summary>
    /// Copy of the storage's hero list taken by EnterMeWithStorage, held apart from the storage's
    /// own list.
    /// </summary>
    private List<Hero> oldStoredHeros = new List<Hero>();

    /// <summary>
    /// Hero set to join a family team. Both dispatch callbacks pass it to SelectHeroForFamilyTeam
    /// after a successful dispatch and then clear it.
    /// </summary>
    private Hero heroWaitForJoinFamilyTeam;

    public Hero HeroWaitForJoinFamilyTeam
    {
        get { return heroWaitForJoinFamilyTeam; }
        set { heroWaitForJoinFamilyTeam = value; }
    }

    private HeroFreeStateSetter mHeroFreeStateSetter = new HeroFreeStateSetter();

    /// <summary>
    /// When this list is not empty, ReadyToDispatch first hands these heroes to
    /// mHeroFreeStateSetter and dispatches only from its completion callback.
    /// </summary>
    private List<Hero> mNeedSpecialDispatchHeros = new List<Hero>();

    // Use this for initialization
    void Start()
    {
        // Registers this instance on the UISystem singleton, which other screens use to reach it.
        // The page starts hidden.
        UISystem.Instance.heroChoosingUI = this;
        pageGameObject.SetActive(false);
    }

    #region page control
    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        base.SetPageVisible(visible, popStackCount, changeVisibleCount);
    }
    #endregion


    public void Init()
    {
        // Loads the item prefab that AddItem instantiates, so it must come before the pool is
        // filled below.
        heroChoosingItemPrefab = Resources.Load("Prefab/HeroChoosingItem") as GameObject;

        // Fills the pool with eight views up front. RefreshHeroList later trims or grows the pool
        // to match the list being shown.
        for (int i = 0; i < Max_Item_Count; i++)
        {
            AddItem();
        }

        foreach (var hero in GameSystem.Heros)
        {
            // Every hero is subscribed, gained or not, so AddLastGainedHeroToTable can add a hero
            // to the lists when it is gained later. Heroes already gained are added now.
            hero.Value.Event_Gain += AddLastGainedHeroToTable;
            if (hero.Value.Gained)
            {
                AddHeroToTable(hero.Value);
            }
        }

        // Row positions are driven by the wrap content, so the table must not reorder its children
        // itself.
        table.sorting = UITable.Sorting.None;
        table.Reposition();

        // Subscribed only after the lists are filled. From here on, each IHeroStorage assignment
        // rebuilds the selection.
        Event_IHeroStorage_Changed += RenewSelectedHeroChoosingItems;

        // The wrap content counts rows downward with non-positive indices. With 20 heroes the
        // range is -19..0, and InitializeItem maps realIndex -k to list item k.
        wrapContent.minIndex = -(allHeroChoosingIntermediateList.Count - 1);
        wrapContent.maxIndex = 0;
        wrapContent.onInitializeItem += InitializeItem;
        wrapContent.SortBasedOnScrollMovement();
    }

    /// <summary>
    /// Sorts the given list in place by a rule chosen from the storage type. Unless processDataOnly
    /// is set, it also resizes the view pool and resets scrolling. Storage types not matched below
    /// leave the list in its current order. The sort changes the shared list itself, so the all
    /// list and the buckets keep the last order applied to them.
    /// </summary>
    private void RefreshHeroList(List<HeroChoosingIntermediate> whichList, bool processDataOnly = false)
    {
        currentHeroChoosingIntermediateList = whichList;

        // Building storages rank by wisdom and army storages by leadership. Hero groups and family
        // fight teams use their own weighted rules, training and altar sort by quality with a
        // trainable bonus, and family teams sort by quality and level.
        if (IHeroStorage.HeroStorageType == HeroStorageType.building)
        {
            whichList.Sort(SortByWisdomAndHeroState);
        }
        else if (IHeroStorage.HeroStorageType == HeroStorageType.invadeSoldier ||
            IHeroStorage.HeroStorageType == HeroStorageType.attackCityPreparedSoldier)
        {
            whichList.Sort(SortByLeadershipAndHeroState);
        }
        else if (IHeroStorage.HeroStorageType == HeroStorageType.familyFightTeam)
        {
            whichList.Sort(SortForFamilyFightTeam);
        }
        else if (IHeroStorage.HeroStorageType == HeroStorageType.heroGroup)
        {
            whichList.Sort(SortByLeadershipAndHeroStateForHeroGroup);
        }
        else if (IHeroStorage.HeroStorageType == HeroStorageType.training ||
            IHeroStorage.HeroStorageType == HeroStorageType.altar)
        {
            whichList.Sort(SortByQualityAndId);
        }
        else if (IHeroStorage.HeroStorageType == HeroStorageType.familyTeam)
        {
            whichList.Sort(SortByQualityAndLevel);                
        }

        // 只是需要获取数据，不需要刷新视图
        if (processDataOnly == true)
        {
            // Data-only callers such as AutoChooseHeroForStorage need the sorted order but no
            // change to the views.
            return;
        }

        // Example: a 20-hero list needs 8 views and a 5-hero list needs 5. If 8 views are in use
        // and the list has 5 heroes, delta is -3, so three views are recycled.
        int requireCount = whichList.Count >= Max_Item_Count ? Max_Item_Count : whichList.Count;

        int delta = requireCount - usedHeroChoosingItems.Count;

        if (delta > 0)
        {
            for (int i = 0; i < delta; i++)
            {
                AddItem();
            }
        }
        else
        {
            for (int i = 0; i < -delta; i++)
            {
                RecycleItem();
            }
        }

        // The index range follows the new list. The first SortBasedOnScrollMovement rebinds the
        // views, ResetPosition scrolls back to the start, and the second rebinds them for that new
        // position.
        wrapContent.minIndex = -(whichList.Count - 1);
        wrapContent.maxIndex = 0;
        wrapContent.SortBasedOnScrollMovement();
        scrollview.ResetPosition();
        wrapContent.SortBasedOnScrollMovement();
    }

    /// <summary>
    /// Returns a view attached to the table and prefers the most recently recycled one. A new view
    /// is instantiated from heroChoosingItemPrefab only when nothing is recycled, which needs Init
    /// to have loaded the prefab.
    /// </summary>
    private HeroChoosingItem AddItem()
    {
        HeroChoosingItem resultItem = null;

        if (recycledHeroChoosingItems.Count > 0)
        {
            resultItem = recycledHeroChoosingItems[recycledHeroChoosingItems.Count - 1];
            resultItem.transform.parent = table.transform;
            recycledHeroChoosingItems.Remove(resultItem);
            usedHeroChoosingItems.Add(resultItem);
        }
        else
        {
            var newChild = NGUITools.AddChild(table.gameObject, heroChoosingItemPrefab);
            resultItem = newChild.GetComponent<HeroChoosingItem>();
            usedHeroChoosingItems.Add(resultItem);
        }

        return resultItem;
    }

    /// <summary>
    /// Moves the first used view into the recycle transform. Does nothing when no view is in use.
    /// </summary>
    private void RecycleItem()
    {
        if (usedHeroChoosingItems.Count > 0)
        {
            HeroChoosingItem itemToRecycled = usedHeroChoosingItems[0];
            itemToRecycled.transform.parent = recycle;
            usedHeroChoosingItems.Remove(itemToRecycled);
            recycledHeroChoosingItems.Add(itemToRecycled);
        }
    }

    /// <summary>
    /// Entry point for manual choosing. It hides any open save dialog, snapshots the storage's
    /// heroes and sets the storage, which resets the selection through the event. It then shows the
    /// page and lists all heroes.
    /// </summary>
    public void EnterMeWithStorage(IHeroStorage whichStorage)
    {
        UISystem.Instance.saveDialog.Show(false);

        oldStoredHeros.Clear();

        // A storage with no hero list leaves the snapshot empty.
        if (whichStorage.Heros != null)
        {
            oldStoredHeros.AddRange(whichStorage.Heros);
        }

        // 管理英雄的内容有多个地方
        // 军营
        // 建筑物
        // 英雄组
        // 家族战队
        // 征兵，攻城兵，攻城部队
        // 军队驻扎英雄
        IHeroStorage = whichStorage;

        SetPageVisible(true, 0, 0);

        // 需要显示以部队为单位
        if (whichStorage.HeroStorageType == HeroStorageType.attackCityPreparedSoldier ||
            whichStorage.HeroStorageType == HeroStorageType.building ||
            whichStorage.HeroStorageType == HeroStorageType.invadeSoldier ||
            whichStorage.HeroStorageType == HeroStorageType.heroGroup ||
            whichStorage.HeroStorageType == HeroStorageType.familyFightTeam)
        {
            // The storage types here are the same ones for which RenewSelectedHeroChoosingItems
            // shows selectedHerosObject. For them the clip's bottom edge sits at 21-328 = -307
            // instead of -26-373 = -399, while the top edge stays near 347 to 349.
            panel.baseClipRegion = new Vector4(-2, 21, 646, 656);
        }
        else
        // 需要显示所有英雄
        {
            panel.baseClipRegion = new Vector4(-2, -26, 646, 746);
        }

        // Resets the filter buttons to "all" and refreshes the list, which also sorts it for this
        // storage type.
        ShowAllHeroOnClick();
    }

    /// <summary>
    /// Fills a storage without showing the page. In sorted order it selects up to MaxHeroCount
    /// heroes that are in no storage or already in this one, and it dispatches only if that yields
    /// more heroes than were stored.
    /// </summary>
    public void AutoChooseHeroForStorage(IHeroStorage whichStorage)
    {
        this.IHeroStorage = whichStorage;

        // Read before anything changes. With 2 stored heroes and a limit of 4, picking 3 or 4
        // dispatches, while picking 2 or fewer shows the no-hero dialog because the storage is not
        // full. A full storage that gains nothing shows no dialog.
        int oldStoredHeroCount = IHeroStorage.Heros.Count;

        // 1. 重新将所有英雄获取出来，因为有可能当前显示的英雄是根据不同品阶获取有所有英雄的一部分
        // (事实上需要先显示在这个容器被选中的英雄，然后按照按等级由高到低进行排序显示其余英雄)
        RefreshHeroList(allHeroChoosingIntermediateList, true);
        // Sorting the all list with processDataOnly leaves the views untouched, and the sorted
        // order decides which heroes are picked first. The selection is then rebuilt from scratch,
        // and the loop stops at the end of the list or once MaxHeroCount heroes are chosen.
        selectedHeroChoosingIntermediates.Clear();

        // 2. 除开已经被指定去其它SoldierStorage里面去(Soldier有可能正在pk，有可能正在攻城，耿次无法主动去删除它里面的英雄 )
        for (int index = 0; index < allHeroChoosingIntermediateList.Count && selectedHeroChoosingIntermediates.Count < whichStorage.MaxHeroCount; index++)
        {
            // 英雄还没有被分配去执行一些SoldierStorage, 或者建筑物一类的HeroStorage
            // 这是最理想的情况，优先为这些英雄进行分配
            if (allHeroChoosingIntermediateList[index].Hero.IHeroStorage == whichStorage ||
                allHeroChoosingIntermediateList[index].Hero.IHeroStorage == null)
            {
                selectedHeroChoosingIntermediates.Add(allHeroChoosingIntermediateList[index]);
            }
        }

        int newSelectHeroCount = selectedHeroChoosingIntermediates.Count;

        // 3. 如果改变之后的英雄数量更多，那么就直接进行分配
        if (newSelectHeroCount > oldStoredHeroCount)
        {
            // ConfirmDispatchSelectedHeros sends the whole selection for this storage, not only
            // the added heroes.
            ConfirmDispatchSelectedHeros();
        }
        else
        {
            // 4. 如果改变之后的英雄数量一样多或者更少，那么就提示玩家当前已经没有可以分配的英雄了
            if (oldStoredHeroCount < IHeroStorage.MaxHeroCount)
            {
                UISystem.ShowDialog(LocalizationTool.GetText("no_hero_to_auto_choose"), null, ConfirmStyle.NoButton, XiaoChanStyle.naughty);
            }
        }
    }

    public void ShowAllHeroOnClick()
    {
        // Each filter handler presses exactly one button and shows the matching list. For an
        // altar, the "all" filter shows only the sa list.
        showAllHeroButton.Press = true;
        showS_HeroButton.Press = false;
        showA_HeroButton.Press = false;
        showB_HeroButton.Press = false;
        showC_HeroButton.Press = false;

        if (mShowFamousHeroOnly == true)
        {
            RefreshHeroList(sa_HeroChoosingIntermediateList);
        }
        else
        {
            RefreshHeroList(allHeroChoosingIntermediateList);
        }

    }

    public void ShowS_HeroOnClick()
    {
        showAllHeroButton.Press = false;
        showS_HeroButton.Press = true;
        showA_HeroButton.Press = false;
        showB_HeroButton.Press = false;
        showC_HeroButton.Press = false;
        RefreshHeroList(s_HeroChoosingIntermediateList);
    }

    public void ShowA_HeroOnClick()
    {
        showAllHeroButton.Press = false;
        showS_HeroButton.Press = false;
        showA_HeroButton.Press = true;
        showB_HeroButton.Press = false;
        showC_HeroButton.Press = false;
        RefreshHeroList(a_HeroChoosingIntermediateList);
    }

    public void ShowB_HeroOnClick()
    {
        showAllHeroButton.Press = false;
        showS_HeroButton.Press = false;
        showA_HeroButton.Press = false;
        showB_HeroButton.Press = true;
        showC_HeroButton.Press = false;
        RefreshHeroList(b_HeroChoosingIntermediateList);
    }

    public void ShowC_HeroOnClick()
    {
        showAllHeroButton.Press = false;
        showS_HeroButton.Press = false;
        showA_HeroButton.Press = false;
        showB_HeroButton.Press = false;
        showC_HeroButton.Press = true;
        RefreshHeroList(c_HeroChoosingIntermediateList);
    }

    /// <summary>
    /// Called by the wrap content when a view scrolls onto a row. realIndex is 0 or negative, so
    /// -realIndex is the list position. Rows outside the current list leave the view with its old
    /// content. Bounds are invalidated so the scroll view recalculates its extent for the new
    /// content.
    /// </summary>
    private void InitializeItem(GameObject itemObj, int wrapIndex, int realIndex)
    {
        if (-realIndex >= 0
            && currentHeroChoosingIntermediateList != null
            && -realIndex < currentHeroChoosingIntermediateList.Count)
        {
            HeroChoosingItem hCI = itemObj.GetComponent<HeroChoosingItem>();
            hCI.HeroChoosingIntermediate = currentHeroChoosingIntermediateList[-realIndex];

            scrollview.InvalidateBounds();
        }
    }

    /// <summary>
    /// Wraps the hero in a new intermediate. Qualities outside 1 to 4 appear only in the all list.
    /// The wrap content range is not updated here, so an added hero shows up once RefreshHeroList
    /// runs again.
    /// </summary>
    public void AddHeroToTable(Hero whichHero)
    {
        HeroChoosingIntermediate hCIntermediate = new HeroChoosingIntermediate();
        hCIntermediate.Hero = whichHero;

        allHeroChoosingIntermediateList.Add(hCIntermediate);
        // Quality 1 goes to the c list, 2 to b, 3 to a and sa, and 4 to s and sa.
        switch (whichHero.HeroData.Quality)
        {
            case 1:
                c_HeroChoosingIntermediateList.Add(hCIntermediate);
                break;
            case 2:
                b_HeroChoosingIntermediateList.Add(hCIntermediate);
                break;
            case 3:
                a_HeroChoosingIntermediateList.Add(hCIntermediate);
                sa_HeroChoosingIntermediateList.Add(hCIntermediate);
                break;
            case 4:
                s_HeroChoosingIntermediateList.Add(hCIntermediate);
                sa_HeroChoosingIntermediateList.Add(hCIntermediate);
                break;
        }
    }

    public void RemoveHeroFromTable(Hero whichHero)
    {
        Debug.Log("RemoveHeroFromTable: This Method Has Not Been Completed Yet o(≧v≦)o~~");
    }

    public void AddLastGainedHeroToTable(Hero whichHero)
    {
        AddHeroToTable(whichHero);
    }

    /// <summary>
    /// flag true selects and false deselects, and the return value tells the caller whether the
    /// toggle took effect. Selecting fails when the storage is full. Except for hero groups, it
    /// also fails when the hero is in a family team process, in a finished family team or
    /// dispatched to a city attack. For a family fight team, it fails when the hero's Id is in
    /// usedHeroDcit. Each refusal shows a localized dialog.
    /// </summary>
    public bool TrySelectOneMoreHero(HeroChoosingIntermediate whichIntermediate, bool flag)
    {
        if (flag == true)
        {
            if (selectedHeroChoosingIntermediates.Count < IHeroStorage.MaxHeroCount)
            {
                if (IHeroStorage.HeroStorageType != HeroStorageType.heroGroup)
                {
                    if (whichIntermediate.Hero.State == HeroState.FamilyTeamProcess)
                    {
                        UISystem.ShowDialog(LocalizationTool.GetText("hero_in_team_process_not_select"));
                        return false;
                    }
                    if (whichIntermediate.Hero.State == HeroState.FamilyTeamFinished)
                    {
                        UISystem.ShowDialog(LocalizationTool.GetText("hero_in_team_finished_not_select"));
                        return false;
                    }
                    if (whichIntermediate.Hero.State == HeroState.AttackCityDispatched)
                    {
                        UISystem.ShowDialog(LocalizationTool.GetText("hero_in_attack_city_not_select"));
                        return false;
                    }

                    if (IHeroStorage.HeroStorageType == HeroStorageType.familyFightTeam)
                    {
                        FamilyFightTeamHeroStorage temp = IHeroStorage as FamilyFightTeamHeroStorage;
                        if (temp.usedHeroDcit.ContainsKey(whichIntermediate.Hero.Id))
                        {
                            UISystem.ShowDialog(LocalizationTool.GetText("hero_used_by_others"));
                            return false;
                        }
                    }
                }

                // The list, the slot widget and the IsSelected flag change together. The sort
                // rules read IsSelected, so the flag must match the list.
                selectedHeroChoosingIntermediates.Add(whichIntermediate);
                AddHeroToSelectedHeroItemList(whichIntermediate);
                whichIntermediate.IsSelected = true;

                // 更新保存Dialog的状态
                UpdateSaveDialogStateForHeroChoosingUI();

                return true;
            }
            else
            {
                // Over the limit, the dialog shows and the method falls through to return false.
                UISystem.ShowDialog(LocalizationTool.GetText("hero_exceed_limit"), string.Empty, ConfirmStyle.Yes);
            }
        }
        else
        {
            // Deselecting a hero that is not selected changes nothing and returns false.
            if (selectedHeroChoosingIntermediates.Contains(whichIntermediate))
            {
                selectedHeroChoosingIntermediates.Remove(whichIntermediate);
                RemoveHeroToSelectedHeroItemList(whichIntermediate);
                whichIntermediate.IsSelected = false;

                // 更新保存Dialog的状态
                UpdateSaveDialogStateForHeroChoosingUI();

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Clears every selection flag, then rebuilds the selection and the slot widgets from the
    /// storage's stored heroes, so the screen starts from what is saved. ButtonCancelOnClick relies
    /// on this to discard unsaved toggles.
    /// </summary>
    public void RenewSelectedHeroChoosingItems(IHeroStorage whichStorage)
    {
        foreach (var temp in selectedHeroChoosingIntermediates)
        {
            temp.IsSelected = false;
        }

        selectedHeroChoosingIntermediates.Clear();

        // These are the same storage types that get the shorter clip region in EnterMeWithStorage.
        if (whichStorage.HeroStorageType == HeroStorageType.attackCityPreparedSoldier
            || whichStorage.HeroStorageType == HeroStorageType.building
            || whichStorage.HeroStorageType == HeroStorageType.invadeSoldier
            || whichStorage.HeroStorageType == HeroStorageType.heroGroup
            || whichStorage.HeroStorageType == HeroStorageType.familyFightTeam)
        {
            selectedHerosObject.SetActive(true);
        }
        else
        {
            selectedHerosObject.SetActive(false);
        }

        if (whichStorage != null && whichStorage.Heros != null)
        {
            for (int index = 0; index < whichStorage.Heros.Count; index++)
            {
                selectedHeroChoosingIntermediates.Add(whichStorage.Heros[index].heroChoosingIntermediate);
                whichStorage.Heros[index].heroChoosingIntermediate.IsSelected = true;
            }
            ResetSelectedHeroItemList(whichStorage.Heros);
        }
    }

    /// <summary>
    /// 添加一个英雄到英雄选择面板(最左下角的按钮)
    /// </summary>
    /// <param name="whichIntermediate"></param>
    private void AddHeroToSelectedHeroItemList(HeroChoosingIntermediate whichIntermediate)
    {
        if (whichIntermediate == null)
        {
            return;
        }

        // The scan returns early if the hero is already shown, and otherwise remembers only the
        // first empty slot. With slots [A, empty, B, empty], a new hero goes to slot 1. With no
        // empty slot, nothing changes.
        int emptyIndex = -1;
        bool emptyIndexFind = false;

        for (int index = 0; index < selectedHeroItemList.Count; index++)
        {
            if (whichIntermediate == selectedHeroItemList[index].HeroChoosingIntermediate)
            {
                return;
            }

            if (selectedHeroItemList[index].HeroChoosingIntermediate == null && emptyIndexFind == false)
            {
                emptyIndexFind = true;
                emptyIndex = index;
            }
        }

        if (emptyIndex >= 0 && emptyIndex < selectedHeroItemList.Count)
        {
            selectedHeroItemList[emptyIndex].HeroChoosingIntermediate = whichIntermediate;
        }
    }

    private void ResetSelectedHeroItemList(IList<Hero> pHeroList)
    {
        // Slots below pHeroList.Count show the stored heroes, further slots below MaxHeroCount are
        // shown empty, and the rest are hidden. With 5 slots, MaxHeroCount 3 and one hero, slot 0
        // holds it, slots 1 and 2 are empty, and slots 3 and 4 are hidden.
        for (int index = 0; index < selectedHeroItemList.Count; index++)
        {
            if (index < pHeroList.Count)
            {
                selectedHeroItemList[index].gameObject.SetActive(true);
                selectedHeroItemList[index].HeroChoosingIntermediate = pHeroList[index].heroChoosingIntermediate;
            }
            else
            {
                if (index < IHeroStorage.MaxHeroCount)
                {
                    selectedHeroItemList[index].gameObject.SetActive(true);
                    selectedHeroItemList[index].HeroChoosingIntermediate = null;
                }
                else
                {
                    selectedHeroItemList[index].gameObject.SetActive(false);
                }
            }
        }
    }

    private void RemoveHeroToSelectedHeroItemList(HeroChoosingIntermediate whichIntermediate)
    {
        if (whichIntermediate == null)
        {
            return;
        }
        // Every slot holding the hero is cleared, which leaves a gap instead of shifting later
        // heroes. The next added hero fills the first gap.
        for (int index = 0; index < selectedHeroItemList.Count; index++)
        {
            if (whichIntermediate == selectedHeroItemList[index].HeroChoosingIntermediate)
            {
                selectedHeroItemList[index].HeroChoosingIntermediate = null;
            }
        }
    }

    public void ButtonCloseOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        // Closing drops the save dialog without saving, and the storage keeps its heroes. The
        // selection is reset on the next entry, when the storage setter raises its event.
        UISystem.Instance.saveDialog.Show(false);

        SetPageVisible(false, 0, 0);

        // If the army info page is open, it re-evaluates whether to show its own save dialog.
        if (UISystem.Instance.armyInfoUI.gameObject.activeSelf==true)
        {
            UISystem.Instance.armyInfoUI.CheckIsNeedToShowSaveDialog();
        }
    }
    public void ConfirmDispatchSelectedHeros()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        // Hero groups and family fight teams are not sent to the server here: their screens take
        // the list and the page closes at once. Other storage types go through
        // HeroDispatch.DispatchGroup with a one-entry map for this storage, and the page closes in
        // its callback whatever the two failure lists hold.
        List<Hero> SelectHeros = SelectedHeros;

        if (IHeroStorage.HeroStorageType == HeroStorageType.heroGroup)
        {
            UISystem.Instance.heroGroupUI.SaveCurrentSingleHeroGroup(IHeroStorage, SelectHeros);
            if (IsVisible == true)
            {
                SetPageVisible(false, 0, 0);
            }
            return;
        }

        if (IHeroStorage.HeroStorageType == HeroStorageType.familyFightTeam)
        {
            UISystem.Instance.familyUI.familyFightTeamContent.familyFightTeamJoinDialog.SetHeros(SelectHeros);
            if (IsVisible == true)
            {
                SetPageVisible(false, 0, 0);
            }
            return;
        }
        Dictionary<IHeroStorage, List<Hero>> toDispatchedHeroInfoDic = new Dictionary<IHeroStorage, List<Hero>>();

        toDispatchedHeroInfoDic.Add(IHeroStorage, SelectHeros);

        HeroDispatch.DispatchGroup(toDispatchedHeroInfoDic, (List<Hero> freeFailList, List<Hero> dispatchFailList) =>
        {
            if (IsVisible == true)
            {
                SetPageVisible(false, 0, 0);
            }
        });
    }

    /// <summary>
    /// 点击确认派驻英雄之后需要执行的动作
    /// </summary>
    /// <param name="whichHero"></param>
    private void DispatchActionAfterQuitFamilyTeam(Hero whichHero)
    {
        // Runs as an Event_StateChanged handler. It dispatches and then removes itself from the
        // event, so it fires only once.
        ReadyToDispatch();
        whichHero.Event_StateChanged -= DispatchActionAfterQuitFamilyTeam;
        whichHero.Event_StateChanged -= DispatchActionAfterQuitFamilyTeam;
    }

    /// <summary>
    /// 判断是否需要执行将英雄的状态转化为可派驻状态的动作
    /// </summary>
    private void ReadyToDispatch()
    {
        // Heroes in mNeedSpecialDispatchHeros are set free first, and DispatchAction runs as the
        // setter's completion callback instead of straight away.
        if (mNeedSpecialDispatchHeros.Count > 0)
        {
            mHeroFreeStateSetter.StartSetState(mNeedSpecialDispatchHeros, DispatchAction);
        }
        else
        {
            DispatchAction();
        }
    }

    /// <summary>
    /// 分派将领
    /// </summary>
    private void DispatchAction()
    {
        DispatchActionWithCallback(null);
    }

    /// <summary>
    /// 分派英雄的具体动作，其中可能会有一些及时的回调
    /// </summary>
    private void DispatchActionWithCallback(Action successCallback)
    {
        // For city attack preparation, the server receives every soldier type, not only this one.
        // Each entry carries its prepared population and its pk position, which is 0 when
        // NewPkSoldiers has none. This storage's entry carries the new selection, and the others
        // keep their stored heroes.
        List<Hero> tempHeros = SelectedHeros;
        if (IHeroStorage.HeroStorageType == HeroStorageType.attackCityPreparedSoldier)
        {
            List<SetPreTroopData> sendToServerData = new List<SetPreTroopData>();

            foreach (var item in GameSystem.Soldiers)
            {
                SetPreTroopData oneSetPreTroopData = new SetPreTroopData();
                oneSetPreTroopData.sid = (int)item.Key;
                oneSetPreTroopData.num = item.Value.AttackCityPreparedSoldierStorage.PopulationCount;
                if (GameSystem.NewPkSoldiers.ContainsKey(item.Key))
                {
                    oneSetPreTroopData.pos = GameSystem.NewPkSoldiers[item.Key];
                }
                else
                {
                    oneSetPreTroopData.pos = 0;
                }
                
                if (IHeroStorage.Id == (int)item.Key)
                {
                    oneSetPreTroopData.heros.AddRange(tempHeros);
                }
                else
                {
                    oneSetPreTroopData.heros.AddRange(item.Value.AttackCityPreparedSoldierStorage.Heros);
                }

                sendToServerData.Add(oneSetPreTroopData);
            }

            // Removing before adding keeps a single subscription however often this runs.
            // SetPreTroopFinish removes it again once the attack city UI raises the event.
            UISystem.Instance.attackCityUI.Event_SetPreTroopFinish -= SetPreTroopFinish;
            UISystem.Instance.attackCityUI.Event_SetPreTroopFinish += SetPreTroopFinish;
            NetworkManager.SetAtkCityArmys(sendToServerData, jsonData => { UISystem.Instance.attackCityUI.SetAtkCityArmysFinish(jsonData); });
        }
        else if (IHeroStorage.HeroStorageType == HeroStorageType.invadeSoldier)
        {
            NetworkManager.DispatchHeroToSoldier(tempHeros,
                (SoldierId)IHeroStorage.Id,
                jsonData => { DispatchHeroToSoldierCallback(jsonData); });
        }
        else if (IHeroStorage.HeroStorageType == HeroStorageType.building)
        {
            // A building with CanDispatchHero at 0 or below cannot hold heroes, so nothing is
            // sent.
            if (GameSystem.Buildings[(BuildingId)IHeroStorage.Id].BuildingData.CanDispatchHero <= 0)
            {
                Debug.LogWarning("ButtonConfirmOnClick : This Building CANNOT cantains any heros");
                return;
            }

            NetworkManager.DispatchHeroToBuilding(tempHeros,
                (BuildingId)IHeroStorage.Id, jsonData =>
                {
                    DispatchHeroToBuildingCallback(jsonData);
                });
        }
        else if (IHeroStorage.HeroStorageType == HeroStorageType.familyTeam)
        {
            // A family team takes a single hero, the first selected one, so the selection must not
            // be empty here.
            UISystem.Instance.familyUI.JoinTeam(tempHeros[0]);
        }
    }

    public void SetPreTroopFinish()
    {
        // One-shot handler that only removes its own subscription.
        UISystem.Instance.attackCityUI.Event_SetPreTroopFinish -= SetPreTroopFinish;
    }

    #region select hero action
    /// <summary>
    /// 从英雄训练界面进入这个界面，选择一个需要训练的英雄
    /// </summary>
    /// <param name="whichHero"></param>
    public void SelectHeroForTraining(Hero whichHero)
    {
        // Training and altar mode hand one hero to that screen and close the page without touching
        // the selection list.
        UISystem.Instance.heroTrainingUI.CurrentHero = whichHero;
        SetPageVisible(false, 0, 0);
    }

    public void SelectHeroForAltar(Hero whichHero)
    {
        UISystem.Instance.altarUI.SetHero(whichHero);
        SetPageVisible(false, 0, 0);
    }

    public void SelectHeroForFamilyTeam(Hero whichHero)
    {
        UISystem.Instance.familyUI.JoinTeam(whichHero);
        SetPageVisible(false, 0, 0);
    }

    public void SelectHeroForFamilyTeam(HeroChoosingIntermediate whichIntermediate)
    {
        // Adds the intermediate without the cap or state checks of TrySelectOneMoreHero, then
        // confirms at once.
        selectedHeroChoosingIntermediates.Add(whichIntermediate);
        ConfirmDispatchSelectedHeros();
    }
    #endregion

    public void DispatchSuccess(IHeroStorage whichStorage, List<Hero> whichHeros)
    {
        // Runs after a confirmed dispatch. It stores the heroes and hides the save dialog and the
        // page. When the army info page is open, it rechecks that page's save dialog and, for an
        // invasion army with an item there, scrolls to that item.
        whichStorage.SetHerosToList(whichHeros);
        UISystem.Instance.saveDialog.Show(false);
        if (IsVisible == true)
        {
            SetPageVisible(false, 0, 0);
        }
        if (UISystem.Instance.armyInfoUI.pageGameObject.activeSelf == true)
        {
            UISystem.Instance.armyInfoUI.CheckIsNeedToShowSaveDialog();
            // The scroll target comes from the current IHeroStorage, not from whichStorage.
            if (IHeroStorage != null
                && IHeroStorage.HeroStorageType == HeroStorageType.invadeSoldier
                && GameSystem.Soldiers[(SoldierId)IHeroStorage.Id].InvadeSoldierStorage.ArmyInfoItem != null)
            {
                UISystem.Instance.armyInfoUI.EnterMeAndGoToItem(GameSystem.Soldiers[(SoldierId)IHeroStorage.Id].InvadeSoldierStorage.ArmyInfoItem);
            }
        }
    }

    public void ButtonCancelOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        // Reverting to the storage's saved heroes discards the unsaved toggles.
        RenewSelectedHeroChoosingItems(IHeroStorage);
    }

    public void SaveDialogCallback(bool flag)
    {
        // Answer from the save dialog: true saves by dispatching, false reverts the selection.
        if (flag == true)
        {
            ConfirmDispatchSelectedHeros();
        }
        else
        {
            ButtonCancelOnClick();
        }
    }

    /// <summary>
    /// 1. 检查当前在英雄选择界面，用户的选择是否发生变化
    /// 2. 如果発生了变化，显示SaveDialog
    /// 3. 如果没有发生变化，隐藏SaveDialog
    /// </summary>
    public void UpdateSaveDialogStateForHeroChoosingUI()
    {
        // Any toggle while the dialog is hidden shows it. While it is visible, it is hidden only
        // when the selection has the same count as the stored heroes and each selected hero is
        // among them, so toggling a hero off and on again hides it.
        if (UISystem.Instance.saveDialog.IsVisible == false)
        {
            UISystem.ShowSaveDialog(SaveDialogCallback);
        }
        else
        {
            // 获取当前选择的英雄，与之前保存的英雄列表进行比较
            List<Hero> selectedHeroList = SelectedHeros;
            bool isChanged = true;

            // 如果选择的英雄的个数发生了变化
            if (selectedHeroList.Count != IHeroStorage.Heros.Count)
            {
                isChanged = false;
            }
            else
            {
                // 如果选择的英雄列表里，有部分英雄是保存列表里没有的
                for (int i = 0; i < selectedHeroList.Count; i++)
                {
                    if (IHeroStorage.Heros.Contains(selectedHeroList[i]) == false)
                    {
                        isChanged = false;
                        break;
                    }
                }
            }

            if (isChanged == true)
            {
                UISystem.Instance.saveDialog.Show(false);
            }
        }
    }

    #region Rush Dispatch Hero Callback
    public void DispatchHeroToSoldierCallback(SimpleJson.JsonObject data)
    {
        // Codes other than CODE_OK are only logged, and the selection and page stay as they are.
        int code = Convert.ToInt32(data["code"]);
        Debug.Log("DispatchHeroToSoldierCallback --------------- with code:" + code + " data:" + data);
        if (code == NetworkManager.CODE_OK)
        {
            // 接受服务端回溯的信息，分配好英雄到SoldierStorage里面
            SoldierId soldierId = (SoldierId)Convert.ToInt32(data["armyid"]);
            SimpleJson.JsonArray heroJsonArray = data["heroids"] as SimpleJson.JsonArray;

            List<Hero> heroList = new List<Hero>();
            for (int index = 0; index < heroJsonArray.Count; index++)
            {
                heroList.Add(GameSystem.Heros[(HeroId)Convert.ToInt32(heroJsonArray[index])]);
            }

            // affectedBuilding lists other buildings whose bonus changed, as bid and exSpeed
            // pairs. They are gathered first and applied after DispatchSuccess stores the heroes.
            SimpleJson.JsonArray bonusBuildingIdExSpeedArray = data["affectedBuilding"] as SimpleJson.JsonArray;
            List<BuildingId> bonusBidList = new List<BuildingId>();
            List<int> bonusExSpeedList = new List<int>();

            for (int index = 0; index < bonusBuildingIdExSpeedArray.Count; index++)
            {
                var temp = bonusBuildingIdExSpeedArray[index] as SimpleJson.JsonObject;
                BuildingId bonusBid = (BuildingId)Convert.ToInt32(temp["bid"]);
                int bonusExSpped = Convert.ToInt32(temp["exSpeed"]);
                bonusBidList.Add(bonusBid);
                bonusExSpeedList.Add(bonusExSpped);
            }

            DispatchSuccess(GameSystem.Soldiers[soldierId].InvadeSoldierStorage, heroList);

            for (int index = 0; index < bonusBidList.Count; index++)
            {
                GameSystem.Buildings[bonusBidList[index]].HeroImpact = bonusExSpeedList[index];
            }

            // A hero waiting for a family team joins it only after the dispatch succeeds, and the
            // field is cleared afterwards.
            if (HeroWaitForJoinFamilyTeam != null)
            {
                SelectHeroForFamilyTeam(HeroWaitForJoinFamilyTeam);
            }

            HeroWaitForJoinFamilyTeam = null;

            // 新手引导 - 选择英雄上阵
            if (TutorialManager.CurrentIndex == TutorialManager.Index_SaveChoosedHero)
            {
                // Advances the tutorial only when it is at the save-chosen-hero step.
                TutorialManager.NextStep();
            }
        }
    }

    public void DispatchHeroToBuildingCallback(SimpleJson.JsonObject data)
    {
        // Codes other than CODE_OK are only logged.
        int code = Convert.ToInt32(data["code"]);
        Debug.Log("DispatchHeroToBuildingCallback --------------- with code:" + code + " data:" + data);
        if (code == NetworkManager.CODE_OK)
        {
            // 接受服务端回溯的信息，分配好英雄到建筑物里面
            BuildingId bid = (BuildingId)Convert.ToInt32(data["bid"]);
            SimpleJson.JsonArray heroJsonArray = data["heroids"] as SimpleJson.JsonArray;

            List<Hero> heroList = new List<Hero>();
            for (int index = 0; index < heroJsonArray.Count; index++)
            {
                heroList.Add(GameSystem.Heros[(HeroId)Convert.ToInt32(heroJsonArray[index])]);
            }

            // The top-level exSpeed is the target building's new bonus. It is applied after
            // DispatchSuccess, then each affected building's own exSpeed is applied.
            int buildingImpact = Convert.ToInt32(data["exSpeed"]);

            DispatchSuccess(GameSystem.Buildings[bid], heroList);

            GameSystem.Buildings[bid].HeroImpact = buildingImpact;

            SimpleJson.JsonArray bonusBuildingIdExSpeedArray = data["affectedBuilding"] as SimpleJson.JsonArray;

            for (int index = 0; index < bonusBuildingIdExSpeedArray.Count; index++)
            {
                var temp = bonusBuildingIdExSpeedArray[index] as SimpleJson.JsonObject;
                BuildingId bonusBid = (BuildingId)Convert.ToInt32(temp["bid"]);
                int bonusExSpped = Convert.ToInt32(temp["exSpeed"]);

                GameSystem.Buildings[bonusBid].HeroImpact = bonusExSpped;
            }

            if (HeroWaitForJoinFamilyTeam != null)
            {
                SelectHeroForFamilyTeam(HeroWaitForJoinFamilyTeam);
                // 如果这个HeroWaitForJoinFamilyTeam之前就是在驻守某一个建筑物，对必要的自动影响值进行同步
                if (HeroWaitForJoinFamilyTeam.IHeroStorage != null && HeroWaitForJoinFamilyTeam.IHeroStorage.HeroStorageType == HeroStorageType.building)
                {
                    // When the waiting hero was stationed in a building, that building's bonus is
                    // set to the exSpeed received for the target building.
                    GameSystem.Buildings[(BuildingId)HeroWaitForJoinFamilyTeam.IHeroStorage.Id].HeroImpact = buildingImpact;
                }
            }

            HeroWaitForJoinFamilyTeam = null;
        }
    }
    #endregion

    #region Sort By Different Way
    public int SortByLeadership(HeroChoosingIntermediate a, HeroChoosingIntermediate b)
    {
        // Orders by descending leadership, and each selected hero gains GameSystem.Heros.Count.
        // Example with 50 heroes: A selected with 30 and B unselected with 60 give -30+60-50 =
        // -20, so A comes first.
        int AValue = a.Hero.FinalLeadership;
        int BValue = b.Hero.FinalLeadership;

        int ASelectedValue = a.IsSelected == true ? GameSystem.Heros.Count : 0;
        int BSelectedValue = b.IsSelected == true ? GameSystem.Heros.Count : 0;

        return -AValue + BValue - ASelectedValue + BSelectedValue;
    }

    public int SortByWisdom(HeroChoosingIntermediate a, HeroChoosingIntermediate b)
    {
        // Same scheme as SortByLeadership, using wisdom.
        int AValue = a.Hero.FinalWisdom;
        int BValue = b.Hero.FinalWisdom;

        int ASelectedValue = a.IsSelected == true ? GameSystem.Heros.Count : 0;
        int BSelectedValue = b.IsSelected == true ? GameSystem.Heros.Count : 0;

        return -AValue + BValue - ASelectedValue + BSelectedValue;
    }

    /// <summary>
    /// 挑选人的时候，
    /// 1. 首先优先推荐已经被选择的人
    /// 2. 其次活动状态为空闲的人
    /// 3. 优先推荐驻守当前部队的人
    /// 4. 其次推荐领导等级比较高的那些 
    /// </summary>
    public int SortByLeadershipAndHeroState(HeroChoosingIntermediate a, HeroChoosingIntermediate b)
    {
        // 是否是当前正在驻扎的将领
        int hasBeCurrentValueA = a.Hero.skillImpactedSoldierIdList.Contains(IHeroStorage.Id) == true ? 1 * 10000 : 0;
        // Weights: selected 100000, free 20000, and 10000 when IHeroStorage.Id is in
        // skillImpactedSoldierIdList, plus raw leadership. The result is negated so larger totals
        // sort first. Example: A selected with leadership 50 against B free with 300 gives
        // 50-300+100000-20000 = 79750, negated to -79750, so A comes first.
        int hasBeCurrentValueB = b.Hero.skillImpactedSoldierIdList.Contains(IHeroStorage.Id) == true ? 1 * 10000 : 0;

        // 将领的领导力
        int leaderValueA = a.Hero.FinalLeadership;
        int leaderValueB = b.Hero.FinalLeadership;

        // 将领是否已经被选择
        int selectValueA = a.IsSelected == true ? 1 * 100000 : 0;
        int selectValueB = b.IsSelected == true ? 1 * 100000 : 0;

        // 将领的状态是否是空闲的
        int stateValueA = a.Hero.State == HeroState.Free ? 1 * 20000 : 0;
        int stateValueB = b.Hero.State == HeroState.Free ? 1 * 20000 : 0;

        return -(
            leaderValueA - leaderValueB
            + selectValueA - selectValueB
            + stateValueA - stateValueB
            + hasBeCurrentValueA - hasBeCurrentValueB);
    }

    public int SortForFamilyFightTeam(HeroChoosingIntermediate a, HeroChoosingIntermediate b)
    {
        // RefreshHeroList chooses this rule only for familyFightTeam storages, whose usedHeroDcit
        // is read below.
        FamilyFightTeamHeroStorage temp = IHeroStorage as FamilyFightTeamHeroStorage;

        // 是否是当前正在驻扎的将领
        int hasBeCurrentValueA = a.Hero.skillImpactedSoldierIdList.Contains(IHeroStorage.Id) == true ? 1 * 10000 : 0;
        int hasBeCurrentValueB = b.Hero.skillImpactedSoldierIdList.Contains(IHeroStorage.Id) == true ? 1 * 10000 : 0;

        // 将领的领导力
        int leaderValueA = a.Hero.FinalLeadership;
        int leaderValueB = b.Hero.FinalLeadership;

        // 将领是否已经被选择
        int selectValueA = a.IsSelected == true ? 1 * 1000000 : 0;
        int selectValueB = b.IsSelected == true ? 1 * 1000000 : 0;

        // 将领的状态是否是空闲的
        int stateValueA = a.Hero.State == HeroState.Free ? 1 * 20000 : 0;
        int stateValueB = b.Hero.State == HeroState.Free ? 1 * 20000 : 0;

        // 将领是否驻防部队
        int isDefenseValueA = (a.Hero.IHeroStorage != null && a.Hero.IHeroStorage.Id == IHeroStorage.Id && a.Hero.IHeroStorage.HeroStorageType == HeroStorageType.invadeSoldier) == true ? 1 * 100000 : 0;
        // Weights: selected 1000000, stationed in an invasion army with this storage's Id 100000,
        // listed in usedHeroDcit 40000, free 20000, and skill list match 10000, plus leadership.
        // Larger totals sort first, so a used hero ranks above an otherwise equal unused one.
        int isDefenseValueB = (b.Hero.IHeroStorage != null && b.Hero.IHeroStorage.Id == IHeroStorage.Id && b.Hero.IHeroStorage.HeroStorageType == HeroStorageType.invadeSoldier) == true ? 1 * 100000 : 0;

        // 将领是否已经被使用了
        int isUsedValueA = temp.usedHeroDcit.ContainsKey(a.Hero.Id) == true ? 1 * 40000 : 0;
        int isUsedValueB = temp.usedHeroDcit.ContainsKey(b.Hero.Id) == true ? 1 * 40000 : 0;

        return -(
            leaderValueA - leaderValueB
            + selectValueA - selectValueB
            + isDefenseValueA - isDefenseValueB
            + stateValueA - stateValueB
            + hasBeCurrentValueA - hasBeCurrentValueB
            + isUsedValueA - isUsedValueB
            );
    }

    /// <summary>
    /// 挑选人的时候，
    /// 1. 首先优先推荐已经被选择的人
    /// 2. 其次推荐处在当前英雄组里面的人
    /// 3. 其次活动状态为空闲的人
    /// 4. 其次推荐领导等级比较高的那些 
    /// </summary>
    public int SortByLeadershipAndHeroStateForHeroGroup(HeroChoosingIntermediate a, HeroChoosingIntermediate b)
    {
        // 是否是当前正在驻扎的城市的将领
        int hasBeCurrentValueA = a.Hero.skillImpactedSoldierIdList.Contains(IHeroStorage.Id) == true ? 1 * 10000 : 0;
        int hasBeCurrentValueB = b.Hero.skillImpactedSoldierIdList.Contains(IHeroStorage.Id) == true ? 1 * 10000 : 0;

        // 将领的领导力
        int leaderValueA = a.Hero.FinalLeadership;
        int leaderValueB = b.Hero.FinalLeadership;

        // 将领是否已经被选择
        int selectValueA = a.IsSelected == true ? 1 * 200000 : 0;
        int selectValueB = b.IsSelected == true ? 1 * 200000 : 0;

        // 将领是否在当前英雄组里面
        int isInHeroGroupValueA = (a.Hero.IHeroStorage != null && a.Hero.IHeroStorage.Id == IHeroStorage.Id) == true ? 1 * 100000 : 0;
        // Group membership compares only the storage Id, whatever the storage type. Weights:
        // selected 200000, in group 100000, free 20000, and skill list match 10000, plus
        // leadership. Example: B in the group with 200 against free A with 900 gives
        // 900-200+20000-100000 = -79300, negated to 79300, so B comes first.
        int isInHeroGroupValueB = (b.Hero.IHeroStorage != null && b.Hero.IHeroStorage.Id == IHeroStorage.Id) == true ? 1 * 100000 : 0;

        // 将领的状态是否是空闲的
        int stateValueA = a.Hero.State == HeroState.Free ? 1 * 20000 : 0;
        int stateValueB = b.Hero.State == HeroState.Free ? 1 * 20000 : 0;

        return -(
            leaderValueA - leaderValueB
            + selectValueA - selectValueB
            + stateValueA - stateValueB
            + isInHeroGroupValueA - isInHeroGroupValueB
            + hasBeCurrentValueA - hasBeCurrentValueB);
    }

    public int SortByWisdomAndHeroState(HeroChoosingIntermediate a, HeroChoosingIntermediate b)
    {
        // 是否是当前正在驻扎的建筑物的将领
        int hasBeCurrentValueA = a.Hero.skillImpactedBuildingIdList.Contains(IHeroStorage.Id) == true ? 1 * 10000 : 0;
        // Same weighted scheme using wisdom and skillImpactedBuildingIdList: selected 100000, free
        // 20000, and listed building 10000.
        int hasBeCurrentValueB = b.Hero.skillImpactedBuildingIdList.Contains(IHeroStorage.Id) == true ? 1 * 10000 : 0;

        // 将领的智力
        int wisdomValueA = a.Hero.FinalWisdom;
        int wisdomValueB = b.Hero.FinalWisdom;

        // 将领是否已经被选择
        int selectValueA = a.IsSelected == true ? 1 * 100000 : 0;
        int selectValueB = b.IsSelected == true ? 1 * 100000 : 0;

        // 将领的状态是否是空闲的
        int stateValueA = a.Hero.State == HeroState.Free ? 1 * 20000 : 0;
        int stateValueB = b.Hero.State == HeroState.Free ? 1 * 20000 : 0;

        return -(
            wisdomValueA - wisdomValueB
            + selectValueA - selectValueB
            + stateValueA - stateValueB
            + hasBeCurrentValueA - hasBeCurrentValueB);
    }

    
    #endregion

    /// <summary>
    /// Training and altar order: quality, then level, then lower Id first, with 20000000 added at
    /// or above Constant.HERO_START_TRAIN_LEVEL. Example: quality 3, level 10, Id 5 scores
    /// 30000000+1000000-5 = 30999995. If level 10 reaches the train level, it becomes 50999995 and
    /// outranks an untrainable quality 4, level 20 hero at 42000000 minus its Id.
    /// </summary>
    public int SortByQualityAndId(HeroChoosingIntermediate a, HeroChoosingIntermediate b)
    {
        int AValue = 0;
        int BValue = 0;

        int aQualityValue = a.Hero.HeroData.Quality;
        int bQualityValue = b.Hero.HeroData.Quality;

        int ALevelValue = a.Hero.Level;
        int BLevelValue = b.Hero.Level;

        int AHeroId = Convert.ToInt32(a.Hero.Id);
        int BHeroId = Convert.ToInt32(b.Hero.Id);

        AValue = aQualityValue * 10000000 + ALevelValue* 100000 - AHeroId;
        BValue += bQualityValue * 10000000 + BLevelValue * 100000 - BHeroId;

        if (ALevelValue >= Constant.HERO_START_TRAIN_LEVEL)
        {
            AValue += 20000000;
        }
        
        if (BLevelValue >= Constant.HERO_START_TRAIN_LEVEL)
        {
            BValue += 20000000;
        }

        return -(AValue - BValue);
    }

    /// <summary>
    /// Family team order uses the same score without the training bonus, so quality ranks first,
    /// then level, and a lower Id breaks ties.
    /// </summary>
    public int SortByQualityAndLevel(HeroChoosingIntermediate a, HeroChoosingIntermediate b)
    {
        int AValue = 0;
        int BValue = 0;

        int aQualityValue = a.Hero.HeroData.Quality;
        int bQualityValue = b.Hero.HeroData.Quality;

        int ALevelValue = a.Hero.Level;
        int BLevelValue = b.Hero.Level;

        int AHeroId = Convert.ToInt32(a.Hero.Id);
        int BHeroId = Convert.ToInt32(b.Hero.Id);

        AValue = aQualityValue * 10000000 + ALevelValue * 100000 - AHeroId;
        BValue += bQualityValue * 10000000 + BLevelValue * 100000 - BHeroId;

        return -(AValue - BValue);
    }
}
