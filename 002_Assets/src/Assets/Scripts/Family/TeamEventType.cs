/// <summary>
/// 家族探索途中遇到的事件(FamilyTeam.GenerateTeamEvents)
/// </summary>
public enum TeamEventType
{
    none = 0,       // 无事件
    army,           // 遭遇军队
    civilian,       // 遇到百姓
    package,        // 拾到物资
    robber,         // 遭遇山贼
}
