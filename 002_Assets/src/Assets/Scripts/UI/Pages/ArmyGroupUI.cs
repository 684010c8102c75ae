/*
 * Shows one card per soldier type and the row of battle slots for the army lineup, and lets the
 * player add or remove types before saving the lineup to the server. Init builds every card and
 * slot once; after that, RefreshArmyItems and RefreshArmyBattlePos only toggle and refill the
 * existing objects. Edits go into GameSystem.NewPkSoldiers and set battlePosChanged. Hiding the
 * page or pressing save calls SaveBattlePos, which sends a snapshot of the normal-mode pending
 * lineup and then either commits it or rolls it back, depending on the reply. In attack-city mode
 * nothing is sent from here.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJson;

/// <summary>
/// 军队总览: 各兵种一览、出战阵位(PK上阵军队)、讨伐盗贼与掠夺入口
/// </summary>
public class ArmyGroupUI : BaseUI
{
    #region 字段
    public UIGrid armyGrid;
    public UIGrid battlePosGrid;
    public UIShake robberButtonShake;
    public UIShake invadeButtonShake;
    public UILabel battlePosCountLabel;
    public GameObject saveBattlePosButton;

    private GameObject armyGroupItemPrefab;
    private GameObject battleArmyItemPrefab;
    private List<ArmyGroupItem> armyItemList = new List<ArmyGroupItem>();
    /// <summary>
    /// The battle slots are created once in Init, one per allowed lineup entry, and are reused by
    /// hiding the unused ones.
    /// </summary>
    private List<BattleArmyItem> battlePosItemList = new List<BattleArmyItem>(Constant.PK_ARMY_MAX_COUNT);
    /// <summary>
    /// Set by ToggleBattlePos and cleared by SaveBattlePos. It decides whether hiding the page
    /// triggers a save and whether the save button is shown.
    /// </summary>
    private bool battlePosChanged = false;
    #endregion

    #region 属性
    public List<ArmyGroupItem> ArmyItemList
    {
        get { return armyItemList; }
    }
    #endregion

    #region 方法
    void Start()
    {
        UISystem.Instance.armyGroupUI = this;
        pageGameObject.SetActive(false);
    }

    /// <summary>
    /// Must run once. A second call would create duplicate cards and slots and add RefreshArmyItems
    /// to the level-changed event again.
    /// </summary>
    public void Init()
    {
        armyGroupItemPrefab = Resources.Load("Prefab/ArmyGroupItem") as GameObject;
        battleArmyItemPrefab = Resources.Load("Prefab/BattleArmyItem") as GameObject;

        List<Soldier> soldiers = new List<Soldier>(GameSystem.Soldiers.Values);
        // Sorting by numeric Id gives the cards a stable order, independent of the dictionary's
        // enumeration order.
        soldiers.Sort((a, b) => ((int)a.Id).CompareTo((int)b.Id));
        foreach (Soldier soldier in soldiers)
        {
            ArmyGroupItem item = NGUITools.AddChild(armyGrid.gameObject, armyGroupItemPrefab).GetComponent<ArmyGroupItem>();
            item.Soldier = soldier;
            // The back-link lets code that holds only the soldier's invade storage reach its card.
            soldier.InvadeSoldierStorage.ArmyGroupItem = item;
            UIEventListener.Get(item.gameObject).onClick = ArmyGroupItemOnClick;
            UIEventListener.Get(item.battlePosButton).onClick = go => ArmyGroupItemBattlePosOnClick(item);
            armyItemList.Add(item);
        }
        for (int i = 0; i < Constant.PK_ARMY_MAX_COUNT; i++)
        {
            battlePosItemList.Add(NGUITools.AddChild(battlePosGrid.gameObject, battleArmyItemPrefab).GetComponent<BattleArmyItem>());
        }

        // The city level can change which soldier types pass EnableShow, so the cards are
        // re-filtered when it changes.
        City.Instance.Event_LevelChanged += RefreshArmyItems;
        RefreshArmyItems();
        RefreshArmyBattlePos();
    }

    /// <summary>
    /// 进入军队界面
    /// </summary>
    /// <param name="visible">是否显示</param>
    /// <param name="attackCityMode">攻城模式(攻城预备军)或普通模式(掠夺/讨伐)</param>
    public void ShowPage(bool visible, bool attackCityMode)
    {
        GameSystem.AttackCityMode = attackCityMode;
        SetPageVisible(visible, 0, 0);
    }

    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        // Showing the page refreshes cards, slots and button shakes. Hiding it saves only when an
        // edit is still pending.
        base.SetPageVisible(visible, popStackCount, changeVisibleCount);
        if (visible)
        {
            RefreshArmyItems();
            RefreshArmyBattlePos();
            CheckButtonShakeNotify();
        }
        else if (battlePosChanged)
        {
            SaveBattlePos();
        }
    }

    private void RefreshArmyItems()
    {
        foreach (ArmyGroupItem item in armyItemList)
        {
            item.gameObject.SetActive(item.Soldier.EnableShow);
        }
        armyGrid.repositionNow = true;
    }

    /// <summary>
    /// 根据上阵数据刷新各军队的阵位
    /// </summary>
    public void RefreshArmyBattlePos()
    {
        // This guards against calls that arrive before Init has created the slots.
        if (battlePosItemList.Count == 0)
        {
            return;
        }
        Dictionary<SoldierId, int> pkSoldiers = GameSystem.NewPkSoldiers;
        List<KeyValuePair<SoldierId, int>> posList = new List<KeyValuePair<SoldierId, int>>(pkSoldiers);
        // Slots are filled in ascending position order. For example, {A:3, B:1} shows B in the
        // first slot and A in the second.
        posList.Sort((a, b) => a.Value.CompareTo(b.Value));

        int maxPos = 0;
        foreach (var pair in posList)
        {
            maxPos = Mathf.Max(maxPos, pair.Value);
        }
        // The highest position in use is resynced so the next addition goes after it. With {A:1,
        // B:3} left after removing position 2, the maximum is 3 and the next added type gets 4.
        // Gaps are harmless because only the order matters.
        GameSystem.ArmyBattlePos = maxPos;

        foreach (Soldier soldier in GameSystem.Soldiers.Values)
        {
            // The storage's IsSelected flag mirrors lineup membership for every soldier type,
            // including types whose card is hidden.
            soldier.InvadeSoldierStorage.IsSelected = pkSoldiers.ContainsKey(soldier.Id);
        }
        for (int i = 0; i < battlePosItemList.Count; i++)
        {
            battlePosItemList[i].Soldier = i < posList.Count ? GameSystem.Soldiers[posList[i].Key] : null;
            battlePosItemList[i].gameObject.SetActive(i < posList.Count);
        }
        battlePosGrid.repositionNow = true;
        battlePosCountLabel.text = string.Format("{0}/{1}", posList.Count, Constant.PK_ARMY_MAX_COUNT);
        // The save button stays visible only while an edit is unsaved.
        saveBattlePosButton.SetActive(battlePosChanged);
    }

    /// <summary>
    /// 有盗贼可讨伐、有兵可出征时按钮抖动提醒
    /// </summary>
    public void CheckButtonShakeNotify()
    {
        if (GameSystem.HasRobberAlive())
            robberButtonShake.StartShake(true);
        else
            robberButtonShake.StopShake();

        // The invade button shakes only when at least one valid lineup army exists and the city
        // level is above zero.
        if (GameSystem.ValidPkSoldierCount() > 0 && City.CityLevel > 0)
            invadeButtonShake.StartShake(true);
        else
            invadeButtonShake.StopShake();
    }

    /// <summary>
    /// 上阵/下阵一支军队
    /// </summary>
    public void ToggleBattlePos(Soldier soldier)
    {
        Dictionary<SoldierId, int> pkSoldiers = GameSystem.NewPkSoldiers;
        // An entry that is present is removed. An absent one is added only when the lineup is
        // below the cap and the type's invade storage is not empty. Any other click returns early
        // without marking the lineup changed.
        if (pkSoldiers.ContainsKey(soldier.Id))
        {
            pkSoldiers.Remove(soldier.Id);
        }
        else if (pkSoldiers.Count < Constant.PK_ARMY_MAX_COUNT && !soldier.InvadeSoldierStorage.IsEmpty)
        {
            // Incrementing before the add gives the new entry a position above every existing one,
            // so it appears in the last slot.
            GameSystem.ArmyBattlePos++;
            pkSoldiers.Add(soldier.Id, GameSystem.ArmyBattlePos);
        }
        else
        {
            return;
        }
        battlePosChanged = true;
        RefreshArmyBattlePos();
    }

    private void SaveBattlePos()
    {
        // The flag is cleared first, so hiding the page while the request is in flight does not
        // send the lineup again. It is cleared even in attack-city mode, where no request is sent.
        battlePosChanged = false;
        if (GameSystem.AttackCityMode)
        {
            return;
        }
        // The request and the success commit both use this copy, so edits made while the request
        // is pending are not committed as if the server had accepted them.
        Dictionary<SoldierId, int> pkSoldiers = new Dictionary<SoldierId, int>(GameSystem.newNormalPkSoldiers);
        NetworkManager.SetPkArmys(pkSoldiers, (data) =>
        {
            int code = Convert.ToInt32(data["code"]);
            Debug.Log(string.Format("SetPkArmysFinish --------------- with code:{0} data:{1}", code, data));
            if (NetworkManager.CODE_OK == code)
            {
                GameSystem.normalPkSoldiers.Clear();
                foreach (var pair in pkSoldiers)
                {
                    GameSystem.normalPkSoldiers.Add(pair.Key, pair.Value);
                }
            }
            else
            {
                // On failure, the pending lineup is restored from the last committed one, which
                // undoes the unsaved edits.
                GameSystem.newNormalPkSoldiers.Clear();
                foreach (var pair in GameSystem.normalPkSoldiers)
                {
                    GameSystem.newNormalPkSoldiers.Add(pair.Key, pair.Value);
                }
            }
            RefreshArmyBattlePos();
        });
    }
    #endregion

    #region 回调函数
    private void ArmyGroupItemOnClick(GameObject go)
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        UISystem.Instance.armyInfoUI.EnterMeFromArmyGroupItem(go.GetComponent<ArmyGroupItem>());
        // Clicking a card advances the tutorial only while it is waiting on this step.
        if (TutorialManager.CurrentIndex == TutorialManager.Index_GotoZhuanJia)
        {
            TutorialManager.NextStep();
        }
    }

    /// <summary>
    /// 军队的上阵按钮: 上阵或下阵
    /// </summary>
    private void ArmyGroupItemBattlePosOnClick(ArmyGroupItem item)
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        ToggleBattlePos(item.Soldier);
    }

    public void ButtonSaveBattlePosOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        SaveBattlePos();
    }

    /// <summary>
    /// 讨伐盗贼
    /// </summary>
    public void ButtonAttackRobberOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        GameSystem.AttackCityMode = false;
        UISystem.Instance.preBattleUI.BattleType = BattleType.AttackRobber;
        UISystem.Instance.preBattleUI.ButtonSearchOnClick();
        if (TutorialManager.CurrentIndex == TutorialManager.Index_EnterAttackRobber)
        {
            TutorialManager.NextStep();
        }
    }

    /// <summary>
    /// 掠夺(寻找可征服的城池)
    /// </summary>
    public void ButtonInvadeOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        if (GameSystem.ValidPkSoldierCount() <= 0)
        {
            UISystem.ShowDialog(LocalizationTool.GetText("no_army_in_battle_pos"));
            return;
        }
        // Normal mode is forced before the search, so the pre-battle flow uses the normal lineup
        // rather than the attack-city one.
        GameSystem.AttackCityMode = false;
        UISystem.Instance.preBattleUI.BattleType = BattleType.Invade;
        UISystem.Instance.preBattleUI.SetPageVisible(true, 0, 0);
        UISystem.Instance.preBattleUI.ButtonSearchOnClick();
    }

    /// <summary>
    /// 势力战: 普通势力战从军队界面进入 (关闭势力战时回到军队界面, FactionBattleUI.PageChapterButtonCloseOnClick)
    /// </summary>
    public void ButtonFactionBattleOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        UISystem.Instance.factionBattleUI.Enter(true);
    }

    public void ButtonCloseOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // In attack-city mode this page was opened from the attack-city screen. Hiding it returns
        // there instead of going to the city.
        if (GameSystem.AttackCityMode)
        {
            // 攻城预备军: 回到攻城界面
            SetPageVisible(false);
            return;
        }
        UISystem.Instance.mainUI.ButtonCityOnClick();
    }
    #endregion
}
