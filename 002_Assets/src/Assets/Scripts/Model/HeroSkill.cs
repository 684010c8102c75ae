/*
 * Tracks one skill slot of a hero: the skill data it currently points at, and whether the hero's
 * level has unlocked it. The unlock level comes from the slot's logic index, not its list
 * position. ChangeSkillId swaps the data without touching the lock state.
 */
using System;
using SLGSanGuo.DataClass;

/// <summary>
/// 武将技能: 技能数据和按武将等级的解锁状态.
/// </summary>
public class HeroSkill
{
    public Action Event_Skill_Unlocked;

    private Hero hero;
    private int index;
    private int logicIndex;
    private SkillData mSkillData;
    /// <summary>
    /// Starts locked, so the first CheckLockingForLevel at a high enough level counts as a new
    /// unlock.
    /// </summary>
    private bool isLocked = true;

    /// <param name="whichIndex">技能在武将技能列表中的位置</param>
    /// <param name="whichLogicIndex">技能的解锁序号(HeroData.LogicSkillList), 决定解锁等级</param>
    public HeroSkill(Hero whichHero, int whichIndex, int whichLogicIndex, int skillId)
    {
        hero = whichHero;
        index = whichIndex;
        logicIndex = whichLogicIndex;
        ChangeSkillId(skillId);
    }

    public Hero Hero { get { return hero; } }

    public int Index { get { return index; } }

    public int LogicIndex { get { return logicIndex; } }

    public SkillData skillData { get { return mSkillData; } }

    public bool IsLocked { get { return isLocked; } }

    public string NameText
    { get { return mSkillData != null ? LocalizationTool.GetText(string.Format("skill_name_{0}", mSkillData.ID)) : string.Empty; } }

    public string DescriptionText
    { get { return mSkillData != null ? LocalizationTool.GetText(string.Format("skill_description_{0}", mSkillData.ID)) : string.Empty; } }

    /// <summary>
    /// 武将进化后技能改变.
    /// </summary>
    public void ChangeSkillId(int skillId)
    {
        mSkillData = DataManager.GetSkillData(skillId);
    }

    /// <summary>
    /// 按武将等级检查解锁, 刚解锁时回调onUnlocked并触发Event_Skill_Unlocked.
    /// </summary>
    public void CheckLockingForLevel(int heroLevel, Action<SkillData> onUnlocked)
    {
        bool locked = heroLevel < Constant.TranslateSkillIndexToUnlockedLevel(logicIndex);
        // True only on a locked-to-unlocked change. With an unlock level of 10, level 9 stays
        // locked, level 10 fires the callbacks, and a later 11 fires nothing; going back below 10
        // relocks, so the slot can fire again.
        bool newUnlocked = isLocked && !locked;
        isLocked = locked;
        if (newUnlocked)
        {
            if (onUnlocked != null && mSkillData != null)
            { onUnlocked(mSkillData); }
            if (Event_Skill_Unlocked != null)
            { Event_Skill_Unlocked(); }
        }
    }
}
