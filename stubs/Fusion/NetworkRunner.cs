// Stands in for Photon Fusion 1.x's NetworkRunner, run in this process: sessions live in a static registry, so the
// runners of one process (a host and its clients) find each other by session name, lobby and region. What one
// runner sends to another (joins, spawns, RPCs, shutdowns) waits in the receiver's inbox until its next Update,
// the way a message waits for the next network tick.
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
        // Every region is as near as any other in one process; the best-region pick settles on this one.
        private const string BestRegion = "eu";
        // The lobby of host sessions created without a custom lobby name.
        private const string ClientServerLobby = "ClientServer";
        // Fusion's default player count, for a host that names none.
        private const int DefaultPlayerCount = 10;

        internal static readonly List<SessionInfo> Sessions = new List<SessionInfo>();
        private static readonly List<NetworkRunner> lobbyRunners = new List<NetworkRunner>();

        private readonly List<INetworkRunnerCallbacks> callbacks = new List<INetworkRunnerCallbacks>();
        private readonly ConcurrentQueue<Action> inbox = new ConcurrentQueue<Action>();
        private readonly Dictionary<int, NetworkObject> objects = new Dictionary<int, NetworkObject>();
        private SessionInfo session;
        private string lobby;
        private string region;

        static NetworkRunner()
        {
            RpcDelivery.PatchLoadedTypes();
        }

        public SessionInfo SessionInfo => session;

        public PlayerRef LocalPlayer { get; private set; } = PlayerRef.None;

        public bool IsServer { get; private set; }

        // Shared mode is not used by the game: a host is the server.
        public bool IsSharedModeMasterClient => false;

        public IEnumerable<PlayerRef> ActivePlayers
        {
            get
            {
                lock (Sessions)
                {
                    return session == null ? new PlayerRef[0] : session.Runners.Select(r => r.LocalPlayer).ToArray();
                }
            }
        }

        public void AddCallbacks(params INetworkRunnerCallbacks[] callbacks)
        {
            this.callbacks.AddRange(callbacks);
        }

        // Messages cross within the process, so no time is spent on a wire; the value is in seconds.
        public double GetPlayerRtt(PlayerRef player) => 0d;

        public Task<StartGameResult> JoinSessionLobby(SessionLobby sessionLobby, string lobbyID = null)
        {
            lock (Sessions)
            {
                Prune();
                region = CurrentRegion();
                lobby = sessionLobby == SessionLobby.Custom ? lobbyID : sessionLobby.ToString();
                if (!lobbyRunners.Contains(this))
                {
                    lobbyRunners.Add(this);
                }
                PostSessionList(this);
            }
            return Task.FromResult(new StartGameResult(ShutdownReason.Ok));
        }

        public Task<StartGameResult> StartGame(StartGameArgs args)
        {
            lock (Sessions)
            {
                Prune();
                region = CurrentRegion();
                var existing = Sessions.FirstOrDefault(s => s.Name == args.SessionName && s.Region == region);
                if (args.GameMode == GameMode.Host)
                {
                    if (existing != null)
                    {
                        return Task.FromResult(new StartGameResult(ShutdownReason.GameIdAlreadyExists));
                    }
                    session = new SessionInfo(args.SessionName, region, args.CustomLobbyName ?? ClientServerLobby,
                        args.PlayerCount ?? DefaultPlayerCount, args.SessionProperties);
                    IsServer = true;
                    LocalPlayer = new PlayerRef(session.MaxPlayers - 1);
                    session.Runners.Add(this);
                    Sessions.Add(session);
                    LeaveLobby();
                    UpdateLobby(session.Lobby, session.Region);
                    Post(() => Raise(c => c.OnPlayerJoined(this, LocalPlayer)));
                    return Task.FromResult(new StartGameResult(ShutdownReason.Ok));
                }
                if (existing == null)
                {
                    return Task.FromResult(new StartGameResult(ShutdownReason.GameNotFound));
                }
                if (!existing.IsOpen)
                {
                    return Task.FromResult(new StartGameResult(ShutdownReason.GameClosed));
                }
                if (existing.Runners.Count >= existing.MaxPlayers)
                {
                    return Task.FromResult(new StartGameResult(ShutdownReason.GameIsFull));
                }
                // The host hears the request at its next update and accepts or refuses it.
                var result = new TaskCompletionSource<StartGameResult>(TaskCreationOptions.RunContinuationsAsynchronously);
                var host = existing.Runners[0];
                host.Post(() => host.ConnectRequested(this, existing, result));
                return result.Task;
            }
        }

        public T Spawn<T>(T prefab) where T : NetworkBehaviour
        {
            RpcDelivery.Patch(prefab.GetType());
            NetworkObject spawned;
            lock (Sessions)
            {
                int id = ++session.LastObjectId;
                spawned = CreateCopy(prefab, id, null);
                session.Objects.Add(spawned);
                foreach (var runner in session.Runners.Where(r => r != this))
                {
                    runner.Post(() => runner.CreateCopy(prefab, id, spawned.Behaviour));
                }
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
            lock (Sessions)
            {
                session.Objects.Remove(networkObject);
                foreach (var runner in session.Runners.Where(r => r != this))
                {
                    runner.Post(() => runner.DestroyCopy(networkObject.Id));
                }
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

        internal void Post(Action message)
        {
            inbox.Enqueue(message);
        }

        internal IEnumerable<NetworkRunner> SessionRunners()
        {
            lock (Sessions)
            {
                return session == null ? new NetworkRunner[0] : session.Runners.ToArray();
            }
        }

        internal NetworkBehaviour FindCopy(int id) => objects.TryGetValue(id, out var copy) ? copy.Behaviour : null;

        private void Raise(Action<INetworkRunnerCallbacks> callback)
        {
            foreach (var target in callbacks.ToArray())
            {
                callback(target);
            }
        }

        // Sessions of a destroyed host, and destroyed lobby runners, are gone (as after Engine.Reset).
        private static void Prune()
        {
            Sessions.RemoveAll(s => !s.Runners[0]);
            lobbyRunners.RemoveAll(r => !r);
        }

        private static string CurrentRegion()
        {
            var fixedRegion = PhotonAppSettings.Instance.AppSettings.FixedRegion;
            return string.IsNullOrEmpty(fixedRegion) ? BestRegion : fixedRegion;
        }

        private void ConnectRequested(NetworkRunner client, SessionInfo requested, TaskCompletionSource<StartGameResult> result)
        {
            var request = new NetworkRunnerCallbackArgs.ConnectRequest();
            Raise(c => c.OnConnectRequest(this, request, null));
            lock (Sessions)
            {
                if (session != requested || requested.Runners.Count >= requested.MaxPlayers)
                {
                    result.SetResult(new StartGameResult(session != requested ? ShutdownReason.GameNotFound : ShutdownReason.GameIsFull));
                    return;
                }
                if (!request.Accepted)
                {
                    client.Post(() => client.Raise(c => c.OnConnectFailed(client, default, NetConnectFailedReason.ServerRefused)));
                    result.SetResult(new StartGameResult(ShutdownReason.ConnectionRefused));
                    return;
                }
                var taken = requested.Runners.Select(r => r.LocalPlayer.PlayerId).ToList();
                client.LocalPlayer = new PlayerRef(Enumerable.Range(0, requested.MaxPlayers).First(id => !taken.Contains(id)));
                client.IsServer = false;
                client.session = requested;
                client.LeaveLobby();
                requested.Runners.Add(client);
                foreach (var other in requested.Runners.Where(r => r != client))
                {
                    other.Post(() => other.Raise(c => c.OnPlayerJoined(other, client.LocalPlayer)));
                }
                var players = requested.Runners.Select(r => r.LocalPlayer).ToArray();
                var existing = requested.Objects.ToArray();
                client.Post(() =>
                {
                    client.Raise(c => c.OnConnectedToServer(client));
                    foreach (var hostCopy in existing)
                    {
                        client.CreateCopy(hostCopy.Prefab, hostCopy.Id, hostCopy.Behaviour);
                    }
                    foreach (var player in players)
                    {
                        client.Raise(c => c.OnPlayerJoined(client, player));
                    }
                });
                UpdateLobby(requested.Lobby, requested.Region);
                result.SetResult(new StartGameResult(ShutdownReason.Ok));
            }
        }

        // Makes this runner's copy of a spawned object; a copy made for a client takes the host copy's networked
        // values and is announced with Spawned at once, while the host's own copy is announced by Spawn.
        private NetworkObject CreateCopy(NetworkBehaviour prefab, int id, NetworkBehaviour hostCopy)
        {
            var gameObject = new GameObject(prefab.name);
            var networkObject = gameObject.AddComponent<NetworkObject>();
            var behaviour = (NetworkBehaviour)typeof(GameObject).GetMethod(nameof(GameObject.AddComponent), Type.EmptyTypes)
                .MakeGenericMethod(prefab.GetType()).Invoke(gameObject, null);
            networkObject.Id = id;
            networkObject.Prefab = prefab;
            networkObject.Behaviour = behaviour;
            behaviour.Runner = this;
            behaviour.Object = networkObject;
            RpcDelivery.CopySerializedFields(prefab, behaviour);
            RpcDelivery.CopyNetworkedProperties(hostCopy, behaviour);
            objects[id] = networkObject;
            if (hostCopy != null)
            {
                behaviour.Spawned();
            }
            return networkObject;
        }

        private void DestroyCopy(int id)
        {
            if (objects.Remove(id, out var copy))
            {
                Destroy(copy.gameObject);
            }
        }

        private void LeaveLobby()
        {
            lobbyRunners.Remove(this);
            lobby = null;
        }

        private void Leave(ShutdownReason reason, bool destroyGameObject, bool lostHost)
        {
            lock (Sessions)
            {
                LeaveLobby();
                var left = session;
                session = null;
                if (left != null)
                {
                    left.Runners.Remove(this);
                    if (IsServer)
                    {
                        // The host's leaving closes the session: every client loses its connection.
                        Sessions.Remove(left);
                        var clients = left.Runners.ToArray();
                        left.Runners.Clear();
                        foreach (var client in clients)
                        {
                            client.Leave(ShutdownReason.DisconnectedByPluginLogic, true, true);
                        }
                    }
                    else
                    {
                        var player = LocalPlayer;
                        foreach (var other in left.Runners)
                        {
                            other.Post(() => other.Raise(c => c.OnPlayerLeft(other, player)));
                        }
                    }
                    UpdateLobby(left.Lobby, left.Region);
                }
            }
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

        // Sends the open sessions of a lobby and region to the runners in that lobby; called under the registry lock.
        internal static void UpdateLobby(string lobby, string region)
        {
            foreach (var runner in lobbyRunners.Where(r => r.lobby == lobby && r.region == region))
            {
                PostSessionList(runner);
            }
        }

        private static void PostSessionList(NetworkRunner runner)
        {
            var list = Sessions.Where(s => s.Lobby == runner.lobby && s.Region == runner.region && s.IsListed).ToList();
            runner.Post(() => runner.Raise(c => c.OnSessionListUpdated(runner, list)));
        }
    }
}
