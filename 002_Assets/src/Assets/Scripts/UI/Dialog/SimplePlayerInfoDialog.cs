/*
 * Shows a small card for another player and lets the user chat with or blacklist that player.
 * SetContent stores the PlayerInfo and refreshes the head icon, name, rank, VIP and family labels.
 * The button handlers then read that stored info, so SetContent must first have been called with a
 * non-null value. Blacklisting asks for yes/no confirmation, then closes the dialog and passes an
 * id to the world chat UI.
 */
using UnityEngine;

public class SimplePlayerInfoDialog : FixedDialog
{

    public HeadIconForScaleItem headIconItem;

    public UILabel playerNameLabel;
    public UILabel socialPositionLabel;
    public UILabel vipLabel;
    public UILabel playerFamilyLabel;


    PlayerInfo mPlayerInfo;

    /// <summary>
    /// A null argument is ignored, so the previous player's info and labels stay in place.
    /// </summary>
    public void SetContent(PlayerInfo playerInfo)
    {
        if (playerInfo != null)
        {
            mPlayerInfo = playerInfo;
            UpdateAll();
        }
    }

    void UpdateAll()
    {
        UpdateHeadIcon();
        UpdatePlayerName();
        UpdatePlayerClassInfo();
        UpdatePlayerFamilyInfo();
    }

    void UpdateHeadIcon()
    {
        headIconItem.HeadIconId = mPlayerInfo.playerIconId;
    }

    void UpdatePlayerName()
    {
        playerNameLabel.text = mPlayerInfo.playerName;
    }
    
    void UpdatePlayerClassInfo()
    {
        // Each localization key is the prefix plus the number, e.g. cityLevel 3 looks up
        // "position_rank_3".
        socialPositionLabel.text = LocalizationTool.GetText("position_rank_"+mPlayerInfo.cityLevel);
        vipLabel.text = LocalizationTool.GetText("vip_rank_" + mPlayerInfo.vip);
        // VIP above 0 gets a pale lilac tint; VIP 0 or below gets dark red.
        if (mPlayerInfo.vip > 0)
        {
            vipLabel.color = new Color(232/255.0f, 221/255.0f, 242/255.0f);
        }else{
            vipLabel.color = new Color(187/255.0f, 0, 0);
        }
    }

    void UpdatePlayerFamilyInfo()
    {
        // An empty family name and a family id of 0 or less both fill the template with the
        // localized "null" text. The family name is shown only when it is non-empty and the id is
        // positive.
        if (string.IsNullOrEmpty(mPlayerInfo.playerFamilyName))
        {
            playerFamilyLabel.text = string.Format(LocalizationTool.GetText("player_family_"), LocalizationTool.GetText("null"));
        }
        else if (mPlayerInfo.playerFamilyId <= 0)
        {
            playerFamilyLabel.text = string.Format(LocalizationTool.GetText("player_family_"), LocalizationTool.GetText("null"));
        }
        else
        {
            playerFamilyLabel.text = string.Format(LocalizationTool.GetText("player_family_"), mPlayerInfo.playerFamilyName);
        }
    }

    /// <summary>
    /// Closes this dialog, switches the main UI to the city and shows the world chat page. It then
    /// passes the player's details so the chat opens addressed to them.
    /// </summary>
    public void ButtonChatToHimOnClick()
    {
        CloseButtonOnClick();
        UISystem.Instance.mainUI.ButtonCityOnClick();
        UISystem.Instance.worldChatUI.SetToPageShowState();

        UISystem.Instance.worldChatUI.PrepareChatToPlayer(mPlayerInfo.playerId,
            mPlayerInfo.platformId,
            mPlayerInfo.playerName,
            mPlayerInfo.playerIconId, 
            mPlayerInfo.vip, 
            mPlayerInfo.serverId,
            mPlayerInfo.infoType,
            mPlayerInfo.playerFamilyName,
            mPlayerInfo.cityLevel);
    }

    public void ButtonAddToBlacklistOnClick()
    {
        UISystem.ShowDialog(LocalizationTool.GetText("confirm_add_to_blacklist"), null, ConfirmStyle.YesNo,XiaoChanStyle.naughty,new System.Action<bool>(ConfirmAddToBlacklist));
    }

    /// <summary>
    /// Callback from the confirmation dialog; false does nothing.
    /// </summary>
    void ConfirmAddToBlacklist(bool flag)
    {
        if (flag)
        {
            CloseButtonOnClick();
            // infoType 0 passes the bare player id. Any other type combines player id and platform
            // id into one id through CommonTools.MakeLongBlackListUid.
            if (mPlayerInfo.infoType == 0)
            {
                UISystem.Instance.worldChatUI.AddPlayerToChatBlacklist(mPlayerInfo.playerId);
            }
            else
            {
                UISystem.Instance.worldChatUI.AddPlayerToChatBlacklist(CommonTools.MakeLongBlackListUid(mPlayerInfo.playerId, mPlayerInfo.platformId));
            }
        }
    }

}
