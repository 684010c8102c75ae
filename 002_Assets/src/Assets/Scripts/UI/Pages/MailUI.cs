/*
 * Lists the player's mails, opens one to show its text and attachments, replays battle logs and
 * redeems CD keys. Opening the page fetches the list only while DataDirty is set. A successful
 * fetch clears it, parses every mail, sorts newest first and rebuilds the item list. Clicking an
 * unread mail marks it read on the server and shows its attachments as rewards. Each list or read
 * reply reports the unread state through Event_HasUnreadMail. Init must run first: it hides the
 * template objects and hooks battleUI so that showPkLog is cleared when a battle queue is left.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJson;

/// <summary>
/// 邮件: 邮件列表(已读/未读), 读邮件领取附件, 战报回放, CDKey 兑换
/// 新邮件推送(newMail)置 DataDirty, 打开页面时重新取列表
/// </summary>
public class MailUI : BaseUI
{
    #region 字段
    public UIGrid mailGrid;
    public MailItem mailItemPrefab;
    public GameObject emptyObject;

    public GameObject detailObject;
    public UILabel detailTitleLabel;
    public UILabel detailFromLabel;
    public UILabel detailContentLabel;
    public UIGrid attachmentGrid;
    public MailAttachmentItem attachmentItemPrefab;
    public GameObject pvpReplayButton;

    public UIInput cdkeyInput;

    /// <summary>
    /// 有新邮件, 需要重新取列表
    /// </summary>
    public bool DataDirty = true;

    /// <summary>
    /// 正在回放邮件里的战报 (回放不改变行动力)
    /// </summary>
    public bool showPkLog;

    /// <summary>
    /// 是否有未读邮件 (主界面邮件按钮红点)
    /// </summary>
    public Action<bool> Event_HasUnreadMail;

    private List<MailData> mailDataList = new List<MailData>();
    private List<MailItem> mailItemList = new List<MailItem>();
    private List<MailAttachmentItem> attachmentItemList = new List<MailAttachmentItem>();
    private MailData currentMail;
    #endregion

    #region 属性
    public List<MailData> MailDataList
    {
        get { return mailDataList; }
    }

    public bool HasUnreadMail
    {
        // False for an empty list.
        get { return mailDataList.Exists(m => !m.read); }
    }
    #endregion

    #region 方法
    void Start()
    {
        UISystem.Instance.mailUI = this;
        pageGameObject.SetActive(false);
    }

    public void Init()
    {
        // The templates are cloned by AddChild. Hiding them keeps them out of the grids, so each
        // clone is activated after creation.
        mailItemPrefab.gameObject.SetActive(false);
        attachmentItemPrefab.gameObject.SetActive(false);
        UISystem.Instance.battleUI.Event_QuitQueue += page => showPkLog = false;
    }

    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        base.SetPageVisible(visible, popStackCount, changeVisibleCount);
        if (visible)
        {
            detailObject.SetActive(false);
            if (DataDirty)
            {
                RefreshMailList();
            }
        }
    }

    /// <summary>
    /// 向服务器取邮件列表
    /// </summary>
    public void RefreshMailList()
    {
        NetworkManager.RequestMailList(RequestMailListCallback);
    }

    void ResetMailItems()
    {
        // Every refresh destroys and rebuilds all items.
        foreach (MailItem item in mailItemList)
        {
            NGUITools.Destroy(item.gameObject);
        }
        mailItemList.Clear();
        foreach (MailData mailData in mailDataList)
        {
            MailItem item = NGUITools.AddChild(mailGrid.gameObject, mailItemPrefab.gameObject).GetComponent<MailItem>();
            item.gameObject.SetActive(true);
            item.MailData = mailData;
            item.Event_OnClick = MailItemOnClick;
            mailItemList.Add(item);
        }
        mailGrid.Reposition();
        emptyObject.SetActive(mailDataList.Count == 0);
    }

    static MailData ParseMail(JsonObject mail)
    {
        MailData mailData = new MailData();
        mailData.Id = Convert.ToInt32(mail["mid"]);
        mailData.title = Convert.ToString(mail["title"]);
        mailData.content = Convert.ToString(mail["content"]);
        mailData.from = Convert.ToString(mail["from"]);
        mailData.type = Convert.ToInt32(mail["type"]);
        mailData.begin = Convert.ToInt64(mail["begin"]);
        mailData.read = Convert.ToBoolean(mail["read"]);
        // A mail without "reward", or with an empty reward object, has no attachment. A missing
        // "pklogid" becomes 0, which hides the replay button.
        mailData.mailRewards = mail.ContainsKey("reward") ? mail["reward"] as JsonObject : null;
        mailData.hasAttachment = mailData.mailRewards != null && mailData.mailRewards.Count > 0;
        mailData.pkLogId = mail.ContainsKey("pklogid") ? Convert.ToInt32(mail["pklogid"]) : 0;
        return mailData;
    }

    void NotifyUnreadState()
    {
        if (Event_HasUnreadMail != null)
        {
            Event_HasUnreadMail(HasUnreadMail);
        }
    }

    /// <summary>
    /// 打开邮件: 未读的通知服务器已读(并领取附件)
    /// </summary>
    void MailItemOnClick(MailItem item)
    {
        currentMail = item.MailData;
        ShowMailDetail(currentMail);
        // An already read mail only shows its detail; no request is sent.
        if (!currentMail.read)
        {
            // A local copy, so the callback marks the clicked mail even if currentMail changes
            // before the reply.
            MailData mailData = currentMail;
            NetworkManager.ReadMail(mailData.Id, data => ReadMailCallback(mailData, item, data));
        }
    }

    void ShowMailDetail(MailData mailData)
    {
        detailObject.SetActive(true);
        detailTitleLabel.text = mailData.title;
        detailFromLabel.text = mailData.from;
        detailContentLabel.text = mailData.content;
        pvpReplayButton.SetActive(mailData.pkLogId != 0);

        // Attachments of the previously shown mail are destroyed first.
        foreach (MailAttachmentItem attachment in attachmentItemList)
        {
            NGUITools.Destroy(attachment.gameObject);
        }
        attachmentItemList.Clear();
        if (mailData.hasAttachment)
        {
            // The rewards are three parallel arrays indexed together, with the count taken from
            // "type". type [t0,t1], id [i0,i1], num [n0,n1] give two items, (t0,i0,n0) and
            // (t1,i1,n1).
            JsonArray types = mailData.mailRewards["type"] as JsonArray;
            JsonArray ids = mailData.mailRewards["id"] as JsonArray;
            JsonArray nums = mailData.mailRewards["num"] as JsonArray;
            for (int i = 0; i < types.Count; i++)
            {
                MailAttachmentItem attachment = NGUITools.AddChild(attachmentGrid.gameObject, attachmentItemPrefab.gameObject).GetComponent<MailAttachmentItem>();
                attachment.gameObject.SetActive(true);
                attachment.Reset(Convert.ToInt32(ids[i]), (ItemType)Convert.ToInt32(types[i]), Convert.ToInt32(nums[i]));
                attachmentItemList.Add(attachment);
            }
        }
        attachmentGrid.Reposition();
    }
    #endregion

    #region 按钮
    public void ButtonPvpReplayOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        if (currentMail != null && currentMail.pkLogId != 0)
        {
            NetworkManager.PvpReplay(currentMail.pkLogId, currentMail.Id, PvpReplayCallback);
        }
    }

    public void ButtonCDKeyExchangeOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        string cdkey = cdkeyInput.value == null ? string.Empty : cdkeyInput.value.Trim();
        // A blank key is ignored without a request.
        if (cdkey.Length > 0)
        {
            NetworkManager.CDKeyExchange(cdkey, CDKeyExchangeCallback);
        }
    }

    public void ButtonCloseDetailOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // Hides only the detail panel; the list stays.
        detailObject.SetActive(false);
    }

    public void ButtonCloseOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        SetPageVisible(false);
    }
    #endregion

    #region 回调函数
    void RequestMailListCallback(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("RequestMailListCallback --------------- with code:{0} data:{1}", code, data));
        if (code != NetworkManager.CODE_OK)
        {
            return;
        }
        // Cleared only on success, so a failed fetch is retried on the next opening.
        DataDirty = false;
        mailDataList.Clear();
        JsonArray mails = data["mails"] as JsonArray;
        if (mails != null)
        {
            foreach (JsonObject mail in mails)
            {
                mailDataList.Add(ParseMail(mail));
            }
        }
        // 新邮件在前
        mailDataList.Sort((a, b) => b.begin.CompareTo(a.begin));
        ResetMailItems();
        NotifyUnreadState();
    }

    void ReadMailCallback(MailData mailData, MailItem item, JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("ReadMailCallback --------------- with code:{0} data:{1}", code, data));
        if (code != NetworkManager.CODE_OK)
        {
            return;
        }
        mailData.read = true;
        // The item is only refreshed when one was passed in.
        if (item != null)
        {
            item.Refresh();
        }
        // The reward dialog follows a successful read only, with the rewards passed through
        // ItemHelper.ReceiveItems.
        if (mailData.hasAttachment)
        {
            UISystem.ShowRewardDialog(LocalizationTool.GetText("receive"), LocalizationTool.GetText("confirm"),
                ItemHelper.ReceiveItems(mailData.mailRewards, true, true));
        }
        NotifyUnreadState();
    }

    void PvpReplayCallback(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("PvpReplayCallback --------------- with code:{0} data:{1}", code, data));
        if (code != NetworkManager.CODE_OK)
        {
            return;
        }
        // Set before the battle starts. The Event_QuitQueue hook added in Init clears it again.
        showPkLog = true;
        // The replay runs as an Invade battle. The enemy heroes and armies go to preBattleUI, both
        // sides' icons, nicks and the player's armies go to BattleFieldPrepare, and FightCallback
        // then plays the reply.
        UISystem.Instance.preBattleUI.BattleType = BattleType.Invade;
        UISystem.Instance.preBattleUI.AddEnemyHeroAndArmys(data["peerHeros"] as JsonArray, data["peerArmys"] as JsonArray);
        UISystem.Instance.battleUI.BattleFieldPrepare(Convert.ToInt32(data["peerUid"]), Convert.ToInt32(data["myIcon"]),
            Convert.ToInt32(data["peerIcon"]), Convert.ToString(data["myNick"]), Convert.ToString(data["peerNick"]), data["myArmys"] as JsonArray);
        UISystem.Instance.battleUI.FightCallback(data, BattleType.Invade);
    }

    void CDKeyExchangeCallback(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("CDKeyExchangeCallback --------------- with code:{0} data:{1}", code, data));
        if (code == NetworkManager.CODE_OK)
        {
            // The input is cleared only on success, so a rejected key stays in the field.
            cdkeyInput.value = string.Empty;
            UISystem.ShowRewardDialog(LocalizationTool.GetText("receive"), LocalizationTool.GetText("confirm"),
                ItemHelper.ReceiveItems(data["reward"] as JsonObject, true, true));
        }
        else
        {
            UISystem.ShowDialog(LocalizationTool.GetText("cdkey_invalid"), null, ConfirmStyle.Yes, XiaoChanStyle.naughty);
        }
    }
    #endregion
}
