// values = SkillData.Effect1/Effect2
public enum SkillEffectId
{
    HeroSacrificeBonus = 10,
}
