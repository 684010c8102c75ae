// 游戏状态
public enum GameState
{
    /// <summary>
    /// There are only two values: None is 0 and Menu is 1.
    /// </summary>
    None = 0,
    Menu,
}
