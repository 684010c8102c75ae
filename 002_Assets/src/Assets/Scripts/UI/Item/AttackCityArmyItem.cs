/*
 * Shows one marching troop in the city-attack screens and counts down its arrival every frame.
 * SetMyArmyInfoContent stores the troop's fields, fills the labels and draws the first countdown.
 * Update then redraws the countdown from the server clock while a positive arrival time is set.
 * ExpectArriveTime projects the arrival after speed-up props are used. The click handlers pass
 * this item on to a PreAttackCityDetailContent parent, the attack-city screen, or the
 * Event_HeadIconOnClick subscriber.
 */
using UnityEngine;
using System;

/// <summary>
/// 攻城界面里的一支部队：玩家头像、名字、家族、战力、顺序、到达时间；
/// 可被选中（selectButton，城门部队列表里的点击交给攻城界面），点击头像交给攻城界面处理
/// </summary>
public class AttackCityArmyItem : MonoBehaviour
{
    public HeadIconForScaleItem headIconItem;
    public UILabel orderLabel;
    public UILabel nameLabel;
    public UILabel familyLabel;
    public UILabel fightForceLabel;
    public UILabel arriveTimeLabel;
    public GameObject attackFlagObject;
    public UIButtonStateEx selectButton;

    /// <summary>
    /// Invoked with this item by HeadIconOnClick. When it is null, a click only plays the sound.
    /// </summary>
    public Action<AttackCityArmyItem> Event_HeadIconOnClick;

    private int mOrder;
    private int mServerId;
    private int mPeerUid;
    private int mTroopId;
    private string mPlayerName = string.Empty;
    private int mIconId;
    private int mFightForce;
    private long mArriveTimeStamp;
    private string mFamilyName = string.Empty;
    private bool mIsAttackArmy;

    #region Properties

    public int Order { get { return mOrder; } }
    public int ServerId { get { return mServerId; } }
    public int PeerUid { get { return mPeerUid; } }
    public int TroopId { get { return mTroopId; } }
    public string PlayerName { get { return mPlayerName; } }
    public int IconId { get { return mIconId; } }
    public int FightForce { get { return mFightForce; } }

    /// <summary>
    /// 到达时间（服务器时间，毫秒）
    /// </summary>
    public long ArriveTimeStamp { get { return mArriveTimeStamp; } }
    public string FamilyName { get { return mFamilyName; } }
    public bool IsAttackArmy { get { return mIsAttackArmy; } }

    #endregion

    public void SetMyArmyInfoContent(int order, int serverId, int peerUid, int troopId, string playerName, int iconId, int fightForce, long arriveTimeStamp, string familyName, bool isAttackArmy)
    {
        mOrder = order;
        mServerId = serverId;
        mPeerUid = peerUid;
        mTroopId = troopId;
        // Null names are stored as empty strings, so the labels and properties never receive null.
        mPlayerName = playerName ?? string.Empty;
        mIconId = iconId;
        mFightForce = fightForce;
        mArriveTimeStamp = arriveTimeStamp;
        mFamilyName = familyName ?? string.Empty;
        mIsAttackArmy = isAttackArmy;

        orderLabel.text = mOrder.ToString();
        nameLabel.text = mPlayerName;
        familyLabel.text = mFamilyName;
        fightForceLabel.text = mFightForce.ToString();
        attackFlagObject.SetActive(mIsAttackArmy);
        headIconItem.HeadIconId = mIconId;
        UpdateArriveTime();
    }

    /// <summary>
    /// 部队是否已经到达
    /// </summary>
    public bool CheckArrived()
    {
        // Equality already counts as arrived, the same boundary at which the countdown switches to
        // the arrived text.
        return GameSystem.GetCurrentServerTimeLong() >= mArriveTimeStamp;
    }

    /// <summary>
    /// 使用 propCount 个行军加速道具后的预计到达时间文字；isAtOnce 为 true 表示可立即到达
    /// </summary>
    public string ExpectArriveTime(int propCount, out bool isAtOnce)
    {
        Prop prop = GameSystem.Props[PropId.MovingAccelerationProp];
        // Each prop subtracts its PropData.Value in seconds, converted to milliseconds. With
        // 300000 ms left and a Value of 60, 5 props leave 0, so isAtOnce is true. The long cast
        // keeps the product in long arithmetic.
        long leftMillis = mArriveTimeStamp - GameSystem.GetCurrentServerTimeLong() - (long)propCount * prop.PropData.Value * 1000L;
        isAtOnce = leftMillis <= 0;
        if (isAtOnce)
        {
            return LocalizationTool.GetText("arrived");
        }
        return FormatLeftTime(leftMillis);
    }

    private static string FormatLeftTime(long leftMillis)
    {
        long seconds = leftMillis / 1000L;
        // Splits whole seconds into days, hours, minutes and seconds: 90061 s gives 1, 1, 1, 1.
        // Sub-second remainders are dropped.
        return string.Format(LocalizationTool.GetText("time_style_ddhhmmss_"), seconds / 86400L, seconds / 3600L % 24, seconds / 60L % 60, seconds % 60);
    }

    private void UpdateArriveTime()
    {
        long leftMillis = mArriveTimeStamp - GameSystem.GetCurrentServerTimeLong();
        arriveTimeLabel.text = leftMillis <= 0 ? LocalizationTool.GetText("arrived") : FormatLeftTime(leftMillis);
    }

    void Update()
    {
        // A timestamp of 0 or less leaves the label as it was last drawn.
        if (mArriveTimeStamp > 0)
        {
            UpdateArriveTime();
        }
    }

    public void HeadIconOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        if (Event_HeadIconOnClick != null)
        {
            Event_HeadIconOnClick(this);
        }
    }

    public void SelectButtonOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // When the item is nested under a PreAttackCityDetailContent, the selection goes there;
        // otherwise it goes to the attack-city screen's gate army handler.
        PreAttackCityDetailContent content = GetComponentInParent<PreAttackCityDetailContent>();
        if (content != null)
        {
            content.SetCurrentSelectedItem(this);
        }
        else
        {
            UISystem.Instance.attackCityUI.GateArmyItemOnClick(this);
        }
    }
}
