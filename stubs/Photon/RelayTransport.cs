// Part of the Photon PUN classic stand-in, not PUN API: the connection to the relay server that stands in for
// Photon's cloud (stubs/PhotonServer), at GAME_PHOTON_HOST (default 127.0.0.1) and GAME_PHOTON_PORT (default 5055).
// Reading and writing run on background threads; what arrives reaches PhotonNetwork on the main thread, in the
// order it came, when the frame loop calls Service: what a player sent in one frame arrives in one frame, and what it
// sent some time after its previous message arrives about that much later in this game's time, as over a real network
// (each game's clock runs only while it is driven, so many frames' messages may wait at once). Messages are JSON
// objects, each after its length (4 bytes, big endian); RPC arguments and properties carry their type, so floats and
// enums arrive as what was sent.
using System;
using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using UnityEngine;

/// <summary>
/// Turns each PUN call into a JSON message on a queue that a writer thread sends, while a reader
/// thread queues what arrives and ends it with a null. Service, called once per frame, takes
/// messages off that queue, and Dispatch turns each into a PhotonNetwork callback; an exception is
/// logged so that one bad message does not stop the rest. Messages without a frame, such as the
/// server's answers, pass at once. A message with a frame waits if this frame already took one from
/// another sender or frame. As the first taken in a frame, it also waits if it comes from the last
/// sender and would arrive sooner after that sender's previous message than it was sent. For
/// example, if the previous message was sent at 10.0 and taken at 50.0, one sent at 10.5 waits
/// until this game's time reaches 50.5 minus half a frame. Close completes the outgoing queue,
/// which ends the writer's loop, and closes the socket; _closed then keeps Service from taking
/// anything more.
/// </summary>
internal sealed class RelayTransport : IPunTransport
{
    // What arrived; null: the connection could not be made, or it was lost.
    private readonly ConcurrentQueue<JsonObject> _incoming = new ConcurrentQueue<JsonObject>();
    private readonly BlockingCollection<JsonObject> _outgoing = new BlockingCollection<JsonObject>();
    private readonly TcpClient _client = new TcpClient();
    private readonly int _connectFrame;
    private readonly string _host = Setting("GAME_PHOTON_HOST", "127.0.0.1");
    private readonly int _port = int.Parse(Setting("GAME_PHOTON_PORT", "5055"));
    private bool _connected;
    private bool _closed;
    // Who sent what was last taken, the sender's time of sending it and this game's time of taking it.
    private int _lastSender;
    private float _lastSentTime;
    private float _lastTakenTime;

    // Starts connecting; the outcome reaches PhotonNetwork (ServerConnected or ServerUnreachable) in a later frame.
    public RelayTransport(string gameVersion)
    {
        _connectFrame = Time.frameCount;
        Send(new JsonObject { ["op"] = "connect", ["version"] = gameVersion });
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            _incoming.Enqueue(null);
            return;
        }
        new Thread(Run) { IsBackground = true, Name = "Photon relay" }.Start();
    }

    public bool IsConnected => _connected;

    public void JoinRandomRoom(PhotonPlayer player)
    {
        Send(WithPlayer(new JsonObject { ["op"] = "joinRandom" }, player));
    }

    public void CreateRoom(string roomName, byte maxPlayers, PhotonPlayer player)
    {
        Send(WithPlayer(new JsonObject { ["op"] = "create", ["room"] = roomName, ["maxPlayers"] = (int)maxPlayers }, player));
    }

    public void LeaveRoom()
    {
        Send(new JsonObject { ["op"] = "leave" });
    }

    public void SendInstantiate(string prefabName, Vector3 position, Quaternion rotation, int[] viewIds)
    {
        Send(new JsonObject
        {
            ["op"] = "instantiate",
            ["frame"] = Time.frameCount,
            ["time"] = Time.realtimeSinceStartup,
            ["prefab"] = prefabName,
            ["position"] = new JsonArray(position.x, position.y, position.z),
            ["rotation"] = new JsonArray(rotation.x, rotation.y, rotation.z, rotation.w),
            ["views"] = new JsonArray(viewIds.Select(id => (JsonNode)id).ToArray())
        });
    }

    public void SendOwnership(int viewId, int ownerId)
    {
        Send(new JsonObject { ["op"] = "ownership", ["frame"] = Time.frameCount, ["time"] = Time.realtimeSinceStartup, ["view"] = viewId, ["owner"] = ownerId });
    }

    public void SendRpc(int viewId, string methodName, object[] parameters)
    {
        Send(new JsonObject
        {
            ["op"] = "rpc",
            ["frame"] = Time.frameCount,
            ["time"] = Time.realtimeSinceStartup,
            ["view"] = viewId,
            ["method"] = methodName,
            ["args"] = new JsonArray(parameters.Select(Encode).ToArray())
        });
    }

    public void Service()
    {
        // Answers reach the game in a later frame than the call that connected.
        if (Time.frameCount == _connectFrame)
        {
            return;
        }
        // The sender and frame of what the other players sent that is taken in this frame.
        (int, int)? sentIn = null;
        while (!_closed && _incoming.TryPeek(out var message))
        {
            if (message != null && message["frame"] != null)
            {
                var sent = ((int)message["sender"], (int)message["frame"]);
                var time = (float)message["time"];
                if (sentIn != null && sentIn != sent
                    || sentIn == null && sent.Item1 == _lastSender && Time.realtimeSinceStartup - _lastTakenTime + Time.unscaledDeltaTime / 2 < time - _lastSentTime)
                {
                    return;
                }
                sentIn = sent;
                (_lastSender, _lastSentTime, _lastTakenTime) = (sent.Item1, time, Time.realtimeSinceStartup);
            }
            _incoming.TryDequeue(out _);
            if (message == null)
            {
                var wasConnected = _connected;
                Close();
                if (wasConnected)
                {
                    PhotonNetwork.ServerLost();
                }
                else
                {
                    PhotonNetwork.ServerUnreachable();
                }
                return;
            }
            try
            {
                Dispatch(message);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    public void Close()
    {
        _closed = true;
        _connected = false;
        _outgoing.CompleteAdding();
        _client.Close();
    }

    private void Dispatch(JsonObject message)
    {
        switch ((string)message["op"])
        {
            case "connected":
                _connected = true;
                PhotonNetwork.ServerConnected();
                return;
            case "joinRandomFailed":
                PhotonNetwork.JoinFailed(true);
                return;
            case "createFailed":
                PhotonNetwork.JoinFailed(false);
                return;
            case "joined":
                _lastSender = 0;
                var others = message["players"].AsArray().Select(ToPlayer).ToArray();
                PhotonNetwork.JoinedRoom((int)message["actor"], (int)message["master"], others);
                return;
            case "playerJoined":
                PhotonNetwork.PlayerJoined(ToPlayer(message["player"]));
                return;
            case "playerLeft":
                PhotonNetwork.PlayerLeft((int)message["actor"], (int)message["master"]);
                return;
            case "instantiate":
                var p = message["position"].AsArray();
                var r = message["rotation"].AsArray();
                PhotonNetwork.RemoteInstantiate((int)message["sender"], (string)message["prefab"],
                    new Vector3((float)p[0], (float)p[1], (float)p[2]), new Quaternion((float)r[0], (float)r[1], (float)r[2], (float)r[3]),
                    message["views"].AsArray().Select(id => (int)id).ToArray());
                return;
            case "ownership":
                PhotonNetwork.RemoteOwnership((int)message["view"], (int)message["owner"]);
                return;
            case "rpc":
                PhotonNetwork.RemoteRpc((int)message["view"], (string)message["method"], message["args"].AsArray().Select(Decode).ToArray());
                return;
        }
    }

    private void Send(JsonObject message)
    {
        if (!_outgoing.IsAddingCompleted)
        {
            _outgoing.Add(message);
        }
    }

    private static JsonObject WithPlayer(JsonObject message, PhotonPlayer player)
    {
        message["name"] = player.NickName;
        message["properties"] = new JsonArray(player.CustomProperties.Select(pair => (JsonNode)new JsonArray(Encode(pair.Key), Encode(pair.Value))).ToArray());
        return message;
    }

    private static PhotonPlayer ToPlayer(JsonNode node)
    {
        var player = new PhotonPlayer((int)node["id"], (string)node["name"]);
        foreach (var pair in node["properties"].AsArray())
        {
            player.CustomProperties[Decode(pair[0])] = Decode(pair[1]);
        }
        return player;
    }

    // The types that travel, as PUN's serializer knows them; any other type cannot be sent.
    private static JsonNode Encode(object value)
    {
        switch (value)
        {
            case null:
                return null;
            case int i:
                return new JsonObject { ["t"] = "int", ["v"] = i };
            case float f:
                return new JsonObject { ["t"] = "float", ["v"] = f };
            case bool b:
                return new JsonObject { ["t"] = "bool", ["v"] = b };
            case string s:
                return new JsonObject { ["t"] = "string", ["v"] = s };
            case Vector2 v:
                return new JsonObject { ["t"] = "Vector2", ["v"] = new JsonArray(v.x, v.y) };
            case Enum e:
                var type = e.GetType();
                return new JsonObject { ["t"] = "enum", ["type"] = type.FullName + ", " + type.Assembly.GetName().Name, ["v"] = Convert.ToInt64(e) };
            // PUN's own serializer also sends other types, such as byte, double, Vector3,
            // Quaternion, arrays and Hashtable. Here any type not listed above throws, and because
            // SendRpc encodes its arguments at once, an RPC with such an argument fails in the
            // call that sends it.
            default:
                throw new ArgumentException("cannot serialize(): " + value.GetType());
        }
    }

    private static object Decode(JsonNode node)
    {
        if (node == null)
        {
            return null;
        }
        var value = node["v"];
        switch ((string)node["t"])
        {
            case "int":
                return (int)value;
            case "float":
                return (float)value;
            case "bool":
                return (bool)value;
            case "string":
                return (string)value;
            case "Vector2":
                return new Vector2((float)value[0], (float)value[1]);
            case "enum":
                return Enum.ToObject(Type.GetType((string)node["type"], true), (long)value);
            default:
                throw new ArgumentException("cannot deserialize(): " + node["t"]);
        }
    }

    private void Run()
    {
        try
        {
            _client.NoDelay = true;
            _client.Connect(_host, _port);
            var stream = _client.GetStream();
            new Thread(() => Write(stream)) { IsBackground = true, Name = "Photon relay writer" }.Start();
            JsonObject message;
            while ((message = Read(stream)) != null)
            {
                _incoming.Enqueue(message);
            }
        }
        catch (Exception e) when (e is SocketException || e is IOException || e is ObjectDisposedException)
        {
        }
        _incoming.Enqueue(null);
    }

    private void Write(Stream stream)
    {
        try
        {
            foreach (var message in _outgoing.GetConsumingEnumerable())
            {
                var body = Encoding.UTF8.GetBytes(message.ToJsonString());
                var frame = new byte[4 + body.Length];
                BinaryPrimitives.WriteInt32BigEndian(frame, body.Length);
                body.CopyTo(frame, 4);
                stream.Write(frame, 0, frame.Length);
            }
        }
        catch (Exception e) when (e is IOException || e is ObjectDisposedException)
        {
        }
    }

    private static JsonObject Read(Stream stream)
    {
        var header = new byte[4];
        if (!ReadExactly(stream, header))
        {
            return null;
        }
        var body = new byte[BinaryPrimitives.ReadInt32BigEndian(header)];
        return ReadExactly(stream, body) ? JsonNode.Parse(body).AsObject() : null;
    }

    private static bool ReadExactly(Stream stream, byte[] buffer)
    {
        for (var read = 0; read < buffer.Length;)
        {
            var count = stream.Read(buffer, read, buffer.Length - read);
            if (count == 0)
            {
                return false;
            }
            read += count;
        }
        return true;
    }

    private static string Setting(string name, string fallback)
    {
        var value = Environment.GetEnvironmentVariable(name);
        return string.IsNullOrEmpty(value) ? fallback : value;
    }
}
