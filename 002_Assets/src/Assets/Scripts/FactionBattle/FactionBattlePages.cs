/// <summary>
/// 势力战界面的页面(FactionBattleUI.ShowPage)
/// </summary>
public enum FactionBattlePages
{
    chapterPage,    // 章节(战场)列表
    joinPage,       // 报名
    fightPage,      // 战场地图
}
