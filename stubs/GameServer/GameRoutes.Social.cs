// Stand-in for the game's game server: story tasks, tutorial progress, activities and daily rewards, VIP gifts,
// gift bags and month cards (the Social area). Rules and rewards come from the shipped tables (GiftDatas, TaskDatas,
// Activity/*, TargetDatas, VipDatas, RechargeDatas); the player's own progress is kept in player.Data.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class GameRoutes
    {
        private const int CodeSilent = 600;           // NetworkManager.CODE_Silent: refused, the page shows its own message
        private const int MonthCardPayId = 1, SuperMonthCardPayId = 2;   // Constant.MONTH_CARD_RECHARGE_ID / ID2
        private const int GrowFundActivity = 1006, GrowFundVip = 3, GrowFundPrice = 500;   // the grow fund: bought with YuanBao from VIP 3
        private const int LoginRewardActivity = 1002;   // the login reward: LoginRewardDatas Day n once the player has come n days

        #region 公共

        /// <summary>A number kept in the JSON state or a request (int, double or numeric string); 0 when missing.</summary>
        private static long SocialNum(JsonNode node)
        {
            if (node == null) return 0;
            string s = node.GetValueKind() == JsonValueKind.String ? node.GetValue<string>() : node.ToJsonString();
            if (s == "true") return 1;
            double d;
            return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? (long)d : 0;
        }

        /// <summary>The keys this area keeps in the player's state, made when missing (called by enterGame).</summary>
        private static void SocialEnterGame(PlayerState player)
        {
            JsonObject p = player.Player;
            if (!p.ContainsKey("olRwID")) p["olRwID"] = 0;
            if (!p.ContainsKey("olRwTime")) p["olRwTime"] = SocialNum(p["regTime"]);
            if (!p.ContainsKey("newTarget")) p["newTarget"] = false;
            string today = DateTime.Today.ToString("yyyy-MM-dd");
            if ((string)p["loginDay"] != today)
            {
                p["loginDay"] = today;
                p["loginDays"] = (int)SocialNum(p["loginDays"]) + 1;
            }
            if (!player.Data.ContainsKey("vipGift")) player.Data["vipGift"] = new JsonArray();
            if (!player.Data.ContainsKey("task"))
            {
                var tasks = new JsonArray();
                foreach (JsonNode row in ServerTables.Rows("Task/TaskDatas.unity3d", "TaskDatas"))
                {
                    if (SocialNum(row["Pretask"]) == 0) tasks.Add(new JsonObject { ["tid"] = (int)SocialNum(row["ID"]), ["state"] = 0 });
                }
                player.Data["task"] = tasks;
            }
            ActivityEnterGame(player);
        }

        /// <summary>A reward {type:[], id:[], num:[]} from a table row: Reward{n}Type/Reward{n}ID/Reward{n}Num (GiftDatas) or Reward{n}Type/Reward{n}/Reward{n}Count (activity tables).</summary>
        private static JsonObject SocialRewardOf(JsonObject row)
        {
            var reward = new JsonObject { ["type"] = new JsonArray(), ["id"] = new JsonArray(), ["num"] = new JsonArray() };
            for (int n = 1; row != null && n <= 5; n++)
            {
                long type = SocialNum(row["Reward" + n + "Type"]);
                if (type == 0) continue;
                ((JsonArray)reward["type"]).Add(type);
                ((JsonArray)reward["id"]).Add(SocialNum(row["Reward" + n + "ID"] ?? row["Reward" + n]));
                ((JsonArray)reward["num"]).Add(SocialNum(row["Reward" + n + "Num"] ?? row["Reward" + n + "Count"]));
            }
            return reward;
        }

        private static JsonObject SocialGift(long giftId)
        {
            return SocialRewardOf(ServerTables.Row("GiftDatas.unity3d", "GiftDatas", "ID", (int)giftId));
        }

        /// <summary>Gives a reward to the player's state, as ItemHelper.ReceiveItems does on the client (ItemType numbers).</summary>
        public static void SocialGive(PlayerState player, JsonObject reward)
        {
            JsonArray types = (JsonArray)reward["type"], ids = (JsonArray)reward["id"], nums = (JsonArray)reward["num"];
            JsonObject p = player.Player;
            for (int i = 0; i < types.Count; i++)
            {
                int type = (int)SocialNum(types[i]), id = (int)SocialNum(ids[i]), num = (int)SocialNum(nums[i]);
                switch (type)
                {
                    case 1:
                    case 4:
                        if (id == 4001) p["diamond"] = (int)SocialNum(p["diamond"]) + num;   // ResourceId.Diamond is player.diamond
                        else player.ChangeResource(id, num);
                        break;
                    case 2:
                        if (!SocialHas(player, "heros", "heroid", id))
                            ((JsonArray)player.Data["heros"]).Add(new JsonObject { ["heroid"] = id, ["herolv"] = 1, ["armyid"] = 0, ["bid"] = 0, ["sForce"] = 0, ["sLeader"] = 0, ["sWisdom"] = 0, ["busy"] = 0 });
                        break;
                    case 3: SocialAdd(player.Row("army", "sid", id), "num", num); break;
                    case 5: p["apValue"] = (double)SocialNum(p["apValue"]) + num; break;
                    case 6: SocialAdd(player.Row("prop", "pid", id), "num", num); break;
                    case 7: SocialAdd(player.Row("heroSoul", "sid", id), "num", num); break;
                    case 8: p["vip"] = Math.Max((int)SocialNum(p["vip"]), num); break;
                    case 9: p["vipExp"] = (int)SocialNum(p["vipExp"]) + num; break;
                }
            }
        }

        /// <summary>Gives rewards listed as {type, id, num} and returns them as the client's reward object.</summary>
        private static JsonObject SocialGiveItems(PlayerState player, List<int[]> items)
        {
            var reward = new JsonObject { ["type"] = new JsonArray(), ["id"] = new JsonArray(), ["num"] = new JsonArray() };
            foreach (int[] it in items)
            {
                ((JsonArray)reward["type"]).Add(it[0]);
                ((JsonArray)reward["id"]).Add(it[1]);
                ((JsonArray)reward["num"]).Add(it[2]);
            }
            SocialGive(player, reward);
            return reward;
        }

        /// <summary>Gives a reward and replies {reward}.</summary>
        private static JsonObject SocialGiveReply(PlayerState player, JsonObject reward)
        {
            SocialGive(player, reward);
            JsonObject reply = Ok();
            reply["reward"] = reward;
            return reply;
        }

        private static void SocialAdd(JsonObject row, string key, int delta)
        {
            row[key] = (int)(SocialNum(row[key]) + delta);
        }

        private static bool SocialHas(PlayerState player, string list, string key, long id)
        {
            foreach (JsonNode row in (JsonArray)player.Data[list])
            {
                if (SocialNum(row[key]) == id) return true;
            }
            return false;
        }

        /// <summary>A list kept in the player's state (made when missing).</summary>
        private static JsonArray SocialList(JsonObject owner, string key)
        {
            if (!(owner[key] is JsonArray)) owner[key] = new JsonArray();
            return (JsonArray)owner[key];
        }

        /// <summary>The row of a list in the player's state (made when missing) whose key is id, or null.</summary>
        private static JsonObject SocialFind(PlayerState player, string list, string key, long id)
        {
            foreach (JsonNode row in SocialList(player.Data, list))
            {
                if (SocialNum(row[key]) == id) return (JsonObject)row;
            }
            return null;
        }

        private static bool SocialContains(JsonArray list, long value)
        {
            foreach (JsonNode n in list)
            {
                if (SocialNum(n) == value) return true;
            }
            return false;
        }

        /// <summary>The player's progress on a task target (TaskWatcherCreator's target types); long.MaxValue where the server keeps no count.</summary>
        private static long SocialProgress(PlayerState player, int targetType, int targetId)
        {
            JsonObject p = player.Player;
            switch (targetType)
            {
                case 1: return SocialHas(player, "building", "bid", targetId) ? SocialNum(player.Row("building", "bid", targetId)["Level"]) : 0;
                case 2:
                {
                    int famous = 0;
                    foreach (JsonNode h in (JsonArray)player.Data["heros"])
                    {
                        JsonObject hero = ServerTables.Row("Hero/HeroDatas.unity3d", "HeroDatas", "ID", (int)SocialNum(h["heroid"]));
                        if (hero != null && SocialNum(hero["Quality"]) > 2) famous++;
                    }
                    return famous;
                }
                case 3: return SocialHas(player, "army", "sid", targetId) ? SocialNum(player.Row("army", "sid", targetId)["trainLv"]) : 0;
                case 4: return player.Resource(targetId);
                case 5: return SocialNum(p["subNum"]);
                case 6: return SocialNum(p["cityLevel"]);
                case 7: return SocialNum(p["teamid"]) != 0 ? 1 : 0;
                case 8: return SocialHas(player, "worker", "wid", targetId) ? SocialNum(player.Row("worker", "wid", targetId)["num"]) : 0;
                case 9: return SocialNum(p["nRobberWin"]);
                case 10: return SocialNum(p["nInvadeWin"]);
                case 102: return ((JsonArray)player.Data["heros"]).Count;
            }
            return long.MaxValue;
        }

        #endregion

        #region game.taskHandler

        /// <summary>Hands in a finished task: its reward, resources handed in (target type 4), and the tasks that follow it (push gotNewTask).</summary>
        [Route("game.taskHandler.finishTask")]
        private JsonObject FinishTask(GameSession session, JsonObject body)
        {
            PlayerState player = session.Player;
            int tid = Int(body, "tid");
            JsonObject task = SocialFind(player, "task", "tid", tid);
            JsonObject data = ServerTables.Row("Task/TaskDatas.unity3d", "TaskDatas", "ID", tid);
            if (task == null || data == null) return Fail(500, "no such task");
            int targetType = (int)SocialNum(data["TargetType"]), targetId = (int)SocialNum(data["TargetID"]), targetValue = (int)SocialNum(data["TargetValue"]);
            if (SocialProgress(player, targetType, targetId) < targetValue) return Fail(500, "task not finished");

            JsonObject reply = Ok();
            reply["tid"] = tid;
            if (targetType == 4)
            {
                player.ChangeResource(targetId, -targetValue);
                reply["rid"] = targetId;
                reply["newNums"] = player.Resource(targetId);
            }
            JsonObject reward = SocialGift(SocialNum(data["TaskReward"]));
            SocialGive(player, reward);
            reply["reward"] = reward;
            JsonArray tasks = SocialList(player.Data, "task");
            tasks.Remove(task);

            var added = new JsonArray();
            foreach (JsonNode row in ServerTables.Rows("Task/TaskDatas.unity3d", "TaskDatas"))
            {
                if (SocialNum(row["Pretask"]) != tid) continue;
                tasks.Add(new JsonObject { ["tid"] = (int)SocialNum(row["ID"]), ["state"] = 0 });
                added.Add(new JsonObject { ["tid"] = (int)SocialNum(row["ID"]), ["state"] = 0 });
            }
            if (added.Count > 0) session.Push(new JsonObject { ["event"] = "gotNewTask", ["code"] = 200, ["tasks"] = added });
            return reply;
        }

        [Route("game.taskHandler.readTask")]
        private JsonObject ReadTask(GameSession session, JsonObject body)
        {
            int tid = Int(body, "tid");
            JsonObject task = SocialFind(session.Player, "task", "tid", tid);
            if (task == null) return Fail(500, "no such task");
            task["state"] = 1;
            JsonObject reply = Ok();
            reply["tid"] = tid;
            return reply;
        }

        #endregion

        #region game.playerHandler (tutorial, VIP gift, gift bag)

        /// <summary>Keeps the tutorial progress (the step id); enterGame returns it as player.tutorial.</summary>
        [Route("game.playerHandler.tutorialUpdate")]
        private JsonObject TutorialUpdate(GameSession session, JsonObject body)
        {
            session.Player.Player["tutorial"] = (string)body["content"] ?? string.Empty;
            return Ok();
        }

        /// <summary>The gift of a VIP level (VipDatas.GiftID), once, for a player at that level or above.</summary>
        [Route("game.playerHandler.vipGiftGet")]
        private JsonObject VipGiftGet(GameSession session, JsonObject body)
        {
            PlayerState player = session.Player;
            int vip = Int(body, "vip");
            JsonObject vipData = ServerTables.Row("VipDatas.unity3d", "VipDatas", "VIP", vip);
            if (vipData == null || SocialNum(player.Player["vip"]) < vip) return Fail(CodeVipLimit, "vip level too low");
            JsonArray gained = SocialList(player.Data, "vipGift");
            foreach (JsonNode g in gained)
            {
                if (SocialNum(g["vip"]) == vip) return Fail(500, "vip gift already gained");
            }
            gained.Add(new JsonObject { ["vip"] = vip });
            return SocialGiveReply(player, SocialGift(SocialNum(vipData["GiftID"])));
        }

        private const int CodeVipLimit = 4003;   // NetworkManager.CODE_FA_VIP_LIMIT

        /// <summary>The gift of a paid gift bag (payGiftIDs {payid, isrecv}), once: RechargeDatas.Gifts, as GiftBagUI shows it.</summary>
        [Route("game.playerHandler.payGiftRecv")]
        private JsonObject PayGiftRecv(GameSession session, JsonObject body)
        {
            PlayerState player = session.Player;
            int payId = Int(body, "payid");
            JsonObject bag = null;
            foreach (JsonNode g in SocialList(player.Player, "payGiftIDs"))
            {
                if (SocialNum(g["payid"]) == payId) bag = (JsonObject)g;
            }
            if (bag == null) return Fail(500, "gift bag not paid");
            if (SocialNum(bag["isrecv"]) == 1) return Fail(500, "gift bag already received");
            bag["isrecv"] = 1;
            return SocialGiveReply(player, SocialGift(SocialNum(ServerTables.Row("RechargeDatas.unity3d", "RechargeDatas", "ID", payId)?["Gifts"])));
        }

        /// <summary>What a paid order (payDone) gives besides its YuanBao: the month cards' days, a gift bag to receive,
        /// the first-pay record (paidPayid) and the VIP level its experience reaches (VipDatas.VIPExp).</summary>
        public static void SocialPaid(PlayerState player, int payId)
        {
            JsonObject p = player.Player;
            JsonObject data = ServerTables.Row("RechargeDatas.unity3d", "RechargeDatas", "ID", payId);
            if (payId == MonthCardPayId) p["monthCardDays"] = (int)SocialNum(p["monthCardDays"]) + 30;
            else if (payId == SuperMonthCardPayId) p["nSuperMCard"] = (int)SocialNum(p["nSuperMCard"]) + 30;
            else if (data != null && SocialNum(data["Gifts"]) != 0) SocialList(p, "payGiftIDs").Add(new JsonObject { ["payid"] = payId, ["isrecv"] = 0 });
            JsonArray paid = SocialList(p, "paidPayid");
            bool first = true;
            foreach (JsonNode n in paid) first &= SocialNum(n["payid"]) != payId;
            if (first) paid.Add(new JsonObject { ["payid"] = payId });
            foreach (JsonNode row in ServerTables.Rows("VipDatas.unity3d", "VipDatas"))
            {
                if (SocialNum(p["vipExp"]) >= SocialNum(row["VIPExp"])) p["vip"] = (int)Math.Max(SocialNum(p["vip"]), SocialNum(row["VIP"]));
            }
        }

        #endregion

        #region game.activityHandler

        /// <summary>The rows of an activity's reward table, in the order ActivityUI lists them.</summary>
        private static JsonArray SocialActivityRows(int actid)
        {
            switch (actid)
            {
                case 1001: return ServerTables.Rows("Activity/OnlineRewardDatas.unity3d", "OnlineRewardDatas");
                case LoginRewardActivity: return ServerTables.Rows("Activity/LoginRewardDatas.unity3d", "LoginRewardDatas");
                case 1005: return ServerTables.Rows("Activity/CityLevelUpRewardDatas.unity3d", "CityLevelUpRewardDatas");
                case GrowFundActivity: return ServerTables.Rows("Activity/GrowFundDatas.unity3d", "GrowFundDatas");
                case 1007: return ServerTables.Rows("Activity/HeroLevelRewardDatas.unity3d", "HeroLevelRewardDatas");
                case 1008: return ServerTables.Rows("Activity/DailyJobDatas.unity3d", "DailyJobDatas");
            }
            return new JsonArray();
        }

        /// <summary>The rewards already received of an activity (1002, 1005-1007: player.actRecv; 1008 daily jobs: daily.jobRecv).</summary>
        private static JsonArray SocialReceived(PlayerState player, int actid)
        {
            if (actid == 1008) return SocialList(player.Daily, "jobRecv");
            if (!(player.Player["actRecv"] is JsonObject)) player.Player["actRecv"] = new JsonObject();
            return SocialList((JsonObject)player.Player["actRecv"], actid.ToString());
        }

        /// <summary>The key of a reward row: Level for city-level reward and grow fund, JobId for daily jobs, Day for the login
        /// reward, else ID.</summary>
        private static long SocialRowKey(int actid, JsonNode row)
        {
            return SocialNum(actid == 1005 || actid == GrowFundActivity ? row["Level"] : actid == 1008 ? row["JobId"] : actid == LoginRewardActivity ? row["Day"] : row["ID"]);
        }

        /// <summary>ActivityState of a reward row: 0 wait, 1 can be received, 2 received.</summary>
        private static int SocialRowState(PlayerState player, int actid, JsonNode row)
        {
            JsonObject p = player.Player;
            long key = SocialRowKey(actid, row);
            if (actid == 1001)
            {
                long last = SocialNum(p["olRwID"]);
                if (key <= last) return 2;
                long next = long.MaxValue;
                foreach (JsonNode r in SocialActivityRows(1001)) if (SocialNum(r["ID"]) > last) next = Math.Min(next, SocialNum(r["ID"]));
                return key == next && Now() - SocialNum(p["olRwTime"]) >= SocialNum(row["OnlineSecond"]) * 1000 ? 1 : 0;
            }
            if (SocialContains(SocialReceived(player, actid), key)) return 2;
            bool done = false;
            switch (actid)
            {
                case 1005: done = SocialNum(p["cityLevel"]) >= key; break;
                case LoginRewardActivity: done = SocialNum(p["loginDays"]) >= key; break;
                case GrowFundActivity: done = SocialNum(p["buyGrowFund"]) == 1 && SocialNum(p["cityLevel"]) >= key; break;
                case 1007:   // a combo of heroes ("2001,2003"), all gained and at Level
                    done = true;
                    foreach (string h in ((string)row["Hero"] ?? string.Empty).Split(','))
                    {
                        int heroId = (int)SocialNum(JsonValue.Create(h.Trim()));
                        done &= SocialHas(player, "heros", "heroid", heroId) && SocialNum(player.Row("heros", "heroid", heroId)["herolv"]) >= SocialNum(row["Level"]);
                    }
                    break;
                case 1008: done = SocialJobNum(player, key) >= SocialNum(row["JobNum"]); break;
            }
            return done ? 1 : 0;
        }

        private static long SocialJobNum(PlayerState player, long jobId)
        {
            return player.Daily["jobs"] is JsonObject jobs ? SocialNum(jobs[jobId.ToString()]) : 0;
        }

        /// <summary>The state of each reward of an activity: {status:[…]} in table order, and the daily jobs' counts {nums:[…]}.</summary>
        [Route("game.activityHandler.activityFinish")]
        private JsonObject ActivityFinish(GameSession session, JsonObject body)
        {
            int actid = Int(body, "actid");
            JsonArray rows = SocialActivityRows(actid);
            if (rows.Count == 0) return Fail(500, "no such activity");
            var status = new JsonArray();
            var nums = new JsonArray();
            foreach (JsonNode row in rows)
            {
                status.Add(SocialRowState(session.Player, actid, row));
                if (actid == 1008) nums.Add(SocialJobNum(session.Player, SocialRowKey(actid, row)));
            }
            JsonObject reply = Ok();
            reply["status"] = status;
            if (actid == 1008) reply["nums"] = nums;
            return reply;
        }

        /// <summary>Gives the reward of a finished row and marks it received.</summary>
        private JsonObject SocialActivityGive(PlayerState player, int actid, JsonNode row)
        {
            if (SocialRowState(player, actid, row) != 1) return Fail(500, "reward not available");
            if (actid != 1001) SocialReceived(player, actid).Add(SocialRowKey(actid, row));
            return SocialGiveReply(player, SocialRewardOf((JsonObject)row));
        }

        /// <summary>actid carries the row: its Level for city-level reward (1005), its ID for hero level (1007); the grow fund's
        /// activity id (1006) takes its lowest level reached, the fund's levels being those of the city-level reward; the login
        /// reward's (1002) its lowest day reached.</summary>
        [Route("game.activityHandler.activityReward")]
        private JsonObject ActivityReward(GameSession session, JsonObject body)
        {
            int key = Int(body, "actid");
            bool inTurn = key == GrowFundActivity || key == LoginRewardActivity;
            foreach (int actid in inTurn ? new[] { key } : new[] { 1005, 1007 })
            {
                foreach (JsonNode row in SocialActivityRows(actid))
                {
                    if ((inTurn || SocialRowKey(actid, row) == key) && SocialRowState(session.Player, actid, row) == 1)
                        return SocialActivityGive(session.Player, actid, row);
                }
            }
            return Fail(500, "reward not available");
        }

        /// <summary>The grow fund, once, for GrowFundPrice YuanBao at VIP GrowFundVip or above; then each GrowFundDatas level the
        /// city reaches can be received: {diamond, buyGrowFund}.</summary>
        [Route("game.activityHandler.buyGrowFund")]
        private JsonObject BuyGrowFund(GameSession session, JsonObject body)
        {
            JsonObject p = session.Player.Player;
            if (SocialNum(p["buyGrowFund"]) == 1) return Fail(500, "The grow fund is already bought.");
            if (SocialNum(p["vip"]) < GrowFundVip) return Fail(CodeVipLimit, "The grow fund needs VIP " + GrowFundVip + ".");
            if (SocialNum(p["diamond"]) < GrowFundPrice) return Fail(4051, "The grow fund costs " + GrowFundPrice + " YuanBao.");
            p["diamond"] = (int)SocialNum(p["diamond"]) - GrowFundPrice;
            p["buyGrowFund"] = 1;
            JsonObject reply = Ok();
            reply["diamond"] = (int)SocialNum(p["diamond"]);
            reply["buyGrowFund"] = 1;
            return reply;
        }

        /// <summary>The next online reward once its time has passed; the count starts again from now: {reward, olRwID (the next one), olRwTime}.</summary>
        [Route("game.activityHandler.onlineReward")]
        private JsonObject OnlineReward(GameSession session, JsonObject body)
        {
            PlayerState player = session.Player;
            foreach (JsonNode row in SocialActivityRows(1001))
            {
                if (SocialRowState(player, 1001, row) != 1) continue;
                JsonObject reply = SocialActivityGive(player, 1001, row);
                long id = SocialNum(row["ID"]), now = Now();
                player.Player["olRwID"] = (int)id;
                player.Player["olRwTime"] = now;
                reply["olRwID"] = (int)id + 1;
                reply["olRwTime"] = now;
                return reply;
            }
            return Fail(500, "online reward not available");
        }

        /// <summary>The reward of a daily job done today (daily.jobs counts).</summary>
        [Route("game.activityHandler.jobReward")]
        private JsonObject JobReward(GameSession session, JsonObject body)
        {
            JsonObject row = ServerTables.Row("Activity/DailyJobDatas.unity3d", "DailyJobDatas", "JobId", Int(body, "jobid"));
            return row == null ? Fail(500, "no such job") : SocialActivityGive(session.Player, 1008, row);
        }

        /// <summary>The guide targets (TargetDatas 1001: hero count, famous hero count, city level) reached: their gift, once.</summary>
        [Route("game.activityHandler.newTargetReward")]
        private JsonObject NewTargetReward(GameSession session, JsonObject body)
        {
            PlayerState player = session.Player;
            JsonObject target = ServerTables.Row("TargetDatas.unity3d", "TargetDatas", "ID", 1001);
            if (target == null || SocialNum(player.Player["newTarget"]) == 1) return Fail(500, "guide reward already gained");
            int[] watcherType = { 0, 102, 2, 6 };   // GuideTargetTaskItem.Reset: 1 heroes, 2 famous heroes, 3 court level
            for (int n = 1; n <= 3; n++)
            {
                int type = (int)SocialNum(target["Target" + n]);
                if (type >= 1 && type <= 3 && SocialProgress(player, watcherType[type], 0) < SocialNum(target["Target" + n + "Value"]))
                    return Fail(500, "guide targets not reached");
            }
            player.Player["newTarget"] = true;
            return SocialGiveReply(player, SocialGift(SocialNum(target["RewardGift"])));
        }

        /// <summary>Today's month-card YuanBao (RechargeDatas row 1: Rebate a day) while the card has days left: {diamond}.</summary>
        [Route("game.activityHandler.monthCardRecv")]
        private JsonObject MonthCardRecv(GameSession session, JsonObject body)
        {
            PlayerState player = session.Player;
            if (SocialNum(player.Player["monthCardDays"]) <= 0) return Fail(500, "no month card");
            if (SocialNum(player.Daily["monthCardRecv"]) == 1) return Fail(500, "month card already received today");
            int diamond = (int)SocialNum(ServerTables.Row("RechargeDatas.unity3d", "RechargeDatas", "ID", MonthCardPayId)?["Rebate"]);
            player.Daily["monthCardRecv"] = 1;
            player.Player["diamond"] = (int)SocialNum(player.Player["diamond"]) + diamond;
            JsonObject reply = Ok();
            reply["diamond"] = diamond;
            return reply;
        }

        /// <summary>Today's super-month-card gift (RechargeDatas row 2: DailyGiftID) while the card has days left: {reward}.</summary>
        [Route("game.activityHandler.superMCardRecv")]
        private JsonObject SuperMonthCardRecv(GameSession session, JsonObject body)
        {
            PlayerState player = session.Player;
            if (SocialNum(player.Player["nSuperMCard"]) <= 0) return Fail(500, "no super month card");
            if (SocialNum(player.Daily["isSuperMCard"]) == 1) return Fail(500, "super month card already received today");
            player.Daily["isSuperMCard"] = 1;
            return SocialGiveReply(player, SocialGift(SocialNum(ServerTables.Row("RechargeDatas.unity3d", "RechargeDatas", "ID", SuperMonthCardPayId)?["DailyGiftID"])));
        }

        #endregion
    }
}
