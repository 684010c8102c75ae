// Stand-in for the game's game server: the route handlers. Each [Route] method takes the session and the
// request body and returns the reply, computed from the player's state kept in memory.
using System;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class GameRoutes
    {
        private readonly StandInServer server;

        public GameRoutes(StandInServer server)
        {
            this.server = server;
        }

        private static JsonObject Ok()
        {
            return new JsonObject { ["code"] = 200 };
        }

        private static JsonObject Fail(int code, string msg)
        {
            return new JsonObject { ["code"] = code, ["msg"] = msg };
        }

        private static long Now()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        private static int Int(JsonObject body, string key)
        {
            JsonNode node = body[key];
            if (node == null) return 0;
            return node.GetValueKind() == System.Text.Json.JsonValueKind.String ? int.Parse((string)node) : (int)(double)node;
        }

        #region connector.entryHandler

        [Route("connector.entryHandler.initMsgID")]
        private JsonObject InitMsgID(GameSession session, JsonObject body)
        {
            return Ok();
        }

        [Route("connector.entryHandler.getServerTime")]
        private JsonObject GetServerTime(GameSession session, JsonObject body)
        {
            JsonObject reply = Ok();
            reply["serverTime"] = Now();
            return reply;
        }

        [Route("connector.entryHandler.enterGame")]
        [Route("connector.entryHandler.reEnterGame")]
        private JsonObject EnterGame(GameSession session, JsonObject body)
        {
            int uid = Int(body, "uid");
            Account account = server.Players.FindAccountByUid(uid);
            if (account == null || account.Token == null || account.Token != (string)body["token"])
                return Fail(1002, "token invalid");
            PlayerState player = server.Players.FindPlayer(uid);
            session.Player = player;
            player.Session = session;
            SocialEnterGame(player);
            JsonObject reply = (JsonObject)player.Data.DeepClone();
            reply["code"] = 200;
            reply["serverTime"] = Now();
            return reply;
        }

        #endregion

        /// <summary>The payDone push for an order a test marked paid: the YuanBao (Number) of its payid's RechargeDatas row, as
        /// VIP experience too, and its money (Price).</summary>
        public void PayDone(PayOrder order)
        {
            lock (server.Players)
            {
                PlayerState player = server.Players.FindPlayer(order.Uid);
                JsonObject row = ServerTables.Row("RechargeDatas.unity3d", "RechargeDatas", "ID", order.PayId);
                int money = (int)SocialNum(row?["Price"]), yuanBao = (int)SocialNum(row?["Number"]);
                JsonObject p = player.Player;
                p["diamond"] = (int)p["diamond"] + yuanBao;
                p["vipExp"] = (int)p["vipExp"] + yuanBao;
                p["payTotal"] = (int)p["payTotal"] + money;
                SocialPaid(player, order.PayId);
                ActivityPaid(player, money);
                if (player.Session == null) return;
                player.Session.Push(new JsonObject
                {
                    ["event"] = "payDone", ["code"] = 200,
                    ["detail"] = new JsonObject
                    {
                        ["userYB"] = (int)p["diamond"], ["vip"] = (int)p["vip"], ["vipExp"] = (int)p["vipExp"],
                        ["monthCardDays"] = (int)p["monthCardDays"], ["nSuperMCard"] = (int)p["nSuperMCard"], ["payid"] = order.PayId,
                    },
                });
            }
        }
    }
}
