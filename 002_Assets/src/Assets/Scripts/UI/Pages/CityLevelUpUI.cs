/*
 * Builds the page for one city level from DataManager data, either as a preview of the next level
 * or as the celebration after a level-up. ShowCityLevelUpContent clears and refills its three
 * grids on every call, then shows the page. The prefabs are loaded in Start, so Start must run
 * before the first call. In preview mode the level-up button closes the page and hands off to
 * cityUI.cityContent.
 */
using System.Collections.Generic;
using UnityEngine;
using SLGSanGuo.DataClass;

/// <summary>
/// 主城升级: 升级后的庆祝(新城级、解锁的建筑与兵种), 或预览下一级的建筑要求与解锁内容
/// </summary>
public class CityLevelUpUI : BaseUI
{
    #region 字段
    public UILabel titleLabel;
    public UILabel cityLevelLabel;
    public UILabel cityClassLabel;
    public UILabel subCityLimitLabel;
    public UIGrid needBuildingGrid;
    public UIGrid unlockBuildingGrid;
    public UIGrid unlockSoldierGrid;
    public GameObject needBuildingContent;
    public GameObject unlockContent;
    public GameObject levelUpButton;

    private GameObject cityLevelUpBuildingItemPrefab;
    private GameObject simpleBuildingItemPrefab;
    private GameObject simpleSoldierItemPrefab;
    #endregion

    #region 方法
    void Start()
    {
        UISystem.Instance.cityLevelUpUI = this;
        pageGameObject.SetActive(false);

        cityLevelUpBuildingItemPrefab = Resources.Load("Prefab/CityLevelUpBuildingItem") as GameObject;
        simpleBuildingItemPrefab = Resources.Load("Prefab/SimpleBuildingItem") as GameObject;
        simpleSoldierItemPrefab = Resources.Load("Prefab/SimpleSoldierItem") as GameObject;
    }

    /// <summary>
    /// 显示城级内容
    /// </summary>
    /// <param name="cityLevel">要显示的城级</param>
    /// <param name="isPreview">true: 预览升到该级需要的建筑和解锁内容; false: 刚升到该级</param>
    public void ShowCityLevelUpContent(int cityLevel, bool isPreview)
    {
        // A level with no data returns before anything changes; for example, a preview past the
        // top level leaves the page hidden and its old content in place.
        CityLevelData levelData = DataManager.GetCityLevelData(cityLevel);
        if (levelData == null)
        {
            return;
        }
        titleLabel.text = LocalizationTool.GetText(isPreview ? "city_level_up_preview" : "city_level_up_success");
        cityLevelLabel.text = City.GetCityLevelNameText(cityLevel);
        cityClassLabel.text = City.GetCityClassText(levelData.Class);
        subCityLimitLabel.text = levelData.SubcityLimit.ToString();

        // 升级条件: 当前城级数据中的建筑要求
        ClearGrid(needBuildingGrid);
        // The requirements section is shown only for a preview. Requirement entries with a d1 of
        // 0, or with a building id that GameSystem does not know, are skipped.
        needBuildingContent.SetActive(isPreview);
        if (isPreview)
        {
            foreach (var need in City.CityLevelData.NeedBuildingList)
            {
                if (need.d1 != 0 && GameSystem.Buildings.ContainsKey((BuildingId)need.d1))
                {
                    NGUITools.AddChild(needBuildingGrid.gameObject, cityLevelUpBuildingItemPrefab)
                        .GetComponent<CityLevelUpBuildingItem>().Building = GameSystem.Buildings[(BuildingId)need.d1];
                }
            }
            needBuildingGrid.repositionNow = true;
        }
        // The level-up button appears only in a preview, and only when City.CheckUpgrade passes.
        levelUpButton.SetActive(isPreview && City.CheckUpgrade());

        // 解锁的建筑与兵种
        ClearGrid(unlockBuildingGrid);
        // unlockCount counts only the items actually added. If every unlock id is unknown to
        // GameSystem, the count stays 0 and the unlock section is hidden.
        ClearGrid(unlockSoldierGrid);
        int unlockCount = 0;
        if (levelData.UnlockBuildingArray != null)
        {
            foreach (int buildingId in levelData.UnlockBuildingArray)
            {
                if (GameSystem.Buildings.ContainsKey((BuildingId)buildingId))
                {
                    NGUITools.AddChild(unlockBuildingGrid.gameObject, simpleBuildingItemPrefab)
                        .GetComponent<SimpleBuildingItem>().Building = GameSystem.Buildings[(BuildingId)buildingId];
                    unlockCount++;
                }
            }
        }
        if (levelData.UnlockSoldierArray != null)
        {
            foreach (int soldierId in levelData.UnlockSoldierArray)
            {
                if (GameSystem.Soldiers.ContainsKey((SoldierId)soldierId))
                {
                    NGUITools.AddChild(unlockSoldierGrid.gameObject, simpleSoldierItemPrefab)
                        .GetComponent<SimpleSoldierItem>().Soldier = GameSystem.Soldiers[(SoldierId)soldierId];
                    unlockCount++;
                }
            }
        }
        unlockContent.SetActive(unlockCount > 0);
        unlockBuildingGrid.repositionNow = true;
        unlockSoldierGrid.repositionNow = true;

        // The level-up sound plays only for a real level-up, not for a preview.
        if (!isPreview)
        {
            SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_levelup_city);
        }
        SetPageVisible(true, 0, 0);
    }

    private void ClearGrid(UIGrid grid)
    {
        // Destroys every child that GetChildList returns, so each call starts from empty grids.
        List<Transform> children = grid.GetChildList();
        foreach (Transform child in children)
        {
            NGUITools.Destroy(child.gameObject);
        }
    }
    #endregion

    #region 回调函数
    public void ButtonLevelUpOnClick()
    {
        // The page is hidden before the city content's level-up handler runs.
        SetPageVisible(false);
        UISystem.Instance.cityUI.cityContent.ButtonLevelUpOnClick();
    }

    public void ButtonCloseOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        SetPageVisible(false);
    }
    #endregion
}
