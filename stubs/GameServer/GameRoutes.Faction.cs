// Stand-in for the game's game server: the faction battle routes, game.factionHandler.* and game.wfactionHandler.*
// (the world battle is a room of the same shape), and the faction shop (game.shopHandler.faction*).
// One battle, server-wide: sites from FactionMapCellData_{id} (Side = the faction holding it), terrain from
// FactionMapData_{id}/FactionTerrainDatas; teams move along a route, and when a cycle's fight phase begins they fight the
// enemy teams at the site they reached. The idle families' owners sign up for the second faction.
// The phases follow the battle's row of FactionBattleDatas (hours): JoinHours, then Cycles × (OperateHours, FightHours,
// RestHours), then RewardHours; then the next battle begins. They run on the faction clock (real time plus an offset a
// test moves with StandInServer.AdvanceFactionClock); a phase change is pushed to the players (factionPhaseChange).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class GameRoutes
    {
        public class FbTeam
        {
            public string Tid;
            public int Faction, Leader, SiteID, SiteIDFrom, Kills, Inspire, Arrived;
            public bool FreeJoin;
            public long TIndex;
            public readonly List<int> Members = new List<int>(), Dead = new List<int>(), Applies = new List<int>();
            public readonly Dictionary<int, int> Bag = new Dictionary<int, int>(), Revive = new Dictionary<int, int>();
        }

        /// <summary>The faction battle's server state. Phase: Join 0, Operate 1, Fight 2, Rest 3, Reward 4.</summary>
        public class FbState
        {
            public int BattleId, Phase, Cycle = 1, Fought;
            public long Start, PhaseEnd;   // Start on the faction clock; PhaseEnd in real (client) time
            public readonly int[] Buff = new int[3];
            public readonly Dictionary<int, int> Faction = new Dictionary<int, int>(), Power = new Dictionary<int, int>();
            public readonly Dictionary<int, int> SiteFaction = new Dictionary<int, int>();
            public readonly Dictionary<int, Dictionary<int, int[]>> Buildings = new Dictionary<int, Dictionary<int, int[]>>(); // site → bid → [level, donated res…]
            public readonly Dictionary<int, JsonArray> DonateLogs = new Dictionary<int, JsonArray>();
            public readonly List<FbTeam> Teams = new List<FbTeam>();
            public readonly List<JsonObject> PkLogs = new List<JsonObject>();
            public readonly HashSet<int> RankRewarded = new HashSet<int>();
        }

        private FbState fb;
        private int nextTroopIndex = 1;
        private long fbClock;

        /// <summary>Moves the faction clock on; a phase change is pushed to the players.</summary>
        public void AdvanceFactionClock(long ms)
        {
            lock (server.Players)
            {
                Fb();
                fbClock += ms;
                Fb();
            }
        }

        /// <summary>The battle of the first row of FactionBattleDatas, brought up to the faction clock: made on first use and
        /// again when the last one's reward phase is over; its phase, the phase's end and the cycle from the row's hours.</summary>
        private FbState Fb()
        {
            JsonArray battles = ServerTables.Rows("Faction/FactionBattleDatas.unity3d", "FactionBattleDatas");
            JsonNode row = battles.Count > 0 ? battles[0] : new JsonObject();
            const long hour = 3600000L;
            long join = FamI(row["JoinHours"]) * hour, operate = FamI(row["OperateHours"]) * hour, fight = FamI(row["FightHours"]) * hour;
            long day = operate + fight + FamI(row["RestHours"]) * hour;
            int cycles = Math.Max(1, FamI(row["Cycles"]));
            long total = Math.Max(hour, join + cycles * day + FamI(row["RewardHours"]) * hour), now = Now() + fbClock;
            int before = fb == null ? -1 : fb.Phase;
            if (fb == null || now - fb.Start >= total)
            {
                fb = new FbState { BattleId = FamI(row["ID"]), Start = fb == null ? now : fb.Start + (now - fb.Start) / total * total };
                foreach (JsonNode cell in ServerTables.Rows("Faction/FactionMapCellData_" + fb.BattleId + ".unity3d", "FactionMapCellData_" + fb.BattleId))
                    fb.SiteFaction[FamI(cell["ID"])] = FamI(cell["Side"]);
                FbIdleJoin(fb);
            }
            long t = now - fb.Start, end;
            long c = Math.Max(0, t - join) / Math.Max(1, day), inDay = Math.Max(0, t - join) - c * day;
            if (t < join) { fb.Phase = 0; end = join; }
            else if (c >= cycles) { fb.Phase = 4; fb.Cycle = cycles; end = total; }
            else
            {
                fb.Cycle = (int)c + 1;
                fb.Phase = inDay < operate ? 1 : inDay < operate + fight ? 2 : 3;
                end = join + c * day + (fb.Phase == 1 ? operate : fb.Phase == 2 ? operate + fight : day);
            }
            fb.PhaseEnd = fb.Start + end - fbClock;
            int fights = fb.Phase == 0 ? 0 : fb.Phase == 4 ? cycles : fb.Phase == 1 ? fb.Cycle - 1 : fb.Cycle;
            while (fb.Fought < fights)
            {
                fb.Fought++;
                FbFights(fb);
            }
            if (before >= 0 && fb.Phase != before) PushAll(new JsonObject { ["event"] = "factionPhaseChange", ["code"] = 200, ["phase"] = fb.Phase });
            return fb;
        }

        /// <summary>Terrain row of a server site id (row*100+column, from 1).</summary>
        private JsonObject FbTerrain(int siteId)
        {
            JsonArray map = ServerTables.Rows("Faction/FactionMapData_" + Fb().BattleId + ".unity3d", "FactionMapData_" + Fb().BattleId);
            int r = siteId / 100 - 1, c = siteId % 100;
            int terrain = r >= 0 && r < map.Count ? FamI(map[r]["C" + c]) : 0;
            return ServerTables.Row("Faction/FactionTerrainDatas.unity3d", "FactionTerrainDatas", "ID", terrain == 0 ? 1002 : terrain);
        }

        private JsonObject FbFactions()
        {
            FbState s = Fb();
            var o = new JsonObject();
            for (int f = 1; f <= 2; f++)
            {
                List<int> uids = s.Faction.Where(x => x.Value == f).Select(x => x.Key).ToList();
                o[f.ToString()] = new JsonObject { ["faction"] = f, ["powerTotal"] = (long)uids.Sum(u => s.Power[u]), ["playerCount"] = uids.Count, ["buffNow"] = s.Buff[f] };
            }
            return o;
        }

        private FbTeam FbMyTeam(int uid)
        {
            return Fb().Teams.FirstOrDefault(t => t.Members.Contains(uid) || t.Dead.Contains(uid));
        }

        private JsonObject FbMember(FbTeam t, int uid)
        {
            JsonObject pl = server.Players.FindPlayer(uid).Player;
            int revive;
            t.Revive.TryGetValue(uid, out revive);
            return new JsonObject
            {
                ["uid"] = uid.ToString(), ["serverid"] = 1, ["nick"] = pl["nick"]?.DeepClone(), ["icon"] = pl["headIcon"]?.DeepClone(),
                ["power"] = Fb().Power.ContainsKey(uid) ? Fb().Power[uid] : 0, ["revive"] = revive,
            };
        }

        private JsonObject FbTeamInfo(FbTeam t)
        {
            return new JsonObject
            {
                ["tid"] = t.Tid, ["tIndex"] = t.TIndex, ["freeJoin"] = t.FreeJoin ? 1 : 0, ["cycleArrive"] = Fb().Cycle, ["siteID"] = t.SiteID,
                ["siteIDFrom"] = t.SiteIDFrom, ["hourArrive"] = DateTime.Now.Hour,
                ["member"] = new JsonArray(t.Members.Select(u => (JsonNode)FbMember(t, u)).ToArray()),
                ["dead"] = new JsonArray(t.Dead.Select(u => (JsonNode)FbMember(t, u)).ToArray()),
            };
        }

        private int FbTeamPower(FbTeam t)
        {
            int power = t.Members.Sum(u => fb.Power[u]);   // fb, not Fb(): called while Fb() settles the fights
            return power + power * (fb.Buff[t.Faction] + t.Inspire) / 100;
        }

        private JsonArray FbBag(FbTeam t)
        {
            return new JsonArray(t.Bag.Select(b => (JsonNode)new JsonObject { ["propid"] = b.Key, ["num"] = b.Value }).ToArray());
        }

        #region enter, join, buff, summary

        [Route("game.factionHandler.factionEnter")]
        [Route("game.wfactionHandler.factionEnter")]
        private JsonObject FactionEnter(GameSession session, JsonObject body)
        {
            FbState s = Fb();
            if (s.BattleId == 0) return Fail(500, "no faction battle");
            int uid = session.Player.Uid;
            JsonObject reply = Ok();
            reply["factionID"] = s.BattleId;
            reply["myFaction"] = s.Faction.ContainsKey(uid) ? s.Faction[uid] : 0;
            reply["phase"] = s.Phase;
            reply["tPhaseEnd"] = s.PhaseEnd;
            reply["cycle"] = s.Cycle;
            reply["factions"] = FbFactions();
            reply["register"] = s.Faction.ContainsKey(uid) ? 1 : 0;
            reply["pid"] = "1";
            return reply;
        }

        [Route("game.factionHandler.factionLeave")]
        [Route("game.wfactionHandler.factionLeave")]
        private JsonObject FactionLeave(GameSession session, JsonObject body)
        {
            return Ok();
        }

        [Route("game.factionHandler.joinBattle")]
        [Route("game.wfactionHandler.joinBattle")]
        private JsonObject FactionJoinBattle(GameSession session, JsonObject body)
        {
            FbState s = Fb();
            int uid = session.Player.Uid, faction = Int(body, "faction");
            if (s.Phase != 0) return Fail(4201, "not in the join phase");
            if (s.Faction.ContainsKey(uid)) return Fail(4202, "already joined");
            if (faction == 0)   // world battle: the weaker side
                faction = s.Faction.Count(x => x.Value == 1) <= s.Faction.Count(x => x.Value == 2) ? 1 : 2;
            if (faction != 1 && faction != 2) return Fail(500, "bad faction");
            s.Faction[uid] = faction;
            s.Power[uid] = (int)Math.Min(int.MaxValue, WarPower(WarMySide(session.Player, new JsonObject()), 0));
            JsonObject reply = Ok();
            reply["factions"] = FbFactions();
            reply["uinfo"] = new JsonObject { ["faction"] = faction, ["register"] = 1 };
            return reply;
        }

        [Route("game.factionHandler.buyBuff")]
        [Route("game.wfactionHandler.buyBuff")]
        private JsonObject FactionBuyBuff(GameSession session, JsonObject body)
        {
            FbState s = Fb();
            PlayerState p = session.Player;
            int count = Int(body, "buffCount"), faction;
            if (!s.Faction.TryGetValue(p.Uid, out faction)) return Fail(4203, "not joined");
            if (count <= 0 || s.Buff[faction] + count > 10) return Fail(4204, "buff full");   // Constant.factionBuffTotal
            if (CityRules.Diamond(p) < count * 50) return Fail(4051, "diamond not enough");           // Constant.factionBuffPrice
            p.Player["diamond"] = CityRules.Diamond(p) - count * 50;
            s.Buff[faction] += count;
            JsonObject reply = Ok();
            reply["leftDiamond"] = CityRules.Diamond(p);
            reply["buffNow"] = s.Buff[faction];
            return reply;
        }

        [Route("game.factionHandler.battleSummary")]
        [Route("game.wfactionHandler.battleSummary")]
        private JsonObject FactionBattleSummary(GameSession session, JsonObject body)
        {
            FbState s = Fb();
            int uid = session.Player.Uid;
            var sites = new JsonArray();
            foreach (KeyValuePair<int, int> site in s.SiteFaction)
            {
                List<FbTeam> here = s.Teams.Where(t => t.SiteID == site.Key && t.Members.Count > 0).ToList();
                sites.Add(new JsonObject
                {
                    ["id"] = site.Key, ["type"] = FamI(FbTerrain(site.Key)?["ID"]), ["faction"] = site.Value,
                    ["troopNum1"] = here.Count(t => t.Faction == 1), ["troopNum2"] = here.Count(t => t.Faction == 2),
                    ["ispk"] = here.Select(t => t.Faction).Distinct().Count() > 1 ? 1 : 0,
                });
            }
            JsonObject reply = Ok();
            reply["cycleNow"] = s.Cycle;
            reply["sites"] = sites;
            FbTeam mine = FbMyTeam(uid);
            int state = !s.Faction.ContainsKey(uid) ? 0 : mine == null ? 3 : mine.Members.Contains(uid) ? 7 : 8;
            var m = new JsonObject { ["troopState"] = state };
            if (mine != null) m["troopInfo"] = FbTeamInfo(mine);
            reply["mine"] = m;
            return reply;
        }

        [Route("game.factionHandler.victualer")]
        private JsonObject FactionVictualer(GameSession session, JsonObject body)
        {
            var info = new JsonObject();
            foreach (JsonNode ship in ServerTables.Rows("Faction/TroopshipData_" + Fb().BattleId + ".unity3d", "TroopshipData_" + Fb().BattleId))
            {
                string f = FamI(ship["Faction"]).ToString();
                if (!info.ContainsKey(f)) info[f] = ship.DeepClone();
            }
            JsonObject reply = Ok();
            reply["vInfo"] = info;
            return reply;
        }

        #endregion

        #region teams

        [Route("game.factionHandler.teamCreate")]
        [Route("game.wfactionHandler.teamCreate")]
        private JsonObject FactionTeamCreate(GameSession session, JsonObject body)
        {
            FbState s = Fb();
            PlayerState p = session.Player;
            int siteId = Int(body, "siteID"), faction, holder;
            if (!s.Faction.TryGetValue(p.Uid, out faction)) return Fail(4203, "not joined");
            if (s.Phase != 0) return Fail(4205, "not in the join phase");   // FactionBattleSiteDetailPage.TeamCreateOnClick
            if (FbMyTeam(p.Uid) != null) return Fail(4206, "already in a team");
            if (!s.SiteFaction.TryGetValue(siteId, out holder) || holder != faction) return Fail(4207, "not our site");
            if (CityRules.Diamond(p) < 100) return Fail(4051, "diamond not enough");   // Constant.factionTroopCreatePrice
            p.Player["diamond"] = CityRules.Diamond(p) - 100;
            var t = new FbTeam { Tid = p.Uid.ToString(), Faction = faction, Leader = p.Uid, SiteID = siteId, FreeJoin = Int(body, "freeJoin") == 1, TIndex = nextTroopIndex, Arrived = nextTroopIndex++ };
            t.Members.Add(p.Uid);
            s.Teams.Add(t);
            JsonObject reply = Ok();
            reply["teamInfo"] = FbTeamInfo(t);
            reply["leftDiamond"] = CityRules.Diamond(p);
            return reply;
        }

        [Route("game.factionHandler.siteTeams")]
        [Route("game.wfactionHandler.siteTeams")]
        private JsonObject FactionSiteTeams(GameSession session, JsonObject body)
        {
            const int pageSize = 5;
            List<FbTeam> teams = Fb().Teams.Where(t => t.SiteID == Int(body, "siteID") && t.Faction == Int(body, "faction")).ToList();
            JsonObject reply = Ok();
            reply["pageSize"] = pageSize;
            reply["teamSize"] = teams.Count;
            reply["teamList"] = new JsonArray(teams.Skip(Int(body, "page") * pageSize).Take(pageSize).Select(t => (JsonNode)FbTeamInfo(t)).ToArray());
            return reply;
        }

        [Route("game.factionHandler.teamApply")]
        [Route("game.wfactionHandler.teamApply")]
        private JsonObject FactionTeamApply(GameSession session, JsonObject body)
        {
            FbState s = Fb();
            int uid = session.Player.Uid, faction;
            FbTeam t = s.Teams.FirstOrDefault(x => x.Tid == (string)body["tid"]);
            if (!s.Faction.TryGetValue(uid, out faction)) return Fail(4203, "not joined");
            if (t == null || t.Faction != faction) return Fail(500, "no such team");
            if (FbMyTeam(uid) != null) return Fail(4206, "already in a team");
            if (t.Members.Count + t.Dead.Count >= 5) return Fail(4208, "team full");
            JsonObject reply = Ok();
            if (t.FreeJoin)
            {
                t.Members.Add(uid);
                reply["joinResult"] = 1;
                reply["teamInfo"] = FbTeamInfo(t);
            }
            else
            {
                if (!t.Applies.Contains(uid)) t.Applies.Add(uid);
                reply["joinResult"] = 0;
            }
            return reply;
        }

        [Route("game.factionHandler.applyList")]
        [Route("game.wfactionHandler.applyList")]
        private JsonObject FactionApplyList(GameSession session, JsonObject body)
        {
            FbTeam t = Fb().Teams.FirstOrDefault(x => x.Leader == session.Player.Uid);
            var list = new JsonArray();
            if (t != null)
            {
                foreach (int uid in t.Applies) list.Add(FbMember(t, uid));
            }
            JsonObject reply = Ok();
            reply["applyList"] = list;
            return reply;
        }

        [Route("game.factionHandler.applyAgree")]
        [Route("game.wfactionHandler.applyAgree")]
        private JsonObject FactionApplyAgree(GameSession session, JsonObject body)
        {
            FbTeam t = Fb().Teams.FirstOrDefault(x => x.Leader == session.Player.Uid);
            int uid;
            if (t == null) return Fail(4209, "not a team leader");
            if (!int.TryParse(body["applyuid"]?.ToString(), out uid) || !t.Applies.Remove(uid)) return Fail(500, "no such apply");
            if (FbMyTeam(uid) != null) return Fail(4206, "already in a team");
            if (t.Members.Count + t.Dead.Count >= 5) return Fail(4208, "team full");
            t.Members.Add(uid);
            JsonObject reply = Ok();
            reply["team"] = FbTeamInfo(t);
            return reply;
        }

        [Route("game.factionHandler.troopDetail")]
        [Route("game.wfactionHandler.troopDetail")]
        private JsonObject FactionTroopDetail(GameSession session, JsonObject body)
        {
            int uid;
            PlayerState p = int.TryParse(body["troopuid"]?.ToString(), out uid) ? server.Players.FindPlayer(uid) : null;
            if (p == null) return Fail(500, "no such player");
            var troop = new JsonArray();
            foreach (JsonObject army in ((JsonArray)p.Data["army"]).OfType<JsonObject>().Where(a => FamI(a["pos"]) > 0))
            {
                JsonObject a = (JsonObject)army.DeepClone();
                a["heros"] = new JsonArray(((JsonArray)p.Data["heros"]).Where(h => FamI(h["armyid"]) == FamI(army["sid"])).Select(h => h.DeepClone()).ToArray());
                troop.Add(a);
            }
            JsonObject reply = Ok();
            reply["troop"] = troop;
            return reply;
        }

        /// <summary>Moves the leader's team along the route to a site; it fights there when the fight phase comes (FbFights).</summary>
        [Route("game.factionHandler.teamMove")]
        [Route("game.wfactionHandler.teamMove")]
        private JsonObject FactionTeamMove(GameSession session, JsonObject body)
        {
            FbState s = Fb();
            FbTeam t = s.Teams.FirstOrDefault(x => x.Leader == session.Player.Uid);
            if (t == null || t.Members.Count == 0) return Fail(4209, "not a team leader");
            if (s.Phase == 2) return Fail(4210, "fighting");
            int from = Int(body, "siteIDFrom"), to = Int(body, "siteIDTo");
            if (from != t.SiteID || !s.SiteFaction.ContainsKey(to)) return Fail(500, "bad route");
            foreach (JsonNode cell in (JsonArray)body["route"] ?? new JsonArray())
            {
                JsonObject terrain = FbTerrain(FamI(cell));
                if (terrain == null || FamI(terrain["PassTime"]) == -1) return Fail(4211, "route blocked");
            }
            t.SiteIDFrom = t.SiteID;
            t.SiteID = to;
            t.Arrived = nextTroopIndex++;
            JsonObject reply = Ok();
            reply["msg"] = string.Empty;   // FactionBattleMapCell.FactionTeamMoveCallBack reads it
            return reply;
        }

        /// <summary>A cycle's fights, when its fight phase begins: at each site a team fights each enemy team that was there
        /// before it (greater power, with buff and inspire, wins; the loser's members die); a site with one side left is its.</summary>
        private void FbFights(FbState s)
        {
            foreach (int site in s.SiteFaction.Keys.ToList())
            {
                foreach (FbTeam t in s.Teams.Where(x => x.SiteID == site).OrderBy(x => x.Arrived).ToList())
                {
                    foreach (FbTeam enemy in s.Teams.Where(x => x.SiteID == site && x.Faction != t.Faction && x.Arrived < t.Arrived && x.Members.Count > 0).ToList())
                    {
                        if (t.Members.Count > 0) FbFight(s, t, enemy, site);
                    }
                }
                List<int> left = s.Teams.Where(x => x.SiteID == site && x.Members.Count > 0).Select(x => x.Faction).Distinct().ToList();
                if (left.Count == 1) s.SiteFaction[site] = left[0];
            }
        }

        private void FbFight(FbState s, FbTeam t, FbTeam enemy, int site)
        {
            bool win = FbTeamPower(t) >= FbTeamPower(enemy);
            FbTeam loser = win ? enemy : t, winner = win ? t : enemy;
            winner.Kills += loser.Members.Count;
            JsonObject ls = server.Players.FindPlayer(t.Leader).Player, ds = server.Players.FindPlayer(enemy.Leader).Player;
            var log = new JsonObject
            {
                ["logID"] = s.PkLogs.Count + 1, ["siteID"] = site, ["tid1"] = t.Tid, ["tid2"] = enemy.Tid, ["serverid1"] = 1, ["serverid2"] = 1,
                ["nick1"] = ls["nick"]?.DeepClone(), ["nick2"] = ds["nick"]?.DeepClone(), ["winner"] = win ? 1 : 2, ["atkSide"] = 1,
                ["fight"] = new JsonObject
                {
                    ["result"] = win ? 1 : 0,
                    ["rounds"] = new JsonArray(new JsonObject
                    {
                        ["asid"] = 1001, ["dsid"] = 1001, ["aemt"] = FbTeamPower(t), ["demt"] = FbTeamPower(enemy),
                        ["fights"] = new JsonArray(new JsonObject
                        {
                            ["type"] = 1, ["atk"] = 1, ["def"] = 1, ["aloss"] = win ? 0 : FbTeamPower(t), ["anew"] = win ? FbTeamPower(t) : 0,
                            ["dloss"] = win ? FbTeamPower(enemy) : 0, ["dnew"] = win ? 0 : FbTeamPower(enemy),
                        }),
                    }),
                },
            };
            s.PkLogs.Add(log);
            loser.Dead.AddRange(loser.Members);
            loser.Members.Clear();
        }

        /// <summary>The idle families' owners (the stand-in world's players) sign up for the second faction, each with a team
        /// at one of its sites.</summary>
        private void FbIdleJoin(FbState s)
        {
            List<int> sites = s.SiteFaction.Where(x => x.Value == 2).Select(x => x.Key).OrderBy(x => x).ToList();
            foreach (int uid in idleOwners)
            {
                if (sites.Count == 0) break;
                s.Faction[uid] = 2;
                s.Power[uid] = (int)Math.Min(int.MaxValue, WarPower(WarMySide(server.Players.FindPlayer(uid), new JsonObject()), 0));
                var t = new FbTeam { Tid = uid.ToString(), Faction = 2, Leader = uid, SiteID = sites[s.Teams.Count % sites.Count], TIndex = nextTroopIndex, Arrived = nextTroopIndex++ };
                t.Members.Add(uid);
                s.Teams.Add(t);
            }
        }

        #endregion

        #region pk logs, rank

        private JsonObject FbLogList(IEnumerable<JsonObject> logs, int page)
        {
            const int pageSize = 10;
            List<JsonObject> all = logs.ToList();
            var list = new JsonArray();
            foreach (JsonObject l in all.Skip(page * pageSize).Take(pageSize))
            {
                JsonObject o = (JsonObject)l.DeepClone();
                o.Remove("fight");
                list.Add(o);
            }
            JsonObject reply = Ok();
            reply["pageSize"] = pageSize;
            reply["logSize"] = all.Count;
            reply["logList"] = list;
            return reply;
        }

        [Route("game.factionHandler.sitePkLogList")]
        [Route("game.wfactionHandler.sitePkLogList")]
        private JsonObject FactionSitePkLogList(GameSession session, JsonObject body)
        {
            return FbLogList(Fb().PkLogs.Where(l => FamI(l["siteID"]) == Int(body, "siteID")), Int(body, "page"));
        }

        [Route("game.factionHandler.myTroopPkLogList")]
        [Route("game.wfactionHandler.myTroopPkLogList")]
        private JsonObject FactionMyTroopPkLogList(GameSession session, JsonObject body)
        {
            FbTeam t = FbMyTeam(session.Player.Uid);
            string tid = t == null ? "" : t.Tid;
            return FbLogList(Fb().PkLogs.Where(l => (string)l["tid1"] == tid || (string)l["tid2"] == tid), Int(body, "page"));
        }

        [Route("game.factionHandler.pkLogReview")]
        [Route("game.wfactionHandler.pkLogReview")]
        private JsonObject FactionPkLogReview(GameSession session, JsonObject body)
        {
            JsonObject log = Fb().PkLogs.FirstOrDefault(l => FamI(l["logID"]) == Int(body, "logID"));
            if (log == null) return Fail(500, "no such log");
            JsonObject reply = (JsonObject)log["fight"].DeepClone();
            reply["code"] = 200;
            return reply;
        }

        private List<FbTeam> FbRanked()
        {
            return Fb().Teams.OrderByDescending(t => t.Kills).ThenBy(t => t.TIndex).ToList();
        }

        private JsonObject FbRankRow(FbTeam t, int rank)
        {
            JsonObject pl = server.Players.FindPlayer(t.Leader).Player;
            return new JsonObject { ["tid"] = t.Tid, ["name"] = pl["nick"]?.DeepClone(), ["icon"] = pl["headIcon"]?.DeepClone(), ["nkill"] = t.Kills, ["rank"] = rank };
        }

        [Route("game.factionHandler.rankListGet")]
        [Route("game.wfactionHandler.rankListGet")]
        private JsonObject FactionRankListGet(GameSession session, JsonObject body)
        {
            List<FbTeam> ranked = FbRanked();
            FbTeam mine = FbMyTeam(session.Player.Uid);
            JsonObject self = mine == null
                ? new JsonObject { ["tid"] = "0", ["name"] = session.Player.Player["nick"]?.DeepClone(), ["icon"] = session.Player.Player["headIcon"]?.DeepClone(), ["nkill"] = 0, ["rank"] = 0 }
                : FbRankRow(mine, ranked.IndexOf(mine) + 1);
            self["rwRecv"] = Fb().RankRewarded.Contains(session.Player.Uid) ? 1 : 0;
            JsonObject reply = Ok();
            reply["list"] = new JsonArray(ranked.Select((t, i) => (JsonNode)FbRankRow(t, i + 1)).ToArray());
            reply["self"] = self;
            return reply;
        }

        [Route("game.factionHandler.rankRewardGet")]
        [Route("game.wfactionHandler.rankRewardGet")]
        private JsonObject FactionRankRewardGet(GameSession session, JsonObject body)
        {
            FbTeam mine = FbMyTeam(session.Player.Uid);
            if (Fb().Phase != 4) return Fail(4218, "the battle is not over");
            if (mine == null || mine.Kills == 0) return Fail(4212, "no rank");
            if (!Fb().RankRewarded.Add(session.Player.Uid)) return Fail(4213, "reward already received");
            int rank = FbRanked().IndexOf(mine) + 1;
            JsonObject reply = Ok();
            reply["reward"] = SocialGiveItems(session.Player, new List<int[]> { new[] { 1, 4007, Math.Max(10, 110 - rank * 10) } });
            return reply;
        }

        #endregion

        #region trick bags

        [Route("game.factionHandler.trickbagData")]
        [Route("game.wfactionHandler.trickbagData")]
        private JsonObject FactionTrickbagData(GameSession session, JsonObject body)
        {
            FbTeam t = FbMyTeam(session.Player.Uid);
            if (t == null) return Fail(4214, "no team");
            JsonObject reply = Ok();
            reply["bagdata"] = FbBag(t);
            reply["inspireTotal"] = t.Inspire;
            return reply;
        }

        [Route("game.factionHandler.trickbagAdd")]
        [Route("game.wfactionHandler.trickbagAdd")]
        private JsonObject FactionTrickbagAdd(GameSession session, JsonObject body)
        {
            FbTeam t = FbMyTeam(session.Player.Uid);
            int propId = Int(body, "propid"), num = Int(body, "propnum");
            if (t == null) return Fail(4214, "no team");
            JsonObject row = session.Player.Row("prop", "pid", propId);
            if (num <= 0 || FamI(row["num"]) < num) return Fail(4215, "prop not enough");
            row["num"] = FamI(row["num"]) - num;
            t.Bag[propId] = (t.Bag.ContainsKey(propId) ? t.Bag[propId] : 0) + num;
            JsonObject reply = Ok();
            reply["bagdata"] = FbBag(t);
            return reply;
        }

        private bool FbUseBag(FbTeam t, int propId)
        {
            int n;
            if (!t.Bag.TryGetValue(propId, out n) || n <= 0) return false;
            t.Bag[propId] = n - 1;
            return true;
        }

        [Route("game.factionHandler.trickbagRevive")]
        [Route("game.wfactionHandler.trickbagRevive")]
        private JsonObject FactionTrickbagRevive(GameSession session, JsonObject body)
        {
            FbTeam t = FbMyTeam(session.Player.Uid);
            int uid;
            if (t == null) return Fail(4214, "no team");
            if (!int.TryParse(body["reviveUid"]?.ToString(), out uid) || !t.Dead.Contains(uid)) return Fail(500, "not dead");
            if (!FbUseBag(t, Int(body, "propid"))) return Fail(4215, "prop not enough");
            t.Dead.Remove(uid);
            t.Members.Add(uid);
            t.Revive[uid] = (t.Revive.ContainsKey(uid) ? t.Revive[uid] : 0) + 1;
            JsonObject reply = Ok();
            reply["team"] = FbTeamInfo(t);
            reply["bagdata"] = FbBag(t);
            return reply;
        }

        [Route("game.factionHandler.trickbagInspire")]
        [Route("game.wfactionHandler.trickbagInspire")]
        [Route("game.factionHandler.trickbagSpeedup")]
        [Route("game.wfactionHandler.trickbagSpeedup")]
        [Route("game.factionHandler.trickbagTeleport")]
        [Route("game.wfactionHandler.trickbagTeleport")]
        private JsonObject FactionTrickbagUse(GameSession session, JsonObject body)
        {
            FbTeam t = FbMyTeam(session.Player.Uid);
            int propId = Int(body, "propid");
            if (t == null) return Fail(4214, "no team");
            if (!FbUseBag(t, propId)) return Fail(4215, "prop not enough");
            JsonObject reply = Ok();
            if (propId == 3002 || propId == 3003) t.Inspire += propId == 3002 ? 5 : 10;   // 文/武 inspire: power +%
            else if (propId == 3005) t.SiteID = t.SiteIDFrom != 0 ? t.SiteIDFrom : t.SiteID; // teleport back to where the team came from
            reply["bagdata"] = FbBag(t);
            reply["inspireTotal"] = t.Inspire;
            reply["hourArrive"] = DateTime.Now.Hour;
            return reply;
        }

        #endregion

        #region site buildings (wall 2001, tower 2002): members donate the next level's cost from BuildingLevelDatas_{bid}

        private Dictionary<int, int[]> FbBuildings(int siteId)
        {
            Dictionary<int, int[]> b;
            if (!Fb().Buildings.TryGetValue(siteId, out b))
                b = Fb().Buildings[siteId] = new Dictionary<int, int[]> { [2001] = new int[3], [2002] = new int[3] };
            return b;
        }

        private JsonObject FbBuildingLevel(int bid, int level)
        {
            return ServerTables.Row("BuildingLevelData/BuildingLevelDatas_" + bid + ".unity3d", "BuildingLevelDatas_" + bid, "Level", level);
        }

        /// <summary>Resources still needed for the next level: {rid: num}.</summary>
        private JsonObject FbLeftRes(int bid, int[] b)
        {
            var left = new JsonObject();
            JsonObject row = FbBuildingLevel(bid, b[0] + 1);
            for (int i = 1; row != null && i <= 2; i++)
            {
                if (FamI(row["ConsumeResource" + i]) > 0) left[FamI(row["ConsumeResource" + i]).ToString()] = FamI(row["ConsumeResourceCount" + i]) - b[i];
            }
            return left;
        }

        private JsonArray FbBuildingList(int siteId)
        {
            return new JsonArray(FbBuildings(siteId).Select(x => (JsonNode)new JsonObject { ["bid"] = x.Key, ["blv"] = x.Value[0], ["leftres"] = FbLeftRes(x.Key, x.Value) }).ToArray());
        }

        [Route("game.factionHandler.siteBuildingData")]
        [Route("game.wfactionHandler.siteBuildingData")]
        private JsonObject FactionSiteBuildingData(GameSession session, JsonObject body)
        {
            JsonObject reply = Ok();
            reply["buildings"] = FbBuildingList(Int(body, "siteID"));
            return reply;
        }

        [Route("game.factionHandler.siteDonateLeft")]
        [Route("game.wfactionHandler.siteDonateLeft")]
        private JsonObject FactionSiteDonateLeft(GameSession session, JsonObject body)
        {
            int[] b;
            if (!FbBuildings(Int(body, "siteID")).TryGetValue(Int(body, "bid"), out b)) return Fail(500, "no such building");
            JsonObject reply = Ok();
            reply["donateRes"] = FbLeftRes(Int(body, "bid"), b);
            return reply;
        }

        [Route("game.factionHandler.siteDonateRes")]
        [Route("game.wfactionHandler.siteDonateRes")]
        private JsonObject FactionSiteDonateRes(GameSession session, JsonObject body)
        {
            FbState s = Fb();
            PlayerState p = session.Player;
            int siteId = Int(body, "siteID"), bid = Int(body, "bid"), rid = Int(body, "rid"), num = Int(body, "num"), faction, holder;
            int[] b;
            if (!s.Faction.TryGetValue(p.Uid, out faction) || !s.SiteFaction.TryGetValue(siteId, out holder) || holder != faction) return Fail(4207, "not our site");
            if (!FbBuildings(siteId).TryGetValue(bid, out b)) return Fail(500, "no such building");
            JsonObject row = FbBuildingLevel(bid, b[0] + 1);
            int slot = row == null ? 0 : FamI(row["ConsumeResource1"]) == rid ? 1 : FamI(row["ConsumeResource2"]) == rid ? 2 : 0;
            if (slot == 0 || num <= 0) return Fail(500, "not needed");
            num = Math.Min(num, FamI(row["ConsumeResourceCount" + slot]) - b[slot]);
            if (!p.ChangeResource(rid, -num)) return Fail(4065, "resource not enough");
            b[slot] += num;
            if (FbLeftRes(bid, b).All(x => FamI(x.Value) <= 0))
            {
                b[0]++;
                b[1] = b[2] = 0;
            }
            JsonArray logs;
            if (!s.DonateLogs.TryGetValue(siteId, out logs)) logs = s.DonateLogs[siteId] = new JsonArray();
            logs.Add(new JsonObject { ["nick"] = p.Player["nick"]?.DeepClone(), [rid.ToString()] = num });
            JsonObject reply = Ok();
            reply["buildings"] = FbBuildingList(siteId);
            return reply;
        }

        [Route("game.factionHandler.siteDonateLog")]
        [Route("game.wfactionHandler.siteDonateLog")]
        private JsonObject FactionSiteDonateLog(GameSession session, JsonObject body)
        {
            JsonArray logs;
            JsonObject reply = Ok();
            reply["logs"] = Fb().DonateLogs.TryGetValue(Int(body, "siteID"), out logs) ? logs.DeepClone() : new JsonArray();
            return reply;
        }

        #endregion

        #region faction shop: goods for medals (FactionBattleMedal 4007), officer ranks from OfficeDatas

        private static readonly int[][] FactionGoods = { new[] { 1, 6, 3001, 1, 20 }, new[] { 2, 6, 3002, 1, 20 }, new[] { 3, 6, 3004, 1, 30 }, new[] { 4, 1, 1000, 1000, 10 } }; // id, type, itemid, num, price

        [Route("game.shopHandler.factionShopData")]
        private JsonObject FactionShopData(GameSession session, JsonObject body)
        {
            JsonObject reply = Ok();
            reply["medalNum"] = session.Player.Resource(4007);
            reply["shop"] = new JsonArray(FactionGoods.Select(g => (JsonNode)new JsonObject { ["id"] = g[0], ["type"] = g[1], ["itemid"] = g[2], ["num"] = g[3], ["price"] = g[4] }).ToArray());
            return reply;
        }

        [Route("game.shopHandler.factionShopBuy")]
        private JsonObject FactionShopBuy(GameSession session, JsonObject body)
        {
            PlayerState p = session.Player;
            int[] g = FactionGoods.FirstOrDefault(x => x[0] == Int(body, "itemid"));
            if (g == null) return Fail(500, "no such goods");
            if (!p.ChangeResource(4007, -g[4])) return Fail(4216, "medal not enough");
            JsonObject reply = Ok();
            reply["reward"] = SocialGiveItems(p, new List<int[]> { new[] { g[1], g[2], g[3] } });
            reply["medalNum"] = p.Resource(4007);
            return reply;
        }

        [Route("game.shopHandler.factionOfficerBuy")]
        private JsonObject FactionOfficerBuy(GameSession session, JsonObject body)
        {
            PlayerState p = session.Player;
            int officer = FamI(p.Player["officer"]);
            JsonObject next = ServerTables.Row("Faction/OfficeDatas.unity3d", "OfficeDatas", "ID", officer + 1);
            if (next == null) return Fail(4217, "highest officer");
            if (!p.ChangeResource(4007, -FamI(next["MedalNum"]))) return Fail(4216, "medal not enough");
            p.Player["officer"] = officer + 1;
            JsonObject reply = Ok();
            reply["medalNum"] = p.Resource(4007);
            reply["officer"] = officer + 1;
            return reply;
        }

        #endregion
    }
}
