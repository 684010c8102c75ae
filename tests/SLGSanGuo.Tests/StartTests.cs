using System;
using System.IO;
using GameServer;
using UnityEngine;
using UnityPlayer;
using Xunit;

namespace SLGSanGuo.Tests
{
    // J01: launch, log in, pick a server, enter the city — the start scene as the player builds it, against the
    // stand-in servers. One run of the scene a process: the engine and the game keep their state in statics.
    public class StartTests
    {
        const string Login = "UISystem/initialUI/";

        [Fact]
        public void WrongPasswordIsRefusedThenLoginAndServerChoiceReachTheCityWithTheServersResources()
        {
            StandInServer server = StandInServer.Start(0, 0);
            string home = Path.Combine(Path.GetTempPath(), "SLGSanGuo-start-" + Guid.NewGuid().ToString("N"));
            try
            {
                StartScene.Setup(StartScene.FindDataFolder(), home, "127.0.0.1:" + server.HttpPort);
                Engine.LogWriter = null;
                StartScene.Build();
                Assert.True(StartScene.RunUntil(() => UISystem.CurrentPage == UISystem.Instance.initialUI, 10));

                // register: the account is made and the server list shown
                StartScene.TypeInto(Login + "accountInput", "zhaoyun");
                StartScene.TypeInto(Login + "passwordInput", "changban");
                StartScene.Click(Login + "registerButton");
                Assert.True(StartScene.RunUntil(() => StartScene.Find(Login + "serverGrid/server_1") != null, 10));

                // a wrong password: the server's code shown as the login page's message, no server list, no city
                StartScene.TypeInto(Login + "passwordInput", "wrong");
                StartScene.Click(Login + "loginButton");
                StartScene.Frames(3);
                Assert.Contains("commonDlg/contentLabel: \"Wrong password.\"", StartScene.Screen());
                Assert.Null(StartScene.Find(Login + "serverGrid/server_1"));
                Assert.Equal(GameManager.State.Login, GameManager.GameState);
                Assert.Same(UISystem.Instance.initialUI, UISystem.CurrentPage);
                StartScene.Click("UISystem/commonDlg");

                // the right password, the server, and the city
                StartScene.TypeInto(Login + "passwordInput", "changban");
                StartScene.Click(Login + "loginButton");
                Assert.True(StartScene.RunUntil(() => StartScene.Find(Login + "serverGrid/server_1") != null, 10));
                StartScene.Click(Login + "serverGrid/server_1");
                Assert.True(StartScene.RunUntil(() => UISystem.Instance.cityUI != null && UISystem.CurrentPage == UISystem.Instance.cityUI, 60));

                Assert.Equal(GameManager.State.EnterGame, GameManager.GameState);
                Assert.False(NetworkManager.Instance.neverEnterGame);
                Assert.False(UISystem.Instance.initialUI.IsVisible);
                PlayerState player = server.Players.FindPlayer(Player.UID);
                Assert.Equal("zhaoyun", (string)player.Player["nick"]);
                string screen = StartScene.Screen();
                foreach (var res in new[] { (ResourceId.Wheat, "Wheat"), (ResourceId.Wood, "Wood"), (ResourceId.Stone, "Stone"), (ResourceId.Gold, "Gold") })
                {
                    int count = player.Resource((int)res.Item1);
                    Assert.True(count > 0);
                    Assert.Equal(count, GameSystem.Resources[res.Item1].ResourceCount);
                    Assert.Contains("StoreHouseResourceItem/resName: \"" + res.Item2 + "\"\nUISystem/MainUI/expand/StoreHouseResourceItem/count: \"" + count + "\"", screen);
                }
            }
            finally
            {
                server.Stop();
                NetworkManager.Instance.Close();
                try { Directory.Delete(home, true); } catch (IOException) { }
            }
        }
    }
}
