/*
 * Shows one family red packet and manages its expandable list of receivers. Reset binds a giver
 * and silently collapses any previous expansion. Receiving calls the server, updates the giver's
 * counts locally and, if the list is expanded, reloads the details. Expanding fetches the
 * receivers, lays out pooled rows from FamilyMoneyPacketContent at fixed heights, and reports the
 * height change so the content can shift the items below. Collapsing returns the rows to the pool
 * and reports the shrink. For the last item, UpdateBounds enlarges boundsWidget instead.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJson;

/// <summary>
/// 家族红包列表的一项：发红包的人、留言、已领/总数；可以领取，也可以展开查看谁领了多少。
/// 展开/收起时通知 FamilyMoneyPacketContent 移动后面的项。
/// </summary>
public class MoneyPacketGiverItem : MonoBehaviour
{
    public HeadIconForScaleItem headIconItem;
    public VipItem vipItem;
    public UILabel nameLabel;
    public UILabel msgLabel;
    public UILabel timeLabel;
    public UILabel countLabel;
    public GameObject receiveButton;
    public GameObject receivedObject;
    public GameObject expandArrow;
    public Transform receiverRoot;

    /// <summary>
    /// 项的范围（最后一项展开时把领取者也包进来，滚动区域才够）
    /// </summary>
    public UIWidget boundsWidget;

    public float receiverItemHeight = 70f;
    public float moveTime = 0.2f;

    private MoneyPacketGiver mMoneyPacketGiver;
    private List<MoneyPacketReceiverItem> mReceiverItemList = new List<MoneyPacketReceiverItem>();
    private bool mIsExpand = false;
    private bool mIsLastItem = false;
    /// <summary>
    /// Stays -1 until UpdateBounds first records the widget's starting height.
    /// </summary>
    private int mBoundsOriginHeight = -1;
    /// <summary>
    /// Set by Reset to the current position and by OnNotifyMove to the tween target, so it holds
    /// the destination before any tween finishes.
    /// </summary>
    private Vector3 mLastPosition;

    public MoneyPacketGiver MoneyPacketGiver
    {
        get { return mMoneyPacketGiver; }
    }

    /// <summary>
    /// 最近一次移动的目标位置
    /// </summary>
    public Vector3 LastPosition
    {
        get { return mLastPosition; }
    }

    public void Reset(MoneyPacketGiver giver)
    {
        // Collapsing without notify recycles the rows but does not ask the content to move other
        // items.
        Collapse(false);
        mMoneyPacketGiver = giver;
        // Cleared so that a reused item only enlarges its bounds after MakeTheLastItemSuitable is
        // called again.
        mIsLastItem = false;
        mLastPosition = transform.localPosition;

        headIconItem.HeadIconId = giver.headIconId;
        vipItem.VipLevel = giver.vipLevel;
        nameLabel.text = giver.playerName;
        msgLabel.text = giver.msg;
        // giver.time is milliseconds since the Unix epoch. The epoch is converted to local time
        // first, so the label shows local clock time.
        System.DateTime time = new System.DateTime(1970, 1, 1).ToLocalTime().AddMilliseconds(giver.time);
        timeLabel.text = time.ToString("MM/dd HH:mm");
        UpdateReceiveState();
    }

    private void UpdateReceiveState()
    {
        countLabel.text = string.Format("{0}/{1}", mMoneyPacketGiver.receivedMoneyPacketCount, mMoneyPacketGiver.totalMoneyPacketCount);
        receiveButton.SetActive(mMoneyPacketGiver.canReceived);
        receivedObject.SetActive(mMoneyPacketGiver.isSlefReceived);
    }

    /// <summary>
    /// 最后一项展开时没有后面的项可推，改为把自己的范围撑大
    /// </summary>
    public void MakeTheLastItemSuitable()
    {
        mIsLastItem = true;
        UpdateBounds();
    }

    public void OnNotifyMove(Vector3 position)
    {
        mLastPosition = position;
        // LastPosition already holds the target while the tween runs over moveTime seconds.
        TweenPosition.Begin(gameObject, moveTime, position);
    }

    #region Receive

    public void ReceiveButtonOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // Ignores clicks when no giver is bound or it can no longer be received.
        if (mMoneyPacketGiver != null && mMoneyPacketGiver.canReceived)
        {
            NetworkManager.ReceiveFamilyMoneyPacket(mMoneyPacketGiver.packetId, ReceiveFamilyMoneyPacketCallback);
        }
    }

    private void ReceiveFamilyMoneyPacketCallback(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("ReceiveFamilyMoneyPacketCallback --------------- with code:{0} data:{1}", code, data));
        if (code == NetworkManager.CODE_OK)
        {
            int amount = Convert.ToInt32(data["num"]);
            // leftDiamond is optional, and only a value that is present overwrites Player.YuanBao.
            if (data.ContainsKey("leftDiamond"))
            {
                Player.YuanBao = Convert.ToInt32(data["leftDiamond"]);
            }
            // The giver is updated locally instead of being fetched again: one more packet is
            // counted and the receive button is hidden.
            mMoneyPacketGiver.isSlefReceived = true;
            mMoneyPacketGiver.canReceived = false;
            mMoneyPacketGiver.receivedMoneyPacketCount++;
            UpdateReceiveState();
            UISystem.ShowDialog(string.Format(LocalizationTool.GetText("receive_money_packet_success_"), amount), null, ConfirmStyle.NoButton, XiaoChanStyle.auto);
            // An expanded list is reloaded so the new receiver appears in it.
            if (mIsExpand)
            {
                RequestDetail();
            }
        }
    }

    #endregion

    #region Expand

    public void ExpandButtonOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        if (mIsExpand)
        {
            Collapse(true);
        }
        else if (mMoneyPacketGiver != null)
        {
            RequestDetail();
        }
    }

    private void RequestDetail()
    {
        NetworkManager.GetFamilyMoneyPacketDetailInfo(mMoneyPacketGiver.packetId, GetFamilyMoneyPacketDetailInfoCallback);
    }

    private void GetFamilyMoneyPacketDetailInfoCallback(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("GetFamilyMoneyPacketDetailInfoCallback --------------- with code:{0} data:{1}", code, data));
        // A failed request, or an item with no giver, leaves the current expansion untouched.
        if (code != NetworkManager.CODE_OK || mMoneyPacketGiver == null)
        {
            return;
        }
        // The giver's receiver list is rebuilt in place from the response, then sorted.
        mMoneyPacketGiver.receiverList.Clear();
        foreach (JsonObject item in data["list"] as JsonArray)
        {
            MoneyPacketReceiver receiver = new MoneyPacketReceiver();
            receiver.playerId = Convert.ToInt32(item["uid"]);
            receiver.playerName = Convert.ToString(item["nick"]);
            receiver.headIconId = Convert.ToInt32(item["headIcon"]);
            receiver.vipLevel = Convert.ToInt32(item["vip"]);
            receiver.ReceivedTime = Convert.ToInt64(item["trecv"]);
            receiver.gainedMoneyAmount = Convert.ToInt32(item["num"]);
            mMoneyPacketGiver.receiverList.Add(receiver);
        }
        mMoneyPacketGiver.SortReceiverList();
        Expand();
    }

    private void Expand()
    {
        // The old height matters when an already expanded list is refreshed: 3 rows growing to 4
        // reports +70 with the default row height.
        float oldHeight = mIsExpand ? mReceiverItemList.Count * receiverItemHeight : 0f;
        RecycleReceiverItems();
        List<MoneyPacketReceiver> receivers = mMoneyPacketGiver.receiverList;
        for (int i = 0; i < receivers.Count; i++)
        {
            MoneyPacketReceiverItem item = FamilyMoneyPacketContent.Instance.GetAvailableMoneyPacketReceiverItem(receiverRoot);
            // Rows stack downward from receiverRoot, each receiverItemHeight apart.
            item.transform.localPosition = new Vector3(0f, -i * receiverItemHeight, 0f);
            item.Reset(receivers[i]);
            mReceiverItemList.Add(item);
        }
        mIsExpand = true;
        expandArrow.transform.localEulerAngles = new Vector3(0f, 0f, 180f);
        float newHeight = receivers.Count * receiverItemHeight;
        // Equal heights skip the notification, for example when an unchanged list is reloaded.
        if (newHeight != oldHeight)
        {
            // Passes whether the item grew, together with newHeight minus oldHeight.
            FamilyMoneyPacketContent.Instance.OnOneGiverItemStateReadyToChange(this, newHeight > oldHeight, newHeight - oldHeight);
        }
        UpdateBounds();
    }

    /// <summary>
    /// 收起领取者列表；notify 时让后面的项移回来
    /// </summary>
    private void Collapse(bool notify)
    {
        if (!mIsExpand)
        {
            return;
        }
        // The height has to be measured before recycling empties the row list.
        float height = mReceiverItemList.Count * receiverItemHeight;
        RecycleReceiverItems();
        mIsExpand = false;
        expandArrow.transform.localEulerAngles = Vector3.zero;
        // An expansion with no receivers has zero height, so nothing is reported for it.
        if (notify && height > 0f)
        {
            FamilyMoneyPacketContent.Instance.OnOneGiverItemStateReadyToChange(this, false, height);
        }
        UpdateBounds();
    }

    private void RecycleReceiverItems()
    {
        foreach (MoneyPacketReceiverItem item in mReceiverItemList)
        {
            FamilyMoneyPacketContent.Instance.RecycleUnusedMoneyPacketReceiverItem(item);
        }
        mReceiverItemList.Clear();
    }

    private void UpdateBounds()
    {
        if (mBoundsOriginHeight < 0)
        {
            // The first call stores the widget's starting height, and later calls add to that
            // rather than to an already enlarged height.
            mBoundsOriginHeight = boundsWidget.height;
        }
        // Extra height applies only to an expanded last item: 5 receivers at 70 add 350.
        int extra = mIsLastItem && mIsExpand ? Mathf.RoundToInt(mReceiverItemList.Count * receiverItemHeight) : 0;
        boundsWidget.height = mBoundsOriginHeight + extra;
    }

    #endregion
}
