/*
 * Plays the whole tutorial for a newly registered account against a StandInServer whose third
 * Start argument is true, running the game in its own PlayerProcess with a fresh home directory.
 * After registering and picking server_1, each Step sends its tap lines and then waits until three
 * things hold: the screen shows the given fragment, the tutorial dialog speaks, and the server's
 * PlayerState records that step. Assertions on the server state check the nick, city level, army,
 * hero level, workers and bricks. Once the process is gone, player.log from the home directory is
 * scanned and the test fails on exception lines or missing localization keys.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using GameServer;
using Xunit;

namespace SLGSanGuo.Tests
{
    // The tutorial, for a new player of a stand-in server started with its setting --tutorial. The program runs as its
    // own process (PlayerProcess) and is typed to as README "Run" says; each step's taps are the ones its dialog and
    // indicator point at, and the server records each step the game reports.
    public class TutorialTests
    {
        const string Dialog = "UISystem/tutorialUI/tutorialDialog";
        /// <summary>
        /// This is a whole command line that sends UpgradeBuildingOnClick to the building page,
        /// reused for each upgrade and speed-up tap.
        /// </summary>
        const string Build = "send UISystem/BuildingUI UpgradeBuildingOnClick";

        /// <summary>
        /// These fields are set by the test method so that Step and HeroRow can reach the process
        /// and the server's view of the player.
        /// </summary>
        StandInServer server;
        PlayerProcess player;
        PlayerState state;

        [Fact]
        public void ANewPlayerGoesFromTheFirstStepThroughNameAndBattleToTheCityWithTheTutorialFinished()
        {
            server = StandInServer.Start(0, 0, true);
            // A Guid in the directory name gives each run its own saves and log.
            string home = Path.Combine(Path.GetTempPath(), "SLGSanGuo-tutorial-" + Guid.NewGuid().ToString("N"));
            using (player = new PlayerProcess("--account-server 127.0.0.1:" + server.HttpPort + " --home " + home))
            {
                try
                {
                    Assert.True(player.WaitFor(s => s.Contains("UISystem/initialUI/loginButton: (click)"), 30));
                    player.Send("type UISystem/initialUI/accountInput liubei");
                    player.Send("type UISystem/initialUI/passwordInput taoyuan");
                    player.Send("click UISystem/initialUI/registerButton");
                    Assert.True(player.WaitFor(s => s.Contains("serverGrid/server_1: (click)"), 10));
                    player.Send("click UISystem/initialUI/serverGrid/server_1");

                    // the first step: the name, asked before anything is recorded; a tap on the dialog does not skip it
                    Assert.True(player.WaitFor(s => s.Contains("UISystem/inputNameUI/1.IndicatorItem"), 60));
                    // The account exists since registration, so the player's state can be looked
                    // up once the name page shows.
                    state = server.Players.FindPlayer(server.Players.FindAccount("liubei").Uid);
                    // Nothing is recorded before the name is given, matching Step's rule that
                    // steps 1 and 2 expect an empty value.
                    Assert.Equal("", (string)state.Player["tutorial"]);
                    Assert.Contains(Dialog + "/speakLabel: \"Welcome, my lord.", player.Screen());
                    // A tap on the dialog must leave the name indicator showing and the recorded
                    // step still empty.
                    Step(2, "UISystem/inputNameUI/1.IndicatorItem", "click " + Dialog);
                    // Typing the name and confirming opens the battle (the enemy archer row) and
                    // records step 3.
                    Step(3, "enemyArmyGrid/BattleArmyItem/nameLabel: \"Foot archer\"", "type UISystem/inputNameUI/nameInput Xuande", "send UISystem/inputNameUI ButtonConfirmOnClick");
                    Assert.Equal("Xuande", (string)state.Player["nick"]);

                    // the tutorial battle: the allies come one by one, then the fight the server settles
                    Step(4, "myArmyGrid/BattleArmyItem/nameLabel: \"Heavy cavalry\"", "click " + Dialog);
                    Step(5, "nameLabel: \"Halberdier\"", "click " + Dialog);
                    Step(6, "nameLabel: \"Steel guard\"", "click " + Dialog);
                    Step(7, "startFightButton/2.IndicatorItem", "click " + Dialog);
                    // Starting the fight records no new step, so the wait is again for 7; the
                    // round text begins with a colour tag.
                    Step(7, "battleMessageLabel: \"[183A46]Round 1:", "send UISystem/BattleUI ButtonStartFightOnClick");
                    // Skip and then close are sent back to back; the city must appear with step 8
                    // recorded.
                    Step(8, "UISystem/CityUI/", "send UISystem/BattleUI ButtonSkipOnClick", "send UISystem/BattleUI ButtonCloseOnClick");

                    // the city rises, four buildings are raised and sped up
                    Step(9, "cityLevelupButton/3.IndicatorItem", "click " + Dialog);
                    Assert.Contains(Dialog + "/speakLabel: \"Lord Xuande, ", player.Screen());
                    // Steps 10 to 20 alternate between opening the building page and the Build
                    // line, which upgrades and then speeds up.
                    Step(10, "homeButtons_0/4.IndicatorItem", "send UISystem/CityUI/cityContent ButtonLevelUpOnClick");
                    Step(11, "buildButtonScale/5.IndicatorItem", "send UISystem/MainUI ButtonBuildingOnClick");
                    Step(12, "buildSpeedUpPriceLabel", Build);
                    Step(13, "homeButtons_0/4.IndicatorItem", Build);
                    Step(14, "buildButtonScale/5.IndicatorItem", "send UISystem/MainUI ButtonBuildingOnClick");
                    Step(15, "buildSpeedUpPriceLabel", Build);
                    // A level label of "2" on building 1003 shows the sped-up upgrade has
                    // finished.
                    Step(16, "QuickBuildingItem_1003/levelLabel: \"2\"", Build);
                    // The quick building item is selected before Build, so the upgrade goes to
                    // building 1004.
                    Step(17, "buildSpeedUpPriceLabel", "send UISystem/BuildingUI/quickBuildingGrid/QuickBuildingItem_1004 QuickBuildingItemOnClick", Build);
                    Step(18, "QuickBuildingItem_1004/levelLabel: \"2\"", Build);
                    Step(19, "buildSpeedUpPriceLabel", "send UISystem/BuildingUI/quickBuildingGrid/QuickBuildingItem_1005 QuickBuildingItemOnClick", Build);
                    Step(20, "homeButtons_2/6.IndicatorItem", Build);

                    // people to the new buildings, then the city again
                    Step(21, "homeButtons_1/7.IndicatorItem", "send UISystem/MainUI ButtonCityOnClick");
                    Step(22, "UISystem/PopulationUI/8.IndicatorItem", "send UISystem/MainUI ButtonPopulationOnClick");
                    // The counter makes the loop record steps 23 to 26, one for each worker kind
                    // maxed to 20/20, before step 27 is written out again.
                    int step = 22;
                    foreach (string worker in new[] { "1002", "1003", "1004", "1005" })
                    {
                        Step(++step, "WorkerItem_" + worker + "/workerNumberLabel: \"20/20\"", "send UISystem/PopulationUI/workerTable/WorkerItem_" + worker + "/adjustNumberControl MaxButtonOnClick");
                    }
                    Step(27, "UISystem/MainUI/expand/9.IndicatorItem", "send UISystem/PopulationUI ButtonSaveOnClick");
                    Step(28, "homeButtons_2/6.IndicatorItem", "click " + Dialog);
                    Step(29, "cityLevelupButton/3.IndicatorItem", "send UISystem/MainUI ButtonCityOnClick");
                    Step(30, "commonDlg/yesButton/10.IndicatorItem", "send UISystem/CityUI/cityContent ButtonLevelUpOnClick");
                    Step(31, "homeButtons_5/11.IndicatorItem", "click UISystem/commonDlg/yesButton");
                    // Answering yes on the common dialog raises the server's city level to 2.
                    Assert.Equal(2, (int)state.Player["cityLevel"]);

                    // Guan Yu trained to level 10, bricks made, shield bearers recruited under him, a robber band attacked
                    Step(32, "UISystem/HeroUI/12.IndicatorItem", "send UISystem/MainUI ButtonHeroOnClick");
                    Step(33, "UISystem/HeroDetailUI/13.IndicatorItem", "send UISystem/HeroUI/grid/HeroItem#3 HeroItemOnClick");
                    // Nine upgrade taps are passed as the params array; the final check requires
                    // hero level 10 for Guan Yu.
                    Step(34, "homeButtons_4/14.IndicatorItem", Enumerable.Repeat("send UISystem/HeroDetailUI/grid/HeroDetailItem ButtonUpgradeOnClick", 9).ToArray());
                    Step(35, "UISystem/WorkShopUI/15.IndicatorItem", "send UISystem/MainUI ButtonWorkshopOnClick");
                    // Ten increases on item 1006 followed by saving; the final check requires 10
                    // Brick.
                    Step(36, "homeButtons_3/16.IndicatorItem", Enumerable.Repeat("send UISystem/WorkShopUI/producePage/produceEquipmentGrid/1006/adjustNumberControl IncreaseButtonOnClick", 10).Concat(new[] { "send UISystem/saveDialog YesButtonOnClick" }).ToArray());
                    Step(37, "UISystem/ArmyGroupUI/17.IndicatorItem", "send UISystem/MainUI ButtonArmyOnClick");
                    Step(38, "UISystem/ArmyInfoUI/18.IndicatorItem", "click UISystem/ArmyGroupUI/armyGrid/ArmyGroupItem#3");
                    // Five increases on soldier 2001; after saving, the server's army row for sid
                    // 2001 must hold 5.
                    Step(39, "UISystem/saveDialog/19.IndicatorItem", Enumerable.Repeat("send UISystem/ArmyInfoUI/grid/2001/adjustNumberControl IncreaseButtonOnClick", 5).ToArray());
                    Step(40, "grid/2001/soldierNumberLabel: \"5\"", "send UISystem/saveDialog YesButtonOnClick");
                    Assert.Equal(5, (int)HeroRow("army", "sid", 2001)["num"]);
                    Step(41, "UISystem/HeroChoosingUI/20.IndicatorItem", "send UISystem/ArmyInfoUI/grid/2001 ButtonChooseHeroOnClick");
                    Step(42, "UISystem/saveDialog/19.IndicatorItem", "send UISystem/HeroChoosingUI/panel/table/HeroChoosingItem TokenOnClick");
                    // The hero texture on row 2001 shows the chosen hero is attached once the
                    // dialog is saved.
                    Step(43, "grid/2001/heroImageTextures_0: [texture hero_4000]", "send UISystem/saveDialog YesButtonOnClick");
                    Step(44, "UISystem/ArmyGroupUI/17.IndicatorItem", "send UISystem/ArmyInfoUI ButtonCloseOnClick");
                    Step(45, "UISystem/PreBattleUI/21.IndicatorItem", "send UISystem/ArmyGroupUI ButtonAttackRobberOnClick");
                    // There is no wait for step 46: after the attack tap the server must already
                    // hold 47, and the next two waits keep 47.
                    Step(47, "UISystem/BattleUI/enemyNameLabel", "send UISystem/PreBattleUI ButtonAttackOnClick");
                    Step(47, "Round 1:", "send UISystem/BattleUI ButtonStartFightOnClick");
                    Step(47, "UISystem/CityUI/22.IndicatorItem", "send UISystem/BattleUI ButtonSkipOnClick", "send UISystem/BattleUI ButtonCloseOnClick");

                    // the tasks, the last word, and the city with the tutorial finished
                    Step(48, "UISystem/TaskUI/", "send UISystem/CityUI ButtonTaskOnClick");
                    // These last taps are not Steps, because the dialog is gone and Step requires
                    // its speak label.
                    player.Send("click " + Dialog);
                    player.Send("send UISystem/MainUI ButtonCityOnClick");
                    // Done means the city is shown with no dialog, no indicator and no task page
                    // left.
                    Assert.True(player.WaitFor(s => s.Contains("UISystem/CityUI/") && !s.Contains(Dialog) && !s.Contains("IndicatorItem") && !s.Contains("UISystem/TaskUI/"), 10));
                    // The recorded step stays at "48" after the final taps.
                    Assert.Equal("48", (string)state.Player["tutorial"]);
                    Assert.Equal(10, (int)HeroRow("heros", "heroid", (int)HeroId.GuanYu)["herolv"]);
                    Assert.Equal(20, (int)HeroRow("worker", "wid", 1002)["num"]);
                    Assert.Equal(10, state.Resource((int)ResourceId.Brick));
                    // The quit command lets the program end by itself before Dispose closes input.
                    player.Send("quit");
                }
                finally
                {
                    // The server is stopped even when an assert fails; the home directory is
                    // removed after the log is read below.
                    server.Stop();
                }
            }
            // The log is read after the using block, so Dispose has already ended the process.
            string log = File.ReadAllText(Path.Combine(home, "player.log"));
            // A failed delete (IOException) is ignored so that the log check below still runs.
            try { Directory.Delete(home, true); } catch (IOException) { }
            string[] lines = log.Split('\n');
            // Each Exception line is joined to the line after it, so repeats at one place merge
            // under Distinct while different places stay apart. For example, "Exception: X"
            // followed by "at A" becomes "Exception: Xat A".
            string[] found = lines.Select((l, i) => l.StartsWith("Exception") && i + 1 < lines.Length ? l + lines[i + 1] : l)
                .Where(l => l.StartsWith("Exception") || l.Contains(LocalizationTool.MissingKeyWarning)).Distinct().ToArray();
            // The failure message lists every distinct line found.
            Assert.True(found.Length == 0, "the game's log:\n" + string.Join("\n", found));
        }

        /// <summary>Types the lines; then the server records the step, and the screen shows the fragment and the step's words.</summary>
        void Step(int step, string shown, params string[] lines)
        {
            // All lines are sent before any waiting, with no pause between them.
            foreach (string line in lines) player.Send(line);
            string screen = null;
            // The screen is captured inside the condition so the failure message shows the last
            // screen polled. The speak label must hold quoted text with no underscore or quote in
            // it.
            bool reached = player.WaitFor(s => (screen = s).Contains(shown) && Regex.IsMatch(s, Dialog + "/speakLabel: \"[^_\"]+\"")
                && (string)state.Player["tutorial"] == (step > 2 ? step.ToString() : ""), 30);
            Assert.True(reached, "step " + step + ": the server has \"" + state.Player["tutorial"] + "\", the screen:\n" + screen);
        }

        JsonObject HeroRow(string list, string key, int id)
        {
            // Returns the first row of state.Data[list] whose key field equals id; First throws if
            // no row matches.
            return (JsonObject)((JsonArray)state.Data[list]).First(r => (int)r[key] == id);
        }
    }
}
