/*
 * Keeps every reported game state in a static list in call order and logs it. Reported exposes
 * that same list, which only grows.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 向平台 SDK 报告游戏状态（此平台没有 SDK：记录下来）
/// </summary>
public static class GameStateReporter
{
    private static List<ReportedGameState> reported = new List<ReportedGameState>();

    public static IList<ReportedGameState> Reported { get { return reported; } }

    public static void ReportGameState(ReportedGameState state)
    {
        reported.Add(state);
        Debug.Log("GameStateReporter : " + state);
    }
}
