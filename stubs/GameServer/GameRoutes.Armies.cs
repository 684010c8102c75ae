// Stand-in for the game's game server: the armies' routes (soldiers, battle positions, training, academy research).
// State: army[] {sid, num, pos, trainLv, tTrainEnd (ms)}, soldierEvolve[] {sid, elv, skills "a,b", cdend (ms), cdtype, cdskill}.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class GameRoutes
    {
        private const int PkArmyMax = 4;                // Constant.PK_ARMY_MAX_COUNT
        private const int Civilian = 1001;

        #region soldiers: game.playerHandler.soldierDispatch / setPkArmys, game.buildingHandler.autoMakeSoldier

        /// <summary>Sets each army's soldier count (armys [{sid, num}]): a soldier takes a civilian and one of each of
        /// SoldierData's resources, a dismissed one gives them back; at most the city level's SoldierLimit (+ VIP %).</summary>
        [Route("game.playerHandler.soldierDispatch")]
        private JsonObject SoldierDispatch(GameSession session, JsonObject body)
        {
            PlayerState p = session.Player;
            var changes = new Dictionary<int, int>();
            foreach (JsonNode a in body["armys"] as JsonArray ?? new JsonArray())
            {
                int sid = CityRules.Int(a["sid"]), num = CityRules.Int(a["num"]);
                JsonObject army = HeroesKit.Army(p, sid);
                if (army == null || num < 0) return Fail(500, "army locked");
                if (num > ArmiesKit.SoldierLimit(p)) return Fail(4056, "barrack is full");
                changes[sid] = num - CityRules.Int(army["num"]);
            }
            JsonObject refused = ArmiesKit.Recruit(p, changes);
            if (refused != null) return refused;
            var rids = changes.Keys.SelectMany(ArmiesKit.SoldierResources).Distinct().ToList();
            JsonObject reply = Ok();
            reply["equip"] = new JsonObject
            {
                ["eids"] = new JsonArray(rids.Select(r => (JsonNode)r).ToArray()),
                ["nums"] = new JsonArray(rids.Select(r => (JsonNode)p.Resource(r)).ToArray()),
            };
            reply["armys"] = new JsonArray(changes.Keys.Select(s => (JsonNode)new JsonObject { ["sid"] = s, ["num"] = CityRules.Int(HeroesKit.Army(p, s)["num"]) }).ToArray());
            return reply;
        }

        /// <summary>Puts the listed armies (pkArmys [{sid, pos}], at most 4, unlocked ones: City.CityLevelUpFinish places a new
        /// army before it has soldiers) in their battle positions, the others out.</summary>
        [Route("game.playerHandler.setPkArmys")]
        private JsonObject SetPkArmys(GameSession session, JsonObject body)
        {
            PlayerState p = session.Player;
            JsonArray list = body["pkArmys"] as JsonArray ?? new JsonArray();
            if (list.Count > PkArmyMax) return Fail(500, "too many armies in battle");
            foreach (JsonNode a in list)
            {
                JsonObject army = HeroesKit.Army(p, CityRules.Int(a["sid"]));
                if (army == null || CityRules.Int(a["pos"]) <= 0) return Fail(500, "army cannot fight");
            }
            foreach (JsonNode army in HeroesKit.List(p, "army")) army["pos"] = 0;
            foreach (JsonNode a in list) HeroesKit.Army(p, CityRules.Int(a["sid"]))["pos"] = CityRules.Int(a["pos"]);
            return Ok();
        }

        /// <summary>Adds needSoldier soldiers to an army at the usual price (see soldierDispatch).</summary>
        [Route("game.buildingHandler.autoMakeSoldier")]
        private JsonObject AutoMakeSoldier(GameSession session, JsonObject body)
        {
            PlayerState p = session.Player;
            int sid = Int(body, "sid"), need = Int(body, "needSoldier");
            JsonObject army = HeroesKit.Army(p, sid);
            if (army == null || need <= 0) return Fail(500, "army locked");
            if (CityRules.Int(army["num"]) + need > ArmiesKit.SoldierLimit(p)) return Fail(4056, "barrack is full");
            JsonObject refused = ArmiesKit.Recruit(p, new Dictionary<int, int> { [sid] = need });
            if (refused != null) return refused;
            var resChange = new JsonObject();
            foreach (int rid in new[] { Civilian }.Concat(ArmiesKit.SoldierResources(sid))) resChange[rid.ToString()] = p.Resource(rid);
            JsonObject reply = Ok();
            reply["resChange"] = resChange;
            reply["soldier"] = new JsonObject { ["sid"] = sid, ["num"] = CityRules.Int(army["num"]) };
            return reply;
        }

        #endregion

        #region training: game.buildingHandler.armyTrainStart / armyTrainFinish

        /// <summary>Starts training an army to its next level: below the training house's level and the soldier's MaxLevel
        /// (of its evolve level); ArmyTrainDatas_{sid}[trainLv] gives the cost (less the house's exSpeed ‰) and CD minutes.</summary>
        [Route("game.buildingHandler.armyTrainStart")]
        private JsonObject ArmyTrainStart(GameSession session, JsonObject body)
        {
            PlayerState p = session.Player;
            int sid = Int(body, "armyid");
            JsonObject army = HeroesKit.Army(p, sid);
            if (army == null) return Fail(500, "army locked");
            int level = CityRules.Int(army["trainLv"]);
            if ((long)CityRules.Num(army["tTrainEnd"]) > 0) return Fail(500, "army is training");
            if (level >= CityRules.Level(p, 1010) || level >= ArmiesKit.MaxTrainLevel(p, sid)) return Fail(500, "army train level max");
            JsonObject row = ArmiesKit.TrainRow(sid, level);
            if (row == null) return Fail(500, "army train level max");
            var costs = HeroesKit.Cut(CityRules.Costs(row), CityRules.Int(CityRules.Building(p, 1010)["exSpeed"]));
            JsonObject refused = HeroesKit.Pay(p, costs);
            if (refused != null) return refused;
            long end = Now() + CityRules.Int(row["CD"]) * 60000L;
            army["tTrainEnd"] = end;
            JsonObject reply = Ok();
            reply["cutRids"] = new JsonArray(costs.Select(c => (JsonNode)c.Key).ToArray());
            reply["newNums"] = new JsonArray(costs.Select(c => (JsonNode)p.Resource(c.Key)).ToArray());
            reply["tTrainEnd"] = end;
            return reply;
        }

        /// <summary>Ends a training: when its time is up, or now for diamonds (one a minute left); else leftTime (s).</summary>
        [Route("game.buildingHandler.armyTrainFinish")]
        private JsonObject ArmyTrainFinish(GameSession session, JsonObject body)
        {
            PlayerState p = session.Player;
            int sid = Int(body, "armyid"), instant = Int(body, "isInstant");
            JsonObject army = HeroesKit.Army(p, sid);
            long end = army == null ? 0 : (long)CityRules.Num(army["tTrainEnd"]);
            if (end <= 0) return Fail(500, "army is not training");
            JsonObject refused = ArmiesKit.EndWait(p, end, instant == 1, out int leftTime);
            if (refused != null) return refused;
            if (leftTime == 0)
            {
                army["trainLv"] = CityRules.Int(army["trainLv"]) + 1;
                army["tTrainEnd"] = 0L;
            }
            JsonObject reply = Ok();
            reply["isInstant"] = instant;
            reply["leftTime"] = leftTime;
            reply["diamond"] = CityRules.Diamond(p);
            return reply;
        }

        #endregion

        #region academy: game.buildingHandler.academyResearchStart / academyResearchFinish

        /// <summary>Starts the AcademyDatas research (ResearchType 1 evolve to SoldierTransfer once trainLv ≥ MaxLevel,
        /// 2 skill ResearchValue once elv ≥ SoldierTransfer), one at a time, academy level ≥ AcademyLevel; cost less the
        /// academy's exSpeed ‰, ResearchTime minutes.</summary>
        [Route("game.buildingHandler.academyResearchStart")]
        private JsonObject AcademyResearchStart(GameSession session, JsonObject body)
        {
            PlayerState p = session.Player;
            int type = Int(body, "ResearchType"), sid = Int(body, "Soldier"), value = Int(body, "ResearchValue");
            JsonObject row = ArmiesKit.Research(sid, type, value);
            JsonObject army = HeroesKit.Army(p, sid);
            if (row == null || army == null) return Fail(500, "no such research");
            if (HeroesKit.List(p, "soldierEvolve").Any(e => (long)CityRules.Num(e["cdend"]) > 0)) return Fail(500, "another research is in progress");
            if (CityRules.Level(p, 1011) < CityRules.Int(row["AcademyLevel"])) return Fail(500, "academy level not enough");
            JsonObject evolve = ArmiesKit.Evolve(p, sid);
            int elv = CityRules.Int(evolve["elv"]), transfer = CityRules.Int(row["SoldierTransfer"]);
            bool ready = type == 1
                ? CityRules.Int(army["trainLv"]) >= CityRules.Int(row["MaxLevel"]) && elv < transfer
                : elv >= transfer && !ArmiesKit.Skills(evolve).Contains(value);
            if (!ready) return Fail(500, "research not available");
            var costs = HeroesKit.Cut(CityRules.Costs(row), CityRules.Int(CityRules.Building(p, 1011)["exSpeed"]));
            JsonObject refused = HeroesKit.Pay(p, costs);
            if (refused != null) return refused;
            long end = Now() + CityRules.Int(row["ResearchTime"]) * 60000L;
            evolve["cdend"] = end;
            evolve["cdtype"] = type;
            evolve["cdskill"] = value;
            JsonObject reply = Ok();
            reply["cutRids"] = new JsonArray(costs.Select(c => (JsonNode)c.Key).ToArray());
            reply["newNums"] = new JsonArray(costs.Select(c => (JsonNode)p.Resource(c.Key)).ToArray());
            reply["cdEnd"] = end;
            return reply;
        }

        /// <summary>Ends the research (see armyTrainFinish): evolve sets elv, a skill joins skills.</summary>
        [Route("game.buildingHandler.academyResearchFinish")]
        private JsonObject AcademyResearchFinish(GameSession session, JsonObject body)
        {
            PlayerState p = session.Player;
            int type = Int(body, "ResearchType"), sid = Int(body, "Soldier"), value = Int(body, "ResearchValue");
            JsonObject row = ArmiesKit.Research(sid, type, value);
            JsonObject evolve = HeroesKit.Find(HeroesKit.List(p, "soldierEvolve"), "sid", sid);
            long end = evolve == null ? 0 : (long)CityRules.Num(evolve["cdend"]);
            if (row == null || end <= 0 || CityRules.Int(evolve["cdtype"]) != type || CityRules.Int(evolve["cdskill"]) != value)
                return Fail(500, "research is not in progress");
            JsonObject refused = ArmiesKit.EndWait(p, end, Int(body, "isInstant") == 1, out int leftTime);
            if (refused != null) return refused;
            if (leftTime == 0)
            {
                evolve["cdend"] = 0L;
                if (type == 1)
                {
                    evolve["elv"] = CityRules.Int(row["SoldierTransfer"]);
                }
                else
                {
                    List<int> skills = ArmiesKit.Skills(evolve);
                    skills.Add(value);
                    evolve["skills"] = string.Join(",", skills);
                }
            }
            JsonObject reply = Ok();
            reply["leftTime"] = leftTime;
            reply["diamond"] = CityRules.Diamond(p);
            reply["elv"] = CityRules.Int(evolve["elv"]);
            reply["skills"] = (string)evolve["skills"] ?? string.Empty;
            return reply;
        }

        #endregion

        private static class ArmiesKit
        {
            public static JsonObject SoldierData(int sid)
            {
                return ServerTables.Row("SoldierDatas.unity3d", "SoldierDatas", "ID", sid);
            }

            /// <summary>SoldierData Resource1..3: one of each a soldier.</summary>
            public static IEnumerable<int> SoldierResources(int sid)
            {
                JsonObject data = SoldierData(sid);
                for (int i = 1; i <= 3; i++)
                {
                    int rid = data == null ? 0 : CityRules.Int(data["Resource" + i]);
                    if (rid != 0) yield return rid;
                }
            }

            /// <summary>An army's most soldiers (Soldier.RenewMaxSoldierCount).</summary>
            public static int SoldierLimit(PlayerState p)
            {
                JsonObject city = CityRules.CityLevelRow(CityRules.Int(p.Player["cityLevel"]));
                JsonObject vip = ServerTables.Row("VipDatas.unity3d", "VipDatas", "VIP", CityRules.Int(p.Player["vip"]));
                return city == null ? 0 : (int)Math.Round(CityRules.Int(city["SoldierLimit"]) * (1 + (vip == null ? 0 : CityRules.Num(vip["ArmyMaxPercent"]))));
            }

            /// <summary>Applies soldier count changes (sid → delta) with their civilians and resources; a refusal if short.</summary>
            public static JsonObject Recruit(PlayerState p, Dictionary<int, int> changes)
            {
                var need = new Dictionary<int, int>();
                foreach (var c in changes)
                {
                    foreach (int rid in new[] { Civilian }.Concat(SoldierResources(c.Key)))
                        need[rid] = (need.TryGetValue(rid, out int n) ? n : 0) + c.Value;
                }
                foreach (var n in need)
                {
                    if (p.Resource(n.Key) < n.Value)
                        return n.Key == Civilian ? Fail(500, "civilian not enough") : Fail(500, "resource " + n.Key + " not enough");
                }
                foreach (var n in need) p.ChangeResource(n.Key, -n.Value);
                foreach (var c in changes)
                {
                    JsonObject army = HeroesKit.Army(p, c.Key);
                    army["num"] = CityRules.Int(army["num"]) + c.Value;
                }
                return null;
            }

            public static JsonObject TrainRow(int sid, int level)
            {
                return ServerTables.Row(string.Format("ArmyTrainData/ArmyTrainDatas_{0}.unity3d", sid), "ArmyTrainDatas_" + sid, "Level", level);
            }

            /// <summary>SoldierData MaxLevel of the army's evolve level (MaxLevel, MaxLevel_1, MaxLevel_2).</summary>
            public static int MaxTrainLevel(PlayerState p, int sid)
            {
                JsonObject data = SoldierData(sid);
                JsonObject evolve = HeroesKit.Find(HeroesKit.List(p, "soldierEvolve"), "sid", sid);
                int elv = evolve == null ? 0 : CityRules.Int(evolve["elv"]);
                return data == null ? 0 : CityRules.Int(data[elv == 0 ? "MaxLevel" : "MaxLevel_" + elv]);
            }

            public static JsonObject Research(int sid, int type, int value)
            {
                return (JsonObject)ServerTables.Rows("AcademyDatas.unity3d", "AcademyDatas").FirstOrDefault(r =>
                    CityRules.Int(r["Soldier"]) == sid && CityRules.Int(r["ResearchType"]) == type && CityRules.Int(r["ResearchValue"]) == value);
            }

            /// <summary>The army's soldierEvolve row, made when missing.</summary>
            public static JsonObject Evolve(PlayerState p, int sid)
            {
                JsonArray list = HeroesKit.List(p, "soldierEvolve");
                JsonObject row = HeroesKit.Find(list, "sid", sid);
                if (row == null) list.Add(row = new JsonObject { ["sid"] = sid, ["elv"] = 0, ["skills"] = "", ["cdend"] = 0L, ["cdtype"] = 0, ["cdskill"] = 0 });
                return row;
            }

            public static List<int> Skills(JsonObject evolve)
            {
                return ((string)evolve["skills"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
            }

            /// <summary>A wait ending at end (ms): leftTime 0 when over or paid now (diamonds, 4051 when short), else the seconds left.</summary>
            public static JsonObject EndWait(PlayerState p, long end, bool instant, out int leftTime)
            {
                long left = end - Now();
                leftTime = 0;
                if (left <= 0) return null;
                if (!instant)
                {
                    leftTime = (int)Math.Ceiling(left / 1000.0);
                    return null;
                }
                int cost = HeroesKit.DiamondsFor(left);
                if (CityRules.Diamond(p) < cost) return Fail(4051, "diamond not enough");
                CityRules.SetDiamond(p, CityRules.Diamond(p) - cost);
                return null;
            }
        }
    }
}
