/*
 * Plain data: a storage's type and id plus the hero ids saved for it.
 */
using System.Collections.Generic;

/// <summary>
/// 武将阵容: 为一个存放处(军队或建筑)预先保存的一组武将.
/// </summary>
public class HeroGroup
{
    public HeroStorageType heroStorageType;
    public int storageId;
    public List<HeroId> heroIdList = new List<HeroId>();
}
