/*
 * Plain data holders for the faction battle: faction totals, team and member records, and a static
 * store of PK logs kept per site and for the player's own troops.
 */
using System.Collections.Generic;

using UnityEngine;

using SimpleJson;

public class Faction
{
	public FactionID		id;
	public long				powerTotal;
	public int				playerCount;
	public int				buffNow;
}

public class FactionBattlePKLog
{
	/// <summary>
	/// Keyed by site ID; AddNewSite creates an empty list once, and PKLogDatas returns null for a
	/// site never added.
	/// </summary>
	public static Dictionary<int, List<FactionPKLogData>>	sitePKLogDatas	= new Dictionary<int, List<FactionPKLogData>>();
	public static List<FactionPKLogData>					myTroopPKLogDatas = new List<FactionPKLogData>();

	public static void AddNewSite(int siteID)
	{
		if(!sitePKLogDatas.ContainsKey(siteID))
		{
			sitePKLogDatas.Add(siteID, new List<FactionPKLogData>());
		}
	}
	
	public static List<FactionPKLogData> MyTroopPKLogDatas
	{
		get
		{
			return myTroopPKLogDatas;
		}
	}
	
	public static List<FactionPKLogData> PKLogDatas(int siteID)
	{
		if(sitePKLogDatas.ContainsKey(siteID))
		{
			return sitePKLogDatas[siteID];
		}		
		
		return null;
	}
	
	/// <summary>
	/// Empties every list but keeps the site keys, so PKLogDatas still returns an empty list for
	/// known sites.
	/// </summary>
	public static void ClearAllPKLogs()
	{
		myTroopPKLogDatas.Clear();
		
		foreach(List<FactionPKLogData> list in sitePKLogDatas.Values)
		{
			list.Clear();
		}
	}
}

public class FactionBattleTeam
{
	public string				id;
	public string				teamName;
	public bool					freeJoin = true;
	public int					hourArrive;
	public List<FactionBattleTeamMember>	members = new List<FactionBattleTeamMember>();
	
	/// <summary>
	/// teamName is not set here, and members starts empty.
	/// </summary>
	public FactionBattleTeam(string _id, int _hourArrive, bool _freeJoin)
	{
		id = _id;
		hourArrive = _hourArrive;
		freeJoin = _freeJoin;
	}
}

public class FactionBattleTeamMember
{
	public string				uid;
	public string				nick;
	public int					icon;
	public int					serverid;
	public int					power;
	public bool					alive;
	public long					tIndex;
	public int					revive;
}
