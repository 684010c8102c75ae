using UnityEngine;
using System;

/// <summary>
/// 所有界面（页面）的基类：显示/隐藏页面，并把页面压入/弹出 UISystem 的页面栈。
/// </summary>
public class BaseUI : MonoBehaviour
{
    /// <summary>
    /// 页面根节点，显示/隐藏时激活/关闭它
    /// </summary>
    public GameObject pageGameObject;

    #region Events

    /// <summary>
    /// 页面被激活或失活（入栈、出栈）时触发，用 IsVisible 区分
    /// </summary>
    public Action<BaseUI> Event_BeActive;

    /// <summary>
    /// 页面进入页面栈
    /// </summary>
    public Action<BaseUI> Event_EnterQueue;

    /// <summary>
    /// 页面离开页面栈
    /// </summary>
    public Action<BaseUI> Event_QuitQueue;

    /// <summary>
    /// 询问页面能否出栈，任何一个处理返回 false 都不出栈
    /// </summary>
    public Func<BaseUI, bool> Event_CanQuitQueue;

    /// <summary>
    /// 页面被关闭（SetPageVisible(false)）
    /// </summary>
    public Action Event_Page_Close;

    #endregion

    /// <summary>
    /// 页面是否正在显示
    /// </summary>
    public virtual bool IsVisible
    {
        get
        {
            return pageGameObject != null && pageGameObject.activeSelf;
        }
    }

    /// <summary>
    /// 显示或隐藏页面。
    /// visible: 显示时入栈（已在栈内则移到栈顶），隐藏时出栈；
    /// popStackCount: 关闭时在本页之后再从栈顶弹出的缓存页面个数；
    /// changeVisibleCount: 界面内部计数器的切换次数，由子类记录（如 GiftBagUI 载入图集后原样转回），基类不使用。
    /// </summary>
    public virtual void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        if (visible)
        {
            UISystem.PushPage(this);
        }
        else
        {
            UISystem.PopPage(this);
            if (pageGameObject != null && pageGameObject.activeSelf)
            {
                // 栈为空时 PopPage 不处理，这里保证页面被隐藏
                pageGameObject.SetActive(false);
            }
            for (int i = 0; i < popStackCount && UISystem.PageCount > 0; i++)
            {
                UISystem.PopTopPage();
            }
            if (Event_Page_Close != null)
            {
                Event_Page_Close();
            }
        }
    }

    /// <summary>
    /// 以本页面为参数触发事件
    /// </summary>
    public void FireEvent(Action<BaseUI> evt)
    {
        if (evt != null)
        {
            evt(this);
        }
    }

    /// <summary>
    /// 询问所有处理者，全部同意（或没有处理者）才返回 true
    /// </summary>
    public bool FireCanEvent(Func<BaseUI, bool> evt)
    {
        bool can = true;
        if (evt != null)
        {
            foreach (Func<BaseUI, bool> handler in evt.GetInvocationList())
            {
                can &= handler(this);
            }
        }
        return can;
    }
}
