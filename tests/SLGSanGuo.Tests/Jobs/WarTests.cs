using System;
using System.Text.Json.Nodes;
using GameServer;
using UnityEngine;
using UnityPlayer;
using Xunit;

namespace SLGSanGuo.Tests
{
    // J16 robbers, J17 vassals and taxes, J18 shops, J32 siege, J34 arena — through the pages' own handlers
    // against the stand-in server's battles, computer-made opponents and shops.
    [Collection("Game"), CleanLog]
    public class WarTests
    {
        readonly GameFixture game;
        public WarTests(GameFixture game) { this.game = game; }

        /// <summary>Reads the server's state under its lock (the server answers on its own threads).</summary>
        T Server<T>(Func<PlayerState, T> read)
        {
            lock (game.Server.Players) return read(game.ServerPlayer);
        }

        int R(int rid) { return Server(p => p.Resource(rid)); }

        int P(string key) { return Server(p => (int)p.Player[key]); }

        void FromCity()
        {
            game.BackToCity();
            if (UISystem.Instance.commonDlg.gameObject.activeInHierarchy) StartScene.Click("UISystem/commonDlg");
        }

        /// <summary>The battle page plays the server's rounds to the end.</summary>
        void PlayBattle()
        {
            game.Send(UISystem.Instance.battleUI, "ButtonStartFightOnClick");
            game.Require(() => UISystem.Instance.battleUI.resultPanel.activeSelf, 60, "the battle's result");
        }

        [Fact]
        public void RobberIsBeatenInBattleAndItsGoodsPaid()
        {
            FromCity();
            game.Send(UISystem.Instance.mainUI, "ButtonArmyOnClick");
            game.Send(UISystem.Instance.armyGroupUI, "ButtonAttackRobberOnClick");
            PreBattleUI pre = UISystem.Instance.preBattleUI;
            game.Require(() => pre.IsVisible && PreBattleUI.currentRobberItem != null, 10, "the robber page");
            Robber robber = PreBattleUI.currentRobberItem.Robber;
            int wins = P("nRobberWin"), gold = R(1000);

            game.Send(pre, "ButtonAttackOnClick");
            Assert.True(UISystem.Instance.battleUI.IsVisible);
            PlayBattle();

            Assert.True(UISystem.Instance.battleUI.winObject.activeSelf);
            Assert.Equal(1, BattleManager.battleResult);
            Assert.Equal(wins + 1, P("nRobberWin"));
            Assert.Equal(gold + robber.ress[0].ResourceCount, R(1000));
            Assert.Equal(R(1000), GameSystem.Resources[ResourceId.Gold].ResourceCount);
            Assert.Contains("Round 1:" + GameSystem.Soldiers[SoldierId.MinBing].NameText + " vs ", UISystem.Instance.battleUI.battleMessageLabel.text);
            game.Send(UISystem.Instance.battleUI, "ButtonCloseOnClick");
        }

        [Fact]
        public void VassalTaxIsCollectedAtItsHourlyRate()
        {
            FromCity();
            // a vassal won by an earlier invasion, its tax gathering for two hours (VassalDatas level 1: 60 gold an hour)
            long twoHoursAgo = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - 2 * 3600 * 1000L;
            int gold = Server(p =>
            {
                p.Player["levyTime"] = 0;
                ((JsonArray)(p.Data["subs"] ??= new JsonArray())).Add(new JsonObject
                {
                ["subID"] = 1077, ["subNick"] = "Zhang Fei", ["subLevel"] = 1, ["tbid"] = 1, ["taxTime"] = twoHoursAgo, ["taxResID"] = 1000,
                ["taxlv"] = 1, ["robberNum"] = 0, ["robberTime"] = twoHoursAgo + 3600 * 1000L, ["taxNum"] = 0, ["headIcon"] = 0,
                });
                return p.Resource(1000);
            });

            game.Send(UISystem.Instance.cityUI, "ButtonVassalsOnClick");
            VassalsUI page = UISystem.Instance.vassalsUI;
            game.Require(() => page.IsVisible && City.SubCityCount == 1, 10, "the vassal list");
            Assert.Contains(" 1/", page.title.text);
            Assert.Contains("vassalNameLabel: \"Zhang Fei\"", StartScene.Screen());
            game.Send(page, "TaxOnClick");
            game.Require(() => GameSystem.Resources[ResourceId.Gold].ResourceCount > gold, 10, "the tax");

            Assert.Equal(gold + 120, Server(p => p.Resource(1000)));
            Assert.Equal(gold + 120, GameSystem.Resources[ResourceId.Gold].ResourceCount);
            Assert.Equal(120, Server(p => (int)p.Data["subs"][0]["taxNum"]));
            // the next tax only after an hour: the server refuses it too
            game.Send(page, "TaxOnClick");
            game.Frames(5);
            Assert.Equal(gold + 120, Server(p => p.Resource(1000)));
            Server(p => { ((JsonArray)p.Data["subs"]).Clear(); return 0; });
        }

        [Fact]
        public void MarketShelfIsBoughtWithGold()
        {
            FromCity();
            game.Send(UISystem.Instance.mainUI, "ButtonShopOnClick");
            MarketUI market = UISystem.Instance.marketUI;
            game.Require(() => market.IsVisible && market.itemList[0].ItemId != 0, 10, "the market's shelves");
            MarketItem item = market.itemList.Find(i => !i.IsSold && i.MoneyResourceId == ResourceId.Gold && i.ItemType == ItemType.Resource
                && i.MoneyResourceAmount <= R(1000));
            Assert.True(item != null, string.Join(";", market.itemList.ConvertAll(i => i.ItemId + "/" + i.ItemType + "/" + i.MoneyResourceId + "/" + i.MoneyResourceAmount + "/" + i.IsSold)) + " gold " + R(1000));
            int gold = R(1000), goods = R(item.ItemId), price = item.MoneyResourceAmount;

            game.Send(item, "ItemOnClick");
            game.Require(() => item.IsSold, 10, "the purchase");

            Assert.Equal(gold - price, R(1000));
            Assert.Equal(goods + item.SellingResourceAmount, R(item.ItemId));
            Assert.Equal(R(1000), GameSystem.Resources[ResourceId.Gold].ResourceCount);
            Assert.Equal(R(item.ItemId), GameSystem.Resources[(ResourceId)item.ItemId].ResourceCount);
            Assert.True(item.soldMark.activeSelf);
        }

        [Fact]
        public void TraderBuyIsRefusedWithoutDiamonds()
        {
            FromCity();
            int diamonds = P("diamond"), cards = R(4004);
            Server(p => p.Player["diamond"] = 5);
            try
            {
                game.Send(UISystem.Instance.exclusiveShopUI, "BuyShopItem", 1);
                game.Frames(5);
                Assert.Equal(5, P("diamond"));
                Assert.Equal(cards, R(4004));
                Assert.Contains("diamond not enough", StartScene.Screen());
            }
            finally
            {
                Server(p => p.Player["diamond"] = diamonds);
                if (UISystem.Instance.commonDlg.gameObject.activeInHierarchy) StartScene.Click("UISystem/commonDlg");
            }
        }

        [Fact]
        public void ArenaRivalIsBeatenAndTheBoxPaysMedals()
        {
            FromCity();
            TournamentUI arena = UISystem.Instance.tournamentUI;
            arena.SetPageVisible(true);
            game.Require(() => arena.grid.GetComponentsInChildren<TournamentPlayerItem>().Length == 3, 10, "the rivals");
            TournamentPlayerItem rival = arena.grid.GetComponentsInChildren<TournamentPlayerItem>()[0];
            int medals = R(4005);

            game.Send(rival, "OnClick");
            game.Require(() => UISystem.Instance.battleUI.IsVisible && arena.FightCount == 1, 10, "the arena fight");
            game.Require(() => UISystem.Instance.battleUI.resultPanel.activeSelf, 60, "the fight played");
            Assert.True(rival.IsWin);
            Assert.Equal(1, arena.WinCount);
            Assert.Equal(1, Server(p => (int)p.Daily["arenaWin"]));

            game.Send(UISystem.Instance.battleUI, "ButtonCloseOnClick");
            game.Send(arena, "ButtonBoxOnClick");
            game.Require(() => arena.BoxReceive == 1, 10, "the box");
            Assert.Equal(medals + 10, R(4005));
            Assert.Equal(R(4005), GameSystem.Resources[ResourceId.Medal].ResourceCount);
        }

        [Fact]
        public void WorldMapCityIsBesiegedByTheFamilyAndSettledWhenTheWarIsOver()
        {
            FromCity();
            if (Player.Family == null) JoinAFamily();
            WorldMapUI map = UISystem.Instance.worldMapUI;
            map.EnterFromStateMap(true);
            game.Require(() => Player.OpendACCityId.Count == 3, 10, "the siege cycle");
            Assert.Equal(AttackCityState.DeclareAndSendArmy, UISystem.Instance.attackCityUI.AttackCityState);

            map.stateItems[0].stateId = 1; // as the scene's inspector set it
            map.StateItemOnClick(map.stateItems[0].gameObject);
            game.Require(() => map.citiesObj.activeSelf, 10, "the state's cities");
            StateCityItem city = map.stateCityItems[0];
            Assert.Equal(1, city.cityNo);

            game.Send(city, "ItemOnClick");
            AttackCityUI siege = UISystem.Instance.attackCityUI;
            game.Require(() => siege.IsVisible && siege.ChosenCityNo == 1, 10, "the siege page");
            Assert.Equal(1, CitySummary.Instance.cityId);
            Assert.Equal("0", siege.eastGateLabel.text);

            game.Send(siege, "ButtonDeclareWarOnClick");
            game.Send(UISystem.Instance.commonDlg, "YesButtonOnClick");
            game.Require(() => siege.buttonSendTroops.activeSelf && siege.declareFamilyLabel.text.Contains(Player.Family.Name), 10, "the war declared");
            Assert.Equal(1, Player.Family.DeclareWarCityId);

            // the siege troop: MinBing in a battle position, its heroes confirmed on the hero page (setPreTroop)
            game.Send(siege, "ButtonEditArmysOnClick");
            Soldier minBing = GameSystem.Soldiers[SoldierId.MinBing];
            if (!GameSystem.newAttackCityPkSoldiers.ContainsKey(SoldierId.MinBing)) UISystem.Instance.armyGroupUI.ToggleBattlePos(minBing);
            UISystem.Instance.heroChoosingUI.EnterMeWithStorage(minBing.AttackCityPreparedSoldierStorage);
            game.Send(UISystem.Instance.heroChoosingUI, "ConfirmDispatchSelectedHeros");
            game.Require(() => GameSystem.attackCityPkSoldiers.ContainsKey(SoldierId.MinBing), 10, "the siege troop");
            Assert.Equal(minBing.PopulationCount, Server(p => (int)p.Data["preTroop"][0]["num"]));
            UISystem.Instance.armyGroupUI.SetPageVisible(false);
            game.Send(siege, "ButtonEastGateOnClick");
            game.Require(() => siege.eastGateLabel.text == "1", 10, "the troop at the east gate");

            // the siege clock past the war: the server settles the city, the push refreshes the family's cities
            game.Server.AdvanceSiegeClock((long)siege.GetLeftPreWarTime().TotalMilliseconds + 31 * 60 * 1000L);
            game.Require(() => siege.AttackCityState == AttackCityState.Result && !siege.IsVisible && Player.Family.DeclareWarCityId == 0, 10, "the war's result");
            Assert.DoesNotContain(1, Player.Family.OwnCityList);   // 20 MinBing against the garrison's 200
            game.Send(city, "ItemOnClick");
            game.Require(() => siege.IsVisible && siege.cityLogsLabel.text.Contains(Player.Family.Name + " was driven back"), 10, "the war's log");
            Assert.Equal(2, CitySummary.Instance.warResult);
            Assert.Equal("0", siege.eastGateLabel.text);

            // on to the next cycle's declare phase, for the other tests
            game.Server.AdvanceSiegeClock(3600 * 1000L);
            game.Require(() => siege.AttackCityState == AttackCityState.DeclareAndSendArmy && !siege.IsVisible, 10, "the next cycle");
            map.SetPageVisible(false);
        }

        /// <summary>Makes a family on the family page, as J27 does.</summary>
        void JoinAFamily()
        {
            FamilyUI page = UISystem.Instance.familyUI;
            UISystem.Instance.cityUI.ButtonFamilyOnClick();
            game.Require(() => page.IsVisible, 10, "the family page");
            if (Player.Family == null)
            {
                game.Require(() => page.notInFamilyContent.activeSelf, 10, "the family list");
                Server(p => p.Player["diamond"] = (int)p.Player["diamond"] + 500);
                Player.YuanBao += 500;
                page.familyNameInput.value = "Wolves";
                game.Send(page, "ButtonConfirmCreateFamilyOnClick");
                game.Require(() => Player.Family != null, 10, "the new family");
            }
            FromCity();
        }
    }
}
