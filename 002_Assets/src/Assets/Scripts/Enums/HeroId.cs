// values = HeroData.ID (1000 lion hero; Wei 2xxx, Wu 3xxx, Shu 4xxx as TutorialUI's 4000 = guan_yu)
public enum HeroId
{
    None = 0,
    CaoCao = 2001,
    SimaYi = 2002,
    XiaHouDun = 2003,
    SunJian = 3001,
    SunCe = 3002,
    ZhouYu = 3003,
    Hero3998 = 3998,
    EYE = Hero3998,
    GuanYu = 4000,
    LiuBei = 4001,
    ZhangFei = 4002,
    Unknow = 9999,
}
