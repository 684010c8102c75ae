using System;
using System.IO;
using System.Linq;
using System.Reflection;
using GameServer;
using UnityEngine;
using UnityPlayer;
using Xunit;

namespace SLGSanGuo.Tests
{
    /// <summary>
    /// One running program for the job tests: the stand-in servers in this process, the start scene built as the player
    /// builds it, an account registered and logged in, the server chosen and the city entered through the login page.
    /// The engine and the game keep their state in statics, so the tests of collection "Game" share it, one at a time.
    /// </summary>
    public class GameFixture : IDisposable
    {
        public readonly StandInServer Server;
        public readonly string Home;
        const string Login = "UISystem/initialUI/";

        /// <summary>The running fixture, for the log check around each test.</summary>
        public static GameFixture Current;
        long logMark;

        public GameFixture()
        {
            // Set first, so the CleanLog hooks find it; they do nothing while it is null.
            Current = this;
            Server = StandInServer.Start(0, 0);
            // A fresh folder per run, so no log or saved state from another run is read.
            Home = Path.Combine(Path.GetTempPath(), "SLGSanGuo-tests-" + Guid.NewGuid().ToString("N"));
            StartScene.Setup(StartScene.FindDataFolder(), Home, "127.0.0.1:" + Server.HttpPort);
            // AutoFlush, so LogTail and CheckLog, which read the file, see every line written so
            // far.
            Engine.LogWriter = new StreamWriter(Path.Combine(Home, "player.log")) { AutoFlush = true };
            StartScene.Build();
            Require(() => UISystem.CurrentPage == UISystem.Instance.initialUI, 10, "the login page");
            StartScene.TypeInto(Login + "accountInput", "tester");
            StartScene.TypeInto(Login + "passwordInput", "secret");
            StartScene.Click(Login + "registerButton");
            Require(() => StartScene.Find(Login + "serverGrid/server_1") != null, 10, "the server list");
            StartScene.Click(Login + "serverGrid/server_1");
            // Entering the city takes the longest of the login steps, so it gets 60 game seconds.
            Require(() => UISystem.Instance.cityUI != null && UISystem.CurrentPage == UISystem.Instance.cityUI, 60, "the city");
        }

        /// <summary>The player's state on the stand-in server.</summary>
        public PlayerState ServerPlayer
        {
            get { return Server.Players.FindPlayer(Player.UID); }
        }

        /// <summary>Runs frames until the condition holds; fails the test with the screen and the log's end otherwise.</summary>
        public void Require(Func<bool> condition, float seconds, string what)
        {
            if (!StartScene.RunUntil(condition, seconds))
            {
                throw new Xunit.Sdk.XunitException("not reached: " + what + "\n" + StartScene.Screen() + "\n" + LogTail());
            }
        }

        public void Frames(int n)
        {
            StartScene.Frames(n);
        }

        /// <summary>
        /// What a button wired in the scene does: the handler method called on the component, then a frame. As a tap, it
        /// reaches only what is shown (StartScene's rule).
        /// </summary>
        public object Send(Component target, string method, params object[] args)
        {
            if (!StartScene.IsShown(target.gameObject)) throw new Xunit.Sdk.XunitException("not shown: " + target.name + " (" + method + ")\n" + StartScene.Screen());
            // Looks up by the arguments' types first, to pick among overloads; the lookup by name
            // alone covers the rest.
            MethodInfo m = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Array.ConvertAll(args, a => a.GetType()), null)
                ?? target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            object result = m.Invoke(target, args);
            // One frame, so whatever the handler started runs before the test looks.
            StartScene.Frames(1);
            return result;
        }

        /// <summary>Back to the city screen, as the home button does, so that each test starts from there.</summary>
        public void BackToCity()
        {
            UISystem.Instance.mainUI.ButtonCityOnClick();
            Require(() => UISystem.CurrentPage == UISystem.Instance.cityUI, 10, "back to the city");
        }

        public string LogTail()
        {
            try
            {
                string log = File.ReadAllText(Path.Combine(Home, "player.log"));
                // Only the last 3000 characters, so a failure message stays readable.
                return log.Length > 3000 ? log.Substring(log.Length - 3000) : log;
            }
            catch (IOException)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// The server's production clock restarted before each test: the minutes that passed between tests produce nothing,
        /// and no minute falls due within a test's seconds (and lands on what it checks) unless the test moves the clock.
        /// </summary>
        public void RestartProductionClock()
        {
            // Written under the Players lock, as every write to the server's state in these tests
            // is.
            lock (Server.Players) ServerPlayer.Player["lastSync"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        public void MarkLog()
        {
            // A byte length, matching the byte offset CheckLog seeks to.
            logMark = new FileInfo(Path.Combine(Home, "player.log")).Length;
        }

        /// <summary>Fails the test whose steps wrote an exception, or asked for a text with no row, to the game's log.</summary>
        public void CheckLog()
        {
            string log;
            // FileShare.ReadWrite because the game's writer still holds the file open.
            using (FileStream f = new FileStream(Path.Combine(Home, "player.log"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                f.Seek(logMark, SeekOrigin.Begin);
                log = new StreamReader(f).ReadToEnd();
            }
            // Distinct, so an error repeated every frame is listed once.
            string[] found = log.Split('\n').Where(l => l.StartsWith("Exception") || l.Contains(LocalizationTool.MissingKeyWarning)).Distinct().ToArray();
            if (found.Length > 0) throw new Xunit.Sdk.XunitException("the game's log:\n" + string.Join("\n", found) + "\n--\n" + (log.Length > 3000 ? log.Substring(0, 3000) : log));
        }

        public void Dispose()
        {
            Server.Stop();
            NetworkManager.Instance.Close();
        }
    }

    /// <summary>The game's log checked around each test of a class that carries it.</summary>
    public class CleanLogAttribute : Xunit.Sdk.BeforeAfterTestAttribute
    {
        public override void Before(MethodInfo methodUnderTest)
        {
            // Tests outside the "Game" collection run with no fixture; nothing to check then.
            if (GameFixture.Current == null) return;
            GameFixture.Current.MarkLog();
            // The mark is taken before the clock moves, so anything the restart logs is checked
            // too.
            GameFixture.Current.RestartProductionClock();
        }

        public override void After(MethodInfo methodUnderTest)
        {
            if (GameFixture.Current != null) GameFixture.Current.CheckLog();
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
