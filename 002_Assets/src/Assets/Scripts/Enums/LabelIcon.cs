// 商品角标
public enum LabelIcon
{
    /// <summary>
    /// None is 0, so a LabelIcon field that is never assigned defaults to None.
    /// </summary>
    None = 0,
    Double,
    FirstPay,
    LimitTime,
}
