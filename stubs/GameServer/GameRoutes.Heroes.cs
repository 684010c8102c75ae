// Stand-in for the game's game server: the heroes' routes (roster level-up and evolve, dispatch to buildings and
// armies, training, altar sacrifice, hero souls, lineups). State: heros[] {heroid, herolv, armyid, bid, sForce, sLeader,
// sWisdom, busy, star, tAltar}, heroSoul[] {sid, num}, and the stand-in's own "lineups" [{lineid, data}].
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class GameRoutes
    {
        private const int SacrificeSoulCost = 10;       // Constant.SACRIFICE_HERO_SOUL_COUNT
        private const long SacrificeBuffMs = 24 * 3600 * 1000L;
        private const int HeroChestEffect = 4;          // PropData.Effect of a random hero-soul chest
        private const int SoulEssence = 4003;           // ResourceId.SoulEssence
        private const int ItemResource = 1, ItemHeroSoul = 7;

        #region game.playerHandler heroUpgrade / heroEvolve

        /// <summary>One level up: HeroUpgradeDatas[level].ConsumeResourceCount × the hero's quality.</summary>
        [Route("game.playerHandler.heroUpgrade")]
        private JsonObject HeroUpgrade(GameSession session, JsonObject body)
        {
            PlayerState p = session.Player;
            int heroid = Int(body, "heroid");
            JsonObject hero = HeroesKit.Hero(p, heroid);
            if (hero == null) return Fail(500, "hero not gained");
            int level = CityRules.Int(hero["herolv"]);
            JsonArray levels = ServerTables.Rows("Hero/HeroUpgradeDatas.unity3d", "HeroUpgradeDatas");
            if (level >= levels.Count) return Fail(500, "hero level max");
            JsonObject row = ServerTables.Row("Hero/HeroUpgradeDatas.unity3d", "HeroUpgradeDatas", "Level", level);
            int rid = CityRules.Int(row["ConsumeResource"]);
            int cost = (int)(CityRules.Num(row["ConsumeResourceCount"]) * CityRules.Int(HeroesKit.HeroData(heroid)["Quality"]));
            JsonObject refused = HeroesKit.Pay(p, new List<KeyValuePair<int, int>> { new KeyValuePair<int, int>(rid, cost) });
            if (refused != null) return refused;
            hero["herolv"] = level + 1;
            JsonObject reply = Ok();
            reply["res"] = CityRules.ResList(p, new[] { rid });
            reply["level"] = level + 1;
            return reply;
        }

        /// <summary>Evolve (or summon, star -1 → 0): the HeroEvolutionDatas row of the hero's quality and star costs souls and gold.</summary>
        [Route("game.playerHandler.heroEvolve")]
        private JsonObject HeroEvolve(GameSession session, JsonObject body)
        {
            PlayerState p = session.Player;
            int heroid = Int(body, "heroid");
            JsonObject data = HeroesKit.HeroData(heroid);
            if (data == null) return Fail(500, "no such hero");
            JsonObject hero = HeroesKit.Hero(p, heroid);
            int star = hero == null ? -1 : CityRules.Int(hero["star"]);
            int quality = CityRules.Int(data["Quality"]);
            JsonArray rows = ServerTables.Rows("Hero/HeroEvolutionDatas.unity3d", "HeroEvolutionDatas");
            int maxStar = rows.Max(r => CityRules.Int(r["Level"]));
            JsonNode row = rows.FirstOrDefault(r => CityRules.Int(r["Quality"]) == quality && CityRules.Int(r["Level"]) == star);
            if (star >= maxStar || row == null) return Fail(500, "hero evolve level max");
            int souls = HeroesKit.Souls(p, heroid), need = CityRules.Int(row["ConsumeCount"]);
            if (souls < need) return Fail(500, "hero soul not enough");
            JsonObject refused = HeroesKit.Pay(p, new List<KeyValuePair<int, int>> { new KeyValuePair<int, int>(1000, CityRules.Int(row["Money"])) });
            if (refused != null) return refused;
            HeroesKit.SetSouls(p, heroid, souls - need);
            if (hero == null)
            {
                hero = new JsonObject { ["heroid"] = heroid, ["herolv"] = 1, ["armyid"] = 0, ["bid"] = 0, ["sForce"] = 0, ["sLeader"] = 0, ["sWisdom"] = 0, ["busy"] = 0 };
                HeroesKit.List(p, "heros").Add(hero);
            }
            hero["star"] = star + 1;
            JsonObject reply = Ok();
            reply["star"] = star + 1;
            reply["spiritNum"] = souls - need;
            reply["goldNum"] = p.Resource(1000);
            return reply;
        }

        #endregion

        #region dispatch (game.playerHandler.heroDispatch, game.buildingHandler.dispatchHero)

        /// <summary>The army's heroes become exactly heroids (at most CityLevelToHeroMaxCount); buildings they leave are recomputed.</summary>
        [Route("game.playerHandler.heroDispatch")]
        private JsonObject HeroDispatch(GameSession session, JsonObject body)
        {
            PlayerState p = session.Player;
            int sid = Int(body, "armyid");
            if (HeroesKit.Army(p, sid) == null) return Fail(500, "army locked");
            int max = Math.Clamp(1 + CityRules.Int(p.Player["cityLevel"]) / 10, 1, 3);
            List<int> ids;
            string refused = HeroesKit.CheckHeroes(p, body["heroids"] as JsonArray, max, out ids);
            if (refused != null) return Fail(500, refused);
            var affected = new HashSet<int>();
            foreach (JsonNode h in HeroesKit.List(p, "heros"))
            {
                bool chosen = ids.Contains(CityRules.Int(h["heroid"]));
                if (!chosen && CityRules.Int(h["armyid"]) != sid) continue;
                if (CityRules.Int(h["bid"]) != 0) affected.Add(CityRules.Int(h["bid"]));
                h["armyid"] = chosen ? sid : 0;
                h["bid"] = 0;
            }
            JsonObject reply = Ok();
            reply["armyid"] = sid;
            reply["heroids"] = new JsonArray(ids.Select(i => (JsonNode)i).ToArray());
            reply["affectedBuilding"] = HeroesKit.RenewExSpeed(p, affected);
            return reply;
        }

        /// <summary>The building's heroes become exactly heroids (at most BuildingData.CanDispatchHero, built buildings only).</summary>
        [Route("game.buildingHandler.dispatchHero")]
        private JsonObject DispatchHero(GameSession session, JsonObject body)
        {
            PlayerState p = session.Player;
            int bid = Int(body, "bid");
            JsonObject data = ServerTables.Row("BuildingDatas.unity3d", "BuildingDatas", "ID", bid);
            int max = data == null ? 0 : CityRules.Int(data["CanDispatchHero"]);
            if (CityRules.Level(p, bid) <= 0 || max <= 0) return Fail(500, "building takes no hero");
            List<int> ids;
            string refused = HeroesKit.CheckHeroes(p, body["heroids"] as JsonArray, max, out ids);
            if (refused != null) return Fail(500, refused);
            var affected = new HashSet<int>();
            foreach (JsonNode h in HeroesKit.List(p, "heros"))
            {
                bool chosen = ids.Contains(CityRules.Int(h["heroid"]));
                if (!chosen && CityRules.Int(h["bid"]) != bid) continue;
                if (CityRules.Int(h["bid"]) != 0 && CityRules.Int(h["bid"]) != bid) affected.Add(CityRules.Int(h["bid"]));
                h["bid"] = chosen ? bid : 0;
                h["armyid"] = 0;
            }
            JsonObject reply = Ok();
            reply["bid"] = bid;
            reply["heroids"] = new JsonArray(ids.Select(i => (JsonNode)i).ToArray());
            reply["exSpeed"] = CityRules.Int(HeroesKit.RenewExSpeed(p, new[] { bid })[0]["exSpeed"]);
            reply["affectedBuilding"] = HeroesKit.RenewExSpeed(p, affected);
            return reply;
        }

        #endregion

        #region game.buildingHandler.heroStudy / altarSacrifice

        /// <summary>Trains one point of force/leader/wisdom: the HeroTrainDatas row whose limit first reaches the new value
        /// sets the hero-house and hero levels needed and the cost (less the house's exSpeed ‰); the chance is
        /// (points trainable - the hero's best trained value + 1)%, as the page shows.</summary>
        [Route("game.buildingHandler.heroStudy")]
        private JsonObject HeroStudy(GameSession session, JsonObject body)
        {
            PlayerState p = session.Player;
            int heroid = Int(body, "heroid");
            JsonObject hero = HeroesKit.Hero(p, heroid);
            string param = (string)body["studyParam"];
            string key = param == "force" ? "sForce" : param == "leader" ? "sLeader" : param == "wisdom" ? "sWisdom" : null;
            if (hero == null || key == null) return Fail(500, "cannot train");
            int target = CityRules.Int(hero[key]) + 1;
            JsonArray rows = ServerTables.Rows("Hero/HeroTrainDatas.unity3d", "HeroTrainDatas");
            JsonNode row = rows.Where(r => CityRules.Int(r["limit"]) >= target).OrderBy(r => CityRules.Int(r["limit"])).FirstOrDefault();
            if (row == null) return Fail(500, "reach current max level");
            if (CityRules.Level(p, 1009) < CityRules.Int(row["Level"]) || CityRules.Int(hero["herolv"]) < CityRules.Int(row["HeroLevel"]))
                return Fail(500, "hero building level not enough");
            var costs = HeroesKit.Cut(CityRules.Costs((JsonObject)row), CityRules.Int(CityRules.Building(p, 1009)["exSpeed"]));
            JsonObject refused = HeroesKit.Pay(p, costs);
            if (refused != null) return refused;
            int best = new[] { "sForce", "sLeader", "sWisdom" }.Max(k => CityRules.Int(hero[k]));
            int trainable = rows.Max(r => CityRules.Int(r["limit"])) + 1;
            if (CityRules.Rand.Next(100) < Math.Min(100, trainable - best + 1)) hero[key] = target;
            JsonObject reply = Ok();
            reply["rids"] = new JsonArray(costs.Select(c => (JsonNode)c.Key).ToArray());
            reply["newNums"] = new JsonArray(costs.Select(c => (JsonNode)p.Resource(c.Key)).ToArray());
            reply["studyParam"] = param;
            reply["studyval"] = CityRules.Int(hero[key]);
            return reply;
        }

        /// <summary>Sacrifices 10 of the hero's souls at the altar; success (the altar level in %, as the page shows)
        /// gives the hero a day's buff (tAltar). Refused while a buff lasts.</summary>
        [Route("game.buildingHandler.altarSacrifice")]
        private JsonObject AltarSacrifice(GameSession session, JsonObject body)
        {
            PlayerState p = session.Player;
            int hid = Int(body, "hid");
            JsonObject hero = HeroesKit.Hero(p, hid);
            int altar = CityRules.Level(p, 1012);
            if (hero == null || altar <= 0) return Fail(500, "cannot sacrifice");
            long now = Now();
            if ((long)CityRules.Num(hero["tAltar"]) > now) return Fail(500, "sacrifice buff already gained");
            int souls = HeroesKit.Souls(p, hid);
            if (souls < SacrificeSoulCost) return Fail(500, "soul not enough");
            HeroesKit.SetSouls(p, hid, souls - SacrificeSoulCost);
            bool success = CityRules.Rand.Next(100) < altar;
            if (success) hero["tAltar"] = now + SacrificeBuffMs;
            JsonObject reply = Ok();
            reply["isSuccess"] = success ? 1 : 0;
            reply["hid"] = hid;
            reply["spiritNum"] = souls - SacrificeSoulCost;
            reply["tAltar"] = (long)CityRules.Num(hero["tAltar"]);
            return reply;
        }

        #endregion

        #region game.propHandler.resolveSoul / useChest

        /// <summary>Resolves souls into soul essence: SoulResolveDatas[quality].ResolveNum a soul.</summary>
        [Route("game.propHandler.resolveSoul")]
        private JsonObject ResolveSoul(GameSession session, JsonObject body)
        {
            PlayerState p = session.Player;
            int soulid = Int(body, "soulid"), num = Int(body, "soulnum");
            JsonObject data = HeroesKit.HeroData(soulid);
            int souls = HeroesKit.Souls(p, soulid);
            if (data == null || num <= 0 || num > souls) return Fail(500, "hero soul not enough");
            JsonObject rate = ServerTables.Row("Hero/SoulResolveDatas.unity3d", "SoulResolveDatas", "Quality", CityRules.Int(data["Quality"]));
            if (rate == null) return Fail(500, "soul cannot be resolved");
            int gain = num * CityRules.Int(rate["ResolveNum"]);
            HeroesKit.SetSouls(p, soulid, souls - num);
            p.ChangeResource(SoulEssence, gain);
            JsonObject reply = Ok();
            reply["soulid"] = soulid;
            reply["soulnumNew"] = souls - num;
            reply["reward"] = CityRules.Reward(ItemResource, SoulEssence, gain);
            return reply;
        }

        /// <summary>Opens a hero-soul chest: PropData.Value souls of a recruitable hero (HeroDatas Type 1 or 3) picked at
        /// random, among those the player has not gained yet while there are any.</summary>
        [Route("game.propHandler.useChest")]
        private JsonObject UseChest(GameSession session, JsonObject body)
        {
            PlayerState p = session.Player;
            int pid = Int(body, "propID");
            JsonObject prop = CityRules.PropRow(pid);
            int count = CityRules.PropCount(p, pid);
            if (prop == null || CityRules.Int(prop["Effect"]) != HeroChestEffect) return Fail(500, "not a hero soul chest");
            if (count <= 0) return Fail(4057, "item not enough");
            JsonNode[] heroes = ServerTables.Rows("Hero/HeroDatas.unity3d", "HeroDatas")
                .Where(h => CityRules.Int(h["Type"]) == 1 || CityRules.Int(h["Type"]) == 3).ToArray();
            if (heroes.Length == 0) return Fail(500, "no hero");
            JsonNode[] notGained = heroes.Where(h => HeroesKit.Hero(p, CityRules.Int(h["ID"])) == null).ToArray();
            if (notGained.Length > 0) heroes = notGained;
            int heroid = CityRules.Int(heroes[CityRules.Rand.Next(heroes.Length)]["ID"]), num = CityRules.Int(prop["Value"]);
            CityRules.SetPropCount(p, pid, count - 1);
            HeroesKit.SetSouls(p, heroid, HeroesKit.Souls(p, heroid) + num);
            JsonObject reply = Ok();
            reply["propNum"] = count - 1;
            reply["reward"] = CityRules.Reward(ItemHeroSoul, heroid, num);
            return reply;
        }

        #endregion

        #region game.battleHandler.lineupGet / lineupSet

        [Route("game.battleHandler.lineupGet")]
        private JsonObject LineupGet(GameSession session, JsonObject body)
        {
            JsonObject reply = Ok();
            reply["lineups"] = HeroesKit.List(session.Player, "lineups").DeepClone();
            return reply;
        }

        /// <summary>Keeps lineup lineid (0..MAX_HERO_GROUP_COUNT*2-1: army lineups, then building lineups).</summary>
        [Route("game.battleHandler.lineupSet")]
        private JsonObject LineupSet(GameSession session, JsonObject body)
        {
            int lineid = Int(body, "lineid");
            JsonObject data = body["data"] as JsonObject;
            if (lineid < 0 || lineid >= 10 || data == null || !(data["groups"] is JsonArray)) return Fail(500, "bad lineup");
            JsonArray lineups = HeroesKit.List(session.Player, "lineups");
            JsonNode old = lineups.FirstOrDefault(l => CityRules.Int(l["lineid"]) == lineid);
            if (old != null) lineups.Remove(old);
            lineups.Add(new JsonObject { ["lineid"] = lineid, ["data"] = data.DeepClone() });
            return Ok();
        }

        #endregion

        /// <summary>The heroes' and armies' part of the player's state.</summary>
        private static class HeroesKit
        {
            public static JsonArray List(PlayerState p, string key)
            {
                return SocialList(p.Data, key);
            }

            public static JsonObject Find(JsonArray rows, string key, int id)
            {
                return (JsonObject)rows.FirstOrDefault(r => CityRules.Int(r[key]) == id);
            }

            /// <summary>The gained hero's row, or null.</summary>
            public static JsonObject Hero(PlayerState p, int heroid)
            {
                return Find(List(p, "heros"), "heroid", heroid);
            }

            public static JsonObject HeroData(int heroid)
            {
                return ServerTables.Row("Hero/HeroDatas.unity3d", "HeroDatas", "ID", heroid);
            }

            /// <summary>A hero's Force, Leadership or Wisdom as the client shows it (Hero.FinalWisdom …): the table's, times the
            /// HeroEvolutionDatas ratio of its star (rounded up), plus the trained part (sForce, sLeader, sWisdom).</summary>
            public static int Stat(JsonNode hero, string name)
            {
                JsonObject data = HeroData(CityRules.Int(hero["heroid"]));
                if (data == null) return 0;
                int star = CityRules.Int(hero["star"]), value = CityRules.Int(data[name]);
                JsonObject evolution = (JsonObject)ServerTables.Rows("Hero/HeroEvolutionDatas.unity3d", "HeroEvolutionDatas")
                    .FirstOrDefault(r => CityRules.Int(r["Quality"]) == CityRules.Int(data["Quality"]) && CityRules.Int(r["Level"]) == star);
                if (star > 0 && evolution != null) value = (int)Math.Ceiling((float)CityRules.Num(evolution["Ratio"]) * value);
                return value + CityRules.Int(hero[name == "Force" ? "sForce" : name == "Leadership" ? "sLeader" : "sWisdom"]);
            }

            /// <summary>The unlocked soldier's army row, or null.</summary>
            public static JsonObject Army(PlayerState p, int sid)
            {
                return Find(List(p, "army"), "sid", sid);
            }

            public static int Souls(PlayerState p, int heroid)
            {
                JsonObject row = Find(List(p, "heroSoul"), "sid", heroid);
                return row == null ? 0 : CityRules.Int(row["num"]);
            }

            public static void SetSouls(PlayerState p, int heroid, int num)
            {
                JsonObject row = Find(List(p, "heroSoul"), "sid", heroid);
                if (row == null) List(p, "heroSoul").Add(row = new JsonObject { ["sid"] = heroid });
                row["num"] = num;
            }

            /// <summary>Refusal text, or null when every hero is gained, not in an attack-city army (busy 6), and at most max.</summary>
            public static string CheckHeroes(PlayerState p, JsonArray heroids, int max, out List<int> ids)
            {
                ids = new List<int>();
                foreach (JsonNode n in heroids ?? new JsonArray())
                {
                    int id = CityRules.Int(n);
                    JsonObject hero = Hero(p, id);
                    if (hero == null) return "hero not gained";
                    if (CityRules.Int(hero["busy"]) == 6) return "hero is away";
                    if (!ids.Contains(id)) ids.Add(id);
                }
                return ids.Count > max ? "too many heroes" : null;
            }

            /// <summary>Sets each building's exSpeed (‰) to its heroes' wisdom (Stat), the stat the hero picker shows
            /// and sorts by for a building (HeroChoosingItem); returns [{bid, exSpeed}].</summary>
            public static JsonArray RenewExSpeed(PlayerState p, IEnumerable<int> bids)
            {
                var list = new JsonArray();
                foreach (int bid in bids)
                {
                    int speed = 0;
                    foreach (JsonNode h in List(p, "heros"))
                    {
                        if (CityRules.Int(h["bid"]) == bid) speed += Stat(h, "Wisdom");
                    }
                    CityRules.Building(p, bid)["exSpeed"] = speed;
                    list.Add(new JsonObject { ["bid"] = bid, ["exSpeed"] = speed });
                }
                return list;
            }

            /// <summary>Costs less a building's hero bonus (‰), rounded up as the pages show them.</summary>
            public static List<KeyValuePair<int, int>> Cut(List<KeyValuePair<int, int>> costs, int exSpeed)
            {
                return costs.Select(c => new KeyValuePair<int, int>(c.Key, Math.Max(0, (int)Math.Ceiling(c.Value * (1 - exSpeed / 1000.0))))).ToList();
            }

            /// <summary>Takes the costs; a refusal (4065 gold, else 500) and nothing taken when one is short.</summary>
            public static JsonObject Pay(PlayerState p, List<KeyValuePair<int, int>> costs)
            {
                foreach (var c in costs)
                {
                    if (p.Resource(c.Key) < c.Value)
                        return c.Key == 1000 ? Fail(4065, "gold not enough") : Fail(500, "resource " + c.Key + " not enough");
                }
                foreach (var c in costs) p.ChangeResource(c.Key, -c.Value);
                return null;
            }

            /// <summary>Diamonds to end a wait now (Constant.TimeToDiamondCost: one a started minute).</summary>
            public static int DiamondsFor(long leftMs)
            {
                return leftMs <= 0 ? 0 : (int)Math.Ceiling(leftMs / 60000.0);
            }
        }
    }
}
