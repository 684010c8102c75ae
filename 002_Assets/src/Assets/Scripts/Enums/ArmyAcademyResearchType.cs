// 兵种研究：研究类型 (upgrade / elevelUpgrade = AcademyData.ResearchType 1 / 2) 与研究状态
public enum ArmyAcademyResearchType
{
    empty = 0,
    upgrade = 1,
    elevelUpgrade = 2,
    locked,
    available,
    process,
    finished,
}
