/*
 * Tracks one academy research for one soldier type: either raising its advancement level or
 * teaching it a skill, as set by the AcademyData row for the given academy level. CheckState works
 * out the shown state from local data, while StartResearch, the per-frame timer and
 * InstantResearch talk to the server and apply its replies. StartResearch's callback deducts
 * resources and calls ContinueResearch, which hooks UpdateResearchTimer into GameSystem's update.
 * Once server time passes the end, a finish request is sent, and its callback applies the new
 * level or skill and unhooks the timer. isRequestingFinish keeps a second finish request from
 * being sent while one is pending.
 */
using System;
using SimpleJson;
using SLGSanGuo.DataClass;
using UnityEngine;

/// <summary>
/// 书院研究: 一个兵种的进阶(upgrade, AcademyData.ResearchType 1)或技能(elevelUpgrade, ResearchType 2)研究.
/// 状态由书院等级, 兵种等级/进阶和已学技能决定, 研究计时由服务器给出.
/// </summary>
public class ArmyAcademyResearch
{
    public const int RESEARCH_TYPE_UPGRADE = 1;
    public const int RESEARCH_TYPE_SKILL = 2;

    public Action<ArmyAcademyResearch> Event_StateChanged;
    public Action Event_ResearchStarted;
    public Action Event_ResearchFinished;

    private AcademyData academyData;
    private Soldier soldier;
    /// <summary>
    /// The state starts as empty and only CheckState changes it, so CheckState must run before
    /// StartResearch will send anything.
    /// </summary>
    private ArmyAcademyResearchType state = ArmyAcademyResearchType.empty;
    private bool isResearching;
    private bool isRequestingFinish;
    /// <summary>
    /// This is server time in seconds; ContinueResearch converts the server's millisecond cdEnd
    /// into it.
    /// </summary>
    private double researchEndTime;

    public ArmyAcademyResearch(int academyLevel, Soldier whichSoldier)
    {
        academyData = DataManager.GetAcademyData(academyLevel);
        soldier = whichSoldier;
    }

    #region Properties
    public AcademyData AcademyData { get { return academyData; } }

    public Soldier Soldier { get { return soldier; } }

    public ArmyAcademyResearchType ResearchType
    {
        get
        {
            // Any ResearchType other than 1 counts as a skill research, not only 2.
            return academyData.ResearchType == RESEARCH_TYPE_UPGRADE
                ? ArmyAcademyResearchType.upgrade : ArmyAcademyResearchType.elevelUpgrade;
        }
    }

    public ArmyAcademyResearchType State { get { return state; } }

    public bool IsResearching { get { return isResearching; } }

    /// <summary>
    /// 研究针对的兵种进阶等级.
    /// </summary>
    public int SoldierTransfer { get { return academyData.SoldierTransfer; } }

    /// <summary>
    /// 进阶研究: 需要的兵种等级.
    /// </summary>
    public int RequiredLevel { get { return academyData.MaxLevel; } }

    /// <summary>
    /// 进阶研究: 完成后的进阶等级.
    /// </summary>
    public int TargetELevel { get { return academyData.SoldierTransfer; } }

    /// <summary>
    /// 技能研究: 学会的兵种技能.
    /// </summary>
    public int TargetSoldierSkillId { get { return academyData.ResearchValue; } }

    public string ResearchName
    {
        get
        {
            if (ResearchType == ArmyAcademyResearchType.upgrade)
            {
                // The target level is clamped into the name list; for example, TargetELevel 5 with
                // 3 names uses index 2. With an empty list, Mathf.Clamp(5, 0, -1) returns -1, so
                // SimpleNameText is used.
                int index = Mathf.Clamp(TargetELevel, 0, soldier.simpleNameTextList.Count - 1);
                return index >= 0 ? soldier.simpleNameTextList[index] : soldier.SimpleNameText;
            }
            return LocalizationTool.GetText("soldier_skill_name_" + TargetSoldierSkillId);
        }
    }

    public int ResearchRemainingTime
    {
        get
        {
            if (!isResearching)
            { return 0; }
            // Both times are in seconds. For example, an end of 1000.4 with now at 990 gives 10
            // after Convert.ToInt32 rounding; past the end the result clamps to 0.
            int value = Convert.ToInt32(researchEndTime - GameSystem.GetCurrentServerTime());
            return value <= 0 ? 0 : value;
        }
    }

    public float ResearchCompleteRate
    {
        get
        {
            // When not researching, the rate reads as complete (1). While researching with a
            // ResearchTime of zero or less, it reads as 0, which avoids a division by zero below.
            if (!isResearching || academyData.ResearchTime <= 0)
            { return isResearching ? 0f : 1f; }
            // ResearchTime is in minutes. With 10 minutes (600 s) and 150 s left, the rate is 1 -
            // 150/600 = 0.75.
            return Mathf.Clamp01(1f - ResearchRemainingTime / (academyData.ResearchTime * 60f));
        }
    }

    public int InstantFinishDiamondCost
    { get { return Constant.TimeToDiamondCost(Convert.ToSingle(ResearchRemainingTime)); } }
    #endregion

    #region State
    private bool IsFinished()
    {
        if (ResearchType == ArmyAcademyResearchType.upgrade)
        { return soldier.ELevel >= TargetELevel; }
        return soldier.OwnedSkillIdList.Contains(TargetSoldierSkillId);
    }

    /// <summary>
    /// 重新计算研究状态, 状态改变时触发Event_StateChanged.
    /// </summary>
    public void CheckState()
    {
        ArmyAcademyResearchType newState;
        // The order of checks matters. An active research shows process even if the skill or level
        // is already owned, and a finished research stays finished whatever the soldier's unlock
        // state or the academy level.
        if (academyData == null || soldier == null)
        { newState = ArmyAcademyResearchType.empty; }
        else if (isResearching)
        { newState = ArmyAcademyResearchType.process; }
        else if (IsFinished())
        { newState = ArmyAcademyResearchType.finished; }
        else if (!soldier.Unlocked)
        { newState = ArmyAcademyResearchType.empty; }
        else if (GameSystem.Buildings[BuildingId.ArmyAcademy].Level < academyData.AcademyLevel)
        { newState = ArmyAcademyResearchType.locked; }
        else
        { newState = ArmyAcademyResearchType.available; }

        if (newState != state)
        {
            state = newState;
            if (Event_StateChanged != null)
            { Event_StateChanged(this); }
        }
    }
    #endregion

    #region Research
    public void StartResearch()
    {
        // Only an available research is sent. This uses the state from the last CheckState call,
        // not a fresh check.
        if (state != ArmyAcademyResearchType.available)
        { return; }
        NetworkManager.ArmyStartResearch(soldier.Id, academyData.ResearchType, academyData.ResearchValue, ArmyStartResearchCallback);
    }

    public void InstantResearch()
    {
        if (!isResearching)
        { return; }
        // The flag is set before sending so UpdateResearchTimer does not send its own finish
        // request in the meantime; the callback clears it.
        isRequestingFinish = true;
        NetworkManager.ArmyFinishResearch(soldier.Id, academyData.ResearchType, academyData.ResearchValue, true, ArmyFinishResearchCallback);
    }

    /// <summary>
    /// 继续研究, 直到服务器时间cdEnd(毫秒).
    /// </summary>
    public void ContinueResearch(long cdEnd)
    {
        // cdEnd is in milliseconds; for example, 90500 becomes 90.5 seconds.
        researchEndTime = cdEnd / 1000d;
        isResearching = true;
        isRequestingFinish = false;
        // Unsubscribing before subscribing means repeated calls leave exactly one timer handler
        // attached.
        GameSystem.Instance.Event_Update -= UpdateResearchTimer;
        GameSystem.Instance.Event_Update += UpdateResearchTimer;
        CheckState();
    }

    private void UpdateResearchTimer()
    {
        // At most one finish request is outstanding at a time. The callback clears the flag, and
        // if the server answers with leftTime the end moves forward and this check fires again
        // later.
        if (isResearching && !isRequestingFinish && researchEndTime - GameSystem.GetCurrentServerTime() <= 0)
        {
            isRequestingFinish = true;
            NetworkManager.ArmyFinishResearch(soldier.Id, academyData.ResearchType, academyData.ResearchValue, false, ArmyFinishResearchCallback);
        }
    }

    private void ArmyStartResearchCallback(JsonObject data, JsonObject msg)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("ArmyStartResearchCallback --------------- with code:{0} data:{1}", code, data));
        if (NetworkManager.CODE_OK != code)
        { return; }
        JsonArray newNumList = data["newNums"] as JsonArray;
        JsonArray cutRidList = data["cutRids"] as JsonArray;
        // cutRids and newNums are parallel arrays: the i-th resource id is set to the i-th count,
        // which is an absolute value.
        for (int i = 0; cutRidList != null && i < cutRidList.Count; ++i)
        { GameSystem.SetResourceCount((ResourceId)Convert.ToInt32(cutRidList[i]), Convert.ToInt32(newNumList[i])); }
        // This starts the timer and, through CheckState, moves the state to process before the UI
        // and listeners are told.
        ContinueResearch(Convert.ToInt64(data["cdEnd"]));
        // 书院界面显示正在进行的研究(进度、加速)
        UISystem.Instance.armyAcademyUI.CurrentResearch = this;
        if (Event_ResearchStarted != null)
        { Event_ResearchStarted(); }
    }

    private void ArmyFinishResearchCallback(JsonObject data, JsonObject msg)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("ArmyFinishResearchCallback --------------- with code:{0} data:{1}", code, data));
        // The flag is cleared even on an error code, so the timer sends the request again on the
        // next frame.
        isRequestingFinish = false;
        if (NetworkManager.CODE_OK != code)
        { return; }
        object value = null;
        if (data.TryGetValue("leftTime", out value) && Convert.ToInt32(value) > 0)
        {
            // The server says time remains, so the end becomes now plus leftTime seconds and
            // research keeps running with no state change.
            researchEndTime = GameSystem.GetCurrentServerTime() + Convert.ToInt32(value);
            return;
        }
        if (data.TryGetValue("diamond", out value))
        { Player.YuanBao = Convert.ToInt32(value); }

        isResearching = false;
        researchEndTime = 0;
        GameSystem.Instance.Event_Update -= UpdateResearchTimer;
        if (ResearchType == ArmyAcademyResearchType.upgrade)
        { soldier.ELevel = data.TryGetValue("elv", out value) ? Convert.ToInt32(value) : TargetELevel; }
        else if (data.TryGetValue("skills", out value))
        { soldier.SetOwnedSkill(Convert.ToString(value)); }
        else
        { soldier.AddOwnedSkill(TargetSoldierSkillId); }
        // This runs after isResearching is cleared and the soldier is updated, so the state moves
        // from process to finished.
        CheckState();
        if (Event_ResearchFinished != null)
        { Event_ResearchFinished(); }
        // 研究完成: 书院界面不再有正在进行的研究
        if (UISystem.Instance.armyAcademyUI.CurrentResearch == this)
        { UISystem.Instance.armyAcademyUI.CurrentResearch = null; }
    }
    #endregion
}
