/*
 * Keeps two chat histories, world and private, and draws the one currently selected into a single
 * grid of items. Each history is sorted by time, drops duplicates and blocked senders, and holds
 * at most CHAT_MAX_COUNT entries. World chat is fetched from Update, at most once each time
 * needUpdateWorldChatData is set; the flag is set by a chat push, by showing the world tab, and at
 * startup. Each request passes the newest stored time. Private chat is fetched when the private
 * tab is shown and also arrives as pushes. Viewing it reports a read time to the server and clears
 * the red dot, and a push that arrives while the tab is not viewed raises the red dot. The
 * blacklist is requested on show until one request succeeds, and it filters both histories.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJson;

/// <summary>
/// 聊天: 世界聊天与私聊(本服/海外), 黑名单; 表情由 UILabelWithEmoji/UIEmojiManager 显示
/// 推送: chatPush 标记世界聊天需要更新, chatP2pRecv/overseaChatP2p 收到私聊
/// </summary>
public class WorldChatUI : BaseUI
{
    #region 字段
    /// <summary>
    /// Per history: after a sort, anything beyond the newest 50 is removed, so a list of 52 loses
    /// its 2 oldest entries.
    /// </summary>
    public const int CHAT_MAX_COUNT = 50;

    public UIGrid chatGrid;
    public UIScrollView chatScrollView;
    public ChatAgentItem chatAgentItemPrefab;
    public UIInput chatInput;
    public GameObject worldTabSelected;
    public GameObject privateTabSelected;
    public GameObject privateRedDot;
    public UILabel privateTargetLabel;

    /// <summary>
    /// 有未读私聊 (主界面红点)
    /// </summary>
    public Action<bool> Event_HasUnreadPrivateChat;

    private List<CommonChatData> worldChatList = new List<CommonChatData>();
    private List<CommonChatData> privateChatList = new List<CommonChatData>();
    private List<ChatAgentItem> chatItemList = new List<ChatAgentItem>();
    /// <summary>
    /// Holds plain uids, or the combined key from CommonTools.MakeLongBlackListUid for oversea
    /// senders; see IsBlocked.
    /// </summary>
    private HashSet<long> blacklist = new HashSet<long>();
    private bool isPrivatePage;
    /// <summary>
    /// Starts true so the first frame with the world page visible fetches history.
    /// </summary>
    private bool needUpdateWorldChatData = true;
    /// <summary>
    /// Set only by a successful blacklist reply, so a failed fetch is retried on the next show.
    /// </summary>
    private bool blacklistLoaded;

    // 私聊对象
    private int targetPlayerId;
    private int targetPlatformId;
    private string targetPlayerName;
    private int targetIconId;
    private int targetVip;
    private int targetServerId;
    private int targetInfoType;
    private string targetFamilyName;
    private int targetCityLevel;
    #endregion

    #region 方法
    void Start()
    {
        UISystem.Instance.worldChatUI = this;
        pageGameObject.SetActive(false);
    }

    public void Init()
    {
        UIEmojiManager.Instance.Init();
    }

    void Update()
    {
        if (IsVisible && !isPrivatePage && needUpdateWorldChatData)
        {
            // The flag is cleared before the request so each mark causes one request; while the
            // private tab is shown the fetch waits until the world tab returns.
            needUpdateWorldChatData = false;
            NetworkManager.GetWorldChatData(LastTime(worldChatList), GetWorldChatDataCallback);
        }
    }

    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        base.SetPageVisible(visible, popStackCount, changeVisibleCount);
        if (visible)
        {
            if (!blacklistLoaded)
            {
                NetworkManager.GetChatBlacklist(GetChatBlacklistCallback);
            }
            // Reopens on whichever tab was shown last, because isPrivatePage is kept across hide
            // and show.
            ShowChatPage(isPrivatePage);
        }
    }

    /// <summary>
    /// 显示聊天页 (保持当前的世界/私聊页)
    /// </summary>
    public void SetToPageShowState()
    {
        if (!IsVisible)
        {
            SetPageVisible(true);
        }
    }

    /// <summary>
    /// 世界聊天有新发言 (chatPush)
    /// </summary>
    public void MarkAsNeedUpdateWroldChatData()
    {
        needUpdateWorldChatData = true;
    }

    /// <summary>
    /// 切到私聊页, 对该玩家说话
    /// </summary>
    public void PrepareChatToPlayer(int playerId, int platformId, string playerName, int iconId, int vip, int serverId, int infoType, string familyName, int cityLevel)
    {
        targetPlayerId = playerId;
        targetPlatformId = platformId;
        targetPlayerName = playerName;
        targetIconId = iconId;
        targetVip = vip;
        targetServerId = serverId;
        targetInfoType = infoType;
        targetFamilyName = familyName;
        targetCityLevel = cityLevel;
        ShowChatPage(true);
    }

    /// <summary>
    /// 收到私聊推送 {send{uid,content,headIcon,nick,vip}, recv{...}, time}
    /// </summary>
    public void ReceivePrivateChatData(JsonObject data, bool oversea)
    {
        CommonChatData chat = ParsePrivateChat(data, oversea);
        if (chat == null)
        {
            return;
        }
        AddChat(privateChatList, chat);
        // When the private tab is being viewed, the new message is drawn and marked read at once;
        // otherwise only the unread marker is raised.
        if (IsVisible && isPrivatePage)
        {
            RefreshChatItems();
            NetworkManager.MarkPrivateChatReadTime(MarkPrivateChatReadTimeCallback);
        }
        else
        {
            SetPrivateUnread(true);
        }
    }

    /// <summary>
    /// 拉黑: 不再显示其发言
    /// </summary>
    public void AddPlayerToChatBlacklist(long playerId)
    {
        NetworkManager.AddPlayerToChatBlacklist(playerId, data =>
        {
            int code = Convert.ToInt32(data["code"]);
            Debug.Log(string.Format("AddPlayerToChatBlacklistCallback --------------- with code:{0} data:{1}", code, data));
            if (code == NetworkManager.CODE_OK)
            {
                // The id is stored exactly as passed, so it must use the same key form IsBlocked
                // builds.
                blacklist.Add(playerId);
                // Messages already stored from that sender are purged from both histories before
                // the redraw.
                worldChatList.RemoveAll(IsBlocked);
                privateChatList.RemoveAll(IsBlocked);
                RefreshChatItems();
            }
        });
    }

    bool IsBlocked(CommonChatData chat)
    {
        bool oversea = chat.chatType == ChatType.oversea || chat.chatType == ChatType.overseaPrivate;
        // The player's own messages are never hidden; oversea types are looked up by the combined
        // key built from uid and serverId, other types by the plain uid.
        return chat.uid != Player.UID && blacklist.Contains(oversea ? CommonTools.MakeLongBlackListUid(chat.uid, chat.serverId) : chat.uid);
    }

    void ShowChatPage(bool privatePage)
    {
        isPrivatePage = privatePage;
        worldTabSelected.SetActive(!privatePage);
        privateTabSelected.SetActive(privatePage);
        // The label is empty on the world tab or when no target has been chosen.
        privateTargetLabel.text = privatePage && !string.IsNullOrEmpty(targetPlayerName) ? targetPlayerName : string.Empty;
        RefreshChatItems();
        if (privatePage)
        {
            // Fetches private messages newer than the last stored one and reports the read time in
            // the same step.
            NetworkManager.GetPrivateChatData(LastTime(privateChatList), GetPrivateChatDataCallback);
            NetworkManager.MarkPrivateChatReadTime(MarkPrivateChatReadTimeCallback);
        }
        else
        {
            // The world tab does not fetch here; it sets the flag so Update fetches on the next
            // frame.
            needUpdateWorldChatData = true;
        }
    }

    void RefreshChatItems()
    {
        foreach (ChatAgentItem item in chatItemList)
        {
            // Every item is destroyed and rebuilt from the current history, so the view always
            // matches the list.
            NGUITools.Destroy(item.gameObject);
        }
        chatItemList.Clear();
        foreach (CommonChatData chat in isPrivatePage ? privateChatList : worldChatList)
        {
            ChatAgentItem item = NGUITools.AddChild(chatGrid.gameObject, chatAgentItemPrefab.gameObject).GetComponent<ChatAgentItem>();
            item.gameObject.SetActive(true);
            item.CommonChatData = chat;
            chatItemList.Add(item);
        }
        chatGrid.Reposition();
        // The scroll view is reset because the grid content was replaced.
        chatScrollView.ResetPosition();
    }

    void AddChat(List<CommonChatData> list, CommonChatData chat)
    {
        // A message with the same time and uid as a stored one counts as a duplicate, so an echo
        // of one's own send or an overlapping fetch is added once.
        if (IsBlocked(chat) || list.Exists(c => c.time == chat.time && c.uid == chat.uid))
        {
            return;
        }
        list.Add(chat);
        // Ascending time order keeps the newest entry last, which LastTime relies on and which the
        // trim after it uses to drop the oldest.
        list.Sort((a, b) => a.time.CompareTo(b.time));
        if (list.Count > CHAT_MAX_COUNT)
        {
            list.RemoveRange(0, list.Count - CHAT_MAX_COUNT);
        }
    }

    static long LastTime(List<CommonChatData> list)
    {
        // 0 when the list is empty, otherwise the time of the last (newest) entry.
        return list.Count > 0 ? list[list.Count - 1].time : 0;
    }

    /// <summary>
    /// 私聊: 发送者是自己时显示为我的私聊
    /// </summary>
    static CommonChatData ParsePrivateChat(JsonObject data, bool oversea)
    {
        JsonObject send = data["send"] as JsonObject;
        JsonObject recv = data["recv"] as JsonObject;
        if (send == null)
        {
            // Without a send block the entry is skipped, and callers check for null.
            return null;
        }
        CommonChatData chat = new CommonChatData();
        chat.uid = ParseUid(send["uid"]);
        bool mine = chat.uid == Player.UID;
        // Whether the sender is the local player and the oversea flag together pick one of four
        // private chat types.
        chat.chatType = oversea ? (mine ? ChatType.myOverseaPrivate : ChatType.overseaPrivate) : (mine ? ChatType.myPrivateChat : ChatType.privateChat);
        chat.playerName = Convert.ToString(send["nick"]);
        chat.receivePlayerName = recv != null ? Convert.ToString(recv["nick"]) : string.Empty;
        chat.headIconId = Convert.ToInt32(send["headIcon"]);
        chat.vip = Convert.ToInt32(send["vip"]);
        chat.words = Convert.ToString(send["content"]);
        chat.serverId = send.ContainsKey("serverid") ? Convert.ToInt32(send["serverid"]) : 0;
        // When the data has no time, the current server time multiplied by 1000 is used.
        chat.time = data.ContainsKey("time") ? Convert.ToInt64(data["time"]) : (long)(GameSystem.GetCurrentServerTime() * 1000);
        return chat;
    }

    /// <summary>
    /// 海外私聊的 uid 是 平台*100000000+uid 的字符串
    /// </summary>
    static int ParseUid(object uid)
    {
        // Keeps the last eight digits: for example a value of 300012345 (platform 3, uid 12345)
        // yields 12345.
        return (int)(Convert.ToInt64(uid) % 100000000);
    }

    void SetPrivateUnread(bool unread)
    {
        // The page red dot and the subscribers of Event_HasUnreadPrivateChat always get the same
        // value.
        privateRedDot.SetActive(unread);
        if (Event_HasUnreadPrivateChat != null)
        {
            Event_HasUnreadPrivateChat(unread);
        }
    }
    #endregion

    #region 按钮
    public void ButtonWorldOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        ShowChatPage(false);
    }

    public void ButtonPrivateOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        ShowChatPage(true);
    }

    public void ButtonSendOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // Input is trimmed, and a blank or whitespace-only message is ignored without a request.
        string words = chatInput.value == null ? string.Empty : chatInput.value.Trim();
        if (words.Length == 0)
        {
            return;
        }
        if (!isPrivatePage)
        {
            // The words are captured so the callback can add the sent text to the history without
            // waiting for a fetch.
            NetworkManager.SendWorldChatData(words, data => SendChatCallback(data, words));
        }
        else if (targetPlayerId == 0)
        {
            UISystem.ShowDialog(LocalizationTool.GetText("choose_private_chat_target"), null, ConfirmStyle.Yes, XiaoChanStyle.naughty);
        }
        else if (targetInfoType == 0)
        {
            NetworkManager.SendPrivateChatData(Player.UID, words, Player.HeadIconId, Player.PlayerName, Player.Vip,
                targetPlayerId, targetIconId, targetPlayerName, targetVip, targetServerId, data => SendChatCallback(data, words));
        }
        else
        {
            string familyName = Player.Family != null ? Player.Family.Name : string.Empty;
            // On the oversea path both sender and receiver ids go through
            // CommonTools.MakeLongBlackListUid and are sent as strings.
            NetworkManager.SendOverSeaPrivateChatData(CommonTools.MakeLongBlackListUid(Player.UID, Player.PlatformId).ToString(), words,
                Player.HeadIconId, Player.PlayerName, Player.Vip, familyName, City.CityLevel,
                CommonTools.MakeLongBlackListUid(targetPlayerId, targetPlatformId).ToString(), targetIconId, targetPlayerName, targetVip,
                targetFamilyName, targetCityLevel, data => SendChatCallback(data, words));
        }
    }

    public void ButtonCloseOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        SetPageVisible(false);
    }
    #endregion

    #region 回调函数
    void SendChatCallback(JsonObject data, string words)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("SendChatCallback --------------- with code:{0} data:{1}", code, data));
        if (code != NetworkManager.CODE_OK)
        {
            return;
        }
        // The input is cleared only after the server accepts the message, so text from a failed
        // send stays in the box.
        chatInput.value = string.Empty;
        CommonChatData chat = new CommonChatData();
        chat.uid = Player.UID;
        chat.playerName = Player.PlayerName;
        chat.headIconId = Player.HeadIconId;
        chat.vip = Player.Vip;
        chat.words = words;
        chat.time = data.ContainsKey("time") ? Convert.ToInt64(data["time"]) : (long)(GameSystem.GetCurrentServerTime() * 1000);
        // The history is chosen by the tab shown when the reply arrives, not when the send began.
        if (isPrivatePage)
        {
            // The same targetInfoType test as in ButtonSendOnClick picks the own-private type to
            // match the send path used.
            chat.chatType = targetInfoType == 0 ? ChatType.myPrivateChat : ChatType.myOverseaPrivate;
            chat.receivePlayerName = targetPlayerName;
            AddChat(privateChatList, chat);
        }
        else
        {
            chat.chatType = ChatType.world;
            AddChat(worldChatList, chat);
        }
        RefreshChatItems();
    }

    void GetWorldChatDataCallback(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        if (code != NetworkManager.CODE_OK)
        {
            return;
        }
        // Replies are merged through AddChat, so entries already held are dropped as duplicates.
        foreach (JsonObject item in data["chats"] as JsonArray)
        {
            CommonChatData chat = CommonChatData.FromJson(item);
            AddChat(worldChatList, chat);
        }
        // The history is updated even on the private tab, but it is only redrawn when the world
        // tab is shown.
        if (!isPrivatePage)
        {
            RefreshChatItems();
        }
    }

    void GetPrivateChatDataCallback(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        if (code != NetworkManager.CODE_OK)
        {
            return;
        }
        foreach (JsonObject item in data["chats"] as JsonArray)
        {
            // Fetched private history is always parsed as non-oversea; entries without a send
            // block are skipped.
            CommonChatData chat = ParsePrivateChat(item, false);
            if (chat != null)
            {
                AddChat(privateChatList, chat);
            }
        }
        if (isPrivatePage)
        {
            RefreshChatItems();
        }
    }

    void MarkPrivateChatReadTimeCallback(JsonObject data)
    {
        if (Convert.ToInt32(data["code"]) == NetworkManager.CODE_OK)
        {
            // The newest stored private time is recorded as the read time at the moment the reply
            // arrives.
            Player.LastPrivateChatReadTime = LastTime(privateChatList);
            SetPrivateUnread(false);
        }
    }

    void GetChatBlacklistCallback(JsonObject data)
    {
        if (Convert.ToInt32(data["code"]) != NetworkManager.CODE_OK)
        {
            return;
        }
        blacklistLoaded = true;
        // Entries are added to the existing set, so ids added locally before the load are kept.
        foreach (object uid in data["list"] as JsonArray)
        {
            blacklist.Add(Convert.ToInt64(uid));
        }
    }
    #endregion
}
