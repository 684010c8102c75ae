/*
 * Holds the local player's state in the faction battle: current and previous map site, team id,
 * leadership, troop state and team members. Refresh turns the raw fields into two flags, iAmLeader
 * and teamAlive, which the map cells check before allowing a move. It must run after teamId,
 * members and troopState are filled in, or the flags describe old data.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJson;
using SLGSanGuo.DataClass;

public class FactionBattleMyInfo : MonoBehaviour
{
    public ManyActorAnimItem myActor;
    public bool teamAlive = true;
    public List<FactionBattleTeamMember> members = new List<FactionBattleTeamMember>();

    [HideInInspector]
    public FactionID factionId;
    /// <summary>
    /// Previous site, written by FactionBattleMapCell after a successful move by unpacking siteID
    /// with / 100 and % 100.
    /// </summary>
    public int lastSitePosX;
    public int lastSitePosY;
    public int sitePosX;
    public int sitePosY;
    public bool iAmLeader;
    public FactionTroopState troopState;
    public int cycleArrive;
    public int hourArrive;
    public int siteID;
    public int fromSiteID;
    public string teamId;
    public long tIndex;
    public bool freeJoin;
    public int registered;
    public string mPlatform;

    void Start()
    {

    }

    //处理数据转化
    public void Refresh()
    {
        int teamLeaderId;
        // The teamId format depends on the battle type. EliteBattle expects a bare number, so
        // "10234" gives leader 10234 and any id with "_" gives 0. Other types read the part after
        // "_", so "5_10234" gives 10234 and a bare number gives 0. Empty or "0" gives 0, and a
        // non-numeric part makes Convert.ToInt32 throw FormatException.
        if (Player.FactionBattleType == FactionBattleType.EliteBattle)
        {
            if (teamId != string.Empty)
            {
                if (!teamId.Equals("0"))
                {
                    if (!teamId.Contains("_"))
                    {
                        teamLeaderId = Convert.ToInt32(teamId);
                    }
                    else
                    {
                        teamLeaderId = 0;
                    }
                }
                else
                {
                    teamLeaderId = 0;
                }
            }
            else
            {
                teamLeaderId = 0;
            }
        }
        else
        {
            if (teamId != string.Empty)
            {
                if (!teamId.Equals("0"))
                {
                    if (teamId.Contains("_"))
                    {
                        teamLeaderId = Convert.ToInt32(teamId.Split('_')[1]);
                    }
                    else
                    {
                        teamLeaderId = 0;
                    }
                }
                else
                {
                    teamLeaderId = 0;
                }
            }
            else
            {
                teamLeaderId = 0;
            }
        }

        if (teamLeaderId == Player.UID)
        {
            iAmLeader = true;
        }
        else
        {
            iAmLeader = false;
        }

        // 是否死过
        teamAlive = false;
        // The team counts as alive if at least one member is alive; an empty members list leaves
        // it false.
        foreach (FactionBattleTeamMember item in members)
        {
            if (item.alive)
            {
                teamAlive = true;
                break;
            }
        }

        // 是否进入Join阶段
        if (FactionBattleUI.CurrentPhase == FactionBattlePhase.Join
                || troopState == FactionTroopState.NotArrive
                || troopState == FactionTroopState.NoJoinTroop)
        {
            // During the Join phase, or while the troop is NotArrive or NoJoinTroop, teamAlive is
            // forced true whatever the members report.
            teamAlive = true;
        }
    }
}
