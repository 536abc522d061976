// Stand-in for Photon's cloud (the Photon Server that PUN classic clients reach): a relay on 127.0.0.1 that signs
// players in, keeps rooms (JoinRandomRoom fills a waiting room or fails, CreateRoom opens one, the first in is the
// master client), tells a room who arrives and who leaves, and relays instantiations, ownership transfers and RPCs to
// the room's other players in the order they came. Messages are JSON objects, each after its length (4 bytes, big
// endian). Settings: GAME_PHOTON_HOST (default 127.0.0.1), GAME_PHOTON_PORT (default 5055).
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

namespace PhotonServer
{
    public static class Program
    {
        // One lock for all rooms: what a room is sent keeps one order for everyone in it.
        private static readonly object s_Lock = new object();
        private static readonly List<Room> s_Rooms = new List<Room>();
        private static int s_RoomCount;

        public static int Main()
        {
            var host = Environment.GetEnvironmentVariable("GAME_PHOTON_HOST");
            var port = Environment.GetEnvironmentVariable("GAME_PHOTON_PORT");
            var address = IPAddress.Parse(string.IsNullOrEmpty(host) ? "127.0.0.1" : host);
            var listener = new TcpListener(address, string.IsNullOrEmpty(port) ? 5055 : int.Parse(port));
            listener.Start();
            Console.WriteLine("Photon relay listening on " + listener.LocalEndpoint);
            while (true)
            {
                var peer = new Peer(listener.AcceptTcpClient());
                new Thread(peer.Run) { IsBackground = true }.Start();
            }
        }

        private sealed class Room
        {
            public string Name;
            public string Version;
            public int MaxPlayers;
            public int MasterId;
            public int LastActorId;
            public readonly List<Peer> Players = new List<Peer>();

            public bool IsFull => MaxPlayers > 0 && Players.Count >= MaxPlayers;

            public void SendToOthers(Peer sender, JsonObject message)
            {
                foreach (var player in Players.Where(p => p != sender))
                {
                    player.Send(message);
                }
            }
        }

        private sealed class Peer
        {
            private readonly TcpClient _client;
            private readonly Stream _stream;
            private string _version;
            private Room _room;
            private int _actorId;
            private JsonNode _name;
            private JsonNode _properties;

            public Peer(TcpClient client)
            {
                _client = client;
                _client.NoDelay = true;
                _stream = client.GetStream();
            }

            public void Run()
            {
                var endPoint = _client.Client.RemoteEndPoint;
                Console.WriteLine("connected: " + endPoint);
                try
                {
                    JsonObject message;
                    while ((message = Read()) != null)
                    {
                        lock (s_Lock)
                        {
                            Handle(message);
                        }
                    }
                }
                catch (IOException)
                {
                }
                catch (ObjectDisposedException)
                {
                }
                lock (s_Lock)
                {
                    Leave();
                }
                _client.Close();
                Console.WriteLine("disconnected: " + endPoint);
            }

            private void Handle(JsonObject message)
            {
                switch ((string)message["op"])
                {
                    case "connect":
                        _version = (string)message["version"];
                        Send(new JsonObject { ["op"] = "connected" });
                        break;
                    case "joinRandom":
                        // This picks the first room of the same version that has space. It checks
                        // no expected properties and no open or visible flags, though Photon's
                        // JoinRandomRoom filters on those.
                        var room = s_Rooms.FirstOrDefault(r => r.Version == _version && !r.IsFull && r != _room);
                        if (room == null)
                        {
                            Send(new JsonObject { ["op"] = "joinRandomFailed" });
                        }
                        else
                        {
                            Join(room, message);
                        }
                        break;
                    case "create":
                        // A room created without a name is called room1, room2 and so on here,
                        // where Photon's server makes up a unique GUID-like name.
                        var name = (string)message["room"] ?? "room" + ++s_RoomCount;
                        if (s_Rooms.Any(r => r.Name == name))
                        {
                            Send(new JsonObject { ["op"] = "createFailed" });
                            break;
                        }
                        var created = new Room { Name = name, Version = _version, MaxPlayers = (int)message["maxPlayers"] };
                        s_Rooms.Add(created);
                        Join(created, message);
                        break;
                    case "leave":
                        Leave();
                        break;
                    case "instantiate":
                    case "ownership":
                    case "rpc":
                        if (_room != null)
                        {
                            message["sender"] = _actorId;
                            // Only players already in the room get these. Unlike Photon, nothing
                            // is cached for later joiners, so a player who arrives afterwards
                            // never sees earlier instantiations or buffered RPCs.
                            _room.SendToOthers(this, message);
                        }
                        break;
                }
            }

            private void Join(Room room, JsonObject message)
            {
                Leave();
                _room = room;
                _actorId = ++room.LastActorId;
                _name = message["name"]?.DeepClone();
                _properties = message["properties"]?.DeepClone();
                if (room.Players.Count == 0)
                {
                    room.MasterId = _actorId;
                }
                room.Players.Add(this);
                Console.WriteLine($"{room.Name}: player {_actorId} joined ({room.Players.Count}/{room.MaxPlayers})");
                var players = new JsonArray();
                foreach (var player in room.Players.Where(p => p != this))
                {
                    players.Add(player.Describe());
                }
                Send(new JsonObject { ["op"] = "joined", ["actor"] = _actorId, ["master"] = room.MasterId, ["players"] = players });
                room.SendToOthers(this, new JsonObject { ["op"] = "playerJoined", ["player"] = Describe() });
            }

            // Out of the room; the others learn it, and the lowest actor left becomes the master client.
            private void Leave()
            {
                var room = _room;
                if (room == null)
                {
                    return;
                }
                _room = null;
                room.Players.Remove(this);
                Console.WriteLine($"{room.Name}: player {_actorId} left");
                if (room.Players.Count == 0)
                {
                    s_Rooms.Remove(room);
                    return;
                }
                if (room.MasterId == _actorId)
                {
                    room.MasterId = room.Players.Min(p => p._actorId);
                }
                room.SendToOthers(this, new JsonObject { ["op"] = "playerLeft", ["actor"] = _actorId, ["master"] = room.MasterId });
            }

            private JsonObject Describe()
            {
                return new JsonObject { ["id"] = _actorId, ["name"] = _name?.DeepClone(), ["properties"] = _properties?.DeepClone() };
            }

            // A player that cannot be written to any more is dropped when its reading ends.
            public void Send(JsonObject message)
            {
                var body = Encoding.UTF8.GetBytes(message.ToJsonString());
                var frame = new byte[4 + body.Length];
                BinaryPrimitives.WriteInt32BigEndian(frame, body.Length);
                body.CopyTo(frame, 4);
                try
                {
                    _stream.Write(frame, 0, frame.Length);
                }
                catch (IOException)
                {
                    _client.Close();
                }
                catch (ObjectDisposedException)
                {
                }
            }

            private JsonObject Read()
            {
                var header = new byte[4];
                if (!ReadExactly(header))
                {
                    return null;
                }
                var body = new byte[BinaryPrimitives.ReadInt32BigEndian(header)];
                return ReadExactly(body) ? JsonNode.Parse(body).AsObject() : null;
            }

            private bool ReadExactly(byte[] buffer)
            {
                for (var read = 0; read < buffer.Length;)
                {
                    var count = _stream.Read(buffer, read, buffer.Length - read);
                    if (count == 0)
                    {
                        return false;
                    }
                    read += count;
                }
                return true;
            }
        }
    }
}
