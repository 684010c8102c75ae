// 技能数值类型 (SkillEffectData.ValueType)
public enum SkillValueType
{
    ValueBuff = 1,
    PercetageBuff = 2,
}
