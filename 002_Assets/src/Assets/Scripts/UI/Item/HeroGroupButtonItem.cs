/*
 * Drives one tab button for a hero group, showing the same text on its pressed and unpressed
 * labels. Setting either Index or HeroGroupName redraws the labels. A custom name wins; otherwise
 * a localized default is numbered from the index, with indexes past the regular group count
 * numbered as building groups. A click switches the hero group UI to this index.
 */
using UnityEngine;
using System;

public class HeroGroupButtonItem : MonoBehaviour
{
    public UILabel pressedLabel;
    public UILabel unpressedLabel;
    public UIButtonStateEx button;

    private int index;
    private string heroGroupName = string.Empty;

    /// <summary>
    /// 武将编队索引
    /// </summary>
    /// <value>The index.</value>
    public int Index
    {
        get
        {
            return index;
        }
        set
        {
            index = value;
            this.RefreshLabel();
        }
    }

    /// <summary>
    /// 武将编队名称
    /// </summary>
    /// <value>The name of the hero group.</value>
    public string HeroGroupName
    {
        set
        {
            this.heroGroupName = value;
            this.RefreshLabel();
        }

        get
        {
            return this.heroGroupName;
        }
    }

    private void RefreshLabel()
    {
        if (string.IsNullOrEmpty(this.heroGroupName))
        {
            // Indexes below MAX_HERO_GROUP_COUNT are numbered index + 1. Later ones restart at 1
            // as building groups, so an index equal to the constant shows building group 1.
            if(index < Constant.MAX_HERO_GROUP_COUNT)
            {
                this.pressedLabel.text = string.Format(LocalizationTool.GetText("default_hero_group_name_"), index + 1);
                this.unpressedLabel.text = string.Format(LocalizationTool.GetText("default_hero_group_name_"), index + 1);
            }
            else
            {
                this.pressedLabel.text = string.Format(LocalizationTool.GetText("default_building_hero_group_name_"), index + 1 - Constant.MAX_HERO_GROUP_COUNT);
                this.unpressedLabel.text = string.Format(LocalizationTool.GetText("default_building_hero_group_name_"), index + 1 - Constant.MAX_HERO_GROUP_COUNT);
            }
        }
        else
        {
            this.pressedLabel.text = this.heroGroupName;
            this.unpressedLabel.text = this.heroGroupName;
        }
    }

    public void ItemOnClick()
    {
        UISystem.Instance.heroGroupUI.SwitchToHeroGroup(this.index, true);
    }
}
