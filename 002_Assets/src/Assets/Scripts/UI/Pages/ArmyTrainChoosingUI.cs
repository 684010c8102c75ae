/*
 * Lists the player's unlocked soldiers so one can be picked, either for the army training page or
 * for a family fight team slot, depending on which entry method opened the page. Eight pooled
 * items are built under recycle, and each added soldier moves one into the table while any are
 * left. UIWrapContent rebinds the visible items to soldiers through InitializeItem as the list
 * scrolls. Soldiers unlocked later arrive through each soldier's Event_Unlock.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class ArmyTrainChoosingUI : BaseUI
{
    public UITable table;
    GameObject armyTrainChoosingItemPrefab;
    public UIScrollView scrollView;
    public UIWrapContent wrapContent;
    public Transform recycle;
    List<Soldier> ownedSoldierList = new List<Soldier>();
    List<ArmyTrainChoosingItem> usedArmyTrainChoosingItemList = new List<ArmyTrainChoosingItem>();
    List<ArmyTrainChoosingItem> recycledArmyTrainChoosingItemList = new List<ArmyTrainChoosingItem>();
    /// <summary>
    /// 0 when opened from army training and 1 when opened from the family fight team config;
    /// SetSoldierForResult dispatches on it.
    /// </summary>
    int mEnterType;
    public int EnterType
    {
        get { return mEnterType; }
    }
    /// <summary>
    /// Holds the reference passed by the family fight team entry, and is replaced on each such
    /// entry.
    /// </summary>
    Dictionary<SoldierId, Soldier> mUsedSoldierDict = new Dictionary<SoldierId, Soldier>();
    public Dictionary<SoldierId, Soldier> UsedSoldierDict
    {
        get { return mUsedSoldierDict; }
    }

    void Start()
    {
        UISystem.Instance.armyTrainChoosingUI = this;
        pageGameObject.SetActive(false);
    }

    /// <summary>
    /// On show, orders ownedSoldierList by id, highest first, resets the scroll position and
    /// rebinds the wrapped items.
    /// </summary>
    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        base.SetPageVisible(visible, popStackCount, changeVisibleCount);

        if (visible)
        {
            ownedSoldierList.Sort(SortByIdDesc);
            wrapContent.SortAlphabetically();

            table.GetComponentInParent<UIScrollView>().ResetPosition();
            wrapContent.SortAlphabetically();
        }
    }

    public void EnterMeFromArmyTrain()
    {
        mEnterType = 0;
        SetPageVisible(true);
    }

    public void EnterMeFromFamilyFightTeamConfig(Dictionary<SoldierId, Soldier> pUsedSoldierDict)
    {
        mEnterType = 1;
        mUsedSoldierDict = pUsedSoldierDict;
        SetPageVisible(true);
    }

    public void Init()
    {
        armyTrainChoosingItemPrefab = Resources.Load("Prefab/ArmyTrainChoosingItem") as GameObject;

        for (int i = 0; i < 8; i++)
        {
            GameObject obj = NGUITools.AddChild(recycle.gameObject, armyTrainChoosingItemPrefab);
            ArmyTrainChoosingItem tmpItem = obj.GetComponent<ArmyTrainChoosingItem>();
            obj.name = i.ToString();

            recycledArmyTrainChoosingItemList.Add(tmpItem);
        }

        foreach (var item in GameSystem.Soldiers)
        {
            item.Value.Event_Unlock += AddLastUnlockedSoldierToTable;
            if (!item.Value.Unlocked)
                continue;
            AddSoldierToTable(item.Value);
        }

        table.sorting = UITable.Sorting.None;
        table.Reposition();

        // Wrap indices run from 0 down to -(count-1), so 5 soldiers give minIndex -4.
        wrapContent.minIndex = -(ownedSoldierList.Count - 1);
        wrapContent.maxIndex = 0;
        wrapContent.onInitializeItem += InitializeItem;
        wrapContent.SortBasedOnScrollMovement();
    }

    /// <summary>
    /// InitializeItem negates realIndex to index ownedSoldierList: 0 maps to [0] and -1 maps to
    /// [1]. An index outside the list leaves the item unchanged.
    /// </summary>
    void InitializeItem(GameObject itemObj, int wrapIndex, int realIndex)
    {
        if ( -realIndex >= 0 && -realIndex < ownedSoldierList.Count)
        {
            ArmyTrainChoosingItem tmpItem = itemObj.GetComponent<ArmyTrainChoosingItem>();
            tmpItem.Soldier = ownedSoldierList[-realIndex];
            scrollView.InvalidateBounds();
        }
    }

    /// <summary>
    /// A soldier already in the list is ignored. A pooled item moves into the table only while the
    /// pool still has items. Beyond eight soldiers only the wrap range grows, and the existing
    /// items are reused for the extra rows.
    /// </summary>
    public void AddSoldierToTable(Soldier whichSoldier)
    {
        if (ownedSoldierList.Contains(whichSoldier))
        {
            return;
        }

        ownedSoldierList.Add(whichSoldier);

        if (recycledArmyTrainChoosingItemList.Count > 0)
        {
            ArmyTrainChoosingItem tmpItem = recycledArmyTrainChoosingItemList[recycledArmyTrainChoosingItemList.Count - 1];
            tmpItem.transform.parent = table.transform;

            recycledArmyTrainChoosingItemList.Remove(tmpItem);
            usedArmyTrainChoosingItemList.Add(tmpItem);
        }
        table.Reposition();
        wrapContent.minIndex = -(ownedSoldierList.Count - 1);
        wrapContent.SortBasedOnScrollMovement();
    }

    public void RemoveSoldierFromTable(Soldier whichSoldier)
    {
        Debug.Log("RemoveSoldierFromTable: This Method Has Not Been Completed Yet");
    }

    public void AddLastUnlockedSoldierToTable(Population whichSoldier)
    {
        AddSoldierToTable(whichSoldier as Soldier);
    }

    /// <summary>
    /// Any enter type other than 0 or 1 does nothing.
    /// </summary>
    public void SetSoldierForResult(Soldier whichSoldier)
    {
        if (mEnterType == 0)
        {
            SetSoldierToArmyTrainingUI(whichSoldier);
        }
        else if (mEnterType == 1)
        {
            SetSoldierToFamilyFightTeamconfig(whichSoldier);
        }
    }

    public void SetSoldierToArmyTrainingUI(Soldier whichSoldier)
    {
        UISystem.Instance.armyTrainingUI.CurrentSoldier = whichSoldier;
        SetPageVisible(false);
    }

    public void SetSoldierToFamilyFightTeamconfig(Soldier whichSoldier)
    {
        UISystem.Instance.familyUI.familyFightTeamContent.familyFightTeamJoinDialog.SwitchSoldier(whichSoldier.Id);
        SetPageVisible(false);
    }

    public void ButtonCloseOnClick()
    {
        SetPageVisible(false);
    }

    /// <summary>
    /// Negated id difference, so higher ids sort first: ids 2 and 9 give 7, which places 9 before
    /// 2.
    /// </summary>
    int SortByIdDesc(Soldier a, Soldier b)
    {
        return -(Convert.ToInt32(a.Id) - Convert.ToInt32(b.Id));
    }
}
