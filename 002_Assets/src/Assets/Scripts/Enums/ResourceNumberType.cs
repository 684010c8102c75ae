// 资源数字显示类型
public enum ResourceNumberType
{
    /// <summary>
    /// SyncCount is 0, SyncProduceRate 1 and Custom 2, so the default value is SyncCount.
    /// </summary>
    SyncCount = 0,
    SyncProduceRate,
    Custom,
}
