// Stand-in for the Unity player: the start program. Builds the start scene, runs the frame loop (30 frames a second)
// and takes typed lines on standard input:
//   click <path>          the "OnClick" message to the object at the path (as printed by show), as a tap on it
//   send <path> <Method>  the handler a button wired in the scene calls, on the object at the path (a tap on that button)
//   type <path> <text>    the text into the UIInput at the path
//   wait <frames>         let frames pass;  sleep <seconds>  let seconds pass
//   show                  print the screen;  quit
// Usage: dotnet run --project stubs/UnityPlayer -- [--account-server host:port] [--data folder] [--home folder] [--verbose]
// (SLG_ACCOUNT_SERVER may give the account server too; default 127.0.0.1:4001.) The game's log goes to <home>/player.log.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using UnityEngine;

namespace UnityPlayer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string accountServer = Environment.GetEnvironmentVariable("SLG_ACCOUNT_SERVER") ?? "127.0.0.1:4001";
            string data = null, home = Path.Combine(Path.GetTempPath(), "SLGSanGuo-player");
            bool verbose = false;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--verbose") verbose = true;
                else if (i + 1 < args.Length && args[i] == "--account-server") accountServer = args[++i];
                else if (i + 1 < args.Length && args[i] == "--data") data = args[++i];
                else if (i + 1 < args.Length && args[i] == "--home") home = args[++i];
            }
            StartScene.Setup(Path.GetFullPath(data ?? StartScene.FindDataFolder()), home, accountServer);
            if (!verbose) Engine.LogWriter = new StreamWriter(Path.Combine(home, "player.log"), false) { AutoFlush = true };
            Console.WriteLine("SLG SanGuo: account server {0}, log {1}", accountServer, verbose ? "stderr" : Path.Combine(home, "player.log"));
            StartScene.Build();
            StartScene.Frames(1);

            BlockingCollection<string> lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) lines.Add(line);
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();

            int waitFrames = 0;
            while (!Engine.QuitRequested)
            {
                string line;
                if (waitFrames > 0)
                {
                    StartScene.Frames(1);
                    waitFrames--;
                }
                else if (lines.TryTake(out line))
                {
                    waitFrames = Execute(line.Trim());
                }
                else if (lines.IsCompleted)
                {
                    break;
                }
                else
                {
                    StartScene.Frames(1);
                }
            }
            return 0;
        }

        /// <summary>Runs one typed line; gives the frames to let pass before the next.</summary>
        static int Execute(string line)
        {
            if (line.Length == 0 || line.StartsWith("#")) return 0;
            string[] parts = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            try
            {
                switch (parts[0])
                {
                    case "click":
                        StartScene.Click(parts[1]);
                        return 1;
                    case "send":
                        StartScene.Send(parts[1], parts.Length > 2 ? parts[2].Trim() : string.Empty);
                        return 1;
                    case "type":
                        StartScene.TypeInto(parts[1], parts.Length > 2 ? parts[2] : string.Empty);
                        return 1;
                    case "wait":
                        return int.Parse(parts[1]);
                    case "sleep":
                        return Mathf.Max(1, Mathf.RoundToInt(float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture) / StartScene.FrameSeconds));
                    case "show":
                        Console.Write(StartScene.Screen());
                        Console.WriteLine("--");
                        return 0;
                    case "quit":
                        Engine.QuitRequested = true;
                        return 0;
                    default:
                        Console.WriteLine("? click <path> | send <path> <Method> | type <path> <text> | wait <frames> | sleep <seconds> | show | quit");
                        return 0;
                }
            }
            catch (Exception ex) when (ex is ArgumentException || ex is FormatException || ex is IndexOutOfRangeException)
            {
                Console.WriteLine("? " + ex.Message);
                return 0;
            }
        }
    }
}
