// Stand-in for the game's servers: starts the account server and the game server on loopback.
// Usage: dotnet run --project stubs/GameServer -- [--http-port 4001] [--game-port 3010] [--tutorial]; then console lines
// "advance <minutes>". --tutorial: new players start at the tutorial's first step (else with the tutorial done).
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int httpPort = 4001, gamePort = 3010;
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--http-port") httpPort = int.Parse(args[i + 1]);
                if (args[i] == "--game-port") gamePort = int.Parse(args[i + 1]);
            }
            bool tutorial = Array.IndexOf(args, "--tutorial") >= 0;
            var server = StandInServer.Start(httpPort, gamePort, tutorial);
            Console.WriteLine("account server on 127.0.0.1:{0} (https://account.example:4001/ through it as a proxy), game server on 127.0.0.1:{1}", server.HttpPort, server.GamePort);
            // the console: "advance <minutes>" moves the server's clocks on (siege, faction battle, family expeditions)
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                long minutes;
                if (words.Length == 2 && words[0] == "advance" && long.TryParse(words[1], out minutes))
                {
                    server.AdvanceClocks(minutes * 60000L);
                    Console.WriteLine("clocks moved on {0} minutes", minutes);
                }
                else if (words.Length > 0)
                {
                    Console.WriteLine("commands: advance <minutes>");
                }
            }
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
