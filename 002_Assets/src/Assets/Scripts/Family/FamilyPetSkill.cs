/// <summary>
/// 家族兽核技能: 兽核达到解锁等级后生效, 达到 Constant.FAMILY_PET_EVOLVE_SKILL_LEVEL 后进化.
/// </summary>
public class FamilyPetSkill
{
    /// <summary>
    /// The pet is stored by reference, so IsUnlocked and EvolvedLevel follow the pet's live Level
    /// rather than a copy taken here.
    /// </summary>
    public FamilyPetSkill(FamilyPet pet, int skillId, int unlockLevel)
    {
        FamilyPet = pet;
        SkillId = skillId;
        UnlockLevel = unlockLevel;
    }

    public FamilyPet FamilyPet { get; private set; }

    /// <summary>
    /// FamilyPetSkillDatas 中的 ID
    /// </summary>
    public int SkillId { get; private set; }

    /// <summary>
    /// 兽核达到此等级时解锁
    /// </summary>
    public int UnlockLevel { get; private set; }

    public string SkillName
    {
        // The localized name comes from a key built from SkillId; for example, SkillId 3 looks up
        // pet_skill_3.
        get { return LocalizationTool.GetText(string.Format("pet_skill_{0}", SkillId)); }
    }

    public string SkillDescription
    {
        get { return LocalizationTool.GetText(string.Format("pet_skill_description_{0}", SkillId)); }
    }

    public bool IsUnlocked
    {
        // The skill is unlocked once the pet's level equals or passes UnlockLevel.
        get { return FamilyPet.Level >= UnlockLevel; }
    }

    /// <summary>
    /// 已进化的次数(0 为未进化)
    /// </summary>
    public int EvolvedLevel
    {
        // The value is only ever 0 or 1. It depends only on the pet level against the evolve
        // constant and does not consult IsUnlocked or UnlockLevel.
        get { return FamilyPet.Level >= Constant.FAMILY_PET_EVOLVE_SKILL_LEVEL ? 1 : 0; }
    }
}
