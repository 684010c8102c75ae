/*
 * Fills a grid with family icon or family icon outline choices and opens the page. Static helpers
 * turn icon ids into sprite names, and turn head icon ids into a sprite name, atlas, scale and
 * category. The helpers reach the atlases through a static reference set in Start and Init, so
 * atlas lookups give null until one of these has run. A head icon id holds its category as id /
 * 10000 and its entry as id % 10000, which is looked up in the worker, hero, soldier or NPC table.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SLGSanGuo.DataClass;

/// <summary>
/// 图标选择: 军团图标 / 军团图标边框的选择页; 并负责把头像id、军团图标id翻译成图集与精灵名
/// 头像id = 类别 * 10000 + 编号; 类别 1 平民(人物图集), 2 武将(武将图片), 3 兵种(人物图集), 4 NPC(主图集)
/// </summary>
public class HeadIconChoosingUI : BaseUI
{
    #region 字段
    public const int HEAD_ICON_TYPE_WORKER = 1;
    public const int HEAD_ICON_TYPE_HERO = 2;
    public const int HEAD_ICON_TYPE_SOLDIER = 3;
    public const int HEAD_ICON_TYPE_NPC = 4;

    /// <summary>
    /// Used by the static helpers to reach the atlas sprites; set by both Start and Init.
    /// </summary>
    private static HeadIconChoosingUI instance;

    /// <summary>
    /// 主图集 (NPC头像)
    /// </summary>
    public UISprite atlasMain;
    /// <summary>
    /// 人物图集 (平民, 兵种头像)
    /// </summary>
    public UISprite atlasPerson;

    public UILabel titleLabel;
    public UIGrid iconGrid;
    public FamilyIconItem familyIconItemPrefab;
    public FamilyIconOutlineItem familyIconOutlineItemPrefab;
    /// <summary>
    /// The number of numbered choices built, with ids from 0 up to one less than the count.
    /// </summary>
    public int familyIconCount = 20;
    public int familyIconOutlineCount = 10;

    private List<GameObject> itemList = new List<GameObject>();
    #endregion

    #region 方法
    void Start()
    {
        instance = this;
        UISystem.Instance.headIconChoosingUI = this;
        pageGameObject.SetActive(false);
    }

    public void Init()
    {
        instance = this;
    }

    /// <summary>
    /// 选择军团图标: 图标列表 + 文字图标
    /// </summary>
    public void EnterMeFromFamilyIconChoosing()
    {
        // Items from an earlier opening are destroyed first, since both choosing modes share one
        // grid and one item list.
        ClearItems();
        titleLabel.text = LocalizationTool.GetText("choose_family_icon");
        for (int i = 0; i < familyIconCount; i++)
        {
            AddItem(familyIconItemPrefab.gameObject).GetComponent<FamilyIconItem>().Reset(i);
        }
        // One extra entry after the numbered ones uses the text icon id from
        // InputFamilyIconStringUI.
        AddItem(familyIconItemPrefab.gameObject).GetComponent<FamilyIconItem>().Reset(InputFamilyIconStringUI.FAMILY_ICON_STRING_ID);
        iconGrid.Reposition();
        SetPageVisible(true);
    }

    /// <summary>
    /// 选择军团图标边框
    /// </summary>
    public void EnterMeFromFamilyIconOutlineChoosing()
    {
        ClearItems();
        titleLabel.text = LocalizationTool.GetText("choose_family_icon_outline");
        for (int i = 0; i < familyIconOutlineCount; i++)
        {
            AddItem(familyIconOutlineItemPrefab.gameObject).GetComponent<FamilyIconOutlineItem>().Reset(i);
        }
        iconGrid.Reposition();
        SetPageVisible(true);
    }

    GameObject AddItem(GameObject prefab)
    {
        GameObject go = NGUITools.AddChild(iconGrid.gameObject, prefab);
        // Activated here since the clone copies the prefab's active state.
        go.SetActive(true);
        itemList.Add(go);
        return go;
    }

    void ClearItems()
    {
        foreach (GameObject go in itemList)
        {
            NGUITools.Destroy(go);
        }
        itemList.Clear();
    }

    public void ButtonCloseOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        SetPageVisible(false);
    }
    #endregion

    #region 图标翻译
    public static void TranslateFamilyIconId(int familyIconId, out string spriteName)
    {
        // Example: id 3 gives family_icon_3.
        spriteName = string.Format("family_icon_{0}", familyIconId);
    }

    public static void TranslateFamilyIconOutlineId(int familyIconOutlineId, out string spriteName)
    {
        spriteName = string.Format("family_icon_outline_{0}", familyIconOutlineId);
    }

    /// <summary>
    /// 头像id -> 精灵名, 图集(武将为 null, 用武将图片), 缩放, 类别
    /// </summary>
    public static void TranslateHeadIconId(int headIconId, out string spriteName, out UIAtlas atlas, out float scale, out int type)
    {
        // Example: 20015 splits into type 2 and id 15, so the hero table's image for 15 is used
        // with no atlas; 40003 gives an NPC image in the main atlas.
        type = headIconId / 10000;
        int id = headIconId % 10000;
        spriteName = null;
        atlas = null;
        // Scale is never changed below, so callers always get 1.
        scale = 1f;
        switch (type)
        {
            case HEAD_ICON_TYPE_WORKER:
                WorkerData workerData = DataManager.GetWorkerData(id);
                spriteName = workerData != null ? workerData.Image : null;
                atlas = PersonAtlas;
                break;
            case HEAD_ICON_TYPE_HERO:
                HeroData heroData = DataManager.GetHeroData(id);
                spriteName = heroData != null ? heroData.Image : null;
                break;
            case HEAD_ICON_TYPE_SOLDIER:
                SoldierData soldierData = DataManager.GetSoldierData(id);
                spriteName = soldierData != null ? soldierData.Image : null;
                atlas = PersonAtlas;
                break;
            case HEAD_ICON_TYPE_NPC:
                NPCData npcData = DataManager.GetNPCData(id);
                spriteName = npcData != null ? npcData.Image : null;
                atlas = instance != null && instance.atlasMain != null ? instance.atlasMain.atlas : null;
                break;
        }
        // Reached for an unknown category such as 5, or when the table has no entry or no image.
        // The result is then reported as a worker icon with the civilian image, or with an empty
        // sprite name if that entry is missing too.
        if (spriteName == null)
        {
            // 无效id: 平民头像
            type = HEAD_ICON_TYPE_WORKER;
            WorkerData civilian = DataManager.GetWorkerData((int)WorkerId.Civilian);
            spriteName = civilian != null ? civilian.Image : string.Empty;
            atlas = PersonAtlas;
        }
    }

    static UIAtlas PersonAtlas
    {
        // Null while no instance or atlasPerson is assigned, so worker and soldier icons then come
        // back with no atlas.
        get { return instance != null && instance.atlasPerson != null ? instance.atlasPerson.atlas : null; }
    }

    /// <summary>
    /// NPC(如强盗、NPC属城)以武将为名, 用该武将的头像; 找不到用平民头像
    /// </summary>
    public static int TranslateNPCNameToHeadiconId(string npcName)
    {
        // The first hero whose shown name equals npcName wins; for example, a match on the hero
        // with key 7 returns 20007.
        foreach (KeyValuePair<HeroId, Hero> kv in GameSystem.Heros)
        {
            if (kv.Value.NameText == npcName)
            {
                return HEAD_ICON_TYPE_HERO * 10000 + (int)kv.Key;
            }
        }
        // Uses the same packing that TranslateHeadIconId reads, with category 1, so the result
        // decodes to the civilian worker.
        return HEAD_ICON_TYPE_WORKER * 10000 + (int)WorkerId.Civilian;
    }
    #endregion
}
