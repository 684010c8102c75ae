/*
 * Plays back one battle round's log over time. RoundStart arms playback; Fighting is then polled
 * each frame and shows one FightData every FIGHT_INTERVAL seconds. Skill entries go to
 * BattleManager.SkillMsg and the rest go to FightMsg. FinishCurrentRoundQuickly and
 * RoundMsgShowQuickly show the remaining entries at once. Every path ends in FinishRound, which
 * marks the round finished and calls BattleManager.ArmyEmpty.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 战斗回放中的一个回合: 交战双方兵种, 回合中的交战/技能事件, 回合后溃败的兵种.
/// 回合开始后, 每隔FIGHT_INTERVAL秒显示一条战斗日志(BattleManager).
/// </summary>
public class BattleRound
{
    public const float FIGHT_INTERVAL = 0.5f;

    public SoldierId ASID;      // 攻方兵种
    public SoldierId DSID;      // 守方兵种
    public SoldierId AEMT;      // 回合后溃败的攻方兵种(0为无)
    public SoldierId DEMT;      // 回合后溃败的守方兵种(0为无)
    public List<FightData> fightDataList = new List<FightData>();

    /// <summary>
    /// A value of -1 means RoundStart has not run, so Fighting returns false until it does.
    /// </summary>
    private int fightIndex = -1;
    private float timer;
    private bool finished;

    /// <summary>
    /// 开始播放本回合.
    /// </summary>
    public void RoundStart()
    {
        fightIndex = 0;
        timer = 0f;
        finished = false;
    }

    /// <summary>
    /// 每帧调用: 按间隔显示下一条战斗日志. 回合还在进行时返回true.
    /// </summary>
    public bool Fighting()
    {
        if (finished || fightIndex < 0)
        { return false; }
        // The timer starts at 0, so the first entry shows on the first frame. For example, three
        // entries appear at about 0, 0.5 and 1.0 s, and the round finishes on the first frame
        // after 1.5 s.
        timer -= Time.deltaTime;
        if (timer > 0f)
        { return true; }
        if (fightIndex < fightDataList.Count)
        {
            ShowFight(fightIndex);
            fightIndex++;
            timer = FIGHT_INTERVAL;
            return true;
        }
        FinishRound();
        return false;
    }

    /// <summary>
    /// 立即显示本回合剩下的战斗日志.
    /// </summary>
    public void FinishCurrentRoundQuickly()
    {
        if (finished)
        { return; }
        // Mathf.Max with 0 covers a round that was never started (fightIndex -1) by showing every
        // entry.
        for (int i = Mathf.Max(fightIndex, 0); i < fightDataList.Count; i++)
        { ShowFight(i); }
        FinishRound();
    }

    /// <summary>
    /// 立即显示本回合全部战斗日志(跳过战斗时使用).
    /// </summary>
    public void RoundMsgShowQuickly()
    {
        // This rewinds to the first entry and clears finished, so every entry, including ones
        // already shown, is shown again and FinishRound runs again.
        fightIndex = 0;
        finished = false;
        FinishCurrentRoundQuickly();
    }

    private void ShowFight(int index)
    {
        FightData fightData = fightDataList[index];
        FightSkillData skillData = fightData as FightSkillData;
        if (skillData != null)
        { BattleManager.SkillMsg(skillData); }
        else
        { BattleManager.FightMsg(this, index, fightData, index == fightDataList.Count - 1); }
    }

    private void FinishRound()
    {
        fightIndex = fightDataList.Count;
        finished = true;
        BattleManager.ArmyEmpty(this);
    }
}
