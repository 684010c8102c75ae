/*
 * Shows one soldier type's icon, name, level, population over capacity and battle-position mark,
 * and keeps them current. Assigning Soldier moves three event subscriptions (population, capacity
 * and invade selection) from the old soldier to the new one, then redraws. Refresh is the shared
 * redraw and does nothing while no soldier is set.
 */
using UnityEngine;

/// <summary>
/// 军团界面里的一种兵：图标、名字、等级、数量/上限、是否在出战阵位（点击与上阵按钮由 ArmyGroupUI 注册）
/// </summary>
public class ArmyGroupItem : MonoBehaviour
{
    public UISprite iconSprite;
    public UILabel nameLabel;
    public UILabel levelLabel;
    public UILabel countLabel;
    public GameObject battlePosButton;
    public GameObject battlePosMark;

    private Soldier mSoldier;

    public Soldier Soldier
    {
        get
        {
            return mSoldier;
        }
        set
        {
            // Handlers are removed from the previous soldier first, so a replaced soldier no
            // longer redraws this item.
            if (mSoldier != null)
            {
                mSoldier.Event_PopulationCountChanged_NoParameter -= Refresh;
                mSoldier.Event_MaxSoldierCount_Changed -= Refresh;
                mSoldier.InvadeSoldierStorage.Event_IsSelected_Changed -= Refresh;
            }
            mSoldier = value;
            if (mSoldier != null)
            {
                mSoldier.Event_PopulationCountChanged_NoParameter += Refresh;
                mSoldier.Event_MaxSoldierCount_Changed += Refresh;
                mSoldier.InvadeSoldierStorage.Event_IsSelected_Changed += Refresh;
            }
            Refresh();
        }
    }

    public void Refresh()
    {
        if (mSoldier == null)
        {
            return;
        }
        iconSprite.spriteName = mSoldier.SpriteNameText;
        nameLabel.text = mSoldier.SimpleNameText;
        levelLabel.text = string.Format(LocalizationTool.GetText("level_"), mSoldier.DisplayLevel);
        countLabel.text = string.Format("{0}/{1}", mSoldier.PopulationCount, mSoldier.MaxSoldierCount);
        battlePosMark.SetActive(mSoldier.InvadeSoldierStorage.IsSelected);
    }

    /// <summary>
    /// Also redraws whenever the item becomes active.
    /// </summary>
    void OnEnable()
    {
        Refresh();
    }

    void OnDestroy()
    {
        // Going through the setter with null removes all three subscriptions from the soldier's
        // events.
        Soldier = null;
    }
}
