/// <summary>
/// 获得已拥有的武将时, 武将转换成的英魂数量.
/// </summary>
public class ConvertedHeroSoulData
{
    public HeroId heroId;
    public int count;
}
