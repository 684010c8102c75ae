// Stand-in for the game's game server: buying action points, naming the lord, and using props.
using System;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class GameRoutes
    {
        private const int ApBuyPrice = 20;          // Constant.BUY_AP_PRICE_PARAM: the n-th buy of a day costs n × 20 diamonds
        private const int ApBuyAmount = 50;         // action points a buy gives
        private const int ApBuyDailyTimes = 3;      // buys a day, plus VipDatas.ApBuyPlus
        private const int NickMaxLength = 12;
        private static readonly string[] NickFamilies = { "Zhao", "Qian", "Sun", "Li", "Zhou", "Wu", "Zheng", "Wang", "Ma", "Huang" };
        private static readonly string[] NickGivens = { "Yun", "Fei", "Chao", "Meng", "Ping", "Zhong", "Xuan", "Kang", "Bo", "Lin" };

        #region game.playerHandler

        /// <summary>Buys action points with diamonds (Player.BuyAP).</summary>
        [Route("game.playerHandler.restoreAP")]
        private JsonObject RestoreAP(GameSession session, JsonObject body)
        {
            PlayerState p = session.Player;
            int times = CityRules.Int(p.Daily["apBuyTimes"]);
            JsonObject vip = ServerTables.Row("VipDatas.unity3d", "VipDatas", "VIP", CityRules.Int(p.Player["vip"]));
            if (times >= ApBuyDailyTimes + CityRules.Int(vip?["ApBuyPlus"])) return Fail(CodeVipLimit, "no more buys today");
            int cost = (times + 1) * ApBuyPrice;
            if (CityRules.Diamond(p) < cost) return Fail(4051, "diamond not enough");
            RefreshAP(session, body);
            CityRules.SetDiamond(p, CityRules.Diamond(p) - cost);
            p.Daily["apBuyTimes"] = times + 1;
            p.Player["apValue"] = CityRules.Num(p.Player["apValue"]) + ApBuyAmount;
            JsonObject reply = Ok();
            reply["newAPValue"] = CityRules.Num(p.Player["apValue"]);
            reply["newAPTime"] = (long)CityRules.Num(p.Player["apTime"]);
            reply["buyTimes"] = times + 1;
            reply["newDiamond"] = CityRules.Diamond(p);
            return reply;
        }

        /// <summary>The free naming (the tutorial's, before any rename); later names need a rename card.</summary>
        [Route("game.playerHandler.rename")]
        private JsonObject Rename(GameSession session, JsonObject body)
        {
            PlayerState p = session.Player;
            if (CityRules.Int(p.Player["renameNum"]) > 0) return Fail(500, "a rename card is needed");
            return SetNick(p, (string)body["name"]) ?? Ok();
        }

        [Route("game.playerHandler.randomName")]
        private JsonObject RandomName(GameSession session, JsonObject body)
        {
            JsonObject reply = Ok();
            reply["name"] = NickFamilies[CityRules.Rand.Next(NickFamilies.Length)] + " " + NickGivens[CityRules.Rand.Next(NickGivens.Length)];
            return reply;
        }

        /// <summary>Sets the nick; a refusal, or null when done.</summary>
        private static JsonObject SetNick(PlayerState p, string nick)
        {
            nick = (nick ?? "").Trim();
            if (nick.Length == 0 || nick.Length > NickMaxLength) return Fail(7020, "name not allowed");
            p.Player["nick"] = nick;
            p.Player["renameNum"] = CityRules.Int(p.Player["renameNum"]) + 1;
            return null;
        }

        #endregion

        #region game.propHandler

        /// <summary>Takes useNum props of the effect (PropDatas.Effect) from the player; a refusal, or null when taken.</summary>
        private static JsonObject TakeProp(PlayerState p, JsonObject body, int effect, out JsonObject row, out int useNum)
        {
            int pid = Int(body, "propID");
            useNum = body["useNum"] == null ? 1 : CityRules.Int(body["useNum"]);
            row = CityRules.PropRow(pid);
            if (row == null || CityRules.Int(row["Effect"]) != effect || useNum <= 0) return Fail(4050, "invalid prop");
            if (CityRules.PropCount(p, pid) < useNum) return Fail(4057, "prop not enough");
            CityRules.SetPropCount(p, pid, CityRules.PropCount(p, pid) - useNum);
            return null;
        }

        private static JsonObject PropReply(PlayerState p, JsonObject body)
        {
            JsonObject reply = Ok();
            reply["propNum"] = CityRules.PropCount(p, Int(body, "propID"));
            return reply;
        }

        /// <summary>Ham: action points, Value each.</summary>
        [Route("game.propHandler.useHam")]
        private JsonObject UseHam(GameSession session, JsonObject body)
        {
            PlayerState p = session.Player;
            JsonObject row; int useNum;
            JsonObject refused = TakeProp(p, body, 1, out row, out useNum);
            if (refused != null) return refused;
            RefreshAP(session, body);
            int ap = CityRules.Int(row["Value"]) * useNum;
            p.Player["apValue"] = CityRules.Num(p.Player["apValue"]) + ap;
            JsonObject reply = PropReply(p, body);
            reply["reward"] = CityRules.Reward(5, 0, ap);
            return reply;
        }

        /// <summary>Recruit order: civilians, Value each.</summary>
        [Route("game.propHandler.useRecruitOrder")]
        private JsonObject UseRecruitOrder(GameSession session, JsonObject body)
        {
            PlayerState p = session.Player;
            JsonObject row; int useNum;
            JsonObject refused = TakeProp(p, body, 2, out row, out useNum);
            if (refused != null) return refused;
            p.ChangeResource(Civilian, CityRules.Int(row["Value"]) * useNum);
            JsonObject reply = PropReply(p, body);
            reply["res"] = CityRules.ResList(p, new[] { Civilian });
            return reply;
        }

        /// <summary>No-war card: protection from attack for Value hours each (plus VipDatas.ProtectHourPlus), from now or the current end.</summary>
        [Route("game.propHandler.useNowarCard")]
        private JsonObject UseNowarCard(GameSession session, JsonObject body)
        {
            PlayerState p = session.Player;
            JsonObject row; int useNum;
            JsonObject refused = TakeProp(p, body, 3, out row, out useNum);
            if (refused != null) return refused;
            JsonObject vip = ServerTables.Row("VipDatas.unity3d", "VipDatas", "VIP", CityRules.Int(p.Player["vip"]));
            long from = Math.Max(Now(), (long)CityRules.Num(p.Player["outPkTime"]));
            long end = from + (CityRules.Int(row["Value"]) + CityRules.Int(vip?["ProtectHourPlus"])) * useNum * 3600000L;
            p.Player["outPkTime"] = end;
            JsonObject reply = PropReply(p, body);
            reply["outPkTime"] = end;
            return reply;
        }

        /// <summary>Resource box: a resource picked by ResourceDatas.PickupWeight (unlocked at the city level), PickupNum × Value.</summary>
        [Route("game.propHandler.openResBox")]
        private JsonObject OpenResBox(GameSession session, JsonObject body)
        {
            PlayerState p = session.Player;
            int cityLevel = CityRules.Int(p.Player["cityLevel"]);
            JsonObject res = CityRules.PickWeighted(ServerTables.Rows("ResourceDatas.unity3d", "ResourceDatas"), "PickupWeight", r => CityRules.Int(r["CityLevel"]) <= cityLevel);
            if (res == null) return Fail(500, "empty box");
            body["useNum"] = 1;
            JsonObject row; int useNum;
            JsonObject refused = TakeProp(p, body, 5, out row, out useNum);
            if (refused != null) return refused;
            int num = Math.Max(1, CityRules.Roll((string)res["PickupNum"])) * Math.Max(1, CityRules.Int(row["Value"]));
            p.ChangeResource(CityRules.Int(res["ID"]), num);
            JsonObject reply = PropReply(p, body);
            reply["reward"] = CityRules.Reward(1, CityRules.Int(res["ID"]), num);
            return reply;
        }

        /// <summary>Rename card: a new nick for one card (InputNameUI reads the cards left as "num").</summary>
        [Route("game.propHandler.useRenameCard")]
        private JsonObject UseRenameCard(GameSession session, JsonObject body)
        {
            PlayerState p = session.Player;
            string nick = ((string)body["newNick"] ?? "").Trim();
            if (nick.Length == 0 || nick.Length > NickMaxLength) return Fail(7020, "name not allowed");
            JsonObject row; int useNum;
            body["useNum"] = 1;
            JsonObject refused = TakeProp(p, body, 6, out row, out useNum);
            if (refused != null) return refused;
            SetNick(p, nick);
            JsonObject reply = Ok();
            reply["num"] = CityRules.PropCount(p, Int(body, "propID"));
            return reply;
        }

        /// <summary>Transfer order (Effect 7): moves the city to another NPC city of the world map.</summary>
        [Route("game.propHandler.useTransferOrder")]
        private JsonObject UseTransferOrder(GameSession session, JsonObject body)
        {
            PlayerState p = session.Player;
            int cityID = Int(body, "cityID");
            if (ServerTables.Row("NPCCityDatas.unity3d", "NPCCityDatas", "ID", cityID) == null || cityID == CityRules.Int(p.Player["cityNO"]))
                return Fail(500, "cannot move there");
            JsonObject row; int useNum;
            body["useNum"] = 1;
            JsonObject refused = TakeProp(p, body, 7, out row, out useNum);
            if (refused != null) return refused;
            p.Player["cityNO"] = cityID;
            JsonObject reply = PropReply(p, body);
            reply["cityID"] = cityID;
            return reply;
        }

        #endregion
    }
}
