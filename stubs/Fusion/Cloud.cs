// Stands in for Photon's cloud (the servers that keep sessions and lobbies and relay what one runner sends another)
// for the starts of one machine, over loopback only: 127.0.0.1, port $FUSION_PORT (default 5055). The first start
// that finds no one on the port listens there and keeps the sessions; the runners of later starts connect to it, and
// its own runners reach it directly. A message on the wire is a 4-byte length, then an op byte and tagged values (a
// type byte, then the value as BinaryWriter writes it). The ops from Spawn on go from one runner of a session to the
// player their first value names.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Fusion
{
    // To the cloud: Lobby to Session; to a runner: Sessions to Closed; from a runner to another through the cloud: Spawn on.
    internal enum Op : byte
    {
        Lobby,
        Host,
        Join,
        Accept,
        Session,
        Sessions,
        Started,
        ConnectRequest,
        Joined,
        Left,
        Closed,
        Spawn,
        Despawn,
        Rpc,
        Networked,
    }

    // One runner's connection to the cloud: Send reaches the cloud; what the cloud sends reaches the runner's receiver.
    internal sealed class Link
    {
        internal Action<byte[]> Send;
        internal Action Close;
    }

    internal static class Cloud
    {
        private const int DefaultPort = 5055;
        private static readonly object gate = new object();
        private static readonly List<Peer> peers = new List<Peer>();
        private static readonly List<Room> rooms = new List<Room>();
        private static TcpListener listener;
        private static int lastPeerId;

        private static int Port => int.TryParse(Environment.GetEnvironmentVariable("FUSION_PORT"), out int port) ? port : DefaultPort;

        // A runner as the cloud sees it.
        private sealed class Peer
        {
            internal int Id;
            internal Action<byte[]> Deliver;
            internal string Lobby;
            /// <summary>
            /// Only a name compared for equality. Every region's sessions live in the one listening
            /// process on loopback, where Photon's regions are separate servers.
            /// </summary>
            internal string Region;
            internal Room Room;
            internal PlayerRef Player;
        }

        // A session: its host, its players (the host first) and the runners waiting for the host's answer.
        private sealed class Room
        {
            internal SessionInfo Info;
            internal Peer Host;
            internal readonly List<Peer> Members = new List<Peer>();
            internal readonly List<Peer> Waiting = new List<Peer>();

            internal bool IsListed => Info.IsOpen && Members.Count < Info.MaxPlayers;
        }

        internal static Link Connect(Action<byte[]> receive)
        {
            lock (gate)
            {
                for (int attempt = 0; listener == null; attempt++)
                {
                    var client = new TcpClient { NoDelay = true };
                    try
                    {
                        client.Connect(IPAddress.Loopback, Port);
                        var stream = client.GetStream();
                        bool closed = false;
                        Read(stream, receive, () =>
                        {
                            if (!closed)
                            {
                                // Sessions exist only in the process that holds the listener. When
                                // that process ends, every runner connected from another process
                                // gets Closed here. Photon's cloud runs on its own servers and
                                // does not depend on any player's process.
                                receive(Message(Op.Closed));
                            }
                        });
                        // Runners of later starts reach the cloud over TCP, which delivers every
                        // message, in order; Photon's transport runs over UDP.
                        return new Link { Send = message => Write(stream, message), Close = () => { closed = true; client.Close(); } };
                    }
                    catch (SocketException)
                    {
                        client.Dispose();
                    }
                    // No one is on the port: this start listens there and keeps the sessions for the later ones.
                    try
                    {
                        var opened = new TcpListener(IPAddress.Loopback, Port);
                        opened.Start();
                        listener = opened;
                        new Thread(Accept) { IsBackground = true }.Start();
                    }
                    catch (SocketException) when (attempt < 2)
                    {
                        // Another start began listening in between: connect to it.
                    }
                }
                var peer = Add(receive);
                return new Link { Send = message => Handle(peer, message), Close = () => Drop(peer) };
            }
        }

        internal static byte[] Message(Op op, params object[] values)
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            writer.Write((byte)op);
            foreach (var value in values)
            {
                WriteValue(writer, value);
            }
            return stream.ToArray();
        }

        internal static object[] Values(byte[] message)
        {
            var reader = new BinaryReader(new MemoryStream(message, 1, message.Length - 1));
            var values = new List<object>();
            while (reader.BaseStream.Position < reader.BaseStream.Length)
            {
                values.Add(ReadValue(reader));
            }
            return values.ToArray();
        }

        private static void WriteValue(BinaryWriter writer, object value)
        {
            switch (value)
            {
                case null:
                    writer.Write((byte)0);
                    break;
                case int number:
                    writer.Write((byte)1);
                    writer.Write(number);
                    break;
                case bool flag:
                    writer.Write((byte)2);
                    writer.Write(flag);
                    break;
                case string text:
                    writer.Write((byte)3);
                    writer.Write(text);
                    break;
                case byte[] bytes:
                    writer.Write((byte)4);
                    writer.Write(bytes.Length);
                    writer.Write(bytes);
                    break;
                case PlayerRef player:
                    writer.Write((byte)5);
                    writer.Write(player.PlayerId);
                    break;
                case RpcInfo info:
                    writer.Write((byte)6);
                    writer.Write(info.Source.PlayerId);
                    break;
                case object[] list:
                    writer.Write((byte)7);
                    writer.Write(list.Length);
                    foreach (var item in list)
                    {
                        WriteValue(writer, item);
                    }
                    break;
                default:
                    // Only the kinds above can be sent. A float, a vector or any other argument
                    // throws here, although Fusion's RPCs accept such types.
                    throw new NotSupportedException("No network form for " + value.GetType());
            }
        }

        private static object ReadValue(BinaryReader reader)
        {
            switch (reader.ReadByte())
            {
                case 1:
                    return reader.ReadInt32();
                case 2:
                    return reader.ReadBoolean();
                case 3:
                    return reader.ReadString();
                case 4:
                    return reader.ReadBytes(reader.ReadInt32());
                case 5:
                    return new PlayerRef(reader.ReadInt32());
                case 6:
                    // Only Source crosses the wire, so every other member of a received RpcInfo
                    // keeps its default value, whereas Fusion fills in fields such as the tick.
                    return new RpcInfo { Source = new PlayerRef(reader.ReadInt32()) };
                case 7:
                    var list = new object[reader.ReadInt32()];
                    for (int i = 0; i < list.Length; i++)
                    {
                        list[i] = ReadValue(reader);
                    }
                    return list;
                default:
                    return null;
            }
        }

        private static void Write(Stream stream, byte[] message)
        {
            var frame = new byte[4 + message.Length];
            BinaryPrimitives.WriteInt32LittleEndian(frame, message.Length);
            message.CopyTo(frame, 4);
            lock (stream)
            {
                try
                {
                    stream.Write(frame);
                }
                catch (Exception e) when (e is IOException || e is ObjectDisposedException)
                {
                    // The reading side reports the lost connection.
                }
            }
        }

        // Reads the frames of a connection on a thread of its own until it ends.
        private static void Read(Stream stream, Action<byte[]> received, Action ended)
        {
            new Thread(() =>
            {
                var reader = new BinaryReader(stream);
                try
                {
                    while (true)
                    {
                        int length = reader.ReadInt32();
                        var message = reader.ReadBytes(length);
                        if (message.Length < length)
                        {
                            break;
                        }
                        received(message);
                    }
                }
                catch (Exception e) when (e is IOException || e is ObjectDisposedException)
                {
                }
                ended();
            }) { IsBackground = true }.Start();
        }

        private static void Accept()
        {
            while (true)
            {
                var client = listener.AcceptTcpClient();
                client.NoDelay = true;
                var stream = client.GetStream();
                Peer peer;
                lock (gate)
                {
                    peer = Add(message => Write(stream, message));
                }
                Read(stream, message => Handle(peer, message), () =>
                {
                    Drop(peer);
                    client.Close();
                });
            }
        }

        private static Peer Add(Action<byte[]> deliver)
        {
            var peer = new Peer { Id = ++lastPeerId, Deliver = deliver };
            peers.Add(peer);
            return peer;
        }

        private static void Handle(Peer peer, byte[] message)
        {
            var values = Values(message);
            lock (gate)
            {
                var room = peer.Room;
                switch ((Op)message[0])
                {
                    case Op.Lobby:
                        peer.Lobby = (string)values[0];
                        peer.Region = (string)values[1];
                        SendList(peer);
                        break;
                    case Op.Host:
                        var info = SessionInfo.FromValues(values);
                        if (rooms.Any(r => r.Info.Name == info.Name && r.Info.Region == info.Region))
                        {
                            peer.Deliver(Message(Op.Started, (int)ShutdownReason.GameIdAlreadyExists));
                            break;
                        }
                        room = new Room { Info = info, Host = peer };
                        rooms.Add(room);
                        Enter(peer, room, info.HostPlayer);
                        break;
                    case Op.Join:
                        room = rooms.FirstOrDefault(r => r.Info.Name == (string)values[0] && r.Info.Region == (string)values[1]);
                        var reason = room == null ? ShutdownReason.GameNotFound : !room.Info.IsOpen ? ShutdownReason.GameClosed
                            : room.Members.Count >= room.Info.MaxPlayers ? ShutdownReason.GameIsFull : ShutdownReason.Ok;
                        if (reason != ShutdownReason.Ok)
                        {
                            peer.Deliver(Message(Op.Started, (int)reason));
                            break;
                        }
                        // The host hears the request and accepts or refuses it.
                        room.Waiting.Add(peer);
                        room.Host.Deliver(Message(Op.ConnectRequest, peer.Id));
                        break;
                    case Op.Accept:
                        var joiner = room?.Host == peer ? room.Waiting.FirstOrDefault(p => p.Id == (int)values[0]) : null;
                        if (joiner == null)
                        {
                            break;
                        }
                        room.Waiting.Remove(joiner);
                        if (!(bool)values[1] || room.Members.Count >= room.Info.MaxPlayers)
                        {
                            joiner.Deliver(Message(Op.Started, (int)((bool)values[1] ? ShutdownReason.GameIsFull : ShutdownReason.ConnectionRefused)));
                            break;
                        }
                        int free = Enumerable.Range(0, room.Info.MaxPlayers).First(id => room.Members.All(m => m.Player.PlayerId != id));
                        Enter(joiner, room, new PlayerRef(free));
                        break;
                    case Op.Session:
                        if (room?.Host == peer)
                        {
                            room.Info = SessionInfo.FromValues(values);
                            UpdateLobby(room.Info);
                        }
                        break;
                    default:
                        room?.Members.FirstOrDefault(m => m.Player == (PlayerRef)values[0])?.Deliver(message);
                        break;
                }
            }
        }

        private static void Enter(Peer peer, Room room, PlayerRef player)
        {
            peer.Room = room;
            peer.Player = player;
            peer.Lobby = null;
            room.Members.Add(peer);
            var players = room.Members.Select(m => (object)m.Player).ToArray();
            peer.Deliver(Message(Op.Started, (int)ShutdownReason.Ok, room.Info.ToValues(), player, players));
            foreach (var member in room.Members.Where(m => m != peer))
            {
                member.Deliver(Message(Op.Joined, player));
            }
            UpdateLobby(room.Info);
        }

        // A runner's connection ended.
        private static void Drop(Peer peer)
        {
            lock (gate)
            {
                peers.Remove(peer);
                rooms.ForEach(r => r.Waiting.Remove(peer));
                var room = peer.Room;
                if (room == null)
                {
                    return;
                }
                room.Members.Remove(peer);
                if (room.Host == peer)
                {
                    // The host's leaving closes the session: every client loses its connection.
                    rooms.Remove(room);
                    foreach (var member in room.Members)
                    {
                        member.Room = null;
                        member.Deliver(Message(Op.Closed));
                    }
                    room.Waiting.ForEach(p => p.Deliver(Message(Op.Started, (int)ShutdownReason.GameNotFound)));
                }
                else
                {
                    room.Members.ForEach(m => m.Deliver(Message(Op.Left, peer.Player)));
                }
                UpdateLobby(room.Info);
            }
        }

        // Sends the open sessions of a lobby and region to the runners in that lobby.
        private static void UpdateLobby(SessionInfo info)
        {
            foreach (var peer in peers.Where(p => p.Lobby == info.Lobby && p.Region == info.Region))
            {
                SendList(peer);
            }
        }

        private static void SendList(Peer peer)
        {
            var listed = rooms.Where(r => r.Info.Lobby == peer.Lobby && r.Info.Region == peer.Region && r.IsListed);
            peer.Deliver(Message(Op.Sessions, listed.Select(r => (object)r.Info.ToValues()).ToArray()));
        }
    }
}
