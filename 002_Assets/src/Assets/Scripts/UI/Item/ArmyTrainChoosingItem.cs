/*
 * Displays one soldier type and, on click, hands it to the shared choosing page unless that page
 * marks it as already used. The used state is read from the page every time, so both Refresh and
 * clicks reflect the page's current EnterType and UsedSoldierDict.
 */
using UnityEngine;

/// <summary>
/// 选兵界面里的一种兵，点击后把它交给 ArmyTrainChoosingUI（练兵或家族战队配置）；
/// 家族战队配置时已用过的兵种显示为已使用，不能再选
/// </summary>
public class ArmyTrainChoosingItem : MonoBehaviour
{
    public UISprite iconSprite;
    public UILabel nameLabel;
    public UILabel levelLabel;
    public UILabel countLabel;
    public GameObject usedObject;

    private Soldier mSoldier;

    public Soldier Soldier
    {
        get
        {
            return mSoldier;
        }
        set
        {
            // There is no event subscription here, so the labels only change on Refresh or
            // OnEnable.
            mSoldier = value;
            Refresh();
        }
    }

    private bool IsUsed
    {
        get
        {
            ArmyTrainChoosingUI page = UISystem.Instance.armyTrainChoosingUI;
            // A soldier counts as used only when EnterType is 1, the dictionary exists and the
            // soldier's Id is a key in it.
            return page.EnterType == 1 && page.UsedSoldierDict != null && page.UsedSoldierDict.ContainsKey(mSoldier.Id);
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
        countLabel.text = mSoldier.PopulationCount.ToString();
        usedObject.SetActive(IsUsed);
    }

    void OnEnable()
    {
        Refresh();
    }

    public void ItemOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // The click sound plays even when the click is then ignored.
        if (mSoldier == null || IsUsed)
        {
            return;
        }
        UISystem.Instance.armyTrainChoosingUI.SetSoldierForResult(mSoldier);
    }
}
