/*
 * Holds a player's profile and rank snapshot. Reset fills in placeholder values. Parse overwrites
 * most fields from a server JSON object: uid at the top level, profile fields in the nested player
 * object, population from houseLevel, ranks from the rank array and an optional serverid. Parse
 * never touches platformId, provinceAreaId, cityName, playerIconSpriteName, isNPC or infoType, so
 * they keep whatever Reset or other code set.
 */
using System;
using SimpleJson;

public class PlayerInfo
{
    public int playerId;
    public int platformId;
    public int playerIconId;
    public string playerIconSpriteName;
    public string playerName;
    public string playerFamilyName;
    public int playerFamilyId;
    public int provinceAreaId;
    public int cityAreaId;
    public string cityName;
    public int cityLevel;
    public int population;
    public int subCityCount;
    public int officer;
    public int buildingRank;
    public int buildingValue;
    public int herosRank;
    public int herosValue;
    public int fightingRank;
    public int fightingValue;
    public int vip;
    public FamilyRole familyRole;
    public int serverId;
    public bool isNPC;
    public int infoType;

    public PlayerInfo()
    {

    }

    public void Reset()
    {
        playerId = 0;
        playerIconId = 0;
        // Names become the literal text "null", not a null reference, and the icon sprite defaults
        // to worker_1000.
        playerName = "null";
        playerIconSpriteName = "worker_1000";
        provinceAreaId = 0;
        cityAreaId = 0;
        cityName = "null";
        cityLevel = 0;
        population = 0;
        subCityCount = 0;
        platformId = 0;
        buildingRank = 0;
        buildingValue = 0;
        herosRank = 0;
        herosValue = 0;
        fightingRank = 0;
        fightingValue = 0;
        vip = 0;
        isNPC = false;

        playerFamilyName = string.Empty;
        playerFamilyId = 0;
        familyRole = FamilyRole.Free;
        infoType = 0;
    }

    public void Parse(JsonObject data)
    {
        // uid comes from the outer object and the profile fields from the nested player object.
        // These keys are indexed directly, unlike officer and role below.
        var player = data["player"] as JsonObject;
        playerId = Convert.ToInt32(data["uid"]);
        playerName = Convert.ToString(player["nick"]);
        cityLevel = Convert.ToInt32(player["cityLevel"]);
        playerIconId = Convert.ToInt32(player["headIcon"]);
        cityAreaId = Convert.ToInt32(player["cityNO"]);

        vip = Convert.ToInt32(player["vip"]);

        // officer and role are optional, and when they are missing the previous values stay.
        if (player.ContainsKey("officer"))
        {
            officer = Convert.ToInt32(player["officer"]);
        }

        if (player.ContainsKey("role"))
        {
            familyRole = (FamilyRole)Convert.ToInt32(player["role"]);
        }


        subCityCount = Convert.ToInt32(player["subNum"]);
        // Population is not sent directly. houseLevel is used as the key into the House building's
        // level table, and that level's EffectValue becomes the population.
        population = Convert.ToInt32(DataManager.GetBuildingLevelDatas(Convert.ToInt32(BuildingId.House)).dict[Convert.ToInt32(data["houseLevel"])].EffectValue);
        playerFamilyId = Convert.ToInt32(player["teamid"]);
        playerFamilyName = Convert.ToString(player["teamName"]);

        var rankdatas = data["rank"] as JsonArray;
        int count = rankdatas.Count;
        for (int i = 0; i < count; i++)
        {
            var rank = rankdatas[i] as JsonObject;
            var rType = Convert.ToInt32(rank["rtype"]);
            // rtype 1 fills the fighting pair, 2 the building pair and 3 the heros pair. Other
            // types are skipped, and a type missing from the array leaves its pair unchanged.
            switch (rType)
            {
                case 1:
                    fightingRank = Convert.ToInt32(rank["rnow"]);
                    fightingValue = Convert.ToInt32(rank["rval"]);
                    break;
                case 2:
                    buildingRank = Convert.ToInt32(rank["rnow"]);
                    buildingValue = Convert.ToInt32(rank["rval"]);
                    break;
                case 3:
                    herosRank = Convert.ToInt32(rank["rnow"]);
                    herosValue = Convert.ToInt32(rank["rval"]);
                    break;
            }
        }

        // serverId also keeps its previous value when serverid is absent.
        if (data.ContainsKey("serverid"))
        {
            serverId = Convert.ToInt32(data["serverid"]);
        }
    }
}
