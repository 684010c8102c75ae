// Stand-in for the game's game server: vassals (sub cities won by invasion), their taxes, robbers and the player
// details page, and the arena (tournament) against computer-made rivals. State lives in the player's data:
// "subs" (vassals), "arena" (today's rivals); the daily counters are the enterGame daily{} fields.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class GameRoutes
    {
        private const long WarTaxInterval = 3600 * 1000L, WarRobberEvery = 2 * 3600 * 1000L;
        private const int WarTaxRobberThreshold = 3, WarMaxVassalRobbers = 5;

        #region vassals (game.playerHandler.sub*, playerDetail, upperKillRobber)

        /// <summary>An invaded city becomes a vassal when the city level's SubcityLimit (+ VIP SubPlus) has room.</summary>
        private static void WarAddVassal(PlayerState p, JsonObject target)
        {
            JsonArray subs = SocialList(p.Data, "subs");
            int limit = WarI(WarCityLevel(WarI(p.Player["cityLevel"]))["SubcityLimit"]) + WarI(WarVip(p)["SubPlus"]);
            int uid = WarI(target["player"]["peerUid"]);
            if (subs.Count >= limit || WarFind(subs, "subID", uid) != null) return;
            int tbid = 1;
            while (WarFind(subs, "tbid", tbid) != null) tbid++;
            JsonObject sub = (JsonObject)target["sub"].DeepClone();
            sub["subID"] = uid;
            sub["tbid"] = tbid;
            sub["taxTime"] = Now();
            sub["robberTime"] = Now();
            sub["robberNum"] = 0;
            sub["taxNum"] = 0;
            subs.Add(sub);
            p.Player["subNum"] = subs.Count;
        }

        /// <summary>Robbers gather on a vassal, one every two hours, up to five.</summary>
        private static JsonArray WarVassals(PlayerState p)
        {
            JsonArray subs = SocialList(p.Data, "subs");
            long now = Now();
            foreach (JsonNode s in subs)
            {
                long since = (long)WarD(s["robberTime"]);
                int add = (int)((now - since) / WarRobberEvery);
                if (add <= 0) continue;
                s["robberNum"] = Math.Min(WarMaxVassalRobbers, WarI(s["robberNum"]) + add);
                s["robberTime"] = since + add * WarRobberEvery;
            }
            return subs;
        }

        private static JsonArray WarVassalUsers(PlayerState p)
        {
            var users = new JsonArray();
            foreach (JsonNode s in WarVassals(p))
            {
                JsonObject u = (JsonObject)s.DeepClone();
                u.Remove("robberTime");
                users.Add(u);
            }
            return users;
        }

        /// <summary>Tax gathered since taxTime: the VassalDatas rate of its resource a second (+ VIP; VassalsUI shows it ×60 a
        /// minute), capped by MaxResource (+ VIP).</summary>
        private static int WarTaxDue(PlayerState p, JsonNode sub)
        {
            JsonObject row = ServerTables.Row("VassalDatas.unity3d", "VassalDatas", "Level", WarI(sub["taxlv"]));
            if (row == null) return 0;
            JsonObject vip = WarVip(p);
            int rate = 0;
            for (int i = 1; i <= 3; i++)
            {
                if (WarI(row["Resource" + i]) == WarI(sub["taxResID"])) rate = WarI(row["Resource" + i + "Count"]);
            }
            rate += WarI(vip["SubTaxSpeedPlus"]);
            int max = WarI(row["MaxResource"]) + WarI(vip["SubTaxStorePlus"]);
            double seconds = (Now() - WarD(sub["taxTime"])) / 1000.0;
            return seconds <= 0 ? 0 : Math.Min(max, (int)(rate * seconds));
        }

        [Route("game.playerHandler.subUsers")]
        private JsonObject WarSubUsers(GameSession session, JsonObject body)
        {
            JsonObject reply = Ok();
            reply["users"] = WarVassalUsers(session.Player);
            return reply;
        }

        [Route("game.playerHandler.subTaxGet")]
        private JsonObject WarSubTaxGet(GameSession session, JsonObject body)
        {
            PlayerState p = session.Player;
            JsonArray subs = WarVassals(p);
            if (subs.Count == 0) return Fail(500, "no vassal to tax");
            if (Now() - WarD(p.Player["levyTime"]) < WarTaxInterval) return Fail(500, "tax not ready");
            foreach (JsonNode s in subs)
            {
                if (WarI(s["robberNum"]) > WarTaxRobberThreshold) return Fail(500, "robbers block the tax");
            }
            var totals = new Dictionary<int, int>();
            foreach (JsonNode s in subs)
            {
                int due = WarTaxDue(p, s), rid = WarI(s["taxResID"]);
                s["taxNum"] = due;
                s["taxTime"] = Now();
                totals[rid] = (totals.ContainsKey(rid) ? totals[rid] : 0) + due;
            }
            var ids = new JsonArray();
            var nums = new JsonArray();
            foreach (var kv in totals)
            {
                WarChange(p, kv.Key, kv.Value);
                ids.Add(kv.Key);
                nums.Add(kv.Value);
            }
            p.Player["levyTime"] = Now();
            JsonObject reply = Ok();
            reply["reward"] = new JsonObject { ["id"] = ids, ["num"] = nums };
            reply["users"] = WarVassalUsers(p);
            reply["levyTime"] = WarD(p.Player["levyTime"]);
            return reply;
        }

        [Route("game.playerHandler.subKick")]
        private JsonObject WarSubKick(GameSession session, JsonObject body)
        {
            PlayerState p = session.Player;
            JsonArray subs = SocialList(p.Data, "subs");
            JsonObject sub = WarFind(subs, "tbid", Int(body, "tbid"));
            if (sub == null || WarI(sub["subID"]) != Int(body, "subid")) return Fail(500, "no such vassal");
            subs.Remove(sub);
            p.Player["subNum"] = subs.Count;
            return Ok();
        }

        /// <summary>The upper city clears a vassal's robbers: gold for each robber.</summary>
        [Route("game.playerHandler.upperKillRobber")]
        private JsonObject WarUpperKillRobber(GameSession session, JsonObject body)
        {
            PlayerState p = session.Player;
            JsonObject sub = WarFind(WarVassals(p), "tbid", Int(body, "tbid"));
            if (sub == null) return Fail(500, "no such vassal");
            int killed = WarI(sub["robberNum"]);
            if (killed <= 0) return Fail(500, "no robber");
            sub["robberNum"] = 0;
            JsonObject reply = Ok();
            reply["robberNum"] = 0;
            reply["reward"] = SocialGiveItems(p, new List<int[]> { new[] { 1, 1000, 20 * killed * Math.Max(1, WarI(sub["subLevel"])) } });
            return reply;
        }

        /// <summary>A player's details: a real player of this server, or one of the player's computer-made vassals.</summary>
        [Route("game.playerHandler.playerDetail")]
        private JsonObject WarPlayerDetail(GameSession session, JsonObject body)
        {
            int uid = Int(body, "uid");
            JsonObject info, sub = null;
            int houseLevel = 1;
            PlayerState other = server.Players.FindPlayer(uid);
            if (other != null)
            {
                JsonObject pl = other.Player;
                info = new JsonObject
                {
                    ["nick"] = (string)pl["nick"], ["cityLevel"] = WarI(pl["cityLevel"]), ["headIcon"] = WarI(pl["headIcon"]),
                    ["cityNO"] = WarI(pl["cityNO"]), ["vip"] = WarI(pl["vip"]), ["subNum"] = WarI(pl["subNum"]),
                    ["teamid"] = WarI(pl["teamid"]), ["teamName"] = WarI(pl["teamid"]) > 0 ? WarTeamName(WarI(pl["teamid"])) : string.Empty,
                };
                houseLevel = Math.Max(1, WarI(other.Row("building", "bid", 1001)["Level"]));
            }
            else
            {
                sub = WarFind(SocialList(session.Player.Data, "subs"), "subID", uid);
                if (sub == null) return Fail(CodeNoPlayer, "no such player");
                info = new JsonObject
                {
                    ["nick"] = (string)sub["subNick"], ["cityLevel"] = WarI(sub["subLevel"]), ["headIcon"] = WarI(sub["headIcon"]),
                    ["cityNO"] = WarI(session.Player.Player["cityNO"]), ["vip"] = 0, ["subNum"] = 0, ["teamid"] = 0, ["teamName"] = string.Empty,
                };
            }
            JsonObject reply = Ok();
            reply["uid"] = uid;
            reply["player"] = info;
            reply["houseLevel"] = houseLevel;
            reply["rank"] = other != null ? SocialRanks(other) : new JsonArray(new JsonObject { ["rtype"] = 1, ["rnow"] = 0, ["rval"] = WarD(sub["power"]) });
            return reply;
        }

        #endregion

        #region arena (game.arenaHandler.info/reset/reward/fight)

        private const int WarArenaRivals = 3, WarArenaBoxMedal = 10;

        /// <summary>Today's rivals, made around the player's own strength; `reset` makes a new set.</summary>
        private static JsonArray WarArena(PlayerState p, bool reset)
        {
            JsonObject arena = WarObj(p.Data, "arena");
            if (!reset && WarI(arena["day"]) == WarDay() && arena["rivals"] != null) return (JsonArray)arena["rivals"];
            int level = Math.Max(1, WarI(p.Player["cityLevel"]));
            int gen = WarI(arena["gen"]) + 1;
            var rivals = new JsonArray();
            List<int> heroIds = WarHeroIds();
            for (int i = 1; i <= WarArenaRivals; i++)
            {
                JsonObject army = WarNpcArmy(level, 4 * i + level, gen + i);
                int lord = heroIds.Count > 0 ? heroIds[(gen + i) % heroIds.Count] : 0;
                rivals.Add(new JsonObject
                {
                    ["rivalid"] = i, ["peerUid"] = WarNpcUidBase + 100 * gen + i, ["nick"] = WarText("hero_name_" + lord, "NPC" + i),
                    ["headIcon"] = 20000 + lord, ["armys"] = army["armys"].DeepClone(), ["heros"] = army["heros"].DeepClone(), ["win"] = false,
                });
            }
            arena["gen"] = gen;
            arena["day"] = WarDay();
            arena["rivals"] = rivals;
            return rivals;
        }

        [Route("game.arenaHandler.info")]
        private JsonObject WarArenaInfo(GameSession session, JsonObject body)
        {
            JsonObject reply = Ok();
            reply["rivals"] = WarArena(session.Player, false).DeepClone();
            return reply;
        }

        [Route("game.arenaHandler.reset")]
        private JsonObject WarArenaReset(GameSession session, JsonObject body)
        {
            PlayerState p = session.Player;
            int max = 1 + WarI(WarVip(p)["ArenaReset"]);
            if (WarI(p.Daily["arenaReset"]) >= max) return Fail(500, "no reset count left");
            p.Daily["arenaReset"] = WarI(p.Daily["arenaReset"]) + 1;
            JsonObject reply = Ok();
            reply["arenaReset"] = WarI(p.Daily["arenaReset"]);
            reply["rivals"] = WarArena(p, true).DeepClone();
            return reply;
        }

        [Route("game.arenaHandler.fight")]
        private JsonObject WarArenaFight(GameSession session, JsonObject body)
        {
            PlayerState p = session.Player;
            JsonObject rival = WarFind(WarArena(p, false), "rivalid", Int(body, "rivalid"));
            if (rival == null || (bool)rival["win"]) return Fail(500, "no such rival");
            List<WarUnit> mine = WarMySide(p, body);
            if (mine.Count == 0) return Fail(500, "no army in battle");
            JsonObject reply = WarFight(mine, WarSide((JsonArray)rival["armys"], (JsonArray)rival["heros"]));
            reply["code"] = 200;
            p.Daily["arenaPk"] = WarI(p.Daily["arenaPk"]) + 1;
            if (WarI(reply["result"]) == 1)
            {
                rival["win"] = true;
                p.Daily["arenaWin"] = WarI(p.Daily["arenaWin"]) + 1;
            }
            reply["arenaPk"] = WarI(p.Daily["arenaPk"]);
            reply["arenaWin"] = WarI(p.Daily["arenaWin"]);
            return reply;
        }

        /// <summary>One box a win: box n holds n×10 medals.</summary>
        [Route("game.arenaHandler.reward")]
        private JsonObject WarArenaReward(GameSession session, JsonObject body)
        {
            PlayerState p = session.Player;
            int box = Int(body, "box");
            if (box != WarI(p.Daily["arenaBoxRecv"]) + 1 || box > WarI(p.Daily["arenaWin"])) return Fail(500, "no box to open");
            p.Daily["arenaBoxRecv"] = box;
            JsonObject reply = Ok();
            reply["arenaBoxRecv"] = box;
            reply["reward"] = SocialGiveItems(p, new List<int[]> { new[] { 1, 4005, WarArenaBoxMedal * box } });
            return reply;
        }

        #endregion
    }
}
