/*
 * Shows the soldier in one battle slot, or an empty placeholder, and redraws when that soldier's
 * population changes.
 */
using UnityEngine;

/// <summary>
/// 出战位置上的一种兵：图标、名字、数量；没有兵时显示空位
/// </summary>
public class BattleArmyItem : MonoBehaviour
{
    public UISprite armyIcon;
    public UILabel nameLabel;
    public UILabel countLabel;
    public GameObject emptyObject;

    private Soldier mSoldier;

    public Soldier Soldier
    {
        get
        {
            return mSoldier;
        }
        set
        {
            // The handler moves from the old soldier to the new one, so only the current soldier
            // triggers redraws.
            if (mSoldier != null)
            {
                mSoldier.Event_PopulationCountChanged_NoParameter -= Refresh;
            }
            mSoldier = value;
            if (mSoldier != null)
            {
                mSoldier.Event_PopulationCountChanged_NoParameter += Refresh;
            }
            Refresh();
        }
    }

    public void Refresh()
    {
        bool hasSoldier = mSoldier != null;
        emptyObject.SetActive(!hasSoldier);
        armyIcon.gameObject.SetActive(hasSoldier);
        nameLabel.text = hasSoldier ? mSoldier.SimpleNameText : string.Empty;
        countLabel.text = hasSoldier ? mSoldier.PopulationCount.ToString() : string.Empty;
        // The sprite name is set only when a soldier exists; an empty slot keeps the hidden icon's
        // previous sprite.
        if (hasSoldier)
        {
            armyIcon.spriteName = mSoldier.SpriteNameText;
        }
    }

    void OnDestroy()
    {
        // Clearing through the setter removes the population subscription.
        Soldier = null;
    }
}
