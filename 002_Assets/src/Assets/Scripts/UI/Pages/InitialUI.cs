/*
 * Runs the login page: it registers or logs in against the account server, downloads the server
 * list, builds one button per area and one item per server of the chosen area, and, on a server
 * pick, fetches the uid and hands over to GameManager. Control flows ReadInputs → Register/Login →
 * LoginFinish → RefreshServerList → ServerListFinish → ShowServers, then ServerButtonOnClick →
 * GetUid → StartEnterGame. The account and password captured at the button press are reused by the
 * later list and uid requests. Two flags gate the steps: loggedIn (set only by a successful
 * register/login reply) and entering (set once a uid arrives, cleared when the page is shown
 * again).
 */
using System;
using System.Collections.Generic;
using SimpleJson;
using UnityEngine;

/// <summary>
/// 登录界面：账号注册/登录（账号服务器），服务器列表（分区 AreaItem、服务器 ServerItem），选服后进入游戏
/// </summary>
public class InitialUI : BaseUI
{
    private const string AccountServerAddress = "https://account.example:4001/{0}";
    /// <summary>
    /// PlayerPrefs key for the remembered account. LoginFinish writes it after a successful reply,
    /// OnGamePause writes the typed value, and Start reads it back into the account field.
    /// </summary>
    private const string KEY_ACCOUNT = "InitialUI_Account";

    public UITexture backgroundTexture;
    public UILabel versionLabel;
    public UIInput accountInput;
    public UIInput passwordInput;
    public UIButton registerButton;
    public UIButton loginButton;
    public UIButton privacyButton;
    public UIGrid areaGrid;
    public UIGrid serverGrid;

    /// <summary>
    /// Nothing in this class sets it to true, so while it stays false every server list reply that
    /// carries "notice" opens the notice page again.
    /// </summary>
    private bool hasShowNotice = false;
    /// <summary>
    /// Cleared by every ReadInputs call, so a list left over from the previous account cannot be
    /// clicked through; ServerButtonOnClick and OnGameResume require it.
    /// </summary>
    private bool loggedIn = false;
    /// <summary>
    /// Blocks further server clicks and resume refreshes once a uid has been received;
    /// SetPageVisible(true) clears it.
    /// </summary>
    private bool entering = false;
    /// <summary>
    /// Captured in ReadInputs and reused by GetServerInfo and GetUid, so editing the inputs
    /// afterwards has no effect until the next button press.
    /// </summary>
    private string account = string.Empty;
    private string password = string.Empty;
    /// <summary>
    /// areaId → area name from the latest list reply, rebuilt from scratch each time.
    /// </summary>
    private Dictionary<int, string> areaNames = new Dictionary<int, string>();
    /// <summary>
    /// Every server of the latest reply, across all areas; ShowServers filters this cache, so
    /// switching areas needs no request.
    /// </summary>
    private List<ServerData> serverDatas = new List<ServerData>();
    /// <summary>
    /// Both prefabs are loaded on first use and kept for later rebuilds.
    /// </summary>
    private GameObject serverItemPrefab;
    private GameObject areaItemPrefab;

    /// <summary>
    /// 账号服务器返回码 → 提示文本
    /// </summary>
    private static readonly Dictionary<int, string> errorTextKeys = new Dictionary<int, string>
    {
        { NetworkManager.CODE_FA_NO_SERVER_AVAILABLE, "CODE_FA_NO_SERVER_AVAILABLE" },
        { NetworkManager.CODE_FA_USERNAME_INVALID, "CODE_FA_USERNAME_INVALID" },
        { NetworkManager.CODE_FA_PASSWORD_INVALID, "CODE_FA_PASSWORD_INVALID" },
        { NetworkManager.CODE_FA_USERNAME_DUPLICATED, "CODE_FA_USERNAME_DUPLICATED" },
        { NetworkManager.CODE_FA_USER_NOT_REGISTER, "CODE_FA_USER_NOT_REGISTER" },
    };

    public bool HasShowNotice
    {
        get { return hasShowNotice; }
        set { hasShowNotice = value; }
    }

    #region Mono behaviour
    void Awake()
    {
        // Set in Awake, before Start wires the buttons, so the address is in place before this
        // page can send any request.
        NetworkManager.Instance.accountServerAddress = AccountServerAddress;
        pageGameObject.SetActive(false);
    }

    void Start()
    {
        EventDelegate.Add(registerButton.onClick, RegisterButtonOnClick);
        EventDelegate.Add(loginButton.onClick, LoginButtonOnClick);
        EventDelegate.Add(privacyButton.onClick, UISystem.ShowProvicyDialog);
        versionLabel.text = NetworkManager.GetVersion();
        // Falls back to an empty field when no account was ever saved.
        accountInput.value = PlayerPrefs.GetString(KEY_ACCOUNT, string.Empty);
    }
    #endregion

    #region Account
    public void RegisterButtonOnClick()
    {
        // Register and login share LoginFinish, so a successful registration leads straight to the
        // server list, just like a login.
        if (ReadInputs())
        {
            NetworkManager.Instance.Register(account, password, false, LoginFinish);
        }
    }

    public void LoginButtonOnClick()
    {
        if (ReadInputs())
        {
            NetworkManager.Instance.Login(account, password, LoginFinish);
        }
    }

    /// <summary>
    /// 读输入的账号密码；重新登录前清掉上一个账号的服务器列表
    /// </summary>
    private bool ReadInputs()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // Reset before the empty check, so even a rejected attempt drops the login and empties
        // both grids.
        loggedIn = false;
        ClearChildren(areaGrid.transform);
        ClearChildren(serverGrid.transform);
        // Only the account is trimmed: " bob " becomes "bob", and an all-space account counts as
        // empty, while spaces in the password are kept.
        account = accountInput.value.Trim();
        password = passwordInput.value;
        if (account.Length == 0 || password.Length == 0)
        {
            UISystem.ShowDialog(LocalizationTool.GetText("login_input_empty"), string.Empty, ConfirmStyle.NoButton);
            return false;
        }
        return true;
    }

    private void LoginFinish(JsonObject result)
    {
        if (!IsOK(result))
        {
            // IsOK has already shown any message; loggedIn stays false.
            return;
        }
        loggedIn = true;
        // The account is remembered only after the server accepted it.
        PlayerPrefs.SetString(KEY_ACCOUNT, account);
        RefreshServerList();
    }
    #endregion

    #region Server list
    private void RefreshServerList()
    {
        NetworkManager.Instance.GetServerInfo(account, ServerListFinish);
    }

    private void ServerListFinish(JsonObject result)
    {
        if (!IsOK(result))
        {
            return;
        }
        areaNames.Clear();
        foreach (JsonObject area in (JsonArray)result["areas"])
        {
            areaNames[Convert.ToInt32(area["areaId"])] = Convert.ToString(area["areaName"]);
        }
        serverDatas.Clear();
        int lastAreaId = 0;
        // Defaults to 0 when the reply has no "lastServerId".
        int lastServerId = result.ContainsKey("lastServerId") ? Convert.ToInt32(result["lastServerId"]) : 0;
        foreach (JsonObject server in (JsonArray)result["servers"])
        {
            ServerData data = new ServerData();
            data.areaId = Convert.ToInt32(server["areaId"]);
            data.serverId = Convert.ToInt32(server["serverId"]);
            data.serverName = Convert.ToString(server["serverName"]);
            data.host = Convert.ToString(server["host"]);
            data.port = Convert.ToInt32(server["port"]);
            data.status = Convert.ToInt32(server["status"]);
            data.statusStr = LocalizationTool.GetText("server_status_" + data.status);
            serverDatas.Add(data);
            // Picks the area to open: the first server's area, overwritten by the area of the
            // server whose id equals lastServerId. Example: servers (area 1, id 5) and (area 2, id
            // 9) with lastServerId 9 give 1, then 2; with lastServerId 0 the first server's area
            // stays.
            if (data.serverId == lastServerId || lastAreaId == 0)
            {
                lastAreaId = data.areaId;
            }
        }

        if (areaItemPrefab == null)
        {
            areaItemPrefab = Resources.Load("Prefab/AreaItem") as GameObject;
        }
        // Cleared here as well because the resume refresh reaches this method without ReadInputs.
        ClearChildren(areaGrid.transform);
        AreaItem current = null;
        foreach (KeyValuePair<int, string> pair in areaNames)
        {
            GameObject go = NGUITools.AddChild(areaGrid.gameObject, areaItemPrefab);
            go.name = "area_" + pair.Key;
            AreaItem item = go.GetComponent<AreaItem>();
            item.AreaId = pair.Key;
            item.AreaName = pair.Value;
            // Every area button starts without its foreground; only CurrentAreaItem is pointed at
            // the remembered area.
            item.foreground.SetActive(false);
            item.Event_AreaButtonOnClick = AreaButtonOnClick;
            if (pair.Key == lastAreaId)
            {
                current = item;
            }
        }
        areaGrid.repositionNow = true;
        // Stays null when lastAreaId names no listed area, for instance 0 when the reply has no
        // servers.
        AreaItem.CurrentAreaItem = current;
        ShowServers(lastAreaId);

        if (result.ContainsKey("notice") && !hasShowNotice)
        {
            UISystem.Instance.noticeUI.SetContent(result["notice"] as JsonArray);
            UISystem.Instance.noticeUI.Show(true, true);
        }
    }

    private void AreaButtonOnClick(AreaItem item)
    {
        // Re-filters the cached serverDatas; no request is sent.
        ShowServers(item.AreaId);
    }

    private void ShowServers(int areaId)
    {
        if (serverItemPrefab == null)
        {
            serverItemPrefab = Resources.Load("Prefab/ServerItem") as GameObject;
        }
        ClearChildren(serverGrid.transform);
        foreach (ServerData data in serverDatas)
        {
            if (data.areaId != areaId)
            {
                continue;
            }
            GameObject go = NGUITools.AddChild(serverGrid.gameObject, serverItemPrefab);
            go.name = "server_" + data.serverId;
            string areaName;
            // areaName stays null for a server whose area is missing from "areas", and SetContent
            // then gets false.
            areaNames.TryGetValue(data.areaId, out areaName);
            go.GetComponent<ServerItem>().SetContent(data, areaName != null, areaName);
        }
        serverGrid.repositionNow = true;
    }

    private static void ClearChildren(Transform parent)
    {
        // Walks backwards so the indices still to be visited do not shift. Each child is
        // deactivated first because Unity's Destroy takes effect only at the end of the frame, and
        // without it the child would stay active until then.
        for (int i = parent.childCount - 1; i >= 0; i--)
        {
            GameObject child = parent.GetChild(i).gameObject;
            child.SetActive(false);
            Destroy(child);
        }
    }

    /// <summary>
    /// 点击服务器：取 uid 与 token，设置游戏服务器地址，进入游戏
    /// </summary>
    public void ServerButtonOnClick(ServerItem item)
    {
        // Ignores picks while a game entry is under way or before a successful login.
        if (entering || !loggedIn)
        {
            return;
        }
        // Statuses 0 and 3 are refused locally; any other status goes on to request a uid.
        if (item.status == 0 || item.status == 3)
        {
            UISystem.ShowDialog(LocalizationTool.GetText("server_not_open"), string.Empty, ConfirmStyle.NoButton);
            return;
        }
        // Uses the credentials captured at login, not the current field contents.
        NetworkManager.Instance.GetUid(account, password, item.serverId, string.Empty, (JsonObject result) =>
        {
            if (!IsOK(result))
            {
                return;
            }
            // Set only after a successful reply. The target server's id, host and port are stored
            // before StartEnterGame is called.
            entering = true;
            Player.ServerId = item.serverId;
            NetworkManager.gameServerHost = item.host;
            NetworkManager.gameServerPort = item.port;
            GameManager.Instance.StartEnterGame();
        });
    }

    /// <summary>
    /// 进入游戏前重连上游戏服务器（NetworkManager.ReconnectFinish）：重新进入游戏
    /// </summary>
    public void FirstConnectServer()
    {
        GameManager.Instance.EnterGameServer();
    }
    #endregion

    #region Page
    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        // The base call comes first; entering is then cleared only when the page becomes visible.
        base.SetPageVisible(visible, popStackCount, changeVisibleCount);
        if (visible)
        {
            // 进入游戏失败回到登录界面时可以重新选服
            entering = false;
        }
    }

    /// <summary>
    /// 切到后台：记住输入的账号
    /// </summary>
    public void OnGamePause()
    {
        // Only a non-empty account is written, so pausing with an empty field keeps the previously
        // saved one.
        if (accountInput.value.Trim().Length > 0)
        {
            PlayerPrefs.SetString(KEY_ACCOUNT, accountInput.value.Trim());
        }
    }

    /// <summary>
    /// 回到前台：已登录时刷新服务器列表（服务器状态可能已变）
    /// </summary>
    public void OnGameResume()
    {
        // Also skipped while the page is hidden or a game entry is under way.
        if (loggedIn && IsVisible && !entering)
        {
            RefreshServerList();
        }
    }

    /// <summary>
    /// 返回码是否成功；失败时提示（500、4051、4065 与网络错误 NetworkManager 已提示）
    /// </summary>
    private static bool IsOK(JsonObject result)
    {
        // A reply without "code" is handled as CODE_FA_TIMEOUT, which lands in the silent branch
        // below: false with no dialog.
        int code = result.ContainsKey("code") ? Convert.ToInt32(result["code"]) : NetworkManager.CODE_FA_TIMEOUT;
        if (code == NetworkManager.CODE_OK)
        {
            return true;
        }
        string key;
        // Mapped codes show their localized text. Any other code outside the excluded set shows
        // the unknown-code dialog with the reply's "msg", or an empty string when it is absent.
        if (errorTextKeys.TryGetValue(code, out key))
        {
            UISystem.ShowDialog(LocalizationTool.GetText(key), string.Empty, ConfirmStyle.NoButton);
        }
        else if (code != NetworkManager.CODE_FA_TIMEOUT && code != NetworkManager.CODE_FAILED
            && code != NetworkManager.CODE_FA_NO_ENOUGH_DIAMOND && code != NetworkManager.CODE_FA_GOLD_NOT_ENOUGH)
        {
            UISystem.ShowUnknowDialog(code, result.ContainsKey("msg") ? Convert.ToString(result["msg"]) : string.Empty);
        }
        return false;
    }
    #endregion
}
