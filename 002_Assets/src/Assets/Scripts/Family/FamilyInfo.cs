/// <summary>
/// Holds one family's display and ranking data: id, name, declaration, icon parts, leader, level,
/// member counts, territory count and three rank/value pairs. Other code fills the fields, and
/// Reset sets every number back to zero and every string to string.Empty.
/// </summary>
public class FamilyInfo
{

    public int familyId;  // 家族id
    public string familyName; // 家族名称
    public string familyDeclaration;  // 家族宣言
    public int familyIconId;        // 家族头像
    public int familyIconOutlineId; // 家族头像描边
    public string familyIconString; // 家族头像组合的字符串
    public string familyOwner; // 家族首领
    public int familyLevel;     // 家族等级
    public int familyMemberCount;   // 家族人数
    public int familyMemberMaxCount;   // 家族人数上限
    public int cityCount;   // 领地数量
    public int buildingRank;   // 内政排名
    public int buildingValue;   // 内政值
    public int herosRank;   // 外政排名
    public int herosValue;  // 外政值
    public int fightingRank;   // 战力排名
    public int fightingValue;   // 战力值

    public FamilyInfo()
    {
    }

    /// <summary>
    /// Strings are reset to string.Empty rather than null.
    /// </summary>
    public void Reset()
    {
        familyId = 0;
        familyName = string.Empty;
        familyDeclaration = string.Empty;
        familyIconId = 0;
        familyIconOutlineId = 0;
        familyIconString = string.Empty;
        familyOwner = string.Empty;
        familyLevel = 0;
        familyMemberCount = 0;
        familyMemberMaxCount = 0;
        cityCount = 0;
        buildingRank = 0;
        buildingValue = 0;
        herosRank = 0;
        herosValue = 0;
        fightingRank = 0;
        fightingValue = 0;
    }
}
