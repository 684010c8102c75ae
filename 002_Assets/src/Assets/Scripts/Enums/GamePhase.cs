// 启动阶段
public enum GamePhase
{
    /// <summary>
    /// InitGameScene is 0, MergeGameScene 1 and InitUI 2, in declaration order.
    /// </summary>
    InitGameScene = 0,
    MergeGameScene,
    InitUI,
}
