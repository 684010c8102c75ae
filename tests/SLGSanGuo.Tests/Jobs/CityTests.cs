using System.Linq;
using System.Text.Json.Nodes;
using GameServer;
using UnityPlayer;
using Xunit;

namespace SLGSanGuo.Tests
{
    // J02-J06, J19: the city screen, buildings, the city level, workers, the workshop and props, through the pages'
    // own handlers against the stand-in server.
    [Collection("Game"), CleanLog]
    public class CityTests
    {
        readonly GameFixture game;
        public CityTests(GameFixture game) { this.game = game; }

        void FromCity()
        {
            game.BackToCity();
            UISystem.CloseDialog();
            UISystem.CloseRewardDialog();
            game.Frames(2);
        }

        int ServerLevel(BuildingId id)
        {
            return (int)game.ServerPlayer.Data["building"].AsArray().First(b => (int)b["bid"] == (int)id)["Level"];
        }

        /// <summary>The building page: the building centred, upgrade started, then finished at once for diamonds.</summary>
        void UpgradeNow(BuildingId id)
        {
            Building building = GameSystem.Buildings[id];
            int level = building.Level, diamond = Player.YuanBao;
            UISystem.Instance.mainUI.ButtonBuildingOnClick();
            game.Require(() => UISystem.CurrentPage == UISystem.Instance.buildingUI, 5, "the building page");
            UISystem.Instance.buildingUI.CenterOnBuildingItem(building);
            game.Frames(2);
            UISystem.Instance.buildingUI.UpgradeBuildingOnClick();
            game.Require(() => building.BuildState == BuildState.InConstruction, 5, "construction started");
            UISystem.Instance.buildingUI.UpgradeBuildingOnClick();
            game.Require(() => building.Level == level + 1 && building.BuildState == BuildState.Built, 5, "construction finished");
            Assert.Equal(level + 1, ServerLevel(id));
            Assert.True(Player.YuanBao < diamond);
            Assert.Equal(Player.YuanBao, (int)game.ServerPlayer.Player["diamond"]);
        }

        [Fact]
        public void J02_CollectingWoodAndStrollingAreKeptByTheServer()
        {
            FromCity();
            CityContent city = UISystem.Instance.cityUI.cityContent;
            int wood = GameSystem.Resources[ResourceId.Wood].ResourceCount;
            city.ButtonForestOnClick();
            Assert.Equal(wood + 1, GameSystem.Resources[ResourceId.Wood].ResourceCount);
            city.SyncManualCollectedResource();
            game.Require(() => game.ServerPlayer.Resource((int)ResourceId.Wood) >= wood + 1, 5, "the collected wood saved");
            Assert.Equal(game.ServerPlayer.Resource((int)ResourceId.Wood), GameSystem.Resources[ResourceId.Wood].ResourceCount);

            int strolls = Player.StrollCount;
            game.Send(UISystem.Instance.cityUI, "ButtonStrollOnClick");
            game.Require(() => Player.StrollCount == strolls + 1, 5, "the stroll counted");
            Assert.Equal(strolls + 1, (int)game.ServerPlayer.Player["strollTimes"]);
            Assert.Contains("strollCountLabel: \"" + (strolls + 1) + "\"", StartScene.Screen());
        }

        [Fact]
        public void J02_ResourceSyncProducesWhatTheClientsRatesSay()
        {
            FromCity();
            PlayerState p = game.ServerPlayer;
            p.Row("resource", "rid", (int)ResourceId.Food)["num"] = 1000;
            p.Player["lastSync"] = (long)CityRules.Num(p.Player["lastSync"]) - 3 * 60000;
            GameSystem.Instance.ComputeRealProduceRate();
            int foodRate = GameSystem.Resources[ResourceId.Food].ProduceRate, woodRate = GameSystem.Resources[ResourceId.Wood].ProduceRate;
            int wood = p.Resource((int)ResourceId.Wood);
            NetworkManager.ResourceSync(GameSystem.Instance.HandleResourceSyncFinish);
            game.Require(() => GameSystem.Resources[ResourceId.Food].ResourceCount == p.Resource((int)ResourceId.Food), 5, "the synced food");
            Assert.Equal(1000 + 3 * foodRate, p.Resource((int)ResourceId.Food));
            Assert.Equal(wood + 3 * woodRate, GameSystem.Resources[ResourceId.Wood].ResourceCount);
        }

        [Fact]
        public void J03_UpgradingTheHouseAndSpeedingItUp()
        {
            FromCity();
            int wood = GameSystem.Resources[ResourceId.Wood].ResourceCount;
            UpgradeNow(BuildingId.House);
            Assert.True(GameSystem.Resources[ResourceId.Wood].ResourceCount < wood);
            Assert.Equal(game.ServerPlayer.Resource((int)ResourceId.Wood), GameSystem.Resources[ResourceId.Wood].ResourceCount);
        }

        [Fact]
        public void J04_TheCityLevelNeedsItsBuildingsThenRises()
        {
            FromCity();
            CityContent city = UISystem.Instance.cityUI.cityContent;
            if (GameSystem.Buildings[BuildingId.Field].Level < 2)
            {
                city.ButtonLevelUpOnClick();
                game.Require(() => StartScene.Screen().Contains("Your buildings are not high enough"), 2, "the refusal");
                UISystem.CloseDialog();
                foreach (BuildingId id in new[] { BuildingId.House, BuildingId.Field })
                {
                    if (GameSystem.Buildings[id].Level < 2) UpgradeNow(id);
                }
                FromCity();
            }
            Assert.True(City.CheckUpgrade());
            city.ButtonLevelUpOnClick();
            UISystem.Instance.commonDlg.YesButtonOnClick();
            game.Require(() => City.CityLevel == 2, 5, "the city level");
            Assert.Equal(2, (int)game.ServerPlayer.Player["cityLevel"]);
            game.Require(() => UISystem.Instance.cityLevelUpUI.IsVisible, 5, "the level-up page");
            Assert.Contains("cityLevelLabel: \"Town\"", StartScene.Screen());
        }

        [Fact]
        public void J05_AWorkerMoreOnTheFieldTakesACivilian()
        {
            FromCity();
            UISystem.Instance.mainUI.ButtonPopulationOnClick();
            Assert.NotNull(UISystem.Instance.populationUI.WorkerItemList);
            WorkerItem field = UISystem.Instance.populationUI.WorkerItemList.First(w => w.Worker.Id == (WorkerId)1002);
            int workers = field.Worker.PopulationCount, civilians = GameSystem.Workers[WorkerId.Civilian].PopulationCount;
            field.adjustNumberControl.IncreaseButtonOnClick();
            game.Send(UISystem.Instance.populationUI, "ButtonSaveOnClick");
            game.Require(() => UISystem.Instance.populationUI.changedWorkers.Count == 0, 5, "the workers saved");
            Assert.Equal(workers + 1, (int)game.ServerPlayer.Row("worker", "wid", 1002)["num"]);
            Assert.Equal(civilians - 1, game.ServerPlayer.Resource((int)ResourceId.Civilian));
            Assert.Equal(civilians - 1, GameSystem.Workers[WorkerId.Civilian].PopulationCount);
        }

        [Fact]
        public void J06_TheWorkshopMakesBricksOfStone()
        {
            FromCity();
            UISystem.Instance.mainUI.ButtonWorkshopOnClick();
            EquipmentItem brick = UISystem.Instance.workshopUI.ProduceEquipmentItemList.First(e => e.Equipment.Id == ResourceId.Brick);
            int bricks = game.ServerPlayer.Resource((int)ResourceId.Brick), stone = game.ServerPlayer.Resource((int)ResourceId.Stone);
            brick.adjustNumberControl.IncreaseButtonOnClick();
            game.Send(UISystem.Instance.workshopUI, "ConfirmButtonOnClick");
            game.Require(() => game.ServerPlayer.Resource((int)ResourceId.Brick) == bricks + 1, 5, "the brick made");
            Assert.Equal(stone - 2, game.ServerPlayer.Resource((int)ResourceId.Stone));
            game.Require(() => GameSystem.Resources[ResourceId.Brick].ResourceCount == bricks + 1, 5, "the brick shown");
        }

        [Fact]
        public void J19_TheRenameCardRenamesOnceThenIsMissing()
        {
            FromCity();
            game.ServerPlayer.Row("prop", "pid", (int)PropId.RenamingProp)["num"] = 1;   // one card, whatever other tests gave
            GameSystem.Props[PropId.RenamingProp].PropCount = 1;
            InputNameUI input = UISystem.ShowRenameDialog(RenameType.City, PropId.RenamingProp);
            game.Require(() => input.nameInput.value != Player.PlayerName, 5, "a random name");
            string name = input.nameInput.value;
            game.Send(input, "ButtonConfirmOnClick");
            game.Require(() => Player.PlayerName == name, 5, "the new name");
            Assert.Equal(name, (string)game.ServerPlayer.Player["nick"]);
            Assert.Equal(0, GameSystem.Props[PropId.RenamingProp].PropCount);

            UISystem.ShowRenameDialog(RenameType.City, PropId.RenamingProp);
            game.Send(input, "ButtonConfirmOnClick");
            game.Require(() => StartScene.Screen().Contains("You have no such prop."), 2, "no card left");
            UISystem.CloseDialog();
            input.ButtonCloseOnClick();
        }

        [Fact]
        public void J19_TheTransferOrderMovesTheCityToTheOnePickedOnTheWorldMap()
        {
            FromCity();
            game.ServerPlayer.Row("prop", "pid", 1007)["num"] = 1;   // one transfer order (Effect 7)
            GameSystem.Props[(PropId)1007].PropCount = 1;
            UISystem.Instance.mainUI.ButtonWorkshopOnClick();
            UISystem.Instance.workshopUI.SwitchTab(ItemTab.Stock_Prop);
            PropResourceItem item = UISystem.Instance.workshopUI.stockPropGrid.GetComponentsInChildren<PropResourceItem>().First(i => (int)i.Resource.Id == 61007);
            item.ItemOnClick();
            game.Send(UISystem.Instance.resourceDialog, "YesButtonOnClick");
            WorldMapUI map = UISystem.Instance.worldMapUI;
            game.Require(() => map.IsVisible && map.PropUsingMode, 5, "the world map to pick a city");

            map.stateItems[0].stateId = 1; // as the scene's inspector set it
            map.StateItemOnClick(map.stateItems[0].gameObject);
            game.Require(() => map.citiesObj.activeSelf, 5, "the state's cities");
            StateCityItem city = map.stateCityItems.First(c => c.cityNo != 0 && c.cityNo != Player.CityNo);
            game.Send(city, "ItemOnClick");
            game.Send(UISystem.Instance.commonDlg, "YesButtonOnClick");
            game.Require(() => Player.CityNo == city.cityNo, 5, "the move");
            Assert.Equal(city.cityNo, (int)game.ServerPlayer.Player["cityNO"]);
            Assert.Equal(0, GameSystem.Props[(PropId)1007].PropCount);
            UISystem.CloseDialog();   // the success dialog closed: back to the props
            game.Require(() => !map.IsVisible && !map.PropUsingMode, 5, "back in the workshop");
        }
    }
}
