// Stand-in for the game's game server: the routes the first minutes in the city call (the start's part).
using System;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class GameRoutes
    {
        private const long ApRecoverMs = 360 * 1000L;   // one action point each 6 minutes (Constant.AP_RECOVER_INTERVAL)
        private const int ApMax = 100;                  // Constant.AP_MAX, plus 5 a VIP level (VipDatas.ApPlus)

        /// <summary>The action points recovered since apTime, up to the limit; a point is due within its period's last second,
        /// as the client keeps whole seconds of apTime (Player.Update).</summary>
        [Route("game.playerHandler.refreshAP")]
        private JsonObject RefreshAP(GameSession session, JsonObject body)
        {
            JsonObject p = session.Player.Player;
            long now = Now(), apTime = (long)p["apTime"];
            double ap = (double)p["apValue"];
            int limit = ApMax + 5 * (int)p["vip"];
            long recovered = Math.Max(0L, (now - apTime + 999) / ApRecoverMs);
            if (ap + recovered >= limit)
            {
                ap = Math.Max(ap, limit);
                apTime = now;
            }
            else
            {
                ap += recovered;
                apTime += recovered * ApRecoverMs;
            }
            p["apValue"] = ap;
            p["apTime"] = apTime;
            JsonObject reply = Ok();
            reply["lastAPValue"] = ap;
            reply["lastAPTime"] = apTime;
            reply["serverTime"] = now;
            return reply;
        }
    }
}
