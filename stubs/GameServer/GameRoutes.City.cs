// Stand-in for the game's game server: the city's routes: production over time, collecting,
// strolling, building upgrades and their speed-up, the city level, workers and the workshop; the broadcasts of the
// city's and the buildings' new levels.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class GameRoutes
    {
        private const int StrollAP = 1;             // action points a stroll costs
        private const int StrollDailyTimes = 10;    // strolls a day, 5 more each bought batch
        private const int StrollBuyTimes = 5;
        private const int StrollBuyPrice = 20;      // diamonds a batch
        private static readonly int[] CollectableRes = { 1004, 1002, 1005 };   // CityContent: forest, farm, mine

        #region game.buildingHandler

        /// <summary>The resources produced since the last sync, and the hungry workers (GameSystem.HandleResourceSyncFinish).</summary>
        [Route("game.buildingHandler.resourceSync")]
        private JsonObject ResourceSync(GameSession session, JsonObject body)
        {
            PlayerState p = session.Player;
            CityRules.Produce(p, Now());
            JsonObject reply = Ok();
            reply["lastSync"] = p.Player["lastSync"].DeepClone();
            var rids = new List<int>();
            foreach (JsonNode r in (JsonArray)p.Data["resource"]) rids.Add(CityRules.Int(r["rid"]));
            reply["res"] = CityRules.ResList(p, rids);
            var workers = new JsonArray();
            foreach (JsonNode w in (JsonArray)p.Data["worker"])
            {
                workers.Add(new JsonObject { ["wid"] = CityRules.Int(w["wid"]), ["hungry"] = CityRules.Int(w["hungry"]) });
            }
            reply["worker"] = workers;
            return reply;
        }

        /// <summary>Starts building/upgrading bid: the row of its level holds the cost, the needed building and the CD (minutes) to the next level.</summary>
        [Route("game.buildingHandler.upgrade")]
        private JsonObject BuildingUpgrade(GameSession session, JsonObject body)
        {
            PlayerState p = session.Player;
            int bid = Int(body, "bid");
            JsonObject b = CityRules.Building(p, bid);
            int level = CityRules.Int(b["Level"]);
            JsonObject row = CityRules.BuildingLevelRow(bid, level);
            if (row == null || CityRules.BuildingLevelRow(bid, level + 1) == null) return Fail(500, "building is at its top level");
            foreach (JsonNode other in (JsonArray)p.Data["building"])
            {
                if ((long)CityRules.Num(other["tBegin"]) > 0) return Fail(500, "another building is under construction");
            }
            if (level == 0 && !CityBuildingUnlocked(p, bid)) return Fail(500, "building not unlocked");
            int need = CityRules.Int(row["NeedBuilding"]);
            if (need != 0 && CityRules.Level(p, need) < CityRules.Int(row["NeedBuildingLevel"])) return Fail(500, "required building level not reached");
            List<KeyValuePair<int, int>> costs = CityRules.Costs(row);
            foreach (var c in costs)
            {
                if (p.Resource(c.Key) < c.Value) return c.Key == 1000 ? Fail(4065, "gold not enough") : Fail(500, "resource not enough");
            }
            CityRules.Produce(p, Now());
            var rids = new List<int>();
            foreach (var c in costs)
            {
                p.ChangeResource(c.Key, -c.Value);
                rids.Add(c.Key);
            }
            long now = Now();
            b["tBegin"] = now;
            b["CD"] = CityRules.Int(row["CD"]);
            JsonObject reply = Ok();
            reply["res"] = CityRules.ResList(p, rids);
            reply["tBegin"] = now;
            return reply;
        }

        /// <summary>Finishes the construction when its time is up, or at once for diamonds (isInstant: a diamond a minute left).</summary>
        [Route("game.buildingHandler.finishCD")]
        private JsonObject BuildingFinishCD(GameSession session, JsonObject body)
        {
            PlayerState p = session.Player;
            JsonObject b = CityRules.Building(p, Int(body, "bid"));
            long begin = (long)CityRules.Num(b["tBegin"]), now = Now();
            JsonObject reply = Ok();
            if (begin > 0)
            {
                long end = begin + CityRules.Int(CityRules.BuildingLevelRow(CityRules.Int(b["bid"]), CityRules.Int(b["Level"]))?["CD"]) * 60000L;
                int left = (int)Math.Max(0, (end - now + 999) / 1000);
                if (Int(body, "isInstant") == 1)
                {
                    int cost = (left + 59) / 60;
                    if (CityRules.Diamond(p) < cost) return Fail(4051, "diamond not enough");
                    CityRules.SetDiamond(p, CityRules.Diamond(p) - cost);
                }
                else if (left > 0)
                {
                    reply["leftTime"] = left;
                    return reply;
                }
                CityRules.Produce(p, now);
                b["Level"] = CityRules.Int(b["Level"]) + 1;
                b["tBegin"] = 0L;
                b["CD"] = 0;
                Broadcast(3, p, CityRules.Int(b["bid"]).ToString(), CityRules.Int(b["Level"]));
            }
            reply["leftTime"] = 0;
            reply["diamond"] = CityRules.Diamond(p);
            reply["Level"] = CityRules.Int(b["Level"]);
            reply["exSpeed"] = CityRules.Int(b["exSpeed"]);
            return reply;
        }

        /// <summary>Sets the workers of each kind (absolute numbers) from the idle civilians, within the buildings' worker limits.</summary>
        [Route("game.buildingHandler.dispatchPeople")]
        private JsonObject DispatchPeople(GameSession session, JsonObject body)
        {
            PlayerState p = session.Player;
            JsonArray people = body["people"] as JsonArray;
            if (people == null || people.Count == 0) return Fail(500, "no people");
            int delta = 0;
            foreach (JsonNode o in people)
            {
                int wid = CityRules.Int(o["wid"]), num = CityRules.Int(o["num"]), bid = CityRules.BuildingOfWorker(wid);
                JsonObject row = bid == 0 || wid == 1001 ? null : CityRules.BuildingLevelRow(bid, CityRules.Level(p, bid));
                if (row == null || num < 0 || num > CityRules.Int(row["WorkerLimit"])) return Fail(500, "worker limit");
                delta += num - CityRules.Int(p.Row("worker", "wid", wid)["num"]);
            }
            if (p.Resource(Civilian) < delta) return Fail(500, "civilian not enough");
            CityRules.Produce(p, Now());
            p.ChangeResource(Civilian, -delta);
            var changed = new JsonArray();
            foreach (JsonNode o in people)
            {
                JsonObject w = p.Row("worker", "wid", CityRules.Int(o["wid"]));
                w["num"] = CityRules.Int(o["num"]);
                w["hungry"] = Math.Min(CityRules.Int(w["hungry"]), CityRules.Int(o["num"]));
                changed.Add(new JsonObject { ["wid"] = CityRules.Int(o["wid"]), ["num"] = CityRules.Int(o["num"]) });
            }
            JsonObject reply = Ok();
            reply["lastSync"] = p.Player["lastSync"].DeepClone();
            reply["people"] = changed;
            reply["civilian"] = p.Resource(Civilian);
            return reply;
        }

        /// <summary>The rollMsg push to every player in the game (MainUI.AddNewBroadcast): the event's type as MainUI.BroadcastText
        /// names it (2: the city's new level, 3: a building and its new level), the player's nick and the event's values.</summary>
        private void Broadcast(int type, PlayerState who, string value1, int value2)
        {
            PushAll(new JsonObject { ["event"] = "rollMsg", ["type"] = type, ["nick"] = (string)who.Player["nick"], ["value1"] = value1, ["value2"] = value2.ToString() });
        }

        private static bool CityBuildingUnlocked(PlayerState p, int bid)
        {
            int cityLevel = CityRules.Int(p.Player["cityLevel"]);
            foreach (JsonNode row in ServerTables.Rows("CityLevelDatas.unity3d", "CityLevelDatas"))
            {
                if (CityRules.Int(row["Level"]) > cityLevel) continue;
                if (Array.IndexOf(((string)row["UnlockBuilding"] ?? "").Split(','), bid.ToString()) >= 0) return true;
            }
            return false;
        }

        #endregion

        #region game.cityHandler

        /// <summary>Adds what the player collected by hand (or with the crazy collect) to wood, wheat and stone, up to the storehouse.</summary>
        [Route("game.cityHandler.resourceCollect")]
        private JsonObject ResourceCollect(GameSession session, JsonObject body)
        {
            PlayerState p = session.Player;
            JsonArray rids = body["rids"] as JsonArray, nums = body["nums"] as JsonArray;
            if (rids == null || nums == null || rids.Count != nums.Count) return Fail(500, "bad collect");
            CityRules.Produce(p, Now());
            int limit = CityRules.StoreLimit(p);
            var newNums = new JsonArray();
            for (int i = 0; i < rids.Count; i++)
            {
                int rid = CityRules.Int(rids[i]), num = CityRules.Int(nums[i]);
                if (Array.IndexOf(CollectableRes, rid) < 0 || num < 0) return Fail(500, "bad collect");
                int now = p.Resource(rid);
                p.Row("resource", "rid", rid)["num"] = Math.Max(now, (int)Math.Min((long)now + num, limit));
                newNums.Add(p.Resource(rid));
            }
            JsonObject reply = Ok();
            reply["newNums"] = newNums;
            return reply;
        }

        /// <summary>A stroll: costs action points, counts against today's strolls, and meets a random event of EventDatas
        /// (Event 1: resources by ResourceDatas.PickupWeight/PickupNum, 2: the travelling shop, which also opens the secret
        /// shop, 3: a robber).</summary>
        [Route("game.cityHandler.stroll")]
        private JsonObject Stroll(GameSession session, JsonObject body)
        {
            PlayerState p = session.Player;
            JsonObject player = p.Player, daily = p.Daily;
            if (CityRules.Int(daily["strollNum"]) >= StrollDailyTimes + StrollBuyTimes * CityRules.Int(daily["strollBuy"])) return Fail(500, "no strolls left today");
            RefreshAP(session, body);
            double ap = CityRules.Num(player["apValue"]);
            if (ap < StrollAP) return Fail(WarCodeApShort, "AP not enough");
            int cityLevel = CityRules.Int(player["cityLevel"]);
            JsonObject ev = CityRules.PickWeighted(ServerTables.Rows("EventDatas.unity3d", "EventDatas"), "Weight", r => CityRules.Int(r["CityLevel"]) <= cityLevel);
            if (ev == null) return Fail(500, "no event");
            player["apValue"] = ap - StrollAP;
            daily["strollNum"] = CityRules.Int(daily["strollNum"]) + 1;
            player["strollTimes"] = CityRules.Int(player["strollTimes"]) + 1;
            JsonObject reply = Ok();
            reply["ap"] = ap - StrollAP;
            reply["strollTimes"] = CityRules.Int(player["strollTimes"]);
            reply["eventID"] = CityRules.Int(ev["ID"]);
            switch (CityRules.Int(ev["Event"]))
            {
                case 1:
                    JsonObject res = CityRules.PickWeighted(ServerTables.Rows("ResourceDatas.unity3d", "ResourceDatas"), "PickupWeight", r => CityRules.Int(r["CityLevel"]) <= cityLevel);
                    int num = res == null ? 0 : CityRules.Roll((string)res["PickupNum"]);
                    if (num <= 0) break;
                    p.ChangeResource(CityRules.Int(res["ID"]), num);
                    reply["reward"] = CityRules.Reward(1, CityRules.Int(res["ID"]), num);
                    break;
                case 2:
                    // the travelling merchant brings new market shelves, and the secret shop opens (mysticShopTime)
                    JsonObject shop = WarMarket(p, "shop", 1000);
                    WarRenew(p, shop, 1000);
                    reply["shop"] = shop["shelves"].DeepClone();
                    long opened = (long)WarD(shop["shopTime"]);
                    reply["shopTime"] = opened;
                    player["mysticShopTime"] = opened;
                    reply["mysticShopTime"] = opened;
                    break;
                case 3:
                    reply["robber"] = 1;
                    break;
            }
            return reply;
        }

        /// <summary>Buys more strolls for today with diamonds.</summary>
        [Route("game.cityHandler.buyStrollCount")]
        private JsonObject BuyStrollCount(GameSession session, JsonObject body)
        {
            PlayerState p = session.Player;
            if (CityRules.Diamond(p) < StrollBuyPrice) return Fail(4051, "diamond not enough");
            CityRules.SetDiamond(p, CityRules.Diamond(p) - StrollBuyPrice);
            p.Daily["strollBuy"] = CityRules.Int(p.Daily["strollBuy"]) + 1;
            JsonObject reply = Ok();
            reply["diamond"] = CityRules.Diamond(p);
            reply["strollTimes"] = CityRules.Int(p.Player["strollTimes"]);
            return reply;
        }

        #endregion

        #region game.playerHandler.cityLevelUp

        /// <summary>Raises the city a level when the buildings its current level row names are high enough (City.CheckUpgrade).</summary>
        [Route("game.playerHandler.cityLevelUp")]
        private JsonObject CityLevelUp(GameSession session, JsonObject body)
        {
            PlayerState p = session.Player;
            int level = CityRules.Int(p.Player["cityLevel"]);
            JsonObject row = CityRules.CityLevelRow(level), next = CityRules.CityLevelRow(level + 1);
            if (row == null || next == null) return Fail(500, "city is at its top level");
            for (int i = 1; i <= 3; i++)
            {
                int need = CityRules.Int(row["NeedBuilding" + i]);
                if (need != 0 && CityRules.Level(p, need) < CityRules.Int(row["NeedBuildingLevel" + i])) return Fail(500, "city_levelup_condition_not_fit");
            }
            p.Player["cityLevel"] = level + 1;
            p.Player["class"] = CityRules.Int(next["Class"]);
            JsonObject upper = p.Data["upper"] as JsonObject;
            JsonObject reply = Ok();
            reply["class"] = CityRules.Int(next["Class"]);
            reply["cityLevel"] = level + 1;
            reply["upper"] = upper != null ? upper.DeepClone() : new JsonObject { ["upperID"] = 0, ["upperNick"] = "", ["upperClass"] = 0 };
            reply["newSoldier"] = (string)next["UnlockSoldier"] ?? "0";
            Broadcast(2, p, (level + 1).ToString(), 0);
            // the soldiers the new level unlocks get their (empty) armies, which recruiting and training need
            foreach (string s in ((string)reply["newSoldier"]).Split(','))
            {
                if (int.TryParse(s, out int sid) && sid > 0 && HeroesKit.Army(p, sid) == null)
                    ((JsonArray)p.Data["army"]).Add(new JsonObject { ["sid"] = sid, ["num"] = 0, ["pos"] = 0, ["trainLv"] = 0, ["tTrainEnd"] = 0L });
            }
            return reply;
        }

        #endregion

        #region game.workshopHandler

        /// <summary>Makes equipment (ResourceDatas type 2, or 6 made of something) unlocked at the city level, from its raw goods.</summary>
        [Route("game.workshopHandler.makeEquipment")]
        private JsonObject MakeEquipment(GameSession session, JsonObject body)
        {
            PlayerState p = session.Player;
            JsonArray equips = body["equipments"] as JsonArray;
            if (equips == null || equips.Count == 0) return Fail(500, "nothing to make");
            var need = new Dictionary<int, int>();
            foreach (JsonNode e in equips)
            {
                JsonObject res = CityRules.ResourceRow(CityRules.Int(e["eid"]));
                int num = CityRules.Int(e["num"]), type = CityRules.Int(res?["ResourceType"]);
                if (res == null || num <= 0 || (type != 2 && type != 6) || !CityEquipUnlocked(p, CityRules.Int(e["eid"]))) return Fail(500, "cannot make that");
                foreach (var c in CityRules.Costs(res))
                {
                    int had;
                    need.TryGetValue(c.Key, out had);
                    need[c.Key] = had + c.Value * num;
                }
            }
            CityRules.Produce(p, Now());
            foreach (var n in need)
            {
                if (p.Resource(n.Key) < n.Value) return Fail(500, "resource not enough");
            }
            var newResources = new JsonObject();
            foreach (var n in need)
            {
                p.ChangeResource(n.Key, -n.Value);
                newResources[n.Key.ToString()] = p.Resource(n.Key);
            }
            var made = new JsonArray();
            foreach (JsonNode e in equips)
            {
                p.ChangeResource(CityRules.Int(e["eid"]), CityRules.Int(e["num"]));
                made.Add(new JsonObject { ["eid"] = CityRules.Int(e["eid"]), ["num"] = p.Resource(CityRules.Int(e["eid"])) });
            }
            JsonObject reply = Ok();
            reply["equipments"] = made;
            reply["newResources"] = newResources;
            return reply;
        }

        /// <summary>Equipment is unlocked by the city level naming it (CityLevelDatas.UnlockResource); others by their own CityLevel.</summary>
        private static bool CityEquipUnlocked(PlayerState p, int eid)
        {
            int cityLevel = CityRules.Int(p.Player["cityLevel"]);
            foreach (JsonNode row in ServerTables.Rows("CityLevelDatas.unity3d", "CityLevelDatas"))
            {
                if (Array.IndexOf(((string)row["UnlockResource"] ?? "").Split(','), eid.ToString()) >= 0) return CityRules.Int(row["Level"]) <= cityLevel;
            }
            return CityRules.Int(CityRules.ResourceRow(eid)["CityLevel"]) <= cityLevel;
        }

        #endregion
    }
}
