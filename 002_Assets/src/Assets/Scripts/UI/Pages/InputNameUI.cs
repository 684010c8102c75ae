/*
 * Sets the player's name, either free during the tutorial's name step or by spending a rename
 * prop. The RenameType and PropId setters update the title and the cost label, and both read
 * IsFreeRename. RenameType should therefore be set before PropId, or the cost label can be wrong.
 * Confirm sends a rename or use-card request, and RenameFinish updates Player and the prop count,
 * and in the free case advances the tutorial.
 */
using System;
using UnityEngine;
using SimpleJson;

/// <summary>
/// 输入名字: 新手取名(免费)或使用改名卡改名, 可随机取名
/// </summary>
public class InputNameUI : BaseUI
{
    #region 字段
    public UIInput nameInput;
    public UILabel titleLabel;
    public UILabel costLabel;

    private RenameType renameType = RenameType.NewName;
    private PropId propId = PropId.RenamingProp;
    #endregion

    #region 属性
    public RenameType RenameType
    {
        get { return renameType; }
        set
        {
            renameType = value;
            titleLabel.text = LocalizationTool.GetText(IsFreeRename ? "input_your_name" : "rename");
        }
    }

    public PropId PropId
    {
        get { return propId; }
        set
        {
            propId = value;
            // Hidden for a free rename. Otherwise it shows the prop name and held count, e.g.
            // "Card x1 (3)". If the prop is not in GameSystem.Props, the label keeps its old text.
            costLabel.gameObject.SetActive(!IsFreeRename);
            if (!IsFreeRename && GameSystem.Props.ContainsKey(propId))
            {
                costLabel.text = string.Format("{0} x1 ({1})", GameSystem.Props[propId].NameText, GameSystem.Props[propId].PropCount);
            }
        }
    }

    /// <summary>
    /// 新手引导中的取名不消耗改名卡
    /// </summary>
    private bool IsFreeRename
    {
        // Needs both the NewName type and the tutorial at its name step. NewName outside that step
        // still costs a prop.
        get { return renameType == RenameType.NewName && TutorialManager.CurrentIndex == TutorialManager.Index_EnterName; }
    }
    #endregion

    #region 方法
    void Start()
    {
        UISystem.Instance.inputNameUI = this;
        pageGameObject.SetActive(false);
    }

    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        base.SetPageVisible(visible, popStackCount, changeVisibleCount);
        if (visible)
        {
            // Prefills the current name each time the page opens.
            nameInput.value = Player.PlayerName;
        }
    }
    #endregion

    #region 回调函数
    public void ButtonRandomNameOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        NetworkManager.RandomName(RandomNameFinish);
    }

    public void ButtonConfirmOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // The name is trimmed, and a blank name is rejected before any request.
        string newName = nameInput.value.Trim();
        if (string.IsNullOrEmpty(newName))
        {
            UISystem.ShowDialog(LocalizationTool.GetText("name_can_not_be_empty"));
            return;
        }
        if (IsFreeRename)
        {
            NetworkManager.Rename(newName, (data) => RenameFinish(data, newName));
        }
        else if (GameSystem.Props.ContainsKey(propId) && GameSystem.Props[propId].PropCount > 0)
        {
            NetworkManager.UseRenameCard(propId, newName, (data) => RenameFinish(data, newName));
        }
        else
        {
            UISystem.ShowDialog(LocalizationTool.GetText("prop_not_enough"));
        }
    }

    public void ButtonCloseOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // During a free rename the button only plays its sound; the page stays until a name is
        // accepted.
        if (!IsFreeRename)
        {
            SetPageVisible(false);
        }
    }

    private void RandomNameFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("RandomNameFinish --------------- with code:{0} data:{1}", code, data));
        if (NetworkManager.CODE_OK == code)
        {
            // Replaces the input with the server's random name. On failure the input is unchanged.
            nameInput.value = data["name"].ToString();
        }
    }

    private void RenameFinish(JsonObject data, string newName)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("RenameFinish --------------- with code:{0} data:{1}", code, data));
        if (NetworkManager.CODE_OK != code)
        {
            // Every failure code shows the same "name is used" text.
            UISystem.ShowDialog(LocalizationTool.GetText("name_is_used"));
            return;
        }
        // Read before the state changes below, so the prop deduction and the tutorial step use the
        // same answer.
        bool wasFree = IsFreeRename;
        Player.PlayerName = newName;
        Player.RenamedTimes++;
        if (!wasFree && GameSystem.Props.ContainsKey(propId))
        {
            // Uses the server's remaining count "num" when present; otherwise it subtracts one
            // locally, e.g. 3 becomes 2.
            GameSystem.Props[propId].PropCount = data.ContainsKey("num") ? Convert.ToInt32(data["num"]) : GameSystem.Props[propId].PropCount - 1;
        }
        SetPageVisible(false);
        if (wasFree)
        {
            TutorialManager.NextStep();
        }
    }
    #endregion
}
