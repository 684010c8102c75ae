/*
 * Integration tests that drive the game client's UI through the shared GameFixture and check that
 * the client's model, its labels and the server's stored player JSON all agree after each action.
 * Each test first sets up matching state on both sides with the Give helpers, which write the
 * server's player data under the Players lock and then the client's own field. It then presses
 * buttons with game.Send or StartScene.Click, waits with game.Require for the reply, and asserts
 * on the server JSON (read through ServerInt), the client objects and the shown text. All tests
 * share one fixture through the "Game" collection, so state one test leaves is seen by the next;
 * some tests put back buildings, city level or civilians in finally blocks or at their end.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using GameServer;
using UnityEngine;
using UnityPlayer;
using Xunit;

namespace SLGSanGuo.Tests
{
    /// <summary>Heroes (roster, dispatch, training, altar, souls, lineups) and armies (soldiers, training, academy).</summary>
    [Collection("Game"), CleanLog]
    public class HeroesTests
    {
        /// <summary>
        /// One fixture instance, given by xUnit to every test class in the "Game" collection, so
        /// the server and client here persist between tests.
        /// </summary>
        readonly GameFixture game;
        public HeroesTests(GameFixture game) { this.game = game; }

        #region given: the same state on the server and in the client (what earlier play would have left)

        /// <summary>
        /// Read anew on each use, so it always returns the fixture's current player object.
        /// </summary>
        PlayerState ServerPlayer { get { return game.ServerPlayer; } }

        /// <summary>
        /// Runs a change to the server's player under the lock on game.Server.Players, so the edit
        /// does not interleave with other code that locks that same object while reading or writing
        /// the player's JSON.
        /// </summary>
        void Server(Action<PlayerState> change)
        {
            lock (game.Server.Players) change(ServerPlayer);
        }

        /// <summary>
        /// Sets a resource on the server's "resource" row and on the client's count together,
        /// because the tests assert on both sides and either one alone would leave them out of step
        /// until a sync.
        /// </summary>
        void GiveResource(ResourceId rid, int num)
        {
            Server(p => p.Row("resource", "rid", (int)rid)["num"] = num);
            GameSystem.SetResourceCount(rid, num);
        }

        void GiveDiamonds(int num)
        {
            // Diamonds are a field of the server's player object ("diamond") and the client's
            // Player.YuanBao; both are set.
            Server(p => p.Player["diamond"] = num);
            Player.YuanBao = num;
        }

        void GiveBuilding(BuildingId bid, int level)
        {
            // The building's server row is found through CityRules.Building; its "Level" and the
            // client building's Level get the same value.
            Server(p => CityRules.Building(p, (int)bid)["Level"] = level);
            GameSystem.Buildings[bid].Level = level;
        }

        void GiveHeroLevel(HeroId id, int level)
        {
            // HeroRow uses FirstOrDefault, so the hero must already have a row in "heros", or the
            // indexer runs on null and throws.
            Server(p => HeroRow(id)["herolv"] = level);
            GameSystem.Heros[id].Level = level;
        }

        void GiveSouls(HeroId id, int num)
        {
            Server(p =>
            {
                // Soul rows, unlike hero and army rows, are created when missing:
                // GiveSouls(GuanYu, 15) with no GuanYu row appends {sid, num: 15}.
                JsonObject row = (JsonObject)((JsonArray)p.Data["heroSoul"]).FirstOrDefault(r => (int)r["sid"] == (int)id);
                if (row == null) ((JsonArray)p.Data["heroSoul"]).Add(row = new JsonObject { ["sid"] = (int)id });
                row["num"] = num;
            });
            GameSystem.HeroSouls[id].Count = num;
        }

        void GiveSoldierLevel(SoldierId id, int level)
        {
            Server(p => Army(id)["trainLv"] = level);
            GameSystem.Soldiers[id].Level = level;
        }

        JsonObject HeroRow(HeroId id)
        {
            // Returns null when the player has no row for this hero; callers index it directly, so
            // they only pass heroes the player has.
            return (JsonObject)((JsonArray)ServerPlayer.Data["heros"]).FirstOrDefault(r => (int)r["heroid"] == (int)id);
        }

        JsonObject Army(SoldierId id)
        {
            // First throws when the army row is missing, so this is only used for soldiers the
            // server already keeps.
            return (JsonObject)((JsonArray)ServerPlayer.Data["army"]).First(r => (int)r["sid"] == (int)id);
        }

        /// <summary>
        /// Narrows the value CityRules.Num reads from a JSON node to int, so server values can be
        /// compared with the client's int counts and levels.
        /// </summary>
        int ServerInt(JsonNode node)
        {
            return (int)CityRules.Num(node);
        }

        /// <summary>Picks a hero on the hero-choosing page, as a tap on its token.</summary>
        void ChooseHero(HeroId id)
        {
            // Waits until the choosing page is shown before looking for tokens, since the tap that
            // opens it may take frames to take effect.
            game.Require(() => UISystem.Instance.heroChoosingUI.IsVisible, 5, "the hero-choosing page");
            // Items with no intermediate are skipped; First throws if the hero is not offered on
            // the page.
            HeroChoosingItem item = UISystem.Instance.heroChoosingUI.usedHeroChoosingItems.First(i => i.HeroChoosingIntermediate != null && i.HeroChoosingIntermediate.Hero.Id == id);
            game.Send(item, "TokenOnClick");
        }

        static T Field<T>(object target, string name)
        {
            // Reads a field by name, private ones included, for the tests that match UI items by a
            // field they do not expose (mHeroGroup, mArmyAcademyResearch); the name must match
            // exactly or GetField returns null and the call throws.
            return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
        }

        #endregion

        #region hero roster

        /// <summary>The hero's detail page, as a tap on its row in the roster's tab of its quality (C, B, A, S).</summary>
        HeroDetailItem OpenHeroDetail(Hero hero)
        {
            // Goes through the main page's hero button every time, so the detail page is reached
            // the same way from any starting screen.
            game.Send(UISystem.Instance.mainUI, "ButtonHeroOnClick");
            game.Require(() => UISystem.Instance.heroUI.IsVisible, 5, "the hero page");
            // Index 0 of " CBAS" is a space, so quality 1 maps to C and quality 4 to S; for
            // quality 3 the message sent is "ButtonOnClick_A".
            game.Send(UISystem.Instance.heroUI, "ButtonOnClick_" + " CBAS"[hero.HeroData.Quality]);
            game.Send(UISystem.Instance.heroUI.grid.GetComponentsInChildren<HeroItem>().First(i => i.Hero == hero), "HeroItemOnClick");
            game.Require(() => UISystem.Instance.heroDetailUI.IsVisible, 5, "the hero detail page");
            // The first detail item is taken as the one for the hero just tapped.
            return UISystem.Instance.heroDetailUI.HeroDetailItemList[0];
        }

        [Fact]
        public void LevelingUpAHeroSpendsGouYuAndRaisesItsLevel()
        {
            game.BackToCity();
            Hero hero = GameSystem.Heros[HeroId.GuanYu];
            GiveHeroLevel(HeroId.GuanYu, 3);
            GiveResource(ResourceId.GouYu, 50);
            HeroDetailItem detail = OpenHeroDetail(hero);
            // Read before the tap, so it is the cost of going from level 3, the amount that should
            // be charged.
            int cost = hero.UpgradeConsumeResourceCount;
            Assert.Equal(cost.ToString(), detail.consumeResourceCountLabel.text);

            game.Send(detail, "ButtonUpgradeOnClick");

            // Waiting on the client's level first means the reply has arrived before the server
            // and client resource counts are compared.
            game.Require(() => hero.Level == 4, 5, "the level-up reply");
            Assert.Equal("Level 4", detail.levelLabel.text);
            Assert.Equal(4, ServerInt(HeroRow(HeroId.GuanYu)["herolv"]));
            Assert.Equal(50 - cost, ServerPlayer.Resource((int)ResourceId.GouYu));
            Assert.Equal(50 - cost, GameSystem.GetResourceCount(ResourceId.GouYu));
        }

        [Fact]
        public void LevelUpWithoutEnoughGouYuIsRefusedNamingGouYu()
        {
            game.BackToCity();
            Hero hero = GameSystem.Heros[HeroId.GuanYu];
            GiveHeroLevel(HeroId.GuanYu, 3);
            // Plenty of gold, so GouYu one short of the cost is the only shortfall and the refusal
            // has to name it.
            GiveResource(ResourceId.Gold, 100000);
            GiveResource(ResourceId.GouYu, hero.UpgradeConsumeResourceCount - 1);
            HeroDetailItem detail = OpenHeroDetail(hero);

            game.Send(detail, "ButtonUpgradeOnClick");

            game.Require(() => UISystem.Instance.commonDlg.IsVisible, 5, "the refusal");
            Assert.Equal("Not enough GouYu", UISystem.Instance.commonDlg.contentLabel.text);
            // A few more frames give any stray reply time to arrive before checking that nothing
            // changed on either side.
            game.Frames(10);
            Assert.Equal(3, hero.Level);
            Assert.Equal(3, ServerInt(HeroRow(HeroId.GuanYu)["herolv"]));
            Assert.Equal(100000, ServerPlayer.Resource((int)ResourceId.Gold));
            // The dialog is closed so the next test does not start with it on screen.
            game.Send(UISystem.Instance.commonDlg, "CloseButtonOnClick");
        }

        /// <summary>Task 1004's reward is a soul chest (and GouYu); used from the workshop's stock it gives 20 souls of a hero
        /// not yet gained (shown in the soul reward dialog), enough to summon it.</summary>
        [Fact]
        public void SoulsFromTheTasksChestSummonAHero()
        {
            game.BackToCity();
            // The prop id of the chest the task gives; its row in the workshop stock has resource
            // id 60000 + 1008 = 61008.
            const int chest = 1008;
            game.Send(UISystem.Instance.cityUI, "ButtonTaskOnClick");
            TaskUI tasks = UISystem.Instance.taskUI;
            game.Require(() => tasks.IsVisible && tasks.TaskDict.ContainsKey(1004), 5, "task 1004 listed");
            game.Send(tasks.taskGrid.GetComponentsInChildren<TaskItem>().First(i => i.Task.taskId == 1004), "ItemOnClick");
            int gouyu = ServerPlayer.Resource((int)ResourceId.GouYu);
            game.Send(tasks, "ActionButtonOnClick");
            game.Require(() => GameSystem.Props[(PropId)chest].PropCount == 1, 5, "the chest rewarded");
            Assert.Equal(1, ServerInt(ServerPlayer.Row("prop", "pid", chest)["num"]));
            // Task 1004 also pays 40 GouYu on the server.
            Assert.Equal(gouyu + 40, ServerPlayer.Resource((int)ResourceId.GouYu));
            game.Send(UISystem.Instance.rewardDlg, "CloseButtonOnClick");
            // Soul counts of every hero before the chest is opened, so the one hero whose count
            // changes can be found afterwards.
            var before = GameSystem.HeroSouls.ToDictionary(h => h.Key, h => h.Value.Count);

            game.Send(UISystem.Instance.mainUI, "ButtonWorkshopOnClick");
            game.Send(UISystem.Instance.workshopUI, "ButtonStockOnClick");
            game.Send(UISystem.Instance.workshopUI, "TabStockPropOnClick");
            game.Send(UISystem.Instance.workshopUI.stockPropGrid.GetComponentsInChildren<PropResourceItem>().First(i => (int)i.Resource.Id == 60000 + chest), "ItemOnClick");
            game.Send(UISystem.Instance.resourceDialog, "YesButtonOnClick");

            game.Require(() => GameSystem.Props[(PropId)chest].PropCount == 0, 5, "the chest opened");
            RewardHeroSoulDialog shown = UISystem.Instance.rewardHeroSoulDialog;
            // Single means exactly one hero's soul count changed; that hero is the one the chest
            // gave souls for.
            Hero hero = GameSystem.HeroSouls.Values.Single(h => h.Count != before[h.Hero.Id]).Hero;
            Assert.False(hero.Gained);
            Assert.Equal(20, HeroesSouls(hero.Id));
            Assert.True(shown.IsVisible);
            Assert.Equal(hero.NameText, shown.heroNameLabel.text);
            Assert.Equal("Received " + hero.HeroSoul.NameText + " x20", shown.gainLabel.text);
            game.Send(shown, "CloseOnClick");

            HeroDetailItem detail = OpenHeroDetail(hero);
            // 20 souls held against the 10 needed to summon.
            Assert.Equal("20/10", detail.soulSummaryLabel.text);
            Assert.DoesNotContain("upgradeButtonScale", StartScene.Screen());   // a hero not gained shows only the summon
            // Clicked by its scene path, as a player would, rather than by a message to the
            // component.
            StartScene.Click("UISystem/HeroDetailUI/grid/HeroDetailItem/evolveButtonScale");   // the summon button
            game.Send(UISystem.Instance.goldCostDialog, "YesButtonOnClick");

            // After the summon 20 − 10 = 10 souls remain, the label moves to the next requirement
            // ("10/20"), and the server row starts at star 0.
            game.Require(() => hero.Gained, 5, "the summon reply");
            Assert.Equal(0, hero.ELevel);
            Assert.Equal("10/20", detail.soulSummaryLabel.text);
            Assert.Equal(0, ServerInt(HeroRow(hero.Id)["star"]));
            Assert.Equal(10, HeroesSouls(hero.Id));
        }

        #endregion

        #region heroes assigned to buildings

        [Fact]
        public void AHeroChosenForABuildingServesThereAndRaisesItsOutput()
        {
            game.BackToCity();
            Building house = GameSystem.Buildings[BuildingId.House];
            Hero hero = GameSystem.Heros[HeroId.GuanYu];
            game.Send(UISystem.Instance.mainUI, "ButtonBuildingOnClick");
            game.Require(() => UISystem.Instance.buildingUI.IsVisible, 5, "the building page");
            // Selects the house on the building page so the hero slot that follows belongs to it.
            game.Send(UISystem.Instance.buildingUI.GetComponentsInChildren<QuickBuildingItem>().First(i => i.Building == house), "QuickBuildingItemOnClick");
            game.Send(UISystem.Instance.buildingUI, "HeroSlotOnClock");
            ChooseHero(HeroId.GuanYu);
            game.Require(() => UISystem.Instance.saveDialog.IsVisible, 5, "the save dialog");

            game.Send(UISystem.Instance.saveDialog, "YesButtonOnClick");

            // The client's list of heroes at the house changes only on the dispatch reply, so it
            // is the signal to check the server.
            game.Require(() => house.Heros.Contains(hero), 5, "the dispatch reply");
            Assert.Equal(house, hero.IHeroStorage);
            // The server records the hero's post in its row's "bid" and the building's output
            // boost in "exSpeed".
            Assert.Equal((int)BuildingId.House, ServerInt(HeroRow(HeroId.GuanYu)["bid"]));
            Assert.Equal(hero.FinalWisdom, house.HeroImpact);   // the stat the picker showed for a building
            Assert.Equal(house.HeroImpact, ServerInt(CityRules.Building(ServerPlayer, (int)BuildingId.House)["exSpeed"]));
        }

        #endregion

        #region hero training, altar

        [Fact]
        public void TrainingAHeroSpendsTheCostAndShowsTheTrainedValue()
        {
            game.BackToCity();
            // A level-1 hero hall is enough to open the training page.
            GiveBuilding(BuildingId.HeroTrainHouse, 1);
            GiveHeroLevel(HeroId.GuanYu, 5);   // a level-1 hall trains heroes of level 5 (HeroTrainDatas)
            GiveResource(ResourceId.Gold, 1000);
            HeroTrainingUI page = UISystem.Instance.heroTrainingUI;
            game.Send(UISystem.Instance.cityUI, "ButtonHeroTrainOnClick");
            game.Require(() => page.IsVisible, 5, "the hero training page");
            game.Send(page, "HeroImageOnClick");
            ChooseHero(HeroId.GuanYu);
            game.Require(() => page.IsVisible && page.CurrentHero == GameSystem.Heros[HeroId.GuanYu], 5, "the hero chosen for training");
            Assert.Equal("Current training limit: 10", page.tipLabel2.text);
            // Selects the force attribute before training, so the trained value is read back from
            // "sForce" and TrainForce.
            game.Send(page, "ButtonForceOnClick");

            game.Send(page, "ButtonUpgradeOnClick");

            // Training costs 200 gold here: 1000 given, 800 left.
            game.Require(() => GameSystem.GetResourceCount(ResourceId.Gold) == 800, 5, "the training reply");
            Assert.Equal(800, ServerPlayer.Resource((int)ResourceId.Gold));
            // The trained value is read from the server rather than fixed, then the client's
            // TrainForce and the "+n" label must match it.
            int trained = ServerInt(HeroRow(HeroId.GuanYu)["sForce"]);
            Assert.Equal(trained, GameSystem.Heros[HeroId.GuanYu].TrainForce);
            Assert.Equal("+" + trained, page.changeForceLabel.text);
        }

        [Fact]
        public void TheHeroHallAndTheAltarOpenOnlyOnceBuilt()
        {
            game.BackToCity();
            // Both levels are kept so the finally block can put them back whatever the asserts do.
            int house = GameSystem.Buildings[BuildingId.HeroTrainHouse].Level, altar = GameSystem.Buildings[BuildingId.Altar].Level;
            GiveBuilding(BuildingId.HeroTrainHouse, 0);
            GiveBuilding(BuildingId.Altar, 0);
            try
            {
                game.Send(UISystem.Instance.cityUI, "ButtonHeroTrainOnClick");
                game.Require(() => UISystem.Instance.commonDlg.IsVisible, 5, "the refusal");
                Assert.Equal("Build the Hero Hall first.", UISystem.Instance.commonDlg.contentLabel.text);
                game.Send(UISystem.Instance.commonDlg, "CloseButtonOnClick");
                game.Send(UISystem.Instance.cityUI, "ButtonAltarOnClick");
                game.Require(() => UISystem.Instance.commonDlg.IsVisible, 5, "the refusal");
                Assert.Equal("Build the Altar first.", UISystem.Instance.commonDlg.contentLabel.text);
                game.Send(UISystem.Instance.commonDlg, "CloseButtonOnClick");

                // Neither refusal may have opened its page behind the dialog.
                Assert.False(UISystem.Instance.heroTrainingUI.IsVisible);
                Assert.False(UISystem.Instance.altarUI.IsVisible);
            }
            finally
            {
                GiveBuilding(BuildingId.HeroTrainHouse, house);   // buildings are never torn down in play
                GiveBuilding(BuildingId.Altar, altar);
            }
        }

        [Fact]
        public void SacrificingSoulsAtTheAltarUsesTenSoulsAndShowsTheRest()
        {
            game.BackToCity();
            GiveBuilding(BuildingId.Altar, 1);
            GiveSouls(HeroId.GuanYu, 15);
            // With the sacrifice time cleared, a positive "tAltar" after the tap can only come
            // from this sacrifice.
            Server(p => HeroRow(HeroId.GuanYu)["tAltar"] = 0L);
            AltarUI altar = UISystem.Instance.altarUI;
            game.Send(UISystem.Instance.cityUI, "ButtonAltarOnClick");
            game.Require(() => altar.IsVisible, 5, "the altar page");
            game.Send(altar, "HeroOnClick");
            ChooseHero(HeroId.GuanYu);
            game.Require(() => altar.IsVisible, 5, "back on the altar page");
            Hero hero = GameSystem.Heros[HeroId.GuanYu];
            Assert.Equal(hero.HeroSoul.NameText + ":15", altar.heroSoulInfoLabel.text);

            game.Send(altar, "SacrificeOnClick");

            // Fifteen souls given, ten used by one sacrifice, five left.
            game.Require(() => hero.HeroSoul.Count == 5, 5, "the sacrifice reply");
            Assert.Equal(5, HeroesSouls(HeroId.GuanYu));
            Assert.Equal(hero.HeroSoul.NameText + ":5", altar.heroSoulInfoLabel.text);
            // The client's buff flag must agree with whether the server recorded a sacrifice time.
            Assert.Equal((long)CityRules.Num(HeroRow(HeroId.GuanYu)["tAltar"]) > 0, hero.HasSacrificeBuff);
        }

        int HeroesSouls(HeroId id)
        {
            // First throws when the hero has no soul row; callers give souls first.
            return ServerInt(((JsonArray)ServerPlayer.Data["heroSoul"]).First(r => (int)r["sid"] == (int)id)["num"]);
        }

        #endregion

        #region hero souls

        [Fact]
        public void ResolvingSoulsFromTheStocksSoulRowTurnsThemIntoSoulEssence()
        {
            game.BackToCity();
            // Six souls and no essence, so the gain can be read off exactly.
            GiveSouls(HeroId.CaoCao, 6);
            GiveResource(ResourceId.SoulEssence, 0);
            WorkShopUI workshop = UISystem.Instance.workshopUI;
            game.Send(UISystem.Instance.mainUI, "ButtonWorkshopOnClick");
            game.Send(workshop, "ButtonStockOnClick");
            game.Send(workshop, "TabStockHeroSoulsOnClick");
            // Soul rows in the stock have resource id 50000 + hero id.
            PropResourceItem row = workshop.stockHeroSoulGrid.GetComponentsInChildren<PropResourceItem>().First(i => (int)i.Resource.Id == 50000 + (int)HeroId.CaoCao);
            Assert.Equal("6", row.countLabel.text);
            game.Send(row, "ItemOnClick");
            ResolveHeroSoulDialog dialog = workshop.resolveHeroSoulDialog;
            game.Require(() => dialog.IsVisible, 5, "the resolve dialog");
            // Four taps on the adjuster; after confirming 6 − 4 = 2 souls remain and 40 essence is
            // gained, 10 per soul.
            for (int i = 0; i < 4; i++) game.Send(dialog.adjustNumberControl, "IncreaseButtonOnClick");
            Assert.Equal("x2", dialog.heroSoulCountLabel.text);
            Assert.Equal("40", dialog.gainedSoulEssenceCountLabel.text);

            game.Send(dialog, "ConfirmOnClick");

            game.Require(() => GameSystem.HeroSouls[HeroId.CaoCao].Count == 2, 5, "the resolve reply");
            Assert.Equal(40, GameSystem.GetResourceCount(ResourceId.SoulEssence));
            Assert.Equal(40, ServerPlayer.Resource((int)ResourceId.SoulEssence));
            Assert.Equal(2, HeroesSouls(HeroId.CaoCao));
            // The stock row's label is updated in place to the new count.
            Assert.Equal("2", row.countLabel.text);
        }

        #endregion

        #region lineups, armies

        [Fact]
        public void ALineupIsSavedAndDispatchesItsHeroes()
        {
            game.BackToCity();
            Hero hero = GameSystem.Heros[HeroId.GuanYu];
            Soldier militia = GameSystem.Soldiers[SoldierId.MinBing];
            game.Send(UISystem.Instance.mainUI, "ButtonArmyOnClick");
            // Unity's SendMessage on the row's game object opens the army page for the militia.
            UISystem.Instance.armyGroupUI.ArmyItemList.First(i => i.Soldier == militia).gameObject.SendMessage("OnClick");
            game.Send(UISystem.Instance.armyInfoUI, "ButtonHeroGroupOnClick");
            HeroGroupUI page = UISystem.Instance.heroGroupUI;
            game.Require(() => page.IsVisible && page.groupGrid.GetComponentsInChildren<HeroGroupItem>().Length > 0, 5, "the lineups");
            // Lineup items do not expose their group, so the private mHeroGroup is read to find
            // the militia's group.
            HeroGroupItem group = page.groupGrid.GetComponentsInChildren<HeroGroupItem>().First(i => Field<HeroGroup>(i, "mHeroGroup").storageId == (int)SoldierId.MinBing);
            game.Send(group, "ItemOnClick");
            ChooseHero(HeroId.GuanYu);

            game.Send(UISystem.Instance.saveDialog, "YesButtonOnClick");

            // The wait reads the server's JSON, so it takes the same lock the Server helper uses.
            game.Require(() => { lock (game.Server.Players) return ServerPlayer.Data["lineups"] is JsonArray lineups && lineups.Count > 0; }, 5, "the saved lineup");
            // The saved path is lineup with lineid 0, then its data's groups, then the group whose
            // sid is the militia's.
            JsonNode saved = ((JsonArray)ServerPlayer.Data["lineups"]).First(l => (int)l["lineid"] == 0)["data"]["groups"].AsArray().First(g => (int)g["sid"] == (int)SoldierId.MinBing);
            Assert.Equal(new[] { (int)HeroId.GuanYu }, saved["heros"].AsArray().Select(h => (int)h).ToArray());

            // the second lineup's tab: its (empty) lineup shown, only its tab pressed; then back to the first
            StartScene.Click("UISystem/HeroGroupUI/buttonGrid/HeroGroupButtonItem#2");
            string screen = StartScene.Screen();
            Assert.Contains("buttonGrid/HeroGroupButtonItem#2/button/pressedObject/pressedLabel: \"Lineup 2\"", screen);
            // Exactly one tab shows a pressed label, the second one, so pressing a tab releases
            // the others.
            Assert.Single(screen.Split('\n'), l => l.Contains("HeroGroupButtonItem") && l.Contains("/pressedLabel:"));
            Assert.DoesNotContain("groupGrid/HeroGroupItem/memberItemList_0/heroNameLabel", screen);
            StartScene.Click("UISystem/HeroGroupUI/buttonGrid/HeroGroupButtonItem");
            Assert.Contains("groupGrid/HeroGroupItem/memberItemList_0/heroNameLabel: \"Guan Yu\"", StartScene.Screen());

            game.Send(page, "ButtonApplyOnClick");

            // Applying the lineup posts its heroes to the militia's army; the client sees the hero
            // there and the server row gets its "armyid".
            game.Require(() => militia.InvadeSoldierStorage.Heros.Contains(hero), 5, "the lineup's dispatch");
            Assert.Equal((int)SoldierId.MinBing, ServerInt(HeroRow(HeroId.GuanYu)["armyid"]));
        }

        /// <summary>The city at level 2 through its level-up button, the buildings it needs given, not built.</summary>
        void CityAtLevelTwo()
        {
            // Returns at once when the city is already level 2 or higher, so calling it again does
            // not try a second level-up.
            if (City.CityLevel >= 2) return;
            GiveBuilding(BuildingId.House, 2);
            GiveBuilding(BuildingId.Field, 2);
            // The level-up button asks for confirmation, answered by the common dialog's yes.
            game.Send(UISystem.Instance.cityUI.cityContent, "ButtonLevelUpOnClick");
            game.Send(UISystem.Instance.commonDlg, "YesButtonOnClick");
            game.Require(() => City.CityLevel == 2, 5, "the city's level-up");
            // the new armies: kept by the server, and put in battle by the client's rule (City.cs), which the server accepts
            game.Require(() => { lock (game.Server.Players) return ServerInt(Army(SoldierId.ZhuanJia)["pos"]) > 0; }, 5, "the new battle positions");
            // The halberdier army is created empty, with a training level equal to the client's.
            Assert.Equal(0, ServerInt(Army(SoldierId.JiBing)["num"]));
            Assert.Equal(GameSystem.Soldiers[SoldierId.JiBing].Level, ServerInt(Army(SoldierId.JiBing)["trainLv"]));   // training starts from it
            game.BackToCity();
        }

        /// <summary>The army page of a soldier, as a tap on its row of the army group page.</summary>
        ArmyInfoItem OpenArmy(Soldier soldier)
        {
            game.Send(UISystem.Instance.mainUI, "ButtonArmyOnClick");
            ArmyGroupItem row = UISystem.Instance.armyGroupUI.ArmyItemList.First(i => i.Soldier == soldier);
            // The row's tap is handled by its UIEventListener, so the message goes to that
            // component.
            game.Send(row.GetComponent<UIEventListener>(), "OnClick");
            game.Require(() => UISystem.Instance.armyInfoUI.IsVisible, 5, "the army page");
            // The item is taken from the soldier's storage, the one the army page shows for that
            // soldier.
            return soldier.InvadeSoldierStorage.ArmyInfoItem;
        }

        [Fact]
        public void TheHalberdierTheCityUnlocksIsRecruitedAndTheBattlePositionsSetByTaps()
        {
            game.BackToCity();
            // City level and both building levels are saved so a city raised here can be lowered
            // again.
            int level = City.CityLevel, house = GameSystem.Buildings[BuildingId.House].Level, field = GameSystem.Buildings[BuildingId.Field].Level;
            try
            {
                CityAtLevelTwo();
                RecruitTheHalberdierAndSetThePositions();
            }
            finally
            {
                // the city's own tests (CityTests) start from a level-1 city: what this test raised goes back
                if (level < 2)
                {
                    GiveBuilding(BuildingId.House, house);
                    GiveBuilding(BuildingId.Field, field);
                    // Server and client city levels are both put back, as the Give helpers do for
                    // other state.
                    Server(p => p.Player["cityLevel"] = level);
                    City.CityLevel = level;
                }
            }
        }

        void RecruitTheHalberdierAndSetThePositions()
        {
            Soldier halberdier = GameSystem.Soldiers[SoldierId.JiBing];
            // At least 100 wood, so five halberdiers are affordable whatever earlier tests left;
            // each costs one wood, so wood − 5 is expected.
            int wood = GameSystem.GetResourceCount(ResourceId.Wood) + 100;
            // Twenty civilians, one per recruit: 20 − 5 = 15 afterwards.
            GiveResource(ResourceId.Civilian, 20);
            GiveResource(ResourceId.Wood, wood);
            ArmyInfoItem item = OpenArmy(halberdier);
            int before = halberdier.PopulationCount;
            // The step is set to 5, so a single tap asks for five soldiers.
            item.adjustNumberControl.AdjustNumber = 5;
            game.Send(item.adjustNumberControl, "IncreaseButtonOnClick");
            game.Require(() => UISystem.Instance.saveDialog.IsVisible, 5, "the save dialog");

            game.Send(UISystem.Instance.saveDialog, "YesButtonOnClick");

            // The page's pending changes empty once the server has answered the dispatch.
            game.Require(() => UISystem.Instance.armyInfoUI.changedSoldierDict.Count == 0, 5, "the soldier dispatch reply");
            Assert.Equal(before + 5, ServerInt(Army(SoldierId.JiBing)["num"]));
            Assert.Equal(15, ServerPlayer.Resource((int)ResourceId.Civilian));
            Assert.Equal(wood - 5, ServerPlayer.Resource((int)ResourceId.Wood));
            Assert.Equal((before + 5).ToString(), item.soldierNumberLabel.text);

            // the shield bearers (no soldiers yet) out of battle by a tap on their row; a second tap can't put them back
            game.Send(UISystem.Instance.armyInfoUI, "ButtonCloseOnClick");
            ArmyGroupUI armies = UISystem.Instance.armyGroupUI;
            ArmyGroupItem shields = armies.ArmyItemList.First(i => i.Soldier.Id == SoldierId.ZhuanJia);
            // The shield bearers start in battle, as the level-up placed them.
            Assert.True(shields.battlePosMark.activeSelf);
            game.Send(shields.battlePosButton.GetComponent<UIEventListener>(), "OnClick");
            game.Send(shields.battlePosButton.GetComponent<UIEventListener>(), "OnClick");
            // Two taps leave them out, so the second tap did not restore them; two of four
            // positions are filled.
            Assert.False(shields.battlePosMark.activeSelf);
            Assert.Equal("2/4", armies.battlePosCountLabel.text);

            game.Send(armies, "ButtonSaveBattlePosOnClick");

            // Only militia and halberdiers stay in the client's battle list, at server positions 1
            // and 2; the shield bearers get 0.
            game.Require(() => GameSystem.normalPkSoldiers.Count == 2, 5, "the saved positions");
            Assert.Equal(0, ServerInt(Army(SoldierId.ZhuanJia)["pos"]));
            Assert.Equal(1, ServerInt(Army(SoldierId.MinBing)["pos"]));
            Assert.Equal(2, ServerInt(Army(SoldierId.JiBing)["pos"]));
            Assert.Equal(new[] { SoldierId.MinBing, SoldierId.JiBing }, GameSystem.normalPkSoldiers.Keys.OrderBy(k => k).ToArray());
        }

        [Fact]
        public void AutoAddOffersNoMoreSoldiersThanTheFreeCivilians()
        {
            game.BackToCity();
            Soldier militia = GameSystem.Soldiers[SoldierId.MinBing];
            int civiliansBefore = GameSystem.GetResourceCount(ResourceId.Civilian);
            ArmyInfoItem item = OpenArmy(militia);
            // three civilians, given while no frame runs before the tap (no minute's sync in between)
            GiveResource(ResourceId.Civilian, 3);
            // At least 100 food, so food is not what limits the offer.
            GiveResource(ResourceId.Food, Math.Max(GameSystem.GetResourceCount(ResourceId.Food), 100));
            int before = ServerInt(Army(SoldierId.MinBing)["num"]);
            // More than three places free, so the three offered can only come from the civilian
            // count.
            Assert.True(militia.MaxSoldierCount - before > 3);
            StartScene.Click("UISystem/ArmyInfoUI/grid/" + item.name + "/autoAddSoldierButton");
            AutoAddSoldierDialog dialog = UISystem.Instance.armyInfoUI.autoAddSoldierDialog;
            Assert.Equal(3, dialog.CanAddSoldierCount);

            game.Send(dialog, "YesButtonOnClick");

            game.Require(() => militia.PopulationCount == before + 3, 5, "the auto-add reply");
            Assert.Equal(before + 3, ServerInt(Army(SoldierId.MinBing)["num"]));
            Assert.Equal(0, ServerPlayer.Resource((int)ResourceId.Civilian));
            Assert.Equal(0, GameSystem.GetResourceCount(ResourceId.Civilian));
            game.Send(UISystem.Instance.armyInfoUI, "ButtonCloseOnClick");   // the page closed: the food rate counts them
            // Civilians are put back to their earlier count, since other tests in the shared
            // fixture rely on them.
            GiveResource(ResourceId.Civilian, civiliansBefore);   // the civilians the other tests had
        }

        [Fact]
        public void TheHouseAddsCiviliansAtTheNextResourceSync()
        {
            game.BackToCity();
            Building house = GameSystem.Buildings[BuildingId.House];
            // Five below the house's limit, so at most five civilians can be added.
            int start = house.WorkerLimit - 5;
            GiveResource(ResourceId.Civilian, start);
            // a minute since the server's last production (the time a player waits, which a test can't)
            Server(p => p.Player["lastSync"] = (long)CityRules.Num(p.Player["lastSync"]) - 60000);
            ArmyInfoItem item = OpenArmy(GameSystem.Soldiers[SoldierId.MinBing]);

            // the client syncs its resources once a minute (GameSystem.UpdateBuilding)
            game.Require(() => GameSystem.Workers[WorkerId.Civilian].PopulationCount > start, 70, "the next resource sync");

            int civilians = ServerPlayer.Resource((int)ResourceId.Civilian);
            // The gain must be at least one production step and, with five free places, at most
            // five.
            Assert.InRange(civilians - start, house.BuildingLevelData.ProduceSpeed, 5);
            Assert.Equal(civilians, GameSystem.Workers[WorkerId.Civilian].PopulationCount);
            Assert.Equal(civilians.ToString(), item.civilianNumberLabel.text);
        }

        #endregion

        #region army training, academy

        [Fact]
        public void TrainingAnArmyFinishedNowForDiamondsRaisesItsLevel()
        {
            game.BackToCity();
            Soldier militia = GameSystem.Soldiers[SoldierId.MinBing];
            // The army training hall, a level-1 militia and enough gold, food and diamonds for one
            // training round and its instant finish.
            GiveBuilding(BuildingId.ArmyTrainHouse, 3);
            GiveSoldierLevel(SoldierId.MinBing, 1);
            GiveResource(ResourceId.Gold, 1000);
            GiveResource(ResourceId.Food, 500);
            GiveDiamonds(100);
            game.Send(UISystem.Instance.cityUI, "ButtonArmyTrainOnClick");
            ArmyTrainingUI page = UISystem.Instance.armyTrainingUI;
            game.Require(() => page.IsVisible, 5, "the army training page");
            game.Send(page, "SoldierImageOnClick");
            ArmyTrainChoosingUI choosing = UISystem.Instance.armyTrainChoosingUI;
            game.Require(() => choosing.IsVisible, 5, "the army choosing page");
            game.Send(choosing.GetComponentsInChildren<ArmyTrainChoosingItem>().First(i => i.Soldier == militia), "ItemOnClick");
            Assert.Equal(militia, page.CurrentSoldier);

            game.Send(page, "ButtonUpgradeOnClick");

            // The first press starts training for 200 gold and 100 food: 1000 to 800, 500 to 400.
            game.Require(() => militia.IsTraining, 5, "the training start reply");
            Assert.Equal(800, ServerPlayer.Resource((int)ResourceId.Gold));
            Assert.Equal(400, GameSystem.GetResourceCount(ResourceId.Food));
            // The diamond cost is read while training runs, before the finish spends it.
            int cost = militia.InstantFinishDiamondCost;

            // The same button, pressed again while training runs, finishes it now for diamonds.
            game.Send(page, "ButtonUpgradeOnClick");

            game.Require(() => militia.Level == 2 && !militia.IsTraining, 5, "the training finish reply");
            Assert.Equal(2, ServerInt(Army(SoldierId.MinBing)["trainLv"]));
            // The server's diamonds are read through CityRules.Diamond and compared with the
            // client's YuanBao.
            Assert.Equal(100 - cost, CityRules.Diamond(ServerPlayer));
            Assert.Equal(100 - cost, Player.YuanBao);
        }

        [Fact]
        public void AcademyResearchEvolvesAnArmy()
        {
            game.BackToCity();
            Soldier militia = GameSystem.Soldiers[SoldierId.MinBing];
            GiveBuilding(BuildingId.ArmyAcademy, 1);
            GiveSoldierLevel(SoldierId.MinBing, 3);
            GiveResource(ResourceId.Gold, 1000);
            GiveDiamonds(100);
            // The militia's upgrade research must be available before the tap, given the academy
            // and militia level set above.
            ArmyAcademyResearch research = militia.ResearchList.First(r => r.ResearchType == ArmyAcademyResearchType.upgrade);
            Assert.Equal(ArmyAcademyResearchType.available, research.State);
            ArmyAcademyUI page = UISystem.Instance.armyAcademyUI;
            game.Send(UISystem.Instance.cityUI, "ButtonArmyAcademyOnClick");
            game.Require(() => page.IsVisible, 5, "the academy page");
            ArmyAcademyResearchItem item = page.GetComponentsInChildren<ArmyAcademyResearchItem>(true).First(i => Field<ArmyAcademyResearch>(i, "mArmyAcademyResearch") == research);

            // Clicked by scene path on the row's research button.
            StartScene.Click("UISystem/ArmyAcademyUI/scrollView/wrapContent/ArmyAcademyResearchItem/researchButton");

            game.Require(() => research.IsResearching, 5, "the research start reply");
            // Starting the research costs 500 gold: 1000 given, 500 left.
            Assert.Equal(500, ServerPlayer.Resource((int)ResourceId.Gold));
            Assert.Equal(research, page.CurrentResearch);
            // Read while the research runs, before the instant finish spends it.
            int cost = research.InstantFinishDiamondCost;

            game.Send(page, "ButtonInstantFinishOnClick");

            // Finishing raises the militia's evolve level to 1, stored on the server in
            // "soldierEvolve" as "elv".
            game.Require(() => militia.ELevel == 1, 5, "the research finish reply");
            Assert.Equal(ArmyAcademyResearchType.finished, research.State);
            Assert.Equal(1, ServerInt(((JsonArray)ServerPlayer.Data["soldierEvolve"]).First(e => (int)e["sid"] == (int)SoldierId.MinBing)["elv"]));
            Assert.Equal(100 - cost, Player.YuanBao);
            Assert.DoesNotContain("Researching:", StartScene.Screen());   // no research under way
            Assert.Contains("finishedButtonContent: \"Researched\"", StartScene.Screen());   // the research's row shows it done
        }

        #endregion
    }
}
