/*
 * Runs the battle page: it lays out both sides' army slots, turns a fight reply into BattleManager
 * rounds, plays them back frame by frame and then shows the result. BattleFieldPrepare fills
 * heads, names and slots from preBattleUI's army lists and shows the start button. FightCallback
 * stores the result, rounds, action points and reward, resets BattleManager and sets playing.
 * While playing is set, Update either refreshes the log while a round is fighting or counts down
 * FIGHT_TIME before the next round. BattleFinish runs from Update or from the skip button; it
 * shows win or lose, writes the remaining troop counts back to GameSystem and shows the stored
 * reward.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using SimpleJson;

/// <summary>
/// 战斗界面: 双方军队布阵、逐回合播放战报(BattleManager)、血条、技能特效、跳过与结算
/// </summary>
public class BattleUI : BaseUI
{
    public const float ARMY_INIT_POS_X = 500f;

    #region 字段
    public HeadIconForScaleItem myHeadIcon;
    public HeadIconForScaleItem enemyHeadIcon;
    public UILabel myNameLabel;
    public UILabel enemyNameLabel;
    public UISlider myHpBar;
    public UISlider enemyHpBar;
    public UIGrid myArmyGrid;
    public UIGrid enemyArmyGrid;
    public UILabel battleMessageLabel;
    public UIScrollView battleMessageScrollView;
    public UILabel myEventLabel;
    public UILabel enemyEventLabel;
    public GameObject startFightButton;
    public GameObject skipButton;
    public GameObject resultPanel;
    public GameObject winObject;
    public GameObject loseObject;
    public Transform mySkillVFXPoint;
    public Transform enemySkillVFXPoint;

    /// <summary>
    /// One slot item per position, filled once by CreateArmyItems to PK_ARMY_MAX_COUNT entries;
    /// position p is stored at index p - 1.
    /// </summary>
    [HideInInspector]
    public List<BattleArmyItem> preBattleArmyItems = new List<BattleArmyItem>(Constant.PK_ARMY_MAX_COUNT);
    /// <summary>
    /// Enemy counterpart of preBattleArmyItems, created in the same loop and indexed the same way.
    /// </summary>
    private List<BattleArmyItem> enemyArmyItems = new List<BattleArmyItem>(Constant.PK_ARMY_MAX_COUNT);

    private GameObject prefabFootArmyNear;
    private GameObject battleArmyItemPrefab;
    private BattleType battleType;
    /// <summary>
    /// The last successful fight reply, kept so BattleFinish can read the post-battle "armys"
    /// counts from it.
    /// </summary>
    private JsonObject fightData;
    /// <summary>
    /// The reward was already received when the reply arrived; it is kept only to be shown once at
    /// BattleFinish and is then cleared.
    /// </summary>
    private RewardDataObject fightReward;
    /// <summary>
    /// Set by a successful FightCallback and cleared by BattleFinish or BattleFieldPrepare; it
    /// gates Update playback and the skip button, and while it is set the close button is ignored.
    /// </summary>
    private bool playing = false;
    /// <summary>
    /// Real-time countdown in seconds for the pause between rounds; it is reset to
    /// BattleManager.FIGHT_TIME each time it runs out.
    /// </summary>
    private float roundTimer = 0f;
    #endregion

    #region 属性
    /// <summary>
    /// 近景步兵方阵预设(军队界面也用它显示我方军队)
    /// </summary>
    public GameObject PrefabFootArmyNear
    {
        get
        {
            // Loaded on first access; if the resource is missing, the field stays null and the
            // load is tried again on the next get.
            if (prefabFootArmyNear == null)
            {
                prefabFootArmyNear = Resources.Load("Prefab/FootArmyNear") as GameObject;
            }
            return prefabFootArmyNear;
        }
    }
    #endregion

    #region 方法
    void Start()
    {
        // Registers this page with UISystem and builds the slots early, so later calls find the
        // lists already filled.
        UISystem.Instance.battleUI = this;
        pageGameObject.SetActive(false);
        CreateArmyItems();
    }

    public void Init()
    {
        // Resets BattleManager; CreateArmyItems does nothing here if Start already built the
        // slots.
        BattleManager.Init();
        CreateArmyItems();
    }

    private void CreateArmyItems()
    {
        // Only the own-side list is checked, because both lists are always filled together in the
        // loop below; repeated calls from Start, Init and InitMyArmys are therefore harmless.
        if (preBattleArmyItems.Count > 0)
        {
            return;
        }
        battleArmyItemPrefab = Resources.Load("Prefab/BattleArmyItem") as GameObject;
        for (int i = 0; i < Constant.PK_ARMY_MAX_COUNT; i++)
        {
            preBattleArmyItems.Add(NGUITools.AddChild(myArmyGrid.gameObject, battleArmyItemPrefab).GetComponent<BattleArmyItem>());
            enemyArmyItems.Add(NGUITools.AddChild(enemyArmyGrid.gameObject, battleArmyItemPrefab).GetComponent<BattleArmyItem>());
        }
    }

    /// <summary>
    /// 准备战场: 双方头像、名字、阵容, 等待开战 (回放战报时我方阵容取战报里开战时的军队 myArmyDatas)
    /// </summary>
    public void BattleFieldPrepare(int peerUid, int myHeadIconId, int peerHeadIconId, string myName, string peerName, JsonArray myArmyDatas = null)
    {
        battleType = UISystem.Instance.preBattleUI.BattleType;
        myHeadIcon.HeadIconId = myHeadIconId;
        enemyHeadIcon.HeadIconId = peerHeadIconId;
        myNameLabel.text = myName;
        enemyNameLabel.text = peerName;
        myHpBar.value = 1f;
        enemyHpBar.value = 1f;
        myEventLabel.text = string.Empty;
        enemyEventLabel.text = string.Empty;
        battleMessageLabel.text = string.Empty;
        skipButton.SetActive(false);
        resultPanel.SetActive(false);
        startFightButton.SetActive(true);
        playing = false;

        InitMyArmys(myArmyDatas);
        InitEnemyArmys();
        SetPageVisible(true, 0, 0);
    }

    /// <summary>
    /// 按上阵位置显示我方军队; 战报回放时显示战报里开战时的军队和将领 armyDatas [{sid, num, pos, trainLv, elv, heros}]
    /// </summary>
    public void InitMyArmys(JsonArray armyDatas = null)
    {
        CreateArmyItems();
        foreach (BattleArmyItem item in preBattleArmyItems)
        {
            item.gameObject.SetActive(false);
        }
        // 我方出战军队及其开战时的兵力（战斗管理器据此算血条）
        List<Soldier> myArmys = UISystem.Instance.preBattleUI.CurrentMyArmys, originArmys = UISystem.Instance.preBattleUI.CurrentOriginMyArmys;
        // The lists belong to preBattleUI and are emptied and refilled here. In the replay branch
        // only originArmys is refilled, so myArmys stays empty.
        myArmys.Clear();
        originArmys.Clear();
        if (armyDatas != null)
        {
            originArmys.AddRange(GameSystem.ConstructSolderList(armyDatas, 1));
            // positions[i] pairs with originArmys[i] by index, so both lists built from armyDatas
            // must have the same order and length.
            List<int> positions = GameSystem.ConstructSolderPosList(armyDatas);
            for (int i = 0; i < originArmys.Count; i++)
            {
                // For the own side, ShowArmy puts the live GameSystem soldier into the slot; the
                // next line replaces it with the replay copy so the slot shows the army as it was
                // at battle start.
                ShowArmy(true, originArmys[i].Id, true, positions[i]);
                preBattleArmyItems[positions[i] - 1].Soldier = originArmys[i];
            }
        }
        else
        {
            // normalPkSoldiers maps soldier id to slot position. Each entry puts the live soldier
            // into myArmys and a fresh copy with the same level, ELevel and population into
            // originArmys.
            foreach (var pair in GameSystem.normalPkSoldiers)
            {
                Soldier soldier = GameSystem.Soldiers[pair.Key];
                Soldier origin = new Soldier(pair.Key, true);
                origin.ELevel = soldier.ELevel;
                origin.Level = soldier.Level;
                origin.PopulationCount = soldier.PopulationCount;
                myArmys.Add(soldier);
                originArmys.Add(origin);
                ShowArmy(true, pair.Key, true, pair.Value);
                preBattleArmyItems[pair.Value - 1].Soldier = origin;   // 战斗中显示剩余兵力(战斗管理器扣的是开战时的副本)
            }
        }
        // Slots were switched on and off above, so the grid must lay its children out again.
        myArmyGrid.repositionNow = true;
    }

    private void InitEnemyArmys()
    {
        foreach (BattleArmyItem item in enemyArmyItems)
        {
            item.gameObject.SetActive(false);
        }
        List<Soldier> enemys = UISystem.Instance.preBattleUI.CurrentEnemyArmys;
        List<int> enemyPos = UISystem.Instance.preBattleUI.EnemySoldierPos;
        // With no enemy list, every enemy slot stays hidden.
        if (enemys == null)
        {
            return;
        }
        for (int i = 0; i < enemys.Count; i++)
        {
            // Uses the given position while EnemySoldierPos has an entry for this index, otherwise
            // falls back to sequential slots; with no position list and 3 enemies, the slots are
            // 1, 2 and 3.
            int pos = (enemyPos != null && i < enemyPos.Count) ? enemyPos[i] : i + 1;
            // ShowArmy assigns a Soldier only for the own side, so the enemy soldier is set
            // explicitly on the next line.
            ShowArmy(false, enemys[i].Id, true, pos);
            enemyArmyItems[pos - 1].Soldier = enemys[i];
        }
        enemyArmyGrid.repositionNow = true;
    }

    /// <summary>
    /// 显示(或隐藏)某一方某个阵位上的军队, pos 从1开始
    /// </summary>
    public void ShowArmy(bool mySide, SoldierId soldierId, bool show, int pos)
    {
        List<BattleArmyItem> items = mySide ? preBattleArmyItems : enemyArmyItems;
        // A position outside 1..slot count is ignored without error; for example, 0, or 7 when
        // there are 6 slots.
        if (pos < 1 || pos > items.Count)
        {
            return;
        }
        BattleArmyItem item = items[pos - 1];
        item.gameObject.SetActive(show);
        // Hiding a slot leaves its Soldier as it was. A live soldier is assigned only for the own
        // side and only when the id is known to GameSystem.
        if (show && mySide && GameSystem.Soldiers.ContainsKey(soldierId))
        {
            item.Soldier = GameSystem.Soldiers[soldierId];
        }
    }

    /// <summary>
    /// 战斗请求的回复: {result(1胜), rounds:[回合], ap, reward}
    /// </summary>
    public void FightCallback(JsonObject data, BattleType type)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("FightCallback --------------- with code:{0} data:{1}", code, data));
        // On a failed reply the page just closes; rounds, result and reward are not touched.
        if (NetworkManager.CODE_OK != code)
        {
            SetPageVisible(false);
            return;
        }
        battleType = type;
        // For a pre-attack on a city, the enemy name shown is replaced by the target chosen in
        // preBattleUI.
        if (type == BattleType.PreAttackCity)
        {
            enemyNameLabel.text = UISystem.Instance.preBattleUI.PreAttackCityTarget;
        }
        fightData = data;
        // BattleFinish treats a value of 1 as a win and anything else as a loss.
        BattleManager.battleResult = Convert.ToInt32(data["result"]);
        JsonArray rounds = data["rounds"] as JsonArray;
        // A missing or non-array "rounds" gives an empty round list, not an exception.
        BattleManager.battleRounds = new BattleRound[rounds == null ? 0 : rounds.Count];
        for (int i = 0; i < BattleManager.battleRounds.Length; i++)
        {
            BattleManager.battleRounds[i] = ParseBattleRound(rounds[i] as JsonObject);
        }
        if (data.ContainsKey("ap"))
        {
            Player.APFloat = Convert.ToSingle(data["ap"]);
        }
        // 奖励在服务器回复时已经到账(其间的资源同步已经算上), 战斗结束时只显示
        fightReward = data.ContainsKey("reward") ? ItemHelper.ReceiveItems(data["reward"] as JsonObject) : null;

        // The timer starts at FIGHT_TIME, so Update waits one full pause before its first
        // NextRound call, unless BattleManager already reports a round in progress. playing is set
        // last, after all battle state is in place.
        BattleManager.Reset(true);
        BattleManager.PreSkillMsgShow();
        startFightButton.SetActive(false);
        roundTimer = BattleManager.FIGHT_TIME;
        playing = true;
    }

    /// <summary>
    /// 回合: {asid, dsid, aemt, demt, fights:[{type, atk, def, aloss, anew, dloss, dnew}]}
    /// </summary>
    private BattleRound ParseBattleRound(JsonObject roundData)
    {
        BattleRound round = new BattleRound();
        round.ASID = (SoldierId)Convert.ToInt32(roundData["asid"]);
        round.DSID = (SoldierId)Convert.ToInt32(roundData["dsid"]);
        round.AEMT = (SoldierId)Convert.ToInt32(roundData["aemt"]);
        round.DEMT = (SoldierId)Convert.ToInt32(roundData["demt"]);
        JsonArray fights = roundData["fights"] as JsonArray;
        if (fights != null)
        {
            foreach (JsonObject fight in fights)
            {
                // This local shadows the fightData field; parsing never changes the stored reply.
                FightData fightData = new FightData();
                fightData.dataType = FightDataType.Fight;
                fightData.fightType = (FightType)Convert.ToInt32(fight["type"]);
                fightData.attackId = Convert.ToInt32(fight["atk"]);
                fightData.defenceId = Convert.ToInt32(fight["def"]);
                fightData.aLossNum = Convert.ToInt32(fight["aloss"]);
                fightData.aNewNum = Convert.ToInt32(fight["anew"]);
                fightData.dLossNum = Convert.ToInt32(fight["dloss"]);
                fightData.dNewNum = Convert.ToInt32(fight["dnew"]);
                round.fightDataList.Add(fightData);
            }
        }
        return round;
    }

    void Update()
    {
        if (!playing)
        {
            return;
        }
        // 回合进行中每帧推进(每隔FIGHT_INTERVAL一条日志), 回合之间停FIGHT_TIME
        if (BattleManager.roundIndex >= 0 && BattleManager.roundIndex < BattleManager.roundTotalCount && BattleManager.Fighting())
        {
            // While a round is fighting, only the log is refreshed and the timer is not
            // decremented, so the pause between rounds starts after the round ends.
            RefreshBattleMessage();
            return;
        }
        // NGUI's RealTime.deltaTime is measured in real time, so the pacing ignores
        // Time.timeScale.
        roundTimer -= RealTime.deltaTime;
        if (roundTimer > 0f)
        {
            return;
        }
        // The timer is reset before either branch. After the last round there is one more full
        // FIGHT_TIME pause before the result panel appears.
        roundTimer = BattleManager.FIGHT_TIME;
        if (BattleManager.BattleOver())
        {
            BattleFinish();
        }
        else
        {
            // Advances the round index, then starts that round's playback; the next frames take
            // the Fighting branch above.
            BattleManager.NextRound();
            BattleManager.CurrentRoundStartFight();
        }
    }

    private void BattleFinish()
    {
        // Clearing playing stops Update playback and lets the close button work again; the final
        // log text is drawn before the result panel appears.
        playing = false;
        skipButton.SetActive(false);
        RefreshBattleMessage();
        bool win = BattleManager.battleResult == 1;
        resultPanel.SetActive(true);
        winObject.SetActive(win);
        loseObject.SetActive(!win);
        SoundSystem.Instance.PlayUISFX(win ? sfxClipName.sfx_score_rise : sfxClipName.sfx_gain_nothing);

        if (battleType == BattleType.AttackRobber)
        {
            // A robber fight marks preBattleUI's robber data as stale.
            UISystem.Instance.preBattleUI.RobberDataDirty = true;
        }
        // 战后我方各军队剩余的兵力
        if (fightData != null && fightData.ContainsKey("armys"))
        {
            foreach (JsonObject army in fightData["armys"] as JsonArray)
            {
                // Each reply entry sets a soldier's population to the count left after battle; the
                // sid must already be a key of GameSystem.Soldiers. The production rate is
                // recomputed once, after all entries are written.
                GameSystem.Soldiers[(SoldierId)Convert.ToInt32(army["sid"])].PopulationCount = Convert.ToInt32(army["num"]);
            }
            GameSystem.Instance.ComputeRealProduceRate();
        }
        if (fightReward != null)
        {
            UISystem.ShowRewardDialog(LocalizationTool.GetText("receive"), LocalizationTool.GetText("confirm"), fightReward);
            // Cleared after showing, so the same reward dialog cannot appear again for this reply.
            fightReward = null;
        }
    }

    public void RefreshBattleMessage()
    {
        // Copies the whole accumulated log text each call, then lets the scroll view update its
        // position for the new content.
        battleMessageLabel.text = BattleManager.strBuilder.ToString();
        battleMessageScrollView.UpdatePosition();
    }

    /// <summary>
    /// The value is clamped into 0..1, so 1.2 shows a full bar and -0.1 shows an empty one.
    /// </summary>
    public void RefreshHpBar(bool mySide, float percentage)
    {
        (mySide ? myHpBar : enemyHpBar).value = Mathf.Clamp01(percentage);
    }

    /// <summary>
    /// 显示某一方各军队在当前时间点发生的事件(苦战、顽抗、击退…)
    /// </summary>
    public void ShowBattleEvent(bool mySide, Dictionary<SoldierId, List<int>> events)
    {
        // Soldier ids are ignored; each event id becomes one localized line. For example, id 3
        // reads key "battle_event_3". An empty dictionary clears the side's label.
        StringBuilder sb = new StringBuilder();
        foreach (var pair in events)
        {
            foreach (int eventId in pair.Value)
            {
                sb.AppendLine(LocalizationTool.GetText("battle_event_" + eventId));
            }
        }
        (mySide ? myEventLabel : enemyEventLabel).text = sb.ToString();
    }

    public void ShowSkillVFX(SkillVFX vfx, bool show, bool onMySide)
    {
        // With show false nothing happens; an effect that is already playing is not stopped here.
        if (show)
        {
            Transform point = onMySide ? mySkillVFXPoint : enemySkillVFXPoint;
            VFXManager.GetInstance().PlayVFX(vfx, point.position);
        }
    }

    public void ShowSkipButton()
    {
        // BattleFieldPrepare and BattleFinish hide this button; this is the only place that shows
        // it.
        skipButton.SetActive(true);
    }
    #endregion

    #region 回调函数
    public void ButtonStartFightOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // The button is hidden before the request is sent, so a second click cannot send the fight
        // again.
        startFightButton.SetActive(false);
        UISystem.Instance.preBattleUI.CallFight(null);
    }

    public void ButtonSkipOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // Skipping only works during playback; the log is brought to its final state before
        // BattleFinish shows the result.
        if (playing)
        {
            BattleManager.SkipBattle();
            RefreshBattleMessage();
            BattleFinish();
        }
    }

    public void ButtonCloseOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // Closing is blocked while a battle plays, so the page can only close before the fight
        // starts or after it finishes.
        if (playing)
        {
            return;
        }
        SetPageVisible(false);
        if (battleType == BattleType.PK && UISystem.Instance.tournamentUI.IsVisible)
        {
            // 竞技场的战斗: 回到竞技场
            UISystem.Instance.tournamentUI.SetPageVisible(true);
        }
        else if (battleType == BattleType.Invade && UISystem.Instance.mailUI.IsVisible)
        {
            // 邮件里战报的回放: 回到邮件
            UISystem.Instance.mailUI.SetPageVisible(true);
        }
        else if (battleType == BattleType.PreAttackCity && UISystem.Instance.attackCityUI.IsVisible)
        {
            // 攻城预战: 回到攻城界面(战后 PreAttackCityDetailContent 切到了预备军页, 这里回到概况与城门)
            UISystem.Instance.attackCityUI.ShowPage(UISystem.Instance.attackCityUI.ChosenCityNo);
        }
        else if (UISystem.PopPageStopAt(UISystem.Instance.mainUI))
        {
            // In every other case, if popping back to the main page succeeds, the main page's city
            // button is triggered.
            UISystem.Instance.mainUI.ButtonCityOnClick();
        }
        // The tutorial advances whichever page the player was returned to.
        if (battleType == BattleType.Tutorial)
        {
            TutorialManager.NextStep();
        }
    }
    #endregion
}
