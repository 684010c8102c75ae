// Stand-in for the game's Pomelo game server. Wire format (the same as stubs/Pomelo's client):
// one JSON object a line; request {"id":n,"route":"...","body":{...}}, reply {"id":n,"body":{...}},
// push {"route":"server.push.msg","body":{"event":...}}. Every reply has "code" and echoes the request's "msgID".
// Route handlers are the methods marked [Route] in the partial class GameRoutes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServer
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class RouteAttribute : Attribute
    {
        public readonly string Route;

        public RouteAttribute(string route)
        {
            Route = route;
        }
    }

    public class GameSession
    {
        public PlayerState Player;
        internal StreamWriter Writer;

        public void Push(JsonObject body)
        {
            Send(new JsonObject { ["route"] = "server.push.msg", ["body"] = body });
        }

        internal void Send(JsonObject message)
        {
            lock (this)
            {
                try
                {
                    Writer.Write(message.ToJsonString() + "\n");
                    Writer.Flush();
                }
                catch (IOException) { }
                catch (ObjectDisposedException) { }
            }
        }
    }

    public class GameService
    {
        private readonly StandInServer server;
        private readonly GameRoutes routes;
        private readonly Dictionary<string, MethodInfo> handlers = new Dictionary<string, MethodInfo>();
        private readonly List<TcpClient> clients = new List<TcpClient>();

        public GameService(StandInServer server)
        {
            this.server = server;
            routes = new GameRoutes(server);
            foreach (MethodInfo m in typeof(GameRoutes).GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                foreach (RouteAttribute r in m.GetCustomAttributes<RouteAttribute>())
                {
                    handlers[r.Route] = m;
                }
            }
        }

        /// <summary>
        /// Each newline-ended JSON line is one whole request here, and the session starts without a
        /// handshake or heartbeat; Pomelo itself frames every message as a binary package with a
        /// one-byte type and a three-byte length header, and opens with a handshake and
        /// acknowledgement before any data flows.
        /// </summary>
        public void Serve(TcpClient client)
        {
            lock (clients) clients.Add(client);
            var session = new GameSession();
            using (client)
            using (var reader = new StreamReader(client.GetStream(), new UTF8Encoding(false)))
            using (session.Writer = new StreamWriter(client.GetStream(), new UTF8Encoding(false)))
            {
                try
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        if (line.Trim().Length == 0) continue;
                        JsonObject message = (JsonObject)JsonNode.Parse(line);
                        JsonObject body = message["body"] as JsonObject ?? new JsonObject();
                        JsonObject reply = Dispatch(session, (string)message["route"], body);
                        if (body.ContainsKey("msgID")) reply["msgID"] = body["msgID"].DeepClone();
                        session.Send(new JsonObject { ["id"] = message["id"].DeepClone(), ["body"] = reply });
                    }
                }
                catch (IOException) { }
                catch (ObjectDisposedException) { }
            }
            if (session.Player != null && session.Player.Session == session) session.Player.Session = null;
            lock (clients) clients.Remove(client);
        }

        private JsonObject Dispatch(GameSession session, string route, JsonObject body)
        {
            MethodInfo handler;
            if (route == null || !handlers.TryGetValue(route, out handler))
                return new JsonObject { ["code"] = 500, ["msg"] = "unknown route " + route };
            if (session.Player == null && !route.StartsWith("connector.", StringComparison.Ordinal))
                return new JsonObject { ["code"] = 1002, ["msg"] = "not in game" };
            lock (server.Players)
            {
                try
                {
                    JsonObject reply = (JsonObject)handler.Invoke(routes, new object[] { session, body });
                    if (session.Player != null && reply["code"]?.ToJsonString() == "200") GameRoutes.ActivityAct(session, route);
                    return reply;
                }
                catch (TargetInvocationException e)
                {
                    Console.Error.WriteLine("route " + route + ": " + e.InnerException);
                    return new JsonObject { ["code"] = 500, ["msg"] = "server error in " + route };
                }
            }
        }

        public GameRoutes Routes
        {
            get { return routes; }
        }

        public void PayDone(PayOrder order)
        {
            routes.PayDone(order);
        }

        public void CloseAll()
        {
            lock (clients)
            {
                foreach (TcpClient c in clients) c.Close();
            }
        }
    }
}
