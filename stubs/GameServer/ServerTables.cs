// Stand-in for the game's servers: the game's data tables, read from the same Data folder the client ships
// (bundle files "X.unity3d" holding {"AssetName": {"list": [...]}}), so that costs, limits and rewards match.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;

namespace GameServer
{
    public static class ServerTables
    {
        /// <summary>The Data folder: SLG_DATA if set, else the nearest "Data" above the working folder or the program.</summary>
        public static string DataFolder = Environment.GetEnvironmentVariable("SLG_DATA") ?? Find();
        private static readonly Dictionary<string, JsonArray> cache = new Dictionary<string, JsonArray>();

        private static string Find()
        {
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            {
                for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                {
                    string data = Path.Combine(d.FullName, "Data");
                    if (File.Exists(Path.Combine(data, "TextDatas.unity3d"))) return data;
                }
            }
            return "Data";
        }

        /// <summary>The rows of a table, e.g. Rows("BuildingLevelData/BuildingLevelDatas_1001.unity3d", "BuildingLevelDatas_1001"); empty when missing.</summary>
        public static JsonArray Rows(string bundle, string asset)
        {
            lock (cache)
            {
                string key = bundle + "|" + asset;
                JsonArray rows;
                if (cache.TryGetValue(key, out rows)) return rows;
                rows = new JsonArray();
                string file = Path.Combine(DataFolder, bundle);
                if (Directory.Exists(file)) file = Path.Combine(file, asset + ".json");
                if (File.Exists(file))
                {
                    JsonNode root = JsonNode.Parse(File.ReadAllText(file));
                    JsonNode table = root[asset] ?? root;
                    rows = (table["list"] as JsonArray) ?? rows;
                }
                cache[key] = rows;
                return rows;
            }
        }

        /// <summary>The row whose field equals id, or null.</summary>
        public static JsonObject Row(string bundle, string asset, string field, int id)
        {
            foreach (JsonNode row in Rows(bundle, asset))
            {
                JsonNode v = row[field];
                if (v != null && (int)(double)v == id) return (JsonObject)row;
            }
            return null;
        }
    }
}
