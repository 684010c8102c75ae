/*
 * Tests that drive the game client by sending UI handler names to its pages and clicking scene
 * paths, then compare the client's state with the in-process server's player record. They cover
 * tasks, the guide target, activities, recharge and VIP, the month card and gift bag,
 * battle-report mail, CD keys, chat, and the profile and rankings. Every test shares one
 * GameFixture through the "Game" collection, so diamonds, VIP, orders, tasks and the daily counts
 * carry over from test to test. Because of that, each test starts from the city with FromCity,
 * reads its starting values first, and asserts differences from them rather than absolute amounts.
 * Paid content moves only when Pay marks the order that the last tap created.
 */
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using GameServer;
using UnityEngine;
using UnityPlayer;
using Xunit;

namespace SLGSanGuo.Tests
{
    // Story tasks, guide targets, activities, recharge and VIP, mail, chat, profile and ranking: each page opened
    // by the city's button for it, billing paid only by the test's own MarkOrderPaid.
    [Collection("Game"), CleanLog]
    public class SocialTests
    {
        /// <summary>
        /// The fixture is shared by the whole collection, so nothing here may assume a fresh
        /// player; it holds the client, the server (game.Server) and this player's server record
        /// (game.ServerPlayer).
        /// </summary>
        readonly GameFixture game;
        public SocialTests(GameFixture game) { this.game = game; }

        /// <summary>
        /// Turns a server JSON value into a long, with a missing node counting as 0. It writes the
        /// node as JSON text and strips the quotes, so both a number and a numeric string parse,
        /// e.g. 300, "300" and 300.0 all give 300. Parsing goes through double with the invariant
        /// culture and truncates, so 12.7 gives 12. Non-numeric text throws FormatException.
        /// </summary>
        static long ServerLong(JsonNode n)
        {
            return n == null ? 0 : (long)double.Parse(n.ToJsonString().Trim('"'), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The server's own diamond count; the tests compare it with the client's Player.YuanBao to
        /// check that both sides agree after each reward or cost.
        /// </summary>
        long ServerDiamond
        {
            get { return ServerLong(game.ServerPlayer.Player["diamond"]); }
        }

        /// <summary>
        /// The server's VIP level; 0 while the field is absent.
        /// </summary>
        long ServerVip
        {
            get { return ServerLong(game.ServerPlayer.Player["vip"]); }
        }

        /// <summary>
        /// Puts the client back on the city page with no dialog or reward dialog left open by an
        /// earlier test, then lets two frames pass before the next handler is sent.
        /// </summary>
        void FromCity()
        {
            game.BackToCity();
            UISystem.CloseDialog();
            UISystem.CloseRewardDialog();
            game.Frames(2);
        }

        /// <summary>The order the last tap started, paid by the test (the billing stand-in answers unpaid otherwise).</summary>
        void Pay(int payId)
        {
            // The order is created by the server in answer to the client's tap, so this waits for
            // it through game.Require before First runs, which would throw on no match. Paid
            // orders are skipped, so an order for the same payId paid earlier in the shared
            // fixture is not picked.
            game.Require(() => game.Server.Orders.Values.Any(o => o.Uid == Player.UID && o.PayId == payId && !o.Paid), 5, "the order of " + payId);
            // Takes the first unpaid order of this player and pay id; it is looked up again
            // because Require only checks that one exists.
            PayOrder order = game.Server.Orders.Values.First(o => o.Uid == Player.UID && o.PayId == payId && !o.Paid);
            // MarkOrderPaid is keyed by the order's OrderGo, and the assertion requires it to
            // report success.
            Assert.True(game.Server.MarkOrderPaid(order.OrderGo));
        }

        /// <summary>The recharge page, as the hero pay's button opens it once its reward gathered so far is taken.</summary>
        RechargeUI OpenRechargePage()
        {
            // The recharge page is reached only through the hero pay page, so the route starts
            // from a clean city.
            FromCity();
            game.Send(UISystem.Instance.cityUI, "ButtonHeroPayOnClick");
            RechargeActivityUI heroPay = UISystem.Instance.rechargeActivityUI;
            // The label starts with "x" only once the page has loaded its gathered reward, e.g.
            // "x0" or "x120"; reading it earlier would give a wrong branch below.
            game.Require(() => heroPay.IsVisible && heroPay.totalRewardLabel.text.StartsWith("x"), 5, "the hero pay page");
            // With a reward pending, the Gain button collects it instead of opening the recharge
            // page, so the reward is taken first and the test waits for "x0". The second tap
            // below, with "x0" shown, then opens the recharge page.
            if (heroPay.totalRewardLabel.text != "x0")
            {
                game.Send(heroPay, "GainButtonOnClick");
                game.Require(() => heroPay.totalRewardLabel.text == "x0", 5, "the hero pay reward taken");
            }
            game.Send(heroPay, "GainButtonOnClick");
            game.Require(() => UISystem.Instance.rechargeUI.IsVisible, 5, "the recharge page");
            // Closes any reward dialog left by the collection, so later taps and screen checks
            // reach the recharge page.
            UISystem.CloseRewardDialog();
            return UISystem.Instance.rechargeUI;
        }

        [Fact]
        public void AFinishedTaskIsHandedInForItsRewardAndTheNextTaskArrives()
        {
            FromCity();
            game.Send(UISystem.Instance.cityUI, "ButtonTaskOnClick");
            TaskUI taskUI = UISystem.Instance.taskUI;
            // Waits until the task list loaded from the server contains task 1001 before the item
            // is looked up by its task.
            game.Require(() => taskUI.IsVisible && taskUI.TaskDict.ContainsKey(1001), 5, "task 1001 listed");
            // Gold is read from the server before the hand-in, so the +200 below is a difference
            // that holds whatever earlier tests left.
            int gold = game.ServerPlayer.Resource((int)ResourceId.Gold);
            // Selecting the item fills the detail panel; its description and the Submit state show
            // that task 1001 is already complete.
            game.Send(taskUI.GetComponentsInChildren<TaskItem>().First(i => i.Task == taskUI.TaskDict[1001]), "ItemOnClick");
            Assert.Equal("Build the House to level 1", taskUI.taskDescLabel.text);
            Assert.Equal(TaskActionButton.State.Submit, taskUI.actionButton.TaskState);

            // The hand-in is done by clicking the detail's action button through its scene path.
            StartScene.Click("UISystem/TaskUI/detailObject/actionButton");
            // Handing in removes 1001 and adds 1002 to the list, which shows that the next task
            // comes in the same reply.
            game.Require(() => taskUI.TaskDict.ContainsKey(1002) && !taskUI.TaskDict.ContainsKey(1001), 5, "task 1001 handed in, 1002 pushed");
            Assert.Equal(gold + 200, game.ServerPlayer.Resource((int)ResourceId.Gold));
            Assert.Equal(gold + 200, GameSystem.Resources[ResourceId.Gold].ResourceCount);
            // StartScene.Screen() lists visible labels as path: "text"; this finds the 200 in the
            // reward dialog's gift item.
            Assert.Contains("rewardDlg/itemList/GiftBagItem/moneyNumberLabel: \"200\"", StartScene.Screen());
        }

        [Fact]
        public void AResourceTaskTakesTheResourcesHandedIn()
        {
            FromCity();
            game.Send(UISystem.Instance.cityUI, "ButtonTaskOnClick");
            TaskUI taskUI = UISystem.Instance.taskUI;
            game.Require(() => taskUI.TaskDict.ContainsKey(1003), 5, "task 1003 listed");
            // Both the server gold and the client's count of the moving acceleration prop are read
            // before the hand-in. Task 1003 costs 100 gold and gives one such prop.
            int gold = game.ServerPlayer.Resource((int)ResourceId.Gold), prop = GameSystem.Props[PropId.MovingAccelerationProp].PropCount;
            game.Send(taskUI.GetComponentsInChildren<TaskItem>().First(i => i.Task == taskUI.TaskDict[1003]), "ItemOnClick");
            StartScene.Click("UISystem/TaskUI/detailObject/actionButton");
            // The task leaving the list marks the hand-in as done; the costs are checked on the
            // server and on the client, and the prop only on the client.
            game.Require(() => !taskUI.TaskDict.ContainsKey(1003), 5, "task 1003 handed in");
            Assert.Equal(gold - 100, game.ServerPlayer.Resource((int)ResourceId.Gold));
            Assert.Equal(gold - 100, GameSystem.Resources[ResourceId.Gold].ResourceCount);
            Assert.Equal(prop + 1, GameSystem.Props[PropId.MovingAccelerationProp].PropCount);
        }

        [Fact]
        public void GuideTargetsReachedGiveTheirGiftOnce()
        {
            FromCity();
            // The guide target handler is on the CityContent component, not on cityUI, so it is
            // found in the scene.
            game.Send(Object.FindObjectOfType<CityContent>(), "ButtonGuideTargetOnClick");
            GuideTargetUI guide = UISystem.Instance.guideTargetUI;
            game.Require(() => guide.IsVisible, 5, "guide target page");
            long diamond = ServerDiamond;
            game.Send(guide, "ButtonGainReward");
            // The client's IsGuideRewardGained flag marks that the reply has arrived. The server
            // must then show +50 diamonds and newTarget set to JSON true.
            game.Require(() => Player.IsGuideRewardGained, 5, "guide reward gained");
            Assert.Equal(diamond + 50, ServerDiamond);
            Assert.Equal(diamond + 50, Player.YuanBao);
            Assert.Equal("true", game.ServerPlayer.Player["newTarget"].ToJsonString());

            game.Send(guide, "ButtonGainReward");   // a second tap before the reward dialog closes the page: no second gift
            // Ten frames give any reply to the second tap time to land before the unchanged
            // diamond count is checked.
            game.Frames(10);
            Assert.Equal(diamond + 50, ServerDiamond);
            Assert.False(Object.FindObjectOfType<CityContent>().guideTargetButton.activeSelf);   // nor a way back to the page
        }

        [Fact]
        public void TheCityLevelRewardIsReceivedFromTheActivityPage()
        {
            FromCity();
            game.Send(UISystem.Instance.cityUI, "ButtonActivityOnClick");
            ActivityUI activityUI = UISystem.Instance.activityUI;
            // The summary for activity 1005 (city level) is found by its id; selecting it loads
            // that activity's item states.
            ActivitySummaryItem cityLevel = activityUI.GetComponentsInChildren<ActivitySummaryItem>().First(s => (int)s.ActivityId == 1005);
            game.Send(cityLevel, "ItemOnClick");
            // Each activity keeps one status per item. Here item 0 (city level 1) must be Finish,
            // claimable, while item 1 is still Wait.
            game.Require(() => Activity.ActivityStatus[(ActivityId)1005][0].state == ActivityState.Finish, 5, "city level 1 reward ready");
            Assert.Equal(ActivityState.Wait, Activity.ActivityStatus[(ActivityId)1005][1].state);
            int gold = game.ServerPlayer.Resource((int)ResourceId.Gold);
            long diamond = ServerDiamond;

            // The item with ItemId 0 is the one tied to status [0]; tapping it claims 100 gold and
            // 10 diamonds.
            ActivityItem first = activityUI.GetComponentsInChildren<ActivityItem>().First(i => i.ItemId == 0);
            game.Send(first, "OnClick");
            game.Require(() => Activity.ActivityStatus[(ActivityId)1005][0].state == ActivityState.Received, 5, "reward received");
            Assert.Equal(gold + 100, game.ServerPlayer.Resource((int)ResourceId.Gold));
            Assert.Equal(diamond + 10, ServerDiamond);
            Assert.Equal(diamond + 10, Player.YuanBao);
        }

        [Fact]
        public void TheLoginRewardOfTheFirstDayIsReceivedTheNextDaysWait()
        {
            FromCity();
            game.Send(UISystem.Instance.cityUI, "ButtonActivityOnClick");
            ActivityUI activityUI = UISystem.Instance.activityUI;
            // Activity 1002 is the login reward; the checks below need day 1 Finish and day 2
            // Wait.
            game.Send(activityUI.GetComponentsInChildren<ActivitySummaryItem>().First(s => (int)s.ActivityId == 1002), "ItemOnClick");
            game.Require(() => Activity.ActivityStatus[(ActivityId)1002][0].state == ActivityState.Finish, 5, "day 1 reached");
            Assert.Equal(ActivityState.Wait, Activity.ActivityStatus[(ActivityId)1002][1].state);
            // The day 1 row is found through its login data rather than by position, and its title
            // must read "Day 1".
            ActivityItem day1 = activityUI.GetComponentsInChildren<ActivityItem>().First(i => i.LoginRewardData != null && i.LoginRewardData.Day == 1);
            Assert.Equal("Day 1", day1.titleLabel.text);
            int gold = game.ServerPlayer.Resource((int)ResourceId.Gold);

            game.Send(day1, "OnClick");
            game.Require(() => Activity.ActivityStatus[(ActivityId)1002][0].state == ActivityState.Received, 5, "day 1 received");
            Assert.Equal(gold + 200, game.ServerPlayer.Resource((int)ResourceId.Gold));
            Assert.Equal(gold + 200, GameSystem.Resources[ResourceId.Gold].ResourceCount);
        }

        [Fact]
        public void ADailyJobIsAdvancedByItsActAndItsRewardTakenTheBoxOnlyWhenAllAre()
        {
            FromCity();
            // This is the server's daily record for the player; the loop below reads it again on
            // each poll, so it only passes if this object is the one the server updates.
            JsonObject daily = game.ServerPlayer.Daily;
            // The ?. chain makes a job with no entry yet count as 0.
            long said = ServerLong(daily["jobs"]?["2"]);   // job 2: speak twice in the world chat
            // The shared fixture must not have finished the job already, or there would be nothing
            // to advance.
            Assert.True(said < 2);
            game.Send(UISystem.Instance.cityUI, "ButtonWorldChatOnClick");
            WorldChatUI chat = UISystem.Instance.worldChatUI;
            game.Require(() => chat.IsVisible, 5, "the chat page");
            game.Send(chat, "ButtonWorldOnClick");
            // Sends only the messages still needed, waiting for each to be counted before the
            // next. E.g. with said = 0 it sends "daily 0" and waits for 1, then sends "daily 1"
            // and waits for 2.
            for (long n = said; n < 2; n++)
            {
                chat.chatInput.value = "daily " + n;
                game.Send(chat, "ButtonSendOnClick");
                game.Require(() => ServerLong(daily["jobs"]["2"]) == n + 1, 5, "the job counted");
            }

            FromCity();
            game.Send(UISystem.Instance.cityUI, "ButtonActivityOnClick");
            ActivityUI activityUI = UISystem.Instance.activityUI;
            game.Send(activityUI.GetComponentsInChildren<ActivitySummaryItem>().First(s => s.ActivityId == ActivityId.DailyTask), "ItemOnClick");
            ActivityItem job = activityUI.GetComponentsInChildren<ActivityItem>().First(i => i.DailyTaskData != null && i.DailyTaskData.JobId == 2);
            // The job row shows progress as done/needed; "2/2" means the client has the count the
            // server reached.
            game.Require(() => job.progressLabel.text == "2/2", 5, "the job's progress");
            Assert.Equal("Speak twice in the world chat", job.titleLabel.text);
            long diamond = ServerDiamond;
            game.Send(job, "OnClick");
            // The reward state is indexed by the row's ItemId, not by its job id.
            game.Require(() => Activity.ActivityStatus[ActivityId.DailyTask][job.ItemId].state == ActivityState.Received, 5, "the job's reward");
            Assert.Equal(diamond + 10, ServerDiamond);
            Assert.Equal(diamond + 10, Player.YuanBao);

            // The reward dialog is closed first so the click reaches the box button.
            UISystem.CloseRewardDialog();
            // With only job 2 done, the box must be refused with the server's message, and neither
            // jobBoxRecv nor the diamond count may move.
            StartScene.Click("UISystem/ActivityUI/dailyTaskBoxButton");
            game.Require(() => StartScene.Screen().Contains("\"daily jobs not finished\""), 5, "the box refused");
            Assert.Equal(0, ServerLong(daily["jobBoxRecv"]));
            Assert.Equal(diamond + 10, ServerDiamond);
        }

        [Fact]
        public void TheGrowFundIsBoughtOnlyFromItsVipLevelThenPaysAtEachCityLevel()
        {
            FromCity();
            // The refusal below needs the player under VIP 3 when this test starts.
            Assert.True(ServerVip < 3);
            Assert.True(UISystem.Instance.cityUI.growFundButton.activeSelf);
            game.Send(UISystem.Instance.cityUI, "ButtonGrowFundOnClick");
            ActivityUI activityUI = UISystem.Instance.activityUI;
            game.Require(() => activityUI.IsVisible && activityUI.buyGrowFundButton.activeSelf, 5, "the grow fund");
            // The rows are taken once and reused after the page is reopened, since the same
            // activityUI object is shown again.
            ActivityItem[] levels = activityUI.GetComponentsInChildren<ActivityItem>().Where(i => i.GrowFundData != null).ToArray();
            Assert.Equal(new[] { "Grow fund: city level 1", "Grow fund: city level 2", "Grow fund: city level 3" }, levels.Select(i => i.titleLabel.text));
            StartScene.Click("UISystem/ActivityUI/buyGrowFundButton");
            // Buying below VIP 3 is refused with that text, and the server leaves buyGrowFund
            // unset.
            game.Require(() => StartScene.Screen().Contains("\"The grow fund needs VIP 3.\""), 5, "refused below VIP 3");
            Assert.Null(game.ServerPlayer.Player["buyGrowFund"]);

            // VIP 3 from a recharge of 98, paid
            StartScene.Click("UISystem/RechargeUI/" + OpenRechargePage().itemList[2].name);   // the order row's tap
            Pay(1003);
            game.Require(() => Player.Vip == 3, 5, "VIP 3");
            long diamond = ServerDiamond;

            FromCity();
            game.Send(UISystem.Instance.cityUI, "ButtonGrowFundOnClick");
            game.Require(() => activityUI.IsVisible, 5, "the grow fund");
            StartScene.Click("UISystem/ActivityUI/buyGrowFundButton");
            // Buying both sets BoughtGrowFund and makes the city level 1 item claimable; the fund
            // costs 500 diamonds.
            game.Require(() => Player.BoughtGrowFund && Activity.ActivityStatus[(ActivityId)1006][0].state == ActivityState.Finish, 5, "bought");
            Assert.Equal(diamond - 500, ServerDiamond);
            Assert.Equal(diamond - 500, Player.YuanBao);
            Assert.False(UISystem.Instance.cityUI.growFundButton.activeSelf);
            Assert.False(activityUI.buyGrowFundButton.activeSelf);
            // Item [2] is city level 3, which the player has not reached, so it stays Wait.
            Assert.Equal(ActivityState.Wait, Activity.ActivityStatus[(ActivityId)1006][2].state);

            game.Send(levels[0], "OnClick");
            game.Require(() => Activity.ActivityStatus[(ActivityId)1006][0].state == ActivityState.Received, 5, "level 1 received");
            // Claiming level 1 pays back 100 of the 500: starting from d, d - 500 + 100 = d - 400.
            Assert.Equal(diamond - 400, ServerDiamond);
            Assert.Equal(diamond - 400, Player.YuanBao);
        }

        [Fact]
        public void ARechargeGivesNothingUntilPaidThenYuanBaoVipAndTheVipGift()
        {
            RechargeUI rechargeUI = OpenRechargePage();
            long diamond = ServerDiamond, vipExp = ServerLong(game.ServerPlayer.Player["vipExp"]);
            int vip = Player.Vip;
            // Row 1 must be recharge 1002, which the assertion checks before the tap.
            RechargeItem item = rechargeUI.itemList[1];   // 1002: 30 yuan, 300 YuanBao
            Assert.Equal(1002, item.RechargeId);
            game.Send(item, "ItemOnClick");
            game.Require(() => game.Server.Orders.Values.Any(o => o.Uid == Player.UID && o.PayId == 1002 && !o.Paid), 5, "the order");
            // Ten frames let any early grant arrive. Neither YuanBao nor the VIP level may change
            // while the order is unpaid.
            game.Frames(10);
            Assert.Equal(diamond, Player.YuanBao);
            Assert.Equal(vip, Player.Vip);

            Pay(1002);
            // The payment is detected by VIP experience rising by 300; the same payment adds 300
            // YuanBao and at least VIP 1, and the client's VIP must equal the server's.
            game.Require(() => Player.VipExp == vipExp + 300, 5, "payDone: VIP experience");
            Assert.Equal(diamond + 300, Player.YuanBao);
            Assert.True(Player.Vip >= 1);
            Assert.Equal(ServerVip, Player.Vip);

            // Closes whatever dialog the payment opened before the VIP page is reached from the
            // recharge page.
            UISystem.CloseDialog();
            game.Send(rechargeUI, "VipInfoOnClick");
            VipInfoItem vip1 = UISystem.Instance.vipUI.GetComponentsInChildren<VipInfoItem>().First(i => i.VipLevel == 1);
            int prop = GameSystem.Props[PropId.RenamingProp].PropCount;
            // Claiming the VIP 1 gift gives one renaming prop and 10 more diamonds, so the server
            // total is 300 + 10 = 310 above the start.
            game.Send(vip1, "ButtonRewardOnlick");
            game.Require(() => Player.VipGiftDict[1].Gained, 5, "VIP 1 gift gained");
            Assert.Equal(prop + 1, GameSystem.Props[PropId.RenamingProp].PropCount);
            Assert.Equal(diamond + 310, ServerDiamond);
        }

        [Fact]
        public void AnExchangeTakesItsSourcesAndGivesItsReward()
        {
            FromCity();
            game.Send(UISystem.Instance.cityUI, "ButtonExchangeOnClick");
            ExchangeUI exchangeUI = UISystem.Instance.exchangeUI;
            // The page must list both exchange offers before the one named "Gold for a token" is
            // looked up.
            game.Require(() => exchangeUI.IsVisible && exchangeUI.GetComponentsInChildren<ActivityExchangeItem>().Length == 2, 5, "the exchange offers");
            ActivityExchangeItem first = exchangeUI.GetComponentsInChildren<ActivityExchangeItem>().First(i => i.nameLabel.text == "Gold for a token");
            int gold = game.ServerPlayer.Resource((int)ResourceId.Gold), token = GameSystem.Props[PropId.MovingAccelerationProp].PropCount;
            // The count label's text before the exchange; a change in it is the sign that the
            // exchange has been done.
            string done = first.exchangeCountLabel.text;

            game.Send(first, "ExchangeOnClick");
            game.Require(() => first.exchangeCountLabel.text != done, 5, "the exchange done");
            Assert.Equal(gold - 100, game.ServerPlayer.Resource((int)ResourceId.Gold));
            Assert.Equal(gold - 100, GameSystem.Resources[ResourceId.Gold].ResourceCount);
            Assert.Equal(token + 1, GameSystem.Props[PropId.MovingAccelerationProp].PropCount);
            // The token is checked in the server's prop row (keyed by pid) as well as on the
            // client.
            Assert.Equal(token + 1, ServerLong(game.ServerPlayer.Row("prop", "pid", (int)PropId.MovingAccelerationProp)["num"]));
        }

        [Fact]
        public void TheRechargeActivitiesCountOnlyPaidOrders()
        {
            RechargeUI rechargeUI = OpenRechargePage();
            // Tapping row 0 creates a 6 yuan order (1001) that stays unpaid until Pay below.
            game.Send(rechargeUI.itemList[0], "ItemOnClick");   // 1001: 6 yuan, not paid yet
            game.Require(() => game.Server.Orders.Values.Any(o => o.Uid == Player.UID && o.PayId == 1001 && !o.Paid), 5, "the order");
            RechargeActivity2UI page = UISystem.Instance.rechargeActivity2UI;
            FromCity();
            game.Send(UISystem.Instance.cityUI, "ButtonDailyRechargeOnClick");
            // The daily recharge page must show its two tiers; row [0] is the 6 yuan tier.
            game.Require(() => page.IsVisible && page.dailyRechargeItemTable.GetComponentsInChildren<ActivityItem>().Length == 2, 5, "the daily recharge tiers");
            ActivityItem six = page.dailyRechargeItemTable.GetComponentsInChildren<ActivityItem>()[0];
            game.Require(() => six.progressLabel.text.Contains("/"), 5, "today's total");
            // The progress reads "paid/needed", so the part before "/" is today's total taken as
            // the baseline, e.g. "0/6" gives 0.
            int paidToday = int.Parse(six.progressLabel.text.Split('/')[0]);
            Assert.Equal("Recharge 6 today", six.titleLabel.text);

            Pay(1001);
            // The page is closed and reopened so it loads today's total again after the payment.
            game.Send(page, "CloseOnClick");
            game.Send(UISystem.Instance.cityUI, "ButtonDailyRechargeOnClick");
            // The total must rise by exactly the 6 yuan paid, e.g. from 0 to "6/6".
            game.Require(() => six.progressLabel.text == (paidToday + 6) + "/6", 5, "today's total after the payment");
            game.Send(page, "CloseOnClick");
        }

        [Fact]
        public void TheMonthCardPaysItsYuanBaoOnceADayOnlyOncePaid()
        {
            FromCity();
            game.Send(UISystem.Instance.cityUI, "ButtonMonthCardOnClick");
            GiftBagUI page = UISystem.Instance.giftBagUI;
            game.Require(() => page.IsVisible && page.monthCardPage.activeSelf, 5, "the month card page");
            // The days label is built from the localized "month_card_days" format, so the expected
            // text is built the same way.
            Assert.Equal(string.Format(LocalizationTool.GetText("month_card_days"), 0), page.monthCardDaysLabel.text);
            // With no card, this tap starts an order (pay id 1) but grants nothing, as the zero
            // days after ten frames show.
            game.Send(page, "BuyMonthCardOnClick");
            game.Frames(10);
            Assert.Equal(0, Player.MonthCardDays);

            Pay(1);
            // Payment gives 30 days, and the city's month card dot shows there is something to
            // claim.
            game.Require(() => Player.MonthCardDays == 30, 5, "the month card's days");
            Assert.Equal(string.Format(LocalizationTool.GetText("month_card_days"), 30), page.monthCardDaysLabel.text);
            Assert.True(UISystem.Instance.cityUI.monthCardRedDot.activeSelf);
            UISystem.CloseDialog();
            long diamond = ServerDiamond;
            // With days left, the same button claims today's 100 YuanBao and sets MonthCardRecv.
            game.Send(page, "BuyMonthCardOnClick");
            game.Require(() => Player.MonthCardRecv, 5, "today's YuanBao");
            Assert.Equal(diamond + 100, ServerDiamond);
            Assert.Equal(diamond + 100, Player.YuanBao);
            Assert.Contains("\"Month card: 100 YuanBao\"", StartScene.Screen());
        }

        [Fact]
        public void TheGiftBagIsReceivedOnceItsOrderIsPaid()
        {
            FromCity();
            Assert.True(UISystem.Instance.cityUI.giftBagButton.activeSelf);
            game.Send(UISystem.Instance.cityUI, "ButtonGiftBagOnClick");
            GiftBagUI page = UISystem.Instance.giftBagUI;
            game.Require(() => page.IsVisible && page.giftBagPage.activeSelf, 5, "the gift bag page");
            Assert.Equal("New player gift bag", page.titleLabel.text);
            // The first tap starts the order for gift bag 2001, which Pay settles.
            game.Send(page, "BuyOnClick");
            Pay(2001);
            // Once paid, 2001 appears in PayGiftIds; its value turns true only when it is received
            // below.
            game.Require(() => Player.PayGiftIds.ContainsKey(2001), 5, "the gift bag paid");
            UISystem.CloseDialog();
            long diamond = ServerDiamond;

            // A tap on the paid bag receives it: 60 diamonds, and the next bag on offer becomes
            // 2002.
            game.Send(page, "BuyOnClick");
            game.Require(() => Player.PayGiftIds[2001], 5, "the gift bag received");
            Assert.Equal(diamond + 60, ServerDiamond);
            Assert.Equal(diamond + 60, Player.YuanBao);
            Assert.Equal(2002, Player.CanBuyGiftBagRechargeId);
        }

        [Fact]
        public void ABattleReportMailIsReadAndReplayedAfterAnInvasion()
        {
            FromCity();
            game.Send(UISystem.Instance.mainUI, "ButtonArmyOnClick");
            game.Send(UISystem.Instance.armyGroupUI, "ButtonInvadeOnClick");
            PreBattleUI pre = UISystem.Instance.preBattleUI;
            // Waits until the server has chosen an invasion target and the pre-battle page shows
            // that target's nick. The 10 limit leaves room for the search.
            game.Require(() => game.ServerPlayer.Data["invadeTarget"] != null && pre.PeerName == (string)game.ServerPlayer.Data["invadeTarget"]["player"]["nick"], 10, "the city to invade");
            string peer = pre.PeerName;
            game.Send(pre, "ButtonAttackOnClick");
            BattleUI battle = UISystem.Instance.battleUI;
            // The army counts are taken before the fight; the replay below must start from these
            // same counts.
            string[] mineBegan = battle.myArmyGrid.GetComponentsInChildren<BattleArmyItem>().Select(i => i.countLabel.text).ToArray();
            game.Send(battle, "ButtonStartFightOnClick");
            // The fight runs on its own; the result panel shows when it ends, with up to 60
            // allowed.
            game.Require(() => battle.resultPanel.activeSelf, 60, "the battle's result");
            // battleResult 1 is read as victory and anything else as defeat by the mail text check
            // below.
            int result = BattleManager.battleResult;
            string[] enemyLeft = battle.enemyArmyGrid.GetComponentsInChildren<BattleArmyItem>().Select(i => i.countLabel.text).ToArray();
            string[] mineLeft = battle.myArmyGrid.GetComponentsInChildren<BattleArmyItem>().Select(i => i.countLabel.text).ToArray();
            // Both sides' remaining counts are kept so the replay can be compared with them.
            Assert.NotEqual(mineBegan, mineLeft);
            game.Send(battle, "ButtonCloseOnClick");
            UISystem.CloseRewardDialog();
            // Closing the battle must deliver the report, shown by the dot on the mail button.
            game.Require(() => UISystem.Instance.cityUI.mailRedDot.activeSelf, 5, "the mail button's dot");

            game.Send(UISystem.Instance.cityUI, "ButtonMailOnClick");
            MailUI mailUI = UISystem.Instance.mailUI;
            // The newest server mail is taken as the report; the client's list is then polled
            // until it has that mail's id.
            JsonNode sent = ((JsonArray)game.ServerPlayer.Data["mails"]).Last();
            game.Require(() => mailUI.MailDataList.Exists(m => m.Id == ServerLong(sent["mid"])), 5, "the battle report listed");
            MailItem item = mailUI.GetComponentsInChildren<MailItem>().First(i => i.MailData.Id == ServerLong(sent["mid"]));
            Assert.Equal("Battle report", item.titleLabel.text);
            game.Send(item, "OnClick");
            // Opening the mail marks it read on the client and in the server's mail entry.
            game.Require(() => item.MailData.read && (bool)sent["read"], 5, "mail read");
            Assert.Equal("You invaded " + peer + (result == 1 ? ": victory." : ": defeat."), mailUI.detailContentLabel.text);

            int gold = GameSystem.Resources[ResourceId.Gold].ResourceCount;
            // Kept as a double from the truncated server value, and compared again the same way
            // after the replay.
            double ap = ServerLong(game.ServerPlayer.Player["apValue"]);
            int[] mine = GameSystem.Soldiers.Values.Select(s => s.PopulationCount).ToArray();
            game.Send(mailUI, "ButtonPvpReplayOnClick");
            // The replay must show the armies as they stood before the fight, not as they were
            // left after it.
            game.Require(() => battle.IsVisible && battle.myArmyGrid.GetComponentsInChildren<BattleArmyItem>().Select(i => i.countLabel.text).SequenceEqual(mineBegan), 5, "the replay starting from the fight's armies");
            game.Require(() => battle.IsVisible && battle.resultPanel.activeSelf, 60, "the replay's result");
            Assert.Equal(result, BattleManager.battleResult);
            Assert.Equal(peer, battle.enemyNameLabel.text);
            Assert.Equal(enemyLeft, battle.enemyArmyGrid.GetComponentsInChildren<BattleArmyItem>().Select(i => i.countLabel.text));
            Assert.Equal(mineLeft, battle.myArmyGrid.GetComponentsInChildren<BattleArmyItem>().Select(i => i.countLabel.text));
            // A replay must leave the army populations, the gold and the server's ap value
            // unchanged: it only shows the fight again.
            Assert.Equal(mine, GameSystem.Soldiers.Values.Select(s => s.PopulationCount));
            Assert.Equal(gold, GameSystem.Resources[ResourceId.Gold].ResourceCount);
            Assert.Equal(ap, ServerLong(game.ServerPlayer.Player["apValue"]));
            game.Send(battle, "ButtonCloseOnClick");
            // Closing the replay returns to the mail page it was started from.
            Assert.Same(mailUI, UISystem.CurrentPage);
        }

        [Fact]
        public void ACdkeyIsExchangedOnceAndRefusedTheSecondTime()
        {
            FromCity();
            game.Send(UISystem.Instance.cityUI, "ButtonMailOnClick");
            MailUI mailUI = UISystem.Instance.mailUI;
            game.Require(() => mailUI.IsVisible, 5, "the mail page");
            long diamond = ServerDiamond;
            mailUI.cdkeyInput.value = "SANGUO-WELCOME";
            game.Send(mailUI, "ButtonCDKeyExchangeOnClick");
            // The reward is checked first on the server and then on the client, each waited for on
            // its own.
            game.Require(() => ServerDiamond == diamond + 50, 5, "the key's reward");
            game.Require(() => Player.YuanBao == diamond + 50, 5, "the key's reward shown");
            // The second item of the reward dialog, path suffix "#2", must show 500.
            Assert.Contains("rewardDlg/itemList/GiftBagItem#2/moneyNumberLabel: \"500\"", StartScene.Screen());
            // The input is cleared after a successful exchange.
            Assert.Equal("", mailUI.cdkeyInput.value);
            UISystem.CloseRewardDialog();

            mailUI.cdkeyInput.value = "SANGUO-WELCOME";
            game.Send(mailUI, "ButtonCDKeyExchangeOnClick");
            // The second use of the same key must give the "Invalid CDKey" dialog and no more
            // diamonds; the click on commonDlg then dismisses it.
            game.Require(() => StartScene.Screen().Contains("\"Invalid CDKey\""), 5, "the key refused");
            Assert.Equal(diamond + 50, ServerDiamond);
            StartScene.Click("UISystem/commonDlg");
        }

        [Fact]
        public void WorldChatIsSentAndAPrivateChatDoesNotReachWhoBlacklistedTheSender()
        {
            FromCity();
            game.Send(UISystem.Instance.cityUI, "ButtonWorldChatOnClick");
            WorldChatUI chat = UISystem.Instance.worldChatUI;
            game.Require(() => chat.IsVisible, 5, "chat page");
            game.Send(chat, "ButtonWorldOnClick");
            chat.chatInput.value = "hello all";
            game.Send(chat, "ButtonSendOnClick");
            game.Require(() => StartScene.Screen().Contains("wordsLabel: \"hello all\""), 5, "world chat shown");
            // After a send the input is cleared.
            Assert.Equal("", chat.chatInput.value);

            // a second player, who blacklisted us: found in the ranking, spoken to from his profile; our words stay ours
            Account other = game.Server.Players.Register("social-peer", "x");
            // The peer gets a server record whose chat blacklist holds our UID, so our private
            // messages should not reach him.
            PlayerState peer = game.Server.Players.EnsurePlayer(other);
            peer.Data["chatBlacklist"] = new JsonArray(Player.UID);
            FromCity();
            game.Send(UISystem.Instance.cityUI, "ButtonPlayerInfoOnClick");
            game.Send(UISystem.Instance.playerInfoUI, "ButtonRankingOnClick");
            RankingUI ranking = UISystem.Instance.rankingUI;
            game.Require(() => ranking.GetComponentsInChildren<RechargeActivityRankItem>().Any(i => i.nameLabel.text == "social-peer"), 5, "the peer ranked");
            // The row's OnClick is sent straight to its GameObject, and the row is looked up again
            // below to read its rank and power.
            ranking.GetComponentsInChildren<RechargeActivityRankItem>().First(i => i.nameLabel.text == "social-peer").gameObject.SendMessage("OnClick");
            RechargeActivityRankItem peerRow = ranking.GetComponentsInChildren<RechargeActivityRankItem>().First(i => i.nameLabel.text == "social-peer");
            // The profile of another player ends with the same rank and power that the ranking row
            // shows, built in this format.
            string peerRank = "Power rank: " + peerRow.rankLabel.text + " (" + peerRow.payLabel.text + ")";
            PlayerInfoUI info = UISystem.Instance.playerInfoUI;
            game.Require(() => info.IsVisible && info.otherObject.activeSelf && info.otherNameLabel.text == "social-peer", 5, "the peer's profile");
            Assert.EndsWith(peerRank, info.otherInfoLabel.text);
            game.Send(info, "ButtonChatOnClick");
            // Chat from a profile opens the chat page on its private tab.
            game.Require(() => chat.IsVisible && chat.privateTabSelected.activeSelf, 5, "the private chat");
            chat.chatInput.value = "psst";
            game.Send(chat, "ButtonSendOnClick");
            game.Require(() => StartScene.Screen().Contains("\"psst\""), 5, "private chat shown");
            // a chat of this server (its receiver's server id), not an overseas one
            Assert.Single((JsonArray)game.ServerPlayer.Data["chatP2p"], c => c["send"]["content"].ToString() == "psst" && c["recv"]["serverid"] != null);
            Assert.Null(peer.Data["chatP2p"]);
            game.Send(chat, "ButtonCloseOnClick");
        }

        [Fact]
        public void MyProfileTakesTheHeadIconOfAnOwnedHeroAndRanksThePlayer()
        {
            FromCity();
            game.Send(UISystem.Instance.cityUI, "ButtonPlayerInfoOnClick");
            PlayerInfoUI info = UISystem.Instance.playerInfoUI;
            game.Require(() => info.IsVisible && info.mineObject.activeSelf, 5, "my profile");
            // The sum of Level over the server's building records, e.g. levels 3, 2 and 1 give 6.
            // It is also the value expected on the building ranking below.
            long levels = ((JsonArray)game.ServerPlayer.Data["building"]).Sum(b => ServerLong(b["Level"]));
            Assert.Equal(levels.ToString(), info.playerInfoContent.buildingInfoLabel.text);
            Assert.Equal(Player.TotalFightingPower.ToString(), info.playerInfoContent.fightInfoLabel.text);

            game.Send(info, "ButtonChangeIconOnClick");
            HeadIconItem[] icons = info.headIconGrid.GetComponentsInChildren<HeadIconItem>();
            // Hero head icon ids are built as type * 10000 + hero id; an owned hero such as GuanYu
            // must be offered.
            Assert.Contains(icons, i => i.HeadIconId == HeadIconChoosingUI.HEAD_ICON_TYPE_HERO * 10000 + (int)HeroId.GuanYu);
            HeroId notGained = GameSystem.Heros.First(h => !h.Value.Gained).Key;
            // The first hero not gained must not be offered, checked with type 2 in the same
            // formula.
            Assert.DoesNotContain(icons, i => i.HeadIconId == 2 * 10000 + (int)notGained);
            // Choosing 24000 must change the id on the client and on the server, and close the
            // chooser.
            game.Send(icons.First(i => i.HeadIconId == 24000), "ButtonOnClick");
            game.Require(() => Player.HeadIconId == 24000, 5, "head icon changed");
            Assert.Equal(24000, ServerLong(game.ServerPlayer.Player["headIcon"]));
            Assert.False(info.headIconChoosingObject.activeSelf);

            // a militia recruited: the profile's power moves with the ranking's
            Soldier militia = GameSystem.Soldiers[SoldierId.MinBing];
            string shown = info.playerInfoContent.fightInfoLabel.text;
            game.Send(UISystem.Instance.mainUI, "ButtonArmyOnClick");
            // Opening the militia's army info and raising its count by one, then confirming the
            // save dialog, recruits one militia.
            game.Send(UISystem.Instance.armyGroupUI.ArmyItemList.First(i => i.Soldier == militia).GetComponent<UIEventListener>(), "OnClick");
            game.Send(militia.InvadeSoldierStorage.ArmyInfoItem.adjustNumberControl, "IncreaseButtonOnClick");
            game.Send(UISystem.Instance.saveDialog, "YesButtonOnClick");
            // An empty changedSoldierDict means the save has been applied.
            game.Require(() => UISystem.Instance.armyInfoUI.changedSoldierDict.Count == 0, 5, "the recruit");
            Assert.NotEqual(shown, info.playerInfoContent.fightInfoLabel.text);
            FromCity();
            game.Send(UISystem.Instance.cityUI, "ButtonPlayerInfoOnClick");
            game.Send(info, "ButtonRankingOnClick");
            // ranked by the power the client computes (Player.RenewTotalFightingPower: its armies in battle positions)
            long power = GameSystem.newNormalPkSoldiers.Keys.Sum(id => (long)GameSystem.Soldiers[id].InvadeSoldierStorage.FightingPower);
            // The ranking's own row must show that power, and the profile label must match it.
            game.Require(() => StartScene.Screen().Contains("selfRankItem/payLabel: \"" + power + "\""), 5, "fighting ranking " + power);
            Assert.Equal(power.ToString(), info.playerInfoContent.fightInfoLabel.text);
            game.Send(UISystem.Instance.rankingUI, "ButtonBuildingRankOnClick");
            // The building ranking ranks the player by the building level sum computed above.
            game.Require(() => StartScene.Screen().Contains("selfRankItem/payLabel: \"" + levels + "\""), 5, "building ranking");
            Assert.Contains("RankingUI/titleLabel: \"Building ranking\"", StartScene.Screen());
        }
    }
}
