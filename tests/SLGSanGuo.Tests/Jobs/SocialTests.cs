using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using GameServer;
using UnityEngine;
using UnityPlayer;
using Xunit;

namespace SLGSanGuo.Tests
{
    // J20-J26: story tasks, guide targets, activities, recharge and VIP, mail, chat, profile and ranking.
    [Collection("Game"), CleanLog]
    public class SocialTests
    {
        readonly GameFixture game;
        public SocialTests(GameFixture game) { this.game = game; }

        static long N(JsonNode n)
        {
            return (long)double.Parse(n.ToJsonString().Trim('"'), CultureInfo.InvariantCulture);
        }

        long ServerDiamond
        {
            get { return N(game.ServerPlayer.Player["diamond"]); }
        }

        [Fact]
        public void J20_AFinishedTaskIsHandedInForItsRewardAndTheNextTaskArrives()
        {
            game.BackToCity();
            game.Send(UISystem.Instance.cityUI, "ButtonTaskOnClick");
            TaskUI taskUI = UISystem.Instance.taskUI;
            game.Require(() => taskUI.IsVisible && taskUI.TaskDict.ContainsKey(1001), 5, "task 1001 listed");
            int gold = game.ServerPlayer.Resource(1000);
            taskUI.CurrentSelectedTask = taskUI.TaskDict[1001];
            Assert.Equal("Build the farm", taskUI.taskDescLabel.text);
            Assert.Equal(TaskActionButton.State.Submit, taskUI.actionButton.TaskState);

            game.Send(taskUI, "ActionButtonOnClick");
            game.Require(() => taskUI.TaskDict.ContainsKey(1002) && !taskUI.TaskDict.ContainsKey(1001), 5, "task 1001 handed in, 1002 pushed");
            Assert.Equal(gold + 200, game.ServerPlayer.Resource(1000));
            Assert.Equal(gold + 200, GameSystem.Resources[ResourceId.Gold].ResourceCount);
            Assert.Contains("rewardDlg/itemList/GiftBagItem/moneyNumberLabel: \"200\"", StartScene.Screen());
        }

        [Fact]
        public void J20_AResourceTaskTakesTheResourcesHandedIn()
        {
            game.BackToCity();
            game.Send(UISystem.Instance.cityUI, "ButtonTaskOnClick");
            TaskUI taskUI = UISystem.Instance.taskUI;
            game.Require(() => taskUI.TaskDict.ContainsKey(1003), 5, "task 1003 listed");
            int gold = game.ServerPlayer.Resource(1000), prop = GameSystem.Props[(PropId)1002].PropCount;
            taskUI.CurrentSelectedTask = taskUI.TaskDict[1003];
            game.Send(taskUI, "ActionButtonOnClick");
            game.Require(() => !taskUI.TaskDict.ContainsKey(1003), 5, "task 1003 handed in");
            Assert.Equal(gold - 100, game.ServerPlayer.Resource(1000));
            Assert.Equal(gold - 100, GameSystem.Resources[ResourceId.Gold].ResourceCount);
            Assert.Equal(prop + 1, GameSystem.Props[(PropId)1002].PropCount);
        }

        [Fact]
        public void J21_GuideTargetsReachedGiveTheirGiftOnce()
        {
            game.BackToCity();
            game.Send(Object.FindObjectOfType<CityContent>(), "ButtonGuideTargetOnClick");
            GuideTargetUI guide = UISystem.Instance.guideTargetUI;
            game.Require(() => guide.IsVisible, 5, "guide target page");
            long diamond = ServerDiamond;
            game.Send(guide, "ButtonGainReward");
            game.Require(() => Player.IsGuideRewardGained, 5, "guide reward gained");
            Assert.Equal(diamond + 50, ServerDiamond);
            Assert.Equal(diamond + 50, Player.YuanBao);
            Assert.Equal("true", game.ServerPlayer.Player["newTarget"].ToJsonString());
        }

        [Fact]
        public void J22_TheCityLevelRewardIsReceivedFromTheActivityPage()
        {
            game.BackToCity();
            game.Send(UISystem.Instance.cityUI, "ButtonActivityOnClick");
            ActivityUI activityUI = UISystem.Instance.activityUI;
            ActivitySummaryItem cityLevel = activityUI.GetComponentsInChildren<ActivitySummaryItem>().First(s => (int)s.ActivityId == 1005);
            game.Send(cityLevel, "ItemOnClick");
            game.Require(() => Activity.ActivityStatus[(ActivityId)1005][0].state == ActivityState.Finish, 5, "city level 1 reward ready");
            Assert.Equal(ActivityState.Wait, Activity.ActivityStatus[(ActivityId)1005][1].state);
            int gold = game.ServerPlayer.Resource(1000);
            long diamond = ServerDiamond;

            ActivityItem first = activityUI.GetComponentsInChildren<ActivityItem>().First(i => i.ItemId == 0);
            game.Send(first, "OnClick");
            game.Require(() => Activity.ActivityStatus[(ActivityId)1005][0].state == ActivityState.Received, 5, "reward received");
            Assert.Equal(gold + 100, game.ServerPlayer.Resource(1000));
            Assert.Equal(diamond + 10, ServerDiamond);
            Assert.Equal(diamond + 10, Player.YuanBao);
        }

        [Fact]
        public void J23_ARechargeGivesNothingUntilPaidThenYuanBaoVipAndTheVipGift()
        {
            game.BackToCity();
            RechargeUI.JumpToRechargeUI(true);
            RechargeUI rechargeUI = UISystem.Instance.rechargeUI;
            game.Require(() => rechargeUI.IsVisible, 5, "recharge page");
            long diamond = ServerDiamond;
            RechargeItem item = rechargeUI.itemList[1];   // 1002: 30 yuan, 300 YuanBao
            Assert.Equal(1002, item.RechargeId);
            game.Send(item, "ItemOnClick");
            PayOrder order = game.Server.Orders.Values.Single(o => o.Uid == Player.UID && o.PayId == 1002 && !o.Paid);
            game.Frames(10);
            Assert.Equal(diamond, Player.YuanBao);
            Assert.Equal(0, Player.Vip);

            Assert.True(game.Server.MarkOrderPaid(order.OrderGo));
            game.Require(() => Player.Vip == 1, 5, "payDone: VIP 1");
            Assert.Equal(diamond + 300, Player.YuanBao);

            rechargeUI.VipInfoOnClick();
            int prop = GameSystem.Props[(PropId)1001].PropCount;
            game.Send(UISystem.Instance.vipUI, "GainVipGift", 1);
            game.Require(() => Player.VipGiftDict[1].Gained, 5, "VIP 1 gift gained");
            Assert.Equal(prop + 1, GameSystem.Props[(PropId)1001].PropCount);
            Assert.Equal(diamond + 310, ServerDiamond);
        }

        [Fact]
        public void J22_AnExchangeTakesItsSourcesAndGivesItsReward()
        {
            game.BackToCity();
            game.Send(UISystem.Instance.cityUI, "ButtonExchangeOnClick");
            ExchangeUI exchangeUI = UISystem.Instance.exchangeUI;
            game.Require(() => exchangeUI.IsVisible && exchangeUI.GetComponentsInChildren<ActivityExchangeItem>().Length == 2, 5, "the exchange offers");
            ActivityExchangeItem first = exchangeUI.GetComponentsInChildren<ActivityExchangeItem>().First(i => i.nameLabel.text == "Gold for a token");
            int gold = game.ServerPlayer.Resource(1000), token = GameSystem.Props[(PropId)1002].PropCount;
            string done = first.exchangeCountLabel.text;

            game.Send(first, "ExchangeOnClick");
            game.Require(() => first.exchangeCountLabel.text != done, 5, "the exchange done");
            Assert.Equal(gold - 100, game.ServerPlayer.Resource(1000));
            Assert.Equal(gold - 100, GameSystem.Resources[ResourceId.Gold].ResourceCount);
            Assert.Equal(token + 1, GameSystem.Props[(PropId)1002].PropCount);
            Assert.Equal(token + 1, N(game.ServerPlayer.Row("prop", "pid", 1002)["num"]));
        }

        [Fact]
        public void J23_TheRechargeActivitiesCountOnlyPaidOrders()
        {
            game.BackToCity();
            RechargeUI.JumpToRechargeUI(true);
            game.Require(() => UISystem.Instance.rechargeUI.IsVisible, 5, "recharge page");
            game.Send(UISystem.Instance.rechargeUI.itemList[0], "ItemOnClick");   // 1001: 6 yuan, not paid yet
            game.Require(() => game.Server.Orders.Values.Any(o => o.Uid == Player.UID && o.PayId == 1001 && !o.Paid), 5, "the order");
            PayOrder order = game.Server.Orders.Values.First(o => o.Uid == Player.UID && o.PayId == 1001 && !o.Paid);
            RechargeActivity2UI page = UISystem.Instance.rechargeActivity2UI;
            game.BackToCity();
            game.Send(UISystem.Instance.cityUI, "ButtonDailyRechargeOnClick");
            game.Require(() => page.IsVisible && page.dailyRechargeItemTable.GetComponentsInChildren<ActivityItem>().Length == 2, 5, "the daily recharge tiers");
            ActivityItem six = page.dailyRechargeItemTable.GetComponentsInChildren<ActivityItem>()[0];
            int paidToday = int.Parse(six.progressLabel.text.Split('/')[0]);
            Assert.Equal("Recharge 6 today", six.titleLabel.text);

            Assert.True(game.Server.MarkOrderPaid(order.OrderGo));
            game.Send(page, "CloseOnClick");
            game.Send(UISystem.Instance.cityUI, "ButtonDailyRechargeOnClick");
            game.Require(() => six.progressLabel.text == (paidToday + 6) + "/6", 5, "today's total after the payment");
            game.Send(page, "CloseOnClick");
        }

        [Fact]
        public void J24_AMailIsReadForItsAttachmentAndAWrongCdkeyIsRefused()
        {
            game.BackToCity();
            var reward = new JsonObject { ["type"] = new JsonArray(4), ["id"] = new JsonArray(4001), ["num"] = new JsonArray(30) };
            JsonObject sent = GameRoutes.SendMail(game.ServerPlayer, 1, "Welcome", "A gift", "System", reward);
            MailUI mailUI = UISystem.Instance.mailUI;
            game.Require(() => mailUI.DataDirty, 5, "newMail push");
            game.Send(UISystem.Instance.cityUI, "ButtonMailOnClick");
            game.Require(() => mailUI.MailDataList.Exists(m => m.Id == N(sent["mid"])), 5, "mail listed");
            long diamond = ServerDiamond;
            MailItem item = mailUI.GetComponentsInChildren<MailItem>().First(i => i.MailData != null && i.MailData.Id == N(sent["mid"]));
            game.Send(item, "OnClick");
            game.Require(() => item.MailData.read, 5, "mail read");
            Assert.Equal(diamond + 30, ServerDiamond);
            Assert.Equal(diamond + 30, Player.YuanBao);
            Assert.Equal("A gift", mailUI.detailContentLabel.text);

            mailUI.cdkeyInput.value = "NO-SUCH-KEY";
            game.Send(mailUI, "ButtonCDKeyExchangeOnClick");
            game.Require(() => StartScene.Screen().Contains("\"Invalid CDKey\""), 5, "cdkey refused");
            Assert.Equal(diamond + 30, ServerDiamond);
            StartScene.Click("UISystem/commonDlg");
        }

        [Fact]
        public void J25_WorldChatIsSentAndAPrivateChatDoesNotReachWhoBlacklistedTheSender()
        {
            game.BackToCity();
            WorldChatUI chat = UISystem.Instance.worldChatUI;
            chat.SetToPageShowState();
            game.Require(() => chat.IsVisible, 5, "chat page");
            game.Send(chat, "ButtonWorldOnClick");
            chat.chatInput.value = "hello all";
            game.Send(chat, "ButtonSendOnClick");
            game.Require(() => StartScene.Screen().Contains("wordsLabel: \"hello all\""), 5, "world chat shown");
            Assert.Equal("", chat.chatInput.value);

            // a second player who blacklisted us: our private words stay ours
            Account other = game.Server.Players.Register("social-peer", "x");
            PlayerState peer = game.Server.Players.EnsurePlayer(other);
            peer.Data["chatBlacklist"] = new JsonArray(Player.UID);
            chat.PrepareChatToPlayer(peer.Uid, 0, "social-peer", 10001, 0, 1, 0, "", 1);
            chat.chatInput.value = "psst";
            game.Send(chat, "ButtonSendOnClick");
            game.Require(() => StartScene.Screen().Contains("\"psst\""), 5, "private chat shown");
            Assert.Single((JsonArray)game.ServerPlayer.Data["chatP2p"], c => c["send"]["content"].ToString() == "psst");
            Assert.Null(peer.Data["chatP2p"]);
            game.Send(chat, "ButtonCloseOnClick");
        }

        [Fact]
        public void J26_HeadIconOfAnOwnedHeroIsTakenAnotherRefusedAndTheRankingListsThePlayer()
        {
            game.BackToCity();
            PlayerInfoUI info = UISystem.Instance.playerInfoUI;
            info.EnterMeWithPlayerInfoTypeAndPlayerId(PlayerInfoType.mine, Player.UID, PKType.FromRank);
            game.Require(() => info.IsVisible, 5, "player info page");
            game.Send(info, "ButtonChangeIconOnClick");
            info.ChangeMyIcon(2 * 10000 + 4000);
            game.Require(() => Player.HeadIconId == 24000, 5, "head icon changed");
            Assert.Equal(24000, N(game.ServerPlayer.Player["headIcon"]));
            info.ChangeMyIcon(2 * 10000 + 2001);   // a hero the player has not gained
            game.Frames(10);
            Assert.Equal(24000, Player.HeadIconId);
            Assert.Equal(24000, N(game.ServerPlayer.Player["headIcon"]));

            game.Send(info, "ButtonRankingOnClick");
            game.Send(UISystem.Instance.rankingUI, "ButtonBuildingRankOnClick");
            long levels = ((JsonArray)game.ServerPlayer.Data["building"]).Sum(b => N(b["Level"]));
            game.Require(() => StartScene.Screen().Contains("selfRankItem/payLabel: \"" + levels + "\""), 5, "building ranking");
            Assert.Contains("RankingUI/titleLabel: \"Building ranking\"", StartScene.Screen());
        }
    }
}
