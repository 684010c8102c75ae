// 技能效果结果 (SkillEffectData.state)
public enum SkillState
{
    Dodge = 1,
    Miss = 2,
    Rebound = 3,
}
