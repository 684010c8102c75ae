// Stand-in for the game's game server: battles (robbers, invasion, tutorial fight, arena) and the computer-made
// opponents they use. A battle is computed from both sides' soldiers (counts, SoldierDatas attack/defence/HP,
// training level, the heroes leading them) and sent as rounds in the shape BattleUI reads:
// {result (1 = attacker won), rounds:[{asid, dsid, aemt, demt, fights:[{type, atk, def, aloss, anew, dloss, dnew}]}]}.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class GameRoutes
    {
        private const int WarApRobber = 5, WarApInvade = 10, WarMaxRounds = 20, WarFightsPerRound = 3;
        private const int WarCodeApShort = 4010;

        #region helpers

        private static double WarD(JsonNode n)
        {
            if (n == null) return 0;
            string s = n.ToJsonString().Trim('"');
            double d;
            return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0;
        }

        private static int WarI(JsonNode n)
        {
            return (int)WarD(n);
        }

        private static JsonObject WarObj(JsonObject owner, string key)
        {
            JsonObject obj = owner[key] as JsonObject;
            if (obj == null) owner[key] = obj = new JsonObject();
            return obj;
        }

        /// <summary>The row of a list whose key field has this id, or null (PlayerState.Row makes missing rows).</summary>
        private static JsonObject WarFind(JsonArray rows, string key, int id)
        {
            if (rows == null) return null;
            foreach (JsonNode row in rows)
            {
                if (WarI(row[key]) == id) return (JsonObject)row;
            }
            return null;
        }

        private static int WarDay()
        {
            return (int)(Now() / 86400000L);
        }

        private static JsonObject WarSoldierRow(int sid)
        {
            return ServerTables.Row("SoldierDatas.unity3d", "SoldierDatas", "ID", sid);
        }

        private static JsonObject WarVip(PlayerState p)
        {
            return ServerTables.Row("VipDatas.unity3d", "VipDatas", "VIP", WarI(p.Player["vip"])) ?? new JsonObject();
        }

        private static JsonObject WarCityLevel(int level)
        {
            return ServerTables.Row("CityLevelDatas.unity3d", "CityLevelDatas", "Level", level) ?? new JsonObject();
        }

        /// <summary>The soldier ids unlocked up to a city level (CityLevelDatas.UnlockSoldier).</summary>
        private static List<int> WarUnlockedSoldiers(int cityLevel)
        {
            var ids = new List<int>();
            for (int lv = 1; lv <= cityLevel; lv++)
            {
                string unlock = (string)WarCityLevel(lv)["UnlockSoldier"] ?? "0";
                foreach (string s in unlock.Split(','))
                {
                    int id;
                    if (int.TryParse(s, out id) && id > 0 && WarSoldierRow(id) != null) ids.Add(id);
                }
            }
            if (ids.Count == 0) ids.Add(1001);
            return ids;
        }

        private static List<int> WarHeroIds()
        {
            var ids = new List<int>();
            foreach (JsonNode row in ServerTables.Rows("Hero/HeroDatas.unity3d", "HeroDatas")) ids.Add(WarI(row["ID"]));
            return ids;
        }

        private static string WarText(string id, string fallback)
        {
            foreach (JsonNode row in ServerTables.Rows("TextDatas.unity3d", "TextDatas"))
            {
                if ((string)row["ID"] == id) return (string)row["text"];
            }
            return fallback;
        }

        /// <summary>Money and goods: diamond (4001) is kept in player{}, the rest in resource[].</summary>
        private static int WarCount(PlayerState p, int rid)
        {
            return rid == 4001 ? WarI(p.Player["diamond"]) : p.Resource(rid);
        }

        private static bool WarChange(PlayerState p, int rid, int delta)
        {
            if (rid != 4001) return p.ChangeResource(rid, delta);
            int now = WarI(p.Player["diamond"]);
            if (now + delta < 0) return false;
            p.Player["diamond"] = now + delta;
            return true;
        }

        private static JsonObject WarPayFail(int rid)
        {
            if (rid == 4001) return Fail(4051, "diamond not enough");
            if (rid == 1000) return Fail(4065, "gold not enough");
            return Fail(500, "resource " + rid + " not enough");
        }

        /// <summary>Action points; false when short.</summary>
        private static bool WarSpendAp(PlayerState p, int ap)
        {
            double now = WarD(p.Player["apValue"]);
            if (now < ap) return false;
            p.Player["apValue"] = now - ap;
            return true;
        }

        #endregion

        #region battle

        private class WarUnit
        {
            public int Sid, Pos, Num, Atk, Def, Hp;
        }

        /// <summary>A side from army rows {sid, num, pos, trainLv?, elv?} and hero rows {heroid, armyid, herolv}.</summary>
        private static List<WarUnit> WarSide(IEnumerable<JsonNode> armys, JsonArray heros)
        {
            var units = new List<WarUnit>();
            foreach (JsonNode a in armys)
            {
                int num = WarI(a["num"]), pos = WarI(a["pos"]);
                JsonObject row = WarSoldierRow(WarI(a["sid"]));
                if (row == null || num <= 0 || pos <= 0) continue;
                int elv = WarI(a["elv"]);
                string suffix = elv > 0 ? "_" + Math.Min(elv, 2) : string.Empty;
                double train = 1 + 0.1 * Math.Max(0, WarI(a["trainLv"]) - 1);
                var u = new WarUnit
                {
                    Sid = WarI(a["sid"]), Pos = pos, Num = num,
                    Atk = (int)(WarI(row["Attack" + suffix]) * train), Def = (int)(WarI(row["Defense" + suffix]) * train), Hp = WarI(row["HP" + suffix]),
                };
                // 武将统率: 每位武将按 (统率+武力+等级)/400 加成其所带军队的攻防
                if (heros != null)
                {
                    foreach (JsonNode h in heros)
                    {
                        if (WarI(h["armyid"]) != u.Sid) continue;
                        JsonObject hd = ServerTables.Row("Hero/HeroDatas.unity3d", "HeroDatas", "ID", WarI(h["heroid"] ?? h["hid"]));
                        if (hd == null) continue;
                        double bonus = 1 + (WarI(hd["Leadership"]) + WarI(hd["Force"]) + WarI(h["herolv"])) / 400.0;
                        u.Atk = (int)(u.Atk * bonus);
                        u.Def = (int)(u.Def * bonus);
                    }
                }
                units.Add(u);
            }
            units.Sort((x, y) => x.Pos.CompareTo(y.Pos));
            return units;
        }

        /// <summary>Soldiers a side of `striker` kill of `target` in one exchange.</summary>
        private static int WarKills(WarUnit striker, WarUnit target)
        {
            double perSoldier = Math.Max(1, striker.Atk) / (double)(Math.Max(1, target.Def) + target.Hp / 10.0);
            return Math.Min(target.Num, Math.Max(1, (int)Math.Ceiling(striker.Num * perSoldier)));
        }

        /// <summary>Front army against front army, up to three exchanges a round, until one side is routed or 20 rounds pass.</summary>
        private static JsonObject WarFight(List<WarUnit> atk, List<WarUnit> def)
        {
            var rounds = new JsonArray();
            int ai = 0, di = 0;
            for (int r = 0; r < WarMaxRounds && ai < atk.Count && di < def.Count; r++)
            {
                WarUnit a = atk[ai], d = def[di];
                var fights = new JsonArray();
                for (int f = 0; f < WarFightsPerRound && a.Num > 0 && d.Num > 0; f++)
                {
                    int dloss = WarKills(a, d), aloss = WarKills(d, a);
                    a.Num -= aloss;
                    d.Num -= dloss;
                    fights.Add(new JsonObject
                    {
                        ["type"] = 0, ["atk"] = a.Sid, ["def"] = d.Sid,
                        ["aloss"] = aloss, ["anew"] = a.Num, ["dloss"] = dloss, ["dnew"] = d.Num,
                    });
                }
                rounds.Add(new JsonObject
                {
                    ["asid"] = a.Sid, ["dsid"] = d.Sid, ["aemt"] = a.Num <= 0 ? a.Sid : 0, ["demt"] = d.Num <= 0 ? d.Sid : 0,
                    ["fights"] = fights,
                });
                if (a.Num <= 0) ai++;
                if (d.Num <= 0) di++;
            }
            bool win = di >= def.Count && ai < atk.Count;
            if (ai < atk.Count && di < def.Count) win = WarPower(atk, ai) > WarPower(def, di);
            return new JsonObject { ["result"] = win ? 1 : 0, ["rounds"] = rounds };
        }

        private static long WarPower(List<WarUnit> units, int from)
        {
            long power = 0;
            for (int i = from; i < units.Count; i++) power += (long)units[i].Num * (units[i].Atk + units[i].Def);
            return power;
        }

        /// <summary>The player's chosen armies: pkArmys [{sid, pos}] with the counts the player really has.</summary>
        private static List<WarUnit> WarMySide(PlayerState p, JsonObject body)
        {
            var armys = new List<JsonNode>();
            JsonArray pk = body["pkArmys"] as JsonArray;
            if (pk == null || pk.Count == 0)
            {
                pk = new JsonArray();
                foreach (JsonNode a in (JsonArray)p.Data["army"])
                {
                    if (WarI(a["pos"]) > 0) pk.Add(new JsonObject { ["sid"] = WarI(a["sid"]), ["pos"] = WarI(a["pos"]) });
                }
            }
            foreach (JsonNode s in pk)
            {
                JsonObject own = WarFind((JsonArray)p.Data["army"], "sid", WarI(s["sid"]));
                if (own == null) continue;
                armys.Add(new JsonObject
                {
                    ["sid"] = WarI(s["sid"]), ["pos"] = WarI(s["pos"]), ["num"] = WarI(own["num"]),
                    ["trainLv"] = WarI(own["trainLv"]), ["elv"] = WarI(own["elv"]),
                });
            }
            return WarSide(armys, p.Data["heros"] as JsonArray);
        }

        /// <summary>The player's armies keep what the battle left of them (WarFight counts the units down); the reply's
        /// armys [{sid, num}] carry the new counts to the client.</summary>
        private static void WarTakeLosses(PlayerState p, List<WarUnit> mine, JsonObject reply)
        {
            var armys = new JsonArray();
            foreach (WarUnit u in mine)
            {
                WarFind((JsonArray)p.Data["army"], "sid", u.Sid)["num"] = Math.Max(0, u.Num);
                armys.Add(new JsonObject { ["sid"] = u.Sid, ["num"] = Math.Max(0, u.Num) });
            }
            reply["armys"] = armys;
        }

        /// <summary>A computer-made army for a city level: the unlocked soldiers, `scale` soldiers each, led by heroes from HeroDatas.</summary>
        private static JsonObject WarNpcArmy(int cityLevel, int scale, int heroIndex)
        {
            var armys = new JsonArray();
            var heros = new JsonArray();
            List<int> sids = WarUnlockedSoldiers(cityLevel);
            List<int> heroIds = WarHeroIds();
            for (int i = 0; i < sids.Count && i < 4; i++)
            {
                armys.Add(new JsonObject { ["sid"] = sids[i], ["num"] = scale + 2 * i, ["pos"] = i + 1, ["trainLv"] = cityLevel });
                if (heroIds.Count > 0)
                {
                    heros.Add(new JsonObject { ["heroid"] = heroIds[(heroIndex + i) % heroIds.Count], ["herolv"] = cityLevel, ["armyid"] = sids[i] });
                }
            }
            return new JsonObject { ["armys"] = armys, ["heros"] = heros };
        }

        #endregion

        #region robbers (game.battleHandler.robber*)

        /// <summary>Today's robbers: three a day, made from the city level, stored in the player's state.</summary>
        private static JsonArray WarRobbers(PlayerState p)
        {
            JsonObject state = WarObj(p.Data, "robbers");
            int level = WarI(p.Player["cityLevel"]);
            if (WarI(state["day"]) != WarDay() || WarI(state["level"]) != level)
            {
                var list = new JsonArray();
                for (int id = 1; id <= 3; id++)
                {
                    JsonObject army = WarNpcArmy(level, 4 + 4 * id, id);
                    list.Add(new JsonObject
                    {
                        ["robberID"] = id, ["isBoss"] = 0, ["isWin"] = 0, ["Quality"] = id,
                        ["reward"] = new JsonArray { new JsonObject { ["id"] = 4004, ["num"] = 1 }, new JsonObject { ["id"] = 4002, ["num"] = id } },
                        ["heros"] = army["heros"].DeepClone(), ["armys"] = army["armys"].DeepClone(),
                        ["ress"] = new JsonArray
                        {
                            new JsonObject { ["rid"] = 1000, ["num"] = 50 * id * level },
                            new JsonObject { ["rid"] = 1002, ["num"] = 30 * id * level },
                        },
                    });
                }
                state["day"] = WarDay();
                state["level"] = level;
                state["info"] = list;
            }
            return (JsonArray)state["info"];
        }

        private static JsonObject WarRobber(PlayerState p, int id)
        {
            foreach (JsonNode r in WarRobbers(p))
            {
                if (WarI(r["robberID"]) == id && WarI(r["isWin"]) == 0) return (JsonObject)r;
            }
            return null;
        }

        /// <summary>A beaten robber's goods: its ress and its reward, as reward items.</summary>
        private static List<int[]> WarRobberSpoils(JsonObject robber)
        {
            var items = new List<int[]>();
            foreach (JsonNode r in (JsonArray)robber["ress"]) items.Add(new[] { 1, WarI(r["rid"]), WarI(r["num"]) });
            foreach (JsonNode r in (JsonArray)robber["reward"]) items.Add(new[] { 1, WarI(r["id"]), WarI(r["num"]) });
            return items;
        }

        [Route("game.battleHandler.robberInfo")]
        private JsonObject WarRobberInfo(GameSession session, JsonObject body)
        {
            JsonObject reply = Ok();
            reply["info"] = WarRobbers(session.Player).DeepClone();
            return reply;
        }

        [Route("game.battleHandler.robberFight")]
        private JsonObject WarRobberFight(GameSession session, JsonObject body)
        {
            PlayerState p = session.Player;
            JsonObject robber = WarRobber(p, Int(body, "robberID"));
            if (robber == null) return Fail(500, "no such robber");
            List<WarUnit> mine = WarMySide(p, body);
            if (mine.Count == 0) return Fail(500, "no army in battle");
            if (!WarSpendAp(p, WarApRobber)) return Fail(WarCodeApShort, "ap not enough");
            JsonObject reply = WarFight(mine, WarSide((JsonArray)robber["armys"], (JsonArray)robber["heros"]));
            WarTakeLosses(p, mine, reply);
            reply["code"] = 200;
            reply["ap"] = WarD(p.Player["apValue"]);
            if (WarI(reply["result"]) == 1)
            {
                robber["isWin"] = 1;
                p.Player["nRobberWin"] = WarI(p.Player["nRobberWin"]) + 1;
                reply["reward"] = SocialGiveItems(p, WarRobberSpoils(robber));
            }
            return reply;
        }

        [Route("game.battleHandler.robberSweep")]
        private JsonObject WarRobberSweep(GameSession session, JsonObject body)
        {
            PlayerState p = session.Player;
            JsonObject robber = WarRobber(p, Int(body, "robberID"));
            if (robber == null || WarI(robber["isBoss"]) == 1) return Fail(500, "can not sweep this robber");
            if (p.Resource(4004) < 1) return Fail(500, "no sweep card");
            if (!WarSpendAp(p, WarApRobber)) return Fail(WarCodeApShort, "ap not enough");
            p.ChangeResource(4004, -1);
            foreach (int[] it in WarRobberSpoils(robber)) WarChange(p, it[1], it[2]);
            robber["isWin"] = 1;
            p.Player["nRobberWin"] = WarI(p.Player["nRobberWin"]) + 1;
            JsonObject reply = Ok();
            reply["ress"] = robber["ress"].DeepClone();
            reply["reward"] = robber["reward"].DeepClone();
            reply["newAPValue"] = WarD(p.Player["apValue"]);
            reply["nRobberWin"] = WarI(p.Player["nRobberWin"]);
            reply["leftSweepNum"] = p.Resource(4004);
            return reply;
        }

        #endregion

        #region invade (game.battleHandler.invadeFind/invadeFight/tutorialFight)

        private const int WarNpcUidBase = 1000;

        /// <summary>A computer-made city to invade: a hero-named lord at about the player's level.</summary>
        private static JsonObject WarMakeTarget(PlayerState p)
        {
            int level = Math.Max(1, WarI(p.Player["cityLevel"]));
            int n = WarI(p.Player["nInvadeFind"]) + 1;
            p.Player["nInvadeFind"] = n;
            List<int> heroIds = WarHeroIds();
            int lord = heroIds.Count > 0 ? heroIds[n % heroIds.Count] : 0;
            JsonObject army = WarNpcArmy(level, 6 + 2 * level, n);
            string nick = WarText("hero_name_" + lord, "NPC" + n);
            var resIds = new[] { 1000, 1002, 1004 };
            var ress = new JsonArray();
            foreach (int rid in resIds) ress.Add(new JsonObject { ["rid"] = rid, ["num"] = 40 * level + 10 * n % 50 });
            return new JsonObject
            {
                ["player"] = new JsonObject { ["nick"] = nick, ["peerUid"] = WarNpcUidBase + n, ["headIcon"] = 0 },
                ["sub"] = new JsonObject
                {
                    ["subNick"] = nick, ["subLevel"] = level, ["taxlv"] = level, ["taxTime"] = Now(), ["taxResID"] = resIds[n % resIds.Length],
                    ["headIcon"] = 20000 + lord, ["power"] = SocialPower(new PlayerState { Data = new JsonObject   // his ranking's power, as a player's
                    {
                        ["player"] = new JsonObject { ["cityLevel"] = level }, ["army"] = army["armys"].DeepClone(), ["heros"] = army["heros"].DeepClone(),
                    } }),
                },
                ["heros"] = army["heros"].DeepClone(), ["armys"] = army["armys"].DeepClone(), ["ress"] = ress,
                ["buildings"] = new JsonArray
                {
                    new JsonObject { ["bid"] = 1007, ["Level"] = 1 }, new JsonObject { ["bid"] = 1008, ["Level"] = 1 },
                },
            };
        }

        [Route("game.battleHandler.invadeFind")]
        private JsonObject WarInvadeFind(GameSession session, JsonObject body)
        {
            JsonObject target = WarMakeTarget(session.Player);
            session.Player.Data["invadeTarget"] = target;
            JsonObject reply = (JsonObject)target.DeepClone();
            reply["code"] = 200;
            return reply;
        }

        [Route("game.battleHandler.invadeFight")]
        private JsonObject WarInvadeFight(GameSession session, JsonObject body)
        {
            PlayerState p = session.Player;
            JsonObject target = p.Data["invadeTarget"] as JsonObject;
            if (target == null) return Fail(500, "no invade target");
            List<WarUnit> mine = WarMySide(p, body);
            if (mine.Count == 0) return Fail(500, "no army in battle");
            if (!WarSpendAp(p, WarApInvade)) return Fail(WarCodeApShort, "ap not enough");
            JsonObject reply = WarFight(mine, WarSide((JsonArray)target["armys"], (JsonArray)target["heros"]));
            SocialBattleMail(p, target, reply, mine);
            WarTakeLosses(p, mine, reply);
            reply["code"] = 200;
            reply["ap"] = WarD(p.Player["apValue"]);
            p.Data.Remove("invadeTarget");
            if (WarI(reply["result"]) == 1)
            {
                p.Player["nInvadeWin"] = WarI(p.Player["nInvadeWin"]) + 1;
                var items = new List<int[]>();
                foreach (JsonNode r in (JsonArray)target["ress"]) items.Add(new[] { 1, WarI(r["rid"]), WarI(r["num"]) });
                reply["reward"] = SocialGiveItems(p, items);
                WarAddVassal(p, target);
            }
            return reply;
        }

        /// <summary>
        /// The tutorial's fight, between the sides the tutorial shows (TutorialUI, Index_EnterBattle..Index_SunJianCome): the
        /// player's militia beside Cao Cao's, Liu Bei's and Sun Jian's armies against Zhang Jiao's three under Guan Yu's banner
        /// (HeroId 4000); the result comes straight from the battle.
        /// </summary>
        [Route("game.battleHandler.tutorialFight")]
        private JsonObject WarTutorialFight(GameSession session, JsonObject body)
        {
            var mine = new JsonArray();
            var allies = new JsonArray();
            int[][] armies = { new[] { 4001, 1500, 1, 2001, 2002, 2003 }, new[] { 1002, 1500, 2, 4001, 4000, 4002 }, new[] { 2002, 1500, 3, 3001, 3002, 3003 } };
            foreach (int[] a in armies)
            {
                mine.Add(new JsonObject { ["sid"] = a[0], ["num"] = a[1], ["pos"] = a[2] });
                for (int h = 3; h < a.Length; h++) allies.Add(new JsonObject { ["heroid"] = a[h], ["herolv"] = 60, ["armyid"] = a[0] });
            }
            mine.Add(new JsonObject { ["sid"] = 1001, ["num"] = 1, ["pos"] = 4 });
            var enemy = new JsonArray();
            int[] enemySids = { 3002, 3003, 2005 };
            for (int i = 0; i < enemySids.Length; i++) enemy.Add(new JsonObject { ["sid"] = enemySids[i], ["num"] = 1000, ["pos"] = i + 1, ["trainLv"] = 0 });
            var enemyHeros = new JsonArray { new JsonObject { ["heroid"] = 4000, ["herolv"] = 60, ["armyid"] = 3003 } };
            JsonObject reply = WarFight(WarSide(mine, allies), WarSide(enemy, enemyHeros));
            reply["code"] = 200;
            return reply;
        }

        #endregion
    }
}
