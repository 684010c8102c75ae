/*
 * Holds the player's own rank entry: rank, kills, two reward counts and whether the reward has
 * been received.
 */
using UnityEngine;
using GOLib;

public class SelfRankData
{
    public int rank;
    public int kill;
    public int rewardCount1;
    public int rewardCount2;
    public bool rewardIsRecv;
}
