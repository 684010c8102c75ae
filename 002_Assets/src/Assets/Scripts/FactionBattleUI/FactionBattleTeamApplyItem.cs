/*
 * Drives one row in the faction battle team list that works either as a pending join application
 * or as an existing member entry, switched by ShowAgree. Clicks go to the server through
 * NetworkManager, and the reply is handled in a callback on this same row. Approving an applicant
 * refreshes the player's team info and raises Event_AgreeApply with the applicant's uid. Detail
 * requests open the troop detail page from this row's uid, serverId, playerName, head icon and
 * power. Reviving spends a trick prop, then reloads the trick counts and the battle summary.
 */
using System;
using UnityEngine;
using SimpleJson;
using DataCenter;

public class FactionBattleTeamApplyItem : MonoBehaviour
{
    #region Var

    /// <summary>
    /// Raised after the server accepts an approval, with the applicant uid read from the sent
    /// request; the call is skipped when nothing is subscribed.
    /// </summary>
    public Action<string> Event_AgreeApply = null;

    public UISprite background;
    public UILabel playerNameLabel;
    public UILabel powerLabel;

    public HeadIconForScaleItem headIconItem;

    public GameObject buttonAgree;
    public UILabel buttonAgreeLabel;

    public UILabel trickUpLabel;
    public UILabel trickInspireTotalLabel;

    public GameObject headMask;
    public GameObject buttonRevive;
    public UISprite reviveSprite;
    public UISprite reviveHighSprite;
    public UILabel reviveLabel;

    private int inspireTotal = 0;
    private int revived = 0;

    /// <summary>
    /// These four fields are read when requesting or showing troop details, but nothing in this
    /// class assigns them, so they must be filled before the row is clicked.
    /// </summary>
    [HideInInspector] public string uid = string.Empty;
    [HideInInspector] public int serverId = 0;
    [HideInInspector] public string playerName = string.Empty;
    [HideInInspector] public int power = 0;

    /// <summary>
    /// Set only by ShowAgree. When true, the button approves the application; when false, both the
    /// row and the button request details.
    /// </summary>
    private bool isApplyItem = false;

    /// <summary>
    /// A value above zero paints the revive widgets grey with the already-revived text; zero or
    /// less paints them red with the not-yet text. The button is shown only when the map cell at
    /// the player's own site position has strongholdType 3. Every set therefore reads
    /// FactionBattleUI.instance and FBMyInfo, which must already be filled.
    /// </summary>
    public int Revived
    {
        get { return revived; }
        set
        {
            revived = value;

            if (revived > 0)
            {
                reviveSprite.color = Constant.ColorByteToFloat(124, 124, 124, 233);
                reviveHighSprite.color = Constant.ColorByteToFloat(255, 255, 255, 143);
                reviveLabel.text = TextManager.GetText("fb_revive_already");
                reviveLabel.color = Constant.ColorByteToFloat(234, 240, 194, 255);
            }
            else
            {
                reviveSprite.color = Constant.ColorByteToFloat(255, 0, 0, 255);
                reviveHighSprite.color = Constant.ColorByteToFloat(255, 255, 255, 255);
                reviveLabel.text = TextManager.GetText("fb_not_revive_yet");
                reviveLabel.color = Constant.ColorByteToFloat(253, 241, 187, 255);
            }

            if (FactionBattleUI.instance.FctBattleMap.GetMapCell(FactionBattleUI.FBMyInfo.sitePosX, FactionBattleUI.FBMyInfo.sitePosY).strongholdType == 3)
            {
                buttonRevive.SetActive(true);
            }
            else
            {
                buttonRevive.SetActive(false);
            }
        }
    }
    /// <summary>
    /// The label reads "+{value}%", so 15 gives "+15%". A value above zero shows the label; zero or
    /// less updates the text but leaves the label's visibility as it was.
    /// </summary>
    public int InspireTotal
    {
        get { return inspireTotal; }
        set
        {
            inspireTotal = value;
            trickInspireTotalLabel.text = string.Format("+{0}%", inspireTotal);

            if (inspireTotal > 0)
            {
                trickInspireTotalLabel.gameObject.SetActive(true);
            }
        }
    }

    #endregion

    #region Unity Function

    void Start()
    {
        headMask.SetActive(false);
    }

    #endregion

    /// <summary>
    /// Only the button text changes here; what a click does follows from isApplyItem in
    /// ButtonAgreeOnClick and FactionTroopDetailFinish.
    /// </summary>
    public void ShowAgree(bool show)
    {
        isApplyItem = show;

        if (show)
        {
            buttonAgreeLabel.text = TextManager.GetText("agree");
        }
        else
        {
            buttonAgreeLabel.text = TextManager.GetText("detail");
        }
    }

    #region Public Function

    /// <summary>
    /// 点击条目时
    /// </summary>
    public void ItemOnClick()
    {
        // 按钮音效
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        // 请求队员详情
        NetworkManager.FactionTroopDetail(uid, Player.FactionBattleType, FactionTroopDetailFinish);
    }

    /// <summary>
    /// 点击同意按钮时
    /// </summary>
    public void ButtonAgreeOnClick()
    {
        // 按钮音效
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        if (isApplyItem)
        {
            // 同意队员入队
            if (FactionBattleUI.CurrentPhase == FactionBattlePhase.Join)
            {
                // Approval is sent only in the Join phase; in any other phase a dialog is shown
                // and no request goes out. The reply reaches FactionTeamApplyAgreeFinish together
                // with the sent message.
                NetworkManager.FactionTeamApplyAgree(uid.ToString(), Player.FactionBattleType, FactionTeamApplyAgreeFinish);
            }
            else
            {
                UISystem.ShowDialog(TextManager.GetText("fb_no_join_phase_no_troop"), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal);
            }
        }
        else
        {
            // 请求队员详情
            NetworkManager.FactionTroopDetail(uid, Player.FactionBattleType, FactionTroopDetailFinish);
        }
    }

    /// <summary>
    /// 复活队员（只有部队领队可以点击）
    /// </summary>
    public void ButtonReviveOnClick()
    {
        // Only the troop leader can revive. A member whose Revived is already above zero gets no
        // action and no message.
        if (FactionBattleUI.FBMyInfo.iAmLeader)
        {
            if (Revived > 0)
            {
            }
            else
            {
                UseRiviveTrickProp();
            }
        }
        else
        {
            UISystem.ShowDialog(TextManager.GetText("fb_not_leader"), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal);
        }
    }

    /// <summary>
    /// 使用复活令
    /// </summary>
    private void UseRiviveTrickProp()
    {
        // Revive props can be spent only during the Operate phase and only while the player's
        // troop is AtSite; each other case shows its own dialog instead.
        if (FactionBattleUI.CurrentPhase == FactionBattlePhase.Operate)
        {
            if (FactionBattleUI.FBMyInfo.troopState == FactionTroopState.AtSite)
            {
                //使用复活令（目前道具Id：3001）
                NetworkManager.FactionBattleTrickBagRivive(uid, 3001, Player.FactionBattleType, FactionTrickBagReviveUseFinish);
            }
            else
            {
                UISystem.ShowDialog(TextManager.GetText("fb_use_only_at_site"), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal);
            }
        }
        else
        {
            UISystem.ShowDialog(TextManager.GetText("fb_use_out_of_place"), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal);
        }
    }

    /// <summary>
    /// 锦囊对某个队员复活 Finish
    /// </summary>
    /// <param name="data"></param>
    private void FactionTrickBagReviveUseFinish(JsonObject data)
    {
        // Any code other than CODE_OK stops after the log line and leaves the row unchanged.
        var code = Convert.ToInt32(data["code"]);
        UnityEngine.Debug.Log(string.Format("FactionTrickBagReviveUseFinish --------------- with code:{0} data:{1}", code, data));

        if (NetworkManager.CODE_OK == code)
        {
            var myTeam = data["team"] as JsonObject;
            var myMembers = myTeam["member"] as JsonArray;
            var myBagData = data["bagdata"] as JsonArray;

            // Finds this row's member in the returned team and copies its revive count through
            // Revived, which repaints the button. In non-Normal battle types the uid is split on
            // underscores and the second part is compared, so "7_1002" matches uid "1002".
            foreach (JsonObject member in myMembers)
            {
                if (Player.FactionBattleType == FactionBattleType.Normal)
                {
                    if (uid == member["uid"].ToString())
                        Revived = Convert.ToInt32(member["revive"]);
                }
                else
                {
                    var m_uid = member["uid"].ToString().Split('_')[1];
                    if (uid == m_uid)
                        Revived = Convert.ToInt32(member["revive"]);
                }

            }

            // 更新计策道具数量
            foreach (var oneItem in FactionBattleUI.instance.teamApplyPage.TrickPropItemList)
            {
                // Each trick item is zeroed first, so a prop missing from bagdata shows 0. If
                // several bag entries share a propid, the last one wins.
                oneItem.TrickNumber = 0;
                foreach (JsonObject bag in myBagData)
                {
                    if (oneItem.TrickPropId == Convert.ToInt32(bag["propid"]))
                    {
                        oneItem.TrickNumber = Convert.ToInt32(bag["num"]);
                    }
                }
            }

            //刷新总信息
            NetworkManager.FactionBattleSummary(Player.FactionBattleType, (JsonObject summaryData) =>
            {
                FactionBattleUI.instance.FactionBattleSummaryFinish(summaryData);

                // This condition tests the outer revive response, not summaryData.
                if (NetworkManager.CODE_OK == Convert.ToInt32(data["code"]))
                {
                    FactionBattleUI.instance.RefreshMapInfo();
                }
            });

        }
    }

    /// <summary>
    /// Public so it can be passed to NetworkManager as the approval callback; sendMsg is the
    /// request that was sent, and applyuid is read from it.
    /// </summary>
    public void FactionTeamApplyAgreeFinish(JsonObject data, JsonObject sendMsg)
    {
        var code = Convert.ToInt32(data["code"]);
        UnityEngine.Debug.Log(string.Format("FactionTeamApplyAgreeFinish --------------- with code:{0} data:{1}", code, data));

        if (NetworkManager.CODE_OK == code)
        {
            var myTeam = data["team"] as JsonObject;
            FactionBattleUI.RefreshMyInfo(myTeam, true);

            if (Event_AgreeApply != null)
            {
                Event_AgreeApply(sendMsg["applyuid"].ToString());
            }
        }
    }

    /// <summary>
    /// 队员详情Finish
    /// </summary>
    /// <param name="data"></param>
    private void FactionTroopDetailFinish(JsonObject data)
    {
        var code = Convert.ToInt32(data["code"]);
        UnityEngine.Debug.Log(string.Format("FactionTroopDetailFinish --------------- with code:{0} data:{1}", code, data));

        if (NetworkManager.CODE_OK == code)
        {
            bool isJoinTeamPage = false;
            // A row in detail mode opens the page with isJoinTeamPage true; an applicant row opens
            // it with false.
            if (!isApplyItem)
            {
                isJoinTeamPage = true;
            }

            var troops = data["troop"] as JsonArray;
            UISystem.Instance.factionBattleUI.troopDetailPage.Show(uid, serverId, troops,
                                                                    playerName, headIconItem.HeadIconId, power, isJoinTeamPage);
        }
    }

    #endregion
}
