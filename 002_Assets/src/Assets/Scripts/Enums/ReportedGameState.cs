// 报告给平台的游戏状态
public enum ReportedGameState
{
    /// <summary>
    /// Implicit values 0-3 run in the order written: pause, resume, quit, cancel quit.
    /// </summary>
    GameLaunchPause = 0,
    GameLaunchResume,
    UserWantQuitGame,
    UserCancelQuitGame,
}
