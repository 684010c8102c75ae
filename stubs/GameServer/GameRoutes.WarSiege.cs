// Stand-in for the game's game server: the siege of the world map's cities (NPCCityDatas). One shared world for the
// server: each city's owner family, the families that declared war on it and the troops sent to its four gates.
// The siege runs in a repeating cycle from the server's start: declare war and send troops (24 h), prepare (1 h),
// war (30 one-minute rounds), result (1 h). When the war is over each city goes to the strongest side: the owner's
// troops (or the NPC garrison of its SpecialSoldier) against each attacking family's troops, gate by gate.
// The cycle runs on the siege clock (real time plus an offset a test moves with StandInServer.AdvanceSiegeClock);
// a phase change is pushed to the players on line (siegePhaseChanged). A troop sent marches 30 minutes to its gate (march
// orders bring it nearer); before the war two arrived troops of the two sides at a gate may fight a pre-fight, the
// loser's troop leaving the gate. The world's first family (Peach Garden) starts holding city 2, its idle players'
// troops at the gates.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class GameRoutes
    {
        private const long WarSendSpan = 24 * 3600 * 1000L, WarPrepareSpan = 3600 * 1000L, WarPhaseSpan = 30 * 60 * 1000L, WarResultSpan = 3600 * 1000L;
        private const int WarGarrisonPerGate = 50, WarServerId = 1;
        private const long WarMarchSpan = 30 * 60 * 1000L;
        private const int WarIdleCityId = 2, WarPreFightsADay = 3, WarEffectMarch = 8;   // Constant.MAX_PRE_ATTACK_CITY_FIGHT_COUNT; Prop.EFFECT_MARCH

        private readonly long warStart = Now();
        private readonly JsonObject warCities = new JsonObject();
        private long warResolvedCycle = -1, warClock;
        private int warNextTroopId = 1;

        #region world

        private long WarNow()
        {
            return Now() + warClock;
        }

        /// <summary>Moves the siege clock on; when the phase changes the players are told (siegePhaseChanged).</summary>
        public void AdvanceSiegeClock(long ms)
        {
            lock (server.Players)
            {
                int before = WarPhase();
                warClock += ms;
                int phase = WarPhase();
                if (phase != before) PushAll(new JsonObject { ["event"] = "siegePhaseChanged", ["code"] = 200, ["phase"] = phase });
            }
        }

        private void PushAll(JsonObject push)
        {
            foreach (PlayerState p in server.Players.AllPlayers())
            {
                if (p.Session != null) p.Session.Push((JsonObject)push.DeepClone());
            }
        }

        private long WarCycleStart()
        {
            long span = WarSendSpan + WarPrepareSpan + WarPhaseSpan + WarResultSpan;
            long cycle = (WarNow() - warStart) / span;
            return warStart + cycle * span;
        }

        /// <summary>AttackCityState: 1 declare and send, 2 prepare, 3 war, 4 result; the war is resolved once a cycle.</summary>
        private int WarPhase()
        {
            long start = WarCycleStart(), t = WarNow() - start;
            if (t < WarSendSpan) return 1;
            if (t < WarSendSpan + WarPrepareSpan) return 2;
            if (t < WarSendSpan + WarPrepareSpan + WarPhaseSpan) return 3;
            if (warResolvedCycle != start)
            {
                warResolvedCycle = start;
                foreach (var kv in warCities) WarResolve(int.Parse(kv.Key), (JsonObject)kv.Value);
            }
            return 4;
        }

        private static JsonArray WarNpcCities()
        {
            return ServerTables.Rows("NPCCityDatas.unity3d", "NPCCityDatas");
        }

        private JsonObject WarCity(int cityId)
        {
            JsonObject city = warCities[cityId.ToString()] as JsonObject;
            if (city == null)
            {
                city = new JsonObject
                {
                    ["teamid"] = 0, ["teamName"] = string.Empty, ["attackTeams"] = new JsonArray(), ["troops"] = new JsonArray(),
                    ["logs"] = new JsonArray(), ["pkround"] = 0, ["winside"] = 0,
                };
                warCities[cityId.ToString()] = city;
            }
            return city;
        }

        /// <summary>The family (GameRoutes.Family's state) of an id, or null.</summary>
        private FamilyState WarFamily(int teamid)
        {
            FamilyState f;
            return Families.TryGetValue(teamid, out f) ? f : null;
        }

        private string WarTeamName(int teamid)
        {
            FamilyState f = WarFamily(teamid);
            return f != null ? f.Name : "#" + teamid;
        }

        /// <summary>The world starts with the first idle family holding a city (SeedIdleFamilies).</summary>
        private void WarIdleCity()
        {
            FamilyState f = WarFamily(WarI(server.Players.FindPlayer(idleOwners[0]).Player["teamid"]));
            JsonObject city = WarCity(WarIdleCityId);
            city["teamid"] = f.Id;
            city["teamName"] = f.Name;
        }

        /// <summary>
        /// The idle players (no account: they never log in) of the family holding the city keep a troop of their armies (with
        /// the heroes leading them) at its gates, one gate after another, arrived, of the power the client shows (SocialPower,
        /// as a sender's troop); placed once a cycle while troops may be sent.
        /// </summary>
        private void WarIdleTroops(JsonObject city)
        {
            FamilyState f = WarFamily(WarI(city["teamid"]));
            long cycle = WarCycleStart();
            if (f == null || WarPhase() != 1 || (long)WarD(city["idleCycle"]) == cycle) return;
            city["idleCycle"] = cycle;
            int gate = 0;
            foreach (int uid in f.Roles.Keys)
            {
                if (server.Players.FindAccountByUid(uid) != null || WarFind((JsonArray)city["troops"], "uid", uid) != null) continue;
                PlayerState idle = server.Players.FindPlayer(uid);
                var armys = new JsonArray();
                foreach (JsonNode a in (JsonArray)idle.Data["army"])
                {
                    if (WarI(a["pos"]) > 0 && WarI(a["num"]) > 0) armys.Add(new JsonObject { ["sid"] = WarI(a["sid"]), ["num"] = WarI(a["num"]), ["pos"] = WarI(a["pos"]), ["trainLv"] = WarI(a["trainLv"]) });
                }
                var heros = new JsonArray();
                foreach (JsonNode h in (JsonArray)idle.Data["heros"])
                {
                    if (WarFind(armys, "sid", WarI(h["armyid"])) != null) heros.Add(h.DeepClone());
                }
                ((JsonArray)city["troops"]).Add(new JsonObject
                {
                    ["troopid"] = warNextTroopId++, ["uid"] = uid, ["teamid"] = f.Id, ["gate"] = gate++ % 4 + 1, ["side"] = 2,
                    ["power"] = (int)SocialPower(idle), ["armys"] = armys, ["heros"] = heros, ["tArrive"] = WarNow(),
                });
            }
        }

        /// <summary>A troop at a city's gate by its id, and that city; null when there is none.</summary>
        private JsonObject WarTroop(int troopId, out JsonObject city)
        {
            foreach (var kv in warCities)
            {
                city = (JsonObject)kv.Value;
                JsonObject troop = WarFind((JsonArray)city["troops"], "troopid", troopId);
                if (troop != null) return troop;
            }
            city = null;
            return null;
        }

        /// <summary>Each attacking family against the defenders: the NPC garrison (SpecialSoldier, 50 a gate) or the owner's troops.</summary>
        private static void WarResolve(int cityId, JsonObject city)
        {
            JsonArray troops = (JsonArray)city["troops"];
            JsonArray logs = (JsonArray)city["logs"];
            logs.Clear();
            int owner = WarI(city["teamid"]);
            var defArmys = new List<JsonNode>();
            bool garrison = owner <= 0 || !troops.Any(t => WarI(t["teamid"]) == owner && ((JsonArray)t["armys"]).Count > 0);
            if (garrison)
            {
                JsonObject npc = ServerTables.Row("NPCCityDatas.unity3d", "NPCCityDatas", "ID", cityId);
                int sid = npc != null && WarSoldierRow(WarI(npc["SpecialSoldier"])) != null ? WarI(npc["SpecialSoldier"]) : 1001;
                defArmys.Add(new JsonObject { ["sid"] = sid, ["num"] = 4 * WarGarrisonPerGate, ["pos"] = 1, ["trainLv"] = 1 });
            }
            int round = 0;
            foreach (JsonNode team in (JsonArray)city["attackTeams"])
            {
                JsonObject fight = WarFight(WarGateSide(troops, WarI(team["teamid"])), garrison ? WarSide(defArmys, null) : WarGateSide(troops, owner));
                bool won = WarI(fight["result"]) == 1;
                logs.Add(new JsonObject
                {
                    ["type"] = 1, ["side"] = won ? 1 : 2, ["round"] = round++,
                    ["event"] = string.Format("{0} {1} ({2})", (string)team["teamName"], won ? "took the city" : "was driven back", ((JsonArray)fight["rounds"]).Count),
                });
                if (won)
                {
                    city["teamid"] = WarI(team["teamid"]);
                    city["teamName"] = (string)team["teamName"];
                    break;
                }
            }
            city["pkround"] = round;
            city["winside"] = WarI(city["teamid"]) != owner ? 1 : 2;
            ((JsonArray)city["attackTeams"]).Clear();
            troops.Clear();
        }

        /// <summary>A family's troops at the city, each troop's armies led by its own heroes (WarSide), by battle position.</summary>
        private static List<WarUnit> WarGateSide(JsonArray troops, int teamid)
        {
            var units = new List<WarUnit>();
            foreach (JsonNode t in troops)
            {
                if (WarI(t["teamid"]) == teamid) units.AddRange(WarSide((JsonArray)t["armys"], (JsonArray)t["heros"]));
            }
            units.Sort((x, y) => x.Pos.CompareTo(y.Pos));
            return units;
        }

        #endregion

        #region game.atkcityHandler / game.battleHandler.ac*

        [Route("game.atkcityHandler.getMyFamilyCityData")]
        private JsonObject WarMyFamilyCityData(GameSession session, JsonObject body)
        {
            PlayerState p = session.Player;
            int phase = WarPhase(), teamid = WarI(p.Player["teamid"]);
            var mine = new JsonArray();
            int pkCity = 0;
            foreach (var kv in warCities)
            {
                if (teamid > 0 && WarI(kv.Value["teamid"]) == teamid) mine.Add(int.Parse(kv.Key));
                if (teamid > 0 && WarFind((JsonArray)kv.Value["attackTeams"], "teamid", teamid) != null) pkCity = int.Parse(kv.Key);
            }
            var open = new JsonArray();
            foreach (JsonNode c in WarNpcCities()) open.Add(WarI(c["ID"]));
            long start = WarCycleStart() - warClock;   // the client's (real) time
            JsonObject reply = Ok();
            reply["myCityIDs"] = mine;
            reply["phase"] = phase;
            reply["tSendEnd"] = start + WarSendSpan;
            reply["tSiegeStart"] = start + WarSendSpan + WarPrepareSpan;
            reply["pkCityID"] = pkCity;
            reply["openCityIDs"] = open;
            return reply;
        }

        [Route("game.atkcityHandler.getStateCityData")]
        private JsonObject WarStateCityData(GameSession session, JsonObject body)
        {
            WarPhase();
            var data = new JsonArray();
            foreach (JsonNode c in WarNpcCities())
            {
                JsonObject city = warCities[WarI(c["ID"]).ToString()] as JsonObject;
                if (WarI(c["State"]) != Int(body, "state") || city == null || WarI(city["teamid"]) == 0) continue;
                data.Add(new JsonObject { ["cityid"] = WarI(c["ID"]), ["teamid"] = WarI(city["teamid"]), ["teamName"] = (string)city["teamName"] });
            }
            JsonObject reply = Ok();
            reply["data"] = data;
            return reply;
        }

        [Route("game.atkcityHandler.getCitySummery")]
        private JsonObject WarCitySummery(GameSession session, JsonObject body)
        {
            int cityId = Int(body, "cityid");
            if (ServerTables.Row("NPCCityDatas.unity3d", "NPCCityDatas", "ID", cityId) == null) return Fail(500, "no such city");
            WarPhase();
            JsonObject city = WarCity(cityId);
            WarIdleTroops(city);
            int owner = WarI(city["teamid"]);
            var gates = new JsonArray();
            int recall = 0;
            for (int gate = 1; gate <= 4; gate++)
            {
                int num = 0;
                foreach (JsonNode t in (JsonArray)city["troops"])
                {
                    if (WarI(t["gate"]) == gate) num++;
                }
                gates.Add(new JsonObject { ["gate"] = gate, ["num"] = num });
            }
            foreach (JsonNode t in (JsonArray)city["troops"])
            {
                if (WarI(t["uid"]) == session.Player.Uid) recall++;
            }
            var attackTeams = new JsonArray();
            foreach (JsonNode t in (JsonArray)city["attackTeams"]) attackTeams.Add(t.DeepClone());
            JsonObject reply = Ok();
            FamilyState of = WarFamily(owner);
            reply["cityOwner"] = owner == 0 ? new JsonObject { ["teamid"] = 0 } : new JsonObject
            {
                ["teamid"] = owner, ["serverid"] = WarServerId, ["teamName"] = WarTeamName(owner), ["icon"] = of != null ? of.Icon : 0,
                ["outline"] = of != null ? of.Outline : 0, ["iconStr"] = of != null ? of.IconStr : string.Empty,
            };
            reply["attackTeams"] = attackTeams;
            reply["logs"] = city["logs"].DeepClone();
            reply["gateArmys"] = gates;
            reply["pkround"] = WarI(city["pkround"]);
            reply["winside"] = WarI(city["winside"]);
            reply["nRecall"] = recall;
            reply["nRank"] = 0;
            return reply;
        }

        [Route("game.battleHandler.acDeclareWar")]
        private JsonObject WarAcDeclareWar(GameSession session, JsonObject body)
        {
            PlayerState p = session.Player;
            int teamid = WarI(p.Player["teamid"]), cityId = Int(body, "cityid");
            if (teamid <= 0) return Fail(500, "no family");
            if (WarPhase() != 1) return Fail(500, "not the time to declare war");
            if (ServerTables.Row("NPCCityDatas.unity3d", "NPCCityDatas", "ID", cityId) == null) return Fail(500, "no such city");
            foreach (var kv in warCities)
            {
                if (WarFind((JsonArray)kv.Value["attackTeams"], "teamid", teamid) != null) return Fail(500, "already declared war");
            }
            JsonObject city = WarCity(cityId);
            if (WarI(city["teamid"]) == teamid) return Fail(500, "own city");
            ((JsonArray)city["attackTeams"]).Add(new JsonObject { ["serverid"] = WarServerId, ["teamid"] = teamid, ["teamName"] = WarTeamName(teamid) });
            return Ok();
        }

        /// <summary>The siege troop (type 1): [{sid, num, pos, heros:[heroId]}].</summary>
        [Route("game.battleHandler.getPreTroop")]
        private JsonObject WarGetPreTroop(GameSession session, JsonObject body)
        {
            JsonObject reply = Ok();
            reply["troop"] = SocialList(session.Player.Data, "preTroop").DeepClone();
            return reply;
        }

        [Route("game.battleHandler.setPreTroop")]
        private JsonObject WarSetPreTroop(GameSession session, JsonObject body)
        {
            PlayerState p = session.Player;
            var troop = new JsonArray();
            foreach (JsonNode t in body["troop"] as JsonArray ?? new JsonArray())
            {
                // the client sends every soldier kind; the troop is the ones placed in a battle position
                if (WarI(t["pos"]) <= 0 || WarI(t["num"]) <= 0) continue;
                JsonObject own = WarFind((JsonArray)p.Data["army"], "sid", WarI(t["sid"]));
                if (own == null || WarI(t["num"]) > WarI(own["num"])) return Fail(500, "not enough soldiers");
                var heros = new JsonArray();
                foreach (JsonNode h in t["heros"] as JsonArray ?? new JsonArray())
                {
                    if (WarFind((JsonArray)p.Data["heros"], "heroid", WarI(h)) == null) return Fail(500, "no such hero");
                    heros.Add(WarI(h));
                }
                troop.Add(new JsonObject { ["sid"] = WarI(t["sid"]), ["num"] = WarI(t["num"]), ["pos"] = WarI(t["pos"]), ["heros"] = heros });
            }
            p.Data["preTroop"] = troop;
            return Ok();
        }

        /// <summary>Sends the siege troop to a gate: attackers only to a city their family declared war on, defenders to their own.</summary>
        [Route("game.battleHandler.acSendTroop")]
        private JsonObject WarAcSendTroop(GameSession session, JsonObject body)
        {
            PlayerState p = session.Player;
            int teamid = WarI(p.Player["teamid"]), cityId = Int(body, "cityid"), gate = Int(body, "gate");
            if (WarPhase() != 1) return Fail(500, "not the time to send troops");
            if (teamid <= 0 || gate < 1 || gate > 4) return Fail(500, "can not send troops");
            JsonObject city = WarCity(cityId);
            bool defender = WarI(city["teamid"]) == teamid;
            if (!defender && WarFind((JsonArray)city["attackTeams"], "teamid", teamid) == null) return Fail(500, "no war declared on this city");
            JsonArray pre = SocialList(p.Data, "preTroop");
            if (pre.Count == 0) return Fail(500, "no siege troop");
            foreach (JsonNode t in (JsonArray)city["troops"])
            {
                if (WarI(t["uid"]) == p.Uid) return Fail(500, "troop already sent");
            }
            var armys = new JsonArray();
            var heros = new JsonArray();
            foreach (JsonNode t in pre)
            {
                JsonObject own = WarFind((JsonArray)p.Data["army"], "sid", WarI(t["sid"]));
                armys.Add(new JsonObject { ["sid"] = WarI(t["sid"]), ["num"] = WarI(t["num"]), ["pos"] = WarI(t["pos"]), ["trainLv"] = WarI(own?["trainLv"]) });
                foreach (JsonNode id in (JsonArray)t["heros"])
                {
                    // the hero as he is now, leading the army he was saved on
                    JsonObject led = (JsonObject)WarFind((JsonArray)p.Data["heros"], "heroid", WarI(id)).DeepClone();
                    led["armyid"] = WarI(t["sid"]);
                    heros.Add(led);
                }
            }
            ((JsonArray)city["troops"]).Add(new JsonObject
            {
                ["troopid"] = warNextTroopId++, ["uid"] = p.Uid, ["teamid"] = teamid, ["gate"] = gate, ["side"] = defender ? 2 : 1, ["power"] = Int(body, "power"),
                ["armys"] = armys, ["heros"] = heros, ["tArrive"] = WarNow() + WarMarchSpan,
            });
            return Ok();
        }

        [Route("game.battleHandler.acRecallTroop")]
        private JsonObject WarAcRecallTroop(GameSession session, JsonObject body)
        {
            int phase = WarPhase();
            if (phase == 2 || phase == 3) return Fail(500, "can not recall during the war");
            JsonArray troops = (JsonArray)WarCity(Int(body, "cityid"))["troops"];
            JsonObject mine = WarFind(troops, "uid", session.Player.Uid);
            if (mine == null) return Fail(500, "no troop to recall");
            troops.Remove(mine);
            return Ok();
        }

        /// <summary>The troops at a gate, the asker's side (1 attack, 2 defence) first, each side in the order of arrival:
        /// {troops:[{order, serverid, uid, troopid, nick, headIcon, power, tArrive, teamName, side}]}.</summary>
        [Route("game.atkcityHandler.getCityGatePreWarData")]
        private JsonObject WarGatePreWarData(GameSession session, JsonObject body)
        {
            int cityId = Int(body, "cityid"), gate = Int(body, "gate"), side = Int(body, "side");
            if (ServerTables.Row("NPCCityDatas.unity3d", "NPCCityDatas", "ID", cityId) == null) return Fail(500, "no such city");
            JsonObject city = WarCity(cityId);
            WarIdleTroops(city);
            var atGate = new List<JsonNode>();
            foreach (JsonNode t in (JsonArray)city["troops"])
            {
                if (WarI(t["gate"]) == gate) atGate.Add(t);
            }
            atGate.Sort((x, y) => WarI(x["side"]) != WarI(y["side"]) ? (WarI(x["side"]) == side ? -1 : 1) : WarD(x["tArrive"]).CompareTo(WarD(y["tArrive"])));
            var troops = new JsonArray();
            for (int i = 0, order = 1; i < atGate.Count; i++, order++)
            {
                JsonNode t = atGate[i];
                if (i > 0 && WarI(atGate[i - 1]["side"]) != WarI(t["side"])) order = 1;
                JsonObject who = server.Players.FindPlayer(WarI(t["uid"])).Player;
                troops.Add(new JsonObject
                {
                    ["order"] = order, ["serverid"] = WarServerId, ["uid"] = WarI(t["uid"]), ["troopid"] = WarI(t["troopid"]), ["nick"] = (string)who["nick"],
                    ["headIcon"] = WarI(who["headIcon"]), ["power"] = WarI(t["power"]), ["tArrive"] = (long)WarD(t["tArrive"]) - warClock,
                    ["teamName"] = WarTeamName(WarI(t["teamid"])), ["side"] = WarI(t["side"]),
                });
            }
            JsonObject reply = Ok();
            reply["troops"] = troops;
            return reply;
        }

        /// <summary>
        /// A pre-fight before the war: my arrived troop against an arrived troop of the other side at the same gate, fought
        /// from both troops' armies and heroes; the winner keeps what is left of its troop, the loser's troop leaves the gate. Counts
        /// against the day's pre-fights (nSiegePK). The reply: {battleInfo:{result, rounds}, reward, nSiegePK, wintroopid,
        /// wintroop:[{sid, num, pos, trainLv, heros}]}.
        /// </summary>
        [Route("game.battleHandler.acSiegePreFight")]
        private JsonObject WarAcSiegePreFight(GameSession session, JsonObject body)
        {
            PlayerState p = session.Player;
            JsonObject city, defCity;
            JsonObject atk = WarTroop(Int(body, "atktroopid"), out city), def = WarTroop(Int(body, "deftroopid"), out defCity);
            int phase = WarPhase(), fights = WarI(p.Daily["nSiegePK"]);
            if (phase != 1 && phase != 2) return Fail(500, "not before the war");
            if (atk == null || def == null || city != defCity || WarI(atk["uid"]) != p.Uid || WarI(atk["gate"]) != WarI(def["gate"]) || WarI(atk["side"]) == WarI(def["side"]))
                return Fail(500, "no such troops at the gate");
            if (WarD(atk["tArrive"]) > WarNow() || WarD(def["tArrive"]) > WarNow()) return Fail(500, "troop not arrived");
            if (fights >= WarPreFightsADay) return Fail(500, "no pre-fights left today");
            List<WarUnit> atkUnits = WarSide((JsonArray)atk["armys"], (JsonArray)atk["heros"]), defUnits = WarSide((JsonArray)def["armys"], (JsonArray)def["heros"]);
            JsonObject battle = WarFight(atkUnits, defUnits);
            bool won = WarI(battle["result"]) == 1;
            JsonObject winner = won ? atk : def;
            foreach (WarUnit u in won ? atkUnits : defUnits) WarFind((JsonArray)winner["armys"], "sid", u.Sid)["num"] = Math.Max(0, u.Num);
            ((JsonArray)city["troops"]).Remove(won ? def : atk);
            p.Daily["nSiegePK"] = fights + 1;
            var wintroop = new JsonArray();
            foreach (JsonNode a in (JsonArray)winner["armys"])
            {
                JsonObject army = (JsonObject)a.DeepClone();
                army["heros"] = new JsonArray();
                foreach (JsonNode h in (JsonArray)winner["heros"])
                {
                    if (WarI(h["armyid"]) == WarI(a["sid"])) ((JsonArray)army["heros"]).Add(h.DeepClone());
                }
                wintroop.Add(army);
            }
            JsonObject reply = Ok();
            reply["battleInfo"] = battle;
            reply["reward"] = new JsonObject { ["type"] = new JsonArray(), ["id"] = new JsonArray(), ["num"] = new JsonArray() };
            reply["nSiegePK"] = fights + 1;
            reply["wintroopid"] = WarI(winner["troopid"]);
            reply["wintroop"] = wintroop;
            return reply;
        }

        /// <summary>The pre-fight winner's power, as the client computed it from what is left of the troop.</summary>
        [Route("game.atkcityHandler.updatePower")]
        private JsonObject WarUpdatePower(GameSession session, JsonObject body)
        {
            JsonObject city;
            JsonObject troop = WarTroop(Int(body, "troopid"), out city);
            if (troop == null) return Fail(500, "no such troop");
            troop["power"] = Int(body, "power");
            return Ok();
        }

        /// <summary>March orders (PropDatas Effect 8) on my marching troop: each brings its arrival Value seconds nearer.</summary>
        [Route("game.propHandler.useMarchOrder")]
        private JsonObject WarUseMarchOrder(GameSession session, JsonObject body)
        {
            PlayerState p = session.Player;
            JsonObject city;
            JsonObject troop = WarTroop(Int(body, "troopid"), out city);
            if (troop == null || WarI(troop["uid"]) != p.Uid || WarD(troop["tArrive"]) <= WarNow()) return Fail(500, "no marching troop");
            JsonObject row; int useNum;
            JsonObject refused = TakeProp(p, body, WarEffectMarch, out row, out useNum);
            if (refused != null) return refused;
            long arrive = Math.Max(WarNow(), (long)WarD(troop["tArrive"]) - useNum * WarI(row["Value"]) * 1000L);
            troop["tArrive"] = arrive;
            JsonObject reply = PropReply(p, body);
            reply["tArrive"] = arrive - warClock;
            return reply;
        }

        #endregion
    }
}
