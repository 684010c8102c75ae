// Stand-in for the game's game server: the exchange activity, the recharge activities (hero pay ranking, opening and
// daily recharge totals), the daily jobs' counts and box, eating buns and the share reward. The offers, tiers and rewards come
// from the server's activity tables in Data/Activity (SwapDatas, HeroPayDatas, PayTotalDatas) and GiftDatas; the pay
// totals only from paid orders (ActivityPaid, called by payDone); the player's own counts are kept in player.Data.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class GameRoutes
    {
        private const long SwapActivityMs = 7 * 24 * 3600 * 1000L;   // the exchange runs a week from the player's start
        private const int JobBoxGiftId = 5201, ShareGiftId = 5202;    // GiftDatas rows of the daily jobs' box and the share reward
        private const int EatBreadAP = 50;                            // action points a bun gives
        private const int HeroPayRankCount = 5;                       // RechargeActivityUI.rankItemList
        private const int OpTotalPayKind = 1, DailyPayKind = 2;       // PayTotalDatas.Kind

        // The act a daily job counts, by DailyJobDatas.JobType: 1 a stroll, 2 a world chat, 3 an invasion fight
        private static readonly string[] DailyJobActs = { null, "game.cityHandler.stroll", "game.playerHandler.chatSend", "game.battleHandler.invadeFight" };

        #region 公共

        /// <summary>The flags that show the activities (called by SocialEnterGame): the exchange's end, the hero pay's hero.</summary>
        private static void ActivityEnterGame(PlayerState player)
        {
            if (!player.Player.ContainsKey("swapEndTime")) player.Player["swapEndTime"] = SocialNum(player.Player["regTime"]) + SwapActivityMs;
            JsonNode heroPay = ServerTables.Rows("Activity/HeroPayDatas.unity3d", "HeroPayDatas").Count > 0 ? ServerTables.Rows("Activity/HeroPayDatas.unity3d", "HeroPayDatas")[0] : null;
            player.Daily["heroPayShow"] = heroPay == null ? 0 : (int)SocialNum(heroPay["HeroID"]);
        }

        /// <summary>A paid order's money (called by payDone): kept with its time for the recharge activities; a total-pay tier
        /// reached by it sends its reward by mail.</summary>
        public static void ActivityPaid(PlayerState player, int money)
        {
            long allBefore = ActivityPaidSince(player, 0), todayBefore = ActivityPaidSince(player, ActivityToday());
            SocialList(player.Data, "pays").Add(new JsonObject { ["money"] = money, ["time"] = Now() });
            foreach (JsonNode row in ServerTables.Rows("Activity/PayTotalDatas.unity3d", "PayTotalDatas"))
            {
                long before = SocialNum(row["Kind"]) == DailyPayKind ? todayBefore : allBefore, tier = SocialNum(row["Money"]);
                if (before < tier && before + money >= tier)
                    SendMail(player, 1, (string)row["Title"], "Recharge reward: " + tier, "System", SocialRewardOf((JsonObject)row));
            }
        }

        /// <summary>The money paid since a time (ms).</summary>
        private static long ActivityPaidSince(PlayerState player, long since)
        {
            long sum = 0;
            foreach (JsonNode pay in SocialList(player.Data, "pays"))
            {
                if (SocialNum(pay["time"]) >= since) sum += SocialNum(pay["money"]);
            }
            return sum;
        }

        private static long ActivityToday()
        {
            return new DateTimeOffset(DateTime.Today).ToUnixTimeMilliseconds();
        }

        /// <summary>How many of an item the player has (ItemType numbers, as SocialGive gives them).</summary>
        private static long ActivityCount(PlayerState player, int type, int id)
        {
            switch (type)
            {
                case 1:
                case 4: return id == 4001 ? SocialNum(player.Player["diamond"]) : player.Resource(id);
                case 3: return SocialNum(player.Row("army", "sid", id)["num"]);
                case 6: return SocialNum(player.Row("prop", "pid", id)["num"]);
                case 7: return SocialNum(player.Row("heroSoul", "sid", id)["num"]);
            }
            return 0;
        }

        #endregion

        #region game.activityHandler (exchange)

        private static JsonObject ActivitySwapCounts(PlayerState player)
        {
            if (!(player.Data["swaps"] is JsonObject)) player.Data["swaps"] = new JsonObject();
            return (JsonObject)player.Data["swaps"];
        }

        /// <summary>The offers of the exchange and how often the player took each: {endTime, list:[…]}.</summary>
        [Route("game.activityHandler.swapData")]
        private JsonObject SwapData(GameSession session, JsonObject body)
        {
            PlayerState player = session.Player;
            var list = new JsonArray();
            foreach (JsonNode row in ServerTables.Rows("Activity/SwapDatas.unity3d", "SwapDatas"))
            {
                var item = new JsonObject { ["swapid"] = SocialNum(row["ID"]), ["name"] = (string)row["Name"] };
                item["rewardType"] = SocialNum(row["RewardType"]);
                item["rewardId"] = SocialNum(row["RewardID"]);
                item["rewardNum"] = SocialNum(row["RewardNum"]);
                for (int n = 1; n <= 2; n++)
                {
                    if (SocialNum(row["Source" + n + "Type"]) == 0) continue;
                    item["sourceType" + n] = SocialNum(row["Source" + n + "Type"]);
                    item["sourceId" + n] = SocialNum(row["Source" + n + "ID"]);
                    item["sourceNum" + n] = SocialNum(row["Source" + n + "Num"]);
                }
                item["snum"] = SocialNum(ActivitySwapCounts(player)[SocialNum(row["ID"]).ToString()]);
                item["maxnum"] = SocialNum(row["MaxNum"]);
                list.Add(item);
            }
            JsonObject reply = Ok();
            reply["endTime"] = SocialNum(player.Player["swapEndTime"]);
            reply["list"] = list;
            return reply;
        }

        /// <summary>One exchange while the activity runs and the count allows: takes the sources, gives the reward:
        /// {srcdata:{type,id,newnum}, reward, snum}.</summary>
        [Route("game.activityHandler.swapAction")]
        private JsonObject SwapAction(GameSession session, JsonObject body)
        {
            PlayerState player = session.Player;
            int swapId = Int(body, "swapid");
            JsonObject row = ServerTables.Row("Activity/SwapDatas.unity3d", "SwapDatas", "ID", swapId);
            if (row == null) return Fail(500, "no such exchange");
            if (Now() > SocialNum(player.Player["swapEndTime"])) return Fail(500, "exchange activity closed");
            JsonObject counts = ActivitySwapCounts(player);
            long done = SocialNum(counts[swapId.ToString()]), max = SocialNum(row["MaxNum"]);
            if (max > 0 && done >= max) return Fail(500, "exchange count used up");
            var cost = new JsonObject { ["type"] = new JsonArray(), ["id"] = new JsonArray(), ["num"] = new JsonArray() };
            for (int n = 1; n <= 2; n++)
            {
                int type = (int)SocialNum(row["Source" + n + "Type"]), id = (int)SocialNum(row["Source" + n + "ID"]), num = (int)SocialNum(row["Source" + n + "Num"]);
                if (type == 0) continue;
                if (ActivityCount(player, type, id) < num) return Fail(500, "exchange sources not enough");
                ((JsonArray)cost["type"]).Add(type);
                ((JsonArray)cost["id"]).Add(id);
                ((JsonArray)cost["num"]).Add(-num);
            }
            SocialGive(player, cost);
            var reward = new JsonObject
            {
                ["type"] = new JsonArray(SocialNum(row["RewardType"])), ["id"] = new JsonArray(SocialNum(row["RewardID"])), ["num"] = new JsonArray(SocialNum(row["RewardNum"])),
            };
            SocialGive(player, reward);
            counts[swapId.ToString()] = done + 1;
            var srcdata = new JsonObject { ["type"] = cost["type"].DeepClone(), ["id"] = cost["id"].DeepClone(), ["newnum"] = new JsonArray() };
            for (int i = 0; i < ((JsonArray)cost["type"]).Count; i++)
                ((JsonArray)srcdata["newnum"]).Add(ActivityCount(player, (int)SocialNum(cost["type"][i]), (int)SocialNum(cost["id"][i])));
            JsonObject reply = Ok();
            reply["srcdata"] = srcdata;
            reply["reward"] = reward;
            reply["snum"] = done + 1;
            return reply;
        }

        #endregion

        #region game.activityHandler (recharge activities)

        /// <summary>The hero pay ranking: every player's YuanBao recharged (ten a unit of money), the top ones; the player's
        /// reward so far (HeroPayDatas.Ratio of the reward resource a YuanBao, less what was received):
        /// {myReward:{type,id,num}, rewardInfo:{heroid,top2spirit,top3spirit,ratio}, richList:[{rank,currPay,name}]}.</summary>
        [Route("game.activityHandler.heroPayInfo")]
        private JsonObject HeroPayInfo(GameSession session, JsonObject body)
        {
            JsonArray rows = ServerTables.Rows("Activity/HeroPayDatas.unity3d", "HeroPayDatas");
            if (rows.Count == 0) return Fail(500, "no hero pay activity");
            JsonNode row = rows[0];
            var rich = new List<KeyValuePair<long, string>>();
            foreach (PlayerState other in server.Players.AllPlayers())
            {
                long yb = ActivityPaidSince(other, 0) * 10;
                if (yb > 0) rich.Add(new KeyValuePair<long, string>(yb, (string)other.Player["nick"]));
            }
            rich.Sort((a, b) => b.Key.CompareTo(a.Key));
            var richList = new JsonArray();
            for (int i = 0; i < rich.Count && i < HeroPayRankCount; i++)
                richList.Add(new JsonObject { ["rank"] = i + 1, ["currPay"] = rich[i].Key, ["name"] = rich[i].Value });
            JsonObject reply = Ok();
            reply["myReward"] = ActivityHeroPayReward(session.Player, row);
            reply["rewardInfo"] = new JsonObject
            {
                ["heroid"] = SocialNum(row["HeroID"]), ["top2spirit"] = SocialNum(row["Top2Spirit"]), ["top3spirit"] = SocialNum(row["Top3Spirit"]), ["ratio"] = SocialNum(row["Ratio"]),
            };
            reply["richList"] = richList;
            return reply;
        }

        private static JsonObject ActivityHeroPayReward(PlayerState player, JsonNode row)
        {
            long num = ActivityPaidSince(player, 0) * 10 * SocialNum(row["Ratio"]) - SocialNum(player.Player["heroPayRecv"]);
            return new JsonObject { ["type"] = new JsonArray(SocialNum(row["RewardType"])), ["id"] = new JsonArray(SocialNum(row["RewardID"])), ["num"] = new JsonArray(num) };
        }

        /// <summary>The hero pay reward gathered so far: {reward}.</summary>
        [Route("game.activityHandler.heroPayReward")]
        private JsonObject HeroPayReward(GameSession session, JsonObject body)
        {
            PlayerState player = session.Player;
            JsonArray rows = ServerTables.Rows("Activity/HeroPayDatas.unity3d", "HeroPayDatas");
            if (rows.Count == 0) return Fail(500, "no hero pay activity");
            JsonObject reward = ActivityHeroPayReward(player, rows[0]);
            long num = SocialNum(reward["num"][0]);
            if (num <= 0) return Fail(500, "no hero pay reward");
            SocialGive(player, reward);
            player.Player["heroPayRecv"] = SocialNum(player.Player["heroPayRecv"]) + num;
            JsonObject reply = Ok();
            reply["reward"] = reward;
            return reply;
        }

        private static JsonArray ActivityPayTiers(int kind, bool withTitle)
        {
            var items = new JsonArray();
            foreach (JsonNode row in ServerTables.Rows("Activity/PayTotalDatas.unity3d", "PayTotalDatas"))
            {
                if (SocialNum(row["Kind"]) != kind) continue;
                var item = new JsonObject { ["money"] = SocialNum(row["Money"]), ["reward"] = SocialRewardOf((JsonObject)row) };
                if (withTitle) item["title"] = (string)row["Title"];
                items.Add(item);
            }
            return items;
        }

        /// <summary>The money paid since the player's start and the opening total-pay tiers: {paid, opTotalPay:{items:[{money,reward}]}}.</summary>
        [Route("game.activityHandler.opTotalPayData")]
        private JsonObject OpTotalPayData(GameSession session, JsonObject body)
        {
            JsonObject reply = Ok();
            reply["paid"] = ActivityPaidSince(session.Player, 0);
            reply["opTotalPay"] = new JsonObject { ["items"] = ActivityPayTiers(OpTotalPayKind, false) };
            return reply;
        }

        /// <summary>The money paid today and the daily tiers: {paidTotal, items:[{money,title,reward}]}.</summary>
        [Route("game.activityHandler.dailyPayTotalData")]
        private JsonObject DailyPayTotalData(GameSession session, JsonObject body)
        {
            JsonObject reply = Ok();
            reply["paidTotal"] = ActivityPaidSince(session.Player, ActivityToday());
            reply["items"] = ActivityPayTiers(DailyPayKind, true);
            return reply;
        }

        #endregion

        #region game.activityHandler (daily jobs, buns, share)

        /// <summary>An act the player did (a route answered 200; called by GameService): each daily job that counts it
        /// advances today, up to its JobNum, and the client is told with dailyJobUpdate {jobid, num}.</summary>
        public static void ActivityAct(GameSession session, string route)
        {
            PlayerState player = session.Player;
            foreach (JsonNode row in SocialActivityRows(1008))
            {
                long type = SocialNum(row["JobType"]), jobId = SocialRowKey(1008, row), num = SocialJobNum(player, jobId);
                if (type <= 0 || type >= DailyJobActs.Length || DailyJobActs[type] != route || num >= SocialNum(row["JobNum"])) continue;
                if (!(player.Daily["jobs"] is JsonObject)) player.Daily["jobs"] = new JsonObject();
                player.Daily["jobs"][jobId.ToString()] = num + 1;
                session.Push(new JsonObject { ["event"] = "dailyJobUpdate", ["code"] = 200, ["jobid"] = jobId, ["num"] = num + 1 });
            }
        }

        /// <summary>The daily jobs' box once every job's reward was received today: {reward}.</summary>
        [Route("game.activityHandler.jobBoxReward")]
        private JsonObject JobBoxReward(GameSession session, JsonObject body)
        {
            PlayerState player = session.Player;
            if (SocialNum(player.Daily["jobBoxRecv"]) == 1) return Fail(500, "job box already received today");
            foreach (JsonNode row in SocialActivityRows(1008))
            {
                if (!SocialContains(SocialReceived(player, 1008), SocialRowKey(1008, row))) return Fail(500, "daily jobs not finished");
            }
            player.Daily["jobBoxRecv"] = 1;
            return SocialGiveReply(player, SocialGift(JobBoxGiftId));
        }

        /// <summary>A bun while they are served, once a day: action points {ap}.</summary>
        [Route("game.activityHandler.eatBread")]
        private JsonObject EatBread(GameSession session, JsonObject body)
        {
            JsonObject daily = session.Player.Daily;
            if (SocialNum(daily["eatbread_isopen"]) != 1) return Fail(500, "buns not served now");
            if (SocialNum(daily["eatbread_isrecv"]) == 1) return Fail(500, "bun already eaten today");
            RefreshAP(session, body);
            JsonObject p = session.Player.Player;
            p["apValue"] = CityRules.Num(p["apValue"]) + EatBreadAP;
            daily["eatbread_isrecv"] = 1;
            JsonObject reply = Ok();
            reply["ap"] = (double)p["apValue"];
            return reply;
        }

        /// <summary>The share reward, once a day (daily.nShare): {reward}.</summary>
        [Route("game.activityHandler.shareGameReward")]
        private JsonObject ShareGameReward(GameSession session, JsonObject body)
        {
            PlayerState player = session.Player;
            if (SocialNum(player.Daily["nShare"]) > 0) return Fail(500, "share reward already gained today");
            player.Daily["nShare"] = 1;
            return SocialGiveReply(player, SocialGift(ShareGiftId));
        }

        #endregion
    }
}
