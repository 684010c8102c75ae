/*
 * Collects the rewards from one grant, plus any duplicate heroes turned into soul counts.
 */
using System.Collections.Generic;

/// <summary>
/// 一次获得的全部奖励, 以及已有武将转换成的英魂.
/// </summary>
public class RewardDataObject
{
    public List<RewardData> rewardList = new List<RewardData>();
    public List<ConvertedHeroSoulData> convertedHeroSoulList = new List<ConvertedHeroSoulData>();
}
