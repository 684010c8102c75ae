/// <summary>
/// 任务发布者类型 (TaskData.PublisherType)
/// </summary>
public static class ePublisherType
{
    /// <summary>
    /// These are the numbers stored in TaskData.PublisherType; ThisCity (5) is separate from City
    /// (1).
    /// </summary>
    public const int City = 1;
    public const int Hero = 2;
    public const int Soldier = 3;
    public const int Worker = 4;
    public const int ThisCity = 5;
}
