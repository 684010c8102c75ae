// Stand-in for the game's servers: the account server (HTTPS) and the game server (JSON lines over TCP),
// sharing the players kept in memory. Not the real server: each reply is computed from the request and that state.
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace GameServer
{
    public class StandInServer
    {
        public int HttpPort { get; private set; }
        public int GamePort { get; private set; }
        public readonly PlayerStore Players = new PlayerStore();
        public readonly ConcurrentDictionary<string, PayOrder> Orders = new ConcurrentDictionary<string, PayOrder>();
        private TcpListener httpListener, gameListener;
        private AccountService account;
        private GameService game;

        /// <summary>Starts both servers on loopback; port 0 picks a free port; tutorial: new players start at the tutorial's first step.</summary>
        public static StandInServer Start(int httpPort = 0, int gamePort = 0, bool tutorial = false)
        {
            var s = new StandInServer();
            s.Players.NewPlayersInTutorial = tutorial;
            s.gameListener = new TcpListener(IPAddress.Loopback, gamePort);
            s.gameListener.Start();
            s.GamePort = ((IPEndPoint)s.gameListener.LocalEndpoint).Port;
            s.httpListener = new TcpListener(IPAddress.Loopback, httpPort);
            s.httpListener.Start();
            s.HttpPort = ((IPEndPoint)s.httpListener.LocalEndpoint).Port;
            s.account = new AccountService(s);
            s.game = new GameService(s);
            s.game.Routes.SeedIdleFamilies();
            new Thread(() => s.AcceptLoop(s.httpListener, s.account.Serve)) { IsBackground = true }.Start();
            new Thread(() => s.AcceptLoop(s.gameListener, s.game.Serve)) { IsBackground = true }.Start();
            return s;
        }

        /// <summary>A test's own call: the order is paid, and the player is told with the payDone push.</summary>
        public bool MarkOrderPaid(string orderGo)
        {
            PayOrder order;
            if (!Orders.TryGetValue(orderGo, out order) || order.Paid || order.Cancelled) return false;
            order.Paid = true;
            game.PayDone(order);
            return true;
        }

        /// <summary>A test's own call: moves the siege clock on (ms); a phase change is pushed (siegePhaseChanged).</summary>
        public void AdvanceSiegeClock(long ms)
        {
            game.Routes.AdvanceSiegeClock(ms);
        }

        /// <summary>A test's own call: moves the faction battle's clock on (ms); a phase change is pushed (factionPhaseChange).</summary>
        public void AdvanceFactionClock(long ms)
        {
            game.Routes.AdvanceFactionClock(ms);
        }

        /// <summary>A test's own call: moves the family expeditions' clock on (ms); a team's state change is pushed (teamGroup).</summary>
        public void AdvanceExpeditionClock(long ms)
        {
            game.Routes.AdvanceExpeditionClock(ms);
        }

        /// <summary>The console's "advance &lt;minutes&gt;": the siege, faction battle and expedition clocks moved on together.</summary>
        public void AdvanceClocks(long ms)
        {
            AdvanceSiegeClock(ms);
            AdvanceFactionClock(ms);
            AdvanceExpeditionClock(ms);
        }

        public void Stop()
        {
            httpListener.Stop();
            gameListener.Stop();
            game.CloseAll();
        }

        private void AcceptLoop(TcpListener listener, System.Action<TcpClient> serve)
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException) { }
            catch (System.ObjectDisposedException) { }
        }
    }

    public class PayOrder
    {
        public string OrderGo;
        public int Uid, ServerId, PayId;
        public bool Paid, Cancelled;
    }
}
