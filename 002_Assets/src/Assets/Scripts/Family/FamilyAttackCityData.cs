/*
 * Pairs a city id with a city type; both are set by the only constructor and stay public and
 * writable afterwards.
 */
using DataCenter;

/// <summary>
/// 家族攻城数据
/// </summary>
public class FamilyAttackCityData{

    #region Variables

    public int cityId;              //日常要攻打的城市
    public int type;                //城市类型  主城还是分城

    #endregion

    #region Functions

    public FamilyAttackCityData(int pCityId, int pType)
    {
        cityId = pCityId;
        type = pType;
    }

    #endregion
}
