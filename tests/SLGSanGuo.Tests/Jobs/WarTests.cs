/*
 * Drives the game's war features end to end from the client side. Each test goes back to the city
 * through FromCity and seeds the server's player records through Server, under the server's lock.
 * It then presses the pages' handlers with game.Send or StartScene.Click and waits with
 * game.Require until client and server agree. The asserts compare the server's numbers (resources,
 * daily counters, army and prop rows) with what the client holds and shows. The tests share one
 * GameFixture through the "Game" collection, so gold, families and the siege clock carry over from
 * one test to the next. PlayBattle, WorldMapCity, GateTroops and JoinAFamily bundle steps that
 * several paths repeat.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using GameServer;
using UnityEngine;
using UnityPlayer;
using Xunit;

namespace SLGSanGuo.Tests
{
    // Robbers, vassals and taxes, shops, the siege, the arena — opened from the city as a player does, through
    // the pages' own handlers, against the stand-in server's battles, computer-made opponents and shops.
    [Collection("Game"), CleanLog]
    public class WarTests
    {
        /// <summary>
        /// Shared by xUnit across the collection; gives both the server (game.Server,
        /// game.ServerPlayer) and the helpers that drive the client: Send, Require, Frames and
        /// BackToCity.
        /// </summary>
        readonly GameFixture game;
        public WarTests(GameFixture game) { this.game = game; }

        /// <summary>Reads the server's state under its lock (the server answers on its own threads).</summary>
        T Server<T>(Func<PlayerState, T> read)
        {
            // Locking on the server's Players collection keeps these reads and edits from
            // interleaving with its handlers; the seeding lambdas write inside the lock and return
            // 0 only to fit Func.
            lock (game.Server.Players) return read(game.ServerPlayer);
        }

        /// <summary>
        /// Takes a numeric id, so callers cast a ResourceId or pass a shelf's ItemId directly, as
        /// the market test does.
        /// </summary>
        int ServerResource(int rid) { return Server(p => p.Resource(rid)); }

        /// <summary>
        /// Casts a field of the server's player record, such as nRobberWin or diamond, to int.
        /// </summary>
        int ServerPlayerInt(string key) { return Server(p => (int)p.Player[key]); }

        void FromCity()
        {
            game.BackToCity();
            // A dialog left open would take the next tap, so it is dismissed before the test goes
            // on from the city.
            if (UISystem.Instance.commonDlg.gameObject.activeInHierarchy) StartScene.Click("UISystem/commonDlg");
        }

        /// <summary>The battle page plays the server's rounds to the end.</summary>
        void PlayBattle()
        {
            game.Send(UISystem.Instance.battleUI, "ButtonStartFightOnClick");
            // Waiting on the result panel rather than on the start button lets callers read
            // battleResult and the message log only after the rounds are played.
            game.Require(() => UISystem.Instance.battleUI.resultPanel.activeSelf, 60, "the battle's result");
        }

        /// <summary>
        /// Beats a robber with seeded militia, then checks the win counter, the gold reward, the
        /// battle log and the soldiers lost, on both server and client.
        /// </summary>
        [Fact]
        public void RobberIsBeatenInBattleAndItsGoodsPaidAndItsLossesTaken()
        {
            FromCity();
            // given: 60 militia in a battle position (what recruiting would have left), enough for a robber of city level 2
            Soldier militia = GameSystem.Soldiers[SoldierId.MinBing];
            // The server's army row and the client soldier get the same 60, so both sides start
            // equal; 50 action points pay for the attack.
            Server(p => { p.Row("army", "sid", (int)SoldierId.MinBing)["num"] = 60; p.Player["apValue"] = 50.0; return 0; });
            militia.PopulationCount = 60;
            game.Send(UISystem.Instance.mainUI, "ButtonArmyOnClick");
            game.Send(UISystem.Instance.armyGroupUI, "ButtonAttackRobberOnClick");
            PreBattleUI pre = UISystem.Instance.preBattleUI;
            // currentRobberItem is static and set once the robber list is in, so a visible page
            // alone does not show that there is a robber to fight.
            game.Require(() => pre.IsVisible && PreBattleUI.currentRobberItem != null, 10, "the robber page");
            Robber robber = PreBattleUI.currentRobberItem.Robber;
            // Baselines taken before the attack, so the asserts below check differences and gold
            // left by earlier tests does not matter.
            int wins = ServerPlayerInt("nRobberWin"), gold = ServerResource((int)ResourceId.Gold);

            game.Send(pre, "ButtonAttackOnClick");
            // The battle page opens on the attack itself, before any round is played.
            Assert.True(UISystem.Instance.battleUI.IsVisible);
            PlayBattle();

            Assert.True(UISystem.Instance.battleUI.winObject.activeSelf);
            Assert.Equal(1, BattleManager.battleResult);
            Assert.Equal(wins + 1, ServerPlayerInt("nRobberWin"));
            // Gold rises by exactly the robber's first listed reward; for example, 1000 before and
            // a 200 reward must give 1200.
            Assert.Equal(gold + robber.ress[0].ResourceCount, ServerResource((int)ResourceId.Gold));
            Assert.Equal(ServerResource((int)ResourceId.Gold), GameSystem.Resources[ResourceId.Gold].ResourceCount);
            Assert.Contains("Round 1:" + GameSystem.Soldiers[SoldierId.MinBing].NameText + " vs ", UISystem.Instance.battleUI.battleMessageLabel.text);
            // The label must hold the whole builder and not just its first round.
            Assert.Equal(BattleManager.strBuilder.ToString(), UISystem.Instance.battleUI.battleMessageLabel.text);   // the last round's fights too
            // the battle cost soldiers: the server took them, the army page shows what is left
            int left = Server(p => (int)p.Row("army", "sid", (int)SoldierId.MinBing)["num"]);
            // At least one militia lost and at least one left out of 60.
            Assert.InRange(left, 1, 59);
            game.Send(UISystem.Instance.battleUI, "ButtonCloseOnClick");
            FromCity();
            game.Send(UISystem.Instance.mainUI, "ButtonArmyOnClick");
            ArmyGroupItem row = UISystem.Instance.armyGroupUI.ArmyItemList.Find(i => i.Soldier == militia);
            // The army row's label starts with the server's remaining count followed by a slash,
            // for example "42/".
            Assert.StartsWith(left + "/", row.countLabel.text);
        }

        /// <summary>
        /// Seeds a vassal whose tax has been gathering, collects it from the vassal page and checks
        /// the amount, the hourly refusal and the row's tap.
        /// </summary>
        [Fact]
        public void VassalTaxIsCollectedAtTheRateThePageShows()
        {
            FromCity();
            // a vassal won by an earlier invasion, its tax gathering for five seconds (VassalDatas level 1: 60 gold a second)
            long fiveSecondsAgo = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - 5 * 1000L;
            // The lambda creates the subs array when there is none and appends one vassal; the
            // test clears the array at its end so that later tests see no vassal.
            int gold = Server(p =>
            {
                // Clearing levyTime lets the first collection through; the second press then meets
                // the hourly limit.
                p.Player["levyTime"] = 0;
                ((JsonArray)(p.Data["subs"] ??= new JsonArray())).Add(new JsonObject
                {
                ["subID"] = 1077, ["subNick"] = "Zhang Fei", ["subLevel"] = 1, ["tbid"] = 1, ["taxTime"] = fiveSecondsAgo, ["taxResID"] = (int)ResourceId.Gold,
                ["taxlv"] = 1, ["robberNum"] = 0, ["robberTime"] = fiveSecondsAgo, ["taxNum"] = 0, ["headIcon"] = 0,
                });
                return p.Resource((int)ResourceId.Gold);
            });

            game.Send(UISystem.Instance.cityUI, "ButtonVassalsOnClick");
            VassalsUI page = UISystem.Instance.vassalsUI;
            // SubCityCount reaching 1 shows that the client has read the added vassal, not just
            // that the page opened.
            game.Require(() => page.IsVisible && City.SubCityCount == 1, 10, "the vassal list");
            Assert.Contains(" 1/", page.title.text);
            Assert.Contains("vassalNameLabel: \"Zhang Fei\"", StartScene.Screen());
            Assert.DoesNotContain("noVassalTextLabel", StartScene.Screen());
            VassalResourceRateItem rate = page.resourcesGrid.GetComponentsInChildren<VassalResourceRateItem>()[0];
            // 60 gold a second times 60 seconds gives the +3600 shown per minute.
            Assert.Equal("+3600", rate.rateLabel.text);   // gold a minute
            game.Send(page, "TaxOnClick");
            // The client's gold rising is the sign that the tax reply arrived.
            game.Require(() => GameSystem.Resources[ResourceId.Gold].ResourceCount > gold, 10, "the tax");

            int tax = Server(p => (int)p.Data["subs"][0]["taxNum"]);
            // 3600 / 60 = 60 gold a second, so the range is 300 for five seconds up to 540 for
            // nine, which allows for the time the steps took.
            Assert.InRange(tax, 3600 / 60 * 5, 3600 / 60 * 9);   // five seconds and what the steps took, at 60 a second
            Assert.Equal(gold + tax, Server(p => p.Resource((int)ResourceId.Gold)));
            Assert.Equal(gold + tax, GameSystem.Resources[ResourceId.Gold].ResourceCount);
            // the next tax only after an hour: the server refuses it too
            game.Send(page, "TaxOnClick");
            // Five frames give the refused request time to come back; the unchanged server gold is
            // the check.
            game.Frames(5);
            Assert.Equal(gold + tax, Server(p => p.Resource((int)ResourceId.Gold)));
            StartScene.Click("UISystem/VassalsUI/vassalScrollView/vassalsGrid/0");   // the row's tap: the lord's profile
            game.Require(() => UISystem.Instance.playerInfoUI.IsVisible && StartScene.Screen().Contains("Zhang Fei"), 10, "the lord's profile");
            // Empties the subs array again so later tests start without a vassal.
            Server(p => { ((JsonArray)p.Data["subs"]).Clear(); return 0; });
        }

        /// <summary>
        /// Buys one gold-priced resource shelf in the market and checks both balances, the client's
        /// copies and the sold mark.
        /// </summary>
        [Fact]
        public void MarketShelfIsBoughtWithGold()
        {
            FromCity();
            game.Send(UISystem.Instance.mainUI, "ButtonShopOnClick");
            MarketUI market = UISystem.Instance.marketUI;
            game.Require(() => market.IsVisible && market.itemList[0].ItemId != 0, 10, "the market's shelves");
            // Only an unsold resource shelf priced in gold that the server's balance can pay is
            // chosen, so the purchase is expected to succeed.
            MarketItem item = market.itemList.Find(i => !i.IsSold && i.MoneyResourceId == ResourceId.Gold && i.ItemType == ItemType.Resource
                && i.MoneyResourceAmount <= ServerResource((int)ResourceId.Gold));
            // On failure the message lists each shelf as id/type/currency/price/sold, plus the
            // gold held, to show why none matched.
            Assert.True(item != null, string.Join(";", market.itemList.ConvertAll(i => i.ItemId + "/" + i.ItemType + "/" + i.MoneyResourceId + "/" + i.MoneyResourceAmount + "/" + i.IsSold)) + " gold " + ServerResource((int)ResourceId.Gold));
            // goods reads ItemId as a resource id, which holds because the chosen shelf is a
            // Resource item.
            int gold = ServerResource((int)ResourceId.Gold), goods = ServerResource(item.ItemId), price = item.MoneyResourceAmount;

            // The shelf's tap is found by its index in itemList, matching the child name
            // itemList_N.
            StartScene.Click("UISystem/MarketUI/normalObj/itemList_" + market.itemList.IndexOf(item));   // the shelf's tap
            game.Require(() => item.IsSold, 10, "the purchase");

            Assert.Equal(gold - price, ServerResource((int)ResourceId.Gold));
            // Goods grow by what the shelf sells; for example, 500 held and a 100-unit shelf must
            // give 600.
            Assert.Equal(goods + item.SellingResourceAmount, ServerResource(item.ItemId));
            Assert.Equal(ServerResource((int)ResourceId.Gold), GameSystem.Resources[ResourceId.Gold].ResourceCount);
            Assert.Equal(ServerResource(item.ItemId), GameSystem.Resources[(ResourceId)item.ItemId].ResourceCount);
            Assert.True(item.soldMark.activeSelf);
        }

        /// <summary>
        /// Buys the trader's first row for diamonds and checks the diamonds, the sweep cards and
        /// the daily buy count.
        /// </summary>
        [Fact]
        public void TraderSellsSweepCardsForDiamonds()
        {
            FromCity();
            // Server and client get the same 100 diamonds and zero buys today, since the checks
            // expect exactly 90 and 9/10.
            Server(p => { p.Player["diamond"] = 100; p.Daily["nTraderBuy"] = 0; return 0; });
            Player.YuanBao = 100;
            Player.TraderBuyCount = 0;
            int cards = ServerResource((int)ResourceId.SweepCard);
            game.Send(UISystem.Instance.cityUI, "ButtonExclusiveShopOnClick");
            ExclusiveShopUI page = UISystem.Instance.exclusiveShopUI;
            game.Require(() => page.IsVisible, 5, "the trader");
            ExclusiveShopItem cardRow = page.grid.GetComponentsInChildren<ExclusiveShopItem>()[0];
            Assert.Equal(1, cardRow.TraderData.ID);   // TraderDatas 1: 2 sweep cards for 10 diamonds

            StartScene.Click("UISystem/ExclusiveShopUI/grid/shopItemPrefab");   // the first row
            // The tap only raises the confirm dialog; its yes button sends the purchase.
            game.Send(UISystem.Instance.commonDlg, "YesButtonOnClick");

            game.Require(() => Player.TraderBuyCount == 1, 5, "the purchase");
            Assert.Equal(90, ServerPlayerInt("diamond"));
            Assert.Equal(90, Player.YuanBao);
            Assert.Equal(cards + 2, ServerResource((int)ResourceId.SweepCard));
            // 10 buys a day, minus the one just made, shows 9/10.
            Assert.Equal("9/10", page.buyCountLabel.text);
            // A reward dialog left open would block the next test's taps.
            if (UISystem.Instance.rewardDlg.IsVisible) game.Send(UISystem.Instance.rewardDlg, "ConfirmButtonOnClick");
        }

        /// <summary>
        /// Strolls until the travelling merchant opens the market, checks his shelves against the
        /// server, then buys in the secret shop he unlocks.
        /// </summary>
        [Fact]
        public void TheStrollsMerchantBringsShelvesAndOpensTheSecretShop()
        {
            MarketUI market = UISystem.Instance.marketUI;
            // Up to 40 strolls, stopping as soon as one of them opens the market.
            for (int i = 0; i < 40 && !market.IsVisible; i++)
            {
                FromCity();
                if (UISystem.Instance.rewardDlg.IsVisible) game.Send(UISystem.Instance.rewardDlg, "ConfirmButtonOnClick");
                // a new day's strolls and action points (the days a run of strolls would take)
                Server(p => { p.Daily["strollNum"] = 0; p.Player["apValue"] = 50.0; return 0; });
                // The client's stroll count rising marks that the stroll's reply was handled.
                int strolls = Player.StrollCount;
                game.Send(UISystem.Instance.cityUI, "ButtonStrollOnClick");
                game.Require(() => Player.StrollCount > strolls, 5, "the stroll");
            }
            // If 40 strolls never brought the merchant, the short wait here fails the test.
            game.Require(() => market.IsVisible, 1, "the travelling merchant");
            Assert.True(market.normalObj.activeSelf);   // his shelves shown
            // DeepClone copies the shelves while the lock is held, so the asserts work on a copy
            // rather than on the server's live node.
            JsonArray shelves = Server(p => (JsonArray)p.Data["shop"]["shelves"].DeepClone());
            Assert.Equal((int)shelves[0]["rid"], market.itemList[0].ItemId);
            Assert.Equal((int)shelves[5]["price"], market.itemList[5].MoneyResourceAmount);
            // The client's last secret-shop time must equal the server's mysticShopTime.
            Assert.Equal(Server(p => (long)p.Player["mysticShopTime"]), Player.LastSecretShopShowTime);

            // the secret shop's page: the trader's page (TraderSellsSweepCardsForDiamonds buys there) with its own goods and counts
            FromCity();
            // The city's secret-shop button shows only after the merchant has come.
            game.Require(() => UISystem.Instance.cityUI.secretShopButton.activeSelf, 2, "the secret shop's button");
            game.Send(UISystem.Instance.cityUI.secretShopButton.GetComponent<UIEventListener>(), "OnClick");
            SecretShopUI secret = UISystem.Instance.secretShopUI;
            game.Require(() => secret.IsVisible, 5, "the secret shop");
            Assert.Equal(1, secret.grid.GetComponentsInChildren<SecretShopItem>()[0].SecretShopData.ID);   // SecretShopDatas 1: 20 medals for 15 diamonds
            // Remaining buys are shown as 10 minus those already made; for example, 3 made shows
            // 7/10.
            Assert.Equal((10 - Player.SecretShopBuyCount) + "/10", secret.buyCountLabel.text);

            Server(p => { p.Player["diamond"] = 100; return 0; });
            Player.YuanBao = 100;
            int bought = Player.SecretShopBuyCount;
            StartScene.Click("UISystem/SecretShopUI/grid/shopItemPrefab");   // the first row
            game.Send(UISystem.Instance.commonDlg, "YesButtonOnClick");
            game.Require(() => Player.SecretShopBuyCount == bought + 1, 5, "the purchase");
            // 15 diamonds off the seeded 100 leaves 85.
            Assert.Equal(85, ServerPlayerInt("diamond"));
        }

        /// <summary>
        /// Fights the first of three arena rivals, checks the win and the enemy line-up, then opens
        /// the box for medals.
        /// </summary>
        [Fact]
        public void ArenaRivalIsBeatenAndTheBoxPaysMedals()
        {
            FromCity();
            TournamentUI arena = UISystem.Instance.tournamentUI;
            game.Send(UISystem.Instance.cityUI, "ButtonTournamentOnClick");
            // The list counts as loaded once it holds three rivals.
            game.Require(() => arena.IsVisible && arena.grid.GetComponentsInChildren<TournamentPlayerItem>().Length == 3, 10, "the rivals");
            TournamentPlayerItem rival = arena.grid.GetComponentsInChildren<TournamentPlayerItem>()[0];
            int medals = ServerResource((int)ResourceId.Medal);

            game.Send(rival, "OnClick");
            // FightCount reaching 1 shows the arena counted this fight.
            game.Require(() => UISystem.Instance.battleUI.IsVisible && arena.FightCount == 1, 10, "the arena fight");
            game.Require(() => UISystem.Instance.battleUI.resultPanel.activeSelf, 60, "the fight played");
            Assert.True(rival.IsWin);
            // the battle was against this rival's armies
            var rivalArmys = new System.Collections.Generic.List<int>();
            // Reads the rival's soldier ids in order from its army data; the battle's enemy list
            // must match in the same order.
            foreach (SimpleJson.JsonObject army in rival.ArmysArray) rivalArmys.Add(Convert.ToInt32(army["sid"]));
            Assert.Equal(rivalArmys, UISystem.Instance.preBattleUI.EnemySoldiers.ConvertAll(s => (int)s.Id));
            Assert.Equal(1, arena.WinCount);
            // The server's daily arena wins must show the single win.
            Assert.Equal(1, Server(p => (int)p.Daily["arenaWin"]));

            game.Send(UISystem.Instance.battleUI, "ButtonCloseOnClick");
            // Closing the battle returns to the arena page, not to the city.
            Assert.True(arena.IsVisible);   // back in the arena
            game.Send(arena, "ButtonBoxOnClick");
            game.Require(() => arena.BoxReceive == 1, 10, "the box");
            // The box pays 10 medals, on the server and in the client's copy.
            Assert.Equal(medals + 10, ServerResource((int)ResourceId.Medal));
            Assert.Equal(ServerResource((int)ResourceId.Medal), GameSystem.Resources[ResourceId.Medal].ResourceCount);
        }

        /// <summary>
        /// Runs a full siege cycle: a family declares war on a world-map city, sends a troop to its
        /// east gate, speeds the march, fights the defender and reads the settled result.
        /// </summary>
        [Fact]
        public void WorldMapCityIsBesiegedByTheFamilyItsGateFoughtAndSettledWhenTheWarIsOver()
        {
            FromCity();
            // Declaring war needs a family, so one is made if the player has none.
            if (Player.Family == null) JoinAFamily();
            // a march order from the exchange (100 gold)
            game.Send(UISystem.Instance.cityUI, "ButtonExchangeOnClick");
            // The march-order count is read before the exchange is used, so later checks can
            // compare with it.
            int orders = GameSystem.Props[PropId.MovingAccelerationProp].PropCount;
            game.Require(() => UISystem.Instance.exchangeUI.GetComponentsInChildren<ActivityExchangeItem>().Length == 2, 5, "the exchange offers");
            // Picks the offer by its label among the two shown.
            game.Send(UISystem.Instance.exchangeUI.GetComponentsInChildren<ActivityExchangeItem>().First(i => i.nameLabel.text == "Gold for a token"), "ExchangeOnClick");
            game.Require(() => GameSystem.Props[PropId.MovingAccelerationProp].PropCount == orders + 1, 5, "the march order");
            FromCity();
            // guanyu's power in the fighting ranking: his troop at the gate shows the same
            game.Send(UISystem.Instance.cityUI, "ButtonPlayerInfoOnClick");
            game.Send(UISystem.Instance.playerInfoUI, "ButtonRankingOnClick");
            // A Func, so every call searches the ranking rows afresh, both while waiting and when
            // the power is read.
            Func<RechargeActivityRankItem> guanyuRow = () => UISystem.Instance.rankingUI.GetComponentsInChildren<RechargeActivityRankItem>().FirstOrDefault(i => i.nameLabel.text == "guanyu");
            game.Require(() => guanyuRow() != null, 5, "guanyu ranked");
            // The defender's power from the ranking is kept to compare with his troop at the gate.
            string guanyuPower = guanyuRow().payLabel.text;
            FromCity();

            StateCityItem city = WorldMapCity();
            Assert.True(UISystem.Instance.worldMapUI.stateItems.All(s => s.IsOpenState));   // its 3 cities, all open to sieges, lie in both states
            Assert.Equal(AttackCityState.DeclareAndSendArmy, UISystem.Instance.attackCityUI.AttackCityState);
            // The chosen city is the second one in the state, with number 2.
            Assert.Equal(2, city.cityNo);
            Assert.Equal("Peach Garden", city.cityLordLabel.text);
            game.Send(city, "ItemOnClick");
            AttackCityUI siege = UISystem.Instance.attackCityUI;
            // ChosenCityNo confirms the page opened for city 2, not for a city left from before.
            game.Require(() => siege.IsVisible && siege.ChosenCityNo == 2, 10, "the siege page");
            Assert.Equal(2, CitySummary.Instance.cityId);
            // One troop at the east gate: only the defender's.
            Assert.Equal("1", siege.eastGateLabel.text);   // guanyu's troop

            StartScene.Click("UISystem/AttackCityUI/buttonDeclareWar");
            game.Send(UISystem.Instance.commonDlg, "YesButtonOnClick");
            // The war counts as declared once the send-troops button shows and the declaring
            // family's label holds this player's family.
            game.Require(() => siege.buttonSendTroops.activeSelf && siege.declareFamilyLabel.text.Contains(Player.Family.Name), 10, "the war declared");
            Assert.Equal(2, Player.Family.DeclareWarCityId);

            // the siege troop: MinBing in a battle position by the tap on its row, its heroes confirmed on the hero page (setPreTroop)
            game.Send(siege, "ButtonEditArmysOnClick");
            Soldier minBing = GameSystem.Soldiers[SoldierId.MinBing];
            ArmyGroupItem row = UISystem.Instance.armyGroupUI.ArmyItemList.Find(i => i.Soldier == minBing);
            // The battle-position tap is skipped when MinBing is already in the new siege set, so
            // the mark checked next is set either way.
            if (!GameSystem.newAttackCityPkSoldiers.ContainsKey(SoldierId.MinBing)) game.Send(row.battlePosButton.GetComponent<UIEventListener>(), "OnClick");
            Assert.True(row.battlePosMark.activeSelf);
            game.Send(row.GetComponent<UIEventListener>(), "OnClick");
            // The hero button of row 1001 opens hero choosing; confirming it commits the siege
            // troop.
            StartScene.Click("UISystem/ArmyInfoUI/fromAttackCityGrid/1001/chooseHeroButton");   // the army row's hero button
            game.Send(UISystem.Instance.heroChoosingUI, "ConfirmDispatchSelectedHeros");
            game.Require(() => GameSystem.attackCityPkSoldiers.ContainsKey(SoldierId.MinBing), 10, "the siege troop");
            // The server's preTroop must carry the same number of soldiers as the client's
            // MinBing.
            Assert.Equal(minBing.PopulationCount, Server(p => (int)p.Data["preTroop"][0]["num"]));
            if (UISystem.Instance.armyInfoUI.IsVisible) game.Send(UISystem.Instance.armyInfoUI, "ButtonCloseOnClick");
            game.Send(UISystem.Instance.armyGroupUI, "ButtonCloseOnClick");
            game.Send(siege, "ButtonEastGateOnClick");
            // Two troops at the gate once the player's troop is sent there.
            game.Require(() => siege.eastGateLabel.text == "2", 10, "the troop at the east gate");

            // the gate's troops: mine marching, guanyu's arrived; a march order brings mine ten minutes (PropDatas 1002) nearer
            AttackCityArmyItem[] troops = GateTroops(siege, t => t.Length == 2);
            // The player's troop is picked by peer id and the defender's by name, so the order of
            // the list does not matter.
            AttackCityArmyItem mine = troops.Single(i => i.PeerUid == Player.UID), guard = troops.Single(i => i.PlayerName == "guanyu");
            Assert.Equal(guanyuPower, guard.fightForceLabel.text);
            long arrive = mine.ArriveTimeStamp;
            // Freshly sent, the troop has not arrived yet.
            Assert.False(mine.CheckArrived());
            game.Send(mine, "SelectButtonOnClick");
            game.Send(siege.speedUpDialog, "YesButtonOnClick");
            game.Require(() => mine.ArriveTimeStamp < arrive, 10, "the march order used");
            // A march order takes 600 * 1000 ms, ten minutes, off the arrival time.
            Assert.Equal(arrive - 600 * 1000L, mine.ArriveTimeStamp);
            // The order is used up on both sides, leaving the count from before the exchange.
            Assert.Equal(orders, GameSystem.Props[PropId.MovingAccelerationProp].PropCount);
            Assert.Equal(orders, Server(p => (int)p.Row("prop", "pid", (int)PropId.MovingAccelerationProp)["num"]));

            // arrived twenty minutes on: a tap on guanyu's troop, my troop picked, the pre-fight; the loser's troop leaves the gate
            game.Server.AdvanceSiegeClock(20 * 60 * 1000L);
            // The lambda ignores the list and reopens the gate until the player's troop shows as
            // arrived.
            GateTroops(siege, _ => mine.CheckArrived());
            game.Send(guard, "SelectButtonOnClick");
            PreAttackCityDetailContent preFight = siege.preAttackCityDetailContent;
            // The pre-fight grid offers the player's own troop to pick.
            AttackCityArmyItem myTroop = preFight.grid.GetComponentInChildren<AttackCityArmyItem>();
            Assert.Equal(Player.UID, myTroop.PeerUid);
            game.Send(myTroop, "SelectButtonOnClick");
            int left = Player.LeftPreAttackCityFightCount;
            game.Send(preFight, "ButtonConfirmOnClick");
            // The loser's troop leaves, so the gate count drops from 2 to 1.
            game.Require(() => !preFight.gameObject.activeSelf && siege.eastGateLabel.text == "1", 10, "the pre-fight");
            Assert.Equal(left - 1, Player.LeftPreAttackCityFightCount);
            // The server counts fights used; for example, a maximum of 3 with 3 left before means
            // 1 used now.
            Assert.Equal(Constant.MAX_PRE_ATTACK_CITY_FIGHT_COUNT - left + 1, Server(p => (int)p.Daily["nSiegePK"]));
            BattleUI battle = UISystem.Instance.battleUI;
            // The result is read once the pre-fight closes; the win mark must agree with it.
            bool won = BattleManager.battleResult == 1;
            // Keeps closing the battle page until it is hidden, after the rounds are played.
            game.Require(() => { if (battle.IsVisible) game.Send(battle, "ButtonCloseOnClick"); return !battle.IsVisible; }, 60, "the pre-fight played");
            Assert.Equal(won, battle.winObject.activeSelf);
            Assert.Contains("Round 1:", battle.battleMessageLabel.text);
            Assert.Equal("guanyu", battle.enemyNameLabel.text);   // the defender named; closed, back to the siege page
            Assert.True(siege.IsVisible);
            // The winner's troop is the one left at the gate.
            Assert.Equal(won ? Player.PlayerName : "guanyu", GateTroops(siege, t => t.Length == 1)[0].PlayerName);

            // the siege clock past the war: the server settles the city, the push refreshes the family's cities
            game.Server.AdvanceSiegeClock((long)siege.GetLeftPreWarTime().TotalMilliseconds + 31 * 60 * 1000L);
            // Settled: the state is Result, the page is closed and the family's declared city is
            // cleared.
            game.Require(() => siege.AttackCityState == AttackCityState.Result && !siege.IsVisible && Player.Family.DeclareWarCityId == 0, 10, "the war's result");
            // Either outcome is allowed; the asserts below follow whichever the server decided.
            bool taken = Player.Family.OwnCityList.Contains(2);   // what the pre-fight left of the troops against zhangfei's
            game.Send(city, "ItemOnClick");
            game.Require(() => siege.IsVisible && siege.cityLogsLabel.text.Contains(Player.Family.Name + (taken ? " took the city" : " was driven back")), 10, "the war's log");
            // warResult is 1 when the city was taken and 2 when the family was driven back.
            Assert.Equal(taken ? 1 : 2, CitySummary.Instance.warResult);
            Assert.Equal("0", siege.eastGateLabel.text);

            // on to the next cycle's declare phase, for the other tests
            game.Server.AdvanceSiegeClock(3600 * 1000L);
            game.Require(() => siege.AttackCityState == AttackCityState.DeclareAndSendArmy && !siege.IsVisible, 10, "the next cycle");
            FromCity();
        }

        /// <summary>The world map's first state opened from the city, and its second city (Chenliu).</summary>
        StateCityItem WorldMapCity()
        {
            WorldMapUI map = UISystem.Instance.worldMapUI;
            game.Send(UISystem.Instance.cityUI, "ButtonWorldMapOnClick");
            // Three opened cities show that the siege cycle's data has arrived.
            game.Require(() => map.IsVisible && Player.OpendACCityId.Count == 3, 10, "the siege cycle");
            // A map left showing cities is closed back to the states so that a state can be
            // tapped.
            if (map.citiesObj.activeSelf) game.Send(map, "CloseButtonOnClick");   // the cities it showed last: back to the states
            game.Send(map.stateItems[0].GetComponent<UIEventListener>(), "OnClick");   // a tap on the first state
            // The state's second entry must be city number 2 before it is returned.
            game.Require(() => map.citiesObj.activeSelf && map.stateCityItems[1].cityNo == 2, 10, "the state's cities");
            return map.stateCityItems[1];
        }

        /// <summary>The east gate's troops, listed by a tap on its troop count, once the list is as expected.</summary>
        AttackCityArmyItem[] GateTroops(AttackCityUI siege, Func<AttackCityArmyItem[], bool> listed)
        {
            // A tap on the east gate's troop count opens the list of its troops.
            game.Send(siege.eastGateLabel.GetComponent<UIEventListener>(), "OnClick");
            // listed decides when the list is complete, for example two troops or an arrived
            // march.
            game.Require(() => siege.gatePage.activeInHierarchy && listed(siege.gateArmyGrid.GetComponentsInChildren<AttackCityArmyItem>()), 10, "the gate's troops");
            return siege.gateArmyGrid.GetComponentsInChildren<AttackCityArmyItem>();
        }

        /// <summary>Makes a family on the family page.</summary>
        void JoinAFamily()
        {
            FamilyUI page = UISystem.Instance.familyUI;
            game.Send(UISystem.Instance.cityUI, "ButtonFamilyOnClick");
            game.Require(() => page.IsVisible, 10, "the family page");
            if (Player.Family == null)
            {
                game.Require(() => page.notInFamilyContent.activeSelf, 10, "the family list");
                // Server and client both gain 500 diamonds, so the family can be paid for.
                Server(p => p.Player["diamond"] = (int)p.Player["diamond"] + 500);
                Player.YuanBao += 500;
                page.familyNameInput.value = "Wolves";
                // Creating the family makes Player.Family non-null once the server answers.
                game.Send(page, "ButtonConfirmCreateFamilyOnClick");
                game.Require(() => Player.Family != null, 10, "the new family");
            }
            FromCity();
        }
    }
}
