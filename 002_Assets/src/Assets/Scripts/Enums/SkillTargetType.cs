// 技能目标 (hero id 1 in a skill effect = all heroes)
public enum SkillTargetType
{
    Self = 1,
}
