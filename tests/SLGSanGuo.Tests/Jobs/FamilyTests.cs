using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using GameServer;
using UnityPlayer;
using Xunit;

namespace SLGSanGuo.Tests
{
    // The family page (FamilyUI and its tabs) and the faction battle page, against the stand-in server.
    [Collection("Game"), CleanLog]
    public class FamilyTests
    {
        readonly GameFixture game;
        public FamilyTests(GameFixture game) { this.game = game; }

        FamilyUI Page { get { return UISystem.Instance.familyUI; } }

        /// <summary>Opens the family page from the city, founding the family first when the player has none.</summary>
        void OpenFamily()
        {
            game.BackToCity();
            UISystem.Instance.cityUI.ButtonFamilyOnClick();
            game.Require(() => Page.IsVisible, 10, "the family page");
            if (Player.Family == null)
            {
                game.Require(() => Page.notInFamilyContent.activeSelf, 10, "the family list");
                if (Player.YuanBao < Constant.CREATE_FAMILY_COST)   // a new player's YuanBao, spent by the tests before
                {
                    EnsureYuanBao(Constant.CREATE_FAMILY_COST);
                    game.BackToCity();
                    UISystem.Instance.cityUI.ButtonFamilyOnClick();
                    game.Require(() => Page.IsVisible && Page.notInFamilyContent.activeSelf, 10, "the family list");
                }
                game.Send(Page, "ButtonCreateFamilyOnClick");
                Page.familyNameInput.value = "Wolves";
                game.Send(Page, "ButtonConfirmCreateFamilyOnClick");
                game.Require(() => Player.Family != null && Page.inFamilyContent.activeSelf, 10, "the new family");
                game.Send(UISystem.Instance.commonDlg, "YesButtonOnClick");
            }
        }

        /// <summary>The family page opened again from the city, until the member list shows what the server has now.</summary>
        void ReopenFamily(Func<bool> shown)
        {
            game.BackToCity();
            OpenFamily();
            game.Require(shown, 10, "the members");
        }

        FamilyMemberItem MemberRow(int uid)
        {
            return Page.familyMemberItemTable.GetComponentsInChildren<FamilyMemberItem>().FirstOrDefault(r => r.FamilyMember.uid == uid);
        }

        static int Code(JsonObject reply)
        {
            return (int)reply["code"];
        }

        /// <summary>Out of the family by its button (the owner dismisses it, a member leaves), the dialog answered yes.</summary>
        void LeaveFamily()
        {
            game.Send(Page, "ButtonDismissOnClick");
            game.Send(UISystem.Instance.commonDlg, "YesButtonOnClick");
            game.Require(() => Player.Family == null && (int)game.ServerPlayer.Player["teamid"] == 0, 10, "out of the family");
        }

        /// <summary>The row of the family of that name in the family list, once the list has settled.</summary>
        FamilyItem FamilyRow(string name)
        {
            Func<FamilyItem> row = () => Page.familyItemTable.GetComponentsInChildren<FamilyItem>().FirstOrDefault(i => i.Family.Name == name);
            game.Require(() => row() != null, 10, "the families");
            game.Frames(10);   // the list is asked for twice: the family lost, then the page shown
            return row();
        }

        /// <summary>The family joined from its row: the row tapped, then the join button; the dialog answered.</summary>
        void JoinFamily(FamilyItem row)
        {
            game.Send(row.GetComponent<UIEventTrigger>(), "OnClick");
            game.Send(Page, "ButtonJoinFamilyOnClick");
            game.Require(() => Player.Family != null && Page.inFamilyContent.activeSelf, 10, "the family joined");
            game.Send(UISystem.Instance.commonDlg, "YesButtonOnClick");
        }

        [Fact]
        public void ANewPlayerFindsTheWorldsFamiliesJoinsOneAndLeavesIt()
        {
            OpenFamily();
            LeaveFamily();   // the owner dismisses his family

            // the idle players' families are listed; a row tapped, then the join button
            UISystem.Instance.cityUI.ButtonFamilyOnClick();
            FamilyItem row = FamilyRow("Tiger Guard");
            Assert.Contains("nameLabel: \"Level 1  Peach Garden\"", StartScene.Screen());
            JoinFamily(row);
            Assert.Equal(row.Family.ID, (int)game.ServerPlayer.Player["teamid"]);
            Assert.Equal(FamilyRole.Member, Player.FamilyRole);
            Assert.Contains("Tiger Guard", Page.inFamilyContentTitleLabel.text);

            // another plain member's row opens his profile: no kick, no appointment for a plain member
            Func<FamilyMemberItem> fellow = () => Page.familyMemberItemTable.GetComponentsInChildren<FamilyMemberItem>().FirstOrDefault(r => r.FamilyMember.role == FamilyRole.Member && r.FamilyMember.uid != Player.UID);
            game.Require(() => fellow() != null, 10, "the members");
            game.Send(fellow().GetComponent<UIEventTrigger>(), "OnClick");
            PlayerInfoUI profile = UISystem.Instance.playerInfoUI;
            game.Require(() => profile.IsVisible, 10, "his profile");
            Assert.False(profile.familyKickLabel.gameObject.activeSelf || profile.familyAppointLabel.gameObject.activeSelf);
            game.Send(profile, "ButtonCloseOnClick");

            // a plain member leaves through the same button
            LeaveFamily();
        }

        [Fact]
        public void ASecondPlayerJoinsIsAppointedViceOwnerAndKickedThroughHisProfile()
        {
            OpenFamily();
            if (Player.FamilyRole != FamilyRole.Owner)
            {
                LeaveFamily();
                OpenFamily();
            }
            using (SecondPlayer peer = new SecondPlayer(game.Server, "family-peer"))
            {
                Assert.Equal(200, Code(peer.Request("game.teamHandler.join", new JsonObject { ["teamid"] = Player.Family.ID })));
                ReopenFamily(() => MemberRow(peer.Uid) != null);

                // his row opens his profile; the owner appoints him vice owner
                game.Send(MemberRow(peer.Uid).GetComponent<UIEventTrigger>(), "OnClick");
                PlayerInfoUI profile = UISystem.Instance.playerInfoUI;
                game.Require(() => profile.IsVisible && profile.familyAppointLabel.gameObject.activeSelf, 10, "his profile");
                Assert.Equal("Appoint vice owner", profile.familyAppointLabel.text);
                game.Send(profile, "ButtonFamilyAppointOnClick");
                game.Require(() => !profile.IsVisible && MemberRow(peer.Uid) != null && MemberRow(peer.Uid).FamilyMember.role == FamilyRole.ViceOwner, 10, "the appointment");
                JsonObject info = peer.Request("game.teamHandler.info", new JsonObject { ["chattime"] = -1 });
                Assert.Equal(1, (int)info["member"].AsArray().First(m => (int)m["uid"] == peer.Uid)["role"]);

                // and then kicks him out: he is told, the list loses him
                game.Send(MemberRow(peer.Uid).GetComponent<UIEventTrigger>(), "OnClick");
                game.Require(() => profile.IsVisible && profile.familyKickLabel.gameObject.activeSelf, 10, "his profile again");
                Assert.Equal("Remove vice owner", profile.familyAppointLabel.text);
                game.Send(profile, "ButtonFamilyKickOnClick");
                game.Send(UISystem.Instance.commonDlg, "YesButtonOnClick");
                game.Require(() => MemberRow(peer.Uid) == null && !Player.Family.ContainsPlayer(peer.Uid), 10, "the kick");
                Assert.Equal(4101, Code(peer.Request("game.teamHandler.info", new JsonObject { ["chattime"] = -1 })));
                Assert.Contains(peer.Pushes, p => (string)p["event"] == "teamKick");

                // he founds a family, I leave mine for his; kicked while reading its shop, I see the family list only
                Assert.Equal(200, Code(peer.Request("game.teamHandler.create", new JsonObject { ["name"] = "Peers" })));
                LeaveFamily();
                UISystem.Instance.cityUI.ButtonFamilyOnClick();
                JoinFamily(FamilyRow("Peers"));
                game.Send(Page, "ShopTabOnClick");
                game.Require(() => Page.familyShopContent.gameObject.activeInHierarchy, 10, "the shop");
                Assert.Equal(200, Code(peer.Request("game.teamHandler.kick", new JsonObject { ["peerid"] = Player.UID })));
                game.Require(() => Player.FamilyId == 0 && Page.familyListObject.activeSelf, 10, "kicked");
                Assert.DoesNotContain("familyShopContent", StartScene.Screen());
                game.Send(UISystem.Instance.commonDlg, "YesButtonOnClick");   // and back in, as the tests after expect
                JoinFamily(FamilyRow("Peers"));
            }
        }

        [Fact]
        public void CreatingAFamilyCostsDiamondsAndTheDailyCheckInGivesFamilyCoins()
        {
            if (Player.Family != null)   // out of the family the tests before left, to found one
            {
                OpenFamily();
                LeaveFamily();
            }
            EnsureYuanBao(Constant.CREATE_FAMILY_COST);
            lock (game.Server.Players) game.ServerPlayer.Daily["teamCheckin"] = 0;   // a new day's check-in, as enterGame brings it
            Player.TodayCheckIn = false;
            int diamonds = Player.YuanBao;
            OpenFamily();
            Assert.Equal(Player.Family.ID, (int)game.ServerPlayer.Player["teamid"]);
            Assert.Equal(diamonds - Constant.CREATE_FAMILY_COST, (int)game.ServerPlayer.Player["diamond"]);
            Assert.Equal(diamonds - Constant.CREATE_FAMILY_COST, Player.YuanBao);
            Assert.Contains(Player.Family.Name, Page.inFamilyContentTitleLabel.text);

            int coins = game.ServerPlayer.Resource((int)ResourceId.FamilyCoin), activeness = Player.Family.Activeness;
            game.Send(Page, "ButtonCheckInOnClick");
            game.Require(() => Player.TodayCheckIn, 10, "the check-in");
            Assert.True(game.ServerPlayer.Resource((int)ResourceId.FamilyCoin) > coins);
            Assert.Equal(game.ServerPlayer.Resource((int)ResourceId.FamilyCoin), GameSystem.Resources[ResourceId.FamilyCoin].ResourceCount);
            Assert.Equal(activeness + 1, Player.Family.Activeness);
        }

        [Fact]
        public void TheFamilyShopSellsForFamilyCoinsOncePerShelf()
        {
            OpenFamily();
            game.ServerPlayer.ChangeResource((int)ResourceId.FamilyCoin, 100);
            GameSystem.ChangeResourceCount(ResourceId.FamilyCoin, 100);
            game.Send(Page, "ShopTabOnClick");
            game.Require(() => Page.familyShopContent.GetComponentsInChildren<FamilyShopItem>().Any(i => !i.IsSold), 10, "the shop shelves");
            FamilyShopItem item = Page.familyShopContent.GetComponentsInChildren<FamilyShopItem>().First(i => !i.IsSold);
            int coins = game.ServerPlayer.Resource((int)ResourceId.FamilyCoin);
            StartScene.Click("UISystem/FamilyUI/inFamilyContent/tabContent/familyShopContent/grid/" + item.name + "/buyButton");
            game.Send(UISystem.Instance.commonDlg, "YesButtonOnClick");
            game.Require(() => item.IsSold, 10, "the goods sold");
            Assert.Equal(coins - item.FamilyShopData.price, game.ServerPlayer.Resource((int)ResourceId.FamilyCoin));
            Assert.Equal(game.ServerPlayer.Resource((int)ResourceId.FamilyCoin), GameSystem.Resources[ResourceId.FamilyCoin].ResourceCount);
        }

        [Fact]
        public void ARedPacketSentToTheFamilyCanBeReceivedOnce()
        {
            // VIP 3 (Constant.MONEY_PACKET_VIP_LEVEL) stays behind payment: a recharge of 98 makes it
            EnsureYuanBao(int.MaxValue);
            Assert.True(Player.Vip >= Constant.MONEY_PACKET_VIP_LEVEL);

            OpenFamily();
            FamilyMoneyPacketContent packets = Page.familyMoneyPacketContent;
            game.Send(Page, "RankOnClick");
            game.Send(packets, "SendMoneyPacketOnClick");
            int before = (int)game.ServerPlayer.Player["diamond"];
            game.Send(packets.sendMoneyPacketDialog, "Send100YuanBaoOnClick");
            game.Send(packets.sendMoneyPacketDialog, "YesButtonOnClick");
            game.Require(() => (int)game.ServerPlayer.Player["diamond"] == before - 100 && Player.YuanBao == before - 100, 10, "the packet sent");
            game.Send(UISystem.Instance.commonDlg, "CloseButtonOnClick");   // the "sent" dialog tapped away: the list asked again
            game.Require(() => packets.GetComponentsInChildren<MoneyPacketGiverItem>().Length > 0, 10, "the packet listed");
            game.Send(packets.GetComponentsInChildren<MoneyPacketGiverItem>()[0].receiveButton.GetComponent<UIButton>(), "OnClick");
            game.Require(() => Player.YuanBao > before - 100, 10, "a share received");
            Assert.Equal((int)game.ServerPlayer.Player["diamond"], Player.YuanBao);
        }

        [Fact]
        public void APlayerWhoJoinsPeachGardenTakesAShareOfItsOwnersRedPacketOnce()
        {
            game.BackToCity();
            UISystem.Instance.cityUI.ButtonFamilyOnClick();
            game.Require(() => Page.IsVisible, 10, "the family page");
            if (Player.Family != null)
            {
                LeaveFamily();
                UISystem.Instance.cityUI.ButtonFamilyOnClick();
            }
            JoinFamily(FamilyRow("Peach Garden"));

            // the owner's packet (he is VIP 3): a share of what is left, then no second one
            Func<MoneyPacketGiverItem> packet = () => Page.familyMoneyPacketContent.GetComponentsInChildren<MoneyPacketGiverItem>().FirstOrDefault(i => i.nameLabel.text == "guanyu");
            game.Send(Page, "RankOnClick");
            game.Require(() => packet() != null && packet().receiveButton.activeSelf, 10, "guanyu's packet");
            int before = Player.YuanBao, taken = packet().MoneyPacketGiver.receivedMoneyPacketCount;
            game.Send(packet().receiveButton.GetComponent<UIButton>(), "OnClick");   // the row's receive button
            game.Require(() => Player.YuanBao > before, 10, "a share received");
            Assert.Equal("You got " + (Player.YuanBao - before) + " YuanBao!", UISystem.Instance.commonDlg.contentLabel.text);
            Assert.Equal((int)game.ServerPlayer.Player["diamond"], Player.YuanBao);
            game.Send(UISystem.Instance.commonDlg, "CloseButtonOnClick");
            game.Send(Page, "RankOnClick");
            game.Send(Page, "RankOnClick");   // the tab closed and opened again: the list asked again
            game.Require(() => packet() != null && packet().countLabel.text == (taken + 1) + "/10", 10, "the packet listed again");
            Assert.False(packet().receiveButton.activeSelf);
            Assert.True(packet().receivedObject.activeSelf);

            LeaveFamily();   // a plain member leaves
        }

        [Fact]
        public void FeedingThePetWithWoodRaisesItsLevel()
        {
            OpenFamily();
            game.Send(Page, "PetTabOnClick");
            FamilyPet pet = Player.Family.PetDict[1001];
            int level = pet.Level, wood = game.ServerPlayer.Resource((int)ResourceId.Wood);
            game.Require(() => Page.familyPetTowerContent.GetComponentsInChildren<FamilyPetItem>().Length > 0, 10, "the pets");
            game.Send(Page.familyPetTowerContent.GetComponentsInChildren<FamilyPetItem>()[Player.Family.PetList.IndexOf(pet)], "ItemOnClick");
            game.Send(Page.familyPetTowerContent.detailPage, "FeedPetForLevelOnClick");
            PetFeedDialog dialog = Page.familyPetTowerContent.petFeedDialog;
            game.Send(dialog.adjustNumberControl, "MaxButtonOnClick");
            game.Send(dialog, "FeedOnClick");
            game.Require(() => pet.Level == level + 1, 10, "the pet's level");
            Assert.True(game.ServerPlayer.Resource((int)ResourceId.Wood) < wood);
            Assert.Equal(game.ServerPlayer.Resource((int)ResourceId.Wood), GameSystem.Resources[ResourceId.Wood].ResourceCount);

            // fed on to level 5 (Constant.FAMILY_PET_UNLOCK_HALO_LEVEL), the pet shows in the city: the family map holds it
            lock (game.Server.Players) game.ServerPlayer.ChangeResource((int)ResourceId.Wood, 1500);
            GameSystem.ChangeResourceCount(ResourceId.Wood, 1500);
            while (pet.Level < Constant.FAMILY_PET_UNLOCK_HALO_LEVEL)
            {
                level = pet.Level;
                game.Send(Page.familyPetTowerContent.detailPage, "FeedPetForLevelOnClick");
                game.Send(dialog.adjustNumberControl, "MaxButtonOnClick");
                game.Send(dialog, "FeedOnClick");
                game.Require(() => pet.Level > level, 10, "the pet's level");
            }
            if (Player.PetIdShowed == pet.PetId) game.Send(Page.familyPetTowerContent.detailPage, "ShowInSceneOnClick");   // shown before: off first
            game.Send(Page.familyPetTowerContent.detailPage, "ShowInSceneOnClick");
            UnityEngine.Transform root = Page.familyMapContent.idlePetRootTransform;
            game.Require(() => root.childCount == 1 && root.GetChild(0).gameObject.activeInHierarchy, 10, "the pet on the family map");
            Assert.Equal(pet.PetId, Player.PetIdShowed);
        }

        [Fact]
        public void AFightTeamOfTheChosenArmyFightsTheOtherFamiliesAndItsLogShowsTheResultsThenTheReward()
        {
            OpenFamily();
            game.Send(Page, "FamilyFightTeamTabOnClick");
            FamilyFightTeamContent content = Page.familyFightTeamContent;
            game.Require(() => content.teamListContent.activeSelf, 10, "the fight teams");
            int militia = Militia(60);
            if (game.ServerPlayer.Data["fightGroup"] == null)
            {
                // a new team: the army, and a hero chosen in the hero chooser
                game.Send(content, "CreateTeamOnClick");
                FamilyFightTeamJoinDialog dialog = content.familyFightTeamJoinDialog;
                game.Require(() => dialog.gameObject.activeInHierarchy, 10, "the team's army");
                game.Send(dialog, "ChangeSoldierOnClick");
                ArmyTrainChoosingUI soldiers = UISystem.Instance.armyTrainChoosingUI;
                game.Require(() => soldiers.IsVisible, 10, "the soldier chooser");
                game.Send(soldiers.GetComponentsInChildren<ArmyTrainChoosingItem>().First(i => i.Soldier.Id == SoldierId.MinBing), "ItemOnClick");
                game.Require(() => !soldiers.IsVisible, 10, "the militia chosen");
                game.Send(dialog, "ChangeHeroOnClick");
                HeroChoosingUI chooser = UISystem.Instance.heroChoosingUI;
                game.Require(() => chooser.IsVisible && ChoosingItem(GameSystem.Heros[HeroId.GuanYu]) != null, 10, "the hero chooser");
                game.Send(ChoosingItem(GameSystem.Heros[HeroId.GuanYu]), "TokenOnClick");
                game.Require(() => UISystem.Instance.saveDialog.IsVisible, 10, "the choice to confirm");
                game.Send(UISystem.Instance.saveDialog, "YesButtonOnClick");
                game.Send(dialog, "ConfirmOnClick");
                game.Require(() => game.ServerPlayer.Data["fightGroup"] != null, 10, "the team joined");
                Assert.Equal((int)HeroId.GuanYu, (int)game.ServerPlayer.Data["fightGroup"]["heroids"][0]);
            }
            Assert.True((int)game.ServerPlayer.Data["fightGroup"]["power"] > 0);   // from the player's army and hero
            Militia(militia);

            // the row of the team opens it, its log shows nothing fought yet; three hours on, every round's result
            game.Send(Page, "FamilyFightTeamTabOnClick");
            game.Require(() => content.teamListGrid.GetComponentsInChildren<UILabel>().Any(l => l.text.StartsWith(Player.PlayerName)), 10, "the team listed");
            UIButton teamRow = content.teamListGrid.GetComponentsInChildren<UIButton>().First(b => b.GetComponent<UILabel>().text.StartsWith(Player.PlayerName));
            int groupId = int.Parse(teamRow.name.Substring("Team_".Length));
            game.Send(teamRow, "OnClick");
            game.Require(() => content.teamInfoContent.activeSelf && content.quitButton.activeSelf, 10, "my team");
            // mid-fight (45 to 105 minutes after the start): the rounds fought so far show their results already
            game.Server.AdvanceExpeditionClock(105 * 60000L);
            game.Send(content, "ShowTeamLogOnClick");
            game.Require(() => content.logGrid.GetComponentsInChildren<TeamFightProgressItem>().Any(i => i.viewContent.activeSelf), 10, "the rounds fought so far");
            game.Server.AdvanceExpeditionClock(3 * 3600000L);
            game.Send(content, "ShowTeamLogOnClick");
            game.Require(() => content.logGrid.GetComponentsInChildren<TeamFightProgressItem>().Any(i => i.viewContent.activeSelf), 10, "the fights' results");
            TeamFightProgressItem[] rounds = content.logGrid.GetComponentsInChildren<TeamFightProgressItem>().Where(i => i.viewContent.activeSelf).ToArray();
            Assert.Contains("logGrid/TeamFightProgressItem/infoLabel", StartScene.Screen());

            // each round as the server settled it (read by another player on the server's route): against each idle family's team
            int wins;
            using (SecondPlayer other = new SecondPlayer(game.Server, "family-reader"))
            {
                JsonArray logs = other.Request("game.teamHandler.getGroupBattleLog", new JsonObject { ["groupid"] = groupId })["logList"].AsArray();
                Assert.Equal(logs.Count, rounds.Length);
                Assert.True(logs.Count >= 3);
                Assert.Contains(logs, l => (string)l["defNick"] == "guanyu");
                for (int i = 0; i < logs.Count; i++)
                {
                    string result = LocalizationTool.GetText((int)logs[i]["isWin"] == 1 ? "family_fight_team_battle_win" : "family_fight_team_battle_lose");
                    Assert.Equal(string.Format(LocalizationTool.GetText("family_fight_team_battle_"), (string)logs[i]["defNick"], result), rounds[i].infoLabel.text);
                }
                wins = logs.Count(l => (int)l["isWin"] == 1);
            }

            // the reward after the fight: ten family coins a round won
            int coins = game.ServerPlayer.Resource((int)ResourceId.FamilyCoin);
            game.Send(content, "GainRewardOnClick");
            Assert.True(wins > 0);
            game.Require(() => game.ServerPlayer.Resource((int)ResourceId.FamilyCoin) == coins + wins * 10
                && GameSystem.Resources[ResourceId.FamilyCoin].ResourceCount == coins + wins * 10, 10, "the reward");

            // once over, the team can be left for a new one
            game.Send(content, "BackToDetailOnClick");
            game.Require(() => content.quitButton.activeSelf, 10, "my team again");
            game.Send(content, "QuitTeamOnClick");
            game.Require(() => game.ServerPlayer.Data["fightGroup"] == null, 10, "the team left");
        }

        /// <summary>
        /// The player's militia, on the server and in the model, for the power a team or a faction counts when joined: more
        /// than the idle owners' 20 (what recruiting would have left), then the count before again (the food rates count it).
        /// </summary>
        int Militia(int num)
        {
            int before = GameSystem.Soldiers[SoldierId.MinBing].PopulationCount;
            lock (game.Server.Players) game.ServerPlayer.Row("army", "sid", (int)SoldierId.MinBing)["num"] = num;
            GameSystem.Soldiers[SoldierId.MinBing].PopulationCount = num;
            return before;
        }

        HeroChoosingItem ChoosingItem(Hero hero)
        {
            return UISystem.Instance.heroChoosingUI.GetComponentsInChildren<HeroChoosingItem>().FirstOrDefault(i => i.HeroChoosingIntermediate != null && i.HeroChoosingIntermediate.Hero == hero);
        }

        [Fact]
        public void AHeroChosenForTheExpeditionIsSignedUpAndBringsTheRewardWhenTheClockHasMoved()
        {
            OpenFamily();
            game.Send(Page, "FamilyTeamTabOnClick");
            game.Require(() => Page.familyTeamTable.GetComponentsInChildren<FamilyTeamItem>().Length > 0, 10, "the expedition teams");
            Assert.Equal(FamilyTeamState.Ready, Player.FamilyTeamState);
            Assert.DoesNotContain("familyShopContent", StartScene.Screen());   // the tab shows its own part, not the shop's
            Assert.DoesNotContain("checkItemList", StartScene.Screen());
            Hero hero = GameSystem.Heros.Values.FirstOrDefault(h => h.Gained && h.State == HeroState.Free);
            if (hero == null)   // every hero busy: one more, on the server and in the model
            {
                hero = GameSystem.Heros.Values.Last(h => !h.Gained);
                game.ServerPlayer.Data["heros"].AsArray().Add(new JsonObject { ["heroid"] = (int)hero.Id, ["herolv"] = 1, ["busy"] = 0 });
                hero.Gained = true;
            }
            game.Send(Page, "JoinFamilyTeamOnClick");
            game.Require(() => UISystem.Instance.heroChoosingUI.IsVisible && ChoosingItem(hero) != null, 10, "the hero chooser");
            game.Send(ChoosingItem(hero), "TokenOnClick");
            game.Require(() => GameSystem.MyFamilyTeamStorage.CurrentHero == hero && hero.State == HeroState.FamilyTeamIdle, 10, "the hero signed up");
            Assert.Equal(3, (int)game.ServerPlayer.Data["heros"].AsArray().First(h => (int)h["heroid"] == (int)hero.Id)["busy"]);   // held by the server
            game.Require(() => Page.familyTeamTable.GetComponentsInChildren<FamilyTeamMemberItem>().Any(m => m.playerNameLabel.text == Player.PlayerName), 10, "the team's row with its member");
            using SecondPlayer peer = new SecondPlayer(game.Server, "expedition-peer");   // a second member, his hero at level 10 (power 1000)
            Assert.Equal(200, Code(peer.Request("game.teamHandler.join", new JsonObject { ["teamid"] = Player.Family.ID })));
            lock (game.Server.Players) game.Server.Players.FindPlayer(peer.Uid).Row("heros", "heroid", (int)HeroId.GuanYu)["herolv"] = 10;
            JsonNode formId = peer.Request("game.teamHandler.groupData", new JsonObject())["data"].AsArray().First(m => (int)m["uid"] == Player.UID)["formid"].DeepClone();
            Assert.Equal(200, Code(peer.Request("game.teamHandler.groupSignup", new JsonObject { ["teamid"] = Player.Family.ID, ["heroid"] = (int)HeroId.GuanYu, ["formid"] = formId })));

            // the expedition clock past the set-out hour: the team marches (pushed: teamGroup), the page redrawn; then the
            // eight hours away
            int coins = game.ServerPlayer.Resource((int)ResourceId.FamilyCoin);
            game.Server.AdvanceExpeditionClock(3600000L);
            game.Require(() => Player.FamilyTeamState == FamilyTeamState.Process && Page.buttonGrayLabel.text.StartsWith(LocalizationTool.GetText("button_team_process")), 10, "the march");
            game.Server.AdvanceExpeditionClock(8 * 3600000L);
            game.Require(() => Player.FamilyTeamState == FamilyTeamState.Finished && hero.State == HeroState.FamilyTeamFinished, 10, "the expedition over");
            Assert.Equal(200, Code(peer.Request("game.teamHandler.groupReward", new JsonObject())));   // he collects first, once
            Assert.Equal(4125, Code(peer.Request("game.teamHandler.groupReward", new JsonObject())));
            Assert.Equal(200, Code(peer.Request("game.teamHandler.exit", new JsonObject())));
            game.Send(Page, "JoinFamilyTeamOnClick");
            game.Send(Page.familyTeamSummaryContent, "RewardOnClick");
            game.Require(() => GameSystem.MyFamilyTeamStorage.CurrentHero == null && hero.State == HeroState.Free, 10, "the reward received");
            Assert.Equal(coins + 50, game.ServerPlayer.Resource((int)ResourceId.FamilyCoin));   // the whole team's score: TeamRewardDatas 1000 up
            Assert.Equal(game.ServerPlayer.Resource((int)ResourceId.FamilyCoin), GameSystem.Resources[ResourceId.FamilyCoin].ResourceCount);
            Assert.Equal(0, (int)game.ServerPlayer.Data["heros"].AsArray().First(h => (int)h["heroid"] == (int)hero.Id)["busy"]);
            game.Send(UISystem.Instance.rewardDlg, "CloseButtonOnClick");   // a tap on the reward dialog
        }

        /// <summary>The faction battle from the army page's button: the chapter list, the chapter row tapped.</summary>
        FactionBattleUI OpenFactionBattle()
        {
            game.BackToCity();
            UISystem.Instance.mainUI.ButtonArmyOnClick();
            game.Require(() => UISystem.Instance.armyGroupUI.IsVisible, 10, "the army page");
            game.Send(UISystem.Instance.armyGroupUI, "ButtonFactionBattleOnClick");
            FactionBattleUI ui = UISystem.Instance.factionBattleUI;
            game.Require(() => ui.IsVisible && ui.chapterList.GetComponentsInChildren<FactionBattleChapterItem>().Length > 0, 10, "the faction battle page");
            StartScene.Click("UISystem/FactionBattleUI/chapterList/FactionBattleChapterItem");   // the first chapter's tap
            game.Require(() => ui.pageJoinBattle.activeSelf, 10, "the battle's join page");
            return ui;
        }

        [Fact]
        public void AFactionBattleFromSignUpThroughTheFightToTheRankReward()
        {
            EnsureYuanBao(Constant.factionTroopCreatePrice);
            int militia = Militia(60);
            FactionBattleUI ui = OpenFactionBattle();
            Assert.Equal(FactionBattlePhase.Join, FactionBattleUI.CurrentPhase);
            game.Send(ui, "JoinAButtonOnClick");
            game.Send(UISystem.Instance.commonDlg, "YesButtonOnClick");
            game.Require(() => FactionBattleUI.FBMyInfo.factionId == FactionID.Faction1, 10, "the faction joined");
            Militia(militia);   // the power counted at the join

            // the map: a team made at our site, then sent to the enemy's site where idle families' owners hold it
            game.Send(ui, "EnterMapButtonOnClick");
            game.Require(() => ui.pageMap.activeSelf && Cell(ui, 101) != null && Cell(ui, 101).cityNameLabel != null, 10, "the map");
            game.Send(Cell(ui, 101).cityNameLabel.GetComponent<UIEventTrigger>(), "OnClick");
            game.Require(() => ui.siteDetailPage.gameObject.activeInHierarchy, 10, "our site");
            game.Send(ui.siteDetailPage, "TeamCreateOnClick");
            game.Require(() => ui.siteDetailPage.createTeamDlg.activeInHierarchy, 10, "the new team's dialog");
            game.Send(ui.siteDetailPage, "TeamCreateDlgConfirmOnClick");
            game.Require(() => FactionBattleUI.FBMyInfo.troopState == FactionTroopState.AtSite, 10, "my team");
            game.Send(ui.siteDetailPage, "ButtonCloseOnClick");

            // the server's clock past the join phase's end (FactionBattleDatas JoinHours): the phase change is pushed
            JsonNode row = ServerTables.Rows("Faction/FactionBattleDatas.unity3d", "FactionBattleDatas")[0];
            long moved = (long)ui.GetCurrentPhaseLeftTime().TotalMilliseconds + 60000;
            game.Server.AdvanceFactionClock(moved);
            game.Require(() => FactionBattleUI.CurrentPhase == FactionBattlePhase.Operate && Cell(ui, 105).tipArrow.gameObject.activeInHierarchy, 10, "the deployment phase");
            Assert.Equal("Deployment", ui.mapPhaseLabel.text);
            game.Send(Cell(ui, 105).tipArrow.GetComponent<UIEventTrigger>(), "OnClick");
            game.Send(UISystem.Instance.commonDlg, "YesButtonOnClick");
            game.Require(() => FactionBattleUI.FBMyInfo.siteID == 4, 10, "the team sent");   // the map's cell of site 105
            Assert.Equal("nameLabelBG_2", Cell(ui, 105).cityNameBG.spriteName);                  // the enemy's, until the fight

            // one advance across two fight phases, to the second cycle's rest: the teams at 105 fight in the first, each once
            const long hour = 3600000L;
            long day = ((int)row["OperateHours"] + (int)row["FightHours"] + (int)row["RestHours"]) * hour;
            long across = day + ((int)row["OperateHours"] + (int)row["FightHours"]) * hour;
            game.Server.AdvanceFactionClock(across);
            game.Require(() => FactionBattleUI.CurrentPhase == FactionBattlePhase.Rest, 10, "the rest phase");
            moved += across;

            // my team's fights: one against each idle owner's team at 105 (the greater power wins, the attacker on equal)
            game.Send(ui, "MyPKLogButtonOnClick");
            game.Require(() => ui.teamApplyPage.pkLogGrid.GetComponentsInChildren<AttackCityProgressItem>().Length > 0, 10, "my team's fights");
            AttackCityProgressItem[] fights = ui.teamApplyPage.pkLogGrid.GetComponentsInChildren<AttackCityProgressItem>();
            Assert.Equal(new[] { "guanyu", "ganning" }, fights.Select(f => f.defencerNameLabel.text));
            Assert.All(fights, f => Assert.Equal(Player.PlayerName, f.attackerNameLabel.text));
            Assert.All(fights, f => Assert.True(f.attackWin.activeSelf && !f.attackFail.activeSelf));
            game.Require(() => Cell(ui, 105).cityNameBG.spriteName == "nameLabelBG_1", 10, "the site's holder");

            // the reward only once the battle is over (its cycles, then the reward phase): the ranking's reward button
            game.Send(ui, "RankButtonOnClick");
            game.Require(() => UISystem.Instance.rankingUI.IsVisible && ui.rankPageBar.activeSelf, 10, "the ranking");
            int medals = game.ServerPlayer.Resource((int)ResourceId.FactionBattleMedal);
            game.Send(ui.rankRewardButtonState.GetComponent<UIEventListener>(), "OnClick");   // the ranking bar's reward button
            game.Require(() => UISystem.Instance.commonDlg.IsVisible, 10, "the refusal");   // before the reward phase
            Assert.Contains("the battle is not over", UISystem.Instance.commonDlg.contentLabel.text);
            Assert.Equal(medals, game.ServerPlayer.Resource((int)ResourceId.FactionBattleMedal));
            game.Send(UISystem.Instance.commonDlg, "CloseButtonOnClick");
            long step = (int)row["RestHours"] * hour + ((int)row["Cycles"] - 2) * day;
            game.Server.AdvanceFactionClock(step);
            moved += step;
            game.Require(() => FactionBattleUI.CurrentPhase == FactionBattlePhase.Reward && !ui.rankPageBar.activeSelf, 10, "the reward phase");
            game.Send(ui, "RankButtonOnClick");   // the map refreshed for the phase, without the ranking's bar: opened again
            game.Send(ui.rankRewardButtonState.GetComponent<UIEventListener>(), "OnClick");   // the ranking bar's reward button
            game.Require(() => game.ServerPlayer.Resource((int)ResourceId.FactionBattleMedal) > medals && GameSystem.Resources[ResourceId.FactionBattleMedal].ResourceCount == game.ServerPlayer.Resource((int)ResourceId.FactionBattleMedal), 10, "the rank reward");
            game.Send(UISystem.Instance.rewardDlg, "CloseButtonOnClick");

            // on by the rest of the battle's hours: the next battle's join phase, for the other tests
            int hours = (int)row["JoinHours"] + (int)row["Cycles"] * ((int)row["OperateHours"] + (int)row["FightHours"] + (int)row["RestHours"]) + (int)row["RewardHours"];
            game.Server.AdvanceFactionClock(hours * hour - moved);
            game.Require(() => FactionBattleUI.CurrentPhase == FactionBattlePhase.Join, 10, "the next battle");

            // closed page by page, back to the army page it was opened from
            game.Send(UISystem.Instance.rankingUI, "ButtonCloseOnClick");
            game.Send(ui, "PageMapButtonCloseOnClick");
            game.Require(() => ui.pageChapterList.activeSelf, 10, "the chapters");
            game.Send(ui, "PageChapterButtonCloseOnClick");
            game.Require(() => !ui.IsVisible && UISystem.Instance.armyGroupUI.IsVisible, 10, "the army page");
        }

        [Fact]
        public void AnotherPlayersTroopIsJoinedThroughAnEmptySlotOfItsRow()
        {
            FactionBattleUI ui = OpenFactionBattle();
            game.Send(ui, "JoinAButtonOnClick");
            game.Send(UISystem.Instance.commonDlg, "YesButtonOnClick");
            game.Require(() => FactionBattleUI.FBMyInfo.factionId == FactionID.Faction1, 10, "the faction joined");
            using (SecondPlayer leader = new SecondPlayer(game.Server, "troop-leader"))
            {
                Assert.Equal(200, Code(leader.Request("game.factionHandler.joinBattle", new JsonObject { ["faction"] = 1 })));
                Assert.Equal(200, Code(leader.Request("game.factionHandler.teamCreate", new JsonObject { ["siteID"] = 101, ["freeJoin"] = 1 })));

                // our site's troops: his row, its second slot empty; tapped, the join confirmed
                game.Send(ui, "EnterMapButtonOnClick");
                game.Require(() => ui.pageMap.activeSelf && Cell(ui, 101) != null && Cell(ui, 101).cityNameLabel != null, 10, "the map");
                game.Send(Cell(ui, 101).cityNameLabel.GetComponent<UIEventTrigger>(), "OnClick");
                game.Require(() => ui.siteDetailPage.gameObject.activeInHierarchy, 10, "our site");
                game.Send(ui.siteDetailPage, "TabMyTroopOnClick");
                Func<FactionBattleTeamItem> row = () => ui.siteDetailPage.troopList.GetComponentsInChildren<FactionBattleTeamItem>().FirstOrDefault(r => r.TeamData.members[0].uid == leader.Uid.ToString());
                game.Require(() => row() != null && row().teamMemberItemList.Count == 5, 10, "his troop");
                game.Send(row().teamMemberItemList[1].GetComponent<UIButton>(), "OnClick");
                game.Send(UISystem.Instance.commonDlg, "YesButtonOnClick");
                game.Require(() => row() != null && row().teamMemberItemList[1].playerNameLabel.text == Player.PlayerName, 10, "the troop joined");
                JsonObject teams = leader.Request("game.factionHandler.siteTeams", new JsonObject { ["siteID"] = 101, ["faction"] = 1, ["page"] = 0 });
                Assert.Contains(teams["teamList"][0]["member"].AsArray(), m => (string)m["uid"] == Player.UID.ToString());
                game.Send(UISystem.Instance.commonDlg, "CloseButtonOnClick");
                game.Send(ui.siteDetailPage, "ButtonCloseOnClick");
            }

            // on to the next battle's join phase (pushed through the reward phase), for the other tests
            JsonNode battle = ServerTables.Rows("Faction/FactionBattleDatas.unity3d", "FactionBattleDatas")[0];
            const long hour = 3600000L;
            long cycles = (int)battle["Cycles"] * ((int)battle["OperateHours"] + (int)battle["FightHours"] + (int)battle["RestHours"]) * hour;
            game.Server.AdvanceFactionClock((long)ui.GetCurrentPhaseLeftTime().TotalMilliseconds + 60000 + cycles);
            game.Require(() => FactionBattleUI.CurrentPhase == FactionBattlePhase.Reward, 10, "the reward phase");
            game.Server.AdvanceFactionClock((int)battle["RewardHours"] * hour);
            game.Require(() => FactionBattleUI.CurrentPhase == FactionBattlePhase.Join, 10, "the next battle");
            game.Send(ui, "PageMapButtonCloseOnClick");
            game.Send(ui, "PageChapterButtonCloseOnClick");
        }

        /// <summary>YuanBao beyond a new player's come from a recharge: one of 98 from the recharge page, paid by the test's own call.</summary>
        void EnsureYuanBao(int needed)
        {
            if (Player.YuanBao >= needed) return;
            game.BackToCity();
            RechargeUI.JumpToRechargeUI(true);
            game.Require(() => UISystem.Instance.rechargeUI.IsVisible, 10, "the recharge page");
            int before = Player.YuanBao;
            game.Send(UISystem.Instance.rechargeUI.itemList.First(i => i.RechargeId == 1003), "ItemOnClick");
            Assert.True(game.Server.MarkOrderPaid(game.Server.Orders.Values.Single(o => o.Uid == Player.UID && o.PayId == 1003 && !o.Paid && !o.Cancelled).OrderGo));
            game.Require(() => Player.YuanBao > before, 10, "the recharge paid");
        }

        static FactionBattleMapCell Cell(FactionBattleUI ui, int site)
        {
            return ui.FctBattleMap.GetComponentsInChildren<FactionBattleMapCell>().FirstOrDefault(c => c.row == site / 100 - 1 && c.column == site % 100 - 1);
        }

        /// <summary>
        /// A second player on the stand-in server, through the server's own routes: the account server's register and uid,
        /// then the game server's enterGame and requests on its wire. The program keeps its one player in statics, so a
        /// second account plays here on the wire while the program plays the first.
        /// </summary>
        sealed class SecondPlayer : IDisposable
        {
            readonly TcpClient tcp;
            readonly StreamReader reader;
            readonly StreamWriter writer;
            int nextId;
            public readonly int Uid;
            public readonly List<JsonObject> Pushes = new List<JsonObject>();

            public SecondPlayer(StandInServer server, string name)
            {
                name += "-" + Guid.NewGuid().ToString("N").Substring(0, 6);
                JsonNode uid;
                using (HttpClient http = new HttpClient(new HttpClientHandler { Proxy = new WebProxy("http://127.0.0.1:" + server.HttpPort),
                    ServerCertificateCustomValidationCallback = StartScene.TrustsStandInCertificate }))
                {
                    Func<string, JsonNode> account = command => JsonNode.Parse(http.PostAsync("https://account.example:4001/" + command,
                        new FormUrlEncodedContent(new Dictionary<string, string> { ["sdkuid"] = name, ["passwd"] = "x", ["serverid"] = "1" })).Result.Content.ReadAsStringAsync().Result);
                    account("slgRegister");
                    uid = account("slgGetuid");
                }
                Uid = (int)uid["uid"];
                tcp = new TcpClient("127.0.0.1", server.GamePort);
                reader = new StreamReader(tcp.GetStream());
                writer = new StreamWriter(tcp.GetStream()) { AutoFlush = true };
                Assert.Equal(200, Code(Request("connector.entryHandler.enterGame", new JsonObject { ["uid"] = Uid, ["token"] = (string)uid["token"] })));
            }

            /// <summary>A request and its reply; the pushes that came before it are kept.</summary>
            public JsonObject Request(string route, JsonObject body)
            {
                int id = ++nextId;
                writer.WriteLine(new JsonObject { ["id"] = id, ["route"] = route, ["body"] = body }.ToJsonString());
                while (true)
                {
                    JsonObject message = (JsonObject)JsonNode.Parse(reader.ReadLine());
                    if (message["id"] != null && (int)message["id"] == id) return (JsonObject)message["body"];
                    Pushes.Add((JsonObject)message["body"]);
                }
            }

            public void Dispose()
            {
                tcp.Close();
            }
        }
    }
}
