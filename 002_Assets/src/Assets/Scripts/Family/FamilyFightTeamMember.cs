/*
 * Builds one fight-team member from a server object. uid, nick and icon are read directly, while
 * armys and each army's heros are optional. Each army becomes a Soldier through
 * GameSystem.ConstructSoldier, its heroes are built with GameSystem.ConstructHero and stored in
 * that soldier's InvadeSoldierStorage, and the soldiers keep the server's order.
 */
using System;
using System.Collections.Generic;
using SimpleJson;

/// <summary>
/// 家族战斗队伍成员(getGroupInfo 的 groupInfo 一项): 昵称, 头像, 出战的兵种和武将
/// </summary>
public class FamilyFightTeamMember
{
    public int uid;
    public string nick;
    public int icon;
    public List<Soldier> soldierList = new List<Soldier>();

    /// <summary>
    /// {uid, nick, icon, armys:[{sid, num, trainLv, elv, heros:[{heroid, herolv...}]}]}
    /// </summary>
    public static FamilyFightTeamMember Parse(JsonObject data)
    {
        // A null input gives a null member rather than an empty one, so callers must check the
        // result.
        if (data == null)
            return null;
        FamilyFightTeamMember member = new FamilyFightTeamMember();
        member.uid = Convert.ToInt32(data["uid"]);
        member.nick = Convert.ToString(data["nick"]);
        member.icon = Convert.ToInt32(data["icon"]);
        JsonArray armys = data.ContainsKey("armys") ? data["armys"] as JsonArray : null;
        if (armys != null)
        {
            foreach (JsonObject armyData in armys)
            {
                Soldier soldier = GameSystem.ConstructSoldier(armyData, false);
                JsonArray heros = armyData.ContainsKey("heros") ? armyData["heros"] as JsonArray : null;
                if (heros != null)
                {
                    foreach (JsonObject heroData in heros)
                    {
                        Hero hero = GameSystem.ConstructHero(heroData);
                        // Heroes that ConstructHero returns as null are skipped, and the soldier
                        // is still added.
                        if (hero != null)
                            soldier.InvadeSoldierStorage.AddHero(hero);
                    }
                }
                member.soldierList.Add(soldier);
            }
        }
        return member;
    }
}
