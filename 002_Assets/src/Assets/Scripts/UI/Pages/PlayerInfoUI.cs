/*
 * Shows one page in one of three panels: the local player's own panel, another player's profile
 * loaded from the server, or a family's profile loaded by id. The own panel opens at once. The
 * other two open only inside a network callback, which parses the reply and then calls ShowContent
 * and SetPageVisible. The playerInfoType and playerInfo fields are set by the last entry call and
 * the last player callback. They decide which family-management labels appear and which player the
 * kick, appoint, chat and family buttons act on. Start registers the page with UISystem and hides
 * it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJson;

/// <summary>
/// 玩家信息: 自己的信息(换头像, 改名, 设置, 排行榜) 或他人/军团的信息(私聊, 查看军团)
/// </summary>
public class PlayerInfoUI : BaseUI
{
    #region 字段
    public GameObject mineObject;
    public PlayerInfoContent playerInfoContent;
    public SettingContent settingContent;
    public GameObject headIconChoosingObject;
    public UIGrid headIconGrid;
    public HeadIconItem headIconItemPrefab;

    public GameObject otherObject;
    public HeadIconForScaleItem otherHeadIconItem;
    public VipItem otherVipItem;
    public UILabel otherNameLabel;
    public UILabel otherInfoLabel;

    public GameObject familyObject;
    public FamilyIconContent familyIconContent;
    public UILabel familyNameLabel;
    public UILabel familyInfoLabel;

    // 家族成员的资料: 族长/副族长的踢出与任命
    public UILabel familyKickLabel;
    public UILabel familyAppointLabel;

    private List<HeadIconItem> headIconItemList = new List<HeadIconItem>();
    /// <summary>
    /// Set on every entry call. Forced to mine when the id is the local player's. ShowContent reads
    /// it to decide whether the kick and appoint labels can appear.
    /// </summary>
    private PlayerInfoType playerInfoType;
    /// <summary>
    /// Optional. When given, its playerName is added as an extra line under the other player's
    /// info.
    /// </summary>
    private Vassal vassal;
    /// <summary>
    /// Reused across openings and refilled only by GetPlayerInfoCallback. Opening the own panel
    /// does not refresh it, so it still holds the last player viewed.
    /// </summary>
    private PlayerInfo playerInfo = new PlayerInfo();
    #endregion

    #region 方法
    void Start()
    {
        UISystem.Instance.playerInfoUI = this;
        pageGameObject.SetActive(false);
    }

    public void Init()
    {
        playerInfoContent.Init();
    }

    /// <summary>
    /// 查看玩家: 自己直接显示, 他人向服务器取信息
    /// </summary>
    public void EnterMeWithPlayerInfoTypeAndPlayerId(PlayerInfoType type, int playerId, PKType pkType, Vassal vassal = null)
    {
        playerInfoType = type;
        this.vassal = vassal;
        // The id check overrides the type, so viewing yourself from a list shows the own panel and
        // sends no request.
        if (type == PlayerInfoType.mine || playerId == Player.UID)
        {
            playerInfoType = PlayerInfoType.mine;
            ShowContent(mineObject);
            // Hides a head icon chooser left open by an earlier visit.
            headIconChoosingObject.SetActive(false);
            SetPageVisible(true);
        }
        else
        {
            // The page is made visible only in GetPlayerInfoCallback, so a reply with a non-OK
            // code leaves it closed.
            NetworkManager.GetPlayerInfo(playerId, 0, GetPlayerInfoCallback);
        }
    }

    /// <summary>
    /// 查看军团
    /// </summary>
    public void EnterMeWithFamilyId(int familyId)
    {
        // As with players, the page opens only when the callback gets CODE_OK.
        NetworkManager.GetRankingFamilyInfo(familyId, GetRankingFamilyInfoCallback);
    }

    /// <summary>
    /// 更换自己的头像
    /// </summary>
    public void ChangeMyIcon(int headIconId)
    {
        // Picking the icon already in use just closes the chooser and sends no request.
        if (headIconId == Player.HeadIconId)
        {
            headIconChoosingObject.SetActive(false);
            return;
        }
        // The local HeadIconId changes only after CODE_OK. On any other code the chooser stays
        // open with the old icon.
        NetworkManager.ChangeMyHeadIcon(headIconId, data =>
        {
            int code = Convert.ToInt32(data["code"]);
            Debug.Log(string.Format("ChangeMyHeadIconCallback --------------- with code:{0} data:{1}", code, data));
            if (code == NetworkManager.CODE_OK)
            {
                Player.HeadIconId = headIconId;
                headIconChoosingObject.SetActive(false);
            }
        });
    }

    /// <summary>
    /// Activates exactly one of the three panels by reference comparison. The kick and appoint
    /// labels are shown only on the other-player panel when it was opened with the family type.
    /// Their texts are set even while hidden. The appoint text reads "remove" for a vice owner and
    /// "appoint" for any other role.
    /// </summary>
    void ShowContent(GameObject content)
    {
        mineObject.SetActive(content == mineObject);
        otherObject.SetActive(content == otherObject);
        familyObject.SetActive(content == familyObject);
        bool member = content == otherObject && playerInfoType == PlayerInfoType.family;
        familyKickLabel.gameObject.SetActive(member && CanKick());
        familyAppointLabel.gameObject.SetActive(member && UISystem.Instance.familyUI.CheckHasPermission(FamilyPermission.appoint));
        familyKickLabel.text = LocalizationTool.GetText("family_kick_member");
        familyAppointLabel.text = LocalizationTool.GetText(MemberRole() == FamilyRole.ViceOwner ? "family_remove_vice_owner" : "family_appoint_vice_owner");
    }

    #region 家族成员管理
    /// <summary>
    /// 查看的家族成员的职位
    /// </summary>
    FamilyRole MemberRole()
    {
        // Finds playerInfo.playerId in the local player's own family list. The result is Free when
        // the player has no family or the viewed player is not listed.
        if (Player.Family != null)
        {
            foreach (FamilyMember member in Player.Family.MemberList)
            {
                if (member.uid == playerInfo.playerId)
                {
                    return member.role;
                }
            }
        }
        return FamilyRole.Free;
    }

    /// <summary>
    /// 族长踢出任何成员, 副族长踢出普通成员
    /// </summary>
    bool CanKick()
    {
        FamilyRole role = MemberRole();
        // Uses the numeric order of FamilyRole, so the target's role must be strictly below the
        // viewer's. For example, two vice owners cannot kick each other. Non-members (Free) can
        // never be kicked.
        return role != FamilyRole.Free && UISystem.Instance.familyUI.CheckHasPermission(FamilyPermission.kickMember) && role < Player.FamilyRole;
    }

    public void ButtonFamilyKickOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // Checks again at click time, because the family list or permissions may have changed
        // since the panel was drawn.
        if (!CanKick())
        {
            UISystem.ShowDialog(LocalizationTool.GetText("family_no_permission"), null, ConfirmStyle.NoButton, XiaoChanStyle.naughty);
            return;
        }
        // The kick request is sent only when the dialog returns true.
        UISystem.ShowDialog(string.Format(LocalizationTool.GetText("family_confirm_kick_"), playerInfo.playerName), null, ConfirmStyle.YesNo, XiaoChanStyle.normal, delegate(bool result)
        {
            if (result)
            {
                NetworkManager.KickMember(playerInfo.playerId, FamilyMemberChangedCallback);
            }
        });
    }

    /// <summary>
    /// 族长任命成员为副族长, 或将副族长降为成员
    /// </summary>
    public void ButtonFamilyAppointOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // Unlike kicking, this checks only membership and the appoint permission, not the role
        // order.
        if (MemberRole() == FamilyRole.Free || !UISystem.Instance.familyUI.CheckHasPermission(FamilyPermission.appoint))
        {
            UISystem.ShowDialog(LocalizationTool.GetText("family_no_permission"), null, ConfirmStyle.NoButton, XiaoChanStyle.naughty);
            return;
        }
        // Toggles the role: a ViceOwner becomes Member, and any other member role becomes
        // ViceOwner.
        NetworkManager.FamilyAppoint(playerInfo.playerId, MemberRole() == FamilyRole.ViceOwner ? FamilyRole.Member : FamilyRole.ViceOwner, FamilyMemberChangedCallback);
    }

    /// <summary>
    /// 踢出或任命之后: 关闭资料, 刷新家族成员
    /// </summary>
    void FamilyMemberChangedCallback(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("FamilyMemberChangedCallback --------------- with code:{0} data:{1}", code, data));
        if (code != NetworkManager.CODE_OK)
        {
            return;
        }
        // On success the page closes and the family info is requested again, with the family page
        // refreshed in that request's callback. On failure the page stays open unchanged.
        SetPageVisible(false);
        Player.RequestFamilyInfo(-1, UISystem.Instance.familyUI.RefreshFamilyContent);
    }
    #endregion

    /// <summary>
    /// 可选头像: 平民和已获得的武将
    /// </summary>
    void ResetHeadIconItems()
    {
        // Rebuilds from scratch each time the chooser opens, so heroes gained since the last
        // opening appear.
        foreach (HeadIconItem item in headIconItemList)
        {
            NGUITools.Destroy(item.gameObject);
        }
        headIconItemList.Clear();
        // An icon id is its category times 10000 plus the worker or hero id. For example, hero id
        // 37 under hero category H gives H*10000+37, so ids from different categories do not
        // collide.
        AddHeadIconItem(HeadIconChoosingUI.HEAD_ICON_TYPE_WORKER * 10000 + (int)WorkerId.Civilian);
        foreach (KeyValuePair<HeroId, Hero> kv in GameSystem.Heros)
        {
            if (kv.Value.Gained)
            {
                AddHeadIconItem(HeadIconChoosingUI.HEAD_ICON_TYPE_HERO * 10000 + (int)kv.Key);
            }
        }
        // Runs once after all items are added, so the grid is laid out a single time.
        headIconGrid.Reposition();
    }

    void AddHeadIconItem(int headIconId)
    {
        // The clone is activated explicitly so it shows whatever the prefab's own active state is.
        HeadIconItem item = NGUITools.AddChild(headIconGrid.gameObject, headIconItemPrefab.gameObject).GetComponent<HeadIconItem>();
        item.gameObject.SetActive(true);
        item.HeadIconId = headIconId;
        headIconItemList.Add(item);
    }
    #endregion

    #region 按钮
    public void ButtonChangeIconOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        ResetHeadIconItems();
        headIconChoosingObject.SetActive(true);
    }

    public void ButtonRenameOnClick()
    {
        // Opens the rename dialog for the city, paid with the renaming prop.
        UISystem.ShowRenameDialog(RenameType.City, PropId.RenamingProp);
    }

    public void ButtonSettingOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        settingContent.SetPageVisible(true);
    }

    public void ButtonRankingOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // The ranking page always opens on the fighting tab.
        UISystem.Instance.rankingUI.EnterMeWithRankType(RankingUI.RANK_TYPE_FIGHTING);
    }

    /// <summary>
    /// 私聊对方
    /// </summary>
    public void ButtonChatOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // Closes this page first. The chat then receives the cached fields of the last player
        // fetched.
        SetPageVisible(false);
        UISystem.Instance.worldChatUI.SetToPageShowState();
        UISystem.Instance.worldChatUI.PrepareChatToPlayer(playerInfo.playerId, playerInfo.platformId, playerInfo.playerName,
            playerInfo.playerIconId, playerInfo.vip, playerInfo.serverId, playerInfo.infoType, playerInfo.playerFamilyName, playerInfo.cityLevel);
    }

    /// <summary>
    /// 查看对方的军团
    /// </summary>
    public void ButtonFamilyOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // A family id of 0 means no family, and the click does nothing.
        if (playerInfo.playerFamilyId != 0)
        {
            EnterMeWithFamilyId(playerInfo.playerFamilyId);
        }
    }

    public void ButtonCloseOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        SetPageVisible(false);
    }
    #endregion

    #region 回调函数
    void GetPlayerInfoCallback(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("GetPlayerInfoCallback --------------- with code:{0} data:{1}", code, data));
        if (code != NetworkManager.CODE_OK)
        {
            return;
        }
        // Clears the previous player's values before parsing the new reply.
        playerInfo.Reset();
        playerInfo.Parse(data);
        otherHeadIconItem.HeadIconId = playerInfo.playerIconId;
        otherVipItem.VipLevel = playerInfo.vip;
        otherNameLabel.text = playerInfo.playerName;
        // Three lines: city level, family name, and fighting rank with the fighting value in
        // parentheses.
        otherInfoLabel.text = string.Format("{0} {1}\n{2} {3}\n{4}: {5} ({6})",
            LocalizationTool.GetText("city_level"), playerInfo.cityLevel,
            LocalizationTool.GetText("family"), playerInfo.playerFamilyName,
            LocalizationTool.GetText("fighting_rank"), playerInfo.fightingRank, playerInfo.fightingValue);
        if (vassal != null)
        {
            otherInfoLabel.text += "\n" + vassal.playerName;
        }
        // Called after the parse, so MemberRole and CanKick check the newly loaded playerId.
        ShowContent(otherObject);
        SetPageVisible(true);
    }

    void GetRankingFamilyInfoCallback(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("GetRankingFamilyInfoCallback --------------- with code:{0} data:{1}", code, data));
        if (code != NetworkManager.CODE_OK)
        {
            return;
        }
        // The family's fields are read from the reply's "team" object.
        Family family = Family.Parse(data["team"] as JsonObject);
        familyIconContent.Reset(family.FamilyIconId, family.FamilyIconOutlineId, family.FamilyIconString);
        familyNameLabel.text = family.Name;
        // Three lines: family level, member count, then the slogan on its own line.
        familyInfoLabel.text = string.Format("{0} {1}\n{2} {3}\n{4}",
            LocalizationTool.GetText("family_level"), family.Level,
            LocalizationTool.GetText("family_member"), family.MemberNumber, family.Slogan);
        ShowContent(familyObject);
        SetPageVisible(true);
    }
    #endregion
}
