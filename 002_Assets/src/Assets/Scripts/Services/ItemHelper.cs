/*
 * Central helper for granting, syncing and displaying items described as parallel "type", "id" and
 * "num" arrays. ReceiveItems applies server deltas and SyncItems applies absolute values to
 * GameSystem and Player state; each returns a RewardDataObject listing the entries it processed.
 * GetIconItem reuses or instantiates an icon under a UI root and refreshes it from a
 * BaseAdaptedItemData, which CreateAdaptedItemData builds per ItemType. Init must run before any
 * icon is created, because it loads the prefabs that CreateIconItem instantiates.
 */
using UnityEngine;
using System.Collections.Generic;
using GOLib.ExtendType;
using SimpleJson;

/// <summary>
/// 该类用于提供 Cost 的info，以及Icon的拾取和设置
/// </summary>
public class ItemHelper
{
    //*************************************************************//
    //IconItem registry
    private static GameObject heroSoulIconPrefab;
    /// <summary>
    /// All five prefab fields are null until Init has run.
    /// </summary>
    private static GameObject commonIconPrefab;
    private static GameObject heroIconPrefab;
    private static GameObject soldierIconPrefab;
    private static GameObject vipExpIconPrefab;

    /// <summary>
    /// Loads each icon prefab once by path from Resources. A path that doesn't resolve leaves its
    /// field null, which only fails later when CreateIconItem tries to instantiate it.
    /// </summary>
    public static void Init()
    {
        heroSoulIconPrefab = Resources.Load("Prefab/IconItemPrefabs/HeroSoulIconItem") as GameObject;
        commonIconPrefab = Resources.Load("Prefab/IconItemPrefabs/CommonIconItem") as GameObject;
        heroIconPrefab = Resources.Load("Prefab/IconItemPrefabs/HeroIconItem") as GameObject;
        soldierIconPrefab = Resources.Load("Prefab/IconItemPrefabs/SoldierIconItem") as GameObject;
        vipExpIconPrefab = Resources.Load("Prefab/IconItemPrefabs/VipExpIconItem") as GameObject;
    }

    /// <summary>
    /// 将pair转换为RewardDataObject
    /// </summary>
    /// <param name="pairDatas"> pair数据 <ItemType,Pair<Id,Count> ></param>
    /// <returns></returns>
    public static RewardDataObject ConvertPairDataToRewardData(List<GOLib.ExtendType.Pair<int, GOLib.ExtendType.Pair<int, int>>> pairDatas)
    {
        // Maps each pair as d1 to item type, d2.d1 to id and d2.d2 to count. For example, (3, (7,
        // 50)) becomes RewardData((ItemType)3, 7, 50). A null input yields an empty list, not a
        // null one, and nothing is granted.
        RewardDataObject rewardDataObject = new RewardDataObject();
        List<RewardData> rewardDataList = new List<RewardData>();
        if (pairDatas != null)
        {
            for (int i = 0; i < pairDatas.Count; i++)
            {
                rewardDataList.Add(new RewardData((ItemType)pairDatas[i].d1, pairDatas[i].d2.d1, pairDatas[i].d2.d2));
            }
        }
        rewardDataObject.rewardList = rewardDataList;
        return rewardDataObject;
    }

    /// <summary>
    /// 将pair数据转换成 JsonData
    /// </summary>
    /// <param name="pairDatas"></param>
    /// <returns></returns>
    public static JsonObject ConvertPairDataToJsonData(List<GOLib.ExtendType.Pair<int, GOLib.ExtendType.Pair<int, int>>> pairDatas)
    {
        // Builds the same parallel-array shape that ReceiveItems reads, so index i of "type", "id"
        // and "num" describes one entry.
        JsonObject jsonObject = new JsonObject();
        JsonArray type = new JsonArray();
        JsonArray id = new JsonArray();
        JsonArray num = new JsonArray();



        if (pairDatas != null)
        {
            for(int i=0;i<pairDatas.Count;i++)
            {
                type.Add(pairDatas[i].d1);
                id.Add(pairDatas[i].d2.d1);
                num.Add(pairDatas[i].d2.d2);
            }
            // Keys are written only for a non-null input. A null input returns an empty object,
            // which ReceiveItems treats as nothing to receive because its Count is 0.
            jsonObject["type"] = type;
            jsonObject["id"] = id;
            jsonObject["num"] = num;
        }

        return jsonObject;
    }

    /// <summary>
    /// 获得物品
    /// </summary>
    /// <param name="rewards"></param>
    /// <param name="needDisplayResourceChange"> 在获得物品的时候，需要飘出资源改变的量</param>
    /// <returns>获得的 RewardDataObject</returns>
    public static RewardDataObject ReceiveItems(JsonObject rewards, bool needDisplayResourceChange = false, bool needShowHeroGained = false)
    {
        // Applies each entry as a delta to game state and returns what was received. It optionally
        // floats per-resource change popups, and optionally shows a dialog listing heroes.
        RewardDataObject rewardDataObject = new RewardDataObject();
        List<RewardData> rewardDataList = new List<RewardData>();

        // An empty or null payload returns a fresh object without assigning rewardList or
        // convertedHeroSoulList.
        if (rewards == null || rewards.Count <= 0)
        {
            return rewardDataObject;
        }
        else
        {
            // The hero list is allocated only when requested; each later use is guarded by the
            // same flag.
            List<RewardData> gainedHeroes = null;
            if (needShowHeroGained)
            {
                gainedHeroes = new List<RewardData>();
            }
            // The loop is bounded by type.Count, so "id" and "num" must be at least as long and in
            // the same order.
            var type = rewards["type"] as JsonArray;
            var id = rewards["id"] as JsonArray;
            var num = rewards["num"] as JsonArray;

            for (int i = 0; i < type.Count; ++i)
            {
                ItemType itemType = (ItemType)System.Convert.ToInt32(type[i]);
                int itemId = System.Convert.ToInt32(id[i]);
                // Convert.ToInt32 accepts whichever boxed numeric type the JSON parser produced
                // for each element.
                int gettingCount = System.Convert.ToInt32(num[i]);

                // Resource and YuanBao share resource storage keyed by ResourceId. The popup shows
                // the received amount, not the new total.
                if (itemType == ItemType.Resource || itemType == ItemType.YuanBao)
                {
                    GameSystem.ChangeResourceCount((ResourceId)itemId, gettingCount);

                    if (needDisplayResourceChange)
                    {
                        UISystem.DisplayResourceChanged(GameSystem.Resources[(ResourceId)itemId], gettingCount);
                    }
                }
                else if (itemType == ItemType.Prop)
                {
                    GameSystem.Props[(PropId)itemId].PropCount += gettingCount;

                    if (needDisplayResourceChange)
                    {
                        UISystem.DisplayResourceChanged(GameSystem.Props[(PropId)itemId].Resource, gettingCount);
                    }
                }
                else if (itemType == ItemType.Hero)
                {
                    // A hero is gained once and gettingCount is ignored for it, so receiving an
                    // owned hero changes nothing.
                    if (GameSystem.Heros[(HeroId)itemId].Gained == false)
                    {
                        GameSystem.Heros[(HeroId)itemId].Gain(1, true);
                    }
                    // The hero is listed for the dialog whether it was newly gained or already
                    // owned.
                    if (needShowHeroGained)
                    {
                        gainedHeroes.Add(new RewardData(itemType, itemId, gettingCount));
                    }
                }
                else if (itemType == ItemType.Soldier)
                {
                    GameSystem.Soldiers[(SoldierId)itemId].PopulationCount += gettingCount;

                    if (needDisplayResourceChange)
                    {
                        UISystem.DisplayResourceChanged(GameSystem.Soldiers[(SoldierId)itemId].Resource, gettingCount);
                    }
                }
                else if (itemType == ItemType.AP)
                {
                    // AP is added to the fractional APFloat rather than to the integer AP.
                    Player.APFloat += gettingCount;
                }
                else if (itemType == ItemType.VIP)
                {
                    // The VIP entry is a target level that can only raise the current one. If Vip
                    // is 3, an entry of 2 leaves 3 and an entry of 5 sets 5.
                    if (gettingCount > Player.Vip)
                    {
                        Player.Vip = gettingCount;
                    }
                }
                else if (itemType == ItemType.VipExp)
                {
                    Player.VipExp += gettingCount;
                }
                else if (itemType == ItemType.HeroSoul)
                {
                    GameSystem.HeroSouls[(HeroId)itemId].Count += gettingCount;
                    if (needDisplayResourceChange)
                    {
                        UISystem.DisplayResourceChanged(GameSystem.HeroSouls[(HeroId)itemId].Resource, gettingCount);
                    }
                }

                // Every entry is recorded with its raw received count, including types that no
                // branch above handled.
                rewardDataList.Add(new RewardData(itemType, itemId, gettingCount));
            }

            rewardDataObject.rewardList = rewardDataList;

            List<ConvertedHeroSoulData> convertedHeroSouldatas = new List<ConvertedHeroSoulData>();

            // The optional "hero2spirit" array holds objects with "id" and "num". Each one adds to
            // that hero's soul count without a change popup.
            if (rewards.ContainsKey("hero2spirit"))
            {
                var hero2spirit = rewards["hero2spirit"] as JsonArray;
                foreach (JsonObject spirit in hero2spirit)
                {
                    ConvertedHeroSoulData tmp = new ConvertedHeroSoulData();
                    tmp.heroId = (HeroId)System.Convert.ToInt32(spirit["id"]);
                    tmp.count = System.Convert.ToInt32(spirit["num"]);
                    convertedHeroSouldatas.Add(tmp);
                    GameSystem.HeroSouls[tmp.heroId].Count += tmp.count;
                }
            }

            // The dialog needs the converted souls collected above, so hero2spirit must be
            // processed before this point.
            if (needShowHeroGained && gainedHeroes != null && gainedHeroes.Count > 0)
            {
                RewardDataObject getNewHeroData = new RewardDataObject();
                getNewHeroData.rewardList = gainedHeroes;
                getNewHeroData.convertedHeroSoulList = convertedHeroSouldatas;
                UISystem.ShowRewardDialog(LocalizationTool.GetText("receive"), LocalizationTool.GetText("confirm"), getNewHeroData);
            }

            rewardDataObject.convertedHeroSoulList = convertedHeroSouldatas;
            return rewardDataObject;
        }
    }

    /// <summary>
    /// 同步 物品
    /// </summary>
    public static RewardDataObject SyncItems(JsonObject syncData, bool needDisplayResourceChange = false)
    {
        // Like ReceiveItems, but "newnum" holds absolute values that overwrite current state
        // instead of adding to it.
        RewardDataObject rewardDataObject = new RewardDataObject();
        List<RewardData> rewardDataList = new List<RewardData>();

        // An empty or null payload returns a fresh object without assigning rewardList.
        if (syncData == null || syncData.Count <= 0)
        {
            return rewardDataObject;
        }
        else
        {
            var type = syncData["type"] as JsonArray;
            var id = syncData["id"] as JsonArray;
            var newnum = syncData["newnum"] as JsonArray;

            for (int i = 0; i < type.Count; ++i)
            {
                ItemType itemType = (ItemType)System.Convert.ToInt32(type[i]);
                int itemId = System.Convert.ToInt32(id[i]);
                int newValue = System.Convert.ToInt32(newnum[i]);

                if (itemType == ItemType.Resource || itemType == ItemType.YuanBao)
                {
                    // The popup delta is taken before the new value is written; doing it after
                    // would always show 0. For example, with 100 held and a newnum of 130, the
                    // popup shows +30.
                    if (needDisplayResourceChange)
                    {
                        int countChanged = newValue - GameSystem.GetResourceCount((ResourceId)itemId);
                        UISystem.DisplayResourceChanged(GameSystem.Resources[(ResourceId)itemId], countChanged);
                    }
					
					GameSystem.SetResourceCount((ResourceId)itemId, newValue);
                }
                else if (itemType == ItemType.Prop)
                {
                    if (needDisplayResourceChange)
                    {
                        int countChanged = newValue - GameSystem.Props[(PropId)itemId].PropCount;
                        UISystem.DisplayResourceChanged(GameSystem.Props[(PropId)itemId].Resource, countChanged);
                    }
					
					GameSystem.Props[(PropId)itemId].PropCount = newValue;
                }
				
                else if (itemType == ItemType.Hero)
                {
                    // Any positive value grants a hero not yet owned. A value of 0 never removes
                    // an owned hero.
                    if ((GameSystem.Heros[(HeroId)itemId].Gained == false) && newValue > 0)
                    {
                        GameSystem.Heros[(HeroId)itemId].Gain(1, true);
                    }
                }
                else if (itemType == ItemType.Soldier)
                {
                    if (needDisplayResourceChange)
                    {
                        int countChanged = newValue - GameSystem.Soldiers[(SoldierId)itemId].PopulationCount;
                        UISystem.DisplayResourceChanged(GameSystem.Soldiers[(SoldierId)itemId].Resource, countChanged);
                    }
					
					GameSystem.Soldiers[(SoldierId)itemId].PopulationCount = newValue;
                }
                else if (itemType == ItemType.AP)
                {
                    // AP is overwritten with the synced value, unlike the additive update in
                    // ReceiveItems.
                    Player.APFloat = newValue;
                }
                else if (itemType == ItemType.VIP)
                {
                    // VIP can only rise here as well. A lower synced level is ignored.
                    if (newValue > Player.Vip)
                    {
                        Player.Vip = newValue;
                    }
                }
                else if (itemType == ItemType.VipExp)
                {
                    Player.VipExp = newValue;
                }
                else if (itemType == ItemType.HeroSoul)
                {
                    if (needDisplayResourceChange)
                    {
                        int countChanged = newValue - GameSystem.HeroSouls[(HeroId)itemId].Count;
                        UISystem.DisplayResourceChanged(GameSystem.HeroSouls[(HeroId)itemId].Resource, countChanged);
                    }
					
					GameSystem.HeroSouls[(HeroId)itemId].Count = newValue;
                }

                // Records the new absolute value, not the change, so callers of SyncItems get
                // totals where ReceiveItems gives deltas.
                rewardDataList.Add(new RewardData(itemType, itemId, newValue));
            }

            rewardDataObject.rewardList = rewardDataList;

            return rewardDataObject;
        }
    }

    /// <summary>
    /// 根据Data中的传入数据设置IconItem
    /// </summary>
    /// <param name="pItem"></param>
    /// <param name="iconRoot"></param>
    public static BaseIconItem GetIconItem(BaseAdaptedItemData pItem, Transform iconRoot, bool recycleOtherIconItemUnderRoot = false)
    {
        // Returns null when either the item or the root is missing, so callers must check the
        // result.
        if (pItem == null || iconRoot == null)
        {
            return null;
        }

        BaseIconItem.IconItemType whichType = BaseIconItem.IconItemType.common;

        // Hero, HeroSoul and Soldier get their own icon kinds. Every other type, including types
        // absent from this switch, uses the common icon.
        switch (pItem.ItemType)
        {
            case ItemType.YuanBao:
                {
                    whichType = BaseIconItem.IconItemType.common;
                }
                break;
            case ItemType.AP:
                {
                    whichType = BaseIconItem.IconItemType.common;
                }
                break;
            case ItemType.Contribution:
                {
                    whichType = BaseIconItem.IconItemType.common;
                }
                break;
            case ItemType.Resource:
                {
                    whichType = BaseIconItem.IconItemType.common;
                }
                break;
            case ItemType.VIP:
                {
                    whichType = BaseIconItem.IconItemType.common;
                }
                break;
            case ItemType.VipExp:
                {
                    whichType = BaseIconItem.IconItemType.common;
                }
                break;
            case ItemType.Prop:
                {
                    whichType = BaseIconItem.IconItemType.common;
                }
                break;
            case ItemType.Hero:
                {
                    whichType = BaseIconItem.IconItemType.hero;
                }
                break;
            case ItemType.HeroSoul:
                {
                    whichType = BaseIconItem.IconItemType.heroSoul;
                }
                break;
            case ItemType.Soldier:
                {
                    whichType = BaseIconItem.IconItemType.soldier;
                }
                break;
        }

        //关闭其他iconItem
        var iconItems = iconRoot.GetComponentsInChildren<BaseIconItem>(true);
        BaseIconItem nowItem = null;

        if (iconItems != null)
        {
            // GetComponentsInChildren(true) also finds inactive children, so an icon hidden by an
            // earlier call can be reused. Icons of another kind are deactivated, so only the
            // chosen kind stays visible under the root. If several icons match, the last one found
            // is used.
            for (int i = 0; i < iconItems.Length; i++)
            {
                if (iconItems[i].UsedIconItemType == whichType)
                {
                    nowItem = iconItems[i];
                }
                else
                {
                    iconItems[i].gameObject.SetActive(false);
                }
            }
        }

        // Instantiates a new icon only when none of the needed kind exists yet. This relies on
        // Init having loaded the prefab.
        if (nowItem == null)
        {
            nowItem = CreateIconItem(whichType, iconRoot);
        }

        // Activates the icon before RefreshIcon, because a reused icon may have been hidden by a
        // previous call.
        nowItem.gameObject.SetActive(true);
        nowItem.RefreshIcon(pItem);

        return nowItem;
    }

    //创建IconItem
    private static BaseIconItem CreateIconItem(BaseIconItem.IconItemType whichType, Transform iconRoot)
    {
        // NGUITools.AddChild instantiates the prefab as a child of iconRoot, and the matching
        // component is then fetched by its concrete type.
        BaseIconItem newIconItem = null;
        GameObject obj = null;
        switch (whichType)
        {
            case BaseIconItem.IconItemType.common:
                {
                    obj = NGUITools.AddChild(iconRoot.gameObject, commonIconPrefab);
                    newIconItem = obj.GetComponent<CommonIconItem>();
                }
                break;
            case BaseIconItem.IconItemType.hero:
                {
                    obj = NGUITools.AddChild(iconRoot.gameObject, heroIconPrefab);
                    newIconItem = obj.GetComponent<HeroIconItem>();
                }
                break;
            case BaseIconItem.IconItemType.heroSoul:
                {
                    obj = NGUITools.AddChild(iconRoot.gameObject, heroSoulIconPrefab);
                    newIconItem = obj.GetComponent<HeroSoulIconItem>();
                }
                break;
            case BaseIconItem.IconItemType.soldier:
                {
                    obj = NGUITools.AddChild(iconRoot.gameObject, soldierIconPrefab);
                    newIconItem = obj.GetComponent<SoldierIconItem>();
                }
                break;
            case BaseIconItem.IconItemType.vipExp:
                {
                    obj = NGUITools.AddChild(iconRoot.gameObject, vipExpIconPrefab);
                    newIconItem = obj.GetComponent<VipExpIconItem>();
                }
                break;
        }
        // Tagging the kind lets later GetIconItem calls on the same root find and reuse this
        // instance instead of creating another.
        newIconItem.UsedIconItemType = whichType;
        return newIconItem;
    }

    /// <summary>
    /// create 
    /// </summary>
    /// <param name="id"></param>
    /// <param name="type"></param>
    /// <returns></returns>
    public static BaseAdaptedItemData CreateAdaptedItemData(int id, ItemType type)
    {
        // Builds the adapter for an ItemType. YuanBao shares the Resource adapter, matching how
        // ReceiveItems stores it. Any other type, including Contribution, gets
        // NullAdaptedItemData, which logs a warning. The adapters' constructors also log when the
        // id isn't found.
        BaseAdaptedItemData aimData = null;

        switch (type)
        {
            case ItemType.AP:
                {
                    aimData = new APAdaptedItemData(id, type);
                }
                break;

            case ItemType.Hero:
                {
                    aimData = new HeroAdaptedItemData(id, type);
                }
                break;

            case ItemType.Prop:
                {
                    aimData = new PropAdaptedItemData(id, type);
                }
                break;

            case ItemType.Resource:
                {
                    aimData = new ResourceAdaptedItemData(id, type);
                }
                break;

            case ItemType.YuanBao:
                {
                    aimData = new ResourceAdaptedItemData(id, type);
                }
                break;

            case ItemType.Soldier:
                {
                    aimData = new SoldierAdaptedItemData(id, type);
                }
                break;

            case ItemType.VIP:
                {
                    aimData = new VipAdaptedItemData(id, type);
                }
                break;

            case ItemType.VipExp:
                {
                    aimData = new VipExpAdaptedItemData(id, type);
                }
                break;

            case ItemType.HeroSoul:
                {
                    aimData = new HeroSoulAdaptedItemData(id, type);
                }
                break;
            default:
                {
                    aimData = new NullAdaptedItemData(id, type);
                }
                break;
        }

        return aimData;
    }
}
