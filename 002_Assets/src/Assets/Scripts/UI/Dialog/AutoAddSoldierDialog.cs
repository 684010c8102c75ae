/*
 * Works out how many soldiers of one type can be added in one go and shows that count, with the
 * total resource cost, in a confirm dialog. The limit is the smallest of three things: free
 * barracks space, idle civilians, and each required resource divided by its per-soldier amount.
 * CurrentSoldier and CanAddSoldierCount keep the result for the code that handles the
 * confirmation.
 */
using UnityEngine;
using System.Text;

/// <summary>
/// 一键补兵：算出兵营空位、空闲人口和资源够补多少兵，显示花费，确认后由调用者发请求
/// </summary>
public class AutoAddSoldierDialog : AutoDialog
{
    private Soldier mCurrentSoldier;
    private int mCanAddSoldierCount;

    public Soldier CurrentSoldier
    {
        get { return mCurrentSoldier; }
    }

    /// <summary>
    /// 这次最多能补的兵数（空位、人口和资源都够）
    /// </summary>
    public int CanAddSoldierCount
    {
        get { return mCanAddSoldierCount; }
    }

    public void SetContent(SoldierId whichId)
    {
        mCurrentSoldier = GameSystem.Soldiers[whichId];
        // 每个兵占一个空闲人口
        int count = Mathf.Min(Mathf.Max(0, mCurrentSoldier.MaxSoldierCount - mCurrentSoldier.PopulationCount), GameSystem.GetResourceCount(ResourceId.Civilian));
        // The cost lists are walked in parallel and stop at the shorter one.
        for (int i = 0; i < mCurrentSoldier.requiredResourceId.Count && i < mCurrentSoldier.requiredResourceAmount.Count; i++)
        {
            int amount = mCurrentSoldier.requiredResourceAmount[i];
            if (amount > 0)
            {
                // Integer division rounds down: 250 of a resource at 100 each allows at most 2.
                // Zero amounts are skipped, which keeps the division from dividing by zero.
                count = Mathf.Min(count, GameSystem.GetResourceCount(mCurrentSoldier.requiredResourceId[i]) / amount);
            }
        }
        mCanAddSoldierCount = count;

        StringBuilder content = new StringBuilder(string.Format(LocalizationTool.GetText("auto_add_soldier_"), mCurrentSoldier.SimpleNameText, count));
        for (int i = 0; i < mCurrentSoldier.requiredResourceId.Count && i < mCurrentSoldier.requiredResourceAmount.Count; i++)
        {
            if (mCurrentSoldier.requiredResourceAmount[i] > 0 && count > 0)
            {
                content.AppendFormat("\n{0} x{1}", GameSystem.Resources[mCurrentSoldier.requiredResourceId[i]].NameText, mCurrentSoldier.requiredResourceAmount[i] * count);
            }
        }
        // When nothing can be added, the dialog offers only a single Yes button.
        SetContent(mCurrentSoldier.NameText, content.ToString(), count > 0 ? ConfirmStyle.YesNo : ConfirmStyle.Yes);
        Show(true);
    }
}
