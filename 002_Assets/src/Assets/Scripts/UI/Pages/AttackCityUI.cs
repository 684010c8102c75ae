/*
 * Runs the city siege screen. It covers the city summary and gate garrison counts, war
 * declaration, sending troops to a gate, recalling troops, viewing the troops at a gate, and the
 * prepared siege army. Phase-dependent controls come from attackCityState through RefreshState,
 * which waits until Init has run. Update rechecks once per second to refresh the countdown and
 * advance the battle log by round. Data comes from server callbacks: summary fields are read from
 * CitySummary.Instance, and only while its cityId matches chosenCityNo. The prepared army is
 * loaded into GameSystem's committed and pending attack-city dictionaries, and a successful
 * setPreTroop reply commits pending into committed.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using SimpleJson;

/// <summary>
/// 攻城: 城池概况(占领家族、宣战家族、城门驻军、战况日志), 宣战、出兵、回城, 攻城预备军; 攻城阶段与时间;
/// 城门的部队: 行军令加速自己行军中的部队, 与对方已到达的部队战前交战
/// </summary>
public class AttackCityUI : BaseUI
{
    // 交战阶段每回合的时长(秒), 用于按时间推进战况日志
    public const float AC_ROUND_INTERVAL = 60f;

    #region 字段
    /// <summary>
    /// Raised after a successful setPreTroop reply, once the committed prepared army has been
    /// replaced by the pending one.
    /// </summary>
    public Action Event_SetPreTroopFinish;

    public GameObject summaryPage;
    public GameObject armysPage;
    public GameObject sendTroopsBar;
    public UILabel cityNameLabel;
    public UILabel ownerFamilyLabel;
    public UILabel stateLabel;
    public UILabel leftTimeLabel;
    public UILabel declareFamilyLabel;
    public UILabel eastGateLabel;
    public UILabel southGateLabel;
    public UILabel westGateLabel;
    public UILabel northGateLabel;
    public UILabel cityLogsLabel;
    public UIScrollView cityLogsScrollView;
    public UILabel armyFightForceLabel;
    public GameObject buttonDeclareWar;
    public GameObject buttonSendTroops;
    public GameObject buttonRecallArmy;
    public GameObject gatePage;
    public UIGrid gateArmyGrid;
    public SpeedUpDialog speedUpDialog;
    public PreAttackCityDetailContent preAttackCityDetailContent;

    /// <summary>
    /// Drives which buttons, countdown and log round are shown. Free shows no state text.
    /// </summary>
    private AttackCityState attackCityState = AttackCityState.Free;
    /// <summary>
    /// The countdown deadlines are kept as DateTime values set from millisecond timestamps. Round
    /// computation instead uses the AcStartTime seconds property.
    /// </summary>
    private DateTime sendArmyEndDateTime;
    private DateTime acStartDateTime;
    /// <summary>
    /// The value 0 means no city is selected. Declare, send and recall are then hidden, and summary
    /// labels stay empty.
    /// </summary>
    private int chosenCityNo = 0;
    private bool showPKLog = false;
    private bool isInited = false;
    private bool needGetArmyInfo = false;
    /// <summary>
    /// The last round whose logs were shown, with -1 meaning none yet. ShowPage resets it so the
    /// first Update after opening loads the current round's logs.
    /// </summary>
    private int shownAcIndex = -1;
    /// <summary>
    /// Counts down in unscaled real time, so the once-per-second refresh still runs when the game's
    /// time scale is changed.
    /// </summary>
    private float timer = 0f;
    /// <summary>
    /// Remembered so the gate list can be refetched after a march-order speed-up.
    /// </summary>
    private GateId shownGate = GateId.East;
    private GameObject armyItemPrefab;
    private List<AttackCityArmyItem> gateArmyItems = new List<AttackCityArmyItem>();
    #endregion

    #region 属性
    public AttackCityState AttackCityState
    {
        get { return attackCityState; }
        set
        {
            attackCityState = value;
            // Before Init the labels may not be ready, so the state is only stored until Init
            // calls RefreshState itself.
            if (isInited)
            {
                RefreshState();
            }
        }
    }

    /// <summary>出兵截止时间(秒)</summary>
    public double SendArmyTimeEnd { get; set; }

    /// <summary>攻城开始时间(秒)</summary>
    public double AcStartTime { get; set; }

    public int ChosenCityNo
    {
        get { return chosenCityNo; }
    }

    /// <summary>
    /// 正在回放攻城战斗(BattleManager 用攻城预备军计算战力)
    /// </summary>
    public bool ShowPKLog
    {
        get { return showPKLog; }
        set { showPKLog = value; }
    }

    public bool IsInited
    {
        get { return isInited; }
    }

    public bool NeedGetArmyInfo
    {
        get { return needGetArmyInfo; }
        set { needGetArmyInfo = value; }
    }

    /// <summary>
    /// The player defends when their family owns the chosen city. This choice is passed to every
    /// siege request and flips the declare and send conditions.
    /// </summary>
    private bool IsDefenceSide
    {
        get { return Player.Family != null && Player.Family.OwnCityList.Contains(chosenCityNo); }
    }
    #endregion

    #region 方法
    void Start()
    {
        UISystem.Instance.attackCityUI = this;
        pageGameObject.SetActive(false);
        preAttackCityDetailContent.Init();
        preAttackCityDetailContent.gameObject.SetActive(false);
    }

    public void Init()
    {
        isInited = true;
        RefreshState();
        // A request for the army info can be flagged before Init. It is carried out here once the
        // page is set up.
        if (needGetArmyInfo)
        {
            GetAtkCityArmysInfo();
        }
    }

    void Update()
    {
        if (!IsVisible)
        {
            return;
        }
        timer -= RealTime.deltaTime;
        if (timer > 0f)
        {
            return;
        }
        timer = 1f;
        RefreshLeftTime();
        int acIndex = ComputeAcIndex();
        // Logs advance only while at war, only when the round index has changed, and only if the
        // loaded summary belongs to this city. Each round's logs are therefore requested at most
        // once per opening.
        if (attackCityState == AttackCityState.InWar && acIndex != shownAcIndex && CitySummary.Instance.cityId == chosenCityNo)
        {
            shownAcIndex = acIndex;
            CitySummary.Instance.RefreshLogs(acIndex);
        }
    }

    public void SetSendArmyEndTimeDateTime(long timeMs)
    {
        // The timestamp is added to the local-time epoch. ServerNow is built the same way, so the
        // local offset cancels out when the two are subtracted.
        sendArmyEndDateTime = new DateTime(1970, 1, 1, 0, 0, 0).ToLocalTime().AddMilliseconds(timeMs);
    }

    public void SetACStartTimeDateTime(long timeMs)
    {
        acStartDateTime = new DateTime(1970, 1, 1, 0, 0, 0).ToLocalTime().AddMilliseconds(timeMs);
    }

    private DateTime ServerNow
    {
        get { return new DateTime(1970, 1, 1, 0, 0, 0).ToLocalTime().AddMilliseconds(GameSystem.GetCurrentServerTimeLong()); }
    }

    /// <summary>
    /// 距出兵截止的剩余时间
    /// </summary>
    public TimeSpan GetLeftSendArmyTime()
    {
        return sendArmyEndDateTime - ServerNow;
    }

    /// <summary>
    /// 距攻城开始的剩余时间
    /// </summary>
    public TimeSpan GetLeftPreWarTime()
    {
        return acStartDateTime - ServerNow;
    }

    /// <summary>
    /// 交战阶段当前进行到的回合, 未开战为 -1
    /// </summary>
    public int ComputeAcIndex()
    {
        if (attackCityState != AttackCityState.InWar)
        {
            // After the war every round is over, so int.MaxValue is returned to mean all logs. Any
            // other non-war state returns -1.
            return attackCityState == AttackCityState.Result ? int.MaxValue : -1;
        }
        double elapsed = GameSystem.GetCurrentServerTime() - AcStartTime;
        // For example, 150 seconds after the start gives round 2 with 60-second rounds. A server
        // clock still before the start gives -1.
        return elapsed < 0 ? -1 : (int)(elapsed / AC_ROUND_INTERVAL);
    }

    public string GetACStateStr()
    {
        if (attackCityState == AttackCityState.Free)
        {
            return string.Empty;
        }
        // The localization key is built from the enum's integer value, so reordering
        // AttackCityState values would change which text appears.
        return LocalizationTool.GetText("ac_state_" + (int)attackCityState);
    }

    /// <summary>
    /// 打开某座城的攻城界面; cityNo 为 0 时只显示攻城阶段
    /// </summary>
    public void ShowPage(int cityNo)
    {
        chosenCityNo = cityNo;
        shownAcIndex = -1;
        GameSystem.AttackCityMode = true;
        SetPageVisible(true, 0, 0);
        summaryPage.SetActive(true);
        armysPage.SetActive(false);
        gatePage.SetActive(false);
        // Owner and log labels are filled only from a summary already loaded for this city.
        // Otherwise they are blanked rather than showing another city's data.
        cityNameLabel.text = cityNo > 0 ? LocalizationTool.GetText("city_name_" + cityNo) : string.Empty;
        bool summaryReady = cityNo > 0 && CitySummary.Instance.cityId == cityNo;
        ownerFamilyLabel.text = summaryReady ? CitySummary.Instance.ownerFamilyName : string.Empty;
        if (!summaryReady)
        {
            cityLogsLabel.text = string.Empty;
        }
        RefreshDeclareWarFamilys();
        RefreshFlags();
        RefreshState();
    }

    /// <summary>
    /// 攻城预备军页面
    /// </summary>
    public void ShowArmysPage()
    {
        GameSystem.AttackCityMode = true;
        ShowPKLog = false;
        if (!IsVisible)
        {
            SetPageVisible(true, 0, 0);
        }
        summaryPage.SetActive(false);
        armysPage.SetActive(true);
        // The send-troops bar is only useful during the declare-and-send phase.
        ShowPageBottomArmyPageSendTroopsBar(attackCityState == AttackCityState.DeclareAndSendArmy);
        GetAtkCityArmysInfo();
    }

    public void ShowPageBottomArmyPageSendTroopsBar(bool show)
    {
        sendTroopsBar.SetActive(show);
        armyFightForceLabel.text = PreparedFightForce().ToString();
    }

    private void RefreshState()
    {
        stateLabel.text = GetACStateStr();
        bool hasFamily = Player.FamilyId > 0 && Player.Family != null;
        bool declared = hasFamily && Player.Family.DeclareWarCityId == chosenCityNo;
        // Declaring needs a selected city, family membership, no existing declaration on this city
        // and the attacking side, all during the declare-and-send phase.
        buttonDeclareWar.SetActive(chosenCityNo > 0 && hasFamily && !declared && !IsDefenceSide
            && attackCityState == AttackCityState.DeclareAndSendArmy);
        // Sending troops is open to a family that has declared on this city, or to the defenders,
        // and only during the declare-and-send phase.
        buttonSendTroops.SetActive(chosenCityNo > 0 && (declared || IsDefenceSide)
            && attackCityState == AttackCityState.DeclareAndSendArmy);
        // 回城: 本城有我的部队(城市概况的 nRecall), 准备和战斗阶段除外
        buttonRecallArmy.SetActive(CitySummary.Instance.cityId == chosenCityNo && CitySummary.Instance.nRecall > 0
            && attackCityState != AttackCityState.PreWar && attackCityState != AttackCityState.InWar);
        RefreshLeftTime();
    }

    private void RefreshLeftTime()
    {
        TimeSpan time;
        if (attackCityState == AttackCityState.DeclareAndSendArmy)
            time = GetLeftSendArmyTime();
        else if (attackCityState == AttackCityState.PreWar)
            time = GetLeftPreWarTime();
        else
            time = TimeSpan.Zero;
        // The countdown is hidden once the deadline has passed, and in phases that have no
        // deadline.
        leftTimeLabel.gameObject.SetActive(time.TotalSeconds > 0);
        leftTimeLabel.text = CommonTools.TimeToFormat2((long)time.TotalMilliseconds, true);
    }

    public void RefreshDeclareWarFamilys()
    {
        StringBuilder sb = new StringBuilder();
        if (CitySummary.Instance.cityId == chosenCityNo)
        {
            foreach (DeclareWarFamily family in CitySummary.Instance.declareFamilys)
            {
                sb.AppendLine(family.familyName);
            }
        }
        declareFamilyLabel.text = sb.ToString();
    }

    /// <summary>
    /// 各城门的驻军数量
    /// </summary>
    public void RefreshFlags()
    {
        bool ready = CitySummary.Instance.cityId == chosenCityNo;
        eastGateLabel.text = GateArmyCount(GateId.East, ready);
        southGateLabel.text = GateArmyCount(GateId.South, ready);
        westGateLabel.text = GateArmyCount(GateId.West, ready);
        northGateLabel.text = GateArmyCount(GateId.North, ready);
    }

    private string GateArmyCount(GateId gate, bool ready)
    {
        int count;
        // A gate shows "0" when the summary belongs to another city or has no entry for that gate.
        return ready && CitySummary.Instance.gateArmys.TryGetValue(gate, out count) ? count.ToString() : "0";
    }

    private List<Soldier> PreparedSoldiers()
    {
        List<Soldier> soldiers = new List<Soldier>();
        // The committed attack-city army is used here, not the pending edits. The indexer assumes
        // every key is a known soldier type, which the loader below ensures by skipping unknown
        // ids.
        foreach (SoldierId id in GameSystem.attackCityPkSoldiers.Keys)
        {
            soldiers.Add(GameSystem.Soldiers[id]);
        }
        return soldiers;
    }

    private int PreparedFightForce()
    {
        return GameSystem.CalculateArmyFightingForce(PreparedSoldiers(), 2);
    }

    /// <summary>
    /// 取攻城预备军: getPreTroop 回复 {troop:[{sid, num, pos, heros:[heroId]}]}
    /// </summary>
    public void GetAtkCityArmysInfo()
    {
        // The flag is cleared before the reply arrives. A failed request therefore leaves the old
        // army data in place, and Init will not retry it.
        needGetArmyInfo = false;
        NetworkManager.GetAtkCityArmys((data) =>
        {
            int code = Convert.ToInt32(data["code"]);
            Debug.Log(string.Format("GetAtkCityArmysFinish --------------- with code:{0} data:{1}", code, data));
            if (NetworkManager.CODE_OK != code)
            {
                return;
            }
            // Committed and pending armies and every selection flag are reset, so the server reply
            // fully replaces the local army rather than merging with it.
            GameSystem.attackCityPkSoldiers.Clear();
            GameSystem.newAttackCityPkSoldiers.Clear();
            foreach (Soldier soldier in GameSystem.Soldiers.Values)
            {
                soldier.AttackCityPreparedSoldierStorage.IsSelected = false;
            }
            JsonArray troops = data["troop"] as JsonArray;
            int maxPos = 0;
            foreach (JsonObject troop in troops)
            {
                SoldierId sid = (SoldierId)Convert.ToInt32(troop["sid"]);
                int pos = Convert.ToInt32(troop["pos"]);
                // Soldier ids unknown on the client are skipped, and hero ids not found in
                // GameSystem.Heros are dropped from the troop.
                if (!GameSystem.Soldiers.ContainsKey(sid))
                    continue;
                GameSystem.attackCityPkSoldiers[sid] = pos;
                GameSystem.newAttackCityPkSoldiers[sid] = pos;
                maxPos = Mathf.Max(maxPos, pos);
                BaseSoldierStorage storage = GameSystem.Soldiers[sid].AttackCityPreparedSoldierStorage;
                storage.IsSelected = true;
                List<Hero> heros = new List<Hero>();
                foreach (object heroId in troop["heros"] as JsonArray)
                {
                    Hero hero;
                    if (GameSystem.Heros.TryGetValue((HeroId)Convert.ToInt32(heroId), out hero))
                        heros.Add(hero);
                }
                storage.SetHerosToList(heros);
            }
            // As in the normal lineup, the highest position is stored so armies added later go
            // after those returned by the server.
            GameSystem.attackCityArmyBattlePos = maxPos;
            armyFightForceLabel.text = PreparedFightForce().ToString();
        });
    }

    /// <summary>
    /// 城门的部队: getCityGatePreWarData 回复 {troops:[{order, serverid, uid, troopid, nick, headIcon, power, tArrive, teamName, side}]}
    /// </summary>
    public void ShowGateArmys(GateId gate)
    {
        shownGate = gate;
        NetworkManager.GetCityGatePreWarData(IsDefenceSide, chosenCityNo, (int)gate, (data) =>
        {
            int code = Convert.ToInt32(data["code"]);
            Debug.Log(string.Format("GetCityGatePreWarDataFinish --------------- with code:{0} data:{1}", code, data));
            if (NetworkManager.CODE_OK != code)
            {
                return;
            }
            gatePage.SetActive(true);
            if (armyItemPrefab == null)
            {
                armyItemPrefab = Resources.Load("Prefab/AttackCityArmyItem") as GameObject;
            }
            JsonArray troops = data["troops"] as JsonArray;
            // The item pool only grows. Items beyond the current troop count are hidden and kept
            // for later lists.
            while (gateArmyItems.Count < troops.Count)
            {
                gateArmyItems.Add(NGUITools.AddChild(gateArmyGrid.gameObject, armyItemPrefab).GetComponent<AttackCityArmyItem>());
            }
            for (int i = 0; i < gateArmyItems.Count; i++)
            {
                gateArmyItems[i].gameObject.SetActive(i < troops.Count);
                if (i >= troops.Count)
                    continue;
                JsonObject troop = troops[i] as JsonObject;
                gateArmyItems[i].SetMyArmyInfoContent(Convert.ToInt32(troop["order"]), Convert.ToInt32(troop["serverid"]), Convert.ToInt32(troop["uid"]),
                    Convert.ToInt32(troop["troopid"]), troop["nick"].ToString(), Convert.ToInt32(troop["headIcon"]), Convert.ToInt32(troop["power"]),
                    Convert.ToInt64(troop["tArrive"]), troop["teamName"].ToString(), Convert.ToInt32(troop["side"]) == 1);
            }
            // The grid is repositioned immediately, so the newly shown items are laid out within
            // the same callback.
            gateArmyGrid.Reposition();
        });
    }

    /// <summary>
    /// 设置攻城预备军(setPreTroop)的回复
    /// </summary>
    public void SetAtkCityArmysFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("SetAtkCityArmysFinish --------------- with code:{0} data:{1}", code, data));
        if (NetworkManager.CODE_OK == code)
        {
            GameSystem.attackCityPkSoldiers.Clear();
            // A successful reply promotes the pending army to committed. On failure both
            // dictionaries are left as they were.
            foreach (var pair in GameSystem.newAttackCityPkSoldiers)
            {
                GameSystem.attackCityPkSoldiers.Add(pair.Key, pair.Value);
            }
            if (Event_SetPreTroopFinish != null)
            {
                Event_SetPreTroopFinish();
            }
            armyFightForceLabel.text = PreparedFightForce().ToString();   // 派驻的武将已存入(HeroDispatch)
        }
    }
    #endregion

    #region 回调函数
    /// <summary>
    /// 点击攻城部队的头像: 查看该玩家信息
    /// </summary>
    public void ACArmyItemHeadIconOnClick(AttackCityArmyItem item)
    {
        NetworkManager.GetPlayerInfo(item.PeerUid, item.ServerId, (data) =>
        {
            if (NetworkManager.CODE_OK == Convert.ToInt32(data["code"]))
            {
                PlayerInfo playerInfo = new PlayerInfo();
                playerInfo.Reset();
                playerInfo.Parse(data);
                UISystem.ShowPlayerInfoDialog(playerInfo);
            }
        });
    }

    /// <summary>
    /// 点击城门的一支部队: 自己行军中的部队用行军令加速; 对方的部队, 在我有已到达的部队时, 与之战前交战
    /// </summary>
    public void GateArmyItemOnClick(AttackCityArmyItem item)
    {
        // A click on the player's own troop that is still marching opens the march-order speed-up.
        // Nothing is sent unless the player confirms with a count above zero.
        if (item.PeerUid == Player.UID && !item.CheckArrived())
        {
            speedUpDialog.Refresh(item);
            speedUpDialog.SetConfirmCallback((confirm) =>
            {
                if (confirm && speedUpDialog.useCount > 0)
                    NetworkManager.UseMarchOrder(item.TroopId, (int)PropId.MovingAccelerationProp, speedUpDialog.useCount, UseMarchOrderFinish);
            });
            speedUpDialog.Show(true);
            return;
        }
        // Hidden pool items are excluded with activeSelf, so leftovers from an earlier, longer
        // list cannot count as arrived troops.
        List<AttackCityArmyItem> myArrived = gateArmyItems.FindAll(i => i.gameObject.activeSelf && i.PeerUid == Player.UID && i.CheckArrived());
        // The comparison matches only a troop on the opposing side: an attacking troop when
        // defending, a defending one when attacking. It also needs at least one of the player's
        // own troops to have already arrived at this gate.
        if (item.IsAttackArmy == IsDefenceSide && myArrived.Count > 0)
        {
            preAttackCityDetailContent.ShowMyAttackCityArmy(myArrived, item);
        }
    }

    private void UseMarchOrderFinish(JsonObject data, JsonObject msg)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("UseMarchOrderFinish --------------- with code:{0} data:{1}", code, data));
        if (NetworkManager.CODE_OK == code)
        {
            // The march-order count is taken from the server reply, not subtracted locally. The
            // gate list is then refetched to show the new arrival times.
            GameSystem.Props[PropId.MovingAccelerationProp].PropCount = Convert.ToInt32(data["propNum"]);
            ShowGateArmys(shownGate);
        }
    }

    public void ButtonDeclareWarOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        UISystem.ShowDialog(LocalizationTool.GetText("confirm_declare_war"), null, ConfirmStyle.YesNo, XiaoChanStyle.normal, (confirm) =>
        {
            if (!confirm)
                return;
            // The city number is copied before the confirm request, so the declaration recorded on
            // success is for the city that was chosen at click time.
            int cityNo = chosenCityNo;
            NetworkManager.AcDeclareWar(cityNo, IsDefenceSide, (data) =>
            {
                if (NetworkManager.CODE_OK == Convert.ToInt32(data["code"]))
                {
                    Player.Family.DeclareWarCityId = cityNo;
                    RefreshState();
                    NetworkManager.GetCitySummery(cityNo, IsDefenceSide, CitySummary.GetCitySummeryFinish, 0, 1);
                }
            });
        });
    }

    public void ButtonArmysOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        ShowArmysPage();
    }

    public void ButtonEditArmysOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        UISystem.Instance.armyGroupUI.ShowPage(true, true);
    }

    public void ButtonEastGateOnClick() { SendTroops(GateId.East); }

    public void ButtonSouthGateOnClick() { SendTroops(GateId.South); }

    public void ButtonWestGateOnClick() { SendTroops(GateId.West); }

    public void ButtonNorthGateOnClick() { SendTroops(GateId.North); }

    public void EastGateArmysOnClick() { ShowGateArmys(GateId.East); }

    public void SouthGateArmysOnClick() { ShowGateArmys(GateId.South); }

    public void WestGateArmysOnClick() { ShowGateArmys(GateId.West); }

    public void NorthGateArmysOnClick() { ShowGateArmys(GateId.North); }

    /// <summary>
    /// 向某城门出兵(攻城预备军)
    /// </summary>
    private void SendTroops(GateId gate)
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // A troop can only be sent during the declare-and-send phase with a city chosen. The check
        // is also made here because the gate buttons stay clickable in other phases.
        if (attackCityState != AttackCityState.DeclareAndSendArmy || chosenCityNo <= 0)
        {
            UISystem.ShowDialog(LocalizationTool.GetText("ac_can_not_send_troop_now"));
            return;
        }
        // The send request carries the combined fight force of the committed prepared army. An
        // empty army gives 0 and is rejected before any request is sent.
        int fightForce = PreparedFightForce();
        if (fightForce <= 0)
        {
            UISystem.ShowDialog(LocalizationTool.GetText("ac_no_prepared_army"));
            return;
        }
        int cityNo = chosenCityNo;
        NetworkManager.ACSendTroop(cityNo, (int)gate, IsDefenceSide, fightForce, 0, (data, msg) =>
        {
            if (NetworkManager.CODE_OK == Convert.ToInt32(data["code"]))
            {
                NetworkManager.GetCitySummery(cityNo, IsDefenceSide, CitySummary.GetCitySummeryFinish, 0, 1);
            }
        });
    }

    public void ButtonRecallArmyOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        int cityNo = chosenCityNo;
        NetworkManager.AcRecallTroop(cityNo, (data) =>
        {
            if (NetworkManager.CODE_OK == Convert.ToInt32(data["code"]))
            {
                // One recall is taken off locally and clamped at zero, so the button hides as soon
                // as none remain. The summary is then refetched to reconcile with the server.
                CitySummary.Instance.nRecall = Mathf.Max(0, CitySummary.Instance.nRecall - 1);
                buttonRecallArmy.SetActive(CitySummary.Instance.nRecall > 0);
                NetworkManager.GetCitySummery(cityNo, IsDefenceSide, CitySummary.GetCitySummeryFinish, 0, 1);
            }
        });
    }

    public void CloseOnClick(GameObject go)
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        ShowPKLog = false;
        // Clearing attack-city mode sends later army pages back to the normal lineup.
        GameSystem.AttackCityMode = false;
        SetPageVisible(false);
    }
    #endregion
}
