// 仓库/工坊页签
public enum ItemTab
{
    /// <summary>
    /// The Stock tabs take 0-3 and the Produce tabs take 4-5, in declaration order.
    /// </summary>
    Stock_Prop = 0,
    Stock_Equipment,
    Stock_HeroSoul,
    Stock_Others,
    Produce_Equipment,
    Produce_Book,
}
