/*
 * Tracks two static flags for the faction battle map, night and army effects, and applies them to
 * the open FactionBattleUI when there is one. Each setter records its flag first and only then
 * returns early if the UI or its map is missing, so the flag holds the requested state even when
 * nothing was drawn. Init resets both flags without touching any visuals.
 */
using UnityEngine;

/// <summary>
/// 势力战战场地图的昼夜与交战表现: 休战阶段为夜晚(地图变暗), 战斗阶段显示各据点的交战特效.
/// </summary>
public static class FactionBattleBattleFieldPage
{
    /// <summary>
    /// Image colors multiply the sprite, so this bluish gray darkens the cells and Color.white
    /// restores them to their original look.
    /// </summary>
    public static readonly Color NightColor = new Color(0.45f, 0.5f, 0.7f, 1f);

    public static bool IsNight { get; private set; }
    public static bool ArmysVisible { get; private set; }

    public static void Init()
    {
        IsNight = false;
        ArmysVisible = false;
    }

    public static void SetNight(bool night)
    {
        IsNight = night;
        FactionBattleUI ui = FactionBattleUI.instance;
        if (ui == null || ui.pageMap == null)
            return;
        Color color = night ? NightColor : Color.white;
        // Passing true includes inactive cells, so hidden parts of the map are tinted too; either
        // image can be null and is then skipped.
        foreach (FactionBattleMapCell cell in ui.pageMap.GetComponentsInChildren<FactionBattleMapCell>(true))
        {
            if (cell.landImage != null)
                cell.landImage.color = color;
            if (cell.terrainImage != null)
                cell.terrainImage.color = color;
        }
    }

    public static void ShowArmys(bool show)
    {
        ArmysVisible = show;
        FactionBattleUI ui = FactionBattleUI.instance;
        if (ui == null || ui.FctBattleMap == null)
            return;
        // Entries that are not ParticleSystem objects are skipped, and each matching particle's
        // whole GameObject is shown or hidden.
        foreach (object item in ui.FctBattleMap.battleParticleList)
        {
            ParticleSystem particle = item as ParticleSystem;
            if (particle != null)
                particle.gameObject.SetActive(show);
        }
    }
}
