// Stand-in for the game's game server: the family (guild) routes, game.teamHandler.*. Families are shared
// between players, so they live server-wide here (under the lock GameService takes); members reference player uids.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class GameRoutes
    {
        /// <summary>A family's server state.</summary>
        public class FamilyState
        {
            public int Id, Icon, Outline, Level = 1, Active, MinLv;
            public string Name, IconStr = "", Bulletin = "", Slogan = "";
            public readonly Dictionary<int, int> Roles = new Dictionary<int, int>();   // uid → role (0 member, 1 vice, 2 owner)
            public readonly JsonArray Chat = new JsonArray(), Log = new JsonArray(), Enemies = new JsonArray();
            public readonly Dictionary<int, JsonObject> Pets = new Dictionary<int, JsonObject>();
            public readonly List<JsonObject> Packets = new List<JsonObject>();
            public readonly List<JsonObject> Forms = new List<JsonObject>();          // expedition members {uid, heroid, formid, tCreate, formpower once set out}
            public readonly Dictionary<int, FightGroup> FightGroups = new Dictionary<int, FightGroup>(); // groupid → team
        }

        /// <summary>A family fight team: its members, its creation on the family clock, the rounds fought so far.</summary>
        public class FightGroup
        {
            public long Created;
            public readonly List<int> Uids = new List<int>();
            public readonly List<JsonObject> Logs = new List<JsonObject>();
            public readonly HashSet<int> Rewarded = new HashSet<int>();
        }

        public readonly Dictionary<int, FamilyState> Families = new Dictionary<int, FamilyState>();
        private int nextFamilyId = 1001, nextPacketId = 1, nextGroupId = 1;
        private readonly List<int> idleOwners = new List<int>();

        private const string FamilyLevelBundle = "Family/FamilyLevelDatas.unity3d";

        #region helpers

        private static int FamI(JsonNode n)
        {
            return (int)FamL(n);
        }

        private static long FamL(JsonNode n)
        {
            return n == null ? 0 : (long)double.Parse(n.ToString(), CultureInfo.InvariantCulture);
        }

        private FamilyState MyFamily(GameSession session)
        {
            FamilyState f;
            return Families.TryGetValue(FamI(session.Player.Player["teamid"]), out f) ? f : null;
        }

        private static JsonObject FamNoFamily()
        {
            return Fail(4101, "not in a family");
        }

        private JsonObject FamInfo(FamilyState f)
        {
            return new JsonObject
            {
                ["teamid"] = f.Id, ["name"] = f.Name, ["level"] = f.Level, ["active"] = f.Active, ["icon"] = f.Icon,
                ["outline"] = f.Outline, ["iconStr"] = f.IconStr, ["bulletin"] = f.Bulletin, ["slogan"] = f.Slogan,
                ["minlv"] = f.MinLv, ["nmember"] = f.Roles.Count,
            };
        }

        private JsonArray FamMembers(FamilyState f)
        {
            var members = new JsonArray();
            foreach (KeyValuePair<int, int> m in f.Roles)
            {
                JsonObject pl = server.Players.FindPlayer(m.Key).Player;
                members.Add(new JsonObject
                {
                    ["uid"] = m.Key, ["role"] = m.Value, ["nick"] = pl["nick"]?.DeepClone(), ["cityLevel"] = pl["cityLevel"]?.DeepClone(),
                    ["headIcon"] = pl["headIcon"]?.DeepClone(), ["lastSync"] = pl["lastSync"]?.DeepClone(),
                });
            }
            return members;
        }

        private void FamLog(FamilyState f, string log)
        {
            f.Log.Add(new JsonObject { ["log"] = log, ["time"] = Now() });
        }

        /// <summary>Sends a push to every online member except the one given.</summary>
        private void FamPush(FamilyState f, int exceptUid, JsonObject push)
        {
            foreach (int uid in f.Roles.Keys)
            {
                PlayerState p = server.Players.FindPlayer(uid);
                if (uid != exceptUid && p != null && p.Session != null) p.Session.Push((JsonObject)push.DeepClone());
            }
        }

        private static JsonObject FamLevelRow(int level)
        {
            return ServerTables.Row(FamilyLevelBundle, "FamilyLevelDatas", "FamilyLevel", level);
        }

        #endregion

        #region Family: create, join, manage, chat, check-in, log

        [Route("game.teamHandler.create")]
        private JsonObject FamilyCreate(GameSession session, JsonObject body)
        {
            PlayerState p = session.Player;
            string name = (string)body["name"];
            if (MyFamily(session) != null) return Fail(4102, "already in a family");
            if (string.IsNullOrEmpty(name) || Families.Values.Any(x => x.Name == name)) return Fail(4103, "family name used");
            if (CityRules.Diamond(p) < 500) return Fail(4051, "diamond not enough");   // Constant.CREATE_FAMILY_COST
            p.Player["diamond"] = CityRules.Diamond(p) - 500;
            var f = new FamilyState { Id = nextFamilyId++, Name = name, Icon = Int(body, "icon") };
            f.Roles[p.Uid] = 2;
            Families[f.Id] = f;
            p.Player["teamid"] = f.Id;
            FamLog(f, p.Player["nick"] + ",1");
            JsonObject reply = Ok();
            reply["teamid"] = f.Id;
            return reply;
        }

        [Route("game.teamHandler.info")]
        private JsonObject FamilyInfo(GameSession session, JsonObject body)
        {
            FamilyState f = MyFamily(session);
            if (f == null) return FamNoFamily();
            long chatTime = (long)double.Parse(body["chattime"]?.ToString() ?? "-1", CultureInfo.InvariantCulture);
            var chat = new JsonArray();
            foreach (JsonNode c in f.Chat)
            {
                if ((long)double.Parse(c["time"].ToString(), CultureInfo.InvariantCulture) > chatTime) chat.Add(c.DeepClone());
            }
            var pets = new JsonArray();
            foreach (JsonObject pet in f.Pets.Values) pets.Add(pet.DeepClone());
            JsonObject reply = Ok();
            reply["info"] = FamInfo(f);
            reply["member"] = FamMembers(f);
            reply["chat"] = chat;
            reply["pets"] = pets;
            return reply;
        }

        [Route("game.teamHandler.search")]
        private JsonObject FamilySearch(GameSession session, JsonObject body)
        {
            var list = new JsonArray();
            foreach (FamilyState f in Families.Values) list.Add(FamInfo(f));
            JsonObject reply = Ok();
            reply["list"] = list;
            return reply;
        }

        [Route("game.teamHandler.findByID")]
        private JsonObject FamilyFindByID(GameSession session, JsonObject body)
        {
            FamilyState f;
            if (!Families.TryGetValue(Int(body, "teamid"), out f)) return Fail(4104, "no such family");
            JsonObject reply = Ok();
            reply["info"] = FamInfo(f);
            return reply;
        }

        [Route("game.teamHandler.join")]
        private JsonObject FamilyJoin(GameSession session, JsonObject body)
        {
            PlayerState p = session.Player;
            FamilyState f;
            if (MyFamily(session) != null) return Fail(4102, "already in a family");
            if (!Families.TryGetValue(Int(body, "teamid"), out f)) return Fail(4104, "no such family");
            if (FamI(p.Player["cityLevel"]) < f.MinLv) return Fail(4105, "city level too low");
            JsonObject level = FamLevelRow(f.Level);
            if (level != null && f.Roles.Count >= FamI(level["MemberLimit"])) return Fail(4106, "family full");
            f.Roles[p.Uid] = 0;
            p.Player["teamid"] = f.Id;
            FamLog(f, p.Player["nick"] + ",2");
            return Ok();
        }

        [Route("game.teamHandler.exit")]
        private JsonObject FamilyExit(GameSession session, JsonObject body)
        {
            FamilyState f = MyFamily(session);
            if (f == null) return FamNoFamily();
            if (f.Roles[session.Player.Uid] == 2 && f.Roles.Count > 1) return Fail(4107, "the owner cannot quit");
            FamLeave(f, session.Player);
            FamLog(f, session.Player.Player["nick"] + ",3");
            if (f.Roles.Count == 0) Families.Remove(f.Id);
            return Ok();
        }

        private void FamLeave(FamilyState f, PlayerState p)
        {
            f.Roles.Remove(p.Uid);
            foreach (JsonObject m in f.Forms.Where(m => FamI(m["uid"]) == p.Uid))
            {
                JsonObject hero = HeroesKit.Hero(p, FamI(m["heroid"]));
                if (hero != null) hero["busy"] = 0;   // the expedition's hero is free again
            }
            f.Forms.RemoveAll(m => FamI(m["uid"]) == p.Uid);
            foreach (FightGroup g in f.FightGroups.Values) g.Uids.Remove(p.Uid);
            p.Data.Remove("fightGroup");
            p.Player["teamid"] = 0;
        }

        [Route("game.teamHandler.dismiss")]
        private JsonObject FamilyDismiss(GameSession session, JsonObject body)
        {
            FamilyState f = MyFamily(session);
            if (f == null) return FamNoFamily();
            if (f.Roles[session.Player.Uid] != 2) return Fail(4108, "no permission");
            FamPush(f, session.Player.Uid, new JsonObject { ["event"] = "teamDismiss", ["teamid"] = f.Id });
            foreach (int uid in f.Roles.Keys.ToList()) FamLeave(f, server.Players.FindPlayer(uid));
            Families.Remove(f.Id);
            return Ok();
        }

        /// <summary>
        /// The families of other, idle players that the stand-in world starts with (name, then the members' nicks, the
        /// owner first): players kept as the server keeps any, who never log in. Each owner leads a fight team of his army;
        /// the first family holds a city of the world map (WarIdleCity).
        /// </summary>
        private static readonly string[][] IdleFamilies =
        {
            new[] { "Peach Garden", "guanyu", "zhangfei" },
            new[] { "Tiger Guard", "xuchu", "dianwei", "zhangliao" },
            new[] { "River Fleet", "ganning", "lvmeng" },
        };

        public void SeedIdleFamilies()
        {
            lock (server.Players)
            {
                foreach (string[] row in IdleFamilies)
                {
                    var f = new FamilyState { Id = nextFamilyId++, Name = row[0], Icon = Families.Count };
                    Families[f.Id] = f;
                    for (int i = 1; i < row.Length; i++)
                    {
                        PlayerState p = server.Players.AddIdlePlayer(row[i]);
                        f.Roles[p.Uid] = i == 1 ? 2 : 0;
                        p.Player["teamid"] = f.Id;
                        FamLog(f, row[i] + (i == 1 ? ",1" : ",2"));
                    }
                    PlayerState owner = server.Players.FindPlayer(f.Roles.First(r => r.Value == 2).Key);
                    idleOwners.Add(owner.Uid);
                    if (row == IdleFamilies[0])
                    {
                        // the first family's owner has paid his way to VIP 3 (MONEY_PACKET_VIP_LEVEL) and sent his family a red packet
                        owner.Player["vip"] = 3;
                        owner.Player["vipExp"] = FamI(ServerTables.Row("VipDatas.unity3d", "VipDatas", "VIP", 3)["VIPExp"]);
                        FamPacket(f, owner, 100, 10, "Brothers of the Peach Garden, share my fortune!");
                    }
                    JsonObject army = (JsonObject)((JsonArray)owner.Data["army"])[0];
                    FightGroupJoin(f, owner, 0, FamI(army["sid"]), FamI(army["num"]), new JsonArray(((JsonArray)owner.Data["heros"]).Select(h => (JsonNode)FamI(h["heroid"])).ToArray()));
                }
                WarIdleCity();
            }
        }

        /// <summary>Kicks a member out: the owner kicks anyone, the vice owner plain members (FamilyPermission.kickMember).</summary>
        [Route("game.teamHandler.kick")]
        private JsonObject FamilyKick(GameSession session, JsonObject body)
        {
            FamilyState f = MyFamily(session);
            if (f == null) return FamNoFamily();
            int peer = Int(body, "peerid"), role;
            if (!f.Roles.TryGetValue(peer, out role) || peer == session.Player.Uid) return Fail(4104, "not a member of the family");
            if (f.Roles[session.Player.Uid] == 0 || role >= f.Roles[session.Player.Uid]) return Fail(4108, "no permission");
            PlayerState kicked = server.Players.FindPlayer(peer);
            FamLeave(f, kicked);
            FamLog(f, session.Player.Player["nick"] + ",6," + kicked.Player["nick"]);
            if (kicked.Session != null) kicked.Session.Push(new JsonObject { ["event"] = "teamKick", ["teamid"] = f.Id });
            return Ok();
        }

        /// <summary>Gives a member a role: only the owner appoints (FamilyPermission.appoint); handing over the owner's
        /// role makes the old owner a vice owner.</summary>
        [Route("game.teamHandler.appoint")]
        private JsonObject FamilyAppoint(GameSession session, JsonObject body)
        {
            FamilyState f = MyFamily(session);
            if (f == null) return FamNoFamily();
            int peer = Int(body, "peerid"), role = Int(body, "role");
            if (!f.Roles.ContainsKey(peer) || peer == session.Player.Uid) return Fail(4104, "not a member of the family");
            if (f.Roles[session.Player.Uid] != 2) return Fail(4108, "no permission");
            if (role < 0 || role > 2) return Fail(500, "no such role");
            f.Roles[peer] = role;
            if (role == 2) f.Roles[session.Player.Uid] = 1;
            FamLog(f, session.Player.Player["nick"] + ",7," + server.Players.FindPlayer(peer).Player["nick"] + "," + role);
            return Ok();
        }

        /// <summary>Any family's summary: {info, member}.</summary>
        [Route("game.teamHandler.summary")]
        private JsonObject FamilySummary(GameSession session, JsonObject body)
        {
            FamilyState f;
            if (!Families.TryGetValue(Int(body, "teamid"), out f)) return Fail(4104, "no such family");
            JsonObject reply = Ok();
            reply["info"] = FamInfo(f);
            reply["member"] = FamMembers(f);
            return reply;
        }

        [Route("game.teamHandler.log")]
        private JsonObject FamilyLog(GameSession session, JsonObject body)
        {
            FamilyState f = MyFamily(session);
            if (f == null) return FamNoFamily();
            JsonObject reply = Ok();
            reply["data"] = f.Log.DeepClone();
            return reply;
        }

        [Route("game.teamHandler.modify")]
        private JsonObject FamilyModify(GameSession session, JsonObject body)
        {
            PlayerState p = session.Player;
            FamilyState f = MyFamily(session);
            if (f == null) return FamNoFamily();
            if (f.Roles[p.Uid] == 0) return Fail(4108, "no permission");
            JsonArray opts = (JsonArray)body["opts"], vals = (JsonArray)body["vals"];
            JsonObject reply = Ok();
            for (int i = 0; i < opts.Count; i++)
            {
                string val = vals[i].ToString();
                switch ((string)opts[i])
                {
                    case "name":
                        if (f.Roles[p.Uid] != 2) return Fail(4108, "no permission");
                        if (Families.Values.Any(x => x != f && x.Name == val)) return Fail(4103, "family name used");
                        if (CityRules.Diamond(p) < 200) return Fail(4051, "diamond not enough");   // Constant.CHANGE_FAMILY_NAME_COST
                        p.Player["diamond"] = CityRules.Diamond(p) - 200;
                        reply["leftDiamond"] = CityRules.Diamond(p);
                        f.Name = val;
                        break;
                    case "icon": f.Icon = int.Parse(val); break;
                    case "outline": f.Outline = int.Parse(val); break;
                    case "iconStr": f.IconStr = val; break;
                    case "minlv": f.MinLv = int.Parse(val); break;
                    case "slogan": f.Slogan = val; break;
                    case "bulletin": f.Bulletin = val; break;
                    default: return Fail(500, "unknown option " + opts[i]);
                }
            }
            return reply;
        }

        [Route("game.teamHandler.speak")]
        private JsonObject FamilySpeak(GameSession session, JsonObject body)
        {
            JsonObject pl = session.Player.Player;
            FamilyState f = MyFamily(session);
            if (f == null) return FamNoFamily();
            string words = (string)body["words"];
            if (string.IsNullOrEmpty(words)) return Fail(500, "empty words");
            long now = Now();
            f.Chat.Add(new JsonObject
            {
                ["uid"] = session.Player.Uid, ["nick"] = pl["nick"]?.DeepClone(), ["words"] = words, ["time"] = now,
                ["headIcon"] = pl["headIcon"]?.DeepClone(), ["vip"] = pl["vip"]?.DeepClone(),
            });
            FamPush(f, session.Player.Uid, new JsonObject { ["event"] = "teamSpeak", ["teamid"] = f.Id });
            JsonObject reply = Ok();
            reply["time"] = now;
            return reply;
        }

        [Route("game.teamHandler.checkin")]
        private JsonObject FamilyCheckIn(GameSession session, JsonObject body)
        {
            PlayerState p = session.Player;
            FamilyState f = MyFamily(session);
            if (f == null) return FamNoFamily();
            if (FamI(p.Daily["teamCheckin"]) == 1) return Fail(4109, "already checked in today");
            // reward of the family level and the weekday (Date 1 = Monday … 7 = Sunday)
            int date = ((int)DateTime.Now.DayOfWeek + 6) % 7 + 1;
            var items = new List<int[]>();
            foreach (JsonNode row in ServerTables.Rows("Family/FamilySigningDatas.unity3d", "FamilySigningDatas"))
            {
                if (FamI(row["FamilyLevel"]) != f.Level || FamI(row["Date"]) != date) continue;
                for (int i = 1; row["Reward" + i + "Type"] != null; i++)
                {
                    if (FamI(row["Reward" + i + "Type"]) > 0)
                        items.Add(new[] { FamI(row["Reward" + i + "Type"]), FamI(row["Reward" + i + "ID"]), FamI(row["Reward" + i + "Num"]) });
                }
            }
            p.Daily["teamCheckin"] = 1;
            f.Active += 1;
            FamLog(f, p.Player["nick"] + ",4");
            JsonObject reply = Ok();
            reply["reward"] = SocialGiveItems(p, items);
            return reply;
        }

        [Route("game.teamHandler.upgrade")]
        private JsonObject FamilyUpgrade(GameSession session, JsonObject body)
        {
            FamilyState f = MyFamily(session);
            if (f == null) return FamNoFamily();
            if (f.Roles[session.Player.Uid] == 0) return Fail(4108, "no permission");
            JsonObject row = FamLevelRow(f.Level);
            if (row == null || FamLevelRow(f.Level + 1) == null) return Fail(4110, "max level");
            if (f.Active < FamI(row["ActiveValue"])) return Fail(4111, "activeness not enough");
            f.Level += 1;
            FamLog(f, session.Player.Player["nick"] + ",5");
            return Ok();
        }

        [Route("game.teamHandler.mail")]
        private JsonObject FamilyMail(GameSession session, JsonObject body)
        {
            FamilyState f = MyFamily(session);
            if (f == null) return FamNoFamily();
            if (f.Roles[session.Player.Uid] == 0) return Fail(4108, "no permission");
            foreach (int uid in f.Roles.Keys)
            {
                PlayerState m = server.Players.FindPlayer(uid);
                if (m.Data["mails"] == null) m.Data["mails"] = new JsonArray();
                ((JsonArray)m.Data["mails"]).Add(new JsonObject
                {
                    ["mid"] = ((JsonArray)m.Data["mails"]).Count + 1, ["title"] = body["title"]?.DeepClone(), ["content"] = body["content"]?.DeepClone(),
                    ["from"] = session.Player.Player["nick"]?.DeepClone(), ["type"] = 0, ["begin"] = Now(), ["read"] = false,
                });
            }
            FamPush(f, -1, new JsonObject { ["event"] = "newMail" });
            return Ok();
        }

        [Route("game.teamHandler.enemyGet")]
        private JsonObject FamilyEnemyGet(GameSession session, JsonObject body)
        {
            FamilyState f = MyFamily(session);
            if (f == null) return FamNoFamily();
            JsonObject reply = Ok();
            reply["data"] = f.Enemies.DeepClone();
            return reply;
        }

        #endregion

        #region Family shop

        /// <summary>The player's shop of the day: six goods drawn by weight from FamilyMarketDatas.</summary>
        private JsonArray FamShop(PlayerState p, bool redraw)
        {
            string today = DateTime.Now.ToString("yyyyMMdd");
            JsonObject shop = p.Data["familyShop"] as JsonObject;
            if (shop != null && !redraw && (string)shop["day"] == today) return (JsonArray)shop["data"];
            List<JsonNode> rows = ServerTables.Rows("Shop/FamilyMarketDatas.unity3d", "FamilyMarketDatas").ToList();
            var rnd = new Random();
            var goods = new JsonArray();
            for (int pos = 1; pos <= 6 && rows.Count > 0; pos++)
            {
                int total = rows.Sum(r => Math.Max(1, FamI(r["Weight"]))), pick = rnd.Next(total);
                JsonNode row = rows.First(r => (pick -= Math.Max(1, FamI(r["Weight"]))) < 0);
                rows.Remove(row);
                goods.Add(new JsonObject
                {
                    ["type"] = FamI(row["Type"]), ["pos"] = pos, ["rid"] = FamI(row["ID"]), ["num"] = FamI(row["Num"]),
                    ["price"] = FamI(row["Price"]), ["currency"] = 4006, ["canBuy"] = 1, ["isCut"] = 0,
                });
            }
            p.Data["familyShop"] = new JsonObject { ["day"] = today, ["data"] = goods };
            return goods;
        }

        [Route("game.teamHandler.shopData")]
        private JsonObject FamilyShopData(GameSession session, JsonObject body)
        {
            if (MyFamily(session) == null) return FamNoFamily();
            JsonObject reply = Ok();
            reply["data"] = FamShop(session.Player, false).DeepClone();
            return reply;
        }

        [Route("game.teamHandler.shopBuy")]
        private JsonObject FamilyShopBuy(GameSession session, JsonObject body)
        {
            PlayerState p = session.Player;
            if (MyFamily(session) == null) return FamNoFamily();
            JsonObject item = FamShop(p, false).OfType<JsonObject>().FirstOrDefault(g => FamI(g["pos"]) == Int(body, "pos"));
            if (item == null || FamI(item["rid"]) != Int(body, "rid")) return Fail(500, "no such goods");
            if (FamI(item["canBuy"]) == 0) return Fail(4112, "sold out");
            if (!p.ChangeResource(4006, -FamI(item["price"]))) return Fail(4113, "family coin not enough");
            item["canBuy"] = 0;
            JsonObject reply = Ok();
            reply["pos"] = FamI(item["pos"]);
            reply["reward"] = SocialGiveItems(p, new List<int[]> { new[] { FamI(item["type"]), FamI(item["rid"]), FamI(item["num"]) } });
            return reply;
        }

        [Route("game.teamHandler.shopRefresh")]
        private JsonObject FamilyShopRefresh(GameSession session, JsonObject body)
        {
            PlayerState p = session.Player;
            if (MyFamily(session) == null) return FamNoFamily();
            int count = FamI(p.Daily["nFamilyShopResetCount"]);
            int cost = 20 + count * 10;   // Constant.FAMILY_SHOP_REFRESH_COST + count * FAMILY_SHOP_REFRESH_COST_ADD
            if (CityRules.Diamond(p) < cost) return Fail(4051, "diamond not enough");
            p.Player["diamond"] = CityRules.Diamond(p) - cost;
            p.Daily["nFamilyShopResetCount"] = count + 1;
            JsonObject reply = Ok();
            reply["data"] = FamShop(p, true).DeepClone();
            reply["diamond"] = CityRules.Diamond(p);
            return reply;
        }

        #endregion

        #region Money packets

        [Route("game.teamHandler.moneyPacketSend")]
        private JsonObject MoneyPacketSend(GameSession session, JsonObject body)
        {
            PlayerState p = session.Player;
            FamilyState f = MyFamily(session);
            if (f == null) return FamNoFamily();
            int yb = Int(body, "ybnum"), n = Int(body, "packetnum");
            if (FamI(p.Player["vip"]) < 3) return Fail(4114, "vip level too low");   // Constant.MONEY_PACKET_VIP_LEVEL
            if (yb < n || n <= 0) return Fail(500, "bad packet");
            if (CityRules.Diamond(p) < yb) return Fail(4051, "diamond not enough");
            FamPacket(f, p, yb, n, body["msg"]?.ToString() ?? "");
            FamPush(f, p.Uid, new JsonObject { ["event"] = "moneyPacketPush", ["teamid"] = f.Id });
            JsonObject reply = Ok();
            reply["leftDiamond"] = CityRules.Diamond(p);
            return reply;
        }

        /// <summary>A packet of yb YuanBao in n shares, paid by its sender; each share is drawn as it is received.</summary>
        private void FamPacket(FamilyState f, PlayerState p, int yb, int n, string msg)
        {
            p.Player["diamond"] = CityRules.Diamond(p) - yb;
            f.Packets.Add(new JsonObject
            {
                ["packetid"] = nextPacketId++, ["uid"] = p.Uid, ["tsend"] = Now(), ["npacket"] = n, ["ybnum"] = yb, ["msg"] = msg, ["recv"] = new JsonArray(),
            });
        }

        [Route("game.teamHandler.moneyPacketList")]
        private JsonObject MoneyPacketList(GameSession session, JsonObject body)
        {
            FamilyState f = MyFamily(session);
            if (f == null) return FamNoFamily();
            var list = new JsonArray();
            foreach (JsonObject pk in f.Packets)
            {
                JsonObject giver = server.Players.FindPlayer(FamI(pk["uid"])).Player;
                JsonArray recv = (JsonArray)pk["recv"];
                list.Add(new JsonObject
                {
                    ["packetid"] = pk["packetid"].DeepClone(), ["uid"] = pk["uid"].DeepClone(), ["nick"] = giver["nick"]?.DeepClone(),
                    ["headIcon"] = giver["headIcon"]?.DeepClone(), ["vip"] = giver["vip"]?.DeepClone(),
                    ["isrecv"] = recv.Any(r => FamI(r["uid"]) == session.Player.Uid) ? 1 : 0, ["tsend"] = pk["tsend"].DeepClone(),
                    ["nrecv"] = recv.Count, ["npacket"] = pk["npacket"].DeepClone(), ["msg"] = pk["msg"].DeepClone(),
                });
            }
            JsonObject reply = Ok();
            reply["list"] = list;
            return reply;
        }

        [Route("game.teamHandler.moneyPacketRecv")]
        private JsonObject MoneyPacketRecv(GameSession session, JsonObject body)
        {
            PlayerState p = session.Player;
            FamilyState f = MyFamily(session);
            if (f == null) return FamNoFamily();
            JsonObject pk = f.Packets.FirstOrDefault(x => FamI(x["packetid"]) == Int(body, "packetid"));
            if (pk == null) return Fail(500, "no such packet");
            JsonArray recv = (JsonArray)pk["recv"];
            if (recv.Any(r => FamI(r["uid"]) == p.Uid)) return Fail(4115, "already received");
            if (recv.Count >= FamI(pk["npacket"])) return Fail(4116, "no packet left");
            // a random share of what is left, at least one, leaving one for each share after it; the last share takes the rest
            int left = FamI(pk["ybnum"]) - recv.Sum(r => FamI(r["num"])), shares = FamI(pk["npacket"]) - recv.Count;
            int num = shares == 1 ? left : Math.Min(1 + CityRules.Rand.Next(Math.Max(1, 2 * (left - shares) / shares + 1)), left - (shares - 1));
            recv.Add(new JsonObject { ["uid"] = p.Uid, ["trecv"] = Now(), ["num"] = num });
            p.Player["diamond"] = CityRules.Diamond(p) + num;
            JsonObject reply = Ok();
            reply["num"] = num;
            reply["leftDiamond"] = CityRules.Diamond(p);
            return reply;
        }

        [Route("game.teamHandler.moneyPacketDetail")]
        private JsonObject MoneyPacketDetail(GameSession session, JsonObject body)
        {
            FamilyState f = MyFamily(session);
            if (f == null) return FamNoFamily();
            JsonObject pk = f.Packets.FirstOrDefault(x => FamI(x["packetid"]) == Int(body, "packetid"));
            if (pk == null) return Fail(500, "no such packet");
            var list = new JsonArray();
            foreach (JsonNode r in (JsonArray)pk["recv"])
            {
                JsonObject pl = server.Players.FindPlayer(FamI(r["uid"])).Player;
                list.Add(new JsonObject
                {
                    ["uid"] = r["uid"].DeepClone(), ["nick"] = pl["nick"]?.DeepClone(), ["headIcon"] = pl["headIcon"]?.DeepClone(),
                    ["vip"] = pl["vip"]?.DeepClone(), ["trecv"] = r["trecv"].DeepClone(), ["num"] = r["num"].DeepClone(),
                });
            }
            JsonObject reply = Ok();
            reply["list"] = list;
            return reply;
        }

        #endregion

        #region Family pets

        private JsonObject FamPet(FamilyState f, int petId)
        {
            if (ServerTables.Row("Family/FamilyPetDatas.unity3d", "FamilyPetDatas", "ID", petId) == null) return null;
            JsonObject pet;
            if (!f.Pets.TryGetValue(petId, out pet))
            {
                pet = new JsonObject { ["petID"] = petId, ["level"] = 0, ["resourceNum"] = 0, ["spiritNum"] = 0, ["time"] = 0 };
                f.Pets[petId] = pet;
            }
            return pet;
        }

        [Route("game.teamHandler.donateGrowMetal")]
        private JsonObject PetDonateGrow(GameSession session, JsonObject body)
        {
            PlayerState p = session.Player;
            FamilyState f = MyFamily(session);
            if (f == null) return FamNoFamily();
            int petId = Int(body, "petID"), num = Int(body, "resourceNum");
            JsonObject pet = FamPet(f, petId);
            if (pet == null || num <= 0) return Fail(500, "bad pet or number");
            string bundle = "Family/FamilyPetGrowDatas_" + petId + ".unity3d", asset = "FamilyPetGrowDatas_" + petId;
            int level = FamI(pet["level"]), exp = FamI(pet["resourceNum"]);
            JsonObject grow = ServerTables.Row(bundle, asset, "Level", level);
            if (grow == null || level >= 30) return Fail(4117, "pet at max level");   // Constant.FAMILY_PET_MAX_LEVEL
            if (!p.ChangeResource(FamI(grow["Resource"]), -num)) return Fail(4065, "resource not enough");
            exp += num;
            while (grow != null && level < 30 && exp >= FamI(grow["ResourceNum"]))
            {
                exp -= FamI(grow["ResourceNum"]);
                level++;
                grow = ServerTables.Row(bundle, asset, "Level", level);
            }
            pet["level"] = level;
            pet["resourceNum"] = exp;
            FamPush(f, p.Uid, new JsonObject { ["event"] = "donateGrow", ["teamid"] = f.Id, ["petID"] = petId, ["resourceNum"] = exp, ["level"] = level });
            JsonObject reply = Ok();
            reply["level"] = level;
            reply["resourceNum"] = exp;
            return reply;
        }

        [Route("game.teamHandler.donateHaloMetal")]
        private JsonObject PetDonateHalo(GameSession session, JsonObject body)
        {
            PlayerState p = session.Player;
            FamilyState f = MyFamily(session);
            if (f == null) return FamNoFamily();
            int petId = Int(body, "petID"), num = Int(body, "spiritNum");
            JsonObject pet = FamPet(f, petId);
            if (pet == null || num <= 0) return Fail(500, "bad pet or number");
            JsonObject data = ServerTables.Row("Family/FamilyPetDatas.unity3d", "FamilyPetDatas", "ID", petId);
            if (FamI(pet["level"]) < 5) return Fail(4118, "halo locked");   // Constant.FAMILY_PET_UNLOCK_HALO_LEVEL
            if (!p.ChangeResource(FamI(data["HaloNeedResource"]), -num)) return Fail(4065, "resource not enough");
            pet["spiritNum"] = FamI(pet["spiritNum"]) + num;
            FamPush(f, p.Uid, new JsonObject { ["event"] = "donateHalo", ["teamid"] = f.Id, ["petID"] = petId, ["spiritNum"] = pet["spiritNum"].DeepClone() });
            JsonObject reply = Ok();
            reply["spiritNum"] = pet["spiritNum"].DeepClone();
            return reply;
        }

        [Route("game.teamHandler.startHalo")]
        private JsonObject PetStartHalo(GameSession session, JsonObject body)
        {
            FamilyState f = MyFamily(session);
            if (f == null) return FamNoFamily();
            int petId = Int(body, "petID");
            JsonObject pet = FamPet(f, petId);
            if (pet == null) return Fail(500, "bad pet");
            JsonObject data = ServerTables.Row("Family/FamilyPetDatas.unity3d", "FamilyPetDatas", "ID", petId);
            long now = Now(), last = (long)double.Parse(pet["time"].ToString(), CultureInfo.InvariantCulture);
            if (FamI(pet["level"]) < 5 || FamI(pet["spiritNum"]) < FamI(data["HaloNeedNum"])) return Fail(4119, "halo not ready");
            if (last + FamI(data["Times"]) * 3600000L > now) return Fail(4120, "halo active");
            pet["spiritNum"] = 0;
            pet["time"] = now;
            FamPush(f, session.Player.Uid, new JsonObject { ["event"] = "startHalo", ["teamid"] = f.Id, ["petID"] = petId, ["time"] = now });
            JsonObject reply = Ok();
            reply["time"] = now;
            return reply;
        }

        #endregion

        #region Family team expeditions

        private const int FormSize = 5;
        private const long FormHours = 8;   // Constant.FAMILY_TEAM_DURATION_HOURS
        private long formClock;

        /// <summary>The expedition clock: real time plus an offset a test moves with StandInServer.AdvanceExpeditionClock.</summary>
        private long FormNow()
        {
            return Now() + formClock;
        }

        /// <summary>Moves the expedition clock on; the members whose team changed state are told (teamGroup).</summary>
        public void AdvanceExpeditionClock(long ms)
        {
            lock (server.Players)
            {
                long before = FormNow();
                formClock += ms;
                FightSettle();
                foreach (FamilyState f in Families.Values)
                {
                    foreach (JsonObject m in f.Forms.Where(x => FormStatus(x, before) != FormStatus(x, FormNow())))
                    {
                        PlayerState mp = server.Players.FindPlayer(FamI(m["uid"]));
                        if (mp != null && mp.Session != null) mp.Session.Push(new JsonObject { ["event"] = "teamGroup", ["teamid"] = f.Id });
                    }
                }
            }
        }

        /// <summary>Expedition state at now (the expedition clock): Ready until the next whole hour after the team's creation, Process for eight hours, then Finished.</summary>
        private static int FormStatus(JsonObject m, long now)
        {
            long created = (long)double.Parse(m["tCreate"].ToString(), CultureInfo.InvariantCulture);
            long start = (created / 3600000L + 1) * 3600000L;
            return now < start ? 0 : now < start + FormHours * 3600000L ? 1 : 2;
        }

        /// <summary>The power of m's team; once it has set out, kept on each member's form, so a member's collecting leaves the
        /// others' report and reward counting the whole team that marched.</summary>
        private int FormPower(FamilyState f, JsonObject m, long now)
        {
            if (m["formpower"] != null) return FamI(m["formpower"]);
            List<JsonObject> team = f.Forms.Where(x => FamL(x["formid"]) == FamL(m["formid"])).ToList();
            int power = team.Sum(x => HeroPower(HeroesKit.Hero(server.Players.FindPlayer(FamI(x["uid"])), FamI(x["heroid"])) ?? new JsonObject()));
            if (FormStatus(m, now) != 0) team.ForEach(x => x["formpower"] = power);
            return power;
        }

        private static int HeroPower(JsonObject hero)
        {
            return FamI(hero["herolv"]) * 100 + FamI(hero["sForce"]) + FamI(hero["sLeader"]) + FamI(hero["sWisdom"]);
        }

        [Route("game.teamHandler.groupSignup")]
        private JsonObject FamilyGroupSignup(GameSession session, JsonObject body)
        {
            PlayerState p = session.Player;
            FamilyState f = MyFamily(session);
            if (f == null || f.Id != Int(body, "teamid")) return FamNoFamily();
            int heroId = Int(body, "heroid");
            long formId = FamL(body["formid"]);
            JsonObject hero = HeroesKit.Hero(p, heroId);
            if (hero == null) return Fail(500, "no such hero");
            if (FamI(hero["busy"]) != 0) return Fail(4121, "hero busy");
            if (f.Forms.Any(m => FamI(m["uid"]) == p.Uid && m["collected"] == null)) return Fail(4122, "already in a team");
            long now = FormNow(), created = now;
            if (formId != 0)
            {
                List<JsonObject> form = f.Forms.Where(m => FamL(m["formid"]) == formId).ToList();
                if (form.Count == 0 || FormStatus(form[0], now) != 0) return Fail(4123, "team has set out");
                if (form.Count >= FormSize) return Fail(4124, "team full");
                created = (long)double.Parse(form[0]["tCreate"].ToString(), CultureInfo.InvariantCulture);
            }
            else formId = created;   // a team's id is its creation time (FamilyTeam.teamId: its set-out hour, its events' seed)
            f.Forms.Add(new JsonObject { ["uid"] = p.Uid, ["heroid"] = heroId, ["formid"] = formId, ["tCreate"] = created });
            hero["busy"] = 3;   // HeroState.FamilyTeamIdle
            JsonObject reply = Ok();
            reply["heroid"] = heroId;
            reply["formid"] = formId;
            return reply;
        }

        [Route("game.teamHandler.groupRetreat")]
        private JsonObject FamilyGroupRetreat(GameSession session, JsonObject body)
        {
            PlayerState p = session.Player;
            FamilyState f = MyFamily(session);
            if (f == null) return FamNoFamily();
            JsonObject m = f.Forms.FirstOrDefault(x => FamI(x["uid"]) == p.Uid && FamI(x["heroid"]) == Int(body, "heroid") && x["collected"] == null);
            if (m == null) return Fail(500, "not in a team");
            if (FormStatus(m, FormNow()) == 1) return Fail(4123, "team has set out");
            f.Forms.Remove(m);
            JsonObject hero = HeroesKit.Hero(p, Int(body, "heroid"));
            if (hero != null) hero["busy"] = 0;
            JsonObject reply = Ok();
            reply["heroid"] = Int(body, "heroid");
            return reply;
        }

        [Route("game.teamHandler.groupData")]
        private JsonObject FamilyGroupData(GameSession session, JsonObject body)
        {
            FamilyState f = MyFamily(session);
            if (f == null) return FamNoFamily();
            long now = FormNow();
            var list = new JsonArray();
            foreach (JsonObject m in f.Forms)
            {
                // a member who has collected is listed to his team's others until they collect too
                if (m["collected"] != null && !f.Forms.Any(x => FamI(x["uid"]) == session.Player.Uid && x["collected"] == null && FamL(x["formid"]) == FamL(m["formid"]))) continue;
                PlayerState mp = server.Players.FindPlayer(FamI(m["uid"]));
                JsonObject hero = HeroesKit.Hero(mp, FamI(m["heroid"])) ?? new JsonObject { ["heroid"] = m["heroid"].DeepClone(), ["herolv"] = 1 };
                JsonObject item = (JsonObject)hero.DeepClone();
                item["uid"] = m["uid"].DeepClone();
                item["nick"] = mp.Player["nick"]?.DeepClone();
                item["status"] = FormStatus(m, now);
                item["formid"] = m["formid"].DeepClone();
                item["formpower"] = FormPower(f, m, now);
                item["heropower"] = HeroPower(hero);
                list.Add(item);
            }
            JsonObject reply = Ok();
            reply["data"] = list;
            return reply;
        }

        [Route("game.teamHandler.groupReward")]
        private JsonObject FamilyGroupReward(GameSession session, JsonObject body)
        {
            PlayerState p = session.Player;
            FamilyState f = MyFamily(session);
            if (f == null) return FamNoFamily();
            JsonObject m = f.Forms.FirstOrDefault(x => FamI(x["uid"]) == p.Uid && x["collected"] == null);
            if (m == null || FormStatus(m, FormNow()) != 2) return Fail(4125, "expedition not finished");
            int score = FormPower(f, m, FormNow());
            var items = new List<int[]>();
            foreach (JsonNode row in ServerTables.Rows("Family/TeamRewardDatas.unity3d", "TeamRewardDatas"))
            {
                string[] range = row["Score"].ToString().Split(',');
                if (score >= int.Parse(range[0]) && score <= int.Parse(range[1])) items.Add(new[] { 1, FamI(row["Loot"]), FamI(row["RewardNum"]) });
            }
            m["collected"] = 1;   // kept for the others' report; the team goes once each has collected
            if (f.Forms.All(x => FamL(x["formid"]) != FamL(m["formid"]) || x["collected"] != null)) f.Forms.RemoveAll(x => FamL(x["formid"]) == FamL(m["formid"]));
            JsonObject hero = HeroesKit.Hero(p, FamI(m["heroid"]));
            if (hero != null) hero["busy"] = 0;
            JsonObject reply = Ok();
            reply["reward"] = SocialGiveItems(p, items);
            return reply;
        }

        #endregion

        #region Family fight teams

        private const int FightGroupSize = 5;
        private const int FightRoundCount = 10;   // Constant.FAMILY_FIGHT_TEAM_MAX_LOG
        private const long FightHours = 2;        // Constant.FAMILY_FIGHT_TEAM_DURATION_HOURS

        /// <summary>A team fights from the next whole hour after its creation, for FightHours (as the client's Constant reads it).</summary>
        private static long FightStart(FightGroup g)
        {
            return (g.Created / 3600000L + 1) * 3600000L;
        }

        private static long FightEnd(FightGroup g)
        {
            return FightStart(g) + FightHours * 3600000L;
        }

        private int MyFightGroup(FamilyState f, int uid)
        {
            foreach (KeyValuePair<int, FightGroup> g in f.FightGroups)
            {
                if (g.Value.Uids.Contains(uid)) return g.Key;
            }
            return 0;
        }

        private JsonObject FightMember(int uid)
        {
            PlayerState mp = server.Players.FindPlayer(uid);
            JsonObject entry = (JsonObject)mp.Data["fightGroup"] ?? new JsonObject();
            var heros = new JsonArray();
            foreach (JsonNode id in (JsonArray)entry["heroids"] ?? new JsonArray())
            {
                JsonObject h = HeroesKit.Hero(mp, FamI(id));
                if (h != null) heros.Add(h.DeepClone());
            }
            var army = new JsonObject { ["sid"] = FamI(entry["soldierid"]), ["num"] = FamI(entry["soldierNum"]), ["trainLv"] = 1, ["elv"] = 0, ["heros"] = heros };
            return new JsonObject
            {
                ["uid"] = uid, ["nick"] = mp.Player["nick"]?.DeepClone(), ["icon"] = mp.Player["headIcon"]?.DeepClone(),
                ["armys"] = new JsonArray(army), ["power"] = FamI(entry["power"]),
            };
        }

        private FamilyState GroupOwner(int groupId)
        {
            return Families.Values.FirstOrDefault(x => x.FightGroups.ContainsKey(groupId));
        }

        private int GroupPower(List<int> uids)
        {
            return uids.Sum(u => FamI(((JsonObject)server.Players.FindPlayer(u).Data["fightGroup"])?["power"]));
        }

        /// <summary>The power of an army of the player's with the heroes chosen to lead it, from his state (the battle's rules).</summary>
        private static int FightPower(PlayerState p, JsonObject army, int num, JsonArray heroIds)
        {
            var heros = new JsonArray();
            foreach (JsonNode id in heroIds)
            {
                JsonObject h = HeroesKit.Hero(p, FamI(id));
                if (h == null) continue;
                JsonObject led = (JsonObject)h.DeepClone();
                led["armyid"] = army["sid"].DeepClone();
                heros.Add(led);
            }
            var unit = new JsonObject { ["sid"] = army["sid"].DeepClone(), ["num"] = num, ["pos"] = 1, ["trainLv"] = army["trainLv"]?.DeepClone(), ["elv"] = army["elv"]?.DeepClone() };
            return (int)Math.Min(int.MaxValue, WarPower(WarSide(new[] { (JsonNode)unit }, heros), 0));
        }

        /// <summary>
        /// Each team's rounds whose time has come, settled then and kept: round r at r tenths of the fight's hours, against the
        /// r-th team of the other families; the greater total power wins (the attacker on equal power).
        /// </summary>
        private void FightSettle()
        {
            long now = FormNow();
            foreach (FamilyState f in Families.Values)
            {
                foreach (KeyValuePair<int, FightGroup> g in f.FightGroups)
                {
                    List<KeyValuePair<int, FightGroup>> enemies = Families.Values.Where(x => x != f).SelectMany(x => x.FightGroups)
                        .Where(x => x.Value.Uids.Count > 0).OrderBy(x => x.Key).ToList();
                    for (int r = g.Value.Logs.Count + 1; r <= FightRoundCount && r <= enemies.Count && g.Value.Uids.Count > 0; r++)
                    {
                        if (FightStart(g.Value) + r * FightHours * 3600000L / FightRoundCount > now) break;
                        List<int> mine = g.Value.Uids, theirs = enemies[r - 1].Value.Uids;
                        JsonObject aa = (JsonObject)server.Players.FindPlayer(mine[0]).Data["fightGroup"], da = (JsonObject)server.Players.FindPlayer(theirs[0]).Data["fightGroup"];
                        g.Value.Logs.Add(new JsonObject
                        {
                            ["groupid"] = g.Key, ["round"] = r, ["enemy"] = enemies[r - 1].Key,
                            ["atkNick"] = server.Players.FindPlayer(mine[0]).Player["nick"]?.DeepClone(),
                            ["defNick"] = server.Players.FindPlayer(theirs[0]).Player["nick"]?.DeepClone(),
                            ["isWin"] = GroupPower(mine) >= GroupPower(theirs) ? 1 : 0,
                            ["asid"] = aa["soldierid"].DeepClone(), ["aemt"] = aa["soldierNum"].DeepClone(),
                            ["dsid"] = da["soldierid"].DeepClone(), ["demt"] = da["soldierNum"].DeepClone(),
                        });
                    }
                }
            }
        }

        [Route("game.teamHandler.getAllGroupInfo")]
        private JsonObject FightGroupList(GameSession session, JsonObject body)
        {
            FamilyState f = MyFamily(session);
            if (f == null) return FamNoFamily();
            var list = new JsonArray();
            foreach (KeyValuePair<int, FightGroup> g in f.FightGroups.Where(x => x.Value.Uids.Count > 0))
            {
                JsonObject leader = server.Players.FindPlayer(g.Value.Uids[0]).Player;
                list.Add(new JsonObject { ["groupid"] = g.Key, ["nick"] = leader["nick"]?.DeepClone(), ["icon"] = leader["headIcon"]?.DeepClone(), ["num"] = g.Value.Uids.Count });
            }
            JsonObject reply = Ok();
            reply["groupList"] = list;
            reply["mygroupid"] = MyFightGroup(f, session.Player.Uid);
            return reply;
        }

        [Route("game.teamHandler.getGroupInfo")]
        private JsonObject FightGroupInfo(GameSession session, JsonObject body)
        {
            FamilyState f = MyFamily(session);
            if (f == null) return FamNoFamily();
            FightGroup g;
            var info = new JsonArray();
            if (f.FightGroups.TryGetValue(Int(body, "groupid"), out g))
            {
                foreach (int uid in g.Uids) info.Add(FightMember(uid));
            }
            JsonObject reply = Ok();
            reply["groupInfo"] = info;
            return reply;
        }

        [Route("game.teamHandler.applyForGroup")]
        private JsonObject FightGroupApply(GameSession session, JsonObject body)
        {
            FamilyState f = MyFamily(session);
            if (f == null) return FamNoFamily();
            return FightGroupJoin(f, session.Player, Int(body, "groupid"), Int(body, "soldierid"), Int(body, "soldierNum"), body["heroids"] as JsonArray ?? new JsonArray());
        }

        /// <summary>Joins a team (groupid 0: a new one) before it sets out, with an army and heroes of the player's; the power from his state.</summary>
        private JsonObject FightGroupJoin(FamilyState f, PlayerState p, int groupId, int sid, int num, JsonArray heroIds)
        {
            if (MyFightGroup(f, p.Uid) != 0) return Fail(4122, "already in a team");
            JsonObject army = ((JsonArray)p.Data["army"]).OfType<JsonObject>().FirstOrDefault(a => FamI(a["sid"]) == sid);
            if (army == null || FamI(army["num"]) < num || num <= 0) return Fail(500, "soldiers not enough");
            FightGroup g;
            if (groupId == 0)
            {
                groupId = nextGroupId++;
                g = f.FightGroups[groupId] = new FightGroup { Created = FormNow() };
            }
            else if (!f.FightGroups.TryGetValue(groupId, out g)) return Fail(500, "no such team");
            if (FormNow() >= FightStart(g)) return Fail(4123, "team has set out");
            if (g.Uids.Count >= FightGroupSize) return Fail(4124, "team full");
            g.Uids.Add(p.Uid);
            p.Data["fightGroup"] = new JsonObject
            {
                ["power"] = FightPower(p, army, num, heroIds), ["soldierid"] = sid, ["soldierNum"] = num, ["heroids"] = heroIds.DeepClone(),
            };
            JsonObject reply = Ok();
            reply["groupid"] = groupId;
            return reply;
        }

        [Route("game.teamHandler.quitGroup")]
        private JsonObject FightGroupQuit(GameSession session, JsonObject body)
        {
            FamilyState f = MyFamily(session);
            if (f == null) return FamNoFamily();
            int groupId = MyFightGroup(f, session.Player.Uid);
            if (groupId == 0) return Fail(500, "not in a team");
            FightGroup g = f.FightGroups[groupId];
            if (FormNow() >= FightStart(g) && FormNow() < FightEnd(g)) return Fail(4123, "team has set out");
            g.Uids.Remove(session.Player.Uid);
            if (g.Uids.Count == 0) f.FightGroups.Remove(groupId);
            session.Player.Data.Remove("fightGroup");
            return Ok();
        }

        /// <summary>The rounds fought so far, in the team's own time: its creation as the player's clock sees it.</summary>
        [Route("game.teamHandler.getGroupBattleLog")]
        private JsonObject FightGroupLog(GameSession session, JsonObject body)
        {
            FightSettle();
            FamilyState f = GroupOwner(Int(body, "groupid"));
            var list = new JsonArray();
            if (f != null)
            {
                FightGroup g = f.FightGroups[Int(body, "groupid")];
                foreach (JsonObject log in g.Logs)
                {
                    JsonObject item = (JsonObject)log.DeepClone();
                    item["timestamp"] = g.Created - formClock;
                    list.Add(item);
                }
            }
            JsonObject reply = Ok();
            reply["logList"] = list;
            return reply;
        }

        [Route("game.teamHandler.getGroupBattleDetail")]
        private JsonObject FightGroupDetail(GameSession session, JsonObject body)
        {
            FightSettle();
            FamilyState f = GroupOwner(Int(body, "groupid"));
            JsonObject log = f?.FightGroups[Int(body, "groupid")].Logs.FirstOrDefault(x => FamI(x["round"]) == Int(body, "round"));
            if (log == null) return Fail(500, "no such round");
            bool win = FamI(log["isWin"]) == 1;
            // one exchange between the two lead armies: the loser loses all, the winner in proportion
            int an = FamI(log["aemt"]), dn = FamI(log["demt"]);
            int aloss = win ? Math.Min(an, dn / 2) : an, dloss = win ? dn : Math.Min(dn, an / 2);
            JsonObject reply = Ok();
            reply["result"] = win ? 1 : 0;
            reply["rounds"] = new JsonArray(new JsonObject
            {
                ["asid"] = log["asid"].DeepClone(), ["dsid"] = log["dsid"].DeepClone(), ["aemt"] = an, ["demt"] = dn,
                ["fights"] = new JsonArray(new JsonObject { ["type"] = 1, ["atk"] = 1, ["def"] = 1, ["aloss"] = aloss, ["anew"] = an - aloss, ["dloss"] = dloss, ["dnew"] = dn - dloss }),
            });
            return reply;
        }

        /// <summary>The team's reward, once a member, when its fight is over: ten family coins a round won.</summary>
        [Route("game.teamHandler.drawTeamReward")]
        private JsonObject FightGroupReward(GameSession session, JsonObject body)
        {
            PlayerState p = session.Player;
            FamilyState f = MyFamily(session);
            if (f == null) return FamNoFamily();
            int groupId = MyFightGroup(f, p.Uid);
            if (groupId == 0) return Fail(500, "not in a team");
            FightSettle();
            FightGroup g = f.FightGroups[groupId];
            if (FormNow() < FightEnd(g)) return Fail(4128, "the fight is not over");
            if (g.Rewarded.Contains(p.Uid)) return Fail(4126, "reward already drawn");
            int wins = g.Logs.Count(x => FamI(x["isWin"]) == 1);
            if (wins == 0) return Fail(4127, "no win");
            g.Rewarded.Add(p.Uid);
            JsonObject reply = Ok();
            reply["reward"] = SocialGiveItems(p, new List<int[]> { new[] { 1, 4006, wins * 10 } });
            return reply;
        }

        #endregion
    }
}
