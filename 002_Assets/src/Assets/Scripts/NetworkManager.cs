/*
 * Keeps one shared connection object that does two jobs: signed HTTP calls to an account server,
 * and a persistent request/response and push channel to a game server. Account calls mostly block
 * until the reply arrives and then hand the parsed JSON to a callback. The one WWW post finishes
 * later inside a coroutine. Game-server responses, disconnects and server pushes only enqueue data
 * or set flags from inside the network client's callbacks. The owner must call Update every frame;
 * it drains those queues, shows error dialogs, dispatches callbacks, deduplicates replies by
 * msgID, and runs the reconnect and resend timeouts. Pending requests are kept in requestList so
 * that they can be sent again after a successful re-enter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using GOLib.Tool;
using UnityEngine;
using SimpleJson;

/// <summary>
/// 网络连接、账号服务器请求与基础游戏请求.
/// </summary>
public partial class NetworkManager
{
    /// <summary>
    /// Seconds either reconnectTimer or sendMsgTimer may run, advanced by RealTime.deltaTime in
    /// ProcessCommonCallBack, before the wait mask is cleared and an automatic retry or a
    /// retry/quit dialog follows.
    /// </summary>
    public const float TRY_RECONNECT_TIME_OUT = 8f;
    /// <summary>
    /// Limit for retryCount in GetWebRequest: caught failures restart the remote asset update until
    /// retryCount reaches five, and after that a network error dialog is shown instead.
    /// </summary>
    public const int MAX_RETRY_COUNT = 5;

    /// <summary>
    /// Created on first read of Instance; the constructor is public as well, so further objects can
    /// exist beside this one.
    /// </summary>
    private static NetworkManager instance = null;
    /// <summary>
    /// Set by CallWWWPost and read again by StartYieldWWW once the coroutine resumes; each
    /// CallWWWPost call overwrites both this and wwwCallback.
    /// </summary>
    private WWW www;
    private Action<JsonObject> wwwCallback;
    /// <summary>
    /// A format string whose {0} is replaced by the command name in PostWebRequest, GetWebRequest
    /// and PayAppstoreDone.
    /// </summary>
    public string accountServerAddress;
    public string dataServerAddress;
    /// <summary>
    /// channel and version are replaced by platform values in the static constructor on Android and
    /// iOS, and both enter nearly every signature built below.
    /// </summary>
    public static string channel = "go";
    public static string version = "1.0.0";
    /// <summary>
    /// Appended as the last '#'-separated field of every signSource before hashing with
    /// CommonTools.Md5Sum; it is never put into the posted form data itself.
    /// </summary>
    public static string serverSign = "YOUR_SERVER_SIGN";
    /// <summary>
    /// 0 means normal. An onKicked push sets it to 1, and Update sets it to 2 after showing the
    /// kicked dialog. Any nonzero value stops ProcessCommonCallBack from running.
    /// </summary>
    public static int beKickedState = 0;
    /// <summary>
    /// beAttackedState and unReadMail are set by PVPAttackedEventCallBack and NewMailEventCallBack,
    /// and Update only sets them back to zero.
    /// </summary>
    public static int beAttackedState = 0;
    public static int unReadMail = 0;
    /// <summary>
    /// Chosen at random in the constructor and sent with enterGame and reEnterGame requests.
    /// </summary>
    public static int clientID = 0;
    /// <summary>
    /// needUpdateServerTime asks Update to sync the clock; startRequestServerTime is true while a
    /// getServerTime request is outstanding, so only one is sent at a time.
    /// </summary>
    public static bool needUpdateServerTime = false;
    public static bool startRequestServerTime = false;
    public static DateTime requestServerTimeLocalDate;

    /// <summary>
    /// Both 200 and CODE_Silent (600) skip the error dialogs in ProcessCommonCallBack; callbacks
    /// are invoked for them just like for other codes.
    /// </summary>
    public static int CODE_OK = 200;
    public static int CODE_Silent = 600;
    public static int CODE_NO_RESPONSE = 700;
    public static int CODE_FAILED = 500;
    public static int CODE_FA_TIMEOUT = 501;
    public static int CODE_FA_TOKEN_INVALID = 1002;
    public static int CODE_FA_NO_SERVER_AVAILABLE = 2001;
    public static int CODE_FA_USERNAME_INVALID = 2002;
    public static int CODE_FA_PASSWORD_INVALID = 2003;
    public static int CODE_FA_USERNAME_DUPLICATED = 2004;
    public static int CODE_FA_USER_NOT_REGISTER = 2005;
    /// <summary>
    /// A response with this code never reaches its callback; ProcessCommonCallBack only logs it.
    /// </summary>
    public static int CODE_FA_REPEAT_MSG = 2007;
    public static int CODE_FA_NO_PLAYER_DATA = 4001;
    public static int CODE_FA_NO_CARD_DATA = 4002;
    public static int CODE_FA_VIP_LIMIT = 4003;
    public static int CODE_FA_USER_EXISTED = 4004;
    public static int CODE_AP_NOT_ENOUGH = 4010;
    public static int CODE_FA_INVALID_LEVEL_ID = 4020;
    public static int CODE_FA_NOT_BOSS_LEVEL_OPEN_DURATION = 4021;
    public static int CODE_FA_LEVEL_IN_CD = 4022;
    public static int CODE_FA_LEVEL_HAS_FINISHED = 4023;
    public static int CODE_FA_FREE_RECRUIT_IN_CD = 4030;
    public static int CODE_FA_INVALID_ITEM_ID = 4050;
    public static int CODE_FA_NO_ENOUGH_DIAMOND = 4051;
    public static int CODE_FA_INVALID_NUMBER = 4052;
    public static int CODE_FA_BARRACK_LIMIT_IS_MAX = 4054;
    public static int CODE_FA_BARRACK_IS_FULL = 4056;
    public static int CODE_FA_ITEM_NOT_ENOUGH = 4057;
    public static int CODE_FA_INVALID_PACKAGE_LEVEL = 4060;
    public static int CODE_FA_GOLD_NOT_ENOUGH = 4065;
    public static int CODE_FA_AIRSHIP_CRYSTAL_NOT_ENOUGH = 4070;
    public static int CODE_FA_AIRSHIP_LEVEL_REACHED_MAX = 4071;
    public static int CODE_FA_EVOLVE_CARD_NOT_MATCH = 4080;
    public static int CODE_FA_EVOLVE_PROP_COUNT_NOT_MATCH_STAR = 4081;
    public static int CODE_FA_MAIN_AND_VICE_CARD_STAR_DIFFERENT = 4082;
    public static int CODE_FA_MAIN_AND_VICE_CARD_ID_DIFFERENT = 4083;
    public static int CODE_FA_LESS_THAN_2_CARDS = 4084;
    public static int CODE_FA_SERVER_OVERLOAD = 5002;
    public static int CODE_DATA_BASE_ERROR = 6001;
    public static int CODE_REDIS_ERROR = 6100;
    public static int CODE_FA_SELF_IN_PK = 7001;
    public static int CODE_FA_ENEMY_IN_PK = 7002;
    public static int CODE_FA_NOT_ENOUGH_PK_TIMES = 7003;
    public static int CODE_FA_ENEMY_RANK_CHANGED = 7010;
    public static int CODE_FA_NAME_EXIST = 7020;
    public static int CODE_FA_NO_NEW_RECHARGE_INFO = 9005;

    /// <summary>
    /// Counter stamped into outgoing messages. While it is negative it is written but not advanced,
    /// so every message carries -1 until InitMsgID(resetID: true) sets it to 0. After that, each
    /// stamp takes the current value and then increments it (0, 1, 2, ...).
    /// </summary>
    private static int msgID = -1;
    /// <summary>
    /// Compared in CallRequestFunc so that a resent reEnterGame gets a new msgID from the counter
    /// instead of the one it was first sent with.
    /// </summary>
    private static string reEnterGameReqKey = "connector.entryHandler.reEnterGame";
    public static string gameServerHost;
    public static int gameServerPort;
    private AdvancedPomeloClient gameServerClient;
    private static string token = string.Empty;
    /// <summary>
    /// Filled by ServerPushCallBack on the network client's callback and emptied in
    /// ProcessServerPush during Update, so push handling always runs inside Update.
    /// </summary>
    private static Queue<JsonObject> serverPushDatas = new Queue<JsonObject>();
    private string pushEvent;
    /// <summary>
    /// callTryReconnect, reSendMessage and connectCallShowMask are one-shot requests set from
    /// callbacks and cleared in ProcessCommonCallBack, where the matching action runs.
    /// </summary>
    private bool callTryReconnect;
    /// <summary>
    /// Set true in the connect callback and false in DisconnectEventCallBack. CallRequestFunc sends
    /// only while it is true and otherwise starts a reconnect.
    /// </summary>
    private bool networkConnected;
    private bool reSendMessage;
    private bool connectCallShowMask;
    /// <summary>
    /// Incremented only by GetWebRequest's failure path, which compares it to MAX_RETRY_COUNT.
    /// </summary>
    private int retryCount;
    private static DateTime lastLocalTime;
    private string serverAddress = "https://account.example:4001/{0}";
    /// <summary>
    /// Read by ReconnectFinish to choose between the first-connect flow and ReEnterGame.
    /// </summary>
    public bool neverEnterGame = true;
    /// <summary>
    /// Keys are msgIDs sent but not yet answered; values are always 0 as added here. A reply whose
    /// nonzero msgID is not a key is treated as a duplicate and dropped.
    /// </summary>
    private Dictionary<int, int> msgIdRecord = new Dictionary<int, int>(20);
    /// <summary>
    /// Replies waiting to be dispatched in ProcessCommonCallBack, each item holding its callback,
    /// the reply data and the original request message.
    /// </summary>
    private Queue<CallBackItem> callbackQueue = new Queue<CallBackItem>(20);
    /// <summary>
    /// Requests that were sent (or queued while offline) and not yet answered. Replies take the
    /// first entry with a matching requestKey, and ReSendMessage walks this list.
    /// </summary>
    private List<CallBackItem> requestList = new List<CallBackItem>(20);
    /// <summary>
    /// reconnectTimer and sendMsgTimer use -1 for idle and a value of 0 or more for seconds
    /// elapsed. TryReconnect only proceeds when reconnectTimer is exactly -1.
    /// </summary>
    private float reconnectTimer = -1f;
    private float sendMsgTimer = -1f;
    /// <summary>
    /// Lets the first timeout of either timer retry on its own; the retry clears this flag, so
    /// later timeouts show a dialog instead.
    /// </summary>
    private bool enableAutoReconnect = true;

    public NetworkManager()
    {
        // The id is drawn once per constructed object and kept in a static field, so a second
        // NetworkManager would overwrite it.
        clientID = RandomTool.IntRange(1, 10000000);
        DataEyeTools.Init();
    }

    /// <summary>
    /// Runs before first use of the class, so channel and version hold platform values before any
    /// request builds a signature; other platforms keep the field defaults.
    /// </summary>
    static NetworkManager()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            channel = AndroidInterfaces.CallGetChannel();
            version = AndroidInterfaces.CallGetAppVersion();
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            channel = iOSInterfaces.CallGetChannel();
            version = iOSInterfaces.CallGetAppVersion();
        }
        // Lets HttpWebRequest open up to 16 connections to one host at once, instead of the
        // runtime default.
        ServicePointManager.DefaultConnectionLimit = 16;
    }

    /// <summary>
    /// Wraps the static token field; GetUid fills it from the account server and EnterGame and
    /// ReEnterGame send it.
    /// </summary>
    public string Token
    {
        get { return token; }
        set { token = value; }
    }

    public bool EnableAutoReconnect
    {
        get { return enableAutoReconnect; }
        set { enableAutoReconnect = value; }
    }

    /// <summary>
    /// Creates the object on first access without any locking, so the first access decides which
    /// object every later caller shares.
    /// </summary>
    public static NetworkManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new NetworkManager();
            }
            return instance;
        }
    }

    /// <summary>
    /// Per-frame pump; the order of steps matters. Clock sync starts first. The kicked state is
    /// handled before pushes. Callbacks and timers run last, and only when not kicked, so nothing
    /// resumes after a kick.
    /// </summary>
    public void Update()
    {
        // Starts a sync only when connected, wanted and not already running. If
        // GetServerTimeFinish gets a failure code, needUpdateServerTime stays true and another
        // request goes out on a later frame.
        if (networkConnected && needUpdateServerTime && !startRequestServerTime)
        {
            GetServerTime(GetServerTimeFinish);
        }
        if (beAttackedState == 1)
        {
            beAttackedState = 0;
        }
        if (unReadMail > 0)
        {
            unReadMail = 0;
        }
        // State 1 disconnects and shows a dialog whose answer goes to ExitGame. State then moves
        // to 2 so this block runs once; if no client exists the dialog is skipped but the state
        // still moves.
        if (beKickedState == 1)
        {
            if (gameServerClient != null)
            {
                NetworkWaitingMask.ClearMask(true);
                gameServerClient.disconnect(false, false);
                UISystem.ShowDialog(LocalizationTool.GetText("be_kicked"), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.naughty, new Action<bool>(ExitGame), null, string.Empty, string.Empty, false);
            }
            beKickedState = 2;
        }
        // Pushes are still drained after a kick, but replies, reconnects, resends and timeouts
        // stop because beKickedState is no longer 0.
        ProcessServerPush();
        if (beKickedState == 0)
        {
            ProcessCommonCallBack();
        }
    }

    /// <summary>
    /// Runs on the main thread from Update. It acts on the one-shot flags first, then dispatches
    /// every queued reply, then advances whichever timeout is active.
    /// </summary>
    private void ProcessCommonCallBack()
    {
        // The connect mask is shown here, one frame after ConnectGameServer sets the flag, because
        // ProcessCommonCallBack runs from Update.
        if (connectCallShowMask)
        {
            connectCallShowMask = false;
            NetworkWaitingMask.ShowMask(true, "connectCallShowMask");
        }
        // Set by DisconnectEventCallBack when the client reports an inner disconnect, so the
        // reconnect starts from Update.
        if (callTryReconnect)
        {
            callTryReconnect = false;
            TryReconnect();
        }
        // Set by ReEnterGameFinished, HandleInitMsgIDFinish or the resend retry; it sends every
        // pending request in requestList again.
        if (reSendMessage)
        {
            reSendMessage = false;
            ReSendMessage();
        }
        while (callbackQueue.Count > 0)
        {
            CallBackItem item = callbackQueue.Dequeue();
            // Dedup by msgID. Example: request 7 is recorded; its first reply removes 7 and is
            // dispatched; a second reply with 7 finds no key and is skipped entirely, including
            // mask release. msgID 0 is never recorded and always passes.
            if (item.data.ContainsKey("msgID"))
            {
                int id = Convert.ToInt32(item.data["msgID"]);
                if (msgIdRecord.ContainsKey(id) || id == 0)
                {
                    msgIdRecord.Remove(id);
                }
                else
                {
                    // 已经处理过的重复消息.
                    continue;
                }
            }
            // Items without any callback skip code checks and dialogs and only release the mask
            // below.
            if (item.callback != null || item.callback2 != null)
            {
                if (item.data.ContainsKey("code"))
                {
                    int code = Convert.ToInt32(item.data["code"]);
                    // 200 and 600 show nothing. 500, 4051 and 4065 show the server msg, or generic
                    // server_error text if there is none. Any other code shows ShowUnknowDialog
                    // with code and msg, or server_error if msg is absent.
                    if (code != CODE_OK && code != CODE_Silent)
                    {
                        if (CODE_FAILED == code || CODE_FA_NO_ENOUGH_DIAMOND == code || CODE_FA_GOLD_NOT_ENOUGH == code)
                        {
                            if (item.data.ContainsKey("msg"))
                            {
                                UISystem.ShowDialog(item.data["msg"].ToString(), null, ConfirmStyle.NoButton, XiaoChanStyle.normal, null, null, string.Empty, string.Empty, true);
                            }
                            else
                            {
                                UISystem.ShowDialog(LocalizationTool.GetText("server_error"), null, ConfirmStyle.NoButton, XiaoChanStyle.normal, null, null, string.Empty, string.Empty, true);
                            }
                        }
                        else if (item.data.ContainsKey("msg"))
                        {
                            UISystem.ShowUnknowDialog(code, item.data["msg"].ToString());
                        }
                        else
                        {
                            UISystem.ShowDialog(LocalizationTool.GetText("server_error"), null, ConfirmStyle.NoButton, XiaoChanStyle.normal, null, null, string.Empty, string.Empty, true);
                        }
                    }
                    // The callback runs even for failure codes, which have already shown a dialog
                    // above, so callbacks must check "code" themselves.
                    if (CODE_FA_REPEAT_MSG != code)
                    {
                        // callback2 takes precedence and also receives the request message that
                        // was sent, so the handler can see its own parameters.
                        if (item.callback2 != null)
                        {
                            item.callback2(item.data, item.msg);
                        }
                        else
                        {
                            item.callback(item.data);
                        }
                    }
                    else
                    {
                        Debug.Log("NetworkManager.CODE_FA_REPEAT_MSG");
                    }
                }
                else
                {
                    // A reply without "code" only shows server_error; its callback is never
                    // called.
                    UISystem.ShowDialog(LocalizationTool.GetText("server_error"), null, ConfirmStyle.NoButton, XiaoChanStyle.normal, null, null, string.Empty, string.Empty, true);
                }
            }
            // Releases the mask taken in CallRequestFunc under the same requestKey.
            // ConnectGameServer's item also asks for release, under an empty key.
            if (item.needMask)
            {
                NetworkWaitingMask.ShowMask(false, item.requestKey);
            }
            // Once NetworkWaitingMask reports no pending requests, both timeouts are cancelled,
            // because every masked request has been answered.
            if (NetworkWaitingMask.RequestCount <= 0)
            {
                reconnectTimer = -1f;
                sendMsgTimer = -1f;
            }
        }

        // reconnectTimer has priority; sendMsgTimer only advances on frames when no reconnect is
        // being timed.
        if (reconnectTimer >= 0f)
        {
            reconnectTimer += RealTime.deltaTime;
            // After 8 seconds without a connect reply, the client is dropped and the mask cleared.
            // The first such timeout reconnects automatically; later ones show a retry/quit
            // dialog.
            if (reconnectTimer >= TRY_RECONNECT_TIME_OUT)
            {
                reconnectTimer = -1f;
                if (gameServerClient != null)
                {
                    gameServerClient.disconnect(false, false);
                }
                NetworkWaitingMask.ClearMask(true);
                Debug.Log("reconnect time out clear mask");
                if (enableAutoReconnect)
                {
                    Debug.Log("Auto reconnect");
                    // Must be -1 before ReconnectRetryOnClick, because TryReconnect does nothing
                    // unless reconnectTimer is exactly -1.
                    reconnectTimer = -1f;
                    ReconnectRetryOnClick(true);
                    enableAutoReconnect = false;
                }
                else
                {
                    UISystem.ShowNetworkTimeOutDlg(LocalizationTool.GetText("connect_timeout"), string.Empty, ConfirmStyle.YesNo, XiaoChanStyle.naughty, new Action<bool>(ReconnectRetryOnClick), null, LocalizationTool.GetText("retry"), LocalizationTool.GetText("quit"), false);
                }
            }
        }
        else if (sendMsgTimer >= 0f)
        {
            sendMsgTimer += RealTime.deltaTime;
            // After 8 seconds without a reply since the last send, the mask is cleared. The first
            // timeout asks for a resend automatically, and later ones show a retry/quit dialog.
            if (sendMsgTimer >= TRY_RECONNECT_TIME_OUT)
            {
                sendMsgTimer = -1f;
                NetworkWaitingMask.ClearMask(true);
                Debug.Log("resend msg time out clear mask");
                if (enableAutoReconnect)
                {
                    sendMsgTimer = -1f;
                    ReSendMsgRetryOnClick(true);
                    // The flag is shared with the reconnect path, so after either automatic retry
                    // has been used, both timeouts fall back to the dialog until
                    // EnableAutoReconnect sets it back to true.
                    enableAutoReconnect = false;
                }
                else
                {
                    UISystem.ShowNetworkTimeOutDlg(LocalizationTool.GetText("connect_timeout"), string.Empty, ConfirmStyle.YesNo, XiaoChanStyle.naughty, new Action<bool>(ReSendMsgRetryOnClick), null, LocalizationTool.GetText("retry"), LocalizationTool.GetText("quit"), false);
                }
            }
        }
    }

    /// <summary>
    /// Handles each queued push by its "event" string; events not listed fall through and are
    /// dropped. Every push must carry an "event" key, or the indexer fails.
    /// </summary>
    private void ProcessServerPush()
    {
        while (serverPushDatas.Count > 0)
        {
            JsonObject data = serverPushDatas.Dequeue();
            pushEvent = data["event"].ToString();
            Debug.Log(string.Format("ProcessServerPush --------------- with pushEvent:{0} data:{1}", pushEvent, data));
            if (pushEvent == "rollMsg")
            {
                UISystem.Instance.mainUI.AddNewBroadcast(data);
            }
            else if (pushEvent == "newMail")
            {
                Debug.Log("new mail push!");
                UISystem.Instance.mailUI.DataDirty = true;
                if (UISystem.Instance.mailUI.Event_HasUnreadMail != null)
                {
                    Debug.Log("new mail event!");
                    UISystem.Instance.mailUI.Event_HasUnreadMail(true);
                }
            }
            else if (pushEvent == "shopReset")
            {
                UISystem.Instance.marketUI.ReadyToRefreshShopFreely(false);
            }
            else if (pushEvent == "payDone")
            {
                UISystem.Instance.rechargeUI.RechargeResultFinish(data);
            }
            else if (pushEvent == "dailyJobUpdate")
            {
                UISystem.Instance.activityUI.PushRefreshTaskProgress(data);
            }
            else if (pushEvent == "eatBread")
            {
                UISystem.Instance.activityUI.PushRefreshChiBaoZi(data);
            }
            else if (pushEvent == "onKicked")
            {
                // Only marks the kick; the disconnect and dialog happen in Update before the next
                // callback dispatch.
                beKickedState = 1;
            }
            else if (pushEvent == "teamSpeak")
            {
                // Skipped when the player has no family object.
                if (Player.Family != null)
                {
                    Player.Family.ChatNeedUpdate = true;
                }
            }
            else if (pushEvent == "upperKillRobber")
            {
                UISystem.Instance.cityUI.RobberCount = Constant.TAX_AVAILABLE_ROBBER_THRESHOLD;
                UISystem.Instance.preBattleUI.RobberDataDirty = true;
            }
            else if (pushEvent == "teamDismiss")
            {
                Player.FamilyId = 0;
                UISystem.ShowDialog(TextManager.GetText("your_family_has_been_dismissed"), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal, null, null, string.Empty, string.Empty, true);
                Player.RemoveAllHaloEffect();
            }
            else if (pushEvent == "teamKick")
            {
                Player.FamilyId = 0;
                UISystem.ShowDialog(TextManager.GetText("your_family_has_been_kicked"), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal, null, null, string.Empty, string.Empty, true);
                Player.RemoveAllHaloEffect();
            }
            else if (pushEvent == "teamGroup")
            {
                UISystem.Instance.familyUI.RefreshAfterServerPushedFamilyTeamState();
            }
            else if (pushEvent == "gotNewTask")
            {
                UISystem.Instance.taskUI.AddNewTask(data);
            }
            else if (pushEvent == "chatPush")
            {
                UISystem.Instance.worldChatUI.MarkAsNeedUpdateWroldChatData();
            }
            else if (pushEvent == "robberBossComeup")
            {
                Robber.hasBoss = true;
                UISystem.Instance.preBattleUI.RobberDataDirty = true;
                UISystem.Instance.cityUI.NeedShowRobberBoss = true;
                UISystem.Instance.cityUI.RobberCount = UISystem.Instance.cityUI.RobberCount;
            }
            else if (pushEvent == "siegePhaseChanged")
            {
                // The integer "phase" is cast straight to AttackCityState, so the server's
                // numbering must match the enum values.
                Debug.Log("siegePhaseChanged: " + (AttackCityState)Convert.ToInt32(data["phase"]));
                UISystem.Instance.attackCityUI.AttackCityState = (AttackCityState)Convert.ToInt32(data["phase"]);
                UISystem.Instance.worldMapUI.RefreshWorldMapInfo();
                // An open siege window is closed once the phase changes, after the state and world
                // map are refreshed.
                if (UISystem.Instance.attackCityUI.IsVisible)
                {
                    UISystem.Instance.attackCityUI.CloseOnClick(null);
                }
            }
            else if (pushEvent == "moneyPacketPush")
            {
                if (Player.Family != null)
                {
                    Player.Family.HasNewMoneyPacket = 1;
                }
            }
            else if (pushEvent == "chatP2pRecv")
            {
                UISystem.Instance.worldChatUI.ReceivePrivateChatData(data, false);
            }
            else if (pushEvent == "overseaChatP2p")
            {
                UISystem.Instance.worldChatUI.ReceivePrivateChatData(data, true);
            }
            else if (pushEvent == "factionPhaseChange")
            {
                // The phase is stored directly on the static FactionBattleUI.CurrentPhase, with no
                // UI refresh here.
                FactionBattleUI.CurrentPhase = (FactionBattlePhase)Convert.ToInt32(data["phase"]);
            }
            else if (pushEvent == "donateGrow")
            {
                // Applies the pet's new level and experience only when the push is for the
                // player's own family; petId must already be a key in PetDict.
                int teamId = Convert.ToInt32(data["teamid"]);
                int petId = Convert.ToInt32(data["petID"]);
                int resourceNum = Convert.ToInt32(data["resourceNum"]);
                int level = Convert.ToInt32(data["level"]);
                if (Player.FamilyId == teamId)
                {
                    Player.Family.PetDict[petId].Level = level;
                    Player.Family.PetDict[petId].Exp = resourceNum;
                }
            }
            else if (pushEvent == "donateHalo")
            {
                int teamId = Convert.ToInt32(data["teamid"]);
                int petId = Convert.ToInt32(data["petID"]);
                int spiritNum = Convert.ToInt32(data["spiritNum"]);
                if (Player.FamilyId == teamId)
                {
                    Player.Family.PetDict[petId].HaloExp = spiritNum;
                }
            }
            else if (pushEvent == "startHalo")
            {
                int teamId = Convert.ToInt32(data["teamid"]);
                int petId = Convert.ToInt32(data["petID"]);
                long time = Convert.ToInt64(data["time"]);
                // Zeroes halo progress, stores the activation time and rebuilds the halo effect
                // list from that pet's Frequency and the pushed time.
                if (Player.Family != null && Player.FamilyId == teamId)
                {
                    Player.Family.PetDict[petId].HaloExp = 0;
                    Player.Family.PetDict[petId].LastHaloActiveTime = time;
                    Player.RenewHaloEffectList(petId, Player.Family.PetDict[petId].FamilyPetData.Frequency, time);
                }
            }
            else if (pushEvent == "useHalo")
            {
                // Unlike the other halo pushes, this one has no family check and passes -1 as the
                // time argument.
                int petId = Convert.ToInt32(data["petID"]);
                int num = Convert.ToInt32(data["num"]);
                Player.RenewHaloEffectList(petId, num, -1L);
            }
        }
    }

    /// <summary>
    /// Drops the game-server connection if one was created. networkConnected changes only when the
    /// client raises its disconnect event.
    /// </summary>
    public void Close()
    {
        if (gameServerClient != null)
        {
            gameServerClient.disconnect(false, false);
        }
    }

    /// <summary>
    /// The bool parameter is unused; it lets this method serve as an Action&lt;bool&gt; dialog
    /// handler.
    /// </summary>
    public static void ExitGame(bool result)
    {
        NotificationManager.StartNotification();
        Application.Quit();
    }

    public static string GetChannelName()
    {
        return channel;
    }

    public static string GetVersion()
    {
        return version;
    }

    /// <summary>
    /// 连接游戏服务器.
    /// </summary>
    /// <param name="callback">回调方法</param>
    public void ConnectGameServer(Action<JsonObject> callback)
    {
        // Starts a connection and arms the 8-second reconnect timeout. On success the callback is
        // queued with code 200 and later runs from Update; failures reach no callback, so the
        // timeout is what recovers. Each call builds a new client object.
        Debug.Log("ConnectGameServer......|" + gameServerHost);
        reconnectTimer = 0f;
        connectCallShowMask = true;
        try
        {
            gameServerClient = new AdvancedPomeloClient(gameServerHost, gameServerPort, new Action<string>(onUnableConnect), new Action<string>(onLoseConnect));
            // Disconnect and push handlers are attached before connect, so events from the new
            // client are already captured.
            RegisterServerPush();
            gameServerClient.connect(null, new Action<JsonObject>((JsonObject result) =>
            {
                networkConnected = true;
                JsonObject data = new JsonObject();
                data["code"] = CODE_OK;
                callbackQueue.Enqueue(new CallBackItem(callback, data, string.Empty, null, true, false));
                // Cancels the timeout; the queued item still releases the connect mask when it is
                // dispatched.
                reconnectTimer = -1f;
            }));
        }
        catch (Exception e)
        {
            // Only the message is logged. reconnectTimer stays at 0, so the timeout path in
            // ProcessCommonCallBack later retries or asks the user.
            Debug.LogError(e.Message);
        }
    }

    public void RegisterServerPush()
    {
        // Requires gameServerClient to be set, so it is only called from ConnectGameServer after
        // the client is created.
        gameServerClient.on("disconnect", new Action<JsonObject>(DisconnectEventCallBack));
        gameServerClient.on("server.push.msg", new Action<JsonObject>(ServerPushCallBack));
    }

    private void ServerPushCallBack(JsonObject obj)
    {
        serverPushDatas.Enqueue(obj);
    }

    /// <summary>
    /// Handler for the reconnect timeout dialog: true clears the mask and reconnects, false quits.
    /// </summary>
    private void ReconnectRetryOnClick(bool retry)
    {
        if (retry)
        {
            NetworkWaitingMask.ClearMask(true);
            TryReconnect();
        }
        else
        {
            ExitGame(true);
        }
    }

    /// <summary>
    /// Handler for the resend timeout dialog: true sets reSendMessage so ProcessCommonCallBack
    /// resends on the next Update; false starts notifications and quits.
    /// </summary>
    private void ReSendMsgRetryOnClick(bool retry)
    {
        if (retry)
        {
            NetworkWaitingMask.ClearMask(true);
            reSendMessage = true;
        }
        else
        {
            NotificationManager.StartNotification();
            Application.Quit();
        }
    }

    /// <summary>
    /// Sends every pending request again with isReSend true, so none is added to requestList a
    /// second time. Each keeps the msgID already stamped in its message, so dedup still matches,
    /// except for reEnterGame.
    /// </summary>
    private void ReSendMessage()
    {
        showRequestList("ReSendMessage:");
        foreach (CallBackItem item in requestList)
        {
            if (item == null) continue;
            if (item.callback2 != null)
            {
                // needMsgID is passed as true, but it only takes effect for the reEnterGame key,
                // which is stamped again in CallRequestFunc.
                CallRequest(item.requestKey, item.msg, item.callback2, true, item.needMask, item.justOne, true);
            }
            else
            {
                CallRequest(item.requestKey, item.msg, item.callback, true, item.needMask, item.justOne, true);
            }
        }
    }

    private void PVPAttackedEventCallBack(JsonObject obj)
    {
        beAttackedState = 1;
    }

    private void NewMailEventCallBack(JsonObject obj)
    {
        unReadMail = 1;
    }

    /// <summary>
    /// Acts only on the first disconnect after a connect. An inner disconnect schedules an
    /// automatic reconnect; any other disconnect just marks the link down, and the next request
    /// triggers TryReconnect.
    /// </summary>
    private void DisconnectEventCallBack(JsonObject obj)
    {
        Debug.Log("DisconnectEventCallBack!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
        if (networkConnected)
        {
            if (Convert.ToBoolean(obj["innerDisconnect"]))
            {
                callTryReconnect = true;
            }
            networkConnected = false;
        }
    }

    /// <summary>
    /// reconnectTimer is -1 only when no connect attempt is being timed. Because ConnectGameServer
    /// sets it to 0 until success or timeout, overlapping reconnects are ignored.
    /// </summary>
    public void TryReconnect()
    {
        if (reconnectTimer == -1f)
        {
            if (gameServerClient != null)
            {
                gameServerClient.disconnect(false, false);
            }
            NetworkWaitingMask.ClearMask(true);
            // The old client is dropped and masks cleared first, so the new connect starts from a
            // clean state.
            ConnectGameServer(ReconnectFinish);
        }
    }

    /// <summary>
    /// Runs from the callback queue after a reconnect. Before the player has entered the game, the
    /// initial connect flow starts again; afterwards the session is restored with ReEnterGame.
    /// </summary>
    private void ReconnectFinish(JsonObject obj)
    {
        if (neverEnterGame)
        {
            UISystem.Instance.initialUI.FirstConnectServer();
        }
        else
        {
            ReEnterGame(ReEnterGameFinished);
        }
    }

    /// <summary>
    /// On success it refreshes game data and sets reSendMessage, so requests left pending during
    /// the outage go out again. If the faction battle screen is open, its view is reloaded by the
    /// matching summary or enter request.
    /// </summary>
    private static void ReEnterGameFinished(JsonObject data)
    {
        Debug.Log("ReEnterGameFinished --------------- " + data.ToString());
        int code = Convert.ToInt32(data["code"]);
        if (CODE_OK == code)
        {
            GameSystem.RefreshReEnterGameData(data);
            Instance.reSendMessage = true;
            if (UISystem.Instance.factionBattleUI.gameObject.activeInHierarchy)
            {
                if (UISystem.Instance.factionBattleUI.pageMap.activeSelf)
                {
                    FactionBattleSummary(Player.FactionBattleType, (JsonObject summaryData) =>
                    {
                        FactionBattleUI.instance.FactionBattleSummaryFinish(summaryData);
                    });
                }
                else if (Player.FactionBattleType == FactionBattleType.FactionBattleType_Normal)
                {
                    FactionEnter(UISystem.Instance.factionBattleUI.CurrentRoomID, Player.FactionBattleType, (JsonObject enterData) =>
                    {
                        UISystem.Instance.factionBattleUI.FactionEnterFinish(enterData);
                    });
                }
                else
                {
                    FactionEnter(UISystem.Instance.factionBattleUI.CurrentRoomID, Player.FactionBattleType, (JsonObject enterData) =>
                    {
                        UISystem.Instance.factionBattleUI.FactionBattleOverSeaEnterFinish(enterData);
                    });
                }
            }
        }
        else if (CODE_FA_TOKEN_INVALID == code)
        {
            // An expired token cannot be recovered here; the dialog's answer goes to ExitGame.
            UISystem.ShowDialog(LocalizationTool.GetText("CODE_FA_TOKEN_INVALID"), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.naughty, new Action<bool>(ExitGame), null, string.Empty, string.Empty, false);
        }
    }

    private void HandleInitMsgIDFinish(JsonObject data)
    {
        // Sets the resend flag, so pending requests go out again on the next Update.
        reSendMessage = true;
    }

    private void onUnableConnect(string errmsg)
    {
    }

    private void onLoseConnect(string errmsg)
    {
    }

    private void showRequestList(string prefix)
    {
    }

    private void CallRequest(string requestKey, JsonObject msg, Action<JsonObject, JsonObject> callback2, bool isReSend = false, bool needMask = true, bool justOne = false, bool needMsgID = true)
    {
        CallRequestFunc(requestKey, msg, null, callback2, isReSend, needMask, justOne, needMsgID);
    }

    private void CallRequest(string requestKey, JsonObject msg, Action<JsonObject> callback, bool isReSend = false, bool needMask = true, bool justOne = false, bool needMsgID = true)
    {
        CallRequestFunc(requestKey, msg, callback, null, isReSend, needMask, justOne, needMsgID);
    }

    /// <summary>
    /// Core send path. A new request may be dropped by justOne, then gets its msgID and is stored
    /// in requestList. It is sent right away if connected; otherwise a reconnect is started and the
    /// entry waits for a later resend.
    /// </summary>
    private void CallRequestFunc(string requestKey, JsonObject msg, Action<JsonObject> callback, Action<JsonObject, JsonObject> callback2, bool isReSend = false, bool needMask = true, bool justOne = false, bool needMsgID = true)
    {
        Debug.Log("NetworkManager::CallRequest: networkConnected:" + networkConnected.ToString() + " isReSend:" + isReSend);
        if (!isReSend)
        {
            // Example: ReEnterGame uses justOne, so a second call while the first is still pending
            // returns here without sending or registering its callback.
            if (justOne)
            {
                foreach (CallBackItem item in requestList)
                {
                    if (item != null && item.requestKey == requestKey)
                    {
                        return;
                    }
                }
            }
            // msgID 0 means untracked: such replies always pass the duplicate check, and the value
            // is never added to msgIdRecord.
            if (needMsgID)
            {
                msg["msgID"] = msgID;
                if (msgID >= 0)
                {
                    msgID++;
                }
            }
            else
            {
                msg["msgID"] = 0;
            }
            // The stored item has no data yet; the reply lambda fills it in before queueing it.
            if (callback2 != null)
            {
                requestList.Add(new CallBackItem(callback2, null, requestKey, msg, needMask, justOne));
            }
            else
            {
                requestList.Add(new CallBackItem(callback, null, requestKey, msg, needMask, justOne));
            }
            int id = Convert.ToInt32(msg["msgID"]);
            // Example: after InitMsgID(resetID: true), the first tracked message gets 0 and is not
            // recorded; the next gets 1, which is recorded and waits here until its reply arrives.
            if (!msgIdRecord.ContainsKey(id) && id != 0)
            {
                msgIdRecord.Add(id, 0);
            }
        }
        else if (requestKey == reEnterGameReqKey)
        {
            // Only runs when a reEnterGame entry is still pending; its message gets a new counter
            // value, while other resent messages keep the msgID they were first sent with.
            foreach (CallBackItem item in requestList)
            {
                if (item != null && item.requestKey == requestKey)
                {
                    if (needMsgID)
                    {
                        msg["msgID"] = msgID;
                        if (msgID >= 0)
                        {
                            msgID++;
                        }
                    }
                    else
                    {
                        msg["msgID"] = 0;
                    }
                    break;
                }
            }
        }

        if (networkConnected)
        {
            // Player identity is added at send time, so resent messages carry the current UID and
            // server id.
            msg["playerUid"] = Player.UID;
            msg["uServerID"] = Player.ServerId;
            showRequestList("networkConnected:");
            // Replies are matched by requestKey, not msgID. With two pending entries under one
            // key, a reply takes the first entry. If no entry is found, a new item is built from
            // this call's callback.
            gameServerClient.request(requestKey, msg, new Action<JsonObject>((JsonObject data) =>
            {
                int index = -1;
                for (int i = 0; i < requestList.Count; i++)
                {
                    if (requestList[i].requestKey == requestKey)
                    {
                        index = i;
                        break;
                    }
                }
                if (index != -1)
                {
                    requestList[index].data = data;
                    callbackQueue.Enqueue(requestList[index]);
                    Debug.Log("--->>>Cache request removed:" + requestList[index].requestKey);
                    requestList.RemoveAt(index);
                }
                else if (callback2 != null)
                {
                    callbackQueue.Enqueue(new CallBackItem(callback2, data, requestKey, msg, true, false));
                }
                else
                {
                    callbackQueue.Enqueue(new CallBackItem(callback, data, requestKey, msg, true, false));
                }
            }));
            // The mask stays up until ProcessCommonCallBack releases it for the matching reply.
            if (needMask)
            {
                NetworkWaitingMask.ShowMask(true, requestKey);
            }
            // Every send restarts the resend timeout from zero, so it measures time since the
            // latest send.
            sendMsgTimer = 0f;
        }
        else
        {
            // The entry stays in requestList; it is only sent after a reconnect whose
            // ReEnterGameFinished, or InitMsgID completion, sets reSendMessage.
            TryReconnect();
        }
    }

    /// <summary>
    /// Sends a form-encoded POST and blocks the calling thread until the reply or the 10000 ms
    /// timeout. Any exception, including a missing "code" in the reply, is caught. If
    /// catchException is set the result holds code 501 and the message; otherwise it is an empty
    /// object with no "code" key.
    /// </summary>
    private JsonObject PostWebRequest(string httpAddress, string command, string paramData, System.Text.Encoding dataEncode, bool catchException = true)
    {
        HttpStatusCode statusCode = default(HttpStatusCode);
        try
        {
            byte[] bytes = dataEncode.GetBytes(paramData);
            // The command replaces {0} in the address, so httpAddress must contain exactly that
            // placeholder.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new Uri(string.Format(httpAddress, command)));
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            request.Timeout = 10000;
            request.ContentLength = bytes.Length;
            Stream requestStream = request.GetRequestStream();
            requestStream.Write(bytes, 0, bytes.Length);
            requestStream.Close();
            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            statusCode = response.StatusCode;
            StreamReader reader = new StreamReader(response.GetResponseStream());
            JsonObject result = (JsonObject)SimpleJson.SimpleJson.DeserializeObject(reader.ReadToEnd());
            int code = Convert.ToInt32(result["code"]);
            // For codes 500, 4051 and 4065 a dialog is shown here, and the result is still
            // returned, so callers may show their own handling too.
            if (CODE_FAILED == code || CODE_FA_NO_ENOUGH_DIAMOND == code || CODE_FA_GOLD_NOT_ENOUGH == code)
            {
                Debug.LogWarning("PostWebRequest : " + string.Format(httpAddress, command) + result.ToString());
                UISystem.ShowDialog(string.Format("{0}({1})", Convert.ToString(result["msg"]), code.ToString(), command), null, ConfirmStyle.NoButton, XiaoChanStyle.naughty, null, null, string.Empty, string.Empty, true);
            }
            reader.Close();
            response.Close();
            requestStream.Close();
            return result;
        }
        catch (Exception e)
        {
            Debug.Log("PostWebRequest Exception: " + e);
            if (catchException)
            {
                JsonObject errorResult = new JsonObject();
                errorResult["code"] = CODE_FA_TIMEOUT;
                errorResult["message"] = e.Message;
                Debug.LogWarning("PostWebRequest : catch : " + string.Format(httpAddress, command) + " " + statusCode.ToString());
                // Failures of the server query stay silent. statusCode stays at its default when
                // no response was received, so a timeout shows as "(0-command)".
                if (command != "slgQueryServer")
                {
                    UISystem.ShowDialog(string.Format("{0}({1}-{2})", TextManager.GetText("network_error"), (int)statusCode, command), null, ConfirmStyle.NoButton, XiaoChanStyle.naughty, null, null, string.Empty, string.Empty, true);
                }
                return errorResult;
            }
            Debug.LogWarning("PostWebRequest : catch : " + string.Format(httpAddress, command) + " " + statusCode.ToString());
            return new JsonObject();
        }
    }

    /// <summary>
    /// Blocking GET with the same parsing, dialog rules and 10000 ms timeout as PostWebRequest.
    /// When a failure is caught, it restarts the remote asset update instead of showing a dialog
    /// until the retry limit is reached.
    /// </summary>
    private JsonObject GetWebRequest(string httpAddress, string command, System.Text.Encoding dataEncode, bool catchException = true)
    {
        HttpStatusCode statusCode = default(HttpStatusCode);
        try
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new Uri(string.Format(httpAddress, command)));
            request.Method = "GET";
            request.Timeout = 10000;
            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            statusCode = response.StatusCode;
            StreamReader reader = new StreamReader(response.GetResponseStream());
            JsonObject result = (JsonObject)SimpleJson.SimpleJson.DeserializeObject(reader.ReadToEnd());
            int code = Convert.ToInt32(result["code"]);
            if (CODE_FAILED == code || CODE_FA_NO_ENOUGH_DIAMOND == code || CODE_FA_GOLD_NOT_ENOUGH == code)
            {
                Debug.LogWarning("GetWebRequest : " + string.Format(httpAddress, command) + result.ToString());
                UISystem.ShowDialog(string.Format("{0}({1})", Convert.ToString(result["msg"]), code.ToString(), command), null, ConfirmStyle.NoButton, XiaoChanStyle.naughty, null, null, string.Empty, string.Empty, true);
            }
            reader.Close();
            response.Close();
            return result;
        }
        catch (Exception e)
        {
            Debug.Log("GetWebRequest Exception: " + e);
            if (catchException)
            {
                JsonObject errorResult = new JsonObject();
                errorResult["code"] = CODE_FA_TIMEOUT;
                errorResult["message"] = e.Message;
                // Example: the first five caught failures raise retryCount from 0 to 5 and restart
                // the asset update. The sixth and later failures show the network_error dialog,
                // because retryCount is no longer below 5.
                if (retryCount < MAX_RETRY_COUNT)
                {
                    retryCount++;
                    AssetManager.StartUpdateRemoteAsset();
                }
                else
                {
                    Debug.LogWarning("GetWebRequest : catch : " + string.Format(httpAddress, command) + " " + statusCode.ToString());
                    UISystem.ShowDialog(string.Format("{0}({1}-{2})", TextManager.GetText("network_error"), (int)statusCode, command), null, ConfirmStyle.NoButton, XiaoChanStyle.naughty, null, null, string.Empty, string.Empty, true);
                }
                return errorResult;
            }
            Debug.LogWarning("GetWebRequest : catch : " + string.Format(httpAddress, command) + " " + statusCode.ToString());
            return new JsonObject();
        }
    }

    /// <summary>
    /// Unlike the other account calls this one does not block: the callback runs later, when
    /// StartYieldWWW resumes after the download.
    /// </summary>
    private void CallWWWPost(string requestURL, WWWForm postParam, Action<JsonObject> callback)
    {
        www = new WWW(requestURL, postParam);
        wwwCallback = callback;
        CoroutineTool.DoCoroutine(StartYieldWWW(), (Action)null);
    }

    private IEnumerator StartYieldWWW()
    {
        yield return www;
        // The reply body is parsed without any status or code check, and the result goes straight
        // to the callback.
        JsonObject data = (JsonObject)SimpleJson.SimpleJson.DeserializeObject(www.text);
        if (wwwCallback != null)
        {
            wwwCallback(data);
        }
    }

    public string GetVersionText()
    {
        return GetVersion();
    }

    /// <summary>
    /// 查询游戏服务器地址.
    /// </summary>
    /// <param name="callback">回调方法</param>
    public void QueryServerAddress(Action<JsonObject> callback)
    {
        // Signing scheme used by the account calls: the signed fields are joined with '#',
        // serverSign is appended, and the string is hashed with Md5Sum. With the defaults the
        // signed text is "go#1.0.0#" followed by serverSign. This call alone posts to
        // serverAddress rather than accountServerAddress.
        string strVersion = GetVersionText();
        string signSource = string.Format("{0}#{1}#{2}", channel, strVersion, serverSign);
        string textPostData = string.Format("channel={0}&version={1}&sign={2}", channel, strVersion, CommonTools.Md5Sum(signSource));
        callback(PostWebRequest(Instance.serverAddress, "slgQueryServer", textPostData, System.Text.Encoding.Default, true));
    }

    public void idfa_deviceid_replace(Action<JsonObject> callback)
    {
        // SystemInfo.deviceUniqueIdentifier is sent as deviceid and CommonTools.GetDeviceUID as
        // idfa, and both appear in the signature in that order.
        string strVersion = GetVersionText();
        string deviceUid = CommonTools.GetDeviceUID();
        string signSource = string.Format("{0}#{1}#{2}#{3}#{4}", channel, SystemInfo.deviceUniqueIdentifier, deviceUid, strVersion, serverSign);
        string textPostData = string.Format("channel={0}&deviceid={1}&idfa={2}&version={3}&sign={4}", channel, SystemInfo.deviceUniqueIdentifier, deviceUid, strVersion, CommonTools.Md5Sum(signSource));
        // catchException is false, so on failure the callback receives an empty object without
        // "code".
        callback(PostWebRequest(Instance.accountServerAddress, "idfa_deviceid_replace", textPostData, System.Text.Encoding.Default, false));
    }

    public void ActiveGame(int step)
    {
        // Fire and forget: the result is discarded, and failures are only logged because
        // catchException is false.
        string signSource = string.Format("{0}#{1}#{2}#{3}", channel, CommonTools.GetDeviceUID(), step, serverSign);
        string textPostData = string.Format("channel={0}&deviceId={1}&step={2}&sign={3}", channel, CommonTools.GetDeviceUID(), step, CommonTools.Md5Sum(signSource));
        PostWebRequest(Instance.accountServerAddress, "ActiveGame", textPostData, System.Text.Encoding.Default, false);
    }

    public void SlgLoginAGame(string sessionid, string accountid, Action<JsonObject> callback)
    {
        string strVersion = GetVersionText();
        string signSource = string.Format("{0}#{1}#{2}#{3}#{4}", accountid, channel, sessionid, strVersion, serverSign);
        // accountid and sessionid are URL-escaped in the body but signed in raw form, so the
        // server must unescape them before checking the hash.
        string textPostData = string.Format("accountid={0}&channel={1}&sessionid={2}&version={3}&sign={4}", Uri.EscapeDataString(accountid ?? string.Empty), channel, Uri.EscapeDataString(sessionid ?? string.Empty), strVersion, CommonTools.Md5Sum(signSource));
        callback(PostWebRequest(Instance.accountServerAddress, "slgLoginAGame", textPostData, System.Text.Encoding.Default, true));
    }

    /// <summary>
    /// 拉取服务器列表.
    /// </summary>
    /// <param name="userName">用户名</param>
    /// <param name="callback">回调方法</param>
    public void GetServerInfo(string userName, Action<JsonObject> callback)
    {
        // The user name is sent as sdkuid, escaped in the body and raw in the signature.
        string strVersion = GetVersionText();
        string signSource = string.Format("{0}#{1}#{2}#{3}", channel, userName, strVersion, serverSign);
        string textPostData = string.Format("channel={0}&sdkuid={1}&version={2}&sign={3}", channel, Uri.EscapeDataString(userName ?? string.Empty), strVersion, CommonTools.Md5Sum(signSource));
        callback(PostWebRequest(Instance.accountServerAddress, "slgServerList", textPostData, System.Text.Encoding.Default, true));
    }

    /// <summary>
    /// 注册账号.
    /// </summary>
    /// <param name="userID">账号</param>
    /// <param name="password">密码</param>
    /// <param name="guest">是否游客</param>
    /// <param name="callback">回调方法</param>
    public void Register(string userID, string password, bool guest, Action<JsonObject> callback)
    {
        string strVersion = GetVersionText();
        int isGuest = guest ? 1 : 0;
        // The signature order (channel, device uid, guest flag, password, userID, version) differs
        // from the body order; the body sends the device uid as imei.
        string signSource = string.Format("{0}#{1}#{2}#{3}#{4}#{5}#{6}", channel, CommonTools.GetDeviceUID(), isGuest, password, userID, strVersion, serverSign);
        string textPostData = string.Format("channel={0}&sdkuid={1}&passwd={2}&sign={3}&imei={4}&isguest={5}&version={6}", channel, Uri.EscapeDataString(userID ?? string.Empty), Uri.EscapeDataString(password ?? string.Empty), CommonTools.Md5Sum(signSource), CommonTools.GetDeviceUID(), isGuest, strVersion);
        callback(PostWebRequest(Instance.accountServerAddress, "slgRegister", textPostData, System.Text.Encoding.Default, true));
    }

    /// <summary>
    /// 账号登录.
    /// </summary>
    /// <param name="userID">账号</param>
    /// <param name="password">密码</param>
    /// <param name="callback">回调方法</param>
    public void Login(string userID, string password, Action<JsonObject> callback)
    {
        string strVersion = GetVersionText();
        // Signed as channel, password, userID, version, serverSign; userID and password are
        // escaped only in the body.
        string signSource = string.Format("{0}#{1}#{2}#{3}#{4}", channel, password, userID, strVersion, serverSign);
        string textPostData = string.Format("channel={0}&sdkuid={1}&passwd={2}&version={3}&sign={4}", channel, Uri.EscapeDataString(userID ?? string.Empty), Uri.EscapeDataString(password ?? string.Empty), strVersion, CommonTools.Md5Sum(signSource));
        callback(PostWebRequest(Instance.accountServerAddress, "slgLogin", textPostData, System.Text.Encoding.Default, true));
    }

    /// <summary>
    /// 绑定账号.
    /// </summary>
    /// <param name="userID">账号</param>
    /// <param name="password">密码</param>
    /// <param name="callback">回调方法</param>
    public void BindAccount(string userID, string password, Action<JsonObject> callback)
    {
        string strVersion = GetVersionText();
        // Links the device uid, sent as autouid, to the given account; the device uid is the first
        // signed field.
        string signSource = string.Format("{0}#{1}#{2}#{3}#{4}#{5}", CommonTools.GetDeviceUID(), channel, password, userID, strVersion, serverSign);
        string textPostData = string.Format("channel={0}&autouid={1}&sdkuid={2}&passwd={3}&version={4}&sign={5}", channel, CommonTools.GetDeviceUID(), Uri.EscapeDataString(userID ?? string.Empty), Uri.EscapeDataString(password ?? string.Empty), strVersion, CommonTools.Md5Sum(signSource));
        callback(PostWebRequest(Instance.accountServerAddress, "slgBind", textPostData, System.Text.Encoding.Default, true));
    }

    /// <summary>
    /// 获取玩家uid与token.
    /// </summary>
    /// <param name="callback">回调方法</param>
    public void GetUid(string userID, string password, int serverId, string session, Action<JsonObject> callback)
    {
        // Stores token and Player.UID from the reply before the callback runs, so EnterGame called
        // from the callback already has both values.
        string deviceUid = CommonTools.GetDeviceUID();
        string strVersion = GetVersionText();
        string signSource = string.Format("{0}#{1}#{2}#{3}#{4}#{5}#{6}#{7}", channel, deviceUid, password, userID, serverId, session, strVersion, serverSign);
        string textPostData = string.Format("channel={0}&sdkuid={1}&passwd={2}&serverid={3}&session={4}&version={5}&deviceId={6}&sign={7}", channel, Uri.EscapeDataString(userID ?? string.Empty), Uri.EscapeDataString(password ?? string.Empty), serverId, Uri.EscapeDataString(session ?? string.Empty), strVersion, deviceUid, CommonTools.Md5Sum(signSource));
        JsonObject result = PostWebRequest(Instance.accountServerAddress, "slgGetuid", textPostData, System.Text.Encoding.Default, true);
        if (result.ContainsKey("token"))
        {
            token = result["token"].ToString();
        }
        if (result.ContainsKey("uid"))
        {
            Player.UID = Convert.ToInt32(result["uid"]);
        }
        callback(result);
    }

    public void PayStart(string money, int payId, Action<JsonObject> callback)
    {
        // Forwards unchanged to PayStartChecked.
        PayStartChecked(money, payId, callback);
    }

    public void PayStartChecked(string money, int payId, Action<JsonObject> callback)
    {
        string strVersion = GetVersionText();
        // Signed as channel, money, payId, server id, UID, version. The body takes the player's
        // current UID and ServerId, so GetUid and server selection must come first.
        string signSource = string.Format("{0}#{1}#{2}#{3}#{4}#{5}#{6}", channel, money, payId, Player.ServerId, Player.UID, strVersion, serverSign);
        string textPostData = string.Format("uid={0}&serverid={1}&money={2}&payid={3}&channel={4}&version={5}&sign={6}", Player.UID, Player.ServerId, money, payId, channel, strVersion, CommonTools.Md5Sum(signSource));
        callback(PostWebRequest(Instance.accountServerAddress, "slgPayStart", textPostData, System.Text.Encoding.Default, true));
    }

    public void PayCancel(string orderGo, Action<JsonObject> callback)
    {
        // Signs only the order id and UID, and sends neither channel nor version.
        string signSource = string.Format("{0}#{1}#{2}", orderGo, Player.UID, serverSign);
        string textPostData = string.Format("uid={0}&orderGo={1}&sign={2}", Player.UID, orderGo, CommonTools.Md5Sum(signSource));
        callback(PostWebRequest(Instance.accountServerAddress, "slgPayCancel", textPostData, System.Text.Encoding.Default, true));
    }

    public void PayAppstoreDone(string transactionID, string transactionReceipt, Action<JsonObject> callback)
    {
        string strVersion = GetVersionText();
        Debug.Log("PayAppstoreDone:" + transactionID);
        // The receipt is the first signed field. The form is posted through CallWWWPost, so the
        // callback runs later on the coroutine.
        string signSource = string.Format("{0}#{1}#{2}#{3}#{4}#{5}", transactionReceipt, Player.ServerId, transactionID, Player.UID, strVersion, serverSign);
        WWWForm form = new WWWForm();
        form.AddField("receipt-data", transactionReceipt);
        form.AddField("serverid", Player.ServerId);
        form.AddField("transaction_id", transactionID);
        form.AddField("uid", Player.UID);
        form.AddField("version", strVersion);
        form.AddField("sign", CommonTools.Md5Sum(signSource));
        string requestURL = string.Format(Instance.accountServerAddress, "slgPayAppstoreDone");
        CallWWWPost(requestURL, form, callback);
    }

    public void GetDataVersion(Action<JsonObject> callback)
    {
        string strVersion = GetVersionText();
        string signSource = string.Format("{0}#{1}#{2}", channel, strVersion, serverSign);
        // Parameters go in the query string that is substituted for {0}, because this request is a
        // GET.
        string command = string.Format("getDataVersion?version={0}&channel={1}&sign={2}", strVersion, channel, CommonTools.Md5Sum(signSource));
        callback(GetWebRequest(Instance.accountServerAddress, command, System.Text.Encoding.UTF8, true));
    }

    /// <summary>
    /// 获取服务器时间.
    /// </summary>
    /// <param name="callback">回调方法</param>
    public static void GetServerTime(Action<JsonObject> callback)
    {
        // Records the local send time for the delay calculation in GetServerTimeFinish. Sent
        // without a tracked msgID, so the reply bypasses dedup.
        startRequestServerTime = true;
        requestServerTimeLocalDate = DateTime.Now;
        lastLocalTime = DateTime.Now;
        JsonObject request = new JsonObject();
        Instance.CallRequest("connector.entryHandler.getServerTime", request, callback, false, true, false, false);
    }

    /// <summary>
    /// Sets the game clock from the server time plus the estimated one-way delay. On a failure
    /// code, needUpdateServerTime stays true and Update asks again.
    /// </summary>
    public static void GetServerTimeFinish(JsonObject data)
    {
        startRequestServerTime = false;
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("GetServerTimeFinish --------------- with code:{0} data:{1}", code, data));
        if (CODE_OK == code)
        {
            needUpdateServerTime = false;
            // Example: an 800 ms round trip becomes 400 ms (half), so start time = serverTime +
            // 400. A round trip of 1500 ms or more is used in full.
            long delay = (long)(DateTime.Now - requestServerTimeLocalDate).TotalMilliseconds;
            if (delay < 1500L)
            {
                delay /= 2L;
            }
            GameSystem.GameStartServerTime = Convert.ToInt64(data["serverTime"]) + delay;
            GameSystem.GameStartLocalTime = lastLocalTime.AddMilliseconds(delay);
        }
    }

    public static void EnterGame(Action<JsonObject> callback)
    {
        // Uses the UID and token stored by GetUid; sent with msgID 0, so it is not tracked for
        // duplicates.
        string strVersion = Instance.GetVersionText();
        JsonObject request = new JsonObject();
        request["uid"] = Player.UID;
        request["clientID"] = clientID;
        request["channel"] = channel;
        request["deviceId"] = CommonTools.GetDeviceUID();
        request["version"] = strVersion;
        request["token"] = token;
        Instance.CallRequest("connector.entryHandler.enterGame", request, callback, false, true, false, false);
    }

    /// <summary>
    /// With resetID the counter restarts at 0 and every recorded msgID is forgotten, so replies to
    /// older tracked messages are then treated as duplicates.
    /// </summary>
    public static void InitMsgID(Action<JsonObject> callback, bool resetID = false)
    {
        string strVersion = Instance.GetVersionText();
        JsonObject request = new JsonObject();
        request["uid"] = Player.UID;
        request["version"] = strVersion;
        if (resetID)
        {
            msgID = 0;
            Instance.msgIdRecord.Clear();
        }
        Instance.CallRequest("connector.entryHandler.initMsgID", request, callback, false, true, false, false);
    }

    public static void ReEnterGame(Action<JsonObject> callback)
    {
        string strVersion = Instance.GetVersionText();
        JsonObject request = new JsonObject();
        request["uid"] = Player.UID;
        request["clientID"] = clientID;
        request["channel"] = channel;
        request["version"] = strVersion;
        request["token"] = token;
        // justOne is true, so at most one reEnterGame can be pending. The call also goes through
        // the same reconnect path as other requests when offline.
        Instance.CallRequest(reEnterGameReqKey, request, callback, false, true, true, false);
    }

    public static void Rename(string newName, Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        request["name"] = newName;
        // The game requests from here on use the defaults: masked, tracked by msgID, and allowed
        // to repeat.
        Instance.CallRequest("game.playerHandler.rename", request, callback);
    }

    public static void RandomName(Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        Instance.CallRequest("game.playerHandler.randomName", request, callback);
    }

    public static void RestoreAP(Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        Instance.CallRequest("game.playerHandler.restoreAP", request, callback);
    }

    public static void RefreshAP(Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        Instance.CallRequest("game.playerHandler.refreshAP", request, callback);
    }

    public static void BuildingUpgrade(BuildingId bid, Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        request["bid"] = bid;
        Instance.CallRequest("game.buildingHandler.upgrade", request, callback);
    }

    public static void BuildingFinishCD(BuildingId bid, bool instant, Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        request["bid"] = bid;
        request["isInstant"] = instant ? 1 : 0;
        // Only the instant variant shows the wait mask; the other runs unmasked, so it does not
        // start a masked wait.
        if (instant)
        {
            Instance.CallRequest("game.buildingHandler.finishCD", request, callback);
        }
        else
        {
            Instance.CallRequest("game.buildingHandler.finishCD", request, callback, false, false);
        }
    }

    public static void ResourceSync(Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // Sent without a mask, so it does not block input while it is pending.
        Instance.CallRequest("game.buildingHandler.resourceSync", request, callback, false, false);
    }

    public static void ArmyCreate(ArmyId armyid, Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        request["armyid"] = armyid;
        Instance.CallRequest("game.armyHandler.create", request, callback);
    }

    public static void ArmyFinishCD(ArmyId armyid, bool instant, Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        request["armyid"] = armyid;
        request["isInstant"] = instant ? 1 : 0;
        Instance.CallRequest("game.armyHandler.finishCD", request, callback);
    }

    public static void ArmyUpgrade(ArmyId armyid, Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        request["armyid"] = armyid;
        Instance.CallRequest("game.armyHandler.upgrade", request, callback);
    }

    public static void MakeEquipment(Dictionary<ResourceId, int> newEquip, Action<JsonObject> callback)
    {
        // Each dictionary entry becomes an {eid, num} object, with eid taken as the ResourceId's
        // integer value.
        JsonObject request = new JsonObject();
        JsonArray array = new JsonArray();
        foreach (KeyValuePair<ResourceId, int> keyValue in newEquip)
        {
            JsonObject jsonObject = new JsonObject();
            jsonObject["eid"] = (int)keyValue.Key;
            jsonObject["num"] = keyValue.Value;
            array.Add(jsonObject);
        }
        request["equipments"] = array;
        Instance.CallRequest("game.workshopHandler.makeEquipment", request, callback);
    }

    public static void CityLevelUp(Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        Instance.CallRequest("game.playerHandler.cityLevelUp", request, callback);
    }

    /// <summary>
    /// 分配人口.
    /// </summary>
    /// <param name="callback">回调方法</param>
    public static void DispatchPeople(Action<JsonObject> callback)
    {
        // Sends only the workers whose change count is nonzero. Each gets the current total from
        // GameSystem.Workers, not the change. Example: a worker marked +2 that now has 5 people
        // sends num 5. If nothing changed, no request is sent and the callback never runs.
        JsonObject request = new JsonObject();
        JsonArray array = new JsonArray();
        int changedCount = 0;
        foreach (KeyValuePair<WorkerId, int> keyValue in UISystem.Instance.populationUI.changedWorkers)
        {
            JsonObject jsonObject = new JsonObject();
            jsonObject["wid"] = (int)keyValue.Key;
            if (keyValue.Value != 0)
            {
                jsonObject["num"] = GameSystem.Workers[keyValue.Key].PopulationCount;
                array.Add(jsonObject);
                changedCount++;
            }
        }
        if (changedCount <= 0) return;
        request["people"] = array;
        Instance.CallRequest("game.buildingHandler.dispatchPeople", request, callback);
    }

    public static void AutoAddSoldier(SoldierId whichId, int addSoldierCount, Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        request["sid"] = Convert.ToInt32(whichId);
        request["needSoldier"] = Convert.ToInt32(addSoldierCount);
        Instance.CallRequest("game.buildingHandler.autoMakeSoldier", request, callback);
    }

    public static void DispatchHeroToBuilding(List<Hero> whichHeroList, BuildingId whichId, Action<JsonObject> callback)
    {
        // ID_0 is rejected before any request is built, and the callback is not invoked in that
        // case.
        if (whichId == BuildingId.ID_0)
        {
            Debug.Log("DispatchHeroToBuilding : failed o(︶︿︶)o ");
            return;
        }

        JsonObject request = new JsonObject();
        request["bid"] = Convert.ToInt32(whichId);
        JsonArray array = new JsonArray();
        foreach (Hero hero in whichHeroList)
        {
            // Only hero ids are sent, as integers, in list order.
            array.Add(Convert.ToInt32(hero.Id));
        }
        request["heroids"] = array;
        Instance.CallRequest("game.buildingHandler.dispatchHero", request, callback);
    }

    public static void DispatchHeroToBuilding(List<HeroId> whichHeroIdList, BuildingId whichId, Action<JsonObject> callback)
    {
        // The same ID_0 check as the Hero-list overload; this version takes the ids directly.
        if (whichId == BuildingId.ID_0)
        {
            Debug.Log("DispatchHeroToBuilding : failed o(︶︿︶)o ");
            return;
        }

        JsonObject request = new JsonObject();
        request["bid"] = Convert.ToInt32(whichId);
        JsonArray array = new JsonArray();
        foreach (HeroId heroId in whichHeroIdList)
        {
            array.Add(Convert.ToInt32(heroId));
        }
        request["heroids"] = array;
        Instance.CallRequest("game.buildingHandler.dispatchHero", request, callback);
    }

    public static void ResourceCollect(int[] rids, int[] numbers, bool isCrazy, Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // The two arrays are sent as given and are expected to line up index for index: rids[i]
        // pairs with nums[i].
        request["rids"] = rids;
        request["nums"] = numbers;
        request["isCrazy"] = isCrazy ? 1 : 0;
        Instance.CallRequest("game.cityHandler.resourceCollect", request, callback);
    }

    public static void RandomEvent(Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // The request key is game.cityHandler.stroll.
        Instance.CallRequest("game.cityHandler.stroll", request, callback);
    }

    public static void BuyStrollCount(Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        Instance.CallRequest("game.cityHandler.buyStrollCount", request, callback);
    }
}
