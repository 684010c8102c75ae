// Stand-in for the game's account server: the HTTP commands of NetworkManager (slgRegister, slgLogin,
// slgServerList, slgGetuid, slgQueryServer, getDataVersion, slgPayStart, slgPayCancel, slgRechargeData).
// An HTTPS server reached as a proxy: the client's CONNECT (to the code's https://account.example:4001/) opens a
// tunnel, TLS runs in it with the stand-in's certificate (account.example.crt/.key), then one HTTP/1.1 request.
// A plain HTTP request gets 400, as a TLS-only server would refuse it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServer
{
    public class AccountService
    {
        public const int ServerId = 1;
        private readonly StandInServer server;

        public AccountService(StandInServer server)
        {
            this.server = server;
        }

        private static readonly X509Certificate2 Certificate = X509Certificate2.CreateFromPemFile(
            Path.Combine(AppContext.BaseDirectory, "account.example.crt"), Path.Combine(AppContext.BaseDirectory, "account.example.key"));

        public void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream tunnel = client.GetStream())
            using (SslStream stream = new SslStream(tunnel))
            {
                try
                {
                    string connectLine = ReadLine(tunnel);
                    if (connectLine == null) return;
                    while (!string.IsNullOrEmpty(ReadLine(tunnel))) { }
                    if (!connectLine.StartsWith("CONNECT ", StringComparison.Ordinal))
                    {
                        byte[] refusal = Encoding.ASCII.GetBytes("HTTP/1.1 400 Bad Request\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
                        tunnel.Write(refusal, 0, refusal.Length);
                        return;
                    }
                    byte[] established = Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection established\r\n\r\n");
                    tunnel.Write(established, 0, established.Length);
                    stream.AuthenticateAsServer(Certificate);
                    string requestLine = ReadLine(stream);
                    if (string.IsNullOrEmpty(requestLine)) return;
                    int length = 0;
                    string line;
                    while (!string.IsNullOrEmpty(line = ReadLine(stream)))
                    {
                        if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                            length = int.Parse(line.Substring(15).Trim());
                    }
                    byte[] body = new byte[length];
                    for (int read = 0; read < length;)
                    {
                        int n = stream.Read(body, read, length - read);
                        if (n <= 0) break;
                        read += n;
                    }
                    string command = requestLine.Split(' ')[1].TrimStart('/');
                    string query = string.Empty;
                    int q = command.IndexOf('?');
                    if (q >= 0) { query = command.Substring(q + 1); command = command.Substring(0, q); }
                    var form = ParseForm(query);
                    foreach (var kv in ParseForm(Encoding.UTF8.GetString(body))) form[kv.Key] = kv.Value;
                    byte[] reply = Encoding.UTF8.GetBytes(Handle(command, form).ToJsonString());
                    byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: application/json; charset=utf-8\r\nContent-Length: " + reply.Length + "\r\nConnection: close\r\n\r\n");
                    stream.Write(head, 0, head.Length);
                    stream.Write(reply, 0, reply.Length);
                }
                catch (IOException) { }
                catch (AuthenticationException) { }
            }
        }

        public JsonObject Handle(string command, Dictionary<string, string> form)
        {
            string sdkuid = Get(form, "sdkuid"), passwd = Get(form, "passwd");
            switch (command)
            {
                case "slgRegister":
                    if (sdkuid.Length == 0) return Fail(2002, "invalid account name");
                    if (server.Players.FindAccount(sdkuid) != null) return Fail(2004, "account already exists");
                    server.Players.Register(sdkuid, passwd);
                    return Ok();
                case "slgLogin":
                {
                    Account account = server.Players.FindAccount(sdkuid);
                    if (account == null) return Fail(2005, "account not registered");
                    if (account.Password != passwd) return Fail(2003, "wrong password");
                    return Ok();
                }
                case "slgServerList":
                {
                    var reply = Ok();
                    reply["areas"] = new JsonArray(new JsonObject { ["areaId"] = 1, ["areaName"] = "1-10" });
                    reply["servers"] = new JsonArray(new JsonObject
                    {
                        ["areaId"] = 1, ["serverId"] = ServerId, ["serverName"] = "S1",
                        ["host"] = "127.0.0.1", ["port"] = server.GamePort, ["status"] = 1,
                    });
                    Account account = server.Players.FindAccount(sdkuid);
                    reply["lastServerId"] = account != null && account.Uid != 0 ? ServerId : 0;
                    return reply;
                }
                case "slgGetuid":
                {
                    Account account = server.Players.FindAccount(sdkuid);
                    if (account == null) return Fail(2005, "account not registered");
                    if (account.Password != passwd) return Fail(2003, "wrong password");
                    if (Get(form, "serverid") != ServerId.ToString()) return Fail(2001, "no such server");
                    PlayerState player = server.Players.EnsurePlayer(account);
                    account.Token = Guid.NewGuid().ToString("N");
                    var reply = Ok();
                    reply["uid"] = player.Uid;
                    reply["token"] = account.Token;
                    return reply;
                }
                case "slgQueryServer":
                    return Ok();
                case "getDataVersion":
                {
                    var reply = Ok();
                    reply["version"] = Get(form, "version");
                    return reply;
                }
                case "slgPayStart":
                {
                    var order = new PayOrder
                    {
                        OrderGo = Guid.NewGuid().ToString("N"), Uid = ToInt(Get(form, "uid")), ServerId = ToInt(Get(form, "serverid")),
                        PayId = ToInt(Get(form, "payid")),
                    };
                    if (server.Players.FindPlayer(order.Uid) == null) return Fail(4001, "no such player");
                    server.Orders[order.OrderGo] = order;
                    var reply = Ok();
                    reply["orderGo"] = order.OrderGo;
                    reply["agame_pay_notify"] = "http://127.0.0.1:" + server.HttpPort + "/payNotify";
                    return reply;
                }
                case "slgPayCancel":
                {
                    PayOrder order;
                    if (!server.Orders.TryGetValue(Get(form, "orderGo"), out order) || order.Paid) return Fail(500, "no such order");
                    order.Cancelled = true;
                    return Ok();
                }
                case "slgRechargeData":
                {
                    // the recharge table the shop shows (DataManager.RequestNewRechargeDatas): the shipped RechargeDatas rows
                    var reply = Ok();
                    reply["RechargeData"] = ServerTables.Rows("RechargeDatas.unity3d", "RechargeDatas").DeepClone();
                    return reply;
                }
                default:
                    return Fail(500, "unknown command " + command);
            }
        }

        private static JsonObject Ok()
        {
            return new JsonObject { ["code"] = 200 };
        }

        private static JsonObject Fail(int code, string msg)
        {
            return new JsonObject { ["code"] = code, ["msg"] = msg };
        }

        private static string Get(Dictionary<string, string> form, string key)
        {
            string value;
            return form.TryGetValue(key, out value) ? value : string.Empty;
        }

        private static int ToInt(string s)
        {
            int n;
            return int.TryParse(s, out n) ? n : 0;
        }

        private static Dictionary<string, string> ParseForm(string text)
        {
            var form = new Dictionary<string, string>();
            foreach (string pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string key = eq < 0 ? pair : pair.Substring(0, eq);
                form[WebUtility.UrlDecode(key)] = eq < 0 ? string.Empty : WebUtility.UrlDecode(pair.Substring(eq + 1));
            }
            return form;
        }

        private static string ReadLine(Stream stream)
        {
            var sb = new StringBuilder();
            int b;
            while ((b = stream.ReadByte()) >= 0 && b != '\n')
            {
                if (b != '\r') sb.Append((char)b);
            }
            return b < 0 && sb.Length == 0 ? null : sb.ToString();
        }
    }
}
