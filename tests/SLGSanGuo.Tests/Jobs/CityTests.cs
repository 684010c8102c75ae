/*
 * Drives the city screen through the pages' own handlers, sent with game.Send or tapped through
 * StartScene. Each test then compares the client's statics (GameSystem, Player, City) with the
 * server player's rows. All tests share one GameFixture and its logged-in session, so state
 * carries over between them. That is why each test begins with FromCity, and why helpers such as
 * Stock and GiveProp raise resources and props to what a step needs. The server runs in this
 * process and keeps real time, so its player rows are written under a lock on Server.Players.
 * Waited steps frames and real time together so that the client's minute sync can reach the
 * server.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using GameServer;
using UnityEngine;
using UnityPlayer;
using Xunit;

namespace SLGSanGuo.Tests
{
    // The city screen, buildings, the city level, workers, the workshop and props, through the pages'
    // own handlers against the stand-in server.
    [Collection("Game"), CleanLog]
    public class CityTests
    {
        /// <summary>
        /// The one fixture of collection "Game"; buildings, resources and props left by one test
        /// are what the next one starts from.
        /// </summary>
        readonly GameFixture game;
        public CityTests(GameFixture game) { this.game = game; }

        void FromCity()
        {
            game.BackToCity();
            // A dialog left open by an earlier test is closed through its own close handler, so
            // the next steps start from a plain city screen.
            if (UISystem.Instance.commonDlg.IsVisible) game.Send(UISystem.Instance.commonDlg, "CloseButtonOnClick");
            if (UISystem.Instance.rewardDlg.IsVisible) game.Send(UISystem.Instance.rewardDlg, "CloseButtonOnClick");
            game.Frames(2);
        }

        /// <summary>
        /// The player waits (at most the game's seconds given) until the condition holds: the engine's frames run ten times
        /// faster than real time, the servers' clocks and the network keep theirs.
        /// </summary>
        bool Waited(Func<bool> condition, float seconds)
        {
            // Each pass checks, runs one 0.1 s frame, then sleeps 10 ms of real time: seconds = 65
            // gives up to 650 passes, about 6.5 s of sleep.
            for (float t = 0; t < seconds; t += 0.1f)
            {
                if (condition()) return true;
                Engine.Frame(0.1f);
                Thread.Sleep(10);
            }
            // One last check after the loop, so a condition met on the final frame still counts.
            return condition();
        }

        /// <summary>At least these resources, as earlier play would have gathered them: the server's store, then its minute's sync.</summary>
        void Stock(params (ResourceId id, int num)[] needs)
        {
            // When every need is already met, nothing on the server changes and there is no wait.
            if (needs.All(n => GameSystem.Resources[n.id].ResourceCount >= n.num)) return;
            lock (game.Server.Players)
            {
                // Math.Max only ever raises a count, so a larger store on the server is kept.
                foreach (var n in needs) game.ServerPlayer.Row("resource", "rid", (int)n.id)["num"] = Math.Max(n.num, game.ServerPlayer.Resource((int)n.id));
            }
            // The client learns the new counts only from its next minute sync, so this waits up to
            // 65 game seconds for it.
            Assert.True(Waited(() => needs.All(n => GameSystem.Resources[n.id].ResourceCount >= n.num), 65), "the minute's sync");
        }

        int ServerLevel(BuildingId id)
        {
            // The level as the server records it, to compare with the client's Building.Level.
            return CityRules.Level(game.ServerPlayer, (int)id);
        }

        /// <summary>The building page, the building picked in its quick bar.</summary>
        void PickBuilding(BuildingId id)
        {
            if (UISystem.CurrentPage != UISystem.Instance.buildingUI) game.Send(UISystem.Instance.mainUI, "ButtonBuildingOnClick");
            game.Require(() => UISystem.CurrentPage == UISystem.Instance.buildingUI, 5, "the building page");
            // First throws when the quick bar has no item for this building.
            QuickBuildingItem quick = UISystem.Instance.buildingUI.quickBuildingGrid.GetComponentsInChildren<QuickBuildingItem>().First(q => q.Building.Id == id);
            StartScene.Click("UISystem/BuildingUI/quickBuildingGrid/" + quick.name);   // the row's tap
            game.Frames(2);
        }

        /// <summary>The building upgraded, then finished at once for diamonds.</summary>
        void UpgradeNow(BuildingId id)
        {
            Building building = GameSystem.Buildings[id];
            int level = building.Level, diamond = Player.YuanBao;
            PickBuilding(id);
            // The first tap on a built building starts its construction.
            game.Send(UISystem.Instance.buildingUI, "UpgradeBuildingOnClick");
            game.Require(() => building.BuildState == BuildState.InConstruction, 5, "construction started");
            // The same tap during construction finishes it at once for diamonds.
            game.Send(UISystem.Instance.buildingUI, "UpgradeBuildingOnClick");
            game.Require(() => building.Level == level + 1 && building.BuildState == BuildState.Built, 5, "construction finished");
            Assert.Equal(level + 1, ServerLevel(id));
            // Diamonds must have fallen on the client and match the server's count exactly.
            Assert.True(Player.YuanBao < diamond);
            Assert.Equal(Player.YuanBao, (int)game.ServerPlayer.Player["diamond"]);
        }

        [Fact]
        public void CollectedWoodAndTheBuildingsProduceAreSavedEachMinute()
        {
            FromCity();
            int strolls = Player.StrollCount;
            game.Send(UISystem.Instance.cityUI, "ButtonStrollOnClick");
            game.Require(() => Player.StrollCount == strolls + 1, 5, "the stroll counted");
            // The stroll is saved on the server as strollTimes and shown in the city's label.
            Assert.Equal(strolls + 1, (int)game.ServerPlayer.Player["strollTimes"]);
            Assert.Contains("strollCountLabel: \"" + (strolls + 1) + "\"", StartScene.Screen());
            FromCity();

            PlayerState p = game.ServerPlayer;
            int wood, food = 1000;
            long settled;
            lock (game.Server.Players)
            {
                p.Row("resource", "rid", (int)ResourceId.Food)["num"] = food;
                // Moving lastSync three minutes back makes the next sync settle at least three
                // minutes of production.
                settled = (long)CityRules.Num(p.Player["lastSync"]) - 3 * 60000;   // three minutes (or more) since the server settled
                p.Player["lastSync"] = settled;
                wood = p.Resource((int)ResourceId.Wood);
            }
            // Whole minutes the server has settled since then, from how far lastSync has moved:
            // 180 000 ms later gives 3.
            Func<int> minutes = () => (int)(((long)CityRules.Num(p.Player["lastSync"]) - settled) / 60000);
            int foodRate = GameSystem.Resources[ResourceId.Food].ProduceRate, woodRate = GameSystem.Resources[ResourceId.Wood].ProduceRate;
            int shown = GameSystem.Resources[ResourceId.Wood].ResourceCount;
            game.Send(UISystem.Instance.cityUI.cityContent, "ButtonForestOnClick");
            // A tap on the forest adds one wood to the client at once, before any sync.
            Assert.Equal(shown + 1, GameSystem.Resources[ResourceId.Wood].ResourceCount);

            // The server's wood must equal the start plus every settled minute's production plus
            // the one tap: 500 + 3 × 10 + 1 = 531.
            Assert.True(Waited(() => minutes() >= 3 && p.Resource((int)ResourceId.Wood) == wood + minutes() * woodRate + 1, 65), "the minute's sync");
            game.Require(() => GameSystem.Resources[ResourceId.Wood].ResourceCount == p.Resource((int)ResourceId.Wood), 5, "the saved wood shown");
            // Food was set to 1000, so only the settled minutes' production is added to it.
            Assert.Equal(food + minutes() * foodRate, p.Resource((int)ResourceId.Food));
            Assert.Equal(p.Resource((int)ResourceId.Food), GameSystem.Resources[ResourceId.Food].ResourceCount);
        }

        [Fact]
        public void TheMinutesSyncAskedWithinItsLastSecondCountsTheMinuteAndTheTapsOnce()
        {
            FromCity();
            CityContent city = UISystem.Instance.cityUI.cityContent;
            PlayerState p = game.ServerPlayer;
            int wood, woodRate = GameSystem.Resources[ResourceId.Wood].ProduceRate;
            long due;
            lock (game.Server.Players)
            {
                // the server's minute ends 0.6 s into a second, some twenty seconds from now
                due = (DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + 20000) / 1000 * 1000 + 600;
                // The current minute then began at 10 600 and ends at due.
                p.Player["lastSync"] = due - 60000;
                wood = p.Resource((int)ResourceId.Wood);
            }
            game.Send(city, "ButtonForestOnClick");
            // The first tap syncs before the minute is up: only the tap is counted, no production.
            Assert.True(Waited(() => p.Resource((int)ResourceId.Wood) == wood + 1, 65), "a sync before the minute is up");

            // the client's timer keeps the whole seconds of lastSync: its next sync goes 0.6 s before the minute is up
            game.Frames(35);   // the forest's cool-down
            game.Send(city, "ButtonForestOnClick");
            // Up to 30 game seconds for the sync that carries the second tap.
            game.Require(() => p.Resource((int)ResourceId.Wood) > wood + 1, 30, "the minute's sync");
            game.Frames(15);
            // lastSync reached exactly due, so the minute was settled once.
            Assert.Equal(due, (long)CityRules.Num(p.Player["lastSync"]));
            // Two taps and one minute's wood, with neither tap lost nor counted twice.
            Assert.Equal(wood + 2 + woodRate, p.Resource((int)ResourceId.Wood));
            Assert.Equal(p.Resource((int)ResourceId.Wood), GameSystem.Resources[ResourceId.Wood].ResourceCount);
        }

        [Fact]
        public void AWaitingBuildingStartsOnceTheOneInConstructionIsSpedUp()
        {
            FromCity();
            // Enough wood and stone for both upgrades below.
            Stock((ResourceId.Wood, 200), (ResourceId.Stone, 100));
            Building mill = GameSystem.Buildings[BuildingId.Mill], yard = GameSystem.Buildings[BuildingId.WoodField];
            int millLevel = mill.Level, yardLevel = yard.Level, wood = GameSystem.Resources[ResourceId.Wood].ResourceCount;
            PickBuilding(BuildingId.Mill);
            game.Send(UISystem.Instance.buildingUI, "UpgradeBuildingOnClick");
            game.Require(() => mill.BuildState == BuildState.InConstruction, 5, "the mill under construction");
            // Starting the mill's construction takes its wood from the client at once.
            Assert.True(GameSystem.Resources[ResourceId.Wood].ResourceCount < wood);

            PickBuilding(BuildingId.WoodField);
            game.Send(UISystem.Instance.buildingUI, "UpgradeBuildingOnClick");
            // With the mill still in construction, a second upgrade opens the diamond dialog
            // instead of starting.
            game.Require(() => UISystem.Instance.diamondCostDialog.IsVisible, 2, "the building limit");
            Assert.Contains("Mill is under construction", StartScene.Screen());
            // Yes pays diamonds to finish the mill, after which the lumber yard's waiting build
            // starts.
            StartScene.Click("UISystem/diamondCostDialog/yesButton");
            game.Require(() => mill.Level == millLevel + 1 && yard.BuildState == BuildState.InConstruction, 5, "the mill finished, the lumber yard started");
            Assert.Equal(millLevel + 1, ServerLevel(BuildingId.Mill));
            // A tBegin above zero on the server records that the lumber yard's construction
            // started there.
            Assert.True((long)CityRules.Num(CityRules.Building(game.ServerPlayer, (int)BuildingId.WoodField)["tBegin"]) > 0);

            // The tap during construction speeds the lumber yard up too.
            game.Send(UISystem.Instance.buildingUI, "UpgradeBuildingOnClick");
            game.Require(() => yard.Level == yardLevel + 1 && yard.BuildState == BuildState.Built, 5, "the lumber yard finished");
            Assert.Equal(yardLevel + 1, ServerLevel(BuildingId.WoodField));
            // The client's diamonds still match the server's after two speed-ups.
            Assert.Equal(Player.YuanBao, (int)game.ServerPlayer.Player["diamond"]);
            Assert.Contains("BuildingItem_1004/levelLabel: \"Level " + (yardLevel + 1) + "\"", StartScene.Screen());
            Assert.DoesNotContain("leftTimeLabel", StartScene.Screen());   // nothing under construction
        }

        [Fact]
        public void TheCityLevelNeedsItsBuildingsThenRisesForAllToSee()
        {
            FromCity();
            CityContent city = UISystem.Instance.cityUI.cityContent;
            // House and Field are upgraded only while below level 2, as earlier tests may have
            // raised them already.
            if (GameSystem.Buildings[BuildingId.House].Level < 2 || GameSystem.Buildings[BuildingId.Field].Level < 2)
            {
                Stock((ResourceId.Wood, 200), (ResourceId.Stone, 100));
                foreach (BuildingId id in new[] { BuildingId.House, BuildingId.Field })
                {
                    if (GameSystem.Buildings[id].Level < 2) UpgradeNow(id);
                }
                FromCity();
            }
            game.Send(city, "ButtonLevelUpOnClick");
            // The level-up asks for confirmation in commonDlg first.
            StartScene.Click("UISystem/commonDlg/yesButton");
            game.Require(() => City.CityLevel == 2, 5, "the city level");
            Assert.Equal(2, (int)game.ServerPlayer.Player["cityLevel"]);
            game.Require(() => UISystem.Instance.cityLevelUpUI.IsVisible, 5, "the level-up page");
            Assert.Contains("cityLevelLabel: \"Town\"", StartScene.Screen());

            // the server broadcasts it; the bar shows it after the broadcasts before it
            UILabel bar = UISystem.Instance.broadcastLabel;
            // Up to 90 game seconds, since the bar shows the broadcasts queued before this one
            // first.
            Assert.True(Waited(() => bar.gameObject.activeInHierarchy && bar.text.Contains("Town[-]"), 90), "the broadcast\n" + StartScene.Screen());
            Assert.Contains("broadcastLabel: \"" + bar.text + "\"", StartScene.Screen());
            Assert.Contains(Player.PlayerName, bar.text);

            // the next level needs what this one unlocks (CityLevelDatas 2: building 1010): refused
            FromCity();
            // A second level-up is refused on the client, and the server's city level stays at 2.
            game.Send(city, "ButtonLevelUpOnClick");
            game.Require(() => StartScene.Screen().Contains("Your buildings are not high enough"), 2, "the refusal");
            game.Send(UISystem.Instance.commonDlg, "CloseButtonOnClick");
            Assert.Equal(2, (int)game.ServerPlayer.Player["cityLevel"]);
            // what the Town unlocks is not built yet: the tower offers its build
            FromCity();
            // Enough for the tower's build, so UpgradeNow can start it.
            Stock((ResourceId.Wood, 50), (ResourceId.Stone, 25));
            PickBuilding(BuildingId.Tower);
            // A building not built yet offers Build, with no speed-up price.
            Assert.Contains("BuildingUI/buildButtonLabel: \"Build\"", StartScene.Screen());
            Assert.DoesNotContain("buildSpeedUpPriceLabel", StartScene.Screen());
            UpgradeNow(BuildingId.Tower);
        }

        [Fact]
        public void AWorkerMoreOnTheFieldTakesACivilian()
        {
            FromCity();
            game.Send(UISystem.Instance.mainUI, "ButtonPopulationOnClick");
            game.Require(() => UISystem.Instance.populationUI.WorkerItemList != null, 2, "the workers");
            // The workers' row whose id is 1002, the one the test name calls the field.
            WorkerItem field = UISystem.Instance.populationUI.WorkerItemList.First(w => w.Worker.Id == (WorkerId)1002);
            int workers = field.Worker.PopulationCount, civilians = GameSystem.Workers[WorkerId.Civilian].PopulationCount;
            game.Send(field.adjustNumberControl, "IncreaseButtonOnClick");
            // The save is done once changedWorkers is empty again.
            game.Send(UISystem.Instance.populationUI, "ButtonSaveOnClick");
            game.Require(() => UISystem.Instance.populationUI.changedWorkers.Count == 0, 5, "the workers saved");
            Assert.Equal(workers + 1, (int)game.ServerPlayer.Row("worker", "wid", 1002)["num"]);
            // The worker added comes from the civilians, on the server and in the client alike.
            Assert.Equal(civilians - 1, game.ServerPlayer.Resource((int)ResourceId.Civilian));
            Assert.Equal(civilians - 1, GameSystem.Workers[WorkerId.Civilian].PopulationCount);
        }

        [Fact]
        public void TheFieldsNewLevelShowsInTheWheatRate()
        {
            FromCity();
            Stock((ResourceId.Wood, 400), (ResourceId.Stone, 200));
            UpgradeNow(BuildingId.Field);
            FromCity();
            game.Send(UISystem.Instance.mainUI, "ButtonPopulationOnClick");
            // the farmers' wheat at the new level, less what the millers grind into food
            int rate = GameSystem.Workers[(WorkerId)1002].PopulationCount * GameSystem.Buildings[BuildingId.Field].BuildingLevelData.ProduceSpeed
                - GameSystem.Workers[(WorkerId)1003].PopulationCount * GameSystem.Buildings[BuildingId.Mill].BuildingLevelData.ProduceSpeed;
            // Example: 5 farmers at speed 4 give 20, less 2 millers at speed 3 give 6, so "+14";
            // the format "+0;-0" writes a sign either way.
            Assert.Contains("ResourceItem_1002/numberLabel: \"" + rate.ToString("+0;-0") + "\"", StartScene.Screen());
        }

        [Fact]
        public void TheWorkshopWritesAWarBookOfGoldAndWheat()
        {
            FromCity();
            // What one book and one brick need in gold, wheat and stone.
            Stock((ResourceId.Gold, 30), (ResourceId.Wheat, 10), (ResourceId.Stone, 2));
            game.Send(UISystem.Instance.mainUI, "ButtonWorkshopOnClick");
            // a brick not saved is dropped by a tab switch, and its save dialog with it
            game.Send(UISystem.Instance.workshopUI, "TabProduceEquipmentOnClick");
            EquipmentItem brick = UISystem.Instance.workshopUI.produceEquipmentGrid.GetComponentsInChildren<EquipmentItem>().First(e => e.Equipment.Id == ResourceId.Brick);
            int bricks = brick.Equipment.ResourceCount;
            // Raising the brick count raises it at once and opens the save dialog.
            game.Send(brick.adjustNumberControl, "IncreaseButtonOnClick");
            game.Require(() => UISystem.Instance.saveDialog.IsVisible && brick.Equipment.ResourceCount == bricks + 1, 2, "the brick's save dialog");
            // Switching tabs before saving drops the brick and closes its dialog.
            game.Send(UISystem.Instance.workshopUI, "TabProduceBookOnClick");
            game.Require(() => !StartScene.Screen().Contains("saveDialog"), 2, "the save dialog gone after the switch");
            Assert.Equal(bricks, brick.Equipment.ResourceCount);
            EquipmentItem book = UISystem.Instance.workshopUI.produceBookGrid.GetComponentsInChildren<EquipmentItem>().First(e => (int)e.Equipment.Id == 3001);
            PlayerState p = game.ServerPlayer;
            int books = p.Resource(3001), gold = p.Resource((int)ResourceId.Gold), wheat = p.Resource((int)ResourceId.Wheat);
            game.Send(book.adjustNumberControl, "IncreaseButtonOnClick");
            // Raising the book count, then Yes in the save dialog, writes the book on the server.
            game.Send(UISystem.Instance.saveDialog, "YesButtonOnClick");
            game.Require(() => p.Resource(3001) == books + 1, 5, "the book written");
            // One book costs 30 gold and 10 wheat on the server.
            Assert.Equal(gold - 30, p.Resource((int)ResourceId.Gold));
            Assert.Equal(wheat - 10, p.Resource((int)ResourceId.Wheat));
            // The book's label ends with the new count after a space.
            game.Require(() => book.numberLabel.text.EndsWith(" " + (books + 1)), 5, "the book shown");
            Assert.Contains("3001/numberLabel: \"" + book.numberLabel.text + "\"", StartScene.Screen());
        }

        /// <summary>The workshop's stock of props, and the row of one.</summary>
        PropResourceItem PropRow(int pid)
        {
            game.Send(UISystem.Instance.mainUI, "ButtonWorkshopOnClick");
            game.Send(UISystem.Instance.workshopUI, "ButtonStockOnClick");
            game.Send(UISystem.Instance.workshopUI, "TabStockPropOnClick");
            // Stock rows are matched by 60000 plus the prop id.
            return UISystem.Instance.workshopUI.stockPropGrid.GetComponentsInChildren<PropResourceItem>().First(i => (int)i.Resource.Id == 60000 + pid);
        }

        /// <summary>One prop on the server and in the client, whatever other tests used (props come only from shops and rewards).</summary>
        void GiveProp(int pid)
        {
            // Set to exactly one on both sides, since the client's count is written directly here
            // and not synced from the server.
            lock (game.Server.Players) game.ServerPlayer.Row("prop", "pid", pid)["num"] = 1;
            GameSystem.Props[(PropId)pid].PropCount = 1;
        }

        [Fact]
        public void TheRenameCardUsedInTheWorkshopRenamesTheLord()
        {
            FromCity();
            GiveProp((int)PropId.RenamingProp);
            PropResourceItem card = PropRow((int)PropId.RenamingProp);
            game.Send(card, "ItemOnClick");
            // Confirming the card in resourceDialog opens the name page.
            game.Send(UISystem.Instance.resourceDialog, "YesButtonOnClick");
            InputNameUI input = UISystem.Instance.inputNameUI;
            game.Require(() => input.IsVisible, 2, "the name page");
            string old = Player.PlayerName;
            game.Send(input, "ButtonRandomNameOnClick");
            // The random name must differ from the current one, or the rename below could not be
            // told apart.
            game.Require(() => input.nameInput.value != old, 5, "a random name");
            string name = input.nameInput.value;
            game.Send(input, "ButtonConfirmOnClick");
            game.Require(() => Player.PlayerName == name && !input.IsVisible, 5, "the new name");
            Assert.Equal(name, (string)game.ServerPlayer.Player["nick"]);
            // Using the card takes it from the server's props.
            Assert.Equal(0, CityRules.PropCount(game.ServerPlayer, (int)PropId.RenamingProp));
            game.Frames(2);
            Assert.DoesNotContain("stockPropGrid/" + (60000 + (int)PropId.RenamingProp), StartScene.Screen());   // the last card used: its row gone
        }

        [Fact]
        public void TheTransferOrderMovesTheCityToTheOnePickedOnTheWorldMap()
        {
            FromCity();
            GiveProp(1007);   // a transfer order (Effect 7)
            PropResourceItem item = PropRow(1007);
            game.Send(item, "ItemOnClick");
            game.Send(UISystem.Instance.resourceDialog, "YesButtonOnClick");
            WorldMapUI map = UISystem.Instance.worldMapUI;
            game.Require(() => map.IsVisible && map.PropUsingMode, 5, "the world map to pick a city");

            map.stateItems[0].stateId = 1; // as the scene's inspector set it
            // The handler takes the state item's GameObject as its argument.
            game.Send(map, "StateItemOnClick", map.stateItems[0].gameObject);
            game.Require(() => map.citiesObj.activeSelf, 5, "the state's cities");
            // The first city with a number that is neither zero nor the player's own.
            StateCityItem city = map.stateCityItems.First(c => c.cityNo != 0 && c.cityNo != Player.CityNo);
            game.Send(city, "ItemOnClick");
            // Yes in the confirmation sends the move.
            game.Send(UISystem.Instance.commonDlg, "YesButtonOnClick");
            game.Require(() => Player.CityNo == city.cityNo, 5, "the move");
            Assert.Equal(city.cityNo, (int)game.ServerPlayer.Player["cityNO"]);
            // The order is used up in the client as well.
            Assert.Equal(0, GameSystem.Props[(PropId)1007].PropCount);
            game.Send(UISystem.Instance.commonDlg, "CloseButtonOnClick");   // the success dialog closed: back to the props
            game.Require(() => !map.IsVisible && !map.PropUsingMode, 5, "back in the workshop");
        }
    }
}
