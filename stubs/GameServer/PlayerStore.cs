// Stand-in for the game's servers: the accounts and players, kept in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;

namespace GameServer
{
    public class Account
    {
        public string Name, Password, Token;
        public int Uid;
    }

    /// <summary>A player's state, in the JSON shapes that enterGame hands the client.</summary>
    public class PlayerState
    {
        public int Uid;
        public JsonObject Data;
        public GameSession Session;

        public JsonObject Player { get { return (JsonObject)Data["player"]; } }
        public JsonObject Daily { get { return (JsonObject)Data["daily"]; } }

        /// <summary>The row of a list (building[], resource[] …) whose key field has this id, made if missing.</summary>
        public JsonObject Row(string list, string key, int id)
        {
            JsonArray rows = (JsonArray)Data[list];
            foreach (JsonNode row in rows)
            {
                if ((int)row[key] == id) return (JsonObject)row;
            }
            var added = new JsonObject { [key] = id };
            rows.Add(added);
            return added;
        }

        /// <summary>The resource's count; reading makes no row (a row the client syncs always has its num).</summary>
        public int Resource(int rid)
        {
            foreach (JsonNode row in (JsonArray)Data["resource"])
            {
                if ((int)row["rid"] == rid) return row["num"] == null ? 0 : (int)row["num"];
            }
            return 0;
        }

        /// <summary>Adds delta to a resource; false (nothing changed) when that would go below zero.</summary>
        public bool ChangeResource(int rid, int delta)
        {
            int now = Resource(rid);
            if (now + delta < 0) return false;
            Row("resource", "rid", rid)["num"] = now + delta;
            return true;
        }
    }

    public class PlayerStore
    {
        private readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>();
        private readonly Dictionary<int, PlayerState> players = new Dictionary<int, PlayerState>();
        private int nextUid = 10001;

        public static string TemplatePath = Path.Combine(AppContext.BaseDirectory, "newplayer.json");

        /// <summary>New players start at the tutorial's first step (no progress: "tutorial" empty), not with it done.</summary>
        public bool NewPlayersInTutorial;

        public Account FindAccount(string name)
        {
            lock (this)
            {
                Account account;
                return accounts.TryGetValue(name, out account) ? account : null;
            }
        }

        public Account Register(string name, string password)
        {
            lock (this)
            {
                var account = new Account { Name = name, Password = password };
                accounts[name] = account;
                return account;
            }
        }

        /// <summary>The account's player on this server, created from the new-player template on first use.</summary>
        public PlayerState EnsurePlayer(Account account)
        {
            lock (this)
            {
                if (account.Uid == 0)
                {
                    PlayerState player = NewPlayer(account.Name);
                    if (NewPlayersInTutorial) BeforeTutorial(player);
                    account.Uid = player.Uid;
                }
                return players[account.Uid];
            }
        }

        /// <summary>A player of this server with no account: one of the stand-in world's idle players, who never log in.</summary>
        public PlayerState AddIdlePlayer(string nick)
        {
            lock (this)
            {
                return NewPlayer(nick);
            }
        }

        private PlayerState NewPlayer(string nick)
        {
            var player = new PlayerState { Uid = nextUid++, Data = (JsonObject)JsonNode.Parse(File.ReadAllText(TemplatePath)) };
            long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            player.Player["nick"] = nick;
            player.Player["regTime"] = now;
            player.Player["lastSync"] = now;
            players[player.Uid] = player;
            return player;
        }

        /// <summary>
        /// A new player before the tutorial: no progress ("tutorial" empty: its first step), a camp (city level 0) whose house
        /// lets the city rise twice, no militia yet (the tutorial's battle ends with none), and the idle people, gold and GouYu
        /// that the tutorial's steps spend (72 workers and 5 shield bearers; Guan Yu's training to level 10).
        /// </summary>
        private static void BeforeTutorial(PlayerState player)
        {
            player.Player["tutorial"] = "";
            player.Player["cityLevel"] = 0;
            player.Row("building", "bid", 1001)["Level"] = 2;
            player.Row("army", "sid", 1001)["num"] = 0;
            player.Row("resource", "rid", 1001)["num"] = 77;
            player.Row("resource", "rid", 1000)["num"] = 500;
            player.Row("resource", "rid", 4002)["num"] = 180;
        }

        public PlayerState FindPlayer(int uid)
        {
            lock (this)
            {
                PlayerState player;
                return players.TryGetValue(uid, out player) ? player : null;
            }
        }

        /// <summary>Every player of this server (rankings, world chat pushes).</summary>
        public List<PlayerState> AllPlayers()
        {
            lock (this)
            {
                return new List<PlayerState>(players.Values);
            }
        }

        public Account FindAccountByUid(int uid)
        {
            lock (this)
            {
                foreach (Account account in accounts.Values)
                {
                    if (account.Uid == uid) return account;
                }
                return null;
            }
        }
    }
}
