// Stand-in for the Pomelo .NET client (pomelo-unityclient's AdvancedPomeloClient): JSON messages over TCP to the
// stand-in game server (stubs/GameServer). The wire format, one UTF-8 JSON object a line ('\n' ends each message):
//   client → server  request : {"id":n,"route":"game.playerHandler.enterGame","body":{...}}   (n = 1, 2, 3 … per connection)
//   server → client  reply   : {"id":n,"body":{...}}                                          (matched by id to the request's callback)
//   server → client  push    : {"route":"server.push.msg","body":{...}}                      (no id: handed to the on(route) handlers)
// No handshake: connect()'s callback gets {"code":200} once the TCP link is up. A failed connect calls onUnableConnect;
// a link that drops without disconnect() calls onLoseConnect and the "disconnect" handlers with {"innerDisconnect":true}.
// Callbacks come on the socket thread (NetworkManager queues them for the main thread).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using SimpleJson;

public class AdvancedPomeloClient
{
    public const int CODE_OK = 200;

    private readonly string host;
    private readonly int port;
    private readonly Action<string> onUnableConnect;
    private readonly Action<string> onLoseConnect;
    private readonly Dictionary<string, List<Action<JsonObject>>> eventHandlers = new Dictionary<string, List<Action<JsonObject>>>();
    private readonly Dictionary<int, Action<JsonObject>> requestCallbacks = new Dictionary<int, Action<JsonObject>>();
    private readonly object sync = new object();
    private TcpClient tcp;
    private Stream stream;
    private Action<JsonObject> connectCallback;
    private bool connected;
    private bool closed;
    private int lastId;

    public AdvancedPomeloClient(string host, int port, Action<string> onUnableConnect, Action<string> onLoseConnect)
    {
        this.host = host;
        this.port = port;
        this.onUnableConnect = onUnableConnect;
        this.onLoseConnect = onLoseConnect;
        Thread thread = new Thread(Run) { IsBackground = true, Name = "AdvancedPomeloClient" };
        thread.Start();
    }

    /// <summary>cb gets {"code":200} once connected (at once if the link is already up). user is not sent.</summary>
    public void connect(JsonObject user, Action<JsonObject> cb)
    {
        bool now;
        lock (sync)
        {
            connectCallback = cb;
            now = connected;
        }
        if (now)
        {
            FireConnected();
        }
    }

    public void request(string route, JsonObject msg, Action<JsonObject> cb)
    {
        JsonObject line = new JsonObject();
        lock (sync)
        {
            line["id"] = ++lastId;
            requestCallbacks[lastId] = cb;
        }
        line["route"] = route;
        line["body"] = msg ?? new JsonObject();
        Send(line);
    }

    public void on(string eventName, Action<JsonObject> cb)
    {
        lock (sync)
        {
            List<Action<JsonObject>> list;
            if (!eventHandlers.TryGetValue(eventName, out list))
            {
                eventHandlers[eventName] = list = new List<Action<JsonObject>>();
            }
            list.Add(cb);
        }
    }

    /// <summary>Closes the link; when notify, the "disconnect" handlers get {"innerDisconnect":innerDisconnect}.</summary>
    public void disconnect(bool innerDisconnect, bool notify)
    {
        TcpClient old;
        lock (sync)
        {
            if (closed)
            {
                return;
            }
            closed = true;
            connected = false;
            old = tcp;
        }
        if (old != null)
        {
            old.Close();
        }
        if (notify)
        {
            FireDisconnect(innerDisconnect);
        }
    }

    private void Run()
    {
        TcpClient client = new TcpClient();
        try
        {
            client.Connect(host, port);
        }
        catch (Exception e)
        {
            client.Close();
            if (!closed)
            {
                closed = true;
                Invoke(onUnableConnect, e.Message);
            }
            return;
        }
        lock (sync)
        {
            if (closed)
            {
                client.Close();
                return;
            }
            tcp = client;
            stream = client.GetStream();
            connected = true;
        }
        FireConnected();
        string error = "connection closed by server";
        try
        {
            StreamReader reader = new StreamReader(stream, new UTF8Encoding(false));
            string text;
            // No heartbeat is sent or timed on this link, unlike Pomelo's protocol, so a server
            // that stays silent never drops it; only a closed stream or a read error ends the
            // loop.
            while ((text = reader.ReadLine()) != null)
            {
                if (text.Trim().Length > 0)
                {
                    Dispatch(text);
                }
            }
        }
        catch (Exception e)
        {
            error = e.Message;
        }
        LoseConnect(error);
    }

    private void Dispatch(string text)
    {
        JsonObject line = SimpleJson.SimpleJson.DeserializeObject(text) as JsonObject;
        if (line == null)
        {
            return;
        }
        object value;
        JsonObject body = line.TryGetValue("body", out value) && value is JsonObject ? (JsonObject)value : new JsonObject();
        if (line.TryGetValue("id", out value) && value != null)
        {
            int id = Convert.ToInt32(value);
            Action<JsonObject> cb;
            lock (sync)
            {
                if (requestCallbacks.TryGetValue(id, out cb))
                {
                    requestCallbacks.Remove(id);
                }
            }
            Invoke(cb, body);
        }
        else if (line.TryGetValue("route", out value) && value != null)
        {
            foreach (Action<JsonObject> handler in Handlers(Convert.ToString(value)))
            {
                Invoke(handler, body);
            }
        }
    }

    private void Send(JsonObject line)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(line.ToString() + "\n");
        try
        {
            lock (sync)
            {
                if (!connected)
                {
                    throw new IOException("not connected");
                }
                stream.Write(bytes, 0, bytes.Length);
                stream.Flush();
            }
        }
        catch (Exception e)
        {
            Console.Error.WriteLine("AdvancedPomeloClient: send " + line["route"] + " failed: " + e.Message);
            if (tcp != null)
            {
                LoseConnect(e.Message);
            }
        }
    }

    private void LoseConnect(string error)
    {
        lock (sync)
        {
            if (closed)
            {
                return;
            }
            closed = true;
            connected = false;
        }
        tcp.Close();
        Invoke(onLoseConnect, error);
        FireDisconnect(true);
    }

    private void FireConnected()
    {
        Action<JsonObject> cb;
        lock (sync)
        {
            cb = connectCallback;
            connectCallback = null;
        }
        JsonObject result = new JsonObject();
        result["code"] = CODE_OK;
        Invoke(cb, result);
    }

    private void FireDisconnect(bool innerDisconnect)
    {
        JsonObject data = new JsonObject();
        data["innerDisconnect"] = innerDisconnect;
        foreach (Action<JsonObject> handler in Handlers("disconnect"))
        {
            Invoke(handler, data);
        }
    }

    private List<Action<JsonObject>> Handlers(string route)
    {
        lock (sync)
        {
            List<Action<JsonObject>> list;
            return eventHandlers.TryGetValue(route, out list) ? new List<Action<JsonObject>>(list) : new List<Action<JsonObject>>();
        }
    }

    private static void Invoke<T>(Action<T> cb, T arg)
    {
        if (cb == null)
        {
            return;
        }
        try
        {
            cb(arg);
        }
        catch (Exception e)
        {
            Console.Error.WriteLine("AdvancedPomeloClient: callback failed: " + e);
        }
    }
}
