/*
 * Describes one cross-server room, holding the raw comma-separated platform strings for both
 * sides. InitPlatformList must be called after those strings are filled to rebuild the two lists.
 * For example, "1, 2,,1" becomes ["1", "2"]: entries are trimmed, blanks are dropped and repeats
 * are kept only once.
 */
using System.Collections.Generic;

/// <summary>
/// 跨服势力战的房间(getWFactionData 的 fbdata 一项): 哪些平台在左右两方
/// </summary>
public class FactionRoomData
{
    public int roomID;
    public int battleID;            // FactionBattleDatas 的 ID
    public string platformID1;      // 左方平台, 逗号分隔
    public string platformID2;      // 右方平台, 逗号分隔
    public int enable;              // 1 为开放
    public string beginTime;
    public List<string> leftPlatformList = new List<string>();
    public List<string> rightPlatformList = new List<string>();

    /// <summary>
    /// 把 platformID1/platformID2 拆成平台列表
    /// </summary>
    public void InitPlatformList()
    {
        FillPlatformList(leftPlatformList, platformID1);
        FillPlatformList(rightPlatformList, platformID2);
    }

    private static void FillPlatformList(List<string> list, string platformIds)
    {
        // The list is cleared first, so calling InitPlatformList again replaces the entries
        // instead of appending to them; a null or empty string leaves the list empty.
        list.Clear();
        if (string.IsNullOrEmpty(platformIds))
            return;
        foreach (string id in platformIds.Split(','))
        {
            string platform = id.Trim();
            if (platform.Length > 0 && !list.Contains(platform))
                list.Add(platform);
        }
    }
}
