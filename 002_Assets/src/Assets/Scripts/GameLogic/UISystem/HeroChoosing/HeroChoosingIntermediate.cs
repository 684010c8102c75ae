using GOLib;
using UnityEngine;

/// <summary>
/// 本类是 hero 和 Item 的中介
/// 1：每一个 Hero项会保心一个 本项引用，
/// 2:  每个 Item 初始化时，会引用一个 本项。
/// 3:  当 Item 通过 鼠标事件 更改 Item 的选中状态 时，会 通知 本项。通过本项间接 告知 持有Hero的人 状态已更改
/// </summary>
public class HeroChoosingIntermediate 
{
    /// <summary>
    /// 是否选中
    /// </summary>
    bool isSelected;
    /// <summary>
    /// 英雄
    /// </summary>
    Hero hero;

    /// <summary>
    /// 选中状态 通知 持有者
    /// </summary>
    public System.Action Event_SelectedState_Changed = () => { }; 


    #region Control logic

    /// <summary>
    /// 刷新状态
    /// </summary>
    public bool IsSelected
    {
        get { return isSelected; }
        set
        {
            isSelected = value;

            //通知 Hero 更改
            Event_SelectedState_Changed();
        }
    }

    /// <summary>
    /// 刷新英雄
    /// </summary>
    public Hero Hero
    {
        get { return hero; }
        set
        {
            // Clears the old hero's back-reference first, so a hero never points at an
            // intermediate that no longer holds it.
            if (hero != null)
            {
                hero.heroChoosingIntermediate = null;
            }

            hero = value;

            if (hero != null)
            {
                hero.heroChoosingIntermediate = this;
            }
        }
    }

    #endregion
}
