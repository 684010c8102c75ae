/*
 * Drives client startup through State. Launch updates remote assets and loads fonts; Login shows
 * the login page; LoadGame merges the UI scenes and connects to the game server; EnterGame follows
 * a successful enter-game reply, which seeds all player and city data. Each step continues from
 * the callback of the previous asynchronous call, so the methods run in that fixed chain. A failed
 * message-ID or enter-game reply closes the connection and returns to Login. The static GameState
 * setter raises Event_StateChanged on the current instance only when the value actually changes.
 */
using System;
using System.Collections;
using SimpleJson;
using UnityEngine;

/// <summary>
/// 游戏启动流程：资源更新 → 字体/登录背景 → 登录界面 → 载入并合并界面场景 → 连接游戏服务器 → 进入游戏 → 初始化界面 → 首页
/// </summary>
public class GameManager : MonoBehaviour
{
    /// <summary>
    /// 启动状态
    /// </summary>
    public enum State
    {
        Launch = 0,     // 启动：资源更新、字体
        Login,          // 登录界面：账号、选服
        LoadGame,       // 载入界面场景、连接游戏服务器
        EnterGame,      // 已进入游戏
    }

    private static GameManager instance;
    /// <summary>
    /// The field is static so GameState can be read anywhere without the instance; Awake resets it
    /// to Launch.
    /// </summary>
    private static State gameState = State.Launch;

    /// <summary>
    /// 启动阶段（SceneManager / UISystem 设置）
    /// </summary>
    public static GamePhase Phase;

    public Action<State> Event_StateChanged;

    public GameLaunchUI gameLaunchUI;
    public GameLoadUI gameLoadUI;

    public static GameManager Instance
    {
        get { return instance; }
    }

    public static State GameState
    {
        get { return gameState; }
        set
        {
            if (gameState == value)
            {
                return;
            }
            gameState = value;
            if (instance != null && instance.Event_StateChanged != null)
            {
                instance.Event_StateChanged(value);
            }
        }
    }

    #region Mono behaviour
    void Awake()
    {
        // The singleton is whichever GameManager ran Awake last. Awake writes gameState directly,
        // bypassing the setter, so no state event fires here.
        instance = this;
        gameState = State.Launch;
        Application.targetFrameRate = 30;
    }

    void Start()
    {
        gameLaunchUI.pageObject.SetActive(true);
        gameLaunchUI.loadingContent.SetActive(true);
        AssetManager.StartUpdateRemoteAsset(RemoteAssetUpdated);
    }
    #endregion

    #region Launch
    /// <summary>
    /// 数据版本核对完成：载入字体、登录背景与载入条图集，显示登录界面
    /// </summary>
    private void RemoteAssetUpdated()
    {
        Debug.Log("GameManager : data version " + AssetManager.DataVersion);
        // The font dictionary is only built when it is empty, so a repeated call keeps the
        // existing entries.
        if (UISystem.staticFontDict.Count == 0)
        {
            UISystem.InitStaticFontDict();
        }
        UISystem.LoadReplacementFont();
        SceneManager.Instance.LoadLoadingAtlas();
        GameState = State.Login;
        UISystem.Instance.initialUI.SetPageVisible(true);
    }
    #endregion

    #region Enter game
    /// <summary>
    /// 登录并选服之后（InitialUI 调用）：载入界面场景，合并后连接游戏服务器
    /// </summary>
    public void StartEnterGame()
    {
        // This guard stops re-entry. Only a call made while on the login page starts loading, so
        // repeated calls during LoadGame or after EnterGame are ignored.
        if (GameState != State.Login)
        {
            return;
        }
        GameState = State.LoadGame;
        UISystem.Instance.initialUI.SetPageVisible(false);
        gameLaunchUI.pageObject.SetActive(true);
        gameLaunchUI.loadingContent.SetActive(true);
        // If the scenes were already merged by an earlier attempt, loading is skipped and the
        // connection starts at once.
        if (SceneManager.SceneMerged)
        {
            ConnectGameServer();
            return;
        }
        // ScenesMergeFinish unsubscribes itself, so a later merge event cannot trigger a second
        // connection from this subscription.
        SceneManager.Instance.Event_ScenesMergeFinish += ScenesMergeFinish;
        SceneManager.Instance.LoadScenes();
    }

    private void ScenesMergeFinish()
    {
        SceneManager.Instance.Event_ScenesMergeFinish -= ScenesMergeFinish;
        ConnectGameServer();
    }

    private void ConnectGameServer()
    {
        NetworkManager.Instance.ConnectGameServer(ConnectGameServerFinish);
    }

    private void ConnectGameServerFinish(JsonObject data)
    {
        // A non-OK connect reply does nothing here; the loading page stays shown and the state
        // remains LoadGame.
        if (Convert.ToInt32(data["code"]) == NetworkManager.CODE_OK)
        {
            EnterGameServer();
        }
    }

    /// <summary>
    /// 已连上游戏服务器（首次连接或进入游戏前的重连）：重置消息ID，进入游戏
    /// </summary>
    public void EnterGameServer()
    {
        // Message IDs are initialised first; the enter-game request is only sent from
        // InitMsgIDFinish once that reply is OK.
        NetworkManager.InitMsgID(InitMsgIDFinish, true);
    }

    private void InitMsgIDFinish(JsonObject data)
    {
        if (Convert.ToInt32(data["code"]) == NetworkManager.CODE_OK)
        {
            NetworkManager.EnterGame(EnterGameFinish);
        }
        else
        {
            BackToLogin();
        }
    }

    private void EnterGameFinish(JsonObject data)
    {
        if (Convert.ToInt32(data["code"]) != NetworkManager.CODE_OK)
        {
            // 错误提示已由 NetworkManager 显示
            BackToLogin();
            return;
        }
        // The reply is applied before switching GameSystem to Menu and setting EnterGame, so
        // handlers of those changes can read the loaded data.
        ApplyEnterGameData(data);
        GameSystem.ChangeState(global::GameState.Menu);
        GameState = State.EnterGame;
        NetworkManager.Instance.neverEnterGame = false;

        UISystem.PrepareInit();
        UISystem.Instance.Init();
        // UI initialisation may take several frames, so the loading page is hidden only when the
        // coroutine sees InitHelper finish.
        StartCoroutine(WaitUIInitialization());
    }

    /// <summary>
    /// 进入游戏的回复：玩家、每日、建筑、人口、军队、武将、资源等
    /// </summary>
    private static void ApplyEnterGameData(JsonObject data)
    {
        // The server time and the local DateTime.Now are stored together as a reference pair taken
        // at the same moment.
        GameSystem.GameStartServerTime = Convert.ToInt64(data["serverTime"]);
        GameSystem.GameStartLocalTime = DateTime.Now;

        JsonObject playerData = data["player"] as JsonObject;
        Player.InitSyncPlayerData(playerData);
        Player.InitSyncDailyData(data["daily"] as JsonObject);
        // playerData is used without a null check, so the reply must carry a player object;
        // tutorial, like halo, pid, upper and vipGift, is optional.
        if (playerData.ContainsKey("tutorial"))
        {
            TutorialManager.InitSyncData(Convert.ToString(playerData["tutorial"]));
        }
        if (data.ContainsKey("halo"))
        {
            Player.InitSyncPetHaloData(data["halo"] as JsonArray);
        }
        if (data.ContainsKey("pid"))
        {
            Player.PlatformId = Convert.ToInt32(data["pid"]);
        }
        if (data.ContainsKey("upper"))
        {
            Player.InitSyncUpperData(data["upper"] as JsonObject);
        }
        if (data.ContainsKey("vipGift"))
        {
            Player.InitSyncVipGiftData(data["vipGift"] as JsonArray);
        }

        // These six arrays are read without ContainsKey checks, unlike the optional keys below.
        GameSystem.InitSyncBuildingData(data["building"] as JsonArray);
        GameSystem.InitSyncWorkerData(data["worker"] as JsonArray);
        GameSystem.InitSyncArmyData(data["army"] as JsonArray);
        GameSystem.InitSyncHeroData(data["heros"] as JsonArray);
        GameSystem.InitSyncSoldierEvolutionData(data["soldierEvolve"] as JsonArray);
        GameSystem.InitSyncResourceData(data["resource"] as JsonArray);
        if (data.ContainsKey("heroSoul"))
        {
            GameSystem.InitSyncHeroSoulData(data["heroSoul"] as JsonArray);
        }
        if (data.ContainsKey("heroSacrifice"))
        {
            GameSystem.InitSyncHeroSacrificeData(data["heroSacrifice"] as JsonArray);
        }
        if (data.ContainsKey("prop"))
        {
            GameSystem.InitSyncPropData(data["prop"] as JsonArray);
        }
        if (data.ContainsKey("task"))
        {
            GameSystem.InitSyncTaskData(data["task"] as JsonArray);
        }

        // The derived totals are computed last so they see every array loaded above.
        GameSystem.ComputeTotalPopulation();
        GameSystem.Instance.ComputeRealProduceRate();
        Player.RenewTotalFightingPower();
    }

    private IEnumerator WaitUIInitialization()
    {
        // Polls once per frame until InitHelper reports that UI initialisation has finished.
        while (!InitHelper.IsFinish)
        {
            yield return null;
        }
        gameLaunchUI.pageObject.SetActive(false);
        SceneManager.HideLoading();
        UISystem.Instance.ShowFirstPage();
    }

    /// <summary>
    /// 进入游戏失败：断开并回到登录界面
    /// </summary>
    private void BackToLogin()
    {
        // The connection is closed before the login page returns, so a new StartEnterGame attempt
        // connects again.
        NetworkManager.Instance.Close();
        gameLaunchUI.pageObject.SetActive(false);
        GameState = State.Login;
        UISystem.Instance.initialUI.SetPageVisible(true);
    }
    #endregion
}
