/*
 * Fills one row of the recharge ranking. Ranks from 1 to topRankSpriteNames.Length show a trophy
 * sprite chosen by rank. Any other rank shows its number as text.
 */
using UnityEngine;

/// <summary>
/// 充值活动排行的一行：名次（前三名用奖杯图片）、玩家名、充值积分
/// </summary>
public class RechargeActivityRankItem : MonoBehaviour
{
    public UISprite rankSprite;
    public UILabel rankLabel;
    public UILabel nameLabel;
    public UILabel payLabel;

    /// <summary>
    /// 前三名的名次图片
    /// </summary>
    public string[] topRankSpriteNames = new string[0];

    public void SetContent(int rank, string playerName, int currPay)
    {
        // With three sprite names, rank 2 uses topRankSpriteNames[1], while rank 0, negative ranks
        // and rank 4 fall back to the label. An empty array turns every rank into a label.
        bool hasRankSprite = rank >= 1 && rank <= topRankSpriteNames.Length;
        rankSprite.gameObject.SetActive(hasRankSprite);
        rankLabel.gameObject.SetActive(!hasRankSprite);
        if (hasRankSprite)
        {
            rankSprite.spriteName = topRankSpriteNames[rank - 1];
        }
        rankLabel.text = rank.ToString();
        nameLabel.text = playerName;
        payLabel.text = currPay.ToString();
    }
}
