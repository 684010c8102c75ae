/*
 * Holds the data for one robber encounter: identity, leader, quality, two reward slots, soldier
 * lists and resources. The constructor creates the empty lists and sets the static hasBoss flag
 * when an undefeated boss is built.
 */
using System.Collections.Generic;
using GameDataEditor;
using SimpleJson;

public class Robber
{
	/// <summary>
	/// Shared by every Robber; the shown code only ever sets it, and only to true.
	/// </summary>
	public static bool hasBoss = false;

	public int id;
	public string name;
	public bool isBoss;
	public int leaderHeroId;
	public int quality = 1;
	public ResourceId rewardId1;
	public int rewardCount1;
	public ResourceId rewardId2;
	public int rewardCount2;
	public bool defeated = false;
	public List<Soldier> soldiers;
	public List<Soldier> originSoldiers;
	public List<Resource> ress;
	public int totalSoldierCount;
	public int totalForce;

	public Robber(bool isBoss = false, bool defeated = false)
	{
		this.isBoss = isBoss;
		this.defeated = defeated;
		if (isBoss && !this.defeated)
			hasBoss = true;
		soldiers = new List<Soldier>();
		originSoldiers = new List<Soldier>();
		ress = new List<Resource>();
	}

	/// <summary>
	/// The 5 is an initial capacity, so the list starts empty.
	/// </summary>
	public List<int> armyPos = new List<int>(5);
}
