/*
 * Shows one ArmyInfoItem per unlocked soldier type in a scrolling grid that centers on one item at
 * a time, and lets the player stage changes to soldier counts before sending them to the server.
 * Each soldier keeps a separate item for attack-city mode and for invade mode, stored on its
 * AttackCityPreparedSoldierStorage or InvadeSoldierStorage. The items are created under whatever
 * grid infoGrid points at, and only TroopModeChanged assigns infoGrid, so it must have run before
 * Init or SetPageVisible. RecordAndChangeSoldierPopulationCount applies each change locally at
 * once and keeps the net change per soldier in changedSoldierDict. Confirming the save dialog
 * sends that dictionary to the server, while cancelling, closing the page or a failed reply rolls
 * it back. In invade mode an army sprite loops across the top scene, showing the soldier of the
 * centered item.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using SimpleJson;

public class ArmyInfoUI : BaseUI
{
    public static ArmyInfoUI instance;
    public GameObject topScene;
    public UIGrid grid;
    public UIGrid fromAttackCityGrid;
    public UIPanel gridPanel;
    public UICenterOnChild centerOn;
    public GameObject effect;
    public AutoAddSoldierDialog autoAddSoldierDialog;
    GameObject armyInfoItemPrefab;
    public ArrowIndicatorItem arrowIndicatorItem;
    /// <summary>
    /// Transforms handed in turn to the newly centered item's PlayEffectLiuGuang;
    /// liuGuangEffectIndex cycles through them.
    /// </summary>
    public List<Transform> liuGuangEffectList = new List<Transform>();
    [HideInInspector]
    public Dictionary<SoldierId, int> changedSoldierDict = new Dictionary<SoldierId, int>();
    /// <summary>
    /// Mirrors whether changedSoldierDict was non-empty at its last update;
    /// CheckIsNeedToShowSaveDialog reopens the save dialog from it.
    /// </summary>
    bool isNeedToSave;
    ArmyInfoItem currentCenteredItem;
    int liuGuangEffectIndex = 0;
    UIGrid infoGrid;
    /// <summary>
    /// Local units per second, scaled by real frame time in UpdateArmyPos.
    /// </summary>
    public const float ARMY_MOVE_SPEED = 150;
    GameObject myArmy = null;
    /// <summary>
    /// The army sprite's x runs from -500 to +500 and then wraps back.
    /// </summary>
    public static int ARMY_INIT_POS_X = 500;
    Vector3 myArmyPos = new Vector3();

    /// <summary>
    /// Registers as UISystem's armyInfoUI and hides the page. Both grids' centering callbacks drive
    /// the arrows and the army sprite, so whichever grid is active behaves the same.
    /// </summary>
    void Start()
    {
        UISystem.Instance.armyInfoUI = this;
        pageGameObject.SetActive(false);
        grid.GetComponent<UICenterOnChild>().onCenter += UpdateArrowIndicator;
        grid.GetComponent<UICenterOnChild>().onCenter += ShowNewArmy;
        fromAttackCityGrid.GetComponent<UICenterOnChild>().onCenter += UpdateArrowIndicator;
        fromAttackCityGrid.GetComponent<UICenterOnChild>().onCenter += ShowNewArmy;
        centerOn.onCenter += RenewCurrentCenteredItem;
        GameSystem.Instance.Event_TroopModeChanged += TroopModeChanged;
    }

    /// <summary>
    /// Creates items for every soldier unlocked at or below the current city level, once per mode.
    /// The static AttackCityMode flag is toggled because AddNewArmyInfoItemForLevel reads it to
    /// pick the storage and the Reset value, and it is left false afterwards.
    /// </summary>
    public void Init()
    {
        armyInfoItemPrefab = Resources.Load("Prefab/ArmyInfoItem") as GameObject;

        GameSystem.AttackCityMode = true;
        AddNewArmyInfoItemForLevel(City.CityLevel, true);
        GameSystem.AttackCityMode = false;
        AddNewArmyInfoItemForLevel(City.CityLevel, true);

        // Both grids order their children by soldier id, highest first.
        grid.sorting = UIGrid.Sorting.Custom;
        grid.onCustomSort = SortByIdDesc;
        grid.Reposition();

        fromAttackCityGrid.sorting = UIGrid.Sorting.Custom;
        fromAttackCityGrid.onCustomSort = SortByIdDesc;
        fromAttackCityGrid.Reposition();

        // Later level-ups add only the soldiers that unlock exactly at the new level.
        City.Instance.Event_LevelChanged += AddNewArmyInfoItemForCurrentLevel;

        // The army sprite comes from the battle UI's prefab and is mirrored by a negative x scale.
        // It starts at the left end of its loop.
        myArmy = NGUITools.AddChild(topScene, UISystem.Instance.battleUI.PrefabFootArmyNear);
        myArmyPos.x = -ARMY_INIT_POS_X;
        myArmy.transform.localScale = new Vector3(-1f, 1f, 1f);

        GameSystem.Instance.Event_ResourceSyncFinished += ResumeChangeAfterResourceSynced;
        GameSystem.Instance.Event_ReenterGame_Finished += ClearChangeAfterReenterGameFinished;

        // When the page leaves the UI queue, a changed static AdjustFactor is saved to the profile
        // and becomes the new baseline, so an unchanged value is not written again.
        Event_QuitQueue += delegate(BaseUI page)
        {
            if (ArmyInfoItem.AdjustFactor != ArmyInfoItem.OldAdjustFactor)
            {
                PlayerProfile.SaveArmyAdjustFactor(ArmyInfoItem.AdjustFactor);
                ArmyInfoItem.OldAdjustFactor = ArmyInfoItem.AdjustFactor;
            }
        };
    }

    /// <summary>
    /// On show, lays out the active grid again and calls SetAdjustNumberSuitable on every existing
    /// item of the current mode. On hide in attack-city mode, the attack-city page's send-troops
    /// bar is shown again.
    /// </summary>
    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        base.SetPageVisible(visible, popStackCount, changeVisibleCount);

        if (visible)
        {
            infoGrid.Reposition();

            if (GameSystem.AttackCityMode)
            {
                foreach (var item in GameSystem.Soldiers)
                {
                    if (item.Value.AttackCityPreparedSoldierStorage.ArmyInfoItem != null)
                    {
                        item.Value.AttackCityPreparedSoldierStorage.ArmyInfoItem.SetAdjustNumberSuitable();
                    }
                }
            }
            else
            {
                foreach (var item in GameSystem.Soldiers)
                {
                    if (item.Value.InvadeSoldierStorage.ArmyInfoItem != null)
                    {
                        item.Value.InvadeSoldierStorage.ArmyInfoItem.SetAdjustNumberSuitable();
                    }
                }
            }

            effect.SetActive(false);
        }
        else
        {
            if (GameSystem.AttackCityMode)
            {
                UISystem.Instance.attackCityUI.ShowPageBottomArmyPageSendTroopsBar(true);
            }
        }
    }

    /// <summary>
    /// While the page is visible, the army sprite moves only outside attack-city mode. Grid
    /// scrolling is disabled during the tutorial steps from Index_AddZhuanJia to
    /// Index_EnterChooseHero, inclusive.
    /// </summary>
    void Update()
    {
        if (IsVisible)
        {
            if (!GameSystem.AttackCityMode)
            {
                UpdateArmyPos();
            }

            if (TutorialManager.CurrentIndex >= TutorialManager.Index_AddZhuanJia
                && TutorialManager.CurrentIndex <= TutorialManager.Index_EnterChooseHero)
            {
                gridPanel.GetComponent<UIScrollView>().enabled = false;
            }
        }
    }

    /// <summary>
    /// Scrolls so the soldier's invade-mode item sits at the panel origin. clipOffset and the
    /// panel's local x move by the item's x in opposite directions: an item at x 600 gives
    /// clipOffset.x 600 and panel x -600. The page is then placed at y 67 in attack-city mode or 0
    /// otherwise, shown, and the arrows are updated for that item.
    /// </summary>
    public void EnterMeFromArmyGroupItem(ArmyGroupItem whichItem, int changeVisibleCount = 1)
    {
        Soldier whichSoldier = whichItem.Soldier;
        ArmyInfoItem armyInfoItem = whichSoldier.InvadeSoldierStorage.ArmyInfoItem;
        gridPanel.clipOffset = new Vector2(armyInfoItem.gameObject.transform.localPosition.x, 0);
        gridPanel.transform.localPosition = new Vector3(-armyInfoItem.gameObject.transform.localPosition.x, gridPanel.transform.localPosition.y, gridPanel.transform.localPosition.z);

        if (GameSystem.AttackCityMode)
        {
            Vector3 attackCityPos = pageGameObject.transform.localPosition;
            attackCityPos.y = 67f;
            pageGameObject.transform.localPosition = attackCityPos;
        }
        else
        {
            Vector3 invadeCityPos = pageGameObject.transform.localPosition;
            invadeCityPos.y = 0f;
            pageGameObject.transform.localPosition = invadeCityPos;
        }

        SetPageVisible(true, 0, changeVisibleCount);
        UpdateArrowIndicator(armyInfoItem.gameObject);
    }

    /// <summary>
    /// Same scroll as EnterMeFromArmyGroupItem, but for a given item and without changing the
    /// page's position or visibility.
    /// </summary>
    public void EnterMeAndGoToItem(ArmyInfoItem whichItem)
    {
        ArmyInfoItem armyInfoItem = whichItem;
        gridPanel.clipOffset = new Vector2(armyInfoItem.gameObject.transform.localPosition.x, 0);
        gridPanel.transform.localPosition = new Vector3(-armyInfoItem.gameObject.transform.localPosition.x, gridPanel.transform.localPosition.y, gridPanel.transform.localPosition.z);
        UpdateArrowIndicator(armyInfoItem.gameObject);
    }

    /// <summary>
    /// Walks soldierUnlockTable and picks soldiers whose value equals level, or with
    /// isSoldierBelowLevelIncluded is at most level; level 3 with the flag picks values 1, 2 and 3.
    /// An item is created only when the soldier has none yet for the current mode, so repeated
    /// calls do not duplicate items.
    /// </summary>
    public void AddNewArmyInfoItemForLevel(int level, bool isSoldierBelowLevelIncluded = false)
    {
        int childCount = infoGrid.transform.childCount;
        foreach (var item in GameSystem.soldierUnlockTable)
        {
            bool cond;
            if (isSoldierBelowLevelIncluded)
                cond = (item.Value <= level);
            else
                cond = (item.Value == level);

            if (cond)
            {
                bool condForCreate;
                if (GameSystem.AttackCityMode)
                {
                    condForCreate = (GameSystem.Soldiers[item.Key].AttackCityPreparedSoldierStorage.ArmyInfoItem == null);
                }
                else
                {
                    condForCreate = (GameSystem.Soldiers[item.Key].InvadeSoldierStorage.ArmyInfoItem == null);
                }

                if (condForCreate)
                {
                    Soldier tmpSoldier = GameSystem.Soldiers[item.Key];
                    GameObject obj = NGUITools.AddChild(infoGrid.gameObject, armyInfoItemPrefab);
                    // The item's name is the numeric soldier id.
                    obj.name = Convert.ToInt32(tmpSoldier.Id).ToString();
                    childCount++;

                    ArmyInfoItem newScript = obj.GetComponent<ArmyInfoItem>();
                    // Reset receives 1 in attack-city mode and 0 otherwise. The item is stored on
                    // the matching storage, which is what the null check above reads.
                    if (GameSystem.AttackCityMode)
                    {
                        newScript.Reset(tmpSoldier, 1);
                        tmpSoldier.AttackCityPreparedSoldierStorage.ArmyInfoItem = newScript;
                    }
                    else
                    {
                        newScript.Reset(tmpSoldier, 0);
                        tmpSoldier.InvadeSoldierStorage.ArmyInfoItem = newScript;
                    }
                    // The soldier part of the item opens that soldier's description, and the
                    // civilian part opens the civilian worker's description.
                    EventDelegate.Add(newScript.soldierEventTrigger.onClick, delegate()
                    {
                        UISystem.ShowSoldierDescDialog(tmpSoldier);
                    });
                    EventDelegate.Add(newScript.civilianEventTrigger.onClick, delegate()
                    {
                        UISystem.ShowWorkerDescDialog(GameSystem.Workers[WorkerId.Civilian]);
                    });

                    newScript.UpdateAll();
                    newScript.SetAdjustNumberSuitable();
                }
            }
        }
        infoGrid.Reposition();
    }

    /// <summary>
    /// Level-change handler that adds newly unlocked soldiers in both modes. It leaves
    /// AttackCityMode false afterwards, even if it was true before.
    /// </summary>
    public void AddNewArmyInfoItemForCurrentLevel()
    {
        GameSystem.AttackCityMode = true;
        AddNewArmyInfoItemForLevel(City.CityLevel);
        GameSystem.AttackCityMode = false;
        AddNewArmyInfoItemForLevel(City.CityLevel);
    }

    /// <summary>
    /// true makes fromAttackCityGrid the active infoGrid and false makes grid the active one; only
    /// the chosen grid stays active. All item creation, layout and arrow logic use infoGrid.
    /// </summary>
    public void TroopModeChanged(bool troopMode)
    {
        if (troopMode)
        {
            infoGrid = fromAttackCityGrid;
            fromAttackCityGrid.gameObject.SetActive(true);
            grid.gameObject.SetActive(false);
        }
        else
        {
            infoGrid = grid;
            grid.gameObject.SetActive(true);
            fromAttackCityGrid.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Server reply to a save. On CODE_OK the pending deltas are cleared rather than rolled back,
    /// because they were already applied locally, and the tutorial advances if it is waiting on
    /// this save. Any other code rolls the changes back and asks the network manager to reconnect.
    /// </summary>
    public void SoldierDispatchCallback(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("SoldierDispatchCallback --------------- with code:{0} data:{1}", code, data));
        if (code == NetworkManager.CODE_OK)
        {
            JsonObject equip = data["equip"] as JsonObject;
            JsonArray eidsOfEquip = equip["eids"] as JsonArray;
            JsonArray numsOfEquip = equip["nums"] as JsonArray;
            List<ResourceId> ids = new List<ResourceId>();
            List<int> nums = new List<int>();

            for (int i = 0; i < eidsOfEquip.Count; i++)
            {
                ids.Add((ResourceId)Convert.ToInt32(eidsOfEquip[i]));
                nums.Add(Convert.ToInt32(numsOfEquip[i]));
            }

            JsonArray armysOfData = data["armys"] as JsonArray;
            List<SoldierId> armySoldierIdList = new List<SoldierId>();
            List<int> armySoldierNumList = new List<int>();
            foreach (JsonObject armyOfDataObj in armysOfData)
            {
                //数据格式 {"sid":900,"num":2681}
                armySoldierIdList.Add((SoldierId)Convert.ToInt32(armyOfDataObj["sid"]));
                //数量
                armySoldierNumList.Add(Convert.ToInt32(armyOfDataObj["num"]));
            }

            // Forgets the deltas only; the counts changed by RecordAndChangeSoldierPopulationCount
            // stay as they are.
            ClearChange();

            if (TutorialManager.CurrentIndex == TutorialManager.Index_SaveAddSoldier)
            {
                TutorialManager.NextStep();
            }
        }
        else
        {
            ResumeSoldierPopulationCount();
            NetworkManager.Instance.TryReconnect();
        }
    }

    /// <summary>
    /// Applies a change at once and records it: the soldier gains amount, civilians lose amount,
    /// and each required resource drops by amount times its per-soldier cost. Adding 5 of a soldier
    /// costing 10 of a resource removes 50 of it and 5 civilians. A later -5 brings the entry back
    /// to 0, which deletes it and can close the save dialog.
    /// </summary>
    public void RecordAndChangeSoldierPopulationCount(Soldier whichSoldier, int amount)
    {
        // A zero change must not create an entry, which would otherwise mark the page as needing a
        // save.
        if (amount == 0)
        {
            return;
        }

        if (changedSoldierDict.ContainsKey(whichSoldier.Id))
        {
            changedSoldierDict[whichSoldier.Id] += amount;
        }
        else
        {
            changedSoldierDict.Add(whichSoldier.Id, amount);
        }

        if (changedSoldierDict[whichSoldier.Id] == 0)
        {
            changedSoldierDict.Remove(whichSoldier.Id);
        }

        whichSoldier.PopulationCount += amount;
        GameSystem.Workers[WorkerId.Civilian].PopulationCount -= amount;

        for (int i = 0; i < whichSoldier.requiredResourceId.Count; i++)
        {
            GameSystem.ChangeResourceCount(whichSoldier.requiredResourceId[i], -amount * whichSoldier.requiredResourceAmount[i]);
        }

        UpdateSaveDialogStateForSoldiers();

        GameSystem.Instance.ComputeRealProduceRate();
    }

    /// <summary>
    /// Undoes every pending delta by reversing RecordAndChangeSoldierPopulationCount. A pending +5
    /// removes 5 soldiers, returns 5 civilians and refunds 5 times each resource cost. The
    /// dictionary is then emptied, so a second call changes nothing.
    /// </summary>
    public void ResumeSoldierPopulationCount()
    {
        foreach (var item in changedSoldierDict)
        {
            if (GameSystem.AttackCityMode)
            {
                GameSystem.Soldiers[item.Key].PopulationCount -= item.Value;
            }
            else
            {
                GameSystem.Soldiers[item.Key].PopulationCount -= item.Value;
            }
            GameSystem.Workers[WorkerId.Civilian].PopulationCount += item.Value;

            for (int i = 0; i < GameSystem.Soldiers[item.Key].requiredResourceId.Count; i++)
            {
                GameSystem.ChangeResourceCount(GameSystem.Soldiers[item.Key].requiredResourceId[i], GameSystem.Soldiers[item.Key].requiredResourceAmount[i] * item.Value);
            }
        }
        changedSoldierDict.Clear();

        GameSystem.Instance.ComputeRealProduceRate();
        isNeedToSave = false;
    }

    /// <summary>
    /// After a sync has overwritten some resource counts with server values, charges the
    /// still-unsaved costs again for just those resources, so the local view keeps the pending
    /// changes. changedSoldierDict itself is not modified.
    /// </summary>
    public void ResumeChangeAfterResourceSynced(List<ResourceId> syncedResourceIdList)
    {
        foreach (var item in changedSoldierDict)
        {
            for (int i = 0; i < GameSystem.Soldiers[item.Key].requiredResourceId.Count; i++)
            {
                if (syncedResourceIdList.Contains(GameSystem.Soldiers[item.Key].requiredResourceId[i]))
                {
                    GameSystem.ChangeResourceCount(GameSystem.Soldiers[item.Key].requiredResourceId[i], -GameSystem.Soldiers[item.Key].requiredResourceAmount[i] * item.Value);
                }
            }
        }

        //客户端上并没有立刻减去save提交上去的人口，所以这里须额外减回
        if (syncedResourceIdList.Contains(ResourceId.Civilian))
        {
            foreach (var item in changedSoldierDict)
            {
                GameSystem.ChangeResourceCount(ResourceId.Civilian, -item.Value);
            }
        }
    }

    /// <summary>
    /// Drops the pending deltas without touching any counts.
    /// </summary>
    public void ClearChange()
    {
        changedSoldierDict.Clear();
        isNeedToSave = false;
    }

    /// <summary>
    /// Keeps the save dialog in step with changedSoldierDict: it opens with ComfirmSaveDialog as
    /// its callback while changes are pending and hides once none remain.
    /// </summary>
    public void UpdateSaveDialogStateForSoldiers()
    {
        if (changedSoldierDict.Count != 0)
        {
            if (!UISystem.Instance.saveDialog.IsVisible)
            {
                UISystem.ShowSaveDialog(ComfirmSaveDialog);
            }
            isNeedToSave = true;
        }
        else
        {
            if (UISystem.Instance.saveDialog.IsVisible)
            {
                UISystem.Instance.saveDialog.Show(false);
            }
            isNeedToSave = false;
        }
    }

    /// <summary>
    /// Callback from the save dialog. true sends the pending dictionary, with
    /// SoldierDispatchCallback handling the reply; false rolls back locally.
    /// </summary>
    public void ComfirmSaveDialog(bool save)
    {
        if (save)
        {
            SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_soldier_confirm);
            NetworkManager.SoldierDispatch(changedSoldierDict, SoldierDispatchCallback);
        }
        else
        {
            ResumeSoldierPopulationCount();
        }
    }

    /// <summary>
    /// Unsubscribes itself from attackCityUI's Event_SetPreTroopFinish, so it runs once per
    /// subscription.
    /// </summary>
    public void SetPreTroopFinish()
    {
        ClearChange();
        UISystem.Instance.attackCityUI.Event_SetPreTroopFinish -= SetPreTroopFinish;
    }

    /// <summary>
    /// Closing throws away unsaved changes. The dialog is hidden, the changes are rolled back and
    /// the page is hidden, and then the tutorial advances if it is at Index_QuitArmyInfo.
    /// </summary>
    public void ButtonCloseOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        UISystem.Instance.saveDialog.Show(false);
        ResumeSoldierPopulationCount();
        SetPageVisible(false, 0, 1);

        if (TutorialManager.CurrentIndex == TutorialManager.Index_QuitArmyInfo)
        {
            TutorialManager.NextStep();
        }
    }

    public void ButtonHeroGroupOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        if (GameSystem.AttackCityMode)
        {
            UISystem.Instance.heroGroupUI.EnterMeFromAttackCityPage();
        }
        else
        {
            UISystem.Instance.heroGroupUI.EnterMeFormInvadePage();
        }
    }

    /// <summary>
    /// Hides the left arrow when the centered child is first in infoGrid's order and the right
    /// arrow when it is last. With a single child both arrows are hidden.
    /// </summary>
    void UpdateArrowIndicator(GameObject currentCenteredObj)
    {
        if (currentCenteredObj == null)
        {
            return;
        }

        List<Transform> childs = infoGrid.GetChildList();
        Transform current = currentCenteredObj.transform;

        bool showLeft = true;
        bool showRight = true;

        if (current == childs[0])
        {
            showLeft = false;
        }
        if (current == childs[childs.Count - 1])
        {
            showRight = false;
        }

        arrowIndicatorItem.UpdateArrow(showLeft, showRight);
    }

    /// <summary>
    /// When a different object is centered, stops the effect on the old item and starts one on the
    /// new item. The new item gets the next transform in liuGuangEffectList, cycling 0, 1, 2, 0
    /// with three entries. An object without an ArmyInfoItem becomes a null current item, and an
    /// empty list skips the effect.
    /// </summary>
    void RenewCurrentCenteredItem(GameObject CenteredObj)
    {
        ArmyInfoItem titleItem = CenteredObj.GetComponent<ArmyInfoItem>();
        if (currentCenteredItem != titleItem)
        {
            if (currentCenteredItem != null)
            {
                currentCenteredItem.StopEffectLiuGuang();
            }

            if (titleItem != null && liuGuangEffectList.Count > 0)
            {
                titleItem.PlayEffectLiuGuang(liuGuangEffectList[liuGuangEffectIndex]);

                liuGuangEffectIndex++;
                if (liuGuangEffectIndex >= liuGuangEffectList.Count)
                {
                    liuGuangEffectIndex = 0;
                }
            }

            currentCenteredItem = titleItem;
        }
    }

    /// <summary>
    /// Reopens the save dialog with ComfirmSaveDialog as its callback when unsaved changes are
    /// recorded.
    /// </summary>
    public void CheckIsNeedToShowSaveDialog()
    {
        if (isNeedToSave)
        {
            UISystem.Instance.saveDialog.ToggleShow();
            UISystem.ShowSaveDialog(ComfirmSaveDialog);
            UISystem.Instance.saveDialog.SetPageVisible(true);
        }
    }

    /// <summary>
    /// Negated id difference, so higher ids come first: ids 3 and 7 give -(3-7) = 4, which places 7
    /// before 3.
    /// </summary>
    int SortByIdDesc(Transform a, Transform b)
    {
        return -(Convert.ToInt32(a.GetComponent<ArmyInfoItem>().Soldier.Id) - Convert.ToInt32(b.GetComponent<ArmyInfoItem>().Soldier.Id));
    }

    /// <summary>
    /// After the game is entered again, pending deltas are dropped without a rollback and the save
    /// dialog is hidden.
    /// </summary>
    void ClearChangeAfterReenterGameFinished()
    {
        ClearChange();
        UISystem.Instance.saveDialog.Show(false);
    }

    public void ArmyInfoHelpOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        UISystem.ShowHelpTipDialog(LocalizationTool.GetText("help_tip_armyInfo"), LocalizationTool.GetText("help_title_armyInfo"));
    }

    /// <summary>
    /// Fills the auto-add dialog for one soldier and routes its confirmation to
    /// ConfirmAutoAddSoldier.
    /// </summary>
    public void ShowAutoAddSoldierDialog(SoldierId whichId)
    {
        autoAddSoldierDialog.SetContent(whichId);
        autoAddSoldierDialog.SetConfirmCallback(ConfirmAutoAddSoldier);
    }

    /// <summary>
    /// A request is sent only on confirmation and only when the dialog reports at least one soldier
    /// can be added.
    /// </summary>
    void ConfirmAutoAddSoldier(bool flag)
    {
        if (flag && autoAddSoldierDialog.CanAddSoldierCount > 0)
        {
            NetworkManager.AutoAddSoldier(autoAddSoldierDialog.CurrentSoldier.Id, autoAddSoldierDialog.CanAddSoldierCount, AutoAddSoldierCallback);
        }
    }

    /// <summary>
    /// On success, each resource in resChange is set to the returned count, keyed by resource id.
    /// The soldier's count is set to the returned num for the returned sid. All are absolute
    /// values, not deltas, and changedSoldierDict is left untouched.
    /// </summary>
    void AutoAddSoldierCallback(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("AutoAddSoldierCallback --------------- with code:{0} data:{1}", code, data));
        if (code == NetworkManager.CODE_OK)
        {
            JsonObject resChange = data["resChange"] as JsonObject;
            foreach (var item in resChange)
            {
                GameSystem.SetResourceCount((ResourceId)Convert.ToInt32(item.Key), Convert.ToInt32(item.Value));
            }

            JsonObject soldierData = data["soldier"] as JsonObject;
            SoldierId whichSoldierId = (SoldierId)Convert.ToInt32(soldierData["sid"]);
            int soldierNum = Convert.ToInt32(Convert.ToInt32(soldierData["num"]));
            GameSystem.Soldiers[whichSoldierId].PopulationCount = soldierNum;
        }
    }

    /// <summary>
    /// In invade mode, shows the army sprite and gives it the centered item's soldier; in
    /// attack-city mode, hides it.
    /// </summary>
    public void ShowNewArmy(GameObject currentCenteredObj)
    {
        if (!GameSystem.AttackCityMode)
        {
            myArmy.SetActive(true);
            ArmyInfoItem tmpArmyInfoItem = currentCenteredObj.GetComponent<ArmyInfoItem>();
            myArmy.GetComponent<BattleArmyItem>().Soldier = tmpArmyInfoItem.Soldier;
        }
        else
            myArmy.SetActive(false);
    }

    /// <summary>
    /// Adds 150 units per second of real time, which is 2.5 per frame at 60 fps. Once x passes 500
    /// it jumps back to -500.
    /// </summary>
    public void UpdateArmyPos()
    {
        float moveDis = ARMY_MOVE_SPEED * RealTime.deltaTime;
        myArmyPos.x += moveDis;
        if (myArmyPos.x > ARMY_INIT_POS_X)
            myArmyPos.x = -ARMY_INIT_POS_X;

        myArmy.transform.localPosition = myArmyPos;
    }
}
