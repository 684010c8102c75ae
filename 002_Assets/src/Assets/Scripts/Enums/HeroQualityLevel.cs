// 武将品质. values = HeroData.Quality
public enum HeroQualityLevel
{
    C = 1,
    B = 2,
    A = 3,
    S = 4,
}
