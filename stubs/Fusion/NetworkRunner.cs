// Stands in for Photon Fusion 1.x's NetworkRunner. Its sessions and lobbies are kept by the cloud stand-in
// (Cloud.cs), so the runners of one start (a host and its clients) and those of the other starts on this machine
// find each other by session name, lobby and region. What reaches a runner (the cloud's answers, joins, spawns, RPCs,
// shutdowns) waits in its inbox until its next Update, the way a message waits for the next network tick. The
// best-region pick and the ping are the stand-in's own values, not measured.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Fusion.Photon.Realtime;
using Fusion.Sockets;
using UnityEngine;

namespace Fusion
{
    public class NetworkRunner : MonoBehaviour
    {
        // Every region is as near as any other on one machine; the best-region pick settles on this one.
        private const string BestRegion = "eu";
        // The lobby of host sessions created without a custom lobby name.
        private const string ClientServerLobby = "ClientServer";
        // Fusion's default player count, for a host that names none.
        private const int DefaultPlayerCount = 10;

        private readonly List<INetworkRunnerCallbacks> callbacks = new List<INetworkRunnerCallbacks>();
        private readonly ConcurrentQueue<Action> inbox = new ConcurrentQueue<Action>();
        private readonly Dictionary<int, NetworkObject> objects = new Dictionary<int, NetworkObject>();
        private readonly List<PlayerRef> players = new List<PlayerRef>();
        private Link link;
        private TaskCompletionSource<StartGameResult> starting;
        private SessionInfo session;
        private int lastObjectId;
        private bool shutDown;

        static NetworkRunner()
        {
            RpcDelivery.PatchLoadedTypes();
        }

        public SessionInfo SessionInfo => session;

        public PlayerRef LocalPlayer { get; private set; } = PlayerRef.None;

        public bool IsServer { get; private set; }

        // Shared mode is not used by the game: a host is the server.
        public bool IsSharedModeMasterClient => false;

        public IEnumerable<PlayerRef> ActivePlayers => players.ToArray();

        public void AddCallbacks(params INetworkRunnerCallbacks[] callbacks)
        {
            this.callbacks.AddRange(callbacks);
        }

        // The stand-in counts no time on the wire of one machine; the value is in seconds.
        public double GetPlayerRtt(PlayerRef player) => 0d;

        public Task<StartGameResult> JoinSessionLobby(SessionLobby sessionLobby, string lobbyID = null)
        {
            Send(Op.Lobby, sessionLobby == SessionLobby.Custom ? lobbyID : sessionLobby.ToString(), CurrentRegion());
            return Task.FromResult(new StartGameResult(ShutdownReason.Ok));
        }

        public Task<StartGameResult> StartGame(StartGameArgs args)
        {
            starting = new TaskCompletionSource<StartGameResult>(TaskCreationOptions.RunContinuationsAsynchronously);
            IsServer = args.GameMode == GameMode.Host;
            if (IsServer)
            {
                Send(Op.Host, new SessionInfo(args.SessionName, CurrentRegion(), args.CustomLobbyName ?? ClientServerLobby,
                    args.PlayerCount ?? DefaultPlayerCount, args.SessionProperties).ToValues());
            }
            else
            {
                Send(Op.Join, args.SessionName, CurrentRegion());
            }
            return starting.Task;
        }

        public T Spawn<T>(T prefab) where T : NetworkBehaviour
        {
            RpcDelivery.Patch(prefab.GetType());
            var spawned = CreateCopy(prefab.GetType(), prefab.name, ++lastObjectId);
            RpcDelivery.CopySerializedFields(prefab, spawned.Behaviour);
            RpcDelivery.SetNetworkedDefaults(spawned.Behaviour);
            foreach (var player in players.Where(p => p != LocalPlayer))
            {
                SendSpawn(spawned, player);
            }
            spawned.Behaviour.Spawned();
            return (T)spawned.Behaviour;
        }

        public void Despawn(NetworkObject networkObject)
        {
            // Only the state authority despawns; a client's copy goes when the host's despawn reaches it.
            if (!IsServer || session == null)
            {
                return;
            }
            foreach (var player in players.Where(p => p != LocalPlayer))
            {
                Send(Op.Despawn, player, networkObject.Id);
            }
            DestroyCopy(networkObject.Id);
        }

        public Task Shutdown(bool destroyGameObject = true, ShutdownReason shutdownReason = ShutdownReason.Ok, bool forceShutdownProcedure = false)
        {
            Leave(shutdownReason, destroyGameObject, false);
            return Task.CompletedTask;
        }

        private void Update()
        {
            while (inbox.TryDequeue(out var message))
            {
                message();
            }
        }

        // A runner let go without a shutdown (as at quit) leaves its session too.
        private void OnDestroy()
        {
            link?.Close();
            link = null;
        }

        internal void Post(Action message)
        {
            inbox.Enqueue(message);
        }

        // Sends a message to the cloud, connecting first; what comes back from this connection only is read.
        internal void Send(Op op, params object[] values)
        {
            if (link == null)
            {
                Link opened = null;
                opened = link = Cloud.Connect(message => Post(() =>
                {
                    if (link == opened)
                    {
                        Receive(message);
                    }
                }));
            }
            link.Send(Cloud.Message(op, values));
        }

        internal bool IsHostPlayer(PlayerRef player) => session != null && player == session.HostPlayer;

        internal NetworkBehaviour FindCopy(int id) => objects.TryGetValue(id, out var copy) ? copy.Behaviour : null;

        private void Receive(byte[] message)
        {
            var values = Cloud.Values(message);
            switch ((Op)message[0])
            {
                case Op.Sessions:
                    var list = values.Select(v => SessionInfo.FromValues((object[])v)).ToList();
                    Raise(c => c.OnSessionListUpdated(this, list));
                    break;
                case Op.Started:
                    Started((ShutdownReason)(int)values[0], values);
                    break;
                case Op.ConnectRequest:
                    var request = new NetworkRunnerCallbackArgs.ConnectRequest();
                    Raise(c => c.OnConnectRequest(this, request, null));
                    Send(Op.Accept, values[0], request.Accepted);
                    break;
                case Op.Joined:
                    var joined = (PlayerRef)values[0];
                    players.Add(joined);
                    // A player joining later gets the host's spawned objects with their current values.
                    foreach (var copy in IsServer ? objects.Values.OrderBy(o => o.Id).ToArray() : new NetworkObject[0])
                    {
                        SendSpawn(copy, joined);
                    }
                    Raise(c => c.OnPlayerJoined(this, joined));
                    break;
                case Op.Left:
                    var left = (PlayerRef)values[0];
                    players.Remove(left);
                    Raise(c => c.OnPlayerLeft(this, left));
                    break;
                case Op.Closed:
                    Leave(ShutdownReason.DisconnectedByPluginLogic, true, session != null);
                    break;
                case Op.Spawn:
                    var type = Type.GetType((string)values[2]);
                    RpcDelivery.Patch(type);
                    var spawned = CreateCopy(type, (string)values[3], (int)values[1]).Behaviour;
                    RpcDelivery.SetState(spawned, (object[])values[4]);
                    spawned.Spawned();
                    break;
                case Op.Despawn:
                    DestroyCopy((int)values[1]);
                    break;
                case Op.Rpc:
                    RpcDelivery.Deliver(FindCopy((int)values[1]), (string)values[2], (object[])values[3]);
                    break;
                case Op.Networked:
                    RpcDelivery.SetNetworked(FindCopy((int)values[1]), (string)values[2], values[3]);
                    break;
            }
        }

        // The cloud's answer to StartGame: the session, this runner's player and the players already in it.
        private void Started(ShutdownReason reason, object[] values)
        {
            if (reason == ShutdownReason.Ok)
            {
                session = SessionInfo.FromValues((object[])values[1]);
                session.Host = IsServer ? this : null;
                LocalPlayer = (PlayerRef)values[2];
                players.AddRange(((object[])values[3]).Cast<PlayerRef>());
                if (!IsServer)
                {
                    Raise(c => c.OnConnectedToServer(this));
                }
                foreach (var player in players.ToArray())
                {
                    Raise(c => c.OnPlayerJoined(this, player));
                }
            }
            else
            {
                // A runner that could not start stays out of the cloud until it starts again.
                link.Close();
                link = null;
                IsServer = false;
                if (reason == ShutdownReason.ConnectionRefused)
                {
                    Raise(c => c.OnConnectFailed(this, default, NetConnectFailedReason.ServerRefused));
                }
            }
            starting?.TrySetResult(new StartGameResult(reason));
            starting = null;
        }

        private void SendSpawn(NetworkObject spawned, PlayerRef player)
        {
            Send(Op.Spawn, player, spawned.Id, spawned.Behaviour.GetType().AssemblyQualifiedName, spawned.gameObject.name,
                RpcDelivery.State(spawned.Behaviour));
        }

        private void Raise(Action<INetworkRunnerCallbacks> callback)
        {
            foreach (var target in callbacks.ToArray())
            {
                callback(target);
            }
        }

        private static string CurrentRegion()
        {
            var fixedRegion = PhotonAppSettings.Instance.AppSettings.FixedRegion;
            return string.IsNullOrEmpty(fixedRegion) ? BestRegion : fixedRegion;
        }

        // Makes this runner's copy of a spawned object; its values are set by the caller.
        private NetworkObject CreateCopy(Type type, string name, int id)
        {
            var gameObject = new GameObject(name);
            var networkObject = gameObject.AddComponent<NetworkObject>();
            var behaviour = (NetworkBehaviour)typeof(GameObject).GetMethod(nameof(GameObject.AddComponent), Type.EmptyTypes)
                .MakeGenericMethod(type).Invoke(gameObject, null);
            networkObject.Id = id;
            networkObject.Behaviour = behaviour;
            behaviour.Runner = this;
            behaviour.Object = networkObject;
            objects[id] = networkObject;
            return networkObject;
        }

        private void DestroyCopy(int id)
        {
            if (objects.Remove(id, out var copy))
            {
                Destroy(copy.gameObject);
            }
        }

        // Closing the connection leaves the lobby and the session: the cloud tells the others. A runner shuts down once.
        private void Leave(ShutdownReason reason, bool destroyGameObject, bool lostHost)
        {
            if (shutDown)
            {
                return;
            }
            shutDown = true;
            link?.Close();
            link = null;
            session = null;
            players.Clear();
            starting?.TrySetResult(new StartGameResult(reason));
            starting = null;
            Post(() =>
            {
                if (lostHost)
                {
                    Raise(c => c.OnDisconnectedFromServer(this));
                }
                foreach (var copy in objects.Values)
                {
                    Destroy(copy.gameObject);
                }
                objects.Clear();
                Raise(c => c.OnShutdown(this, reason));
                if (destroyGameObject)
                {
                    Destroy(gameObject);
                }
            });
        }
    }
}
