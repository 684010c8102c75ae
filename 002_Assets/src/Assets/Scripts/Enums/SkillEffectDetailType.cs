// values = skill effect ids (SkillEffectData.eId; 6 soldiers gained, 7 soldiers lost)
public enum SkillEffectDetailType
{
    HeroForceUp = 1,
    HeroIntelligenceUp = 2,
    SoldierAttackFragmentUp = 3,
    SoldierDefenceFragmentUp = 4,
    TrainingUp = 5,
    SoldierNumUp = 6,
    Shield = 8,
    SoldierDefenceFragmentValue = 9,
}
