/*
 * Tracks one skill slot of a soldier: the skill id, its DataManager data, its localized name and
 * description, and whether it is locked. CheckLockingForLevel compares a level with the unlock
 * level derived from the slot index. It fires the unlock callback and Event_Skill_Unlocked once.
 * ChangeSkillId swaps the data, re-arms that one-shot and refreshes the text.
 */
using System;
using SLGSanGuo.DataClass;

public class SoldierSkill
{
    public Action Event_Skill_Unlocked;
    public Action Event_Skill_Id_Changed;

    public Soldier soldier;

    /// <summary>
    /// server data skill index
    /// </summary>
    public int skillId;

    /// <summary>
    /// skill infomation from sever data,contain skill name and description);
    /// </summary>
    public SoldierSkillData skillData;

    private bool islocked = true;

    /// <summary>
    /// Makes the unlock callback fire only once per skill id; ChangeSkillId clears it.
    /// </summary>
    private bool isUnLockedCallbackExcuted = false;

    /// <summary>
    /// unlocked level of different skill index
    /// </summary>
    private int unlockedLevel;

    /// <summary>
    /// skill index,server side must use 1,2,3 represent relative skill
    /// </summary>
    private int index;
    private string nameText;
    private string descriptionText;

    public SoldierSkill(Soldier soldier ,int index, int skillId)
    {
        this.soldier = soldier;
        this.index = index;
        this.skillId = skillId;
        skillData = DataManager.GetSoldierSkillData(skillId);
        RefreshText();
    }

    public bool IsLocked
    {
        get { return islocked; }
    }

    public Soldier Soldier
    {
        get { return soldier;}
    }

    public int Index
    {
        get { return index; }
        set { index = value; }
    }

    public string NameText
    {
        get { return nameText; }
    }

    public string DescriptionText
    {
        get { return descriptionText; }
    }

    public void UnlockSkill() {
        islocked = false;
    }

    public void CheckLockingForLevel(int level, Action<SoldierSkillData> UnLockedCallback)
    {
        unlockedLevel = Constant.TranslateSkillIndexToUnlockedLevel(Index);        
        bool unlocked = false;

        // Unlocked once the level reaches the slot's unlock level. For example, with an unlock
        // level of 10, level 10 unlocks and level 9 relocks.
        unlocked = (level >= unlockedLevel);
        

        islocked = !unlocked;
        // The flag is only set when a callback is given, so a call without one leaves the one-shot
        // available for a later call.
        if (unlocked && !isUnLockedCallbackExcuted && UnLockedCallback != null)
        {
            UnLockedCallback(skillData);
            isUnLockedCallbackExcuted = true;

            if (Event_Skill_Unlocked != null)
            {
                Event_Skill_Unlocked();
            }
        }
    }

    public void RefreshText()
    {
        // Text keys come from skillData.ID, so the text follows ChangeSkillId.
        nameText = LocalizationTool.GetText(string.Format("skill_name_{0}", skillData.ID));
        descriptionText = LocalizationTool.GetText(string.Format("skill_description_{0}", skillData.ID));
    }


    public void ChangeSkillId(int newId) {
        skillId = newId;
        skillData = DataManager.GetSoldierSkillData(newId);
        // Re-arms the one-shot for the new skill and raises Event_Skill_Unlocked whatever the
        // current lock state.
        isUnLockedCallbackExcuted = false;
        RefreshText();
        if (Event_Skill_Id_Changed != null) {
            Event_Skill_Id_Changed ();
        }

        if (Event_Skill_Unlocked != null) {
            Event_Skill_Unlocked ();
        }
    }
}
