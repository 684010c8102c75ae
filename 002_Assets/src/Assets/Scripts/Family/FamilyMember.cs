/*
 * Family member and chat records parsed from server JSON, plus the family role values.
 */
using System;

public enum FamilyRole
{
	FamilyRole_Member				= 0,
	FamilyRole_ViceLeader			= 1,
	FamilyRole_Leader				= 2,
	Free							= -1,
	/// <summary>
	/// The second set of names are aliases sharing the same values, so Member equals
	/// FamilyRole_Member; Free (-1) has no alias.
	/// </summary>
	Member							= FamilyRole_Member,
	ViceOwner						= FamilyRole_ViceLeader,
	Owner							= FamilyRole_Leader,
};

public class FamilyMember
{
	public int						uid;
	public FamilyRole				role;
	public string					name;
	public int						cityLevel;
	public int						headIcon;
	public long						lastLoginTime;

	/// <summary>
	/// Reads fixed JSON keys: the name comes from "nick" and lastLoginTime from "lastSync". role is
	/// cast straight from its integer, so an unlisted number becomes an unnamed FamilyRole.
	/// </summary>
	public static FamilyMember Parse(SimpleJson.JsonObject data)
	{
		FamilyMember parseMember = new FamilyMember();
		parseMember.uid = Convert.ToInt32(data["uid"]);
		parseMember.role = (FamilyRole)Convert.ToInt32(data["role"]);
		parseMember.name = data["nick"].ToString();
		parseMember.cityLevel = Convert.ToInt32(data["cityLevel"]);
		parseMember.headIcon = Convert.ToInt32(data["headIcon"]);
		parseMember.lastLoginTime = Convert.ToInt64(data["lastSync"]);
		return parseMember;
	}
}

public class FamilyChat
{
	public int						uid;
	public string					name;
	public string					words;
	public long						time;
	
	public static FamilyChat Parse(SimpleJson.JsonObject data)
	{
		FamilyChat fc = new FamilyChat();
		fc.uid = Convert.ToInt32(data["uid"]);
		fc.name = data["nick"].ToString();
		fc.words = data["words"].ToString();
		fc.time = Convert.ToInt64(data["time"]);
		return fc;
	}
}
