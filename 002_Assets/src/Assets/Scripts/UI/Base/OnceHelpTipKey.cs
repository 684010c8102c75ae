/// <summary>
/// 只显示一次的帮助提示（OnceHelpTipRecorder 按它记录是否显示过）
/// </summary>
public enum OnceHelpTipKey
{
    armyTrain,
    family,
    heroTrain,
    invade,
    tournament,
    vassal,
    robber,
    attackCity,
}
