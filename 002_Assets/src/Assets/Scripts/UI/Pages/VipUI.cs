/*
 * Shows the player's VIP level, a progress bar toward the next level, and one gift item for each
 * VIP level listed in Player.VipGiftDict. Init subscribes to the player's VIP experience and level
 * events, so the header stays current while the page is open. The gift items are built once, on
 * the first show, and the header is recomputed on every show. Claiming a gift sends a request, and
 * the gift is marked as gained only after the server replies with success.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJson;
using SLGSanGuo.DataClass;

/// <summary>
/// VIP 特权: 当前VIP等级与经验, 各等级特权说明和等级礼包的领取
/// </summary>
public class VipUI : BaseUI
{
    #region 字段
    public VipItem vipItem;
    public UILabel vipExpLabel;
    public UISlider vipExpSlider;
    public UIGrid grid;
    public VipInfoItem vipInfoItemPrefab;

    /// <summary>
    /// Filled once by CreateVipInfoItems; a non-empty list means the items already exist.
    /// </summary>
    private List<VipInfoItem> vipInfoItemList = new List<VipInfoItem>();
    #endregion

    #region 方法
    void Start()
    {
        UISystem.Instance.vipUI = this;
        pageGameObject.SetActive(false);
    }

    public void Init()
    {
        Player.Instance.Event_VipExpChanged += UpdateVipInfo;
        Player.Instance.Event_VipLevelChanged += UpdateVipInfo;
    }

    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        base.SetPageVisible(visible, popStackCount, changeVisibleCount);
        if (visible)
        {
            if (vipInfoItemList.Count == 0)
            {
                CreateVipInfoItems();
            }
            UpdateVipInfo();
        }
    }

    /// <summary>
    /// 每个有礼包的VIP等级一项
    /// </summary>
    void CreateVipInfoItems()
    {
        foreach (VipData vipData in DataManager.GetVipDatas().list)
        {
            // Level 0 and levels without a gift entry get no item.
            if (vipData.VIP <= 0 || !Player.VipGiftDict.ContainsKey(vipData.VIP))
            {
                continue;
            }
            GameObject go = NGUITools.AddChild(grid.gameObject, vipInfoItemPrefab.gameObject);
            go.SetActive(true);
            VipInfoItem item = go.GetComponent<VipInfoItem>();
            item.Init(vipData.VIP);
            vipInfoItemList.Add(item);
        }
        grid.Reposition();
    }

    /// <summary>
    /// VIP等级与距下一级的经验
    /// </summary>
    void UpdateVipInfo()
    {
        vipItem.VipLevel = Player.Vip;
        VipData next = DataManager.GetVipData(Player.Vip + 1);
        // With no data for the next level the player is treated as at the top: the label shows the
        // raw experience and the bar is full.
        if (next == null)
        {
            vipExpLabel.text = Player.VipExp.ToString();
            vipExpSlider.value = 1f;
            return;
        }
        VipData current = DataManager.GetVipData(Player.Vip);
        // The bar measures progress within the current level; for example a current threshold of
        // 100, next of 500 and experience 300 gives (300-100)/(500-100) = 0.5.
        int from = current != null ? current.VIPExp : 0;
        vipExpLabel.text = string.Format("{0}/{1}", Player.VipExp, next.VIPExp);
        // When the next threshold is not above the current one, the bar is set to full, so the
        // division by zero or a negative range never happens.
        vipExpSlider.value = next.VIPExp > from ? Mathf.Clamp01((Player.VipExp - from) / (float)(next.VIPExp - from)) : 1f;
    }

    /// <summary>
    /// 领取VIP等级礼包
    /// </summary>
    public void GainVipGift(int vipLevel)
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        VipGift gift;
        // No request is sent for an unknown level, a gift already gained, or a level above the
        // player's VIP.
        if (!Player.VipGiftDict.TryGetValue(vipLevel, out gift) || gift.Gained || Player.Vip < vipLevel)
        {
            return;
        }
        // The lambda captures this level's gift object, so the callback marks the right gift even
        // if other claims are in flight.
        NetworkManager.GainVipGift(vipLevel, data => GainVipGiftCallback(gift, data));
    }

    public void ButtonCloseOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        SetPageVisible(false);
    }
    #endregion

    #region 回调函数
    void GainVipGiftCallback(VipGift gift, JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("GainVipGiftCallback --------------- with code:{0} data:{1}", code, data));
        if (code == NetworkManager.CODE_OK)
        {
            gift.Gained = true;
            // The gift is marked gained on success even when the reply has no reward, and then no
            // dialog is shown.
            if (data.ContainsKey("reward"))
            {
                UISystem.ShowRewardDialog(LocalizationTool.GetText("receive"), LocalizationTool.GetText("confirm"),
                    ItemHelper.ReceiveItems(data["reward"] as JsonObject, false, true));
            }
        }
    }
    #endregion
}
