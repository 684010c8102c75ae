// Stand-in for the game's game server: the city's rules read off the shipped tables (the client's
// GameSystem.BuildingProduce / ComputeRealProduceRate): production each minute by the workers, food eaten by workers
// and soldiers, the storehouse limit, building and city-level rows, props and random picks.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json.Nodes;

namespace GameServer
{
    public static class CityRules
    {
        /// <summary>Longest time settled at once (a week of minutes).</summary>
        private const int MaxMinutes = 7 * 24 * 60;
        public static readonly Random Rand = new Random();
        private static Dictionary<int, int> workerBuilding;

        #region numbers and rows

        /// <summary>A number field of a table row or of the player's state (int, long, double or a numeric string).</summary>
        public static double Num(JsonNode node)
        {
            if (node == null) return 0;
            JsonValue v = node.AsValue();
            int i; long l; double d; string s;
            if (v.TryGetValue(out i)) return i;
            if (v.TryGetValue(out l)) return l;
            if (v.TryGetValue(out d)) return d;
            if (v.TryGetValue(out s)) return double.Parse(s, CultureInfo.InvariantCulture);
            return 0;
        }

        public static int Int(JsonNode node)
        {
            return (int)Num(node);
        }

        public static JsonObject BuildingLevelRow(int bid, int level)
        {
            return ServerTables.Row(string.Format("BuildingLevelData/BuildingLevelDatas_{0}.unity3d", bid), "BuildingLevelDatas_" + bid, "Level", level);
        }

        public static JsonObject CityLevelRow(int level)
        {
            return ServerTables.Row("CityLevelDatas.unity3d", "CityLevelDatas", "Level", level);
        }

        public static JsonObject ResourceRow(int rid)
        {
            return ServerTables.Row("ResourceDatas.unity3d", "ResourceDatas", "ID", rid);
        }

        public static JsonObject PropRow(int pid)
        {
            return ServerTables.Row("PropDatas.unity3d", "Propdatas", "ID", pid);
        }

        public static JsonObject WorkerRow(int wid)
        {
            return ServerTables.Row("WorkerDatas.unity3d", "WorkerDatas", "ID", wid);
        }

        /// <summary>The "ConsumeResourceN"/"ConsumeResourceCountN" pairs of a row.</summary>
        public static List<KeyValuePair<int, int>> Costs(JsonObject row)
        {
            var costs = new List<KeyValuePair<int, int>>();
            for (int i = 1; i <= 3; i++)
            {
                int rid = Int(row["ConsumeResource" + i]);
                if (rid != 0) costs.Add(new KeyValuePair<int, int>(rid, Int(row["ConsumeResourceCount" + i])));
            }
            return costs;
        }

        /// <summary>The building the worker works in (the level rows naming it), 0 if none.</summary>
        public static int BuildingOfWorker(int wid)
        {
            if (workerBuilding == null)
            {
                workerBuilding = new Dictionary<int, int>();
                foreach (JsonNode b in ServerTables.Rows("BuildingDatas.unity3d", "BuildingDatas"))
                {
                    int bid = Int(b["ID"]);
                    foreach (JsonNode r in ServerTables.Rows(string.Format("BuildingLevelData/BuildingLevelDatas_{0}.unity3d", bid), "BuildingLevelDatas_" + bid))
                    {
                        int w = Int(r["Worker"]);
                        if (w != 0 && !workerBuilding.ContainsKey(w)) workerBuilding[w] = bid;
                    }
                }
            }
            int found;
            return workerBuilding.TryGetValue(wid, out found) ? found : 0;
        }

        /// <summary>A number from a "min-max" (or "n") range.</summary>
        public static int Roll(string range)
        {
            string[] parts = (range ?? "0").Split('-');
            int min = int.Parse(parts[0]), max = parts.Length > 1 ? int.Parse(parts[1]) : min;
            return Rand.Next(min, max + 1);
        }

        /// <summary>A row picked by its weight field among rows passing the filter, or null.</summary>
        public static JsonObject PickWeighted(JsonArray rows, string weightField, Func<JsonObject, bool> filter)
        {
            int total = 0;
            foreach (JsonObject r in rows) if (filter(r)) total += Int(r[weightField]);
            if (total <= 0) return null;
            int pick = Rand.Next(total);
            foreach (JsonObject r in rows)
            {
                if (!filter(r)) continue;
                pick -= Int(r[weightField]);
                if (pick < 0) return r;
            }
            return null;
        }

        #endregion

        #region the player's city

        public static int Level(PlayerState p, int bid)
        {
            foreach (JsonNode b in (JsonArray)p.Data["building"]) if (Int(b["bid"]) == bid) return Int(b["Level"]);
            return 0;
        }

        public static JsonObject Building(PlayerState p, int bid)
        {
            JsonObject b = p.Row("building", "bid", bid);
            if (b["Level"] == null)
            {
                b["Level"] = 0; b["exSpeed"] = 0; b["CD"] = 0; b["tBegin"] = 0L;
            }
            return b;
        }

        /// <summary>The storehouse's limit for each resource (GameSystem.GetStoreHouseLimit); none without a storehouse.</summary>
        public static int StoreLimit(PlayerState p)
        {
            JsonObject row = BuildingLevelRow(1006, Level(p, 1006));
            if (row == null) return int.MaxValue;
            return (int)(Num(row["EffectValue"]) * (1 + Int(Building(p, 1006)["exSpeed"]) / 1000f));
        }

        public static int Diamond(PlayerState p)
        {
            return Int(p.Player["diamond"]);
        }

        public static void SetDiamond(PlayerState p, int value)
        {
            p.Player["diamond"] = value;
        }

        public static int PropCount(PlayerState p, int pid)
        {
            return Int(p.Row("prop", "pid", pid)["num"]);
        }

        public static void SetPropCount(PlayerState p, int pid, int num)
        {
            p.Row("prop", "pid", pid)["num"] = num;
        }

        public static JsonArray ResList(PlayerState p, IEnumerable<int> rids)
        {
            var res = new JsonArray();
            foreach (int rid in rids) res.Add(new JsonObject { ["rid"] = rid, ["num"] = p.Resource(rid) });
            return res;
        }

        /// <summary>A reward in the shape ItemHelper.ReceiveItems reads: {type:[], id:[], num:[]}.</summary>
        public static JsonObject Reward(int type, int id, int num)
        {
            return new JsonObject { ["type"] = new JsonArray(type), ["id"] = new JsonArray(id), ["num"] = new JsonArray(num) };
        }

        #endregion

        #region production

        /// <summary>Settles the whole minutes passed since lastSync: each minute the buildings produce and the people eat.
        /// A minute is due within its last second: the client's timer keeps whole seconds of lastSync (GameSystem.LastResourceSyncTime).</summary>
        public static void Produce(PlayerState p, long now)
        {
            long last = (long)Num(p.Player["lastSync"]);
            if (last <= 0 || now - last > MaxMinutes * 60000L) last = now - MaxMinutes * 60000L;
            long minutes = Math.Max(0, (now - last + 999) / 60000);
            for (long m = 0; m < minutes; m++) ProduceMinute(p);
            p.Player["lastSync"] = last + minutes * 60000;
        }

        /// <summary>One minute: the producing buildings in the order of their resource's rank (raw goods before the
        /// goods made of them), ProduceSpeed × the fed workers (hero bonus for type-1 buildings), not past the
        /// storehouse (the house: civilians up to its worker limit), using up the raw goods; then food is eaten.</summary>
        private static void ProduceMinute(PlayerState p)
        {
            int limit = StoreLimit(p);
            var producers = new List<JsonObject>();
            foreach (JsonObject b in (JsonArray)p.Data["building"])
            {
                JsonObject row = BuildingLevelRow(Int(b["bid"]), Int(b["Level"]));
                if (row != null && Int(row["Worker"]) != 0) producers.Add(b);
            }
            for (int rank = 1; rank <= 4; rank++)
            {
                foreach (JsonObject b in producers)
                {
                    int bid = Int(b["bid"]);
                    JsonObject row = BuildingLevelRow(bid, Int(b["Level"]));
                    int wid = Int(row["Worker"]);
                    int rid = bid == 1001 ? 1001 : Int(WorkerRow(wid)?["ProduceResource"]);
                    JsonObject res = ResourceRow(rid);
                    if (res == null || Int(res["ResourceRank"]) != rank) continue;
                    int count = 1, cap = limit;
                    if (bid == 1001) cap = Int(row["WorkerLimit"]);
                    else
                    {
                        JsonObject w = p.Row("worker", "wid", wid);
                        count = Int(w["num"]) - Int(w["hungry"]);
                    }
                    float rate = Int(row["ProduceSpeed"]);
                    JsonObject bdata = ServerTables.Row("BuildingDatas.unity3d", "BuildingDatas", "ID", bid);
                    if (bdata != null && Int(bdata["Type"]) == 1) rate += Int(b["exSpeed"]) * 0.001f;
                    int amount = Math.Min((int)(rate * count), cap - p.Resource(rid));
                    List<KeyValuePair<int, int>> costs = Costs(res);
                    foreach (var c in costs) if (c.Value > 0) amount = Math.Min(amount, p.Resource(c.Key) / c.Value);
                    if (amount <= 0) continue;
                    foreach (var c in costs) p.ChangeResource(c.Key, -amount * c.Value);
                    p.ChangeResource(rid, amount);
                }
            }
            Eat(p);
        }

        /// <summary>Workers (WorkerDatas.ConsumeFood) and soldiers (SoldierDatas.ConsumeFood) eat food; workers not fed go hungry.</summary>
        private static void Eat(PlayerState p)
        {
            int food = p.Resource(1003);
            foreach (JsonObject w in (JsonArray)p.Data["worker"])
            {
                int each = Int(WorkerRow(Int(w["wid"]))?["ConsumeFood"]), num = Int(w["num"]);
                int fed = each <= 0 ? num : Math.Min(num, food / each);
                food -= fed * Math.Max(each, 0);
                w["hungry"] = num - fed;
            }
            foreach (JsonObject a in (JsonArray)p.Data["army"])
            {
                JsonObject s = ServerTables.Row("SoldierDatas.unity3d", "SoldierDatas", "ID", Int(a["sid"]));
                food = Math.Max(0, food - Int(s?["ConsumeFood"]) * Int(a["num"]));
            }
            p.Row("resource", "rid", 1003)["num"] = food;
        }

        #endregion
    }
}
