using System;
using System.IO;
using GameServer;
using Xunit;

namespace SLGSanGuo.Tests
{
    // Launch, log in, pick a server, enter the city. The program itself (stubs/UnityPlayer, its own process, so that
    // its scene is its own) is typed to as the README says, against the stand-in servers started here.
    public class StartTests
    {
        const string Login = "UISystem/initialUI/";

        [Fact]
        public void WrongPasswordIsRefusedThenLoginAndServerChoiceReachTheCityWithTheServersResources()
        {
            StandInServer server = StandInServer.Start(0, 0);
            // A fresh directory for each run, given to the program as --home and removed in
            // finally.
            string home = Path.Combine(Path.GetTempPath(), "SLGSanGuo-start-" + Guid.NewGuid().ToString("N"));
            using (PlayerProcess player = new PlayerProcess("--account-server 127.0.0.1:" + server.HttpPort + " --home " + home))
            {
                try
                {
                    // Thirty seconds covers the program's start before the first login screen.
                    Assert.True(player.WaitFor(s => s.Contains(Login + "loginButton: (click)"), 30));

                    // register: the account is made and the server list shown
                    player.Send("type " + Login + "accountInput zhaoyun");
                    player.Send("type " + Login + "passwordInput changban");
                    player.Send("click " + Login + "registerButton");
                    Assert.True(player.WaitFor(s => s.Contains(Login + "serverGrid/server_1: (click)"), 10));

                    // a wrong password: the server's refusal shown, the server list gone, no city
                    player.Send("type " + Login + "passwordInput wrong");
                    player.Send("click " + Login + "loginButton");
                    Assert.True(player.WaitFor(s => s.Contains("UISystem/commonDlg/contentLabel: \"Wrong password.\""), 10));
                    // After the refusal the login page must still be there, with no server list
                    // and no city behind the dialog.
                    string refused = player.Screen();
                    Assert.DoesNotContain("serverGrid/server_1", refused);
                    Assert.DoesNotContain("UISystem/MainUI", refused);
                    Assert.Contains(Login + "loginButton", refused);
                    // The refusal dialog is clicked away before the next try.
                    player.Send("click UISystem/commonDlg");

                    // the right password, the server, and the city with the numbers the server sent
                    player.Send("type " + Login + "passwordInput changban");
                    player.Send("click " + Login + "loginButton");
                    Assert.True(player.WaitFor(s => s.Contains(Login + "serverGrid/server_1: (click)"), 10));
                    player.Send("click " + Login + "serverGrid/server_1");
                    // The wait needs the resource counts, not just the city, because those are
                    // compared next.
                    Assert.True(player.WaitFor(s => s.Contains("UISystem/CityUI/") && s.Contains("StoreHouseResourceItem/count"), 60));
                    string city = player.Screen();
                    Assert.DoesNotContain(Login, city);
                    // The expected numbers come from the server's own record of this player, so
                    // the test holds whatever amounts the server starts a player with.
                    PlayerState state = server.Players.FindPlayer(server.Players.FindAccount("zhaoyun").Uid);
                    foreach (var res in new[] { ((int)ResourceId.Wheat, "Wheat"), ((int)ResourceId.Wood, "Wood"), ((int)ResourceId.Stone, "Stone"), ((int)ResourceId.Gold, "Gold") })
                    {
                        // A count above zero keeps the match from passing on a default zero.
                        Assert.True(state.Resource(res.Item1) > 0);
                        // "(#\d)?" allows the first row or a numbered duplicate; the count line
                        // must directly follow its name line, so each name is bound to its own
                        // number, e.g. resName "Gold" then count "500" when the server holds 500.
                        Assert.Matches("StoreHouseResourceItem(#\\d)?/resName: \"" + res.Item2 + "\"\nUISystem/MainUI/expand/StoreHouseResourceItem(#\\d)?/count: \"" + state.Resource(res.Item1) + "\"", city);
                    }
                }
                finally
                {
                    server.Stop();
                    // The directory may still be held open; a failed delete is ignored.
                    try { Directory.Delete(home, true); } catch (IOException) { }
                }
            }
        }
    }
}
