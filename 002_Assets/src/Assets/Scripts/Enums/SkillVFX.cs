// values = SkillData.VFXId
public enum SkillVFX
{
    warMaskSmoke = 1,
}
