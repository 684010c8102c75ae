/*
 * Shows the city detail page: header labels read from City and Player, and a table of five groups
 * that is rebuilt each time the page becomes visible. Init must run before the first show, because
 * it loads the item prefab and subscribes the header refresh to level and sub-city count changes.
 * RefreshDetailList destroys the previous group items, then AddGroup creates one header item per
 * group with one child item per data object under it.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 城池详情: 城名城级、所属州郡, 建筑/人口/军队/武将/属城一览(CityDetailItem)
/// </summary>
public class CityDetailUI : BaseUI
{
    #region 字段
    public UILabel cityNameLabel;
    public UILabel cityLevelLabel;
    public UILabel stateLabel;
    public UILabel upperLabel;
    public UILabel subCityCountLabel;
    public UITable detailTable;
    public UIScrollView detailScrollView;

    private GameObject cityDetailItemPrefab;
    /// <summary>
    /// Holds only the group header items; the data items are children of those headers and are
    /// destroyed along with them.
    /// </summary>
    private List<CityDetailItem> groupItemList = new List<CityDetailItem>(5);
    #endregion

    #region 方法
    void Start()
    {
        UISystem.Instance.cityDetailUI = this;
        pageGameObject.SetActive(false);
    }

    public void Init()
    {
        cityDetailItemPrefab = Resources.Load("Prefab/CityDetailItem") as GameObject;
        // These events refresh only the header labels; the group list is rebuilt only in
        // SetPageVisible.
        City.Instance.Event_LevelChanged += RefreshCityInfo;
        City.Instance.Event_SubCityCountChanged += RefreshCityInfo;
    }

    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        // The base visibility change runs first; the content is refreshed only when showing, not
        // when hiding.
        base.SetPageVisible(visible, popStackCount, changeVisibleCount);
        if (visible)
        {
            RefreshCityInfo();
            RefreshDetailList();
        }
    }

    private void RefreshCityInfo()
    {
        cityNameLabel.text = City.CityNameText;
        cityLevelLabel.text = string.Format("{0} {1}", City.GetCityLevelNameText(City.CityLevel), City.CityClassText);
        stateLabel.text = string.Format("{0} {1}", Player.BelongStateText, Player.BelongAreaText);
        // The upper city's name is shown only when UpperId is positive, otherwise the localized
        // "none".
        upperLabel.text = Player.UpperId > 0 ? Player.UpperCityNameText : LocalizationTool.GetText("none");
        // Reads as count over limit, for example "3/5".
        subCityCountLabel.text = string.Format("{0}/{1}", City.SubCityCount, City.SubCityLimit);
    }

    /// <summary>
    /// 各分组: 每组一个标题项, 其下挂该组的数据项
    /// </summary>
    private void RefreshDetailList()
    {
        foreach (CityDetailItem item in groupItemList)
        {
            item.DataObject = null;
            NGUITools.Destroy(item.gameObject);
        }
        groupItemList.Clear();

        // Each group is filtered: buildings with a level above 0, workers with population,
        // soldiers flagged EnableShow, heroes already gained, and every sub city.
        List<object> buildings = new List<object>();
        foreach (Building building in GameSystem.Buildings.Values)
            if (building.Level > 0) buildings.Add(building);
        List<object> workers = new List<object>();
        foreach (Worker worker in GameSystem.Workers.Values)
            if (worker.PopulationCount > 0) workers.Add(worker);
        List<object> soldiers = new List<object>();
        foreach (Soldier soldier in GameSystem.Soldiers.Values)
            if (soldier.EnableShow) soldiers.Add(soldier);
        List<object> heros = new List<object>();
        foreach (Hero hero in GameSystem.Heros.Values)
            if (hero.Gained) heros.Add(hero);
        List<object> subCitys = new List<object>();
        foreach (SubCity subCity in City.SubCitys)
            subCitys.Add(subCity);

        // Groups are created in this order, one header per call, even when a list is empty.
        AddGroup("city_detail_building", buildings);
        AddGroup("city_detail_population", workers);
        AddGroup("city_detail_army", soldiers);
        AddGroup("city_detail_hero", heros);
        AddGroup("city_detail_sub_city", subCitys);
        detailTable.repositionNow = true;
        // The table relayouts on its next update, and the scroll view returns to its start.
        detailScrollView.ResetPosition();
    }

    private void AddGroup(string titleKey, List<object> dataList)
    {
        CityDetailItem groupItem = NGUITools.AddChild(detailTable.gameObject, cityDetailItemPrefab).GetComponent<CityDetailItem>();
        groupItem.NameText = LocalizationTool.GetText(titleKey);
        int number = 0;
        // Population objects other than heroes add their head count; anything else adds 1. Two
        // worker types with 30 and 20 people give 50, and three heroes give 3.
        foreach (object data in dataList) number += data is Population && !(data is Hero) ? ((Population)data).PopulationCount : 1;   // 人口与军队: 人数; 武将: 个数
        groupItem.NumberText = number.ToString();
        groupItemList.Add(groupItem);
        // If the prefab has a sub-item table, the data items go under it; otherwise they go
        // directly under the group item.
        GameObject parent = groupItem.subItemTable != null ? groupItem.subItemTable.gameObject : groupItem.gameObject;
        foreach (object data in dataList)
        {
            NGUITools.AddChild(parent, cityDetailItemPrefab).GetComponent<CityDetailItem>().DataObject = data;
        }
        groupItem.RepositionChild();
    }
    #endregion

    #region 回调函数
    public void ButtonWorldMapOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        UISystem.Instance.worldMapUI.EnterFromStateMap(true);
    }

    public void ButtonCloseOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        SetPageVisible(false);
    }
    #endregion
}
