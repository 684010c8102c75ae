// 跳转页面
public enum UIPageIndex
{
    /// <summary>
    /// None is 0, and the seven pages count 1-7 in declaration order.
    /// </summary>
    None = 0,
    Building,
    Hero,
    Training,
    Workshop,
    Vassal,
    CityDetail,
    Family,
}
