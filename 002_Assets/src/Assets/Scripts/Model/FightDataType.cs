/// <summary>
/// 战斗事件数据(FightData)的种类.
/// </summary>
public enum FightDataType
{
    Fight = 0,      // 普通交战 FightData
    Skill = 1,      // 技能 FightSkillData
}
