using System;
using System.Linq;
using System.Text.Json.Nodes;
using GameServer;
using UnityPlayer;
using Xunit;

namespace SLGSanGuo.Tests
{
    // J27-J31, J33: the family page (FamilyUI and its tabs) and the faction battle page, against the stand-in server.
    [Collection("Game"), CleanLog]
    public class FamilyTests
    {
        readonly GameFixture game;
        public FamilyTests(GameFixture game) { this.game = game; }

        FamilyUI Page { get { return UISystem.Instance.familyUI; } }

        /// <summary>Gives the player diamonds on the server and in the model, as a recharge would.</summary>
        void GiveDiamonds(int n)
        {
            game.ServerPlayer.Player["diamond"] = (int)game.ServerPlayer.Player["diamond"] + n;
            Player.YuanBao += n;
        }

        /// <summary>Opens the family page from the city, creating the family first when the player has none.</summary>
        void OpenFamily()
        {
            game.BackToCity();
            UISystem.Instance.cityUI.ButtonFamilyOnClick();
            game.Require(() => Page.IsVisible, 10, "the family page");
            if (Player.Family == null)
            {
                game.Require(() => Page.notInFamilyContent.activeSelf, 10, "the family list");
                GiveDiamonds(500);
                Page.familyNameInput.value = "Wolves";
                game.Send(Page, "ButtonConfirmCreateFamilyOnClick");
                game.Require(() => Player.Family != null && Page.inFamilyContent.activeSelf, 10, "the new family");
            }
        }

        [Fact]
        public void CreatingAFamilyCostsDiamondsAndTheDailyCheckInGivesFamilyCoins()
        {
            int diamonds = (int)game.ServerPlayer.Player["diamond"];
            OpenFamily();
            Assert.Equal("Wolves", Player.Family.Name);
            Assert.Equal(FamilyRole.Owner, Player.FamilyRole);
            Assert.Equal(Player.Family.ID, (int)game.ServerPlayer.Player["teamid"]);
            Assert.Equal(diamonds, (int)game.ServerPlayer.Player["diamond"]);   // the 500 given, spent
            Assert.Contains("Wolves", Page.inFamilyContentTitleLabel.text);

            int coins = game.ServerPlayer.Resource((int)ResourceId.FamilyCoin);
            game.Send(Page, "ButtonCheckInOnClick");
            game.Require(() => Player.TodayCheckIn, 10, "the check-in");
            Assert.True(game.ServerPlayer.Resource((int)ResourceId.FamilyCoin) > coins);
            Assert.Equal(game.ServerPlayer.Resource((int)ResourceId.FamilyCoin), GameSystem.Resources[ResourceId.FamilyCoin].ResourceCount);
            Assert.Equal(1, Player.Family.Activeness);
        }
        [Fact]
        public void TheFamilyShopSellsForFamilyCoinsOncePerShelf()
        {
            OpenFamily();
            game.ServerPlayer.ChangeResource((int)ResourceId.FamilyCoin, 100);
            GameSystem.ChangeResourceCount(ResourceId.FamilyCoin, 100);
            game.Send(Page, "ShopTabOnClick");
            Page.familyShopContent.RefreshShopItemsFreely();
            game.Require(() => Page.familyShopContent.GetComponentsInChildren<FamilyShopItem>().Length > 0, 10, "the shop shelves");
            FamilyShopItem item = Page.familyShopContent.GetComponentsInChildren<FamilyShopItem>()[0];
            int coins = game.ServerPlayer.Resource((int)ResourceId.FamilyCoin);
            game.Send(item, "ButtonBuyOnClick");
            game.Send(UISystem.Instance.commonDlg, "YesButtonOnClick");
            game.Require(() => item.IsSold, 10, "the goods sold");
            Assert.Equal(coins - item.FamilyShopData.price, game.ServerPlayer.Resource((int)ResourceId.FamilyCoin));
            Assert.Equal(game.ServerPlayer.Resource((int)ResourceId.FamilyCoin), GameSystem.Resources[ResourceId.FamilyCoin].ResourceCount);
        }

        [Fact]
        public void ARedPacketSentToTheFamilyCanBeReceivedOnce()
        {
            OpenFamily();
            game.ServerPlayer.Player["vip"] = 3;
            Player.Vip = 3;
            GiveDiamonds(100);
            FamilyMoneyPacketContent packets = Page.familyMoneyPacketContent;
            game.Send(Page, "RankOnClick");
            game.Send(packets, "SendMoneyPacketOnClick");
            int before = (int)game.ServerPlayer.Player["diamond"];
            game.Send(packets.sendMoneyPacketDialog, "Send100YuanBaoOnClick");
            game.Send(packets.sendMoneyPacketDialog, "YesButtonOnClick");
            game.Require(() => (int)game.ServerPlayer.Player["diamond"] == before - 100 && Player.YuanBao == before - 100, 10, "the packet sent");
            packets.RefreshContent();
            game.Require(() => packets.GetComponentsInChildren<MoneyPacketGiverItem>().Length > 0, 10, "the packet listed");
            game.Send(packets.GetComponentsInChildren<MoneyPacketGiverItem>()[0], "ReceiveButtonOnClick");
            game.Require(() => Player.YuanBao > before - 100, 10, "a share received");
            Assert.Equal((int)game.ServerPlayer.Player["diamond"], Player.YuanBao);
        }

        [Fact]
        public void FeedingThePetWithWoodRaisesItsLevel()
        {
            OpenFamily();
            game.Send(Page, "PetTabOnClick");
            FamilyPet pet = Player.Family.PetDict[1001];
            int level = pet.Level, wood = game.ServerPlayer.Resource((int)ResourceId.Wood);
            Page.familyPetTowerContent.detailPage.ShowPetDetail(pet);
            game.Send(Page.familyPetTowerContent.detailPage, "FeedPetForLevelOnClick");
            PetFeedDialog dialog = Page.familyPetTowerContent.petFeedDialog;
            game.Send(dialog.adjustNumberControl, "MaxButtonOnClick");
            game.Send(dialog, "FeedOnClick");
            game.Require(() => pet.Level == level + 1, 10, "the pet's level");
            Assert.True(game.ServerPlayer.Resource((int)ResourceId.Wood) < wood);
            Assert.Equal(game.ServerPlayer.Resource((int)ResourceId.Wood), GameSystem.Resources[ResourceId.Wood].ResourceCount);
        }

        [Fact]
        public void CreatingAFightTeamListsItWithThePlayerAsMember()
        {
            OpenFamily();
            game.Send(Page, "FamilyFightTeamTabOnClick");
            FamilyFightTeamContent content = Page.familyFightTeamContent;
            game.Send(content, "CreateTeamOnClick");
            FamilyFightTeamJoinDialog dialog = content.familyFightTeamJoinDialog;
            dialog.SwitchSoldier(SoldierId.MinBing);
            dialog.SetHeros(new System.Collections.Generic.List<Hero> { GameSystem.Heros[(HeroId)4000] });
            game.Send(dialog, "ConfirmOnClick");
            game.Require(() => game.ServerPlayer.Data["fightGroup"] != null, 10, "the team joined");
            content.ShowTeamListPage();
            game.Require(() => content.teamListGrid.GetComponentsInChildren<UILabel>().Any(l => l.text.StartsWith(Player.PlayerName)), 10, "the team listed");
        }

        [Fact]
        public void AHeroOnTheFamilyExpeditionBringsTheRewardWhenItIsOverAndIsFreeAgain()
        {
            OpenFamily();
            game.Send(Page, "FamilyTeamTabOnClick");
            game.Require(() => Page.familyTeamTable.GetComponentsInChildren<FamilyTeamItem>().Length > 0, 10, "the expedition teams");
            Assert.Equal(FamilyTeamState.Ready, Player.FamilyTeamState);
            Hero hero = GameSystem.Heros.Values.FirstOrDefault(h => h.Gained && h.State == HeroState.Free);
            if (hero == null)   // every hero busy: one more, on the server and in the model
            {
                hero = GameSystem.Heros.Values.Last(h => !h.Gained);
                game.ServerPlayer.Data["heros"].AsArray().Add(new JsonObject { ["heroid"] = (int)hero.Id, ["herolv"] = 1, ["busy"] = 0 });
                hero.Gained = true;
            }
            game.Send(Page, "JoinFamilyTeamOnClick");
            game.Require(() => UISystem.Instance.heroChoosingUI.IsVisible, 10, "the hero chooser");
            UISystem.Instance.heroChoosingUI.SelectHeroForFamilyTeam(hero);
            game.Require(() => GameSystem.MyFamilyTeamStorage.CurrentHero == hero && hero.State == HeroState.FamilyTeamIdle, 10, "the hero signed up");

            // the expedition clock past the set-out hour and the eight hours away: the state change is pushed (teamGroup)
            int coins = game.ServerPlayer.Resource(4006);
            game.Server.AdvanceExpeditionClock(9 * 3600000L);
            game.Require(() => Player.FamilyTeamState == FamilyTeamState.Finished && hero.State == HeroState.FamilyTeamFinished, 10, "the expedition over");
            game.Send(Page, "JoinFamilyTeamOnClick");
            game.Send(Page.familyTeamSummaryContent, "RewardOnClick");
            game.Require(() => GameSystem.MyFamilyTeamStorage.CurrentHero == null && hero.State == HeroState.Free, 10, "the reward received");
            Assert.True(game.ServerPlayer.Resource(4006) > coins);
            Assert.Equal(game.ServerPlayer.Resource(4006), GameSystem.Resources[(ResourceId)4006].ResourceCount);
            Assert.Equal(0, (int)game.ServerPlayer.Data["heros"].AsArray().First(h => (int)h["heroid"] == (int)hero.Id)["busy"]);
            UISystem.CloseRewardDialog();
        }

        [Fact]
        public void JoiningAFactionRegistersThePlayerOnItsSide()
        {
            game.BackToCity();
            FactionBattleUI ui = UISystem.Instance.factionBattleUI;
            ui.Enter(true);
            game.Require(() => ui.IsVisible && FactionBattleUI.CurrentChapterID == 1001, 10, "the faction battle page");
            ui.ChapterItemOnClick(FactionBattleUI.CurrentChapterID, FactionBattleUI.CurrentChapterID);
            game.Send(ui, "JoinAButtonOnClick");
            game.Send(UISystem.Instance.commonDlg, "YesButtonOnClick");
            game.Require(() => FactionBattleUI.FBMyInfo.factionId == FactionID.Faction1, 10, "the faction joined");
            ui.SetPageVisible(false);
        }

        [Fact]
        public void TheFactionBattleMovesToDeploymentWhenTheJoinPhaseEnds()
        {
            game.BackToCity();
            FactionBattleUI ui = UISystem.Instance.factionBattleUI;
            ui.Enter(true);
            game.Require(() => ui.IsVisible && FactionBattleUI.CurrentChapterID == 1001, 10, "the faction battle page");
            Assert.Equal(FactionBattlePhase.Join, FactionBattleUI.CurrentPhase);
            if (FactionBattleUI.FBMyInfo.factionId == FactionID.None)
            {
                ui.JoinBattle(1);
                game.Require(() => FactionBattleUI.FBMyInfo.factionId == FactionID.Faction1, 10, "the faction joined");
            }
            // the server's clock past the join phase's end (FactionBattleDatas JoinHours): the phase change is pushed
            long step = (long)ui.GetCurrentPhaseLeftTime().TotalMilliseconds + 60000;
            game.Server.AdvanceFactionClock(step);
            game.Require(() => FactionBattleUI.CurrentPhase == FactionBattlePhase.Operate, 10, "the deployment phase");
            Assert.Equal("Deployment", ui.mapPhaseLabel.text);

            // on by the rest of the battle's hours: the next battle's join phase, for the other tests
            JsonNode row = ServerTables.Rows("Faction/FactionBattleDatas.unity3d", "FactionBattleDatas")[0];
            int hours = (int)row["JoinHours"] + (int)row["Cycles"] * ((int)row["OperateHours"] + (int)row["FightHours"] + (int)row["RestHours"]) + (int)row["RewardHours"];
            game.Server.AdvanceFactionClock(hours * 3600000L - step);
            game.Require(() => FactionBattleUI.CurrentPhase == FactionBattlePhase.Join, 10, "the next battle");
            ui.SetPageVisible(false);
        }
    }
}
